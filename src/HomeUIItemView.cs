/*
 * Drives one clickable face-design item button on the home screen. The item's data comes in once
 * through the face-item init signal. It sets the icon, design step, morph index and lock state. A
 * click either opens the rewarded-ad or store flow for a locked item, or dispatches the shared
 * selection signal. Every item view listens to that signal, so the matching one lights up and the
 * rest of the same step clear. That also keeps gameData.designFaceDataList in sync. Lock visuals
 * are rebuilt whenever the refresh signal fires, for example after an ad reward.
 */
using TabTale;
using FaceDesign;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HomeUIItemView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler 
{
	[SerializeField]
	private DesignFaceStep targetStep;

	[SerializeField]
	private int targetMorphIndex;
	public GameObject selectEffectObj;

	[SerializeField]
	private string selfName = string.Empty;

	/// <summary>
	/// True while this item is the chosen one for its step. It drives selectEffectObj and, when
	/// recordSelect is on, membership in designFaceDataList.
	/// </summary>
	private bool isSelect;
	[SerializeField]
	private bool enableUnSelect;
	public bool isLocked;

	/// <summary>
	/// Whether a rewarded ad was available at the last lock refresh. A click on a locked item opens
	/// the ad popup only when this is true.
	/// </summary>
	private bool mIsRvReady = false;
	public GameObject lockEffectObj;
	public GameObject getFreeObj;
	public GameObject getFreeEffect;

	/// <summary>
	/// When false, selection changes only update the highlight and are never written to
	/// designFaceDataList.
	/// </summary>
	[SerializeField]
	private bool recordSelect = true;
	/// <summary>
	/// When true, clicking an already selected item dispatches the selection again instead of
	/// taking the unselect path.
	/// </summary>
	[SerializeField]
	private bool workUnderSelect;

	[Inject]
	public GameData gameData {get; set;}
	[Inject]
	public SoundManager soundManager {get; set;}
	[Inject]
	public InventoryStateModel inventoryStateModel {get; set;}

	[Inject]
	public TabTale.Publishing.IRewardedAds rewardedAds {get; set;}
	[Inject]
	public RequestRewardedAdsSignal requestRvSignal {get; set;}
	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal {get; set;}

	[Inject]
	public GamePluginManager pluginManager {get; set;}
	[Inject]
	public GameRecordStateModel recordStateModel {get; set;}

	[SerializeField]
	private bool useScale;
	public Vector3 toScale = Vector3.one * 1.1f;
	/// <summary>
	/// OnPointerUp always restores this value, Vector3.one, not the scale the button had before it
	/// was pressed.
	/// </summary>
	private Vector3 recordScale = Vector3.one;

	/// <summary>
	/// Captured at registration and passed to the rewarded-button analytics calls.
	/// </summary>
	private GameSceneID curSceneId;
	public bool useRvLock;

	protected override void OnRegister()
	{
		base.OnRegister ();

		// Subscribing here, before the manager dispatches item data, lets this view receive its
		// own item in Init.
		FaceDesignData.instance.initFaceItemSignal.AddListener (Init);
		gameData.curDesignFaceItemSelectSignal.AddListener (OnButtonSelectedEvent);

		TallenorSignals.refreshButtonRvSignal.AddListener (InitLoackStatus);
		if (lockEffectObj != null) {
			lockEffectObj.SetActive (false);
		}
		if (getFreeObj != null) {
			getFreeObj.SetActive (false);
		}
		// Both helper objects start hidden. InitLoackStatus shows them again once the item's lock
		// data is known.
		curSceneId = gameData.CurSceneID;

	}

	protected override void OnUnRegister()
	{
		FaceDesignData.instance.initFaceItemSignal.RemoveListener (Init);
		selectEffectObj = null;
		lockEffectObj = null;
		getFreeObj = null;
		getFreeEffect = null;
		TallenorSignals.refreshButtonRvSignal.RemoveListener (InitLoackStatus);

		gameData.curDesignFaceItemSelectSignal.RemoveListener (OnButtonSelectedEvent);
		base.OnUnRegister();
	}

	/// <summary>
	/// Sets the icon and native size from the item's resource path, and copies its step, id, morph
	/// index and lock flags. The initial selection comes from the saved design list.
	/// </summary>
	private void Init(FaceDesignItem pItem)
	{
		GetComponent<Image> ().sprite = Resources.Load<Sprite> (pItem.iconPath);
		GetComponent<Image> ().SetNativeSize ();
		targetStep = pItem.faceStep;
		selfName = pItem.itemId;
		targetMorphIndex = pItem.morphIndex;
		isLocked = pItem.isLock;
		useRvLock = pItem.useRvLock;
		if (recordSelect) {
			isSelect = gameData.designFaceDataList.Contains (selfName);
		}

		if (selectEffectObj != null) {
			selectEffectObj.SetActive (isSelect);
		}

		// Unsubscribing after the first item means later dispatches of this signal go only to
		// views that are still waiting for their data.
		FaceDesignData.instance.initFaceItemSignal.RemoveListener (Init);
		InitLoackStatus ();
	}

	public void OnPointerClick (PointerEventData eventData){
		if (isLocked) {
			// A locked item with an ad ready shows the confirm popup. In debug mode the result
			// goes straight to RewardResultEvent with no ad. Otherwise this view listens for the
			// ad result and requests the ad.
			if (useRvLock && mIsRvReady) {
				
				StartCoroutine (pluginManager.ShowWatchRvConfirmPopup (delegate (bool isDebugMode, bool success) {
					if(isDebugMode)
					{
						////HUB USAGE - Rv button
						pluginManager.ButtonRvClickedRecord(curSceneId, selfName);

						RewardResultEvent(success, new GameElementData(GameElementType.State, selfName, 0));
					}
					else
					{
						////HUB USAGE - Rv button
						pluginManager.ButtonRvClickedRecord(curSceneId, selfName);
						
						rewardAdResultSignal.AddListener (RewardResultEvent);
						requestRvSignal.Dispatch(new GameElementData(GameElementType.State, selfName, 0));
					}
				}, TallenorSettings.Instance.isRvTestMode));

				return;
			}
			// Any other locked item opens the store popup.
			GameMainController.Instance.ShowPopup ("MiniStorePrefab", IModalMaskType.Masked);
			return;
		}
		// Clicking the selected item sends a name that differs from every item's own name. As a
		// result, each view of that step, including this one, clears its selection.
		if (isSelect && !workUnderSelect) {
			if (enableUnSelect) {
				gameData.curDesignFaceItemSelectSignal.Dispatch (targetStep, selfName + "unSelect", targetMorphIndex);
			}
			return;
		}
		gameData.curDesignFaceItemSelectSignal.Dispatch (targetStep, selfName, targetMorphIndex);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		soundManager.PlaySound (CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);
		if (useScale) {
			transform.localScale = toScale;
		}
		// The home scene manager handles this press by hiding its design-face tip.
		gameData.curDanceButtonUIPressSignal.Dispatch(selfName);
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (useScale) {
			transform.localScale = recordScale;
		}
	}

	/// <summary>
	/// Changes the select item button status.
	/// </summary>
	/// <param name="pStep">P step.</param>
	/// <param name="pTargetName">P target name.</param>
	private void OnButtonSelectedEvent(DesignFaceStep pStep, string pTargetName, int pIndex)
	{
		// Events for other steps, or with an empty name, are ignored. A valid event for this step
		// sets the highlight on exactly the item whose name matches.
		if (pStep != targetStep ||  string.IsNullOrEmpty (pTargetName))
		{
			return;
		}
		isSelect = pTargetName == selfName ;

		if (selectEffectObj != null) {
			selectEffectObj.SetActive (isSelect);
		}

		if (!recordSelect) {
			return;
		}

		// The list is only changed when its contents differ from isSelect, so an id is never added
		// twice.
		if (!isSelect && gameData.designFaceDataList.Contains (selfName)) {
			gameData.designFaceDataList.Remove (selfName);
		}else if(isSelect && !gameData.designFaceDataList.Contains(selfName)){
			gameData.designFaceDataList.Add (selfName);
		}
	}

	/// <summary>
	/// First hides both lock visuals, then rebuilds them. Once isLocked is false this returns
	/// early, so an unlocked item stays unlocked. An item unlocks if the all-items product was
	/// bought or its rewarded-ad unlock is recorded. For an ad-lockable item that stays locked, the
	/// free badge shows when an ad is ready, and the lock icon shows otherwise. A plain locked item
	/// only shows the lock icon.
	/// </summary>
	private void InitLoackStatus()
	{
		if (lockEffectObj != null) {
			lockEffectObj.SetActive (false);
		}
		if (getFreeObj != null) {
			getFreeObj.SetActive (false);
		}
		if (!isLocked) {
			return;
		}

		isLocked = !(TallenorStoreService.Instance.IsPurchasedByProductId (GameProductId.AllItems) || gameData.GetExistRvButtonData (selfName));

		if (isLocked) {
			if (useRvLock) {
				isLocked = !gameData.GetExistRvButtonData(selfName);

				if(isLocked)
				{
					mIsRvReady = pluginManager.RvIsReady;
					
					////HUB USAGE - Rv button
					pluginManager.ButtonRvAvailableRecord(curSceneId, selfName, mIsRvReady);

					if (lockEffectObj != null) {
						lockEffectObj.SetActive (!mIsRvReady);
					}
					if (getFreeObj != null) {
						getFreeObj.SetActive (mIsRvReady);
					}
				}
			} else {
				if (lockEffectObj != null) {
					lockEffectObj.SetActive (true);
				}
			}
		}
	}

	private void RewardResultEvent(bool pResult, GameElementData pData)
	{
		// The result signal is shared. Results for other items return early and leave this
		// listener in place for this item's own result.
		if (pData.key != selfName) {
			return;
		}
		if (pResult) {
			if (getFreeEffect != null) {
				var effect = GameObject.Instantiate (getFreeEffect);
				effect.transform.SetParent (transform);
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localEulerAngles = Vector3.zero;
				// The reward effect is sized with a fixed 160 × 130 local scale under the button.
				effect.transform.localScale = new Vector3 (160, 130, 1);
			}
			gameData.AddRvGetButtonDatas (selfName);
		}

		// Refreshing every item button re-runs InitLoackStatus, and the stored reward unlocks this
		// one.
		TallenorSignals.refreshButtonRvSignal.Dispatch ();

		rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}
}
