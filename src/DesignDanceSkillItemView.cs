/*
 * Drives one dance-move button in a scrolling list. A tap either selects the move or, when it is
 * locked, starts one of three unlock paths: a rewarded ad, the rank store or the mini store. A
 * drag is classified by its angle. A horizontal drag scrolls the parent ScrollRect by hand. A
 * vertical drag lifts targetMoveObj under a drag parent, makes it follow the pointer, and on
 * release hands it to gameData to check where it was dropped. The lock state is rebuilt in
 * InitLoackStatus from purchase, ad and rank data, and gameData signals keep selection, tips and
 * enable state in step across all items.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using System.Collections;
using TabTale;
using UnityEngine.UI;
using System.Collections.Generic;
using strange.extensions.mediation.impl;

/// <summary>
/// Parameterless signal that DesignDanceSaveView dispatches when the save sequence ends.
/// </summary>
public class DanceSaveFinishSignal : strange.extensions.signal.impl.Signal
{
    
}

public class DesignDanceSkillItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    private enum DragDirection
    {
        None,
        Horizontal,
        Vertical,
    }

    private const string rvFlurryAvailKey = "Impression";
    private const string rvFlurryClickKye = "Clicks";

    public int targetAnimIndex;
    private Vector3 recordScale;
    public GameObject targetMoveObj;
    public GameObject targetDragParent;
    private GameObject targetRecordParent;
    public GameObject selectEffectObj;
    [SerializeField]
    private bool isSelected;
    [SerializeField]
    private bool isLocked;
    public GameObject mLockekObj;
    public bool neverLocked;
    [SerializeField]
    private bool isAdvanced;

    private ScrollRect scrollRect;
    [SerializeField]
    private float dragAngel = 45f;
    [SerializeField]
    private DragDirection dragDir;

    /// <summary>
    /// Canvas and grid widths used by SetScrollData; InitUiData refreshes them at each drag begin.
    /// </summary>
    private float uiCanvasScalerWith = 1366f;
    private float uiGridWith = 1366f;

    private Camera uiCamera;
    public bool useScale = true;
    public Vector3 targetScale = Vector3.one * 1.1f;
    public Vector3 offSetPos = Vector3.zero;
    public GameObject imageShield;
    public bool isFirstSkill;
    public bool useRankLock;
    private bool rankLock;
    public int rankLockLevel;
    public GameObject rankLockUI;
    //RV 
    public bool useRvLock;
    /// <summary>
    /// OnRegister appends targetAnimIndex+1, so index 2 gives "DanceMove_3". This key identifies
    /// the item in ad records, reward results and unlock data.
    /// </summary>
    private string rvFlurryValue = "DanceMove_";
    private bool mIsRvReady;
    public GameObject getFreeObj;
    public GameObject getFreeEffect;

    private GameObject tipHand;

	private bool shouldResumeMusic;

    #region Inject

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    [Inject]
    public GameMainController mainController { get; set; }

    [Inject]
    public RequestRewardedAdsSignal requestRvSignal{ get; set; }

    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal{ get; set; }

    [Inject]
    public MusicManager musicManager { get; set; }

    #endregion

    protected override void OnRegister ()
    {
        base.OnRegister ();

        // Scale and parent recorded here are restored when a drag ends.
        recordScale = targetMoveObj.transform.localScale;

        rvFlurryValue += (targetAnimIndex+1).ToString();

        // The tip hand is a sibling object named "Tip_Hand" under the same parent.
        tipHand = transform.parent.FindChild ("Tip_Hand").gameObject;
        tipHand.SetActive (false);

        if(getFreeObj != null)
        {
			getFreeObj.SetActive(true);
            getFreeObj.GetComponent<Image>().SetNativeSize();
        }



        scrollRect = GetComponentInParent<ScrollRect> ();
        if (scrollRect == null) {
            // Falls back to searching the grandparent's children when no ScrollRect is an
            // ancestor.
            scrollRect = transform.parent.parent.GetComponentInChildren<ScrollRect> ();
        }

        uiCamera = GetComponentInParent<Camera>();
        targetRecordParent = targetMoveObj.transform.parent.gameObject;

        mLockekObj.SetActive (false);
        selectEffectObj.SetActive (true);

        curSceneId = gameData.CurSceneID;

        // Every listener added here is removed in OnUnRegister.
        gameData.showSkillItemTipByDisSignal.AddListener (onShowSkillTipByDis);
        gameData.showSkillItemTipSignal.AddListener (onShowSkillItemTip);
        gameData.curDanceSkillSelectSignal.AddListener (ProcessSkillButtonClickEvent);
        gameData.setDanceItemStateSignal.AddListener (SetButtonEnable);
        TallenorSignals.refreshButtonRvSignal.AddListener (InitLoackStatus);
        InitLoackStatus ();
    }

    protected override void OnUnRegister ()
    {
        getFreeEffect = null;
        getFreeObj = null;
        getFreeEffect = null;
        gameData.curDanceSkillSelectSignal.RemoveListener (ProcessSkillButtonClickEvent);
        TallenorSignals.refreshButtonRvSignal.RemoveListener (InitLoackStatus);
        gameData.showSkillItemTipSignal.RemoveListener (onShowSkillItemTip);
        gameData.showSkillItemTipByDisSignal.RemoveListener (onShowSkillTipByDis);
        gameData.setDanceItemStateSignal.RemoveListener (SetButtonEnable);
        base.OnUnRegister ();
    }

    #region Pointer event and drag event
    public void OnPointerDown (PointerEventData eventData)
    {
        if (!isEnable)
        {
            return;
        }

        // Computed once, lazily, on the first press: Screen.width over canvas width, for example
        // 2732 / 1366 = 2.
        if (gameData.ScreenUIFactor == 0)
        {
            CanvasScaler cs = GetComponentInParent<CanvasScaler>();
            gameData.ScreenUIFactor = Screen.width / cs.GetComponent<RectTransform>().GetWidth();
        }

        // Keeps whether this was a teach step before the flag is cleared.
        teachStep = gameData.IsTeachStep ? 0 : 1;
        gameData.IsTeachStep = false;

        soundManager.PlaySound (CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);

        if (imageShield != null)
        {
            imageShield.SetActive (true);
        }

        if (isLocked) {
            return;
        }

    }

    public void OnPointerUp (PointerEventData eventData)
    {
        if (!isEnable)
        {
            return;
        }

        if (imageShield != null)
        {
            imageShield.SetActive (false);
        }
        if (recordStateModel.ShowCompleteTimes < 1)
        {
            string skillType = "free";
            if (isLocked) {
                if (useRvLock && mIsRvReady) {
                    skillType = "RV locked";
                } else if (useRankLock && rankLock) {
                    skillType = "Rank locked";
                } else {
                    skillType = "IAP locked";
                }
            }
        }
        // OnBeginDrag sets draged, so the release that ends a drag is not treated as a tap;
        // clearing the flag here lets the next tap work.
        if (draged) {
            draged = false;
            return;
        }

        if(!mainController.isGuideOver)
        {
            string lockState = isLocked ? (useRvLock && mIsRvReady ? "rv available" : "locked") : "unlocked";
            // Until the guide is over, logs the click tagged with the move number and "rv
            // available", "locked" or "unlocked".
            pluginManager.LogEvent("FirstTimeFlow_6a_Dance_Move_Clicks", "Dance_Move", (targetAnimIndex+1).ToString() + "_" + lockState);
        }

        if (isLocked) {
            if (useRvLock && mIsRvReady) {
                // In debug mode the click is recorded and the reward result is applied directly.
                // Otherwise playing music is paused and flagged for resume, and RewardResultEvent
                // is subscribed before the request is dispatched.
                StartCoroutine (pluginManager.ShowWatchRvConfirmPopup (delegate(bool isDebugMode, bool success) {
                    if (isDebugMode) {
                        pluginManager.ButtonRvClickedRecord (curSceneId, rvFlurryValue);
                        RewardResultEvent (success, new GameElementData (GameElementType.State, rvFlurryValue, 0));
                    } else {
                        if(musicManager.MusicIsPlaying())
                        {
                            musicManager.MusicPause();
                            shouldResumeMusic = true;
                        }

                        pluginManager.ButtonRvClickedRecord (curSceneId, rvFlurryValue);
                        rewardAdResultSignal.AddListener (RewardResultEvent);
                        requestRvSignal.Dispatch (new GameElementData (GameElementType.State, rvFlurryValue, 0));
                    }

                }, TallenorSettings.Instance.isRvTestMode, string.Empty));
            }  else if (useRankLock && rankLock) {
                // A rank lock opens the rank store limited to rankLockLevel; any other lock opens
                // the masked mini store for DanceMoves.
                gameData.rankStoreLimitIndex = rankLockLevel;
                GameMainController.Instance.ShowPopup ("UIPrefabs/RankStorePrefab", IModalMaskType.NonMasked);
            } else {
                gameData.LimitShowSceneProductId = GameProductId.DanceMoves;
                gameData.isLimitShowScene = true;
                GameMainController.Instance.ShowPopup ("MiniStorePrefab", IModalMaskType.Masked);
            }
        } else {
            pluginManager.ShowSceneSkillClickFlurry(transform.parent.GetSiblingIndex().ToString());
            // Broadcasts the selection so every item, this one included, updates its selected
            // state.
            gameData.curDanceSkillSelectSignal.Dispatch (targetAnimIndex);
            gameData.curDanceSkillIndex = targetAnimIndex;
            // During the guide a tap disables further input; otherwise gameData places the move
            // from its press.
            if (isGuide) {
                isEnable = false;
            } else {
                gameData.CheckDanceListItemInitDisByPress (targetMoveObj.transform, GetComponent<Image> ().sprite.texture, targetAnimIndex, isAdvanced);
            }
            gameData.curDanceShowAnimSignal.Dispatch (gameData.curDanceSkillIndex);
            gameData.IsTeachStep = false;
            if (recordStateModel.ShowTeachStep == 0)
            {
                recordStateModel.ShowTeachStep = 1;
            }
        }
    }

    private Vector2 startDragPos = Vector2.zero;
    private float startTime;
    #region drag event
    private bool draged = false;

    public void OnBeginDrag (PointerEventData eventData)
    {
        // The drag direction is not known yet; OnDrag decides it once the pointer has moved far
        // enough.
        if (!isEnable || isGuide)
        {
            return;
        }

        draged = true;
        startDragPos = eventData.position;
        startTime = Time.time;
        dragDir = DragDirection.None;
        InitUiData ();
    }

    public void OnDrag (PointerEventData eventData)
    {
        if (!isEnable || isGuide)
        {
            return;
        }

        switch (dragDir)
        {
        case DragDirection.None:
            Vector2 dragPos = eventData.position - startDragPos;
            // Needs more than 2 px of movement (squared length above 4). The angle of |y| over |x|
            // is compared with dragAngel: (3,4) gives 53°, which is vertical, and (4,3) gives 37°,
            // which is horizontal.
            if (Vector2.SqrMagnitude (dragPos) > 4) {
                float atan = Mathf.Atan2 (Mathf.Abs (dragPos.y), Mathf.Abs (dragPos.x)) * Mathf.Rad2Deg;
                dragDir = atan > dragAngel ? DragDirection.Vertical : DragDirection.Horizontal;
                // Scrolling is unrestricted during the drag and set back to Elastic in OnEndDrag.
                scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
                if (isLocked) {
                    // Locked moves are always treated as horizontal, so they can only scroll the
                    // list and cannot be lifted out.
                    dragDir = DragDirection.Horizontal;
                }
                if (dragDir == DragDirection.Vertical) {
                    if (useScale) {
                        targetMoveObj.transform.localScale = targetScale;
                    }
                    // Reparenting lets the lifted object move outside the scroll content.
                    targetMoveObj.transform.SetParent (targetDragParent.transform);
                }
            }
            break;
        case DragDirection.Horizontal:
            SetScrollData (eventData);
            break;
        case DragDirection.Vertical:
            MoveTargetObj (eventData.position);
            break;
        }
    }

    public void OnEndDrag (PointerEventData eventData)
    {
        if (!isEnable || isGuide)
        {
            return;
        }

        if (dragDir == DragDirection.Vertical) {
            gameData.CheckDanceListItemInitDis (uiCamera, targetMoveObj.transform, GetComponent<Image> ().sprite.texture, targetAnimIndex, isAdvanced);
            gameData.checkDesignDanceOverSignal.Dispatch ();
        } else if (dragDir == DragDirection.Horizontal) {
            // Fling speed is total displacement over elapsed time, so 300 px in 0.2 s gives 1500
            // px/s. A negative x is logged as "Slide_Right", and also as "Slide_Right_End" beyond
            // 0.95.
            scrollRect.velocity = (eventData.position - startDragPos) / (Time.time - startTime) * 1f;
            if (scrollRect.velocity.x < 0) {
                pluginManager.ShowSceneSkillSlideFlurry("Slide_Right");
                if (scrollRect.horizontalNormalizedPosition > 0.95f) {
                    pluginManager.ShowSceneSkillSlideFlurry("Slide_Right_End");
                }
            }
        }
        dragDir = DragDirection.None;
        scrollRect.movementType = ScrollRect.MovementType.Elastic;
        // After any drag the object snaps back to its recorded parent at local zero.
        MoveTargetObj (eventData.position, true);
        if (useScale) {
            targetMoveObj.transform.localScale = recordScale;
        }

    }

    void MoveTargetObj (Vector2 pScreenPos, bool pReset = false)
    {
        if (pReset) {
            targetMoveObj.transform.SetParent (targetRecordParent.transform);
            targetMoveObj.transform.localPosition = Vector3.zero;
        } else {
            // Converts the screen point through uiCamera, then applies offSetPos in the object's
            // own local space.
            Vector3 worldPos = uiCamera.ScreenToWorldPoint (pScreenPos);
            targetMoveObj.transform.position = worldPos;
            targetMoveObj.transform.position = targetMoveObj.transform.TransformPoint (offSetPos);
        }
    }

    void SetScrollData (PointerEventData eventData)
    {
        // Turns pixel delta into a normalized step: pixels over screen width, times canvas width,
        // over the scrollable extent. With a 1366 canvas, a 2732 grid and a 100 px delta on a 1366
        // px screen, the step is about 0.073, and it is subtracted.
        float value = eventData.delta.x / Screen.width * uiCanvasScalerWith / (uiGridWith - uiCanvasScalerWith);
        scrollRect.horizontalNormalizedPosition -= value;
    }

    void InitUiData ()
    {
        uiCanvasScalerWith = GetComponentInParent<CanvasScaler> ().GetComponent<RectTransform> ().GetWidth ();
        // Falls back to the grandparent's children when no GridLayoutGroup is an ancestor.
        if (GetComponentInParent<GridLayoutGroup> () == null) {
            uiGridWith = transform.parent.parent.GetComponentInChildren<GridLayoutGroup> ().GetComponent<RectTransform> ().GetWidth ();
        } else {
            uiGridWith = GetComponentInParent<GridLayoutGroup> ().GetComponent<RectTransform> ().GetWidth ();
        }
    }

    #endregion
    #endregion

    /// <summary>
    /// Hides all lock indicators and then rebuilds them. It runs at register time and on each
    /// refreshButtonRvSignal.
    /// </summary>
    void InitLoackStatus ()
    {
        if (mLockekObj != null) {
            mLockekObj.SetActive (false);
        }

        if(getFreeObj != null)
        {
            getFreeObj.SetActive(false);
        }

        if (rankLockUI != null) {
            rankLockUI.SetActive (false);
        }

        if (neverLocked) {
            isLocked = false;
        } else {
            // Locked unless DanceMoves has been purchased; an ad-unlocked move becomes free once
            // its key has stored data.
            isLocked = neverLocked ? false : !TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.DanceMoves);
            if (isLocked) {
                if (useRvLock) {
                    isLocked = !gameData.GetExistRvButtonData(rvFlurryValue);
                    if (isLocked) {
                        // A still-locked ad move shows the lock icon when no ad is ready and the
                        // get-free badge when one is.
                        mIsRvReady = pluginManager.RvIsReady;

                        pluginManager.ButtonRvAvailableRecord (curSceneId, rvFlurryValue, mIsRvReady);
                        if (mLockekObj != null) {
                            mLockekObj.SetActive (!mIsRvReady);
                        }
                        if(getFreeObj != null)
                        {
                            getFreeObj.SetActive(mIsRvReady);
                        }
                    }
                } else if (useRankLock) {
                    // Locked only when curRankLevel exceeds rankLockLevel; the badge sprite is
                    // "league" plus that level.
                    rankLock = mainController.curRankLevel > rankLockLevel;
                    if (rankLockUI != null) {
                        rankLockUI.SetActive (rankLock);
                        Sprite rankSp = Resources.Load<Sprite> ("league" + (rankLockLevel));
                        rankLockUI.GetComponent<Image> ().sprite = rankSp;
                        rankLockUI.GetComponent<Image> ().SetNativeSize ();
                        rankLockUI.transform.localPosition = Vector3.down * 45;
                    }
                    isLocked = rankLock;
                } else {
                    if (mLockekObj != null) {
                        mLockekObj.SetActive (true);
                    }
                }
            }
        }
    }

    void RewardResultEvent (bool pResult, GameElementData pData)
    {
        // Every item listens to the same result signal, so results for other keys are ignored.
        if (pData.key != rvFlurryValue) {
            return;
        }
		if(shouldResumeMusic)
		{
			musicManager.MusicPlay();
		}

        if (pResult) {
            if(getFreeEffect != null)
            {
                // On success an effect is spawned on this item and the key is stored, so the next
                // InitLoackStatus unlocks it.
                GameObject giftEffObj = GameObject.Instantiate(getFreeEffect) as GameObject;
                giftEffObj.transform.SetParent(transform);
                giftEffObj.transform.localPosition = Vector3.zero;
                giftEffObj.transform.localEulerAngles = Vector3.zero;

                giftEffObj.transform.localScale = new Vector3(160, 130, 1);
            }
            gameData.AddRvGetButtonDatas (rvFlurryValue);
        }
        // The refresh makes every item recompute its lock, and then this item stops listening for
        // results.
        TallenorSignals.refreshButtonRvSignal.Dispatch ();
        rewardAdResultSignal.RemoveListener (RewardResultEvent);
    }

    private bool processSelectEffect = false;

    private void ProcessSkillButtonClickEvent (int pTargetIndex)
    {
        // A -1 selection is ignored while this item is in guide mode.
        if (isGuide && pTargetIndex == -1) {
            return;
        }

        isSelected = targetAnimIndex == pTargetIndex;

        // The effect starts only when the item goes from unselected to selected; deselecting
        // resets the fill to 0.
        if (isSelected && !processSelectEffect) {
            StartCoroutine (ShowSelectEffect ());
        }

        processSelectEffect = isSelected;
        selectEffectObj.GetComponent<Image> ().fillAmount = processSelectEffect ? selectEffectObj.GetComponent<Image> ().fillAmount : 0;
    }

    private IEnumerator ShowSelectEffect ()
    {
        yield return new WaitForEndOfFrame ();
        processSelectEffect = true;
        Image pImage = selectEffectObj.GetComponent<Image> ();
        pImage.fillAmount = 1;

        while (pImage.fillAmount > 0) {
            float pFillAmount = selectEffectObj.GetComponent<Image> ().fillAmount;
            if (gameData.mDanceAnimaType == DanceAnimationType.TypeA) {
                // Fill drains from 1 to 0 over the move's animation time. With a 2 s duration at
                // 60 fps, each frame removes about 0.0083.
                pFillAmount -= Time.deltaTime * (1 / gameData.danceAnimTime_TypeA [targetAnimIndex]);
            } else if (gameData.mDanceAnimaType == DanceAnimationType.TypeB) {
                pFillAmount -= Time.deltaTime * (1 / gameData.danceAnimTime_TypeB [targetAnimIndex]);
            }
            pFillAmount = Mathf.Clamp (pFillAmount, 0, 1);
            selectEffectObj.GetComponent<Image> ().fillAmount = pFillAmount;
            yield return new WaitForEndOfFrame ();
        }
        processSelectEffect = false;
    }

    void onShowSkillItemTip (int pIndex)
    {
        // Only the item whose index matches shows the hand; all others hide theirs.
        if (targetAnimIndex != pIndex) {
            tipHand.SetActive (false);
            return;
        }
        tipHand.SetActive (true);
    }

    void onShowSkillTipByDis (Transform pTrans)
    {
        // Broadcasts a tip for this index when the target is within 50 local units horizontally.
        if (Mathf.Abs (transform.InverseTransformPoint (pTrans.position).x) < 50) {
            gameData.showSkillItemTipSignal.Dispatch (targetAnimIndex);
        }
    }

    private bool isEnable = true;

    private bool isGuide = false;

    private GameSceneID curSceneId;

	private int teachStep;

    void SetButtonEnable (bool pEnable)
    {
        if (pEnable == isEnable) {
            return;
        }
        // Disabling item 0 puts it into guide mode and leaves it enabled.
        if (targetAnimIndex == 0 && !pEnable) {
            isGuide = true;
            return;
        }

        // Enabling item 0 ends guide mode, sets the stored flag and places the move.
        if (targetAnimIndex == 0) {
            if (!recordStateModel.GetBool ("isNotPlayingGuide")) {
                recordStateModel.SetData ("isNotPlayingGuide", true);
            }
            isGuide = false;
            gameData.CheckDanceListItemInitDisByPress (targetMoveObj.transform, GetComponent<Image> ().sprite.texture, targetAnimIndex, isAdvanced);
        }

        isEnable = pEnable;
        // Other changes tint the move white when enabled and gray when disabled.
        if (pEnable) {
            targetMoveObj.GetComponentInChildren<Image> ().color = Color.white;
        } else {
            targetMoveObj.GetComponentInChildren<Image> ().color = Color.gray;
        }
    }
}
