/*
 * Paints make-up on the current character by following the pointer. A signal hands the tool an
 * item's asset data, and the tool asks the set-up command to ready that item's category. A pointer
 * press binds the kits to the current character's meshes. Each drag frame casts a ray from the
 * tool's tip at the category's mesh and paints at the texture point it hits. The end of a drag
 * records the item. assetData, set by InitTool, links these calls; until it is set the tool only
 * moves.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;

// The scene's make-up tool: the list items hand it their pointer and it paints where its tip is.
public class GameMakeupDragToolView : GameView
{
	[Inject]
	public GameMakeupController makeupController { get; set; }

	[Inject]
	public GamePlayerDressController dressController { get; set; }

	[Inject]
	public GameMakeupSetupSignal makeupSetupSignal { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	public Image toolImage;
	// Where the tool's tip is, in screen pixels from the finger.
	public Vector2 tipOffset;

	TallenorAssetData assetData;

	protected override void OnRegister()
	{
		base.OnRegister();
		// Listeners added here are removed in OnUnRegister, so the static signals do not call into
		// a destroyed view.
		TallenorSignals.initMakeupDragToolSignal.AddListener(InitTool);
		TallenorSignals.hideMakeupDragToolSignal.AddListener(HideTool);
		// The tool stays invisible until a pointer goes down on an item.
		HideTool();
	}

	protected override void OnUnRegister()
	{
		TallenorSignals.initMakeupDragToolSignal.RemoveListener(InitTool);
		TallenorSignals.hideMakeupDragToolSignal.RemoveListener(HideTool);
		base.OnUnRegister();
	}

	// The item's material texture is the pattern; the set-up command readies its category's kit.
	void InitTool(TallenorAssetData pData)
	{
		assetData = pData;
		Texture2D pattern = null;
		// With no material holder the pattern stays null, and the set-up signal is still sent with
		// a null pattern.
		if (pData.AssetsHolder.materialHolderList != null && pData.AssetsHolder.materialHolderList.Count > 0)
		{
			Material mat = Resources.Load<Material>(pData.AssetsHolder.materialHolderList[0].materialPath);
			pattern = mat == null ? null : mat.mainTexture as Texture2D;
		}
		makeupSetupSignal.Dispatch(pData.targetCategoryType, pattern);
	}

	void HideTool()
	{
		if (toolImage != null)
		{
			toolImage.enabled = false;
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		GameCharacterController character = dressController.mCurCharacterController;
		if (character != null)
		{
			// Binding runs on every press, so the kits follow whichever character is current at
			// that moment.
			makeupController.SetMakeupTarget(character.transform);
			character.MakeCharacterFaceToCamera();
		}
		if (toolImage != null)
		{
			toolImage.enabled = true;
		}
		MoveTool(eventData);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		HideTool();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		MoveTool(eventData);
	}

	public void OnDrag(PointerEventData eventData)
	{
		MoveTool(eventData);
		if (assetData == null)
		{
			return;
		}
		TallenorMakeupPaintKit kit = makeupController.GetKit(assetData.targetCategoryType);
		Transform target = makeupController.GetTarget(assetData.targetCategoryType);
		MeshCollider meshCollider = target == null ? null : target.GetComponent<MeshCollider>();
		RaycastHit hit;
		// The ray starts at the tip, not at the finger. MeshCollider.Raycast tests only this one
		// collider, so other objects in front cannot block it. It also gives a valid textureCoord,
		// which only mesh colliders provide.
		if (meshCollider != null && meshCollider.Raycast(Camera.main.ScreenPointToRay(eventData.position + tipOffset), out hit, Mathf.Infinity))
		{
			kit.Paint(hit.textureCoord);
		}
		else
		{
			// PaintEnd is called on every drag frame that misses the mesh or finds no collider.
			kit.PaintEnd();
		}
	}

	// A stroke that painted marks the item as used and its category as made up.
	public void OnEndDrag(PointerEventData eventData)
	{
		HideTool();
		if (assetData == null)
		{
			return;
		}
		TallenorMakeupPaintKit kit = makeupController.GetKit(assetData.targetCategoryType);
		kit.PaintEnd();
		if (!kit.HavePaint)
		{
			return;
		}
		// Clearing the flag makes the next stroke prove again that it painted.
		kit.HavePaint = false;
		if (!gameData.listMakupUsedItems.Contains(assetData.targetAssetId))
		{
			gameData.listMakupUsedItems.Add(assetData.targetAssetId);
		}
		if (!gameData.MakeupToolsRecordNameList.Contains(assetData.targetAssetId))
		{
			gameData.MakeupToolsRecordNameList.Add(assetData.targetAssetId);
		}
		// The signal is sent after every stroke that painted, even for an item already recorded.
		// The scene manager counts each category only once.
		TallenorSignals.MakeupCategoryOverSignal.Dispatch(assetData.targetCategoryType, assetData.targetAssetId);
	}

	void MoveTool(PointerEventData eventData)
	{
		// Without a camera among the parents, the tool keeps its old position.
		Camera uiCamera = GetComponentInParent<Camera>();
		if (uiCamera != null)
		{
			transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
		}
	}
}
