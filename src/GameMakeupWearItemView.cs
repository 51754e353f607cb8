/*
 * Drives one makeup item button, which shows an icon, a lock or free-by-video overlay, and a
 * selection highlight. The view gets its asset data once through the init signal, then loads the
 * icon and works out whether the item is unlocked. An item counts as unlocked if it is not locked
 * by default, was bought, was unlocked by a rewarded video, or is a default dress. Clicking a
 * locked item offers a rewarded video when video unlocking applies and an ad is ready, and opens
 * the mini store otherwise. Clicking an unlocked item removes it if it is worn, or else wears it
 * and grants stars the first time. Global signals keep the highlight in step with other buttons of
 * the same category and recheck lock state after any video result.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameMakeupWearItemView : GameView, IPointerClickHandler, IPointerDownHandler
{
	public GameObject mLockekObj;
	public GameObject mGetFreeObj;
	public GameObject mSelectObj;

	public Image mTargetImage;
	public GameProductId targetProductId = GameProductId.AllItems;

	private bool mIsUnlocked;
	private bool mIsRvReady;
	private bool mIsSelect;
	/// <summary>
	/// Both arrays are indexed by the MakeUp scene completion count: 1 uses [0], 2 uses [1], 3 uses
	/// [2], and any other count uses [3]. RVstarVale applies to items locked by default.
	/// </summary>
	private int[] starVale = new int[]{35,13,10,5};
	private int[] RVstarVale = new int[]{35,25,20,18};
	public GameObject getFreeEffect;
	public GameObject rankLockUI;

	private GameSceneID curSceneId;
	/// <summary>
	/// Copied from the asset holder in Init, and forced true when the parent's sibling index mod 3
	/// is 1, for example indices 1, 4 and 7.
	/// </summary>
	private bool useRvLock;

	[Inject]
	public TallenorAssetData makeupAssetData { get; set; }

	[Inject]
	public InitUICategoryItemButtonSignal makeupItemInitSignal { get; set; }

	[Inject]
	public GamePlayerDressController dressController { get; set; }

	[Inject]
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public RequestRewardedAdsSignal requestRvSignal { get; set; }

	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	[Inject]
    public GameRecordStateModel gameRecord{ get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel{ get; set; }

	#region View events handling
	/// <summary>
	/// The overlays stay hidden until Init decides the lock state, and the scene id is captured for
	/// the record calls.
	/// </summary>
	protected override void OnRegister()
	{
		base.OnRegister();
		makeupItemInitSignal.AddListener(Init);
		TallenorSignals.uiItemSelectSignal.AddListener(ItemButtonSelectedEvent);
		TallenorSignals.refreshButtonRvSignal.AddListener(InitLoackStatus);

		mLockekObj.SetActive(false);
		mGetFreeObj.SetActive(false);
		mSelectObj.SetActive(false);
		rankLockUI.SetActive(false);

		curSceneId = gameData.CurSceneID;
	}

	protected override void OnUnRegister()
	{
		getFreeEffect = null;
		makeupItemInitSignal.RemoveListener(Init);
		TallenorSignals.uiItemSelectSignal.RemoveListener(ItemButtonSelectedEvent);
		TallenorSignals.refreshButtonRvSignal.RemoveListener(InitLoackStatus);
        base.OnUnRegister();
    }
    #endregion

    /// <summary>
    /// Used as a label in the plugin records. For example, Makeup_Cheek with targetIndex 2 gives
    /// "Makeup_Cheek_3", which becomes "Cheek_3".
    /// </summary>
    private string flurryValue
    {
        get
        {
            string curValue = makeupAssetData.targetCategoryType.ToString() + "_" + (makeupAssetData.targetIndex + 1);
            curValue = curValue.Replace("Makeup_", string.Empty);
            return curValue;
        }
    }

    private void Init(TallenorAssetData pTargetTallenorAssetData)
	{
		makeupAssetData = pTargetTallenorAssetData;
		useRvLock = makeupAssetData.AssetsHolder.useRvLock;
		if (transform.parent.GetSiblingIndex() % 3 == 1) {
			useRvLock = true;
		}
		InitIcon();
		InitLoackStatus();

        // Unsubscribing here means this view handles the init signal only once, so later
        // dispatches do not replace its data.
        makeupItemInitSignal.RemoveListener(Init);
    }

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!mIsUnlocked) {
			if (useRvLock && mIsRvReady) {
				StartCoroutine (pluginManager.ShowWatchRvConfirmPopup(
					delegate(bool isDebugMode, bool success) {
						// In debug mode the result is applied at once. Otherwise the view
						// subscribes to the result signal before dispatching the request, so the
						// answer is not missed.
						if (isDebugMode) {
                            pluginManager.ButtonRvClickedRecord(curSceneId, flurryValue);
							RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
						}else{
                            pluginManager.ButtonRvClickedRecord(curSceneId, flurryValue);
							rewardAdResultSignal.AddListener(RewardResultEvent);
							requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId, 0));
						}
					}, TallenorSettings.Instance.isRvTestMode, string.Empty));
			} else {
				GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
			}
		}
		else
		{
			if (mIsSelect)
			{
				dressController.mCurCharacterController.RemoveClothByClothAssetData(makeupAssetData);
			}
			else
			{
                    // Stars are dispatched only while this asset id is absent from changedDress,
                    // and adding the id afterwards blocks repeat rewards.
                    if(!dressController.changedDress.Contains(makeupAssetData.targetAssetId)){
						int rank = 0; 
						// Items locked by default give 7 stars, and the others give 3.
						int starNum = makeupAssetData.lockDefault?7:3;
						// For example, a completion count of 2 on a default-locked item gives
						// RVstarVale[1], which is 25. A count of 0 or 5 uses index 3.
						switch (gameRecord.GetSceneComplteCount(GameSceneID.MakeUp))
						{
						case 1:
							rank = makeupAssetData.lockDefault ? RVstarVale[0]:starVale[0];
							break;
						case 2:
							rank = makeupAssetData.lockDefault ? RVstarVale[1]:starVale[1];							break;
						case 3:
							rank = makeupAssetData.lockDefault ? RVstarVale[2]:starVale[2];
							break;
						default:
							rank = makeupAssetData.lockDefault ? RVstarVale[3]:starVale[3];
							break;
						}
						TallenorSignals.GenerateStarSingal.Dispatch(starNum,rank);
						dressController.changedDress.Add(makeupAssetData.targetAssetId);
					}
                // The camera moves to the category's position over 0.3 seconds, while the field of
                // view changes immediately.
                LeanTween.moveLocal(Camera.main.gameObject, gameData.GetCategoryTypeCamPos(makeupAssetData.targetCategoryType), 0.3f).setEase(LeanTweenType.easeOutQuad);
				Camera.main.fieldOfView = gameData.GetCategoryTypeCamView(makeupAssetData.targetCategoryType);
				dressController.mCurCharacterController.MakeCharacterFaceToCamera(null,null);
				dressController.mCurCharacterController.RequestNewClothByClothAssetData(makeupAssetData);
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
	}

	private void InitIcon()
	{
		// Returning early here also skips InitButtonSelectStatus, so the highlight is not set.
		if (makeupAssetData == null || makeupAssetData.AssetsHolder.imageHolderList.Count < 1) {
			return;
		}

		string path = makeupAssetData.AssetsHolder.imageHolderList[0].imagePath;
		Debug.LogWarning("------------" + path + "---------" + makeupAssetData.AssetsHolder.iconChangeColor + "-----" + makeupAssetData.targetIndex);
		if (makeupAssetData.AssetsHolder.iconChangeColor == true) {
			Material m = Resources.Load(path, typeof(Material)) as Material;
			// The loaded material is instantiated so that changes on this button do not alter the
			// shared asset. The image is then sized to the material's main texture.
			m = GameObject.Instantiate<Material>(m);
			mTargetImage.material = m;
			Vector2 rect = new Vector2(m.GetTexture("_MainTex").width, m.GetTexture("_MainTex").height);
			mTargetImage.GetComponent<RectTransform>().SetSize(rect);
		} else {
			Sprite sprite = new Sprite();
			Texture2D texture = Resources.Load(path, typeof(Texture2D)) as Texture2D;
			// A zero pivot puts the sprite's origin at its bottom-left corner.
			sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), Vector2.zero);

			mTargetImage.sprite = sprite;
			mTargetImage.color = Color.white;
			mTargetImage.SetNativeSize();
		}
		InitButtonSelectStatus();
	}

	private void InitButtonSelectStatus()
	{
		if (dressController.mCurCharacterController == null) {
			return;
		}

		TallenorAssetData tempCurStatus = dressController.mCurCharacterController.GetDressupStatusRef(makeupAssetData.targetCategoryType);
		// With nothing worn in this category, the highlight stays as it was.
		if (tempCurStatus == null) {
			return;
		}

		mIsSelect = dressController.mCurCharacterController.GetDressupStatusRef(makeupAssetData.targetCategoryType).targetAssetId == makeupAssetData.targetAssetId; 
		mSelectObj.SetActive(mIsSelect);
	}

	private void InitLoackStatus()
	{
		mLockekObj.SetActive(false);
		mGetFreeObj.SetActive(false);
		
		// Any one of these four conditions unlocks the item.
		mIsUnlocked = !makeupAssetData.lockDefault ||
			TallenorStoreService.Instance.IsPurchasedByProductId(targetProductId) ||
			gameData.GetExistRvButtonData(makeupAssetData.targetAssetId) || 
			gameData.IsDefaultDress(makeupAssetData.targetAssetId);

		if (!mIsUnlocked) {
			if (useRvLock)
            {
				mIsUnlocked = gameData.GetExistRvButtonData (makeupAssetData.targetAssetId);
				if (!mIsUnlocked) {
					// Under video locking, the free overlay shows when an ad is ready and the lock
					// overlay shows otherwise, and availability is recorded each time.
					mIsRvReady = pluginManager.RvIsReady;
                    pluginManager.ButtonRvAvailableRecord(curSceneId, flurryValue, mIsRvReady);
					mLockekObj.SetActive (!mIsRvReady);
					mGetFreeObj.SetActive (mIsRvReady);
				}
			} else {
				// Without video locking, the lock overlay shows, and a click opens the store.
				mLockekObj.SetActive (true);
			}
		}
	}


	private void RewardResultEvent(bool pResult, GameElementData pData)
	{
		// Results for other assets are ignored, and this view stays subscribed to the result
		// signal.
		if (pData.key != makeupAssetData.targetAssetId) {
			return;
		}
		if (pResult) {
			if (getFreeEffect != null)
			{
				GameObject go = GameObject.Instantiate(getFreeEffect) as GameObject;
				go.transform.SetParent(transform);
				go.transform.localPosition = Vector3.zero;
				go.transform.localEulerAngles = Vector3.zero;
				go.transform.localScale = new Vector3(160f, 130f, 1f);
			}
			gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);
		}
		// Every button listening to the refresh signal reruns InitLoackStatus, whether or not the
		// video succeeded.
		TallenorSignals.refreshButtonRvSignal.Dispatch();
		rewardAdResultSignal.RemoveListener(RewardResultEvent);
	}

	private void ItemButtonSelectedEvent(TallenorAssetData pTargetAssetData)
	{
		// Only buttons in the same category react. The selected asset turns its highlight on and
		// the others in that category turn theirs off.
		if (pTargetAssetData.targetCategoryType != makeupAssetData.targetCategoryType) {
			return;
		}
		mIsSelect = pTargetAssetData.targetAssetId == makeupAssetData.targetAssetId;
		mSelectObj.SetActive(mIsSelect);
	}
}
