using UnityEngine;
using TabTale;

// The paint kits of the make-up and spa scenes and the meshes they paint on.
public class GameMakeupController : GameView
{
	public TallenorMakeupPaintKit mMainMakeupKit = new TallenorMakeupPaintKit();
	public TallenorMakeupPaintKit mMakeupEyeShadowKit = new TallenorMakeupPaintKit();
	public TallenorMakeupPaintKit mMakeupEyeLashKit = new TallenorMakeupPaintKit();
	public TallenorMakeupPaintKit mSpaKit = new TallenorMakeupPaintKit();

	public MakeupStepData mCurrEyeLashMakeupStepData;

	public Transform MakeupTarget { get; private set; }
	public Transform MakeupEyeShadowTarget { get; private set; }
	public Transform MakeupEyeLashTarget { get; private set; }

	Transform spaTargetTrans;
	// The face mesh of the spa; setting it makes the face and spa kits paint on its texture.
	public Transform SpaTargetTrans
	{
		get { return spaTargetTrans; }
		set
		{
			spaTargetTrans = value;
			BindKit(mMainMakeupKit, value, null);
			mSpaKit.ShareCanvas(mMainMakeupKit);
		}
	}

	// Finds a character's head, eye shadow and eyelash meshes by name and paints on them.
	public void SetMakeupTarget(Transform pCharacter)
	{
		foreach (SkinnedMeshRenderer render in pCharacter.GetComponentsInChildren<SkinnedMeshRenderer>())
		{
			if (render.name.Contains("_head_"))
			{
				MakeupTarget = render.transform;
				BindKit(mMainMakeupKit, MakeupTarget, null);
			}
			else if (render.name.Contains("_eyeshadow_"))
			{
				MakeupEyeShadowTarget = render.transform;
				BindKit(mMakeupEyeShadowKit, MakeupEyeShadowTarget, null);
			}
			else if (render.name.Contains("eyelash") && MakeupEyeLashTarget == null)
			{
				SetMakeupEyeLashTarget(render.transform, null);
			}
		}
	}

	// pTexture, or the mesh's own texture when null, is what the eyelash kit paints over.
	public void SetMakeupEyeLashTarget(Transform pTarget, Texture2D pTexture)
	{
		MakeupEyeLashTarget = pTarget;
		BindKit(mMakeupEyeLashKit, pTarget, pTexture);
	}

	// The kit and mesh that a make-up category paints with and on.
	public TallenorMakeupPaintKit GetKit(AssetCategoryType pType)
	{
		if (pType == AssetCategoryType.Makeup_Eyelash)
		{
			return mMakeupEyeLashKit;
		}
		return pType == AssetCategoryType.Makeup_EyeShadow || pType == AssetCategoryType.Makeup_Eyeline ? mMakeupEyeShadowKit : mMainMakeupKit;
	}

	public Transform GetTarget(AssetCategoryType pType)
	{
		if (pType == AssetCategoryType.Makeup_Eyelash)
		{
			return MakeupEyeLashTarget;
		}
		return pType == AssetCategoryType.Makeup_EyeShadow || pType == AssetCategoryType.Makeup_Eyeline ? MakeupEyeShadowTarget : MakeupTarget;
	}

	// The kit paints on a copy of the mesh's texture, leaving the shared asset as it was.
	void BindKit(TallenorMakeupPaintKit pKit, Transform pTarget, Texture2D pTexture)
	{
		Renderer render = pTarget == null ? null : pTarget.GetComponent<Renderer>();
		if (render == null)
		{
			return;
		}
		Texture2D source = pTexture != null ? pTexture : render.material.mainTexture as Texture2D;
		if (source == null || source == pKit.Target)
		{
			return;
		}
		Texture2D canvas = new Texture2D(source.width, source.height);
		canvas.name = source.name;
		canvas.SetPixels(source.GetPixels());
		canvas.Apply();
		render.material.mainTexture = canvas;
		pKit.SetTarget(canvas);
	}

	public void SetMakeupData(MakeupStepData pData)
	{
		ApplyStep(mMainMakeupKit, pData);
	}

	public void SetMakeupPaintingData(MakeupStepData pData)
	{
		SetMakeupData(pData);
	}

	public void SetMakeupEyeShadowData(MakeupStepData pData)
	{
		ApplyStep(mMakeupEyeShadowKit, pData);
	}

	public void SetMakeupEyeLashData(MakeupStepData pData)
	{
		mCurrEyeLashMakeupStepData = pData;
		ApplyStep(mMakeupEyeLashKit, pData);
	}

	void ApplyStep(TallenorMakeupPaintKit pKit, MakeupStepData pData)
	{
		pKit.PaintEnd();
		pKit.IsEraseMode = false;
		pKit.CurrentStepType = pData.stepType;
		pKit.SetCurrentCanvasLayer(pData.layerId);
		pKit.CurrentBrush = new TallenorMakeupBrush(pData.brushMask);
		pKit.CurrentPaintMask = new TallenorMakeupMask(pData.canvasMask);
		pKit.CurrentPattern = new TallenorMakeupPattern(pData.patternMask, pData.patternFillMode);
	}

	public void UpdateBrushSize(float pSize)
	{
		SetBrushSize(mMainMakeupKit, pSize);
	}

	public void UpdatePaintingBrushSize(float pSize)
	{
		SetBrushSize(mMainMakeupKit, pSize);
	}

	public void UpdateEyeShadowBrushSize(float pSize)
	{
		SetBrushSize(mMakeupEyeShadowKit, pSize);
	}

	public void UpdateEyeLashBrushSize(float pSize)
	{
		SetBrushSize(mMakeupEyeLashKit, pSize);
	}

	void SetBrushSize(TallenorMakeupPaintKit pKit, float pSize)
	{
		if (pKit.CurrentBrush != null)
		{
			pKit.CurrentBrush.Size = pSize;
		}
	}

	public void ResetCurrentStepType()
	{
		mSpaKit.CurrentStepType = MakeupStepType.None;
	}

	// Puts the face and spa kits' tools down; what they painted stays on the face.
	public void ResetSpa()
	{
		foreach (TallenorMakeupPaintKit kit in new TallenorMakeupPaintKit[] { mMainMakeupKit, mSpaKit })
		{
			kit.PaintEnd();
			kit.IsEraseMode = false;
			kit.CurrentStepType = MakeupStepType.None;
			kit.CurrentBrush = null;
			kit.CurrentPaintMask = null;
			kit.CurrentPattern = null;
		}
	}

	public void ClearMakupDataAssets()
	{
		mCurrEyeLashMakeupStepData = null;
		Resources.UnloadUnusedAssets();
	}
}
