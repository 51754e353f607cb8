/*
 * A dress-up item button. An init signal hands it the cloth asset data, and from that it works out
 * the lock mode (rewarded video, rank or plain lock), loads its icon and sets its highlight.
 * Clicking a locked item opens a rewarded-ad confirm, the rank store or the mini store. Clicking
 * an unlocked item takes the cloth off if it is worn, or puts it on. The first time an asset is
 * worn, stars are awarded and the asset and category are recorded. A successful reward stores the
 * asset id and dispatches refreshButtonRvSignal, which makes every item re-evaluate its lock
 * state.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;
using System;
using TabTale;

public class GameDressupItemView : GameView, IPointerClickHandler,IPointerDownHandler
{
	public GameObject mLockekObj;

	public GameObject mGetFreeObj;

	private bool mIsUnlocked;

	public GameObject mSelectObj;

	public UnityEngine.UI.Image mTargetImage;

	private bool mIsSelect;

	private bool mIsRvReady;

	public GameProductId targetProductId = GameProductId.AllItems;
	
	public bool isNeverLock;

	public GameObject getFreeEffect;
	public GameObject rankLockUI;

	private bool useRvLock;
	private bool useRankLock;
	private int rankLockLevel;
	private bool rankLock;

	private GameSceneID curSceneId;

	/// <summary>
	/// goldCount is only ever set to 3; goldScore is recomputed on each first-time dress.
	/// </summary>
	private int goldCount = 3;
	private int goldScore = 35;

	[Inject]
	public TallenorAssetData clothAssetData
	{
		get;
		set;
	}

	[Inject]
	public InitUICategoryItemButtonSignal dressupItemInitSignal
	{
		get;
		set;
	}

	[Inject]
	public GamePlayerDressController dressController
	{
		get;
		set;
	}

	[Inject]
	public GameData gameData
	{
		get;
		set;
	}

	[Inject]
	public RequestRewardedAdsSignal requestRvSignal
	{
		get;
		set;
	}

	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal
	{
		get;
		set;
	}

	[Inject]
	public GameRecordStateModel recordStateModel
	{
		get;
		set;
	}

	[Inject]
	public SoundManager soundManager
	{
		get;
		set;
	}

	[Inject]
	public GamePluginManager pluginManager
	{
		get;
		set;
	}

	[Inject]
	public GameMainController mainController
	{
		get;
		set;
	}

	private string flurryValue
	{
		get
		{
			// Category type and index joined by an underscore, for example index 4 gives
			// "<category>_4"; used as the key in the plugin manager's rewarded-button records.
			return this.clothAssetData.targetCategoryType.ToString() + "_" + this.clothAssetData.targetIndex.ToString();
		}
	}

	protected override void OnRegister()
	{
		base.OnRegister();
		this.dressupItemInitSignal.AddListener(this.Init);
		TallenorSignals.uiItemSelectSignal.AddListener(this.ItemButtonSelectEvent);
		TallenorSignals.refreshButtonRvSignal.AddListener(this.InitLoackStatus);
		// Every lock overlay starts hidden; InitLoackStatus turns on the ones that apply once data
		// arrives.
		this.mLockekObj.SetActive(false);
		this.mGetFreeObj.SetActive(false);
		this.rankLockUI.SetActive(false);
		this.mSelectObj.SetActive(this.mIsSelect);
		// The scene id is captured once at registration and used for all later ad records of this
		// button.
		this.curSceneId = this.gameData.CurSceneID;
	}

	protected override void OnUnRegister()
	{
		// Clearing the effect prefab means a reward result arriving after unregister skips the
		// effect spawn.
		this.getFreeEffect = null;

		this.dressupItemInitSignal.RemoveListener(this.Init);
		TallenorSignals.uiItemSelectSignal.RemoveListener(this.ItemButtonSelectEvent);
		TallenorSignals.refreshButtonRvSignal.RemoveListener(this.InitLoackStatus);
		base.OnUnRegister();
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		this.soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		// A locked item never dresses the character; each branch below ends at the return.
		if (!this.mIsUnlocked) 
		{
			if (useRvLock && mIsRvReady)
			{
				StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode,success)=>{

					// In debug mode the reward result is applied immediately with this asset's id
					// as the key. Otherwise the button subscribes to the real result before
					// requesting the ad, so the callback cannot be missed.
					if (isDebugMode)
					{
						this.pluginManager.ButtonRvClickedRecord(this.curSceneId,this.flurryValue);
						OnClickRewardResultEvent(success,new GameElementData(GameElementType.State,this.clothAssetData.targetAssetId,0));
					}
					else
					{
						this.pluginManager.ButtonRvClickedRecord(this.curSceneId,this.flurryValue);
						this.rewardAdResultSignal.AddListener(this.OnClickRewardResultEvent);
						this.requestRvSignal.Dispatch(new GameElementData(GameElementType.State,this.clothAssetData.targetAssetId,0));
					}

				}, TallenorSettings.Instance.isRvTestMode, string.Empty));
			}
			else if (useRankLock && rankLock)
			{
				// The lock level is stored on gameData before the rank store popup opens.
				gameData.rankStoreLimitIndex = rankLockLevel;
				GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
			}
			else
			{
				GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
			}
				
			return;
		}

		// mIsSelect is not changed here; it changes only through InitButtonSelectStatus or
		// ItemButtonSelectEvent.
		if(this.mIsSelect)
		{
			dressController.mCurCharacterController.RemoveClothByClothAssetData(this.clothAssetData, true);
		}
		else
		{
			dressController.mCurCharacterController.MakeCharacterFaceToCamera(Camera.main.transform,null);
			dressController.mCurCharacterController.RequestNewClothByClothAssetData(this.clothAssetData, true);
			
			TallenorSignals.playDressAnimByTypeSignal.Dispatch(this.clothAssetData.targetCategoryType);



			// Stars are awarded once per asset. In a scene not yet completed the score is 35.
			// After a completion it is 25, or 35 for a lockDefault item.
			if(!dressController.changedDress.Contains(this.clothAssetData.targetAssetId)){
				int completeLevelCount = recordStateModel.GetSceneComplteCount(gameData.CurSceneID);
				if (completeLevelCount == 0){
					goldScore = 35;
					if(clothAssetData.lockDefault){
						goldCount = 3;
					}
				}else
				{
					goldScore = 25;
					if(clothAssetData.lockDefault){
						goldScore = 35;
						goldCount = 3;
					}
				}
				TallenorSignals.GenerateStarSingal.Dispatch(goldCount, goldScore);
				dressController.changedDress.Add(this.clothAssetData.targetAssetId);
			}

			// Records the category set by the category tab, so each category is counted once.
			if(!dressController.changedCategory.Contains(dressController.currentCategory)){
				dressController.changedCategory.Add(dressController.currentCategory);
			}
		}
	}

	private void Init(TallenorAssetData pTargetData)
	{
		this.clothAssetData = pTargetData;
		this.useRvLock = this.clothAssetData.AssetsHolder.useRvLock;
		this.useRankLock = this.clothAssetData.AssetsHolder.useRankLock;
		this.rankLockLevel = this.clothAssetData.AssetsHolder.rankLevel;

		// Every item whose index leaves remainder 1 when divided by 3 (indexes 1, 4, 7 and so on)
		// is forced into rewarded-video locking, whatever the holder says.
		if(this.clothAssetData.targetIndex % 3 == 1)
			this.useRvLock = true;

		this.InitIcon();
		this.InitLoackStatus();
		// Unsubscribing after the first call binds this button to the first asset data it
		// receives.
		this.dressupItemInitSignal.RemoveListener(this.Init);
	}

	private void InitIcon()
	{
		if (this.clothAssetData == null || this.clothAssetData.AssetsHolder.imageHolderList.Count < 1)
		{
			return;
		}
		string imageString = this.clothAssetData.AssetsHolder.imageHolderList[0].imagePath;
		Debug.LogWarning ("------------" + imageString + "---------" + this.clothAssetData.AssetsHolder.iconChangeColor);
		if (this.clothAssetData.AssetsHolder.iconChangeColor)
		{
			Material targetIconMat = (Resources.Load(imageString, typeof(Material))) as Material;
			// Instantiating copies the material, so changes made to this icon's material do not
			// alter the loaded resource shared by other users.
			targetIconMat = UnityEngine.Object.Instantiate(targetIconMat);
			this.mTargetImage.material = targetIconMat;
			Vector2 targetTextureSize = new Vector2(targetIconMat.GetTexture("_MainTex").width,targetIconMat.GetTexture("_MainTex").height);
			this.mTargetImage.GetComponent<RectTransform>().SetSize(targetTextureSize);
		}
		else
		{
			Sprite targetIconSprite = new Sprite();
			Texture2D targetTexture = (Resources.Load(imageString, typeof(Texture2D))) as Texture2D;
			// The sprite covers the whole texture, with its pivot at the bottom-left corner.
			targetIconSprite = Sprite.Create(targetTexture,new Rect(0,0,targetTexture.width,targetTexture.height),Vector2.zero);
			this.mTargetImage.sprite = targetIconSprite;
			this.mTargetImage.color = Color.white;
			this.mTargetImage.SetNativeSize();
		}

		this.InitButtonSelectStatus();
	}

	private void InitButtonSelectStatus()
	{
		if (dressController.mCurCharacterController == null)
		{
			return;
		}
		TallenorAssetData targetAssetData = dressController.mCurCharacterController.GetDressupStatusRef(this.clothAssetData.targetCategoryType);
		if (targetAssetData == null)
		{
			return;
		}

		// Highlighted only when the asset currently worn in this category has this item's id.
		this.mIsSelect = dressController.mCurCharacterController.GetDressupStatusRef(this.clothAssetData.targetCategoryType).targetAssetId == this.clothAssetData.targetAssetId;
		this.mSelectObj.SetActive(this.mIsSelect);
	}

	private void InitLoackStatus()
	{
		// Never-locked items skip every lock check and leave the overlays hidden from
		// registration.
		if (this.isNeverLock)
		{
			this.mIsUnlocked = true;
			return;
		}
		this.mLockekObj.SetActive(false);
		this.mGetFreeObj.SetActive(false);
		this.rankLockUI.SetActive(false);
		// Unlocked by default when the item is not lockDefault, when targetProductId has been
		// purchased, or when it is a default dress.
		this.mIsUnlocked = (!this.clothAssetData.lockDefault || TallenorStoreService.Instance.IsPurchasedByProductId(this.targetProductId) || this.gameData.IsDefaultDress(this.clothAssetData.targetAssetId));
		if (!this.mIsUnlocked)
		{
			if (useRvLock)
			{				
				this.mIsUnlocked = this.gameData.GetExistRvButtonData(this.clothAssetData.targetAssetId);
				if (!this.mIsUnlocked)
				{
					// If an ad is ready, the get-free overlay is shown; otherwise the plain lock
					// shows. Availability is recorded either way.
					this.mIsRvReady = pluginManager.RvIsReady;
					this.pluginManager.ButtonRvAvailableRecord(this.curSceneId,this.flurryValue,this.mIsRvReady);
					this.mLockekObj.SetActive(!this.mIsRvReady);
					this.mGetFreeObj.SetActive(this.mIsRvReady);
				}
			}
			else if (useRankLock)
			{
				// Locked when the current rank level is above rankLockLevel. For example, rank 5
				// against lock level 3 is locked, while rank 3 is not. The badge sprite is loaded
				// by level and placed 40 units below centre.
				rankLock = (mainController.curRankLevel > rankLockLevel);
				this.rankLockUI.SetActive(rankLock);
				var rankSprite = Resources.Load<Sprite>("league"+rankLockLevel);
				this.rankLockUI.GetComponent<UnityEngine.UI.Image>().sprite = rankSprite;
				this.rankLockUI.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
				this.rankLockUI.transform.localPosition = Vector3.down * 40f;
				this.mIsUnlocked = !rankLock;

			}else
			{
				this.mLockekObj.SetActive(true);
			}
		}
	}

	private void OnClickRewardResultEvent(bool pResult, GameElementData pData)
	{
		// Results for other items are ignored, and this button stays subscribed until its own
		// result arrives.
		if (pData.key != clothAssetData.targetAssetId)
			return;

		if(pResult)
		{
			if (this.getFreeEffect != null)
			{
				var effectObj = GameObject.Instantiate(this.getFreeEffect);
				effectObj.transform.SetParent(transform);
				effectObj.transform.localPosition = Vector3.zero;
				effectObj.transform.localEulerAngles = Vector3.zero;
				effectObj.transform.localScale = new Vector3(160f,130f,1f);
			}
			this.gameData.AddRvGetButtonDatas(this.clothAssetData.targetAssetId);
		}
		// The refresh runs even when the reward failed, so every item re-checks ad readiness and
		// its lock overlays.
		TallenorSignals.refreshButtonRvSignal.Dispatch();
		this.rewardAdResultSignal.RemoveListener(this.OnClickRewardResultEvent);
	}

	private void ItemButtonSelectEvent(TallenorAssetData pTargetData)
	{
		// Only items in the same category react. The matching item is highlighted and its siblings
		// are cleared.
		if (pTargetData.targetCategoryType != this.clothAssetData.targetCategoryType)
			return;

		this.mIsSelect = pTargetData.targetAssetId == this.clothAssetData.targetAssetId;
		this.mSelectObj.SetActive(this.mIsSelect);
	}
}
