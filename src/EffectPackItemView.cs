/*
 * A selectable effect-pack button with three lock modes. Owning UltimateDance unlocks every pack;
 * without it, a pack is gated by a rewarded video, by rank level, or by purchase alone.
 * InitLoackStatus recomputes the lock visuals at Start and whenever refreshButtonRvSignal fires.
 * Clicking a locked pack opens the video confirm popup, the rank store or the mini store. Clicking
 * an unlocked pack stores packIndex and closes the selection. A rank-locked pack that was used
 * once is switched to video lock on its next Start.
 */
using System;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;

/// <summary>
/// Effect pack item view.
/// </summary>
public class EffectPackItemView : GameView, IPointerClickHandler,  IPointerDownHandler, IPointerUpHandler
{
	/// <summary>
	/// The is locked.
	/// </summary>
	[SerializeField] bool isLocked = false;
	/// <summary>
	/// The lock image.
	/// </summary>
	public GameObject mLockekObj = null;
	/// <summary>
	/// The never locked.
	/// </summary>
	public bool neverLocked = false;
	/// <summary>
	/// The use rank lock.
	/// </summary>
	public bool useRankLock = false;
    /// <summary>
    /// Set in InitLoackStatus as curRankLevel &gt; rankLockLevel. For example, rank 5 against lock
    /// level 3 is locked, and rank 3 against level 3 is not.
    /// </summary>
    private bool rankLock = false;
    public int rankLockLevel;
    public GameObject rankLockUI = null;
	/// <summary>
	/// The use RV lock.
	/// </summary>
	public bool useRvLock = false;
	/// <summary>
	/// Snapshot of RvIsReady from the last InitLoackStatus; clicks use this value, not a live
	/// query.
	/// </summary>
	private bool mIsRvReady = false;

	/// <summary>
	/// Filled with the game object's name in OnRegister. It keys the video unlock record, the ad
	/// request and the HaveUseEffectPack string.
	/// </summary>
	private string rvFlurryValue = string.Empty;
	private const string rvFlurryAvailKey = "Impression";
	private const string rvFlurryClickKye = "Clicks";
    public GameObject getFreeObj;
    public GameObject getFreeEffect;

    [SerializeField]
    private int packIndex = 0;


    private bool enableClick = true;

    private GameSceneID curSceneId;

    /// <summary>
    /// Set when music is paused for an ad so RewardResultEvent can resume it.
    /// </summary>
    private bool shouldResumeMusic = false;

