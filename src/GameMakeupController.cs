using UnityEngine;
using TabTale;

/// <summary>
/// Holds the paint kits of the make-up and spa scenes and the meshes they paint on: the face kit
/// (lips, cheek, painting, and the blemish layers the spa tools erase), the eye shadow kit (eye
/// shadow and eyeline), the eyelash kit and the spa kit, which shares the face's canvas.
/// </summary>
public class GameMakeupController : GameView
{
	public TallenorMakeupPaintKit mMainMakeupKit = new TallenorMakeupPaintKit();
	public TallenorMakeupPaintKit mMakeupEyeShadowKit = new TallenorMakeupPaintKit();
	public TallenorMakeupPaintKit mMakeupEyeLashKit = new TallenorMakeupPaintKit();
	public TallenorMakeupPaintKit mSpaKit = new TallenorMakeupPaintKit();

	public MakeupStepData mCurrMakeupStepData;
	public MakeupStepData mCurrEyeShadowMakeupStepData;
	public MakeupStepData mCurrEyeLashMakeupStepData;

	public Transform MakeupTarget { get; private set; }
	public Transform MakeupEyeShadowTarget { get; private set; }
	public Transform MakeupEyeLashTarget { get; private set; }

	Transform spaTargetTrans;
	/// <summary>
	/// The face mesh of the spa; setting it makes the face and spa kits paint on its texture.
	/// </summary>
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

	/// <summary>
	/// Finds the head and eye shadow meshes of a character (by the names its renderers carry)
	/// and, once, its eyelash mesh, and paints on them from now on.
	/// </summary>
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

	/// <summary>
	/// pTexture, or the mesh's own texture when null, is what the eyelash kit paints over.
	/// </summary>
	public void SetMakeupEyeLashTarget(Transform pTarget, Texture2D pTexture)
	{
		MakeupEyeLashTarget = pTarget;
		BindKit(mMakeupEyeLashKit, pTarget, pTexture);
	}

	/// <summary>
	/// The kit and mesh that a make-up category paints with and on.
	/// </summary>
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

	/// <summary>
	/// The kit paints on a copy of the mesh's texture that takes its place in the material, so
	/// the shared asset is left as it was. A mesh already bound keeps its canvas.
	/// </summary>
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
		mCurrMakeupStepData = pData;
		ApplyStep(mMainMakeupKit, pData);
	}

	/// <summary>
	/// Face painting goes on the face like lips and cheek.
	/// </summary>
	public void SetMakeupPaintingData(MakeupStepData pData)
	{
		SetMakeupData(pData);
	}

	public void SetMakeupEyeShadowData(MakeupStepData pData)
	{
		mCurrEyeShadowMakeupStepData = pData;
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

	/// <summary>
	/// Puts the face and spa kits' tools down; what they painted stays on the face.
	/// </summary>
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

	/// <summary>
	/// Lets go of the step textures so that unused ones can be unloaded.
	/// </summary>
	public void ClearMakupDataAssets()
	{
		mCurrMakeupStepData = null;
		mCurrEyeShadowMakeupStepData = null;
		mCurrEyeLashMakeupStepData = null;
		Resources.UnloadUnusedAssets();
	}
}
