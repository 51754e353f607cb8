/*
 * A draggable slot in the designed dance sequence, whose state is mirrored into shared GameData
 * arrays indexed by targetIndex. On registration it records its home parent and local position,
 * reads its lock state from the DanceTime purchase and publishes its slot entry through Init.
 * InitItemEvent fills the slot with a move's texture and selects it, while
 * ProcessDanceListItemChangeEvent re-reads the slot from designDanceDataArray and either redraws
 * or empties it. Dragging works only in the DesignDance step on an unlocked, filled slot. A drag
 * longer than 50 pixels hands the drop to GameData.CheckChangeDanceListItemData, and the item then
 * snaps back to its recorded home. Pressing a locked slot opens the store popup instead.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.mediation.impl;

public class DesignDanceListItemView : TabTale.GameView, IPointerDownHandler, IPointerUpHandler,IBeginDragHandler,IDragHandler,IEndDragHandler
{

	[Inject]
	public GameData gameData{
		get;
		set;
	}

	[Inject]
	public TabTale.SoundManager soundManager{
		get;
		set;
	}

	[Inject]
	public GameRecordStateModel recordStateModel{
		get;
		set;
	}

	[Inject]
	public TabTale.InventoryStateModel inventoryStateModel{
		get;
		set;
	}

	[Inject]
	public ProcessDanceStepSignal processDanceStepSignal{
		get;
		set;
	}

	[Inject]
	public GamePluginManager pluginManager{
		get;
		set;
	}

	public GameObject lockEffectObj;
	public GameObject tipEffectObj;
	public GameObject selectEffectObj;
	public GameObject deleteButton;

	public GameObject targetDragParent;
	private GameObject targetRecordParent;

	private Vector3 recordPos;
	/// <summary>
	/// Animation index shown by this slot; -1 means empty, and Init writes -1 into the shared array
	/// while the slot is empty or locked.
	/// </summary>
	private int targetAnimIndex = -1;

	[SerializeField]
	private int targetIndex;

	[SerializeField]
	private bool isLocked;
	/// <summary>
	/// When set, InitLoackStatus treats the slot as unlocked whatever the purchase state.
	/// </summary>
	public bool neverLocked;
	private bool isTipShow;

	/// <summary>
	/// Extra shift applied in the item's own local space after it is moved under the pointer.
	/// </summary>
	public Vector3 offsetPos = Vector3.zero;
	private Vector2 startDragPos = Vector2.zero;

	private Camera uiCamera;
	private bool isInit;

	public GameObject imageShield;

	/// <summary>
	/// The home parent and local position must be captured here, before any drag reparents the
	/// item, because MoveTargetObj's reset returns to them. refreshButtonRvSignal re-runs the lock
	/// check so a purchase unlocks the slot without reloading.
	/// </summary>
	protected override void OnRegister ()
	{
		base.OnRegister ();
		gameData.initDanceListItemSignal.AddListener (InitItemEvent);
		gameData.curDanceListSelectSignal.AddListener (ProcessDanceListItemSelectedEvent);
		gameData.curDanceListSelectByIndexSignal.AddListener (ProcessDanceListItemSelectByIndexEvent);
		gameData.setDanceItemListItemDataSignal.AddListener (ProcessDanceListItemChangeEvent);
		processDanceStepSignal.AddListener (ProcessDanceStepEvent);
		uiCamera = GetComponentInParent<Camera> ();

		tipEffectObj.SetActive (false);
		selectEffectObj.SetActive (false);
		deleteButton.SetActive (false);
		targetRecordParent = transform.parent.gameObject;
		recordPos = transform.localPosition;
		TallenorSignals.refreshButtonRvSignal.AddListener (InitLoackStatus);
		
		InitLoackStatus ();
		Init ();
	}

	protected override void OnUnRegister ()
	{
		gameData.initDanceListItemSignal.RemoveListener (InitItemEvent);
		gameData.curDanceListSelectSignal.RemoveListener (ProcessDanceListItemSelectedEvent);
		gameData.curDanceListSelectByIndexSignal.RemoveListener (ProcessDanceListItemSelectByIndexEvent);
		gameData.setDanceItemListItemDataSignal.RemoveListener (ProcessDanceListItemChangeEvent);
		TallenorSignals.refreshButtonRvSignal.RemoveListener (InitLoackStatus);
		processDanceStepSignal.RemoveListener (ProcessDanceStepEvent);
		base.OnUnRegister ();
	}

	/// <summary>
	/// imageShield stays on from press until release; pressing a locked slot marks DanceTime as the
	/// product to show and opens the store popup.
	/// </summary>
	public void OnPointerDown (PointerEventData eventData)
	{
		if (gameData.curDanceStep != DanceStep.DesignDance) {
			return;
		}

		if (imageShield != null) {
			imageShield.SetActive (true);
		}

		soundManager.PlaySound (CustomSoundMapping.Map.CategoryItemButtonClick,TabTale.SoundLayer.Main);
		if (isLocked) {
			gameData.LimitShowSceneProductId = GameProductId.DanceTime;
			gameData.isLimitShowScene = true;
			GameMainController.Instance.ShowPopup ("MiniStorePrefab", TabTale.IModalMaskType.Masked);
			return;
		}
	}



	public void OnPointerUp (PointerEventData eventData)
	{
		if (gameData.curDanceStep != DanceStep.DesignDance) {
			return;
		}

		if (imageShield != null) {
			imageShield.SetActive (false);
		}

		if (isLocked) {
			return;
		}

	}

	/// <summary>
	/// Reparenting under targetDragParent lets the item move freely outside its list; startDragPos
	/// is kept for the distance test in OnEndDrag.
	/// </summary>
	public void OnBeginDrag (PointerEventData eventData)
	{
		if (gameData.curDanceStep != DanceStep.DesignDance) {
			return;
		}
		
		if (isLocked || !isInit) {
			return;
		}
		tipEffectObj.SetActive (false);
		deleteButton.SetActive (false);
		selectEffectObj.SetActive (false);
		startDragPos = eventData.position;
		transform.SetParent (targetDragParent.transform);
	}

	public void OnDrag (PointerEventData eventData)
	{
		if (gameData.curDanceStep != DanceStep.DesignDance) {
			return;
		}
		
		if (isLocked || !isInit) {
			return;
		}
		MoveTargetObj (eventData.position);
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		if (gameData.curDanceStep != DanceStep.DesignDance) {
			return;
		}
		
		if (isLocked || !isInit) {
			return;
		}


		// Squared screen distance, so 2500 means 50 pixels; a drag of (30, 40) gives exactly 2500,
		// is not greater, and is treated as no move.
		if (Vector2.SqrMagnitude(eventData.position - startDragPos) > 2500) {
			gameData.CheckChangeDanceListItemData (uiCamera, targetIndex, transform);
			gameData.checkDesignDanceOverSignal.Dispatch ();
		} 
		// The item always goes back to its recorded slot, then selection visuals are reapplied for
		// whatever curDanceListIndex is now.
		MoveTargetObj (eventData.position, true);
		ProcessDanceListItemSelectedEvent (gameData.curDanceListIndex);
	}



	/// <summary>
	/// Without reset, the screen point is converted to world space through uiCamera, then
	/// TransformPoint moves it further by offsetPos in the item's own axes.
	/// </summary>
	private void MoveTargetObj (Vector2 pScreenPos, bool pReset = false)
	{
		if (pReset) {
			transform.SetParent (targetRecordParent.transform);
			transform.localPosition = recordPos;
		} else {
			var targetPos = uiCamera.ScreenToWorldPoint (pScreenPos);
			transform.position = targetPos;
			transform.position = transform.TransformPoint (offsetPos);
		}
	}

	/// <summary>
	/// Locked or empty slots publish -1 and a false advanced flag; unlocked slots join
	/// listAvailableDanceItem once, the Contains check keeping duplicates out, and that list's
	/// count is the number of slots needed to finish the design.
	/// </summary>
	private void Init ()
	{
		gameData.designDanceDataArray [targetIndex] = isLocked || !isInit ? -1 : targetAnimIndex;
		gameData.designDanceAdvancedArray [targetIndex] = !isLocked && isInit && gameData.designDanceAdvancedArray [targetIndex];
		gameData.danceListItemPosArray [targetIndex] = transform;
		if (!isLocked && !gameData.listAvailableDanceItem.Contains (targetIndex)) {
			gameData.listAvailableDanceItem.Add (targetIndex);
		}
	}

	public bool IsLocked {
		get {
			return isLocked;
		}
	}


	/// <summary>
	/// Every item receives this signal and ignores it unless the index matches. A filled slot
	/// becomes the current selection, and dispatching curDanceListSelectByIndexSignal turns the tip
	/// off on every other item.
	/// </summary>
	private void InitItemEvent (int pTargetIndex, Texture2D pTexture, int pIndex, bool pIsAdvanced)
	{
		if (pTargetIndex != targetIndex) {
			return;
		}

		if (isLocked) {
			gameData.LimitShowSceneProductId = GameProductId.DanceTime;
			gameData.isLimitShowScene = true;
			GameMainController.Instance.ShowPopup ("MiniStorePrefab", TabTale.IModalMaskType.Masked);
			return;
		}

		GetComponent<Image> ().sprite = 
				Sprite.Create (pTexture, new Rect (0, 0, pTexture.width, pTexture.height), Vector2.one * 0.5f);
		GetComponent<Image> ().color = Color.white;
		GetComponent<Image> ().SetNativeSize ();
		targetAnimIndex = pIndex;
		gameData.designDanceDataArray [targetIndex] = pIndex;
		gameData.designDanceAdvancedArray [targetIndex] = pIsAdvanced;
		isInit = true;
		selectEffectObj.SetActive (true);
		deleteButton.SetActive (true);
		gameData.curDanceListIndex = targetIndex;
		tipEffectObj.SetActive (gameData.curDanceListIndex == targetIndex);
		gameData.curDanceListSelectByIndexSignal.Dispatch (gameData.curDanceListIndex);

		if (!GameMainController.Instance.isGuideOver) {
			pluginManager.LogEvent ("FirstTimeFlow_6_Dance_Move_Selected");
		}
	}

	/// <summary>
	/// isTipShow is updated even for an empty slot, but its effects and delete button are only
	/// shown once the slot holds a move.
	/// </summary>
	private void ProcessDanceListItemSelectedEvent (int pTargetIndex)
	{
		Debug.LogError ("pTargetIndex:" + pTargetIndex +"\ttargetIndex:" +   targetIndex);
		isTipShow = pTargetIndex == targetIndex;
		if (targetAnimIndex < 0) {
			return;
		}

		tipEffectObj.SetActive (isTipShow);
		deleteButton.SetActive (true);
		selectEffectObj.SetActive (true);
		
	}


	/// <summary>
	/// Only the item whose index matches updates curDanceListIndex; every item sets its tip from
	/// the comparison.
	/// </summary>
	private void ProcessDanceListItemSelectByIndexEvent (int pSortIndex)
	{
		bool isSelected = pSortIndex == targetIndex;
		tipEffectObj.SetActive (isSelected);
		if (isSelected) {
			gameData.curDanceListIndex = targetIndex;
		}
	}

	/// <summary>
	/// The shared array is the source of truth here: a negative entry or a null texture clears the
	/// slot back to empty and hides all its controls.
	/// </summary>
	private void ProcessDanceListItemChangeEvent (int pTargetIndex, Texture2D pTexture)
	{
		if (targetIndex != pTargetIndex) {
			return;
		}

		targetAnimIndex = gameData.designDanceDataArray [pTargetIndex];
		isInit = targetAnimIndex >= 0;
		if (targetAnimIndex < 0 || pTexture == null) {
			gameData.designDanceDataArray [pTargetIndex] = -1;
			targetAnimIndex = -1;
			GetComponent<Image> ().sprite = null;
			GetComponent<Image> ().color = Color.clear;
			selectEffectObj.SetActive (false);
			deleteButton.SetActive (false);
			tipEffectObj.SetActive (false);
			isInit = false;
		} else {
			GetComponent<Image> ().sprite = 
				Sprite.Create (pTexture, new Rect (0, 0, pTexture.width, pTexture.height), Vector2.one * 0.5f);
			GetComponent<Image> ().color = Color.white;
			GetComponent<Image> ().SetNativeSize ();
			selectEffectObj.SetActive (true);
			deleteButton.SetActive (true);
			tipEffectObj.SetActive (gameData.curDanceListIndex == targetIndex);
		}
	}

	/// <summary>
	/// Locked unless DanceTime has been bought, with neverLocked overriding; Init then republishes
	/// the slot so locked slots drop out of the shared data as -1.
	/// </summary>
	private void InitLoackStatus ()
	{
		isLocked = !TallenorStoreService.Instance.IsPurchasedByProductId (GameProductId.DanceTime);
		if (neverLocked) {
			isLocked = false;
		}
		lockEffectObj.SetActive (isLocked);
		Init ();
	}

	/// <summary>
	/// Empty slots ignore step changes. PlayDance hides every control, and DesignDance restores
	/// them with the tip only on the selected slot.
	/// </summary>
	private void ProcessDanceStepEvent (DanceStep pStep)
	{
		if (!isInit) {
			return;
		}

		var isSelect = gameData.curDanceListIndex == targetIndex;
		switch (pStep) {
			case DanceStep.PlayDance:
				tipEffectObj.SetActive (false);
				selectEffectObj.SetActive (false);
				deleteButton.SetActive (false);
				
				break;
			case DanceStep.DesignDance:
				tipEffectObj.SetActive (isSelect);
				selectEffectObj.SetActive (true);
				deleteButton.SetActive (true);
				break;
			}
	}

}
