/*
 * One item button in the hair salon panel (a hair style, colour or head dress) that shows its
 * icon, its lock state and its selection. Init receives SalonItemData, chooses the lock mode and
 * analytics key, loads the icon, and then decides whether the item is unlocked. Selection is
 * shared through the gameData fields mCurColorSelectData, mCurHairTypeSelectdata and
 * mCurHeadDressSelectdata. A click writes the field for its type and dispatches
 * HairSalonSelectItemSignal, so every item view re-reads those fields in ItemButtonSelectEvent.
 * Colour clicks also dispatch HairSalonChangeHairTypeColorSignal, which hair-style items use to
 * swap or tint their material.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using UnityEngine.EventSystems;

public class GameSalonItemView : GameView, IPointerClickHandler, IPointerDownHandler {
	public SalonItemType type;
	public SalonItemData itemData;
	public GameProductId targetProductId = GameProductId.AllItems;
	public GameObject mLockekObj;
	public GameObject mGetFreeObj;
	/// <summary>
	/// Set by InitLoackStatus; when it is false, OnPointerClick sends the user to an ad or a store
	/// instead of selecting.
	/// </summary>
	private bool mIsUnlocked = false;
	public GameObject mSelectObj;
	public Image mTargetImage;
	private bool mIsSelect = false;
	/// <summary>
	/// The analytics key for this item, replaced in Init with a type-specific name built from
	/// Index.
	/// </summary>
	private string rvValue = "hair";
	private bool mIsRvReady;
	public bool isNeverLock = false;

	public GameObject getFreeEffect;

	[Inject]
	public InventoryStateModel inventoryStateModel{ get; set;}

	[Inject]
	public GameData gameData{ get; set; }
	[Inject]
	public TabTale.Publishing.IRewardedAds rewardedAds{ get; set; }
	[Inject]
	public RequestRewardedAdsSignal requestRvSignal{ get; set;}
	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal{ get; set; }
	[Inject]
	public GameRecordStateModel recordStateModel{ get; set; }
	[Inject]
	public SoundManager soundManager{ get; set;}

	[Inject]
	public GamePluginManager pluginManager{ get; set; }

	[Inject]
	public GameMainController mainController{ get; set; }

	public Image hairHead;

	public int Index;

	public GameObject rankLockUI;

	/// <summary>
	/// These lock settings are copied from the item data in Init; rankLockLevel stays -1 until
	/// then.
	/// </summary>
	private bool useRvLock = false;
	private bool useRankLock = false;
	private bool rankLock = false;
	private int rankLockLevel = -1;

	/// <summary>
	/// curSceneId is passed to the analytics calls in InitLoackStatus and OnPointerClick, and holds
	/// the default enum value until this method runs.
	/// </summary>
	protected override void OnRegister ()
	{
		base.OnRegister ();

		TallenorSignals.HairSalonSelectItemSignal.AddListener(ItemButtonSelectEvent);
		TallenorSignals.refreshButtonRvSignal.AddListener(InitLoackStatus); 
		mLockekObj.SetActive(false);
		mGetFreeObj.SetActive (false);
		rankLockUI.SetActive (false);
		mSelectObj.SetActive (mIsSelect);
		curSceneId = gameData.CurSceneID;
	}

	private string flurryValue{get{return string.Format("{0}",rvValue);}}
	private GameSceneID curSceneId;

	/// <summary>
	/// Only HairType items add the colour listener (in Init), so only they remove it.
	/// UnloadUnusedAssets then asks the engine to release loaded assets that nothing references any
	/// more.
	/// </summary>
	protected override void OnUnRegister ()
	{
		this.getFreeEffect = null;
		TallenorSignals.HairSalonSelectItemSignal.RemoveListener(ItemButtonSelectEvent);
		TallenorSignals.refreshButtonRvSignal.RemoveListener(InitLoackStatus); 
		if (type == SalonItemType.HairType) {
			TallenorSignals.HairSalonChangeHairTypeColorSignal.RemoveListener(ChangeHairTypeColor);
		}
		base.OnUnRegister ();

		Resources.UnloadUnusedAssets ();
	}

	/// <summary>
	/// The click sound and tip-hiding happen on every press, even for locked items.
	/// </summary>
	public void OnPointerDown (PointerEventData eventData)
	{
		soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick,SoundLayer.Main);
		gameData.hideFeedTipHandSignal.Dispatch(1);
	}

	/// <summary>
	/// Receives the chosen colour's data and updates this item's material in place. A special
	/// colour uses a separate material named iconName_colorIndex: for icon "hair3" and colorIndex 2
	/// it loads "hair3_2". A normal colour goes back to the base material and tints its _Discolor
	/// property. A material is loaded only when the current material's name differs from the wanted
	/// one.
	/// </summary>
	private void ChangeHairTypeColor(SalonItemData data){
		if (type == SalonItemType.Color) {
			return;
		}

		Material material = mTargetImage.material;

		if (data.ChangeColorSpecial) {
			string specialMaterialName = itemData.iconName + "_" + data.colorIndex;
			if (!material.name.Equals(specialMaterialName)) {
				Material specialMaterial = Instantiate(Resources.Load (specialMaterialName, typeof(Material)) as Material);
				mTargetImage.material = specialMaterial;
				// Resizing the rect to the new main texture keeps the icon at the texture's pixel
				// size.
				mTargetImage.GetComponent<RectTransform> ().SetSize (new Vector2(mTargetImage.mainTexture.width,mTargetImage.mainTexture.height));
			}
		} else {

			if (!material.name.Equals(itemData.iconName)) {
				string iconName = itemData.iconName;
				Material newMaterial = Instantiate(Resources.Load (iconName, typeof(Material)) as Material);
				mTargetImage.material = newMaterial;
				mTargetImage.GetComponent<RectTransform> ().SetSize (new Vector2(mTargetImage.mainTexture.width,mTargetImage.mainTexture.height));
			}
			// The tint is applied on every call in this branch, whether or not the material was
			// reloaded.
			mTargetImage.material.SetColor ("_Discolor", data.color);
		}
	}

	/// <summary>
	/// Locks are checked in this order: a rewarded ad if the item is RV-locked and an ad is ready,
	/// then the rank store if a rank lock is active, and the mini store otherwise. The mini store
	/// also covers an RV-locked item when no ad is ready.
	/// </summary>
	public void OnPointerClick (PointerEventData eventData)
	{
		if (!mIsUnlocked) {
			if (useRvLock && mIsRvReady) {
				// In test mode the callback reports the result at once through RewardResultEvent.
				// Otherwise it subscribes to the ad result and requests an ad keyed by iconName;
				// RewardResultEvent later unsubscribes.
				StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success)=>{
				if (isDebugMode) {
					pluginManager.ButtonRvClickedRecord(curSceneId,flurryValue);
					RewardResultEvent(success, new GameElementData(GameElementType.State, itemData.iconName));
				} else {
					pluginManager.ButtonRvClickedRecord(curSceneId,flurryValue);
					rewardAdResultSignal.AddListener(RewardResultEvent);
					requestRvSignal.Dispatch(new GameElementData(GameElementType.State, itemData.iconName));
				}
			},TallenorSettings.Instance.isRvTestMode));
			}
			else if (useRankLock && rankLock) {
				// The rank store reads the required level from gameData, so it is written before
				// the popup opens.
				gameData.rankStoreLimitIndex = rankLockLevel;
				GameMainController.Instance.ShowPopup ("UIPrefabs/RankStorePrefab",IModalMaskType.NonMasked);
			}
			else {
				GameMainController.Instance.ShowPopup ("MiniStorePrefab",IModalMaskType.Masked); 
			}
		}else{


			// Clicking the selected item toggles a head dress off: the selection is cleared and
			// broadcast, so every head-dress item drops its highlight. Selected items of other
			// types ignore the click.
			if (mIsSelect) {
				if (type == SalonItemType.HeadDress) {
					gameData.mCurHeadDressSelectdata = null;
					TallenorSignals.HairSalonSelectItemSignal.Dispatch();
					TallenorSignals.HairSalonChangeHeadDressSignal.Dispatch();
				}
				return;
			}

			// The gameData field is written before any dispatch because listeners read the
			// selection from gameData, not from the signal.
			if (type == SalonItemType.Color) {
				this.gameData.mCurColorSelectData = itemData;
			}
			else if (type == SalonItemType.HairType) {
				this.gameData.mCurHairTypeSelectdata = itemData;
			}
			else if (type == SalonItemType.HeadDress) {
				this.gameData.mCurHeadDressSelectdata = itemData;
			}

			if(type == SalonItemType.Color) {
				TallenorSignals.HairSalonChangeHairTypeColorSignal.Dispatch(itemData);
			}
			else if(type == SalonItemType.HeadDress) {
				TallenorSignals.HairSalonChangeHeadDressSignal.Dispatch();
			}
			TallenorSignals.HairSalonSelectItemSignal.Dispatch();
			TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(false);


		}
	}



	/// <summary>
	/// rvValue is derived from the type and Index: a HairType item with Index 4 becomes
	/// "hair_style_4". InitIcon runs before InitLoackStatus because it ends in
	/// ItemButtonSelectEvent, which sets mIsSelect, and a selected item counts as unlocked.
	/// </summary>
	public void Init(SalonItemData data){
		this.itemData = data;
		this.rankLockLevel = data.rankLevel;
		this.useRvLock = this.itemData.useRvLock;
		this.useRankLock = this.itemData.useRankLock;

		if (type == SalonItemType.HairType) {
			TallenorSignals.HairSalonChangeHairTypeColorSignal.AddListener(ChangeHairTypeColor);
			rvValue = "hair_style_" + Index;
		}
		else if (type == SalonItemType.Color) {
			rvValue = "hair_color_" + Index;
		}
		else if (type == SalonItemType.HeadDress) {
			rvValue = "head_dress_" + Index;
		}
		this.InitIcon ();
		this.InitLoackStatus ();
	}



	/// <summary>
	/// Colours and head dresses show a sprite at native size. Hair styles clear the sprite and draw
	/// through their own instantiated copy of the material, so tinting one button does not change
	/// the shared asset. The method ends by syncing the selection highlight.
	/// </summary>
	private void InitIcon(){

		string iconName = itemData.iconName;

		if (type == SalonItemType.Color || type == SalonItemType.HeadDress) {
			Sprite colorSprite = Resources.Load (iconName, typeof(Sprite)) as Sprite;
			mTargetImage.sprite = colorSprite;
			mTargetImage.color = Color.white;
			mTargetImage.SetNativeSize ();
		} else {
			mTargetImage.sprite = null;
			Material material = Instantiate(Resources.Load (iconName, typeof(Material)) as Material);
			mTargetImage.material = material;
			mTargetImage.GetComponent<RectTransform> ().SetSize (new Vector2(mTargetImage.mainTexture.width,mTargetImage.mainTexture.height));
		}
		ItemButtonSelectEvent ();
	}



	/// <summary>
	/// Also runs on refreshButtonRvSignal. An item is unlocked if it is not marked locked, the
	/// product is purchased, or it is currently selected; isNeverLock skips all of this.
	/// </summary>
	private void InitLoackStatus(){
		if (this.isNeverLock) {
			mIsUnlocked = true;
			return;
		}
		mLockekObj.SetActive(false);
		mGetFreeObj.SetActive (false);
		rankLockUI.SetActive (false);
		mIsUnlocked = (!itemData.Islock)
			|| TallenorStoreService.Instance.IsPurchasedByProductId (targetProductId)
			|| mIsSelect;
		if (!mIsUnlocked) {
			// An RV-locked item unlocks if gameData already records it as earned by an ad. If not,
			// it shows "get free" when an ad is ready, shows the lock badge otherwise, and logs
			// availability.
			if (useRvLock) {
				mIsUnlocked = this.gameData.GetExistRvButtonData (itemData.iconName);
				if (!mIsUnlocked) {
					mIsRvReady = this.pluginManager.RvIsReady;
					this.pluginManager.ButtonRvAvailableRecord (curSceneId, flurryValue, mIsRvReady);
					mLockekObj.SetActive (!mIsRvReady);
					mGetFreeObj.SetActive (mIsRvReady);
				}
				return;
			}
			else if (useRankLock) {
				// A rank lock applies when the current level exceeds the item's level: current 3
				// against 2 is locked, 2 against 2 is not. The badge sprite is "league" plus the
				// level, placed 40 units down.
				rankLock = mainController.curRankLevel > this.rankLockLevel;
				rankLockUI.SetActive (rankLock);
				Sprite rlSprite = Resources.Load<Sprite>("league" + rankLockLevel.ToString());
				rankLockUI.GetComponent<Image>().sprite = rlSprite;
				rankLockUI.GetComponent<Image> ().SetNativeSize ();
				rankLockUI.transform.localPosition = Vector3.down * 40;
				mIsUnlocked = !rankLock;
				return;
			}
			mLockekObj.SetActive(true);
		}
	}

	/// <summary>
	/// Every item waiting on an ad receives each result, so only the one whose iconName matches
	/// acts on it. On success it records the item as earned, and the refresh dispatch makes all
	/// items re-run InitLoackStatus, which unlocks this one through GetExistRvButtonData. It
	/// unsubscribes whether or not the ad succeeded.
	/// </summary>
	private void RewardResultEvent(bool pResult,GameElementData pData){
		if (!pData.key.Equals (itemData.iconName)) {
			return;
		}
		if (pResult) {
			if (getFreeEffect != null) {
				GameObject newEffect = GameObject.Instantiate (getFreeEffect)as GameObject;
				newEffect.transform.SetParent (this.transform);
				newEffect.transform.localPosition = Vector3.zero;
				newEffect.transform.localEulerAngles = Vector3.zero;
				newEffect.transform.localScale = new Vector3 (160, 130, 1);
			}
			gameData.AddRvGetButtonDatas (itemData.iconName);
		}
		TallenorSignals.refreshButtonRvSignal.Dispatch();
		rewardAdResultSignal.RemoveListener(RewardResultEvent);
	}

	/// <summary>
	/// Reads the gameData field for this item's type. A null head-dress selection clears the
	/// highlight, which is how the toggle-off click takes effect, while a null for other types
	/// leaves the state as it was. The type check and the iconName comparison decide the match.
	/// </summary>
	private void ItemButtonSelectEvent(){

		SalonItemData selectedData = null;
		if (type == SalonItemType.Color) {
			selectedData = gameData.mCurColorSelectData;
		} else if (type == SalonItemType.HairType) {
			selectedData = gameData.mCurHairTypeSelectdata;
		} else if (type == SalonItemType.HeadDress) {
			selectedData = gameData.mCurHeadDressSelectdata;
		}

		if (selectedData == null) {
			if (type == SalonItemType.HeadDress) {
				mIsSelect = false;
				mSelectObj.SetActive (mIsSelect);
			}
		}

		if (selectedData == null || selectedData.type != this.itemData.type) {
			return;
		}
		mIsSelect = selectedData.iconName.Equals(itemData.iconName);
		mSelectObj.SetActive (mIsSelect);
	}
}
