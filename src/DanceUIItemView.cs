/*
 * Item button for a dance step that can be selected, toggled off, or unlocked through a rewarded
 * ad or a store purchase. Selection travels through gameData.curDanceItemSelectSignal: a click
 * dispatches this item's name, and every item of the same step marks itself selected only when the
 * name matches, optionally mirroring that state into gameData.listDesignStageData. InitLoackStatus
 * derives the lock from the UltimateDance purchase or a stored ad reward for this name, and it
 * runs at registration and on each refreshButtonRvSignal. When an ad is ready, a locked item shows
 * a confirm popup and listens for the ad result. On a reward it records the item and broadcasts a
 * refresh so every item recomputes its lock.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Plugins;


public class DanceUIItemView : GameView,
    IPointerClickHandler, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler
{
    private const string rvFlurryAvailKey = "Impression";
    private const string rvFlurryClickKye = "Clicks";

    [Inject]
    public GameData gameData { set; get; }

    [Inject]
    public SoundManager soundManager { set; get; }

    [Inject]
    public InventoryStateModel inventoryStateModel { set; get; }

    [Inject]
    public TabTale.Publishing.IRewardedAds rewardedAds { set; get; }

    [Inject]
    public RequestRewardedAdsSignal requestRvSignal { set; get; }

    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal { set; get; }

    [Inject]
    public GamePluginManager pluginManager { set; get; }

    [Inject]
    public GameRecordStateModel recordStateModel { set; get; }

    [Inject]
    public MusicManager musicManager { set; get; }

    [SerializeField]
    private DanceStep targetDanceStep;
    /// <summary>
    /// When true, InitLoackStatus clears the lock and skips every purchase and ad check.
    /// </summary>
    public bool neverLocked = true;
    [SerializeField]
    private string selfName = string.Empty;
    /// <summary>
    /// When true, selection state is read from and written back to gameData.listDesignStageData, so
    /// it survives this view.
    /// </summary>
    [SerializeField]
    private bool recordSelect = true;

    public GameObject selectBgObj;
    public GameObject selectEffectObj;

    private bool isSelect = false;

    [SerializeField]
    private bool enableUnSelect = false;
    [SerializeField]
    private bool isLocked = false;
    private bool mIsRvReady = false;

    public GameObject lockEffectObj;

    public GameObject getFreeObj;
    public GameObject getFreeEffect;

    /// <summary>
    /// Lets an already selected item dispatch its selection again on click.
    /// </summary>
    [SerializeField]
    private bool workUnderSelect = false;
    [SerializeField]
    private bool useScale = false;

    public Vector3 toScale = Vector3.one * 1.1f;
    /// <summary>
    /// Restored on pointer up. It is fixed at Vector3.one, not read from the transform.
    /// </summary>
    private Vector3 recordScale = Vector3.one;
    public bool useClick = true;
    public string rvFlurryValue = "Theatre";
    public bool isDesignStage;

    /// <summary>
    /// Set only when a real ad paused playing music, so the result handler resumes only music it
    /// paused itself.
    /// </summary>
    private bool shouldResumeMusic;

    GameSceneID curSceneId;

    protected override void OnRegister()
    {
        base.OnRegister();

        gameData.curDanceItemSelectSignal.AddListener(OnButtonSelectedEvent);
        TallenorSignals.refreshButtonRvSignal.AddListener(InitLoackStatus);

        if (lockEffectObj != null)
        {
            // Each marker is sized to its sprite's native size, then hidden until InitLoackStatus
            // picks which one to show.
            lockEffectObj.SetActive(true);
            lockEffectObj.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
            lockEffectObj.SetActive(false);
        }

        if(getFreeObj != null)
        {
            getFreeObj.SetActive(true);
            getFreeObj.GetComponent<UnityEngine.UI.Image>().SetNativeSize();
            getFreeObj.SetActive(false);
        }

        // Captured before InitLoackStatus, which passes it into the ad availability record.
        curSceneId = gameData.CurSceneID;

        // The lock is computed before Init so both are settled by the end of registration.
        InitLoackStatus();

        Init();
    }

    protected override void OnUnRegister()
    {
        selectEffectObj = null;
        selectBgObj = null;
        lockEffectObj = null;
        getFreeObj = null;
        getFreeEffect = null;

        TallenorSignals.refreshButtonRvSignal.RemoveListener(InitLoackStatus);
        gameData.curDanceItemSelectSignal.RemoveListener(OnButtonSelectedEvent);

        base.OnUnRegister();
    }

    private void Init()
    {
        if (recordSelect)
        {
            isSelect = gameData.listDesignStageData.Contains(selfName);
        }

        if (selectEffectObj != null)
        {
            selectEffectObj.SetActive(isSelect);
        }
        if (selectBgObj != null)
        {
            selectBgObj.SetActive(isSelect);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!useClick)
        {
            return;
        }

        // Releases any hold on the music list; HoldMusicList only acts for items whose name
        // contains "music".
        HoldMusicList(false);

        if (isLocked)
        {
            if (mIsRvReady)
            {
                // Keeps the music list open while the popup and ad run; RewardResultEvent releases
                // it.
                HoldMusicList(true);

                StartCoroutine(
                    pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
                    {
                        // In debug mode no ad is requested; the popup's success flag goes straight
                        // to RewardResultEvent as if an ad had finished.
                        if (isDebugMode)
                        {
                            pluginManager.ButtonRvClickedRecord(curSceneId, rvFlurryValue);
                            RewardResultEvent(success, new GameElementData(GameElementType.State, selfName, 0));
                        }
                        else
                        {
                            if (musicManager.MusicIsPlaying())
                            {
                                musicManager.MusicPause();
                                shouldResumeMusic = true;
                            }
                           
                            pluginManager.ButtonRvClickedRecord(curSceneId, rvFlurryValue);
                            // The listener is attached before the request is dispatched, so a
                            // result raised during the dispatch is still caught. RewardResultEvent
                            // detaches it.
                            rewardAdResultSignal.AddListener(RewardResultEvent);
                            requestRvSignal.Dispatch(new GameElementData(GameElementType.State, selfName, 0));
                        }
                    }, TallenorSettings.Instance.isRvTestMode)
                );
            }
            else
            {
                // Without a ready ad, the mini store opens aimed at UltimateDance, whose purchase
                // unlocks every lockable item in InitLoackStatus.
                gameData.LimitShowSceneProductId = GameProductId.UltimateDance;
                gameData.isLimitShowScene = true;
                GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
            }
            return;
        }

        if (isDesignStage && gameData.listUsedRvItems != null)
        {
            gameData.designStageUIClickedSignal.Dispatch(false);
            if (!neverLocked)
            {
                // mIsRvReady is only updated while the item is locked, so here it holds the value
                // from the last locked check and decides which list records the item.
                if (mIsRvReady)
                {                    
                    gameData.listUsedRvItems.Add(selfName);
                }
                else
                {                    
                    gameData.listUsedIapItems.Add(selfName);
                }
            }
        }

        if (isSelect && !workUnderSelect)
        {
            if (enableUnSelect)
            {
                gameData.curDanceItemSelectSignal.Dispatch(targetDanceStep, selfName + "unSelect");
            }
            return;
        }

        // Blocks selection while any fading model name is a substring of selfName; a fading "Hat"
        // blocks "Hat01".
        if (gameData.listModelInFading != null)
        {
            bool hasFading = false;
            for (int i = 0; i < gameData.listModelInFading.Count; i++)
            {
                if (selfName.Contains(gameData.listModelInFading[i]))
                {
                    hasFading = true;
                    break;
                }
            }
            if (hasFading)
            {
                return;
            }
        }

        // Every item of this step hears this and sets its own selected state, including this one.
        gameData.curDanceItemSelectSignal.Dispatch(targetDanceStep, selfName);

        if (targetDanceStep == DanceStep.PlayDance)
        {
            gameData.IsTeachStep = false;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (isDesignStage)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.ShowDesignStage, SoundLayer.Main);
        }
        else
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);
        }

        if (useScale)
        {
            transform.localScale = toScale;
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (useScale)
        {
            transform.localScale = recordScale;
        }
    }

	private void OnButtonSelectedEvent(DanceStep pStep, string pTargetName)
	{
        if (pStep != targetDanceStep || string.IsNullOrEmpty(pTargetName))
        {
            return;
        }
        // An "unSelect" name matches no item, so all items of the step end up unselected.
        isSelect = pTargetName == selfName;

        if (selectEffectObj != null)
        {
            selectEffectObj.SetActive(isSelect);
        }
        if (selectBgObj != null)
        {
            selectBgObj.SetActive(isSelect);
        }

        // Without recordSelect, only the visuals change.
        if (!recordSelect)
        {
            return;
        }
        // Keeps the shared list in step with the selection, adding the name at most once and
        // removing it on deselect.
        if (!isSelect && gameData.listDesignStageData.Contains(selfName))
        {
            gameData.listDesignStageData.Remove(selfName);
        }
        else if (isSelect && !gameData.listDesignStageData.Contains(selfName))
        {
            gameData.listDesignStageData.Add(selfName);
        }
    }

    private void InitLoackStatus()
    {
        if (neverLocked)
        {
            isLocked = false;
            return;
        }      

        // Locked unless UltimateDance is purchased or an ad reward is stored for this name.
        isLocked = !(TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.UltimateDance) ||
            gameData.GetExistRvButtonData(selfName));

        if (isLocked)
        {
            {
                // Ad readiness is sampled only here, so it changes only on registration or a
                // refresh broadcast.
                mIsRvReady = pluginManager.RvIsReady;
                pluginManager.ButtonRvAvailableRecord(curSceneId, rvFlurryValue, mIsRvReady);
            }

            if (lockEffectObj != null)
            {
                // With no ad ready, the lock marker shows; with an ad ready, the free marker shows
                // instead.
                lockEffectObj.SetActive(mIsRvReady ? false : true);
            }
            if (getFreeObj != null)
            {
                getFreeObj.SetActive(mIsRvReady ? true : false);
            }
        }
        else
        {
            if (lockEffectObj != null)
            {
                lockEffectObj.SetActive(false);
            }
            if (getFreeObj != null)
            {
                getFreeObj.SetActive(false);
            }
        }
    }

    private void RewardResultEvent(bool pResult, GameElementData pData)
    {
        // The result signal is shared, so results for other items are ignored and the listener
        // stays attached.
        if (pData.key != selfName)
        {
            return;
        }

        HoldMusicList(false);

        if (shouldResumeMusic)
        {
            musicManager.MusicPlay();
            shouldResumeMusic = false;
        }

        if (pResult)
        {
            if(getFreeEffect != null)
            {
                // The reward effect is parented to this item and centred, with a fixed local scale
                // of 160 by 130.
                GameObject go =  Object.Instantiate(getFreeEffect);
                go.transform.SetParent(transform);
                go.transform.localPosition = Vector3.zero;
                go.transform.localEulerAngles = Vector3.zero;
                go.transform.localScale = new Vector3(160, 130, 1);
            }
            // Storing the reward makes InitLoackStatus treat this item as unlocked from now on.
            gameData.AddRvGetButtonDatas(selfName);
        }

        // Every item recomputes its lock, including this one.
        TallenorSignals.refreshButtonRvSignal.Dispatch();

        // Detached after one matching result, so the next ad needs a fresh subscription from a
        // click.
        rewardAdResultSignal.RemoveListener(RewardResultEvent);
    }

    void HoldMusicList(bool hold)
    {
        // Only items whose name contains "music" hold or release the music list.
        if (selfName.Contains("music"))
            gameData.musicListHoldSignal.Dispatch(hold);
    }
}
