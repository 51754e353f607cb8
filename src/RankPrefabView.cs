/*
 * Drives a leaderboard popup that ranks the local player against recorded players by fan count,
 * split into five leagues of 20 places each. OnRegister builds the ordered list in initRankData
 * and starts the opening animation. Start then either fills the rows for the player's league or
 * runs StartProcessRankup to animate the climb from the previously stored rank. The field isOpen
 * gates grid scrolling until the opening animation ends, and rankUp defers normal row display to
 * the climb animation. The field timeCount is shared by the timed tip and story waits and by the
 * back button, which ends any wait by zeroing it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using TabTale;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class RankPrefabView : GameView, IBackButtonListener
{
    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public CloseRankAndVideoSignal closeSignal { get; set; }

    [Inject]
    public GamePluginManager pluginMgr { get; set; }

    [Inject]
    public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }

    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public RankTableSelectSignal mTableSelectSignal { get; set; }

    [Inject]
    public GameMainController mainController { get; set; }

    [Inject]
    public BackButtonService backButtonService { get; set; }

    /// <summary>
    /// Row objects that display one league slice; row i sits at y = 760 - i * ranklineHeight, and
    /// rankList entries are copied into them by index.
    /// </summary>
    public GameObject[] rankLines;
    /// <summary>
    /// Whole ranking ordered best first, with the local player inserted as an entry whose isMy is
    /// true; index in this list is the displayed rank value.
    /// </summary>
    private List<RankList> rankList;
    public GameObject rankPar;
    public GameObject rankGride;
    private RankItemView mMyRankItemView;
    public GameObject particlParent;
    public GameObject startTrans;
    public GameObject uiParent;
    public GameObject bgImage;
    public Transform scrollRolerTrans;
    private ScrollRect scrollRect;

    private EventSystem eventSystem;

    public GameObject handTip;
    private bool isOpen = false;

    private int fansValue;
    private bool rankUp;
    /// <summary>
    /// Vertical spacing between rows, used both for layout and for the one-row shift in the rank-up
    /// animation.
    /// </summary>
    private float ranklineHeight = 80f;
    /// <summary>
    /// Places per league; league tab = 4 - rank / 20, so ranks 0-19 are tab 4 and ranks 80-99 are
    /// tab 0.
    /// </summary>
    private int playerNumPerRank = 20;
    public GameObject shieldUIForEffect;
    public GameObject tempRankListLine;

    public GameObject moveParent;

    /// <summary>
    /// Player's new rank found in initRankData; stays 100 when no recorded player has fewer or
    /// equal fans, which makes 4 - 100 / 20 = -1 and clamps to tab 0.
    /// </summary>
    private int myRankLevel = 100;
    /// <summary>
    /// Tab currently scrolled into view; starts at -1 so the first table click always acts, and is
    /// only set by ShowGrideItems.
    /// </summary>
    private int curLeagueIndex = -1;

    protected override void OnRegister()
    {
        // Popup state and the saved flag are set before any listener is added, so the back button
        // and other popups see this view as open.
        base.OnRegister();               
        gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
        gameData.curMapPopupStatus = BackButtonHandleType.RankBar;		
        recordStateModel.SetData("RankBar", true);
		
        commonIdButtonSignal.AddListener(commonIdButton);

        TallenorSignals.tallenorUIButtonNameSignal.AddListener(OnNameButtonClick);
        SubscribeToBackButtonEvent();      
        
        scrollRect = scrollRolerTrans.GetComponentInParent<ScrollRect>();
        handTip.SetActive(false);

        // Must run before the analytics block below, because it overwrites
        // recordStateModel.rankValue with the new rank that block compares.
        initRankData();
        pluginMgr.StartSceneEntryFlurry(EnteySceneClickType.From_Activity_Select_Click, false, "Leaderboard");
        pluginMgr.LogStartEvent("Leaderboard_duration_unlocked");
        pluginMgr.SceneEntryRecord("Leaderboard");
        // Labels the move by comparing the new rank with RankPopShowLevel, which OnUnRegister
        // saves as the rank at the last close; a larger rankValue is a lower place.
        if (!gameData.isFristFlowOpenVideo)
        {
            var pDropPostFix = "Same_";
            if (recordStateModel.rankValue == recordStateModel.RankPopShowLevel)
            {
                pDropPostFix = "Same_";
            }
            else if (recordStateModel.rankValue > recordStateModel.RankPopShowLevel)
            {
                pDropPostFix = "Up_";
            }
            else if (recordStateModel.rankValue < recordStateModel.RankPopShowLevel)
            {
                pDropPostFix = "Down_";
            }
            var keys1 = new string[] { "Rank", "Game_Duration", "Session_Number", "Scene_Entries_Since_Last_Time" };
            var values1 = new string[] { pDropPostFix+recordStateModel.rankValue.ToString(),
                recordStateModel.totalTime.ToString(), recordStateModel.totalSessionNum.ToString(),
                recordStateModel.EnterSceneCountWithRankPopClose.ToString() };
        }
        gameData.updateNewFlagUISignal.Dispatch();//更新角标
        // Starts the opening animation; it sets isOpen when done, which changeData and
        // StartProcessRankup wait for.
        StartCoroutine(previewAppear());
    }

    /// <summary>
    /// Reverses OnRegister's subscriptions and stores the current rank as the reference for the
    /// next opening's Same/Up/Down comparison.
    /// </summary>
    protected override void OnUnRegister()
    {
        gameData.curMapPopupStatus = BackButtonHandleType.Noting;
        UnSubscribeFromBackButtonEvent();
        commonIdButtonSignal.RemoveListener(commonIdButton);
        TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(OnNameButtonClick);
        pluginMgr.LogEndEvent("Leaderboard_duration_unlocked");
        Resources.UnloadUnusedAssets();
        recordStateModel.RankPopShowLevel = recordStateModel.rankValue;
        recordStateModel.EnterSceneCountWithRankPopClose = 0;
        base.OnUnRegister();

    }

    /// <summary>
    /// Hides the celebration particles so they do not reappear if the object is enabled again.
    /// </summary>
    void OnDisable()
    {
        if (particlParent != null)
        {
            particlParent.SetActive(false);
        }
    }

    /// <summary>
    /// Switches the visible league when a tab button named "table0" to "table4" is pressed; a press
    /// on the tab already shown does nothing, and other names are ignored.
    /// </summary>
    private void OnNameButtonClick(string name)
    {
        switch (name)
        {
            case "table0":
                if (this.curLeagueIndex != 0)
                {
                    this.RankLeagueClickedEvent(0);
                    changeData(0);
                }
                break;
            case "table1":
                if (this.curLeagueIndex != 1)
                {
                    this.RankLeagueClickedEvent(1);
                    changeData(1);
                }

                break;
            case "table2":
                if (this.curLeagueIndex != 2)
                {
                    this.RankLeagueClickedEvent(2);
                    changeData(2);
                }

                break;
            case "table3":
                if (this.curLeagueIndex != 3)
                {
                    this.RankLeagueClickedEvent(3);
                    changeData(3);
                }

                break;
            case "table4":
                if (this.curLeagueIndex != 4)
                {
                    this.RankLeagueClickedEvent(4);
                    changeData(4);
                }

                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Handles the two rank-row buttons: the player icon leaves for the Home scene, and the player
    /// name opens a masked modal for editing the name.
    /// </summary>
    void commonIdButton(GameButtonID pButtonId)
    {
        switch (pButtonId)
        {
            case GameButtonID.RankPlayerClick:
                pluginMgr.LogEvent("Rank_PopUp_Use", "Click", "NewPicture");
				recordStateModel.SetData("RankIconHand", true);
                StartCoroutine(ClickRankPlayerIcon());
                break;
            case GameButtonID.RankPlayerClickName:
                pluginMgr.LogEvent("Rank_PopUp_Use", "Click", "NewName");
                recordStateModel.SetData("RankNameHand", true);
                //弹出修改名字
                var handle = new AppModalHandle("UIPrefabs/HomeEditNameUIPrefab", IModalMaskType.Masked);
                modalityManager.Add(handle, true);
                break;
            default :
                break;
                
        }
    }

    /// <summary>
    /// Shrinks the popup over 0.4 s and waits the same time before closing the modal and loading
    /// Home, so the scene change starts after the animation.
    /// </summary>
    IEnumerator ClickRankPlayerIcon()
    {
        LeanTween.scale(gameObject, Vector3.zero, 0.4f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.4f);
        gameData.isShowRankPar = false;
        GetComponent<AppModalView>().Close();
        closeSignal.Dispatch();
        gameData.isRankPopPlayerIconClick = true;
        loadLevelSignal.Dispatch(GameSceneID.Home);
    }
    /// <summary>
    /// Decides between the plain display and the rank-up animation once initRankData has set
    /// recordRankValue, myRankLevel and rankUp.
    /// </summary>
    void Start()
    {
        InitDialogUIs();
        eventSystem = EventSystem.current;
        RankButtonClickedFlurry();
        // The rank particles and sound play only when isShowRankPar is set and isRankDrop is not;
        // a set isRankDrop is consumed here without any effect.
        if (gameData.isShowRankPar)
        {
            if (!gameData.isRankDrop)
            {
                rankPar.SetActive(true);
                soundManager.PlaySound(new List<string>() { "9.99" }, SoundLayer.Main);
            }
            else
            {
                gameData.isRankDrop = false;
            }
        }
        // Old league from the rank before this opening; for example old rank 25 gives 4 - 25 / 20
        // = 3, and the clamp keeps ranks above 99 in tab 0.
        var tabIndex = 4 - recordRankValue / playerNumPerRank;
        tabIndex = Mathf.Clamp(tabIndex, 0, 4);
        Debug.LogWarning(myRankLevel + "----------------" + tabIndex);
        // New league from the recomputed rank; for example new rank 12 gives tab 4, so 25 to 12
        // animates a move from tab 3 to tab 4.
        var newTabIndex = Mathf.Clamp(4 - myRankLevel / playerNumPerRank, 0, 4);
        SetRanklinesPos();
        if (rankUp)
        {
            RankLeagueReachedFlurry(newTabIndex);
            StartCoroutine(StartProcessRankup(tabIndex, newTabIndex));
            rankUp = false;
        }
        else
        {
            changeData(newTabIndex);
            ShowRankStory();
        }
    }


    /// <summary>
    /// Resets all rows to their slots (top row at y 760, then 80 lower each) and parks the spare
    /// row far below at -1750 so it is hidden until an animation needs it.
    /// </summary>
    void SetRanklinesPos()
    {
        for (int i = 0; i < rankLines.Length; i++)
        {
            rankLines[i].transform.localPosition = new Vector3(0, 760 - i * ranklineHeight, 0);
        }
        tempRankListLine.transform.localPosition = new Vector3(0, -1750, 0);
    }

    /// <summary>
    /// Opening animation: with touch disabled, the panel grows from startTrans's position and scale
    /// (0.25, 0.32) to full size over 0.4 s, the backdrop is tinted when it finishes, and then
    /// isOpen is set.
    /// </summary>
    private IEnumerator previewAppear()
    {
        mainController.SetTouchEnable(false);
        ClearBgColor();
        scrollRect.movementType = ScrollRect.MovementType.Clamped;
        // The grid starts 1000 units low so ShowGrideItems can slide it up into view.
        rankGride.transform.localPosition = new Vector3(rankGride.transform.localPosition.x, -1000, rankGride.transform.localPosition.z);
        uiParent.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.2f);
        uiParent.transform.localPosition = startTrans.transform.localPosition;
        uiParent.transform.localScale = new Vector3(0.25f, 0.32f, 1);

        var pTargetPos = Vector3.zero;
        var pTargetScale = Vector3.one;

        LeanTween.moveLocal(uiParent, pTargetPos, 0.4f).setIgnoreTimeScale(true);
        LeanTween.scale(uiParent, pTargetScale, 0.4f).setIgnoreTimeScale(true);
        Invoke("SetBgColor", 0.4f);

        yield return new WaitForSeconds(0.4f);
        isOpen = true;
        var pNeedNewTabIndex = Mathf.Clamp(4 - myRankLevel / playerNumPerRank, 0, 4);
        mainController.SetTouchEnable(true);
        // In the rank-up case StartProcessRankup waits for isOpen and scrolls the grid itself, so
        // the plain slide-in is skipped here.
        if (!rankUp)
        {
            ShowGrideItems(pNeedNewTabIndex);
        }
    }

    /// <summary>
    /// Tints the backdrop to alpha 100/255 (about 0.39) while keeping its colour.
    /// </summary>
    private void SetBgColor()
    {
        var pColor = bgImage.GetComponent<Image>().color;
        pColor.a = 100f / 255;
        bgImage.GetComponent<Image>().color = pColor;
    }

    private void ClearBgColor()
    {
        var pColor = bgImage.GetComponent<Image>().color;
        pColor.a = 0;
        bgImage.GetComponent<Image>().color = pColor;
    }

    /// <summary>
    /// Starts closing the popup; zeroing timeCount ends any tip or story wait still running, and
    /// disabling the EventSystem blocks all input until showDisAppear re-enables it.
    /// </summary>
    public void prefabViewDisAppear()
    {
        timeCount = 0f;
        mainController.HideTipDialogUI();
        eventSystem.enabled = false;
        StartCoroutine(showDisAppear());
    }

    /// <summary>
    /// Reverses the opening animation over 0.4 s, then destroys the camera object that owns the
    /// popup and dispatches the close signal, so nothing of this view should be touched after the
    /// wait.
    /// </summary>
    IEnumerator showDisAppear()
    {
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            mainController.HideTipDialogUI();
        }
        ClearBgColor();
        LeanTween.moveLocal(uiParent, startTrans.transform.localPosition, 0.4f).setIgnoreTimeScale(true);
        LeanTween.scale(uiParent, new Vector3(0.25f, 0.32f, 1f), 0.4f).setIgnoreTimeScale(true);
        yield return new WaitForSeconds(0.4f);
        gameData.isShowRankPar = false;
        Destroy(GetComponentInParent<Camera>().gameObject);
        eventSystem.enabled = true;
        gameData.popupIsShow = false;
        soundManager.StopSound(CustomSoundMapping.Map.ShowRandomCheer, SoundLayer.Main);
        closeSignal.Dispatch();
    }

    /// <summary>
    /// Fills the rows with one league's slice of rankList and then slides the grid in, unless the
    /// opening animation is still running or a rank-up animation owns the grid.
    /// </summary>
    void changeData(int index)
    {
        mTableSelectSignal.Dispatch(index);
        // With 20 rows, tab 0 shows entries 80-99 and tab 4 shows 0-19; rankList must hold at
        // least pStartIndex + rankLines.Length entries.
        var pStartIndex = 80 - index * rankLines.Length;//要显示的个404玩家的开始索引
        var pEndIndex = pStartIndex + rankLines.Length;//要显示的404玩家的截至索引
        int row = 0;
        for (int i = pStartIndex; i < pEndIndex; i++)
        {
            var pRankListItem = rankLines[row].GetComponent<RankItemView>();
            pRankListItem.initInfo();
            pRankListItem.ResetRankBG();
            pRankListItem.mPlayerName.text = rankList[i].playerName;
            pRankListItem.mPlayerFans.text = rankList[i].playerFans.ToString();
            pRankListItem.mPlayerShows.text = rankList[i].playerShows.ToString();
            pRankListItem.fansNum = rankList[i].playerFans;
            pRankListItem.rankValue = i;
            pRankListItem.selfName = rankList[i].playerName;
            // Rows are reused between tabs, so isMy is cleared first and set again only for the
            // player's entry; mMyRankItemView keeps the last row marked as the player.
            pRankListItem.isMy = false;
            if (rankList[i].isMy)
            {
                mMyRankItemView = pRankListItem;
                pRankListItem.setMyRank();
                pRankListItem.isMy = true;
            }
            pRankListItem.SetVideoData(rankList[i].videoIndex);
            row++;
        }
        // Only the data is written here while the view is opening or a rank-up is running; the
        // caller or previewAppear scrolls the grid later.
        if (rankUp || !isOpen)
        {
            return;
        }   
        
        ShowGrideItems(index);
    }

    /// <summary>
    /// Slides the grid from -1000 to a target y over 0.6 s; scrolling is clamped during the slide
    /// and set back to elastic when it ends.
    /// </summary>
    private void ShowGrideItems(int pIndex)
    {
        curLeagueIndex = pIndex;
        rankGride.transform.localPosition = new Vector3(rankGride.transform.localPosition.x, -1000, rankGride.transform.localPosition.z);
        // Cancelling earlier grid tweens keeps a rapid tab switch from leaving an older slide
        // running over the new one.
        LeanTween.cancel(rankGride);
        scrollRect.movementType = ScrollRect.MovementType.Clamped;
        // Not clamped, so a myRankLevel of 100 gives -1 and never matches a tab, leaving the
        // default distance of -640.
        var pTabForShowSelf = 4 - myRankLevel / playerNumPerRank;
        var pDis = -640f;
        if (pTabForShowSelf == pIndex)
        {
            // Centres the player's row in its tab: for rank 45, 45 % 20 = 5 picks row 5, while
            // ranks 0 or 1 in a tab clamp to row 2 and 18 or 19 clamp to row 17, so the target row
            // is never at the grid's edge.
            var pIndexInTab = Mathf.Clamp(myRankLevel, 0, 99);
            var pShowIndex = Mathf.Clamp(pIndexInTab % 20, 2, 17);
            scrollRolerTrans.position = rankLines[pShowIndex].transform.position;
            // The scroll marker is moved to the chosen row in world space, and its local y
            // relative to the grid gives the distance the grid must travel.
            pDis = rankGride.transform.localPosition.y - scrollRolerTrans.localPosition.y;
        }
        
        LeanTween.moveLocalY(rankGride, pDis, 0.6f).setEase(LeanTweenType.easeOutQuad).setOnComplete(() => { scrollRect.movementType = ScrollRect.MovementType.Elastic; });
    }

    /// <summary>
    /// Builds rankList and the old and new ranks. A negative stored rank counts as 99, the recorded
    /// players are sorted by fans, and the player's new rank is the first place whose fans do not
    /// exceed the player's.
    /// </summary>
    void initRankData()
    {
        shieldUIForEffect.SetActive(false);
        recordRankValue = recordStateModel.rankValue >= 0 ? recordStateModel.rankValue : 99;
        rankList = new List<RankList>();
        var pHistoryRank = recordRankValue;
        // Players are added from the highest index down; OrderByDescending is a stable sort, so
        // players with equal fans keep this reversed order.
        for (var i = mainController.GetRankPlayerCount - 1; i >= 0; i--)
        {
            var pVideoData = mainController.GetRecordVideoDataByIndex(i);
            rankList.Add(new RankList(pVideoData.showName, pVideoData.showTimesIndex, pVideoData.fansNum, false, i));
        }

        rankList = rankList.OrderByDescending(item => item.playerFans).ToList();
        for (int i = 0; i < rankList.Count; i++)
        {
            // For example, with fans 900, 700, 500 and the player at 600, index 2 is the first
            // entry not above 600, so the new rank is 2; a tie places the player ahead of the
            // equal entry.
            if (rankList[i].playerFans <= recordStateModel.fansValue)
            {
                pHistoryRank = i;
                myRankLevel = i;
                break;
            }
        }

        recordStateModel.rankValue = pHistoryRank;
        // The player is first placed at the old rank so the rank-up animation can begin from the
        // old position; recordRankValue must not exceed the list's count.
        rankList.Insert(recordRankValue, new RankList(gameData.curCharacterName, recordStateModel.ShowVideoTotalNum, recordStateModel.fansValue, true));
        fansValue = recordStateModel.fansValue;
        // A smaller index is a better place, so rankUp means the player climbed, for example from
        // 25 to 12.
        rankUp = recordRankValue > recordStateModel.rankValue;
        gameData.refreshRankUISignal.Dispatch();
        // Without a climb there is nothing to animate, so the player's entry is moved straight to
        // its new rank.
        if (rankUp == false)
        {
            rankList.RemoveAt(recordRankValue);
            rankList.Insert(myRankLevel, new RankList(gameData.curCharacterName, recordStateModel.ShowVideoTotalNum, recordStateModel.fansValue, true));
        }
    }

    /// <summary>
    /// Animates the climb from the old rank to the new one, waiting until the opening animation has
    /// set isOpen. A screen-wide shield blocks input until the end, where rankList is finally moved
    /// to the new rank.
    /// </summary>
    IEnumerator StartProcessRankup(int pOldTabIndex, int pNewTabIndex)
    {
        while (!isOpen)
        {
            yield return new WaitForEndOfFrame();
        }

        // In the same league the player's row slides up in place; across leagues the row first
        // climbs to the top of the old league and then enters the new league from below.
        var pIsOldTab = pOldTabIndex == pNewTabIndex;

        shieldUIForEffect.SetActive(true);
        // Defaults to the spare row, which stands in for the player when the player's entry is not
        // in the shown slice.
        var pSelfRankItem = tempRankListLine.GetComponent<RankItemView>();
        var pChildItems = rankGride.GetComponentsInChildren<RankItemView>();
        RankItemView pToRankItem = null;
        List<GameObject> pAllMoveItems = new List<GameObject>();
        
        int pDefeatNum = 0;
        int pMaxFansValue = 0;

        if (pIsOldTab)
        {
            // rankUp is still true, so changeData only writes the rows and rankList still holds
            // the player at the old rank.
            changeData(pNewTabIndex);
            for (int i = 0; i < pChildItems.Length; i++)
            {
                if (pChildItems[i].isMy)
                {
                    pSelfRankItem = pChildItems[i];
                }
                else if (pChildItems[i].fansNum < fansValue && pChildItems[i].rankValue < recordRankValue)
                {
                    pAllMoveItems.Add(pChildItems[i].gameObject);
                    if (pChildItems[i].fansNum > pMaxFansValue)
                    {
                        pToRankItem = pChildItems[i];
                        pMaxFansValue = pChildItems[i].fansNum;
                    }
                }
            }

            SetRankLineToSelf(pSelfRankItem);
            ShowGrideItems(pNewTabIndex);
            particlParent.transform.localPosition = Vector3.zero;
            particlParent.SetActive(true);
            soundManager.PlaySound(new List<string>() { "9.99" }, SoundLayer.Main);
            yield return new WaitForSeconds(0.6f);
            tempRankListLine.transform.SetAsLastSibling();
            // The spare row is parked one row below the last grid item so it can appear at the end
            // of the list.
            tempRankListLine.transform.localPosition = pChildItems[pChildItems.Length - 1].transform.localPosition - ranklineHeight * Vector3.up;
            if (pToRankItem != null)
            {
                LeanTween.scale(pSelfRankItem.gameObject, new Vector3(1.05f, 1f, 1f), 0.2f);
                yield return new WaitForSeconds(0.2f);
                soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main);
                var pMoveDis = pToRankItem.transform.localPosition.y;
                LeanTween.moveLocalY(pSelfRankItem.gameObject, pMoveDis, 0.3f);

                // Every overtaken row moves down by one row height while the player's row rises,
                // so the rows end up in the new order.
                for(int i = 0; i < pAllMoveItems.Count; i++)
                {
                    var pTargetPos = pAllMoveItems[i].transform.localPosition.y - ranklineHeight;
                    LeanTween.moveLocalY(pAllMoveItems[i], pTargetPos, 0.3f);
                }

                yield return new WaitForSeconds(0.3f);
                LeanTween.scale(pSelfRankItem.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
                yield return new WaitForSeconds(0.2f);
                
            }
            // Rows have been moved by tweens, so UpdateRankLines resets their slots and refills
            // them from the updated list.
            rankList.RemoveAt(recordRankValue);
            rankList.Insert(myRankLevel, new RankList(gameData.curCharacterName, recordStateModel.ShowVideoTotalNum, recordStateModel.fansValue, true));
            UpdateRankLines(pNewTabIndex);
        }
        else
        {
            changeData(pOldTabIndex);
            yield return new WaitForSeconds(0.6f);
            // Stays 19 (the bottom row with 20 rows) when the player's row is not found in the old
            // league.
            int pSelfIndex = 19;
            int pInsertRank = recordRankValue;
            for (int i = 0; i < pChildItems.Length; i++)
            {
                if (pChildItems[i].isMy)
                {
                    pSelfRankItem = pChildItems[i];
                    pSelfIndex = i;
                    break;
                }
            }

            // Step one across leagues: every row above the player moves down one slot and the
            // player's row rises to the top row's y.
            if (pSelfIndex > 0)
            {
                for (int i = 0; i < pSelfIndex; i++)
                {
                    pAllMoveItems.Add(pChildItems[i].gameObject);
                }
                LeanTween.scale(pSelfRankItem.gameObject, new Vector3(1.05f, 1f, 1f), 0.2f);
                yield return new WaitForSeconds(0.2f);
                soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main);
                var pMoveDis = pChildItems[0].transform.localPosition.y;
                LeanTween.moveLocalY(pSelfRankItem.gameObject, pMoveDis, 0.3f);

                for (int i = 0; i < pAllMoveItems.Count; i++)
                {
                    var pTargetPos = pAllMoveItems[i].transform.localPosition.y - ranklineHeight;
                    LeanTween.moveLocalY(pAllMoveItems[i], pTargetPos, 0.3f);
                }

                yield return new WaitForSeconds(0.3f);
                LeanTween.scale(pSelfRankItem.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
                yield return new WaitForSeconds(0.2f);

                // The player is parked in rankList at the top of the old league, for example 20
                // when the old rank was 25, so the new league's rows do not yet include the
                // player.
                pInsertRank = pChildItems[0].rankValue;
                rankList.RemoveAt(recordRankValue);
                rankList.Insert(pInsertRank, new RankList(gameData.curCharacterName, recordStateModel.ShowVideoTotalNum, recordStateModel.fansValue, true));
                UpdateRankLines(pOldTabIndex);
            }

            // When the player was already at the top row, pInsertRank keeps the old rank, so the
            // RemoveAt(pInsertRank) below removes the same entry.
            yield return new WaitForSeconds(0.1f);
            particlParent.transform.localPosition = Vector3.zero;
            particlParent.SetActive(true);
            soundManager.PlaySound(new List<string>() { "9.99" }, SoundLayer.Main);
            // Step two: show the new league, where the player is absent, and find the overtaken
            // rows. pToRankItem and pMaxFansValue are still unset here because step one does not
            // use them.
            changeData(pNewTabIndex);
            yield return new WaitForSeconds(0.6f);
            tempRankListLine.transform.SetAsLastSibling();
            pAllMoveItems = new List<GameObject>();
            pSelfRankItem = tempRankListLine.GetComponent<RankItemView>();
            for (int i = 0; i < pChildItems.Length; i++)
            {
                if (pChildItems[i].isMy)
                {
                    pSelfRankItem = pChildItems[i];
                }
                else if (pChildItems[i].fansNum < fansValue && pChildItems[i].rankValue < recordRankValue)
                {
                    pAllMoveItems.Add(pChildItems[i].gameObject);
                    if (pChildItems[i].fansNum > pMaxFansValue)
                    {
                        pToRankItem = pChildItems[i];
                        pMaxFansValue = pChildItems[i].fansNum;
                    }
                }
            }

            // With the player outside this slice, this fills the spare row with the player's data.
            SetRankLineToSelf(pSelfRankItem);
            yield return new WaitForSeconds(0.6f);
            soundManager.PlaySound(CustomSoundMapping.Map.ShowRandomCheer, SoundLayer.Main);
            if (pToRankItem != null)
            {
                LeanTween.scale(pSelfRankItem.gameObject, new Vector3(1.05f, 1f, 1f), 0.2f);
                yield return new WaitForSeconds(0.2f);
                soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main);
                var pMoveDis = pToRankItem.transform.localPosition.y;
                for (int i = 0; i < pAllMoveItems.Count; i++)
                {
                    var pTargetPos = pAllMoveItems[i].transform.localPosition.y - ranklineHeight;
                    LeanTween.moveLocalY(pAllMoveItems[i], pTargetPos, 0.3f);
                }
                
                // The player's row starts just below the last row, so it appears to enter the
                // league from underneath before rising to the target.
                pSelfRankItem.transform.localPosition = rankLines[rankLines.Length - 1].transform.localPosition - ranklineHeight * Vector3.up;
                LeanTween.moveLocalY(pSelfRankItem.gameObject, pMoveDis, 0.3f);

                yield return new WaitForSeconds(0.3f);
                LeanTween.scale(pSelfRankItem.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
                yield return new WaitForSeconds(0.2f);
                
            }
            // Moves the player's entry from the parked slot to the final rank and redraws the new
            // league.
            rankList.RemoveAt(pInsertRank);
            rankList.Insert(myRankLevel, new RankList(gameData.curCharacterName, recordStateModel.ShowVideoTotalNum, recordStateModel.fansValue, true));
            UpdateRankLines(pNewTabIndex);
        }
        
        shieldUIForEffect.SetActive(false);

        // Story dialogs start only after the shield is lowered and the ranking is final.
        mainController.SetLeagueAchievements();
        ShowRankStory();
    }

    /// <summary>
    /// Shows a tip dialog for up to 8 s or until it is closed, then shows the hand tip until the
    /// next touch-down event. timeCount is set to Time.time + float.MaxValue so only that touch, a
    /// close or the back button can end the wait by zeroing it.
    /// </summary>
    IEnumerator ShowTipDialog(string pTexcontent)
    {
        bgButton.transform.localScale = Vector3.one;
        mainController.ShowTipDialogUI(pTexcontent, 1);
        var pTime = Time.time + 8f;
        while (pTime > Time.time && mainController.TipDialogIsShow)
        {
            yield return new WaitForEndOfFrame();
        }
        if (mainController.TipDialogIsShow)
        {
            mainController.HideTipDialogUI();
        }
        bgButton.transform.localScale = Vector3.zero;
        yield return new WaitForSeconds(0.3f);
        handTip.SetActive(true);
        timeCount = Time.time + float.MaxValue;
        TallenorSignals.DownEventSignal.AddOnce((gesture) => {
            timeCount = 0f;
        });
        while (timeCount > Time.time)
        {
            yield return new WaitForEndOfFrame();
        }
        handTip.SetActive(false);
    }

    /// <summary>
    /// Writes the player's current stats and new rank into a row and marks it as the player's; a
    /// null row is ignored.
    /// </summary>
    private void SetRankLineToSelf(RankItemView pItem)
    {
        if (pItem == null)
        {
            return;
        }
        pItem.initInfo();
        pItem.ResetRankBG();
        pItem.mPlayerName.text = "Tallenor";
        pItem.mPlayerFans.text = recordStateModel.fansValue.ToString();
        pItem.mPlayerShows.text = recordStateModel.ShowVideoTotalNum.ToString();
        pItem.fansNum = recordStateModel.fansValue;
        pItem.rankValue = recordStateModel.rankValue;
        pItem.setMyRank();
        pItem.isMy = true;
    }

    /// <summary>
    /// Same row filling as changeData, but it resets row positions first and never scrolls, so it
    /// is used after animations have moved the rows.
    /// </summary>
    private void UpdateRankLines(int index)
    {
        mTableSelectSignal.Dispatch(index);
        SetRanklinesPos();
        var pStartIndex = 80 - index * rankLines.Length;//要显示的个404玩家的开始索引
        var pEndIndex = pStartIndex + rankLines.Length;//要显示的404玩家的截至索引
        int row = 0;
        for (int i = pStartIndex; i < pEndIndex; i++)
        {
            var pRankListItem = rankLines[row].GetComponent<RankItemView>();
            pRankListItem.initInfo();
            pRankListItem.ResetRankBG();
            pRankListItem.mPlayerName.text = rankList[i].playerName;
            pRankListItem.mPlayerFans.text = rankList[i].playerFans.ToString();
            pRankListItem.mPlayerShows.text = rankList[i].playerShows.ToString();
            pRankListItem.fansNum = rankList[i].playerFans;
            pRankListItem.rankValue = i;
            pRankListItem.selfName = rankList[i].playerName;
            pRankListItem.isMy = false;
            if (rankList[i].isMy)
            {
                mMyRankItemView = pRankListItem;
                pRankListItem.setMyRank();
                pRankListItem.isMy = true;
            }
            pRankListItem.SetVideoData(rankList[i].videoIndex);
            row++;
        }
    }

    // Story

    private GameObject mentorDialogUIRight;
    /// <summary>
    /// Dialog panels are found by name in InitDialogUIs, and bgButton is shown by scale one and
    /// hidden by scale zero while a story runs.
    /// </summary>
    private GameObject playerDialogUILeft;
    public Button bgButton;
    private float timeCount = 0f;
    bool isStoryOn = false;

    /// <summary>
    /// The name lookups return null if the panels do not exist; only the story coroutines
    /// dereference them.
    /// </summary>
    private void InitDialogUIs()
    {
        mentorDialogUIRight = GameObject.Find("MentorDialogParentRight");
        playerDialogUILeft = GameObject.Find("PlayerDialogParentLeft");
        bgButton.transform.localScale = Vector3.zero;
    }

    /// <summary>
    /// Picks at most one dialog: the tutorial on guide step 3 after the first show, or story 3, 4
    /// or 5 after that many completed shows when coming straight from the Show scene. Each dialog
    /// marks itself seen so it plays once.
    /// </summary>
    private void ShowRankStory()
    {
        if (recordStateModel.curGuideIndex == 3 && recordStateModel.ShowCompleteTimes == 1)
        {
            StartCoroutine(Tutorial12());
        }
        else if (recordStateModel.ShowCompleteTimes == 3 && gameData.lastSceneId == GameSceneID.Show)
        {
            StartCoroutine(Story3());
        }
        else if (recordStateModel.ShowCompleteTimes == 4 && gameData.lastSceneId == GameSceneID.Show)
        {
            StartCoroutine(Story4());
        }
        else if (recordStateModel.ShowCompleteTimes == 5 && gameData.lastSceneId == GameSceneID.Show)
        {
            StartCoroutine(Story5());
        }
    }

    /// <summary>
    /// Three-step dialog: the mentor panel slides to x 300 and the player panel to -300. Each text
    /// pops in, waits up to 8 s or a tap, and pops out, and both panels then slide off to ±1200.
    /// </summary>
    private IEnumerator StartStoryFour()
    {
        bgButton.transform.localScale = Vector3.one;
        yield return new WaitForSeconds(2);
        LeanTween.moveLocalX(mentorDialogUIRight, 300f, 0.3f);

        yield return new WaitForSeconds(0.3f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        var pMentorText = mentorDialogUIRight.GetComponentInChildren<Text>();
        pMentorText.text = GameLocalization.Get("txt_story_4_2_mentor");
        LeanTween.scale(pMentorText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);
        // FindNode and GetChild(0) expect a child named TipHandParent with at least one child
        // under each dialog panel.
        var pTipParent = mentorDialogUIRight.transform.FindNode("TipHandParent");
        yield return StartCoroutine(ProcessTimeCount(8f, pTipParent.GetChild(0).gameObject));
        LeanTween.scale(pMentorText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);

        yield return new WaitForSeconds(0.4f);
        LeanTween.moveLocalX(playerDialogUILeft, -300f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        var pPlayerText = playerDialogUILeft.GetComponentInChildren<Text>();
        pPlayerText.text = GameLocalization.Get("txt_story_4_3_player");
        LeanTween.scale(pPlayerText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);
        pTipParent = playerDialogUILeft.transform.FindNode("TipHandParent");
        yield return StartCoroutine(ProcessTimeCount(8f, pTipParent.GetChild(0).gameObject));
        LeanTween.scale(pPlayerText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);

        yield return new WaitForSeconds(0.4f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        pMentorText.text = GameLocalization.Get("txt_story_4_4_mentor");
        LeanTween.scale(pMentorText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);
        pTipParent = mentorDialogUIRight.transform.FindNode("TipHandParent");
        yield return StartCoroutine(ProcessTimeCount(8f, pTipParent.GetChild(0).gameObject));
        bgButton.transform.localScale = Vector3.zero;
        LeanTween.scale(pMentorText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(()=>{
            LeanTween.moveLocalX(playerDialogUILeft, -1200f, 0.3f);
            LeanTween.moveLocalX(mentorDialogUIRight, 1200f, 0.3f);
        });
    }

    /// <summary>
    /// Same dialog pattern as StartStoryFour, but it opens on the player panel and alternates
    /// player, mentor, player.
    /// </summary>
    private IEnumerator StartStoryFive()
    {
        bgButton.transform.localScale = Vector3.one;
        LeanTween.moveLocalX(playerDialogUILeft, -300f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        var pPlayerText = playerDialogUILeft.GetComponentInChildren<Text>();
        pPlayerText.text = GameLocalization.Get("txt_story_5_1_player");
        LeanTween.scale(pPlayerText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);
        var pTipParent = playerDialogUILeft.transform.FindNode("TipHandParent");
        yield return StartCoroutine(ProcessTimeCount(8f, pTipParent.GetChild(0).gameObject));
        LeanTween.scale(pPlayerText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);

        yield return new WaitForSeconds(0.4f);
        LeanTween.moveLocalX(mentorDialogUIRight, 300f, 0.3f);

        yield return new WaitForSeconds(0.3f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        var pMentorText = mentorDialogUIRight.GetComponentInChildren<Text>();
        pMentorText.text = GameLocalization.Get("txt_story_5_2_mentor");
        LeanTween.scale(pMentorText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);
        pTipParent = mentorDialogUIRight.transform.FindNode("TipHandParent");
        yield return StartCoroutine(ProcessTimeCount(8f, pTipParent.GetChild(0).gameObject));
        LeanTween.scale(pMentorText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
        
        yield return new WaitForSeconds(0.4f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        pPlayerText.text = GameLocalization.Get("txt_story_5_3_player");
        LeanTween.scale(pPlayerText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);
        pTipParent = playerDialogUILeft.transform.FindNode("TipHandParent");
        yield return StartCoroutine(ProcessTimeCount(8f, pTipParent.GetChild(0).gameObject));
        bgButton.transform.localScale = Vector3.zero;
        LeanTween.scale(pPlayerText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack).setOnComplete(()=>{
            LeanTween.moveLocalX(playerDialogUILeft, -1200f, 0.3f);
            LeanTween.moveLocalX(mentorDialogUIRight, 1200f, 0.3f);
        });
        
    }

    private IEnumerator ShowMentorDialog()
    {
        yield return new WaitForSeconds(0.3f);
    }

    /// <summary>
    /// Waits pTime seconds or until a touch, which plays the click sound and zeroes timeCount. The
    /// optional hint appears once less than 4 s remain, so with 8 s it shows after 4 s, and it is
    /// hidden when the wait ends.
    /// </summary>
    private IEnumerator ProcessTimeCount(float pTime, GameObject pTip = null)
    {
        TallenorSignals.DownEventSignal.AddOnce((gesture) => {
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
            timeCount = 0f;
        });
        // timeCount is shared, so the back button or closing the popup also ends this wait by
        // setting it to 0.
        timeCount = Time.time + pTime;
        bool pTipShowed = false;
        while (timeCount > Time.time)
        {
            if (!pTipShowed && timeCount < Time.time + 4f && pTip != null)
            {
                pTipShowed = true;
                pTip.SetActive(true);
            }
            yield return new WaitForEndOfFrame();
        }

        if (pTip != null)
        {
            pTip.SetActive(false);
        }
    }

    public void SubscribeToBackButtonEvent()
    {
        this.backButtonService.AddListener(this);
    }
    public void UnSubscribeFromBackButtonEvent()
    {
        this.backButtonService.RemoveListener(this);
    }
    /// <summary>
    /// Returns true when the press is consumed. A running timed wait is ended first, an open video
    /// popup leaves the press to others, a running tutorial delay swallows it, and otherwise the
    /// popup closes.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        if(this.timeCount > Time.time) 
        {
            timeCount = 0;
            return true;
        }
        
        if (gameData.videoPopupIsShow)
        {
            return false;
        }
        else if (isStoryOn)
        {
            return true;
        }
        else
        {
            this.prefabViewDisAppear();
            return true;
        }
    }

    #region flurry 

    /// <summary>
    /// Logs the first-opening event: before the guide ends it is logged on every call, and after it
    /// the later event is logged once, saved under a key, and only when coming from a finished Show
    /// scene with more than one show.
    /// </summary>
    void FirstTimeRankPopupOpenFlurry()
    {
        if (gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            //打开rank界面次数
            if (!recordStateModel.HasKey("Open_RankPoup") && gameData.lastSceneId == GameSceneID.Show&&recordStateModel.showTimes>1
                &&gameData.showSceneFinished)
            {
                recordStateModel.SetData("Open_RankPoup", true);
                pluginMgr.LogEvent("First_Time_Flow_27_Rank_PopUp_Open2");
            }
        }
        else
        {
            pluginMgr.LogEvent("First_Time_Flow_11_Rank_PopUp_Open");
        }
    }

    void RankButtonClickedFlurry()
    {
        pluginMgr.LogEvent("Rank_Buton_Clicked");
    }

    void RankLeagueClickedEvent(int pIndex)
    {
        pluginMgr.LogEvent("Rank_League_Clicks", "Clicked", GetLeagueNameByIndex(pIndex));
    }

    /// <summary>
    /// Logs reaching a league with the session count and play time, plus the place within the
    /// league counted from 1; for example rank 12 gives 12 % 20 + 1 = 13.
    /// </summary>
    void RankLeagueReachedFlurry(int pIndex)
    {
        var pDic = new Dictionary<string, object>();
        pDic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
        pDic.Add("Game_Duration", recordStateModel.totalTime.ToString());
        var pEventName = "Ranking_League_" + GetLeagueNameByIndex(pIndex) + "_Reached";

        pluginMgr.LogEvent(pEventName, pDic);
        pluginMgr.LogEvent("Rank_Reached", GetLeagueNameByIndex(pIndex), ((recordStateModel.rankValue % 20) + 1).ToString());
    }

    /// <summary>
    /// Tab indexes 0 to 4 map to league names from lowest to highest; any other index falls back to
    /// the lowest league's name.
    /// </summary>
    private string GetLeagueNameByIndex(int pIndex)
    {
        var pLeague = "Rooky";
        switch (pIndex)
        {
            case 0:
                pLeague = "Rooky";
                break;
            case 1:
                pLeague = "Junior";
                break;
            case 2:
                pLeague = "Medium";
                break;
            case 3:
                pLeague = "Senior";
                break;
            case 4:
                pLeague = "Master";
                break;
            default:
                break;
        }
        return pLeague;
    }

    #endregion

    /// <summary>
    /// Rank before this opening; the initial 25 is replaced in initRankData by the stored rank, or
    /// 99 when that is negative.
    /// </summary>
    private int recordRankValue = 25;//用于刚刚加入排行榜玩家盛的儿名次

    #region Story

    /// <summary>
    /// isStoryOn stays true for the first 1.5 s so the back button cannot close the popup then, and
    /// the saved key limits the auto-closing 3 s dialog to one showing.
    /// </summary>
    private IEnumerator Tutorial12()
    {
        isStoryOn = true;
        yield return new WaitForSeconds(1.5f);
        isStoryOn = false;

        if (recordStateModel.HasKey("RankPrefabView_Tutorial12")) yield break;
        recordStateModel.SetData("RankPrefabView_Tutorial12", true);

        var tCaptain = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, "txt_tutorial_12_1_Kim");
        tCaptain.autoClose = true;
        tCaptain.autoCloseTime = 3f;
        tCaptain.tipEnable = false;
        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(tCaptain));
    }

    /// <summary>
    /// Plays a three-exchange chat between the captain on the right and the player on the left,
    /// once, guarded by a saved key.
    /// </summary>
    private IEnumerator Story3()
    {
        if (recordStateModel.HasKey("RankPrefabView_Story3")) yield break;
        recordStateModel.SetData("RankPrefabView_Story3", true);

        var tCaptain = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, "txt_story_3_1_Kim", "txt_story_3_3_Kim", "txt_story_3_5_Kim");
        tCaptain.autoClose = true;
        tCaptain.tipEnable = true;

        var tCharacter = TallenorStoryDialogDB.CharacterData(StoryPerfabType.Left, "txt_story_3_2_player", "txt_story_3_4_player", "txt_story_3_6_player");
        tCharacter.autoClose = true;
        tCharacter.tipEnable = true;
        tCharacter.name = gameData.curCharacterName;

        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowChatDialog(tCaptain, tCharacter));
    }

    /// <summary>
    /// Plays a single player line once, with the current character's name on the speaker.
    /// </summary>
    private IEnumerator Story4()
    {
        if (recordStateModel.HasKey("RankPrefabView_Story4")) yield break;
        recordStateModel.SetData("RankPrefabView_Story4", true);

        var tPlayer = TallenorStoryDialogDB.CharacterData(StoryPerfabType.Left, "txt_story_4_2_player");
        tPlayer.autoClose = true;
        tPlayer.tipEnable = true;
        tPlayer.name = gameData.curCharacterName;

        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(tPlayer));
    }

    /// <summary>
    /// Plays a two-speaker chat once, pairing the player's line with a line from a named side
    /// character.
    /// </summary>
    private IEnumerator Story5()
    {
        if (recordStateModel.HasKey("RankPrefabView_Story5")) yield break;
        recordStateModel.SetData("RankPrefabView_Story5", true);

        var tKiss = TallenorStoryDialogDB.KissData("txt_story_5_1_player");
        tKiss.autoClose = true;
        tKiss.tipEnable = true;
        tKiss.name = gameData.curCharacterName;

        var tPlayer = TallenorStoryDialogDB.GeneralLeft("", "txt_story_5_2_basketball_captain");
        tPlayer.autoClose = true;
        tPlayer.tipEnable = true;
        tPlayer.name = "Liam";

        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowChatDialog(tKiss, tPlayer));
    }

    #endregion
}
