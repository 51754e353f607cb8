using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DanceShowRankTests
{
    // Shows what the loop caught before a test asserts there was nothing.
    static void PrintExceptions()
    {
        foreach (var e in EngineLoop.Exceptions) System.Console.WriteLine(e);
    }

    // From the main scene the player dresses up by taps (top, skirt and shoes instead of the intro
    // dress), and Dress-up's home button leads back to the main scene.
    internal static void Dress()
    {
        GameFixture.EnterPlace(GameSceneID.Dress);
        GameFixture.Wear("top_001_1", "skirts_001_1", "shoes_001_1");
        Scenes.Tap("HomeButton");
        EngineLoop.Run(8f);
    }

    static void Press(GameObject go)
    {
        var e = new UnityEngine.EventSystems.PointerEventData(null);
        foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerDownHandler>()) h.OnPointerDown(e);
        foreach (var h in go.GetComponents<UnityEngine.EventSystems.IPointerUpHandler>()) h.OnPointerUp(e);
        GameFixture.Click(go);
    }

    static GameObject Move(int i)
    {
        return Object.FindObjectsOfType<DesignDanceSkillItemView>().Single(v => v.targetAnimIndex == i).gameObject;
    }

    // Job 17: on the first visit the guide plays move 0 into the routine, the player taps moves
    // into the free slots, removes one and refills it, then saves: the routine is kept in the
    // record, the scene's star is given and the map comes back.
    [Fact]
    public void DanceDesignBuildsRemovesAndSavesARoutine()
    {
        GameFixture.FirstDressUp();
        var record = GameFixture.Get<GameRecordStateModel>();
        int stars = record.currentStar;
        GameFixture.EnterPlace(GameSceneID.Dance, 6f);
        GameData data = GameData.Instance;
        Assert.Equal(DanceStep.DesignDance, data.curDanceStep);
        Press(Move(0));
        EngineLoop.Run(7f);
        Assert.Equal(0, data.designDanceDataArray[0]);
        for (int i = 1; i < 6; i++)
        {
            Press(Move(i));
            EngineLoop.Run(0.5f);
        }
        Assert.True(data.designDanceIsFull);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, -1, -1 }, data.designDanceDataArray);
        GameFixture.Click(GameObject.Find("Slot_2").transform.Find("Delete").gameObject);
        Assert.False(data.designDanceIsFull);
        Press(Move(4));
        EngineLoop.Run(0.5f);
        Press(GameObject.Find("DanceComplete"));
        Assert.Equal(new[] { 0, 1, 4, 3, 4, 5, -1, -1 }, record.designDanceStepDataList);
        EngineLoop.Run(15f);
        PrintExceptions();
        Assert.Equal(GameSceneID.MainScene, data.CurSceneID);
        Assert.Equal(stars + 1, record.currentStar);
        Assert.Empty(EngineLoop.Exceptions);
    }

    static void ClickDialogButtons()
    {
        foreach (var b in Object.FindObjectsOfType<Button>().Where(b => b.name == "Button" && b.gameObject.activeInHierarchy)) b.onClick.Invoke();
    }

    static UnityEngine.EventSystems.PointerEventData At(Camera camera, Transform t)
    {
        return new UnityEngine.EventSystems.PointerEventData(null) { position = camera.WorldToScreenPoint(t.position) };
    }

    static string LastModal()
    {
        return ((AppModalHandle)((ModalityManager)GameFixture.Get<IModalityManager>()).OpenModals.Last()).path;
    }

    // The routine's rules after the guide: the full routine sends another move to a locked slot's
    // store offer; store, ad and rank locked moves open their offers and add nothing; dragging a
    // slot onto another swaps them; Back asks before leaving and leaves on OK.
    [Fact]
    public void DanceDesignLocksSwapsAndLeaves()
    {
        GameFixture.NewPlayer();
        var record = GameFixture.Get<GameRecordStateModel>();
        record.curGuideIndex = GameData.Instance.GuideNum;
        Dress();
        GameFixture.EnterPlace(GameSceneID.Dance, 6f);
        GameData data = GameData.Instance;
        for (int i = 0; i < 6; i++)
        {
            Press(Move(i));
            EngineLoop.Run(0.5f);
        }
        Press(Move(2));
        EngineLoop.Run(1f);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, -1, -1 }, data.designDanceDataArray);
        Assert.Equal("MiniStorePrefab", LastModal());
        Assert.Equal(GameProductId.DanceTime, data.LimitShowSceneProductId);
        Press(Move(12));
        Assert.Equal(GameProductId.DanceMoves, data.LimitShowSceneProductId);
        Press(Move(10));
        Assert.Equal("UIPrefabs/RankStorePrefab", LastModal());
        Assert.Equal(3, data.rankStoreLimitIndex);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5, -1, -1 }, data.designDanceDataArray);

        var slot0 = Object.FindObjectsOfType<DesignDanceListItemView>().Single(v => v.name == "Slot_0");
        Transform slot5 = GameObject.Find("Slot_5").transform;
        Camera ui = slot0.GetComponentInParent<Camera>();
        var from = At(ui, slot0.transform);
        var to = At(ui, slot5);
        slot0.OnBeginDrag(from);
        slot0.OnDrag(to);
        slot0.OnEndDrag(to);
        Assert.Equal(new[] { 5, 1, 2, 3, 4, 0, -1, -1 }, data.designDanceDataArray);

        // The back key closes the three offers, the last first, then asks before leaving.
        var modals = (ModalityManager)GameFixture.Get<IModalityManager>();
        Assert.Equal(3, modals.OpenModals.Count);
        for (int i = 0; i < 4; i++) GameFixture.Get<BackButtonService>().PressBack();
        Assert.False(modals.IsModalPresent);
        Assert.Equal(0f, Time.timeScale);
        EngineLoop.Run(0.5f);
        // Staying closes the prompt and goes on; the Home button asks again, and OK leaves.
        GameFixture.Click(GameObject.Find("ShowConfirmClose"), 0.5f);
        Assert.Null(GameObject.Find("ShowConfirmOk"));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Scenes.Tap("ShowBackToMap"));
        EngineLoop.Run(0.5f);
        GameFixture.Click(GameObject.Find("ShowConfirmOk"));
        EngineLoop.Run(3f);
        PrintExceptions();
        Assert.Equal(1f, Time.timeScale);
        Assert.Equal(GameSceneID.MainScene, data.CurSceneID);
        Assert.Empty(record.designDanceStepDataList);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // A new player from the host's start does her first Dress-up, designs and saves a routine in
    // the Dance scene, which leads back to the main scene, and taps the stage the guide points to.
    // The stage is set and the performance begins.
    static void StartTheFirstShow()
    {
        GameFixture.FirstDressUp();
        GameFixture.EnterPlace(GameSceneID.Dance);
        Press(Move(0));
        EngineLoop.Run(7f);
        foreach (int move in new[] { 1, 2, 3, 4, 5 })
        {
            Press(Move(move));
            EngineLoop.Run(0.5f);
        }
        Press(GameObject.Find("DanceComplete"));
        EngineLoop.Run(20f);
        Assert.Equal("MainScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

        GameData data = GameData.Instance;
        GameFixture.Click(GameObject.Find("ShowStage"), 8f);
        Assert.Equal(DanceStep.DesignStage, data.curDanceStep);
        GameFixture.Click(GameObject.Find("Category_Backgrounds"), 1f);
        GameFixture.Click(GameObject.Find("dance_background_02"), 1f);
        Assert.Contains("dance_background_02", data.listDesignStageData);
        GameFixture.Click(GameObject.Find("SwitchToDesignDance"), 1f);
        GameFixture.Click(GameObject.Find("OnTipClose"), 0.5f);
        Assert.Equal(DanceStep.PlayDance, data.curDanceStep);
    }

    // Taps every ring once through the performance: every other one at once, while its ring is
    // still wide (good), the rest once the ring has shrunk into the perfect band; each shows its
    // mark. Returns the perfect taps.
    static int TapTheRingsByTheirTiming()
    {
        var seen = new System.Collections.Generic.List<GameObject>();
        var tapped = new System.Collections.Generic.HashSet<GameObject>();
        int perfect = 0;
        for (int i = 0; i < 30 * 60 && GameData.Instance.curDanceStep == DanceStep.PlayDance; i++)
        {
            EngineLoop.Step();
            foreach (var ring in Object.FindObjectsOfType<EventTriggerListener>())
            {
                if (!seen.Contains(ring.gameObject)) seen.Add(ring.gameObject);
                bool early = seen.IndexOf(ring.gameObject) % 2 == 1;
                float scale = ring.transform.parent.Find("Image - Button - BG").localScale.x;
                if (tapped.Contains(ring.gameObject) || (!early && (scale > 0.6f || scale < 0.4f))) continue;
                tapped.Add(ring.gameObject);
                ring.OnPointerDown(new UnityEngine.EventSystems.PointerEventData(null));
                Assert.True(ring.transform.parent.Find(early ? "Hit" : "Perfect").gameObject.activeSelf);
                if (!early) perfect++;
            }
        }
        Assert.True(perfect > 2 && tapped.Count - perfect > 2);
        return perfect;
    }

    // The judges talk until the replay they vote on is shown.
    static void WaitForTheVote()
    {
        for (int i = 0; i < 40 && !GameData.Instance.videoPopupIsShow; i++)
        {
            EngineLoop.Run(0.5f);
            ClickDialogButtons();
        }
        EngineLoop.Run(1f);
    }

    // The judges' vote: the mean judge talks, the replay plays, the player gives three stars; then
    // the final score, the store offer closed, and the way back to the main scene.
    static void VoteAndLeave()
    {
        GameData data = GameData.Instance;
        WaitForTheVote();
        GameFixture.Click(GameObject.Find("VotingStar2"));
        Assert.Equal(Vector3.one, GameObject.Find("VotingStar2").transform.GetChild(0).localScale);
        EngineLoop.Run(28f);
        Assert.Equal(DanceStep.ShowFinalScore, data.curDanceStep);
        GameFixture.Click(GameObject.Find("ShowFinalScoreNext"), 1f);
        GameFixture.Click(GameObject.Find("ShowStoreClose"), 0.5f);
        // The rate-us prompt closes by the back key, and the show ends.
        Assert.Equal("RateUsPrefab", LastModal());
        GameFixture.Get<BackButtonService>().PressBack();
        EngineLoop.Run(3f);
    }

    // Job 18: the first show. The player sets the stage, the crew performs the saved routine
    // while she taps the rings, perfect or good by their timing (combo, perfect, effects), the
    // judges' vote runs on the replay, the final score gives the fans, and leaving saves the show
    // and adds the fans, which the leaderboard gets. Back in the main scene the rank table shows
    // her row with her avatar; she leaves it by the back key, the captain speaks and the finger
    // points to the character.
    [Fact]
    public void ShowPerformsTheRoutineVotesScoresAndRewards()
    {
        StartTheFirstShow();
        GameData data = GameData.Instance;
        var record = GameFixture.Get<GameRecordStateModel>();
        Assert.Equal(TapTheRingsByTheirTiming(), data.PerfectNum);
        Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, data.curRecordVideoData.animOrderIndex);
        Assert.True(data.EffectsScore > 0);
        VoteAndLeave();
        Assert.Equal(GameSceneID.MainScene, data.CurSceneID);
        Assert.Equal(data.fansNum, record.fansValue);
        Assert.Equal("ReportScore " + GPGS.leaderboard_cheerleading_star + " " + record.fansValue, Social.requests.Last(r => r.StartsWith("ReportScore")));
        Assert.Equal(1, record.ShowCompleteTimes);
        Assert.Single(record.ShowRecordList);

        // The rank table opens; the captain's line on it ends, and the player leaves it.
        EngineLoop.Run(8f);
        RankItemView mine = Object.FindObjectOfType<RankPrefabView>().rankLines.Select(l => l.GetComponent<RankItemView>()).Single(r => r.isMy);
        Assert.Equal(64, mine.avatarButton.transform.GetChild(0).GetComponent<Image>().sprite.texture.width);
        Assert.True(GameFixture.Get<BackButtonService>().PressBack());
        EngineLoop.Run(1f);
        Assert.Null(Object.FindObjectOfType<RankPrefabView>());
        string captain = GameLocalization.Get("txt_tutorial_15_1_Kim");
        Transform bubbles = TallenorStoryDialogManager.Instance.transform.Find("Items");
        for (int i = 0; i < 30 * 10 && !bubbles.GetComponentsInChildren<Text>().Any(t => t.text == captain); i++) EngineLoop.Step();
        Assert.Contains(bubbles.GetComponentsInChildren<Text>(), t => t.text == captain);
        EngineLoop.Run(5f);
        Assert.True(GameObject.Find("FingerTip").activeSelf);
        Assert.Equal(new Vector3(-130, 20, 0), GameObject.Find("FingerTip").transform.localPosition);
        Assert.Equal((int)GuideProcessType.Goto17, record.curGuideIndex);
        PrintExceptions();
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The judges' vote on the replay with the finish star, then the final score's replay, which
    // goes back to the routine's design.
    static void VoteAndReplay()
    {
        GameData data = GameData.Instance;
        WaitForTheVote();
        GameFixture.Click(GameObject.Find("VotingStarFinished"));
        EngineLoop.Run(8f);
        Assert.Equal(DanceStep.ShowFinalScore, data.curDanceStep);
        GameFixture.Click(GameObject.Find("ShowFinalScoreReplay"));
        EngineLoop.Run(1.5f);
        Assert.Equal(DanceStep.DesignDance, data.curDanceStep);
    }

    // A returning player's sixth show: it starts at once; pausing stops it until resumed, which
    // closes the pause popup; rings left untapped are misses, so no combo and the lowest dance
    // score, and the fans follow the scores. Replaying opens the effect packs: a league pack stays
    // locked, a free one plays next.
    [Fact]
    public void ShowPausesScoresMissesAndReplaysWithAnEffectPack()
    {
        GameFixture.NewPlayer();
        GameFixture.TapChatAway();
        var record = GameFixture.Get<GameRecordStateModel>();
        record.curGuideIndex = GameData.Instance.GuideNum;
        record.showTimes = 5;
        record.ShowCompleteTimes = 5;
        record.designDanceStepDataList = new System.Collections.Generic.List<int> { 0, 1, 2, 3, 4, 5, -1, -1 };
        Dress();
        GameData data = GameData.Instance;
        GameFixture.Click(GameObject.Find("ShowStage"), 6f);
        Assert.Equal(DanceStep.PlayDance, data.curDanceStep);
        GameFixture.Click(GameObject.Find("DancePause"));
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal("UIPrefabs/ShowPauseUIPrefab", LastModal());
        EngineLoop.Run(0.5f);
        GameFixture.Click(GameObject.Find("ShowPauseClose"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(GameFixture.Get<IModalityManager>().IsModalPresent);
        for (int i = 0; i < 120 && data.curDanceStep == DanceStep.PlayDance; i++) EngineLoop.Run(0.5f);
        Assert.Equal(0, data.CombooNum);
        Assert.Equal(30, data.danceScore);
        Assert.Equal(Mathf.RoundToInt(1800f * (data.styleScore + data.fitnessScore + 30) / 300 + 20 * 6), data.fansNum);

        VoteAndReplay();
        GameFixture.Click(GameObject.Find("EffectPack_2"));
        Assert.Equal("UIPrefabs/RankStorePrefab", LastModal());
        GameFixture.Click(GameObject.Find("EffectPack_1"));
        EngineLoop.Run(4f);
        GameFixture.Click(GameObject.Find("OnTipClose"));
        EngineLoop.Run(0.5f);
        PrintExceptions();
        Assert.Equal(1, data.selectEffectPackIndex);
        Assert.Equal(DanceStep.PlayDance, data.curDanceStep);
        Assert.Equal(6, record.showTimes);

        // Played through, the replay counts no second show of the visit, and a second replay
        // opens the effect packs again and plays on.
        for (int i = 0; i < 120 && data.curDanceStep == DanceStep.PlayDance; i++) EngineLoop.Run(0.5f);
        VoteAndReplay();
        GameFixture.Click(GameObject.Find("EffectPack_1"));
        EngineLoop.Run(4f);
        GameFixture.Click(GameObject.Find("OnTipClose"));
        EngineLoop.Run(0.5f);
        Assert.Equal(DanceStep.PlayDance, data.curDanceStep);
        Assert.Equal(6, record.showTimes);
        PrintExceptions();
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 19: after the first show the main scene opens the rank table; the player's own row
    // replays her saved show: the crew is dressed as recorded, the routine plays with its recorded
    // effects, and the replay ends.
    [Fact]
    public void RecordedShowReplaysTheSavedRoutine()
    {
        StartTheFirstShow();
        TapTheRingsByTheirTiming();
        VoteAndLeave();
        EngineLoop.Run(3f);
        GameData data = GameData.Instance;
        RankItemView mine = Object.FindObjectOfType<RankPrefabView>().rankLines.Select(l => l.GetComponent<RankItemView>()).Single(r => r.isMy);
        RecordVideoData show = LitJson.JsonMapper.ToObject<RecordVideoData>(GameFixture.Get<GameRecordStateModel>().ShowRecordList[0]);
        mine.videoButton.GetComponent<Button>().onClick.Invoke();
        EngineLoop.Run(3f);
        Assert.True(data.isPlayingRecord);
        GameCharacterController dancer = Object.FindObjectsOfType<GameCharacterController>().Single(c => c.selfCharacterName == "pNewCharacter_main");
        Assert.Contains(show.allCloths[0], dancer.GetDressupStatusDic.Values.Select(a => a.targetAssetId));
        for (int i = 0; i < 120 && data.isPlayingRecord; i++) EngineLoop.Run(0.5f);
        PrintExceptions();
        Assert.False(data.isPlayingRecord);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 20: from the title the player dresses for the stage, leaves Home (which keeps her face
    // as her avatar), and performs her first show from the town map; back in the main scene the
    // rank table opens with her row and avatar, and a rival's video opens from its row.
    [Fact]
    public void RankTableAfterTheFirstShowShowsThePlayersRowAndOpensARivalsVideo()
    {
        GameFixture.NewPlayer(null);
        GameFixture.EnterPlace(GameSceneID.Dress);
        GameFixture.Wear("top_003_1", "skirts_004_1", "shoes_002_1");
        Scenes.Tap("HomeButton");
        EngineLoop.Run(7f);
        GameFixture.EnterPlace(GameSceneID.Home);
        Scenes.Tap("NextButton");
        EngineLoop.Run(7f);
        GameFixture.EnterPlace(GameSceneID.Map);
        GameFixture.Click(Object.FindObjectOfType<GameImageMapSceneManager>().buttonParent.Find("Show").gameObject, 9f);

        // The first show: stage, the guide's tip, the dance, the judges' vote, the score, the offer.
        GameData data = GameData.Instance;
        GameFixture.Click(GameObject.Find("SwitchToDesignDance"), 1f);
        GameFixture.Click(GameObject.Find("OnTipClose"), 1f);
        for (int i = 0; i < 120 && data.curDanceStep == DanceStep.PlayDance; i++) EngineLoop.Run(0.5f);
        VoteAndLeave();
        EngineLoop.Run(2f);
        PrintExceptions();

        var record = GameFixture.Get<GameRecordStateModel>();
        RankItemView[] rows = Object.FindObjectOfType<RankPrefabView>().rankLines.Select(l => l.GetComponent<RankItemView>()).ToArray();
        RankItemView mine = rows.Single(r => r.isMy);
        Assert.Equal(95, record.rankValue);
        Assert.Equal("337", mine.mPlayerFans.text);
        Assert.Equal(64, mine.avatarButton.transform.GetChild(0).GetComponent<Image>().sprite.texture.width);
        // Only the player's own row lets its avatar take taps.
        Assert.Equal(new[] { true }, rows.Where(r => r.avatarButton.GetComponent<Image>().raycastTarget).Select(r => r.isMy));

        // A tap on her own name opens the name editor; the new name shows in her row.
        GameFixture.Click(mine.mPlayerName.gameObject, 0.5f);
        Object.FindObjectOfType<TextEditView>().targetEditText.GetComponent<InputField>().text = "Zoe";
        Assert.True(Scenes.Tap("HomeEditNameOk"));
        EngineLoop.Run(0.5f);
        Assert.Equal("Zoe", rows.Single(r => r.isMy).mPlayerName.text);

        // The top league lists the best rivals; tapping the first one's video opens it, no longer new.
        GameFixture.Click(GameObject.Find("table4"));
        Assert.Equal("179200", rows[0].mPlayerFans.text);
        Assert.DoesNotContain(rows, r => r.isMy);
        GameFixture.Click(rows[0].videoButton);
        Assert.Equal(rows[0].mPlayerName.text, data.curVideoName);
        Assert.False(GameMainController.Instance.GetRecordVideoDataByIndex(98).isNew);
        EngineLoop.Run(3f);
        Assert.True(data.videoPopupIsShow && data.isPlayingRecord);
        PrintExceptions();
        Assert.Empty(EngineLoop.Exceptions);
    }
}