	#region Injections
	[Inject]
	public GameData gameData { get; set;}

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GameStateModel stateModel { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	[Inject]
	public GameMainController mainController { get; set; }

	[Inject]
	public RequestRewardedAdsSignal requestRvSignal {get; set;}

	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal {get; set;}

    [Inject]
    public GameRecordStateModel recorstateModel { get; set; }

    [Inject]
	public MusicManager musicManager { get; set; }
	#endregion


	protected override void OnRegister()
	{
		// The name is captured before base registration.
		rvFlurryValue = gameObject.name;
		base.OnRegister();

		TallenorSignals.refreshButtonRvSignal.AddListener(InitLoackStatus);

		curSceneId = gameData.CurSceneID;
	}

	protected override void OnUnRegister()
	{
		base.OnUnRegister();
		TallenorSignals.refreshButtonRvSignal.RemoveListener(InitLoackStatus);
	}

	protected override void Start ()
	{
		base.Start();

        // HaveUseEffectPack is an underscore-joined string, so membership is a substring match on
        // it.
        if ( useRankLock && recorstateModel.HaveUseEffectPack.Contains(rvFlurryValue))
        {
            useRankLock = false;
            useRvLock = true;
        }

		InitLoackStatus ();
	}

	private void InitLoackStatus()
	{
		// All lock visuals are hidden first; only the one matching the current mode is turned back
		// on.
		if (mLockekObj != null)
		{
			mLockekObj.SetActive(false);
		}
        if (getFreeObj != null)
        {
            getFreeObj.SetActive(false);
        }
        if(rankLockUI != null)
        {
            rankLockUI.SetActive(false);
        }

		if (neverLocked)
		{
			isLocked = false;
			return;   
		}

		// Owning UltimateDance unlocks every pack that is not neverLocked, whatever its lock mode.
		isLocked = neverLocked ? false : !TallenorStoreService.Instance.IsPurchasedByProductId (GameProductId.UltimateDance);

		if (isLocked) 
		{
			if (useRvLock)
			{
				// A pack unlocked earlier by a video stays unlocked.
				isLocked = !gameData.GetExistRvButtonData(rvFlurryValue);
                
                if (isLocked)
				{
					// When a video is ready, the get-free badge replaces the lock icon, and the
					// availability is logged.
					mIsRvReady = pluginManager.RvIsReady;
					pluginManager.ButtonRvAvailableRecord(curSceneId, rvFlurryValue, mIsRvReady);

                    if (mLockekObj != null)
                    {
                        mLockekObj.SetActive(!mIsRvReady);
                    }
                    if (getFreeObj != null)
                    {
                        getFreeObj.SetActive(mIsRvReady);
                    }
                }
            }
            else
			{
                if (useRankLock)
                {
                    // The badge uses sprite "league" plus the level; for example, level 3 loads
                    // "league3".
                    rankLock = mainController.curRankLevel > rankLockLevel;
                    if (rankLockUI != null)
                    {
                        rankLockUI.SetActive(rankLock);
                        var sprite = Resources.Load<Sprite>("league" + rankLockLevel);
                        rankLockUI.GetComponent<Image>().sprite = sprite;
                        rankLockUI.GetComponent<Image>().SetNativeSize();
                    }
                    isLocked = rankLock;
                }
                else
                {
                    // A pack with neither video nor rank lock shows the plain lock icon.
                    if (mLockekObj != null)
                    {
				        mLockekObj.SetActive(true);
                    }
                }
            }
		}
	}

    private void RewardResultEvent(bool pResult,GameElementData pData)
    {
        // The result signal is shared by all packs, so results for other keys are ignored. Music
        // resumes whether or not the ad succeeded. On success, an effect is spawned and the unlock
        // is recorded. The refresh makes every pack recompute, and removing the listener limits
        // this one to a single ad.
        if (pData.key != rvFlurryValue) return;

        if (shouldResumeMusic)
        {
            musicManager.MusicPlay();
        }

        if (pResult)
        {
            if (getFreeEffect != null)
            {
                GameObject effect = GameObject.Instantiate(getFreeEffect)as GameObject;
                effect.transform.SetParent(transform);
                effect.transform.localPosition = Vector3.zero;
                effect.transform.localEulerAngles = Vector3.zero;
                effect.transform.localScale = new Vector3(160,130,1);
            }
            gameData.AddRvGetButtonDatas(rvFlurryValue);
        }
        TallenorSignals.refreshButtonRvSignal.Dispatch();
        rewardAdResultSignal.RemoveListener(RewardResultEvent);
    }

	public void OnPointerClick(PointerEventData eventData)
	{
		if (isLocked)
		{
			if (useRvLock && mIsRvReady)
			{
                // In debug mode the result is applied at once without an ad. Otherwise music is
                // paused if playing, and the result listener is added before the ad request.
                StartCoroutine(pluginManager.ShowWatchRvConfirmPopup(delegate (bool isDebugMode, bool success) {
                    if (isDebugMode)
                    {
                        pluginManager.ButtonRvClickedRecord(curSceneId, rvFlurryValue);
                        RewardResultEvent(success, new GameElementData(GameElementType.State, rvFlurryValue, 0));
                    }
                    else
                    {
                        if (musicManager.MusicIsPlaying()) {
                            musicManager.MusicPause();
                            shouldResumeMusic = true;
                        }

                        pluginManager.ButtonRvClickedRecord(curSceneId, rvFlurryValue);
                        rewardAdResultSignal.AddListener(RewardResultEvent);
                        requestRvSignal.Dispatch(new GameElementData(GameElementType.State, rvFlurryValue, 0));
                    }
                }, TallenorSettings.Instance.isRvTestMode));

				string lockName =  string.Format("{0}_{1}", gameObject.name, "rv available");
				pluginManager.LogEvent("Main_Scene_Specil_Effect_Pack_Clicked", "Pack", lockName);

				return;
			}
            else if (useRankLock && rankLock)
            {
                // A rank-locked click opens the rank store limited to this pack's level.
                gameData.rankStoreLimitIndex = rankLockLevel;
                GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
                return;
            }

            if (useRvLock)
            {
				string rvUnavailable =  string.Format("{0}_{1}", gameObject.name, "rv unavailable");
				pluginManager.LogEvent("Main_Scene_Specil_Effect_Pack_Clicked", "Pack", rvUnavailable);
            }
            else
            {
				string iapLocked =  string.Format("{0}_{1}", gameObject.name, "iap locked");
				pluginManager.LogEvent("Main_Scene_Specil_Effect_Pack_Clicked", "Pack", iapLocked);
            }

			// Every other locked click falls through to the mini store, limited to UltimateDance.
			gameData.LimitShowSceneProductId = GameProductId.UltimateDance;
			gameData.isLimitShowScene = true;
			GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
			return; 
		}

        if (useRankLock)
        {
            // Appends "_" plus the name; for example, an empty record becomes "_PackA". On its
            // next Start, this pack switches from rank lock to video lock.
            recorstateModel.HaveUseEffectPack = recorstateModel.HaveUseEffectPack + "_" + rvFlurryValue;
        } 
        
		gameData.selectEffectPackIndex = packIndex;
		gameData.CloseSelectPackSignal.Dispatch();

		// Video packs log the "iap unlocked" click only when UltimateDance is owned.
		string iapValue =  string.Format("{0}_{1}", gameObject.name, "iap unlocked");
        if (!useRvLock)
        {
            if (neverLocked)
            {
                pluginManager.LogEvent("Main_Scene_Specil_Effect_Pack_Clicked", "Pack", gameObject.name);
            }
            else
            {
                pluginManager.LogEvent("Main_Scene_Specil_Effect_Pack_Clicked", "Pack", iapValue);
            }
        }
        else if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.UltimateDance))
        {
            pluginManager.LogEvent("Main_Scene_Specil_Effect_Pack_Clicked", "Pack", iapValue);
        }
		pluginManager.LogEvent("Main_Scene_Specil_Effect_Pack_Selected", "Pack", gameObject.name);
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!enableClick)
            return;

		// The click sound plays on press, not on release.
		soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick);   
	}

	public void OnPointerUp(PointerEventData eventData) { }
}
