/*
 * Drives one makeup item button in a scrollable list. Init receives the item's asset data, builds
 * its icon images and works out whether the item is locked by a rewarded ad, by rank or by
 * purchase. Pointer and drag events are passed to the scene's GameMakeupDragToolView. A drag is
 * classed as horizontal, which hands the item to the drag tool, or vertical, which scrolls the
 * parent ScrollRect by hand. A tap or horizontal drag on a locked item opens an ad prompt or a
 * store popup instead; a successful ad result marks the asset as earned and broadcasts a refresh
 * so every item recomputes its lock.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;
using TabTale;

public class MakeupPaintItemView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    /// <summary>
    /// Set only by Init; InitIcon, the lock check, flurryValue and the reward handler all read it.
    /// </summary>
    private TallenorAssetData makeupAssetData;

    /// <summary>
    /// Buying this product unlocks the item in InitLoackStatus, whatever its other lock settings.
    /// </summary>
    public GameProductId targetProductId = GameProductId.AllItems;

    public GameObject lockUI;

    public GameObject getfreeUI;

    public Image[] contentImages;

    /// <summary>
    /// The content image that is hidden while a horizontal drag is under way. It is shown again on
    /// vertical drags and at drag end.
    /// </summary>
    private Image hideImage;

    /// <summary>
    /// Computed by InitLoackStatus. While false, taps and horizontal drags open a popup instead of
    /// using the drag tool.
    /// </summary>
    private bool isUnlocked = false;

    private bool isRvReady = false;

    /// <summary>
    /// Optional effect prefab spawned on the item when an ad reward succeeds.
    /// </summary>
    public GameObject getfreeParticle;

    //drag assets data
    [Inject] public InitUICategoryItemButtonSignal makeupItemInitSignal { get; set; }
    //rv control
    [Inject] public GameData gameData { get; set; }

    [Inject] public RequestRewardedAdsSignal requestRvSignal { get; set; }

    [Inject] public RewardedAdResultSignal rewardAdResultSignal { get; set; }

    [Inject] public SoundManager soundManager { get; set; }

    [Inject] public GamePluginManager pluginManager { get; set; }


    protected override void OnRegister()
	{
		base.OnRegister();

        // Init removes itself after the first data it gets, so only the first dispatch after
        // registration sets up this item. Later refresh signals re-run just the lock check.
        makeupItemInitSignal.AddListener(Init);
        TallenorSignals.refreshButtonRvSignal.AddListener(InitLoackStatus);

        // Taken from the scene once; every pointer and drag handler below forwards to this
        // instance.
        gameMakeupDragToolView = GameObject.FindObjectOfType<GameMakeupDragToolView>();

        rankLockUI.SetActive(false);
        lockUI.SetActive(false);
        getfreeUI.SetActive(false);

        // Captured at registration and passed with every ad click or availability record.
        curSceneId = gameData.CurSceneID;

    }

    protected override void OnUnRegister()
	{
        getfreeParticle = null;
        makeupItemInitSignal.RemoveListener(Init);
        TallenorSignals.refreshButtonRvSignal.RemoveListener(InitLoackStatus);
        base.OnUnRegister();
	}


    /// <summary>
    /// Example: category Makeup_Cheek with targetIndex 3 gives "Makeup_Cheek_3", and removing
    /// "Makeup_" leaves "Cheek_3".
    /// </summary>
    string flurryValue
    {
        get
        {
            string str = makeupAssetData.targetCategoryType.ToString() + "_" + makeupAssetData.targetIndex.ToString();
            str = str.Replace("Makeup_", string.Empty);
            return str;
        }
    }

    private void Init(TallenorAssetData pTargetTallenorAssetData)
    {
        makeupAssetData = pTargetTallenorAssetData;
        // Lock settings come from the asset holder first. The index rule below can then add an ad
        // lock on top.
        useRvLock = makeupAssetData.AssetsHolder.useRvLock;
        useRankLock = makeupAssetData.AssetsHolder.useRankLock;
        rankLockLevel = makeupAssetData.AssetsHolder.rankLevel;

        // Every item whose index leaves remainder 1 when divided by 3 (1, 4, 7, …) needs an ad,
        // whatever the holder says.
        if(makeupAssetData.targetIndex%3 ==1)
        {
            useRvLock = true;
        }

        InitIcon();
        InitLoackStatus();
        // The parent ScrollRect and Camera are looked up here, so the drag handlers depend on Init
        // having run.
        scrollRect = this.GetComponentInParent<ScrollRect>();
        uiCamera = this.GetComponentInParent<Camera>();
        eventsys = EventSystem.current;
        makeupItemInitSignal.RemoveListener(Init);
    }


    private void InitIcon()
    {
        if (makeupAssetData == null || makeupAssetData.AssetsHolder.imageHolderList.Count < 1) return;

        string assetPath = makeupAssetData.AssetsHolder.imageHolderList[0].imagePath;

        Texture2D targetTexture = Resources.Load<Texture2D>(assetPath);
        Sprite targetSprite = Sprite.Create(targetTexture, new Rect(0, 0, targetTexture.width, targetTexture.height), Vector2.zero);

        // Each category places and rotates the second image by fixed offsets. Every case except
        // Eyeline and Lipstick reads two image paths, so those holders need at least two entries.
        switch (makeupAssetData.targetCategoryType)
        {
            case AssetCategoryType.Makeup_Eyelash:
                SetImageIconByIndex(0, 0);
                SetImageIconByIndex(1, 1);
                hideImage = contentImages[1];
                contentImages[1].transform.localPosition = new Vector3(-4, -43, 0);
                contentImages[1].transform.localEulerAngles = Vector3.forward * 350;
                break;
            case AssetCategoryType.Makeup_EyeShadow:
                SetImageIconByIndex(0, 0);
                SetImageIconByIndex(1, 1);
                contentImages[1].transform.localEulerAngles = Vector3.back*40;
                hideImage = contentImages[1];
                break;
            case AssetCategoryType.Makeup_Cheek:
                SetImageIconByIndex(0, 0);
                SetImageIconByIndex(1, 1);
                hideImage = contentImages[1];
                contentImages[1].transform.localPosition = new Vector3(-48,-29, 0);
                contentImages[1].transform.localEulerAngles = Vector3.back * 45;
                break;
            case AssetCategoryType.Makeup_Painting:
                SetImageIconByIndex(0, 0);
                SetImageIconByIndex(1, 1);
                hideImage = contentImages[1];
                contentImages[1].transform.localPosition = new Vector3(60,18, 0);
                contentImages[1].transform.localEulerAngles = Vector3.forward * 270;
                break;
            case AssetCategoryType.Makeup_Eyeline:
            case AssetCategoryType.Makeup_Lipstick:
                SetImageIconByIndex(0, 0);
                // Eyeline and Lipstick show a single image; the second is scaled to zero instead
                // of disabled.
                contentImages[1].transform.localScale = Vector3.zero;
                hideImage = contentImages[0];
                break;
            case AssetCategoryType.Makeup_Lipgloss:
                // Lipgloss swaps the order: image slot 1 takes path 0 and slot 0 takes path 1.
                SetImageIconByIndex(1, 0);
                SetImageIconByIndex(0, 1);
                hideImage = contentImages[0];
                contentImages[1].transform.localPosition = Vector3.left * 25;
                contentImages[1].transform.localEulerAngles = Vector3.forward * 180;
                contentImages[0].transform.localPosition = Vector3.right * 32;
                contentImages[0].transform.localEulerAngles = Vector3.forward * 180;
                break;
            default:
                break;
        }
    }


    private void SetImageIconByIndex(int pIndex,int pPathIndex)
    {
        string assetPath = makeupAssetData.AssetsHolder.imageHolderList[pPathIndex].imagePath;
        Texture2D targetTexture = Resources.Load<Texture2D>(assetPath);
        // Pivot Vector2.zero puts the sprite's pivot at its bottom-left corner.
        Sprite targetSprite = Sprite.Create(targetTexture, new Rect(0, 0, targetTexture.width, targetTexture.height), Vector2.zero);
        contentImages[pIndex].sprite = targetSprite;

        // The colour is reset to white so the sprite shows untinted, and SetNativeSize matches the
        // image to the texture's pixel size.
        contentImages[pIndex].color = Color.white;
        contentImages[pIndex].SetNativeSize();



    }

    #region Event Handlers

    #region Point event

    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
        // The tool is given this item's data before it gets the press, so it acts on the right
        // asset.
        TallenorSignals.initMakeupDragToolSignal.Dispatch(makeupAssetData);
        gameMakeupDragToolView.OnPointerDown(eventData);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        gameMakeupDragToolView.OnPointerUp(eventData);

        // Runs only for a plain tap on a locked item; a drag sets isDraged and skips it.
        if (!isDraged && !isUnlocked)
        {
            // Turning the EventSystem off and on drops the press in progress, so it does not carry
            // on while the popup opens.
            eventsys.enabled = false;
            eventsys.enabled = true;
            gameMakeupDragToolView.OnEndDrag(eventData);

            // An ad-locked item with no ad ready falls through to the rank or mini store branches.
            if (useRvLock && isRvReady)
            {
                StartCoroutine(pluginManager.ShowWatchRvConfirmPopup(
                    (isDebugMode,success) =>
                    {
                        // In debug mode the reward is applied at once with the popup's success
                        // flag. Otherwise the handler subscribes before the request is sent, so
                        // the result signal cannot be missed.
                        if (isDebugMode)
                        {
                            pluginManager.ButtonRvClickedRecord(curSceneId, flurryValue);
                            RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId));
                        }
                        else
                        {
                            pluginManager.ButtonRvClickedRecord(curSceneId, flurryValue);
                            rewardAdResultSignal.AddListener(RewardResultEvent);
                            this.requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId));
                        }
                    },
                    TallenorSettings.Instance.isRvTestMode, string.Empty));
            }
            else if (useRankLock && rankLock)
            {
                gameData.rankStoreLimitIndex = rankLockLevel;
                GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", global::TabTale.IModalMaskType.NonMasked);
            }
            else
            {
                GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
            }


        }

        // Cleared on every release so the next tap is not taken for a drag.
        isDraged = false;
    }



    #endregion

    #region Drag Event


    enum DragDirection
    {
        None,
        Horizontal,
        Vertical
    }

    private DragDirection dragDir;
    private ScrollRect scrollRect;
    private Camera uiCamera;
    private EventSystem eventsys;
    /// <summary>
    /// startTime and recordPos hold where and when the drag began. OnEndDrag uses them for the
    /// fling speed; unlike startDragPos they do not move during the drag.
    /// </summary>
    float startTime;
    Vector2 recordPos;

    #region 拖拽处理
    /// <summary>
    /// Angle in degrees from horizontal. Steeper drags scroll the list, shallower ones use the drag
    /// tool.
    /// </summary>
    private float dragAngel = 60f;
    private Vector2 startDragPos = Vector2.zero;
    private bool isDraged = false;

    GameMakeupDragToolView gameMakeupDragToolView;

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Tells OnPointerUp that this press was a drag, so it opens no popup.
        isDraged = true;
        dragDir = DragDirection.None;
        startDragPos = eventData.position;
        recordPos = eventData.position;
        startTime = Time.time;
        gameMakeupDragToolView.OnBeginDrag(eventData);
    }

    public void OnDrag(PointerEventData eventData)
    {
        switch (dragDir)
        {
            case DragDirection.None:
                Vector2 delta = eventData.position - startDragPos;
                // The direction is fixed once the pointer has moved over 2 pixels, since the check
                // compares squared length with 4. Example: delta (1,3) gives about 71.6°, which is
                // vertical; delta (3,3) gives 45°, which is horizontal.
                if (Vector2.SqrMagnitude(delta) > 4f)
                {
                    float angle = Mathf.Atan2(Mathf.Abs(delta.y), Mathf.Abs(delta.x)) * Mathf.Rad2Deg;
                    dragDir = (angle > dragAngel) ? DragDirection.Vertical : DragDirection.Horizontal;
                    // Rebasing here means vertical scrolling starts from the point where the
                    // direction was chosen.
                    startDragPos = eventData.position;
                    if (hideImage != null) hideImage.enabled = angle > dragAngel ? true : false;
                }
                break;
            case DragDirection.Horizontal:
                // A locked item ends the drag and opens the same ad or store popup as a tap. It
                // returns before anything reaches the drag tool.
                if (!isUnlocked)
                {
                    eventsys.enabled = false;
                    eventsys.enabled = true;
                    OnEndDrag(eventData);
                    if (useRvLock && isRvReady)
                    {
                        StartCoroutine(pluginManager.ShowWatchRvConfirmPopup(
                            (isDebugMode, success) =>
                            {
                                if (isDebugMode)
                                {
                                    pluginManager.ButtonRvClickedRecord(curSceneId, flurryValue);
                                    RewardResultEvent(success, new GameElementData(GameElementType.State, makeupAssetData.targetAssetId));
                                }
                                else
                                {
                                    pluginManager.ButtonRvClickedRecord(curSceneId, flurryValue);
                                    rewardAdResultSignal.AddListener(RewardResultEvent);
                                    this.requestRvSignal.Dispatch(new GameElementData(GameElementType.State, makeupAssetData.targetAssetId));
                                }
                            },
                        TallenorSettings.Instance.isRvTestMode, string.Empty));

                    }
                    else if (useRankLock && rankLock)
                    {
                        gameData.rankStoreLimitIndex = rankLockLevel;
                        GameMainController.Instance.ShowPopup("UIPrefabs/RankStorePrefab", global::TabTale.IModalMaskType.NonMasked);
                    }
                    else
                    {
                        GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
                    }
                    return;
                }
                gameMakeupDragToolView.OnDrag(eventData);
                break;
            case DragDirection.Vertical:
                SetScrollData(eventData);
                break;
            default:
                break;
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        gameMakeupDragToolView.OnEndDrag(eventData);

        if (dragDir == DragDirection.Vertical)
        {
            // Fling speed is screen displacement over elapsed time since OnBeginDrag. Example: 300
            // pixels up in 0.5 s gives velocity (0, 600).
            scrollRect.velocity = (eventData.position-recordPos)/(Time.time-startTime)*1;
        }
        dragDir = DragDirection.None;
        // Resetting the direction lets the next drag be classified afresh.
        scrollRect.movementType = ScrollRect.MovementType.Elastic;

        if (hideImage != null) hideImage.enabled = true;
    }

    private void SetScrollData(PointerEventData eventData)
    {
        // Both points go through the UI camera, so the content moves in world units. Only the
        // vertical part is applied.
        Vector3 startPos = uiCamera.ScreenToWorldPoint(startDragPos);
        Vector3 targetPos = uiCamera.ScreenToWorldPoint(eventData.position);
        scrollRect.content.transform.position += (targetPos.y - startPos.y) * Vector3.up;
        // Moving the base point each call makes every call apply just the movement since the last
        // drag event.
        startDragPos = eventData.position;
    }
    #endregion
    #endregion

    #endregion

    /// <summary>
    /// useRvLock and useRankLock pick which lock InitLoackStatus checks. The ad lock is tried
    /// first.
    /// </summary>
    private bool useRvLock;
    private bool useRankLock;
    private int rankLockLevel;
    public GameObject rankLockUI;
    /// <summary>
    /// True when the player's current rank level is above rankLockLevel. For example, rank 5
    /// against level 3 locks the item and shows the "league3" sprite.
    /// </summary>
    private bool rankLock;

    [Inject]
    public GameMainController mainController { get; set; }

    GameSceneID curSceneId;
    private void InitLoackStatus()
    {
        // All lock badges are hidden first, so each call starts from a clear state before one of
        // them is shown.
        lockUI.SetActive(false);
        getfreeUI.SetActive(false);
        rankLockUI.SetActive(false);

       // Any of three conditions unlocks the item: it is not locked by default, the target product
       // is bought, or the asset is a default dress.
       isUnlocked = !makeupAssetData.lockDefault || TallenorStoreService.Instance.IsPurchasedByProductId(targetProductId) || gameData.IsDefaultDress(makeupAssetData.targetAssetId);
        if (!isUnlocked)
        {
            if (useRvLock)
            {
                
                // An ad-locked item is unlocked once a reward for its asset id has been recorded.
                // In that case no badge is shown.
                isUnlocked = gameData.GetExistRvButtonData(makeupAssetData.targetAssetId);

                if (isUnlocked)
                {
                    return;
                }
                else
                {                 
                    // Ad readiness is read fresh on each check. The free badge shows when an ad is
                    // ready, and the lock badge when none is.
                    isRvReady = pluginManager.RvIsReady;
                    pluginManager.ButtonRvAvailableRecord(curSceneId, flurryValue, isRvReady);
                    lockUI.SetActive(!isRvReady);
                    getfreeUI.SetActive(isRvReady);
                }
            }
            else if (useRankLock)
            {
                rankLock = mainController.curRankLevel > rankLockLevel;
                rankLockUI.SetActive(rankLock);

                Sprite targetSprite = Resources.Load<Sprite>("league" + rankLockLevel);
                rankLockUI.GetComponent<Image>().sprite = targetSprite;
                rankLockUI.GetComponent<Image>().SetNativeSize();
                isUnlocked = !rankLock;
            }
            else
            {
                // Items with neither an ad nor a rank lock just show the lock badge, and taps open
                // the mini store.
                lockUI.SetActive(true);
            }
        }
    }


    void RewardResultEvent(bool pResult, GameElementData pData)
    {
     
        // The result signal is shared, so an item acts only on results for its own asset id.
        if (pData.key == makeupAssetData.targetAssetId)
        {
            if (pResult)
            {
                if (getfreeParticle != null)
                {
                    GameObject go = Instantiate(getfreeParticle);
                    go.transform.SetParent(this.transform);
                    go.transform.localPosition = Vector3.zero;
                    go.transform.localEulerAngles = Vector3.zero;
                    go.transform.localScale = new Vector3(160, 130, 1);
                }
                

                // Recording the reward makes GetExistRvButtonData report this asset as unlocked on
                // the next lock check.
                gameData.AddRvGetButtonDatas(makeupAssetData.targetAssetId);

            }
      
            // The refresh runs whether or not the ad succeeded, so every subscribed item re-runs
            // its lock check. This item then stops listening until it sends its next ad request.
            TallenorSignals.refreshButtonRvSignal.Dispatch();
            rewardAdResultSignal.RemoveListener(RewardResultEvent);
        }
    }
}
