using System.Linq;
using TabTale;
using TabTale.Analytics;
using TabTale.Billing;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LocksStatusSessionUiTests : System.IDisposable
{
    static readonly PointerEventData Tap = new PointerEventData(null);

    // The photo studio is paid for only within a test that buys it.
    public void Dispose()
    {
        BillingService.MarkPaid("Photo", false);
    }

    // Adds the view to an inactive object under the scene's canvas, sets its fields, then wakes it.
    static T View<T>(string name, System.Action<T> setup = null) where T : Component
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(Object.FindObjectOfType<Canvas>().transform);
        go.SetActive(false);
        T view = go.AddComponent<T>();
        setup?.Invoke(view);
        go.SetActive(true);
        return view;
    }

    static string[] Events()
    {
        return GameFixture.Get<AnalyticsService>().events.Select(e => e.name).ToArray();
    }

    // Job 23: in Dress-up a locked top opens the store while no ad is ready, and the store's
    // close logs it; once an ad is ready the top shows its free badge and asks for the ad, which
    // is not watched, so nothing is worn; paying for all items unlocks it.
    [Fact]
    public void LockedItemOpensTheStoreOrAsksForAnAdAndUnlocksOnlyWhenPaid()
    {
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(GameSceneID.Dress);
        var modals = (ModalityManager)GameFixture.Get<IModalityManager>();
        var ads = GameFixture.Get<RewardedAds>();
        GameCharacterController doll = GamePlayerDressController.Instance.mCharacterController;
        GameFixture.Click(Object.FindObjectsOfType<GameDressupCategoryView>().Single(v => v.name == "Dressup_Top").gameObject, 0.5f);
        GameDressupItemView top = Object.FindObjectsOfType<GameDressupItemView>().Single(v => v.name == "top_011_1");
        Assert.True(top.mLockekObj.activeSelf);
        GameFixture.Click(top.gameObject, 0.5f);
        Assert.Equal("MiniStorePrefab", ((AppModalHandle)modals.OpenModals.Single()).path);
        Assert.Equal(TallenorStoreType.Mini, GameData.Instance.curTallenorStoreType);
        Assert.True(Scenes.Tap("StoreCloseButton"));
        EngineLoop.Run(0.5f);
        Assert.Contains("Store_Close", Events());
        Assert.Empty(modals.OpenModals);

        ads.SetAdReady(true);
        Assert.True(top.mGetFreeObj.activeSelf);
        Assert.False(top.mLockekObj.activeSelf);
        GameFixture.Click(top.gameObject, 0.5f);
        Assert.Equal("top_011_1", ads.requests.Single().key);
        Assert.Null(doll.GetDressupStatusRef(AssetCategoryType.Dressup_Top));
        Assert.Empty(modals.OpenModals);

        try
        {
            // The items look again whenever the ads' state changes.
            BillingService.MarkPaid(GameProductId.AllItems.ToString());
            ads.SetAdReady(false);
            GameFixture.Click(top.gameObject, 0.5f);
            Assert.Equal("top_011_1", doll.GetDressupStatusRef(AssetCategoryType.Dressup_Top).targetAssetId);
            Assert.Single(ads.requests);
        }
        finally
        {
            BillingService.MarkPaid(GameProductId.AllItems.ToString(), false);
        }
    }

    // Job 24: the status signal opens its popup by type (one rank popup at a time, the star tip
    // with its store type); the tip dialog slides in with its text and a touch closes it; the
    // permission rationale shows in the alert view with one centred button.
    [Fact]
    public void StatusPopupOpensByTypeAndTipAndAlertDialogsShowTheirText()
    {
        GameFixture.Boot();
        var modals = (ModalityManager)GameFixture.Get<IModalityManager>();
        var status = GameFixture.Get<GameLoadMyStatusSignal>();
        GameObject rankPrefab = new GameObject("RankBackground");
        EngineLoop.RegisterAsset("UIPrefabs/RankBackground", rankPrefab);
        status.Dispatch(MyStatusType.StarNotEnough);
        Assert.Equal("UIPrefabs/StarNotEnoughTip", ((AppModalHandle)modals.OpenModals.Single()).path);
        Assert.Equal(TallenorStoreType.NotFullStarStore, GameData.Instance.curTallenorStoreType);
        status.Dispatch(MyStatusType.Rank);
        status.Dispatch(MyStatusType.Rank);
        status.Dispatch(MyStatusType.Video);
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "RankBackground(Clone)");
        Assert.True(GameData.Instance.popupIsShow);
        Assert.Single(modals.OpenModals);
        modals.CloseAllModals();

        GameMainController main = GameMainController.Instance;
        main.ShowTipDialogUI("Pick a song", 1);
        EngineLoop.Run(1f);
        GameTipDialogUIView tip = Object.FindObjectOfType<GameTipDialogUIView>();
        Text text = tip.dialogUiParentRight.GetComponentInChildren<Text>();
        Assert.Equal("Pick a song", text.text);
        Assert.Equal(0f, tip.dialogUiParentRight.transform.localPosition.x, 2);
        Assert.Equal(Vector3.one, text.transform.parent.localScale);
        Assert.True(main.TipDialogIsShow);
        FingerGestures.Give(new FingerDownEvent());
        EngineLoop.Run(1f);
        Assert.False(main.TipDialogIsShow);

        var permissions = AndroidPermissionsWrapper.Instance;
        permissions.Refused.Add(GamePluginManager.PERMISSION_CAMERA);
        permissions.RequestPermissions(new[] { GamePluginManager.PERMISSION_CAMERA });
        bool? granted = null;
        GamePluginManager plugin = GamePluginManager.Instance;
        plugin.StartCoroutine(plugin.RequestPremission(GamePluginManager.PERMISSION_CAMERA, "Need the camera", g => granted = g));
        EngineLoop.Step();
        GameUIAlertViewContentAdjuster alert = Object.FindObjectOfType<GameUIAlertViewContentAdjuster>();
        Assert.Equal("Need the camera", alert.message.text);
        Assert.Equal(0f, alert.buttonOne.transform.parent.localPosition.x);
        Assert.False(alert.buttonTwo.transform.parent.gameObject.activeSelf);
        alert.buttonOne.GetComponentInParent<TallenorNameButtonView>().OnPointerClick(Tap);
        EngineLoop.Run(1.5f);
        Assert.NotNull(granted);
    }

    // Job 25: a launch counts a session; the session-start flow shows only for a returning
    // player, and again on each session-start signal; the home button logs its event only once
    // the first-time flow is over; leaving the app stamps the leave time, coming back
    // re-registers the notifications.
    [Fact]
    public void SessionStartShowsForReturningPlayersAndEventsAreLogged()
    {
        string folder = GameFixture.NewDataFolder();
        GameFixture.Boot(folder);
        Assert.DoesNotContain(ApplicationLocation.SessionStart, GameFixture.Get<LocationManager>().shown);
        var record = GameFixture.Get<GameRecordStateModel>();
        Assert.Equal(1, record.totalSessionNum);
        HomeButtonFlurry home = View<HomeButtonFlurry>("HomeButton");
        home.OnPointerClick(Tap);
        Assert.DoesNotContain("Scene_Home_Button_Clicked_After_1st_Time_Flow", Events());
        record.curGuideIndex = GameData.Instance.GuideNum;
        home.OnPointerClick(Tap);
        Assert.Contains("Scene_Home_Button_Clicked_After_1st_Time_Flow", Events());
        int errors = EngineLoop.Exceptions.Count;
        EngineLoop.Focus(false);
        Assert.True((System.DateTime.Now - record.CloseAppTime).TotalSeconds < 60);
        EngineLoop.Focus(true);
        Assert.Equal(errors, EngineLoop.Exceptions.Count);

        GameFixture.Boot(folder);
        var locations = GameFixture.Get<LocationManager>();
        Assert.Single(locations.shown, ApplicationLocation.SessionStart);
        Assert.Equal(2, GameFixture.Get<GameRecordStateModel>().totalSessionNum);
        GameFixture.Get<PsdkSessionStartSignal>().Dispatch();
        Assert.Equal(2, locations.shown.Count(l => l == ApplicationLocation.SessionStart));
    }

    // Job 26: the title's store popup scales in and reports itself open; its close button swells
    // while pressed, and its tap sends its name, reports the popup hidden, shrinks it away and
    // reports it closed. In the photo studio (paid by the test) the shot button sends its name
    // and id, and the save button of the shot's popup shrinks while held and sends its id.
    [Fact]
    public void TitleStoreAndPhotoButtonsSendTheirNamesAndIdsAndAnimate()
    {
        GameFixture.Boot(null, 3f);
        var popups = new System.Collections.Generic.List<string>();
        var names = new System.Collections.Generic.List<string>();
        var ids = new System.Collections.Generic.List<TallenorUIButtonId>();
        var commonIds = new System.Collections.Generic.List<GameButtonID>();
        TallenorSignals.tallenorPopupOpenByNameSignal.AddListener((n, open) => popups.Add(n + (open ? " open" : " closed")));
        TallenorSignals.tallenorPopupHideByNameSignal.AddListener(n => popups.Add(n + " hidden"));
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(names.Add);
        TallenorSignals.tallenorUIButtonIdSignal.AddListener(ids.Add);
        GameFixture.Get<GameCommonIdButtonSignal>().AddListener(commonIds.Add);

        Assert.True(Scenes.Tap("CoverPageStore"));
        EngineLoop.Run(0.5f);
        TallenorUIButtonView close = Object.FindObjectsOfType<TallenorUIButtonView>().Single(b => b.selfButtonName == "StoreCloseButton");
        Assert.Equal(1f, close.transform.parent.localScale.x, 2);
        close.OnPointerDown(Tap);
        Assert.Equal(Vector3.one * 1.1f, close.transform.localScale);
        close.OnPointerUp(Tap);
        Assert.Equal(Vector3.one, close.transform.localScale);
        close.OnPointerClick(Tap);
        EngineLoop.Run(0.5f);
        Assert.Equal(new[] { "NormalStorePrefab open", "NormalStorePrefab hidden", "NormalStorePrefab closed" }, popups);
        Assert.Equal(new[] { "CoverPageStore", "StoreCloseButton" }, names);
        Assert.True(close == null);

        BillingService.MarkPaid("Photo");
        Scenes.Tap("CoverPageStart");
        EngineLoop.Run(2f);
        Scenes.Tap("SkipIntro");
        EngineLoop.Run(6f);
        GameFixture.EnterPlace(GameSceneID.Photo);
        GameFixture.Click(GameObject.Find("Button_ScreenShot"), 1f);
        Assert.Equal("Button_ScreenShot", names.Last());
        Assert.Equal(TallenorUIButtonId.Photo_ScreenShot, ids.Last());
        GameObject save = Object.FindObjectOfType<PhotoStudioPhotoPrefabView>().transform.Find("Button_Save").gameObject;
        ExecuteEvents.Execute(save, Tap, ExecuteEvents.pointerDownHandler);
        EngineLoop.Run(0.3f);
        Assert.Equal(0.9f, save.transform.localScale.x, 2);
        ExecuteEvents.Execute(save, Tap, ExecuteEvents.pointerUpHandler);
        GameFixture.Click(save, 0.3f);
        Assert.Equal(1f, save.transform.localScale.x, 2);
        Assert.Equal(new[] { GameButtonID.Photo_SavePhoto }, commonIds);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 26: in the hair salon the shampoo bottle shrinks while pressed and springs back when let
    // go, the doll's shadow lies just over the floor under its root bone, and the Home button
    // sends its name and id and leads home.
    [Fact]
    public void SalonBottleShrinksWhilePressedTheShadowFollowsAndHomeLeadsHome()
    {
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(GameSceneID.HairSalon, 10f);
        GameObject bottle = Object.FindObjectOfType<GameButtonTouchDownUpView>().gameObject;
        ExecuteEvents.Execute(bottle, Tap, ExecuteEvents.pointerDownHandler);
        EngineLoop.Run(0.3f);
        Assert.Equal(0.9f, bottle.transform.localScale.x, 2);
        ExecuteEvents.Execute(bottle, Tap, ExecuteEvents.pointerUpHandler);
        EngineLoop.Run(0.3f);
        Assert.Equal(1f, bottle.transform.localScale.x, 2);

        GamePlayerShadowController shadow = GameFixture.Get<GamePlayerDressController>().mCharacterTrans.GetComponent<GamePlayerShadowController>();
        Vector3 bone = shadow.shadowFlowTrans.position, floor = shadow.shadowTrans.transform.position;
        Assert.Equal(new Vector2(bone.x, bone.z), new Vector2(floor.x, floor.z));
        Assert.Equal(shadow.offsetPos.y, shadow.shadowTrans.transform.localPosition.y, 4);

        var ids = new System.Collections.Generic.List<TallenorUIButtonId>();
        TallenorSignals.tallenorUIButtonIdSignal.AddListener(ids.Add);
        Assert.True(Scenes.Tap("HomeButton"));
        Assert.Equal(new[] { TallenorUIButtonId.BackHome }, ids);
        EngineLoop.Run(7f);
        Assert.Equal(GameSceneID.MainScene, GameData.Instance.CurSceneID);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 27: sign-in is refused by the platform; achievements reached and the show's score are
    // reported under the platform's ids, and each achievement is logged once.
    [Fact]
    public void AchievementsAndScoresAreReportedThroughTheService()
    {
        GameFixture.Boot();
        Social.requests.Clear();
        TallenorGcGpgsService.Instance.ShowAgeGatePopup();
        GameMainController main = GameMainController.Instance;
        main.SetGymAchievements(1);
        main.SetGymAchievements(1);
        main.SetGymAchievements(1);
        var record = GameFixture.Get<GameRecordStateModel>();
        record.rankValue = 45;
        main.SetLeagueAchievements();
        main.SetLeagueAchievements();
        TallenorGcGpgsService.Instance.SetLeaderboardScoreByName("leaderboard_cheerleading_star", 1200);
        Assert.Equal(new[]
        {
            "Authenticate",
            "ReportProgress " + GPGS.achievement_fitnessfreak_i + " 100",
            "ReportProgress " + GPGS.achievement_shooting_star + " 100",
            "ReportScore " + GPGS.leaderboard_cheerleading_star + " 1200",
        }, Social.requests);
        Assert.Single(Events(), "Achievement_achievement_fitnessfreak_i_Reached");
    }

    // Lock rules: with NoAds paid a ready ad counts as not ready; only paid scenes unlock (the
    // full version opens every one), and the lock mask of an unpaid scene sends the player on to
    // the store.
    [Fact]
    public void NoAdsFullVersionAndSceneLocksFollowWhatWasPaid()
    {
        GameFixture.Boot();
        var modals = (ModalityManager)GameFixture.Get<IModalityManager>();
        var ads = GameFixture.Get<RewardedAds>();
        GameMainController main = GameMainController.Instance;
        var toStore = new System.Collections.Generic.List<int>();
        System.Action<int> onToStore = toStore.Add;
        TallenorSignals.sceneLockAutoToMiniStore.AddListener(onToStore);
        try
        {
            ads.SetAdReady(true);
            Assert.True(GamePluginManager.Instance.RvIsReady);
            BillingService.MarkPaid(GameProductId.NoAds.ToString());
            Assert.False(GamePluginManager.Instance.RvIsReady);

            Assert.True(main.getSceneLockById(GameSceneID.Photo));
            Assert.False(main.getSceneLockById(GameSceneID.Dress));
            GameData.Instance.CurSceneID = GameSceneID.Photo;
            TallenorSignals.sceneLockMaskSignal.Dispatch(true);
            Assert.Equal("SceneLockMaskPerfab", ((AppModalHandle)modals.OpenModals.Single()).path);
            Assert.Equal(new[] { 1 }, toStore);

            BillingService.MarkPaid(GameProductId.FullVersion.ToString());
            Assert.False(main.getSceneLockById(GameSceneID.Photo));
        }
        finally
        {
            TallenorSignals.sceneLockAutoToMiniStore.RemoveListener(onToStore);
            BillingService.MarkPaid(GameProductId.NoAds.ToString(), false);
            BillingService.MarkPaid(GameProductId.FullVersion.ToString(), false);
        }
    }

    // Dialog rules: the video popup opens only while no other popup shows; a tip left alone
    // shows its hint hand in its last 4 seconds and closes after 8, and the back key closes one
    // at once; a permission asked before offers the settings in a two-button alert, and
    // cancelling it refuses.
    [Fact]
    public void DialogsCloseByThemselvesOrByBackAndAlertsOfferSettings()
    {
        GameFixture.Boot();
        var modals = (ModalityManager)GameFixture.Get<IModalityManager>();
        GameFixture.Get<GameLoadMyStatusSignal>().Dispatch(MyStatusType.Video);
        Assert.Equal(IModalMaskType.NonMasked, ((AppModalHandle)modals.OpenModals.Single()).maskType);
        modals.CloseAllModals();

        GameMainController main = GameMainController.Instance;
        main.ShowTipDialogUI("Tap the rings", 0);
        EngineLoop.Run(3f);
        Transform hand = Object.FindObjectOfType<GameTipDialogUIView>().dialogUiParentLeft.transform.Find("TipHandParent/Hand");
        Assert.False(hand.gameObject.activeSelf);
        EngineLoop.Run(3f);
        Assert.True(hand.gameObject.activeSelf);
        EngineLoop.Run(3.5f);
        Assert.False(main.TipDialogIsShow);
        main.ShowTipDialogUI("Again", 1);
        EngineLoop.Run(1f);
        GameFixture.Get<BackButtonService>().PressBack();
        EngineLoop.Run(1f);
        Assert.False(main.TipDialogIsShow);

        var permissions = AndroidPermissionsWrapper.Instance;
        permissions.Granted.Remove(GamePluginManager.PERMISSION_CAMERA);
        permissions.Requested.RemoveAll(p => p == GamePluginManager.PERMISSION_CAMERA);
        GameFixture.Get<GameRecordStateModel>().PermissionRequestFlag |= (int)RecordReqCheckFlags.RequestCamera;
        bool? granted = null;
        GamePluginManager plugin = GamePluginManager.Instance;
        plugin.StartCoroutine(plugin.RequestPremission(GamePluginManager.PERMISSION_CAMERA, "Need the camera", g => granted = g));
        EngineLoop.Step();
        GameUIAlertViewContentAdjuster alert = Object.FindObjectOfType<GameUIAlertViewContentAdjuster>();
        Assert.Equal(-112f, alert.buttonOne.transform.parent.localPosition.x);
        Assert.Equal(112f, alert.buttonTwo.transform.parent.localPosition.x);
        Assert.Equal(-120f, alert.buttonTwo.transform.parent.localPosition.y);
        Assert.NotEqual(alert.buttonOne.text, alert.buttonTwo.text);
        alert.buttonTwo.GetComponentInParent<TallenorNameButtonView>().OnPointerClick(Tap);
        EngineLoop.Run(0.5f);
        Assert.False(granted);
        Assert.DoesNotContain(GamePluginManager.PERMISSION_CAMERA, permissions.Requested);
    }

    // Session and analytics rules: no session-start flow while a scene is switching; a store
    // button with unpaired parameters logs nothing, and one logs under the current scene's
    // name when asked; a button set to work by itself clicks once after its time.
    [Fact]
    public void SessionWaitsForSceneSwitchAndButtonsLogOrClickByRule()
    {
        string folder = GameFixture.NewDataFolder();
        GameFixture.Boot(folder);
        GameFixture.Boot(folder);
        var locations = GameFixture.Get<LocationManager>();
        locations.shown.Clear();
        GameData.Instance.GameSceneIsSwitching = true;
        GameFixture.Get<PsdkSessionStartSignal>().Dispatch();
        Assert.Empty(locations.shown);
        GameData.Instance.GameSceneIsSwitching = false;

        GameStoreCloseFlurryView close = View<GameStoreCloseFlurryView>("Close", v =>
        {
            v.eventName = "Store_Close";
            v.parameterNams = new[] { "Store_Type", "Extra" };
            v.parameterValues = new[] { "Normal" };
        });
        close.OnPointerClick(Tap);
        Assert.DoesNotContain("Store_Close", Events());
        close.parameterNams = new[] { "Store_Type" };
        close.needSceneId = true;
        close.OnPointerClick(Tap);
        string sceneEvent = GamePluginManager.Instance.GetFlurryStringBySceneId(GameData.Instance.CurSceneID) + "_Store_Close";
        Assert.Single(Events(), sceneEvent);

        var names = new System.Collections.Generic.List<string>();
        System.Action<string> onName = names.Add;
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(onName);
        try
        {
            View<TallenorUIButtonView>("AutoNext", b =>
            {
                b.selfButtonName = "AutoNext";
                b.autoWorkClick = true;
                b.autoWorkTime = 2f;
            });
            EngineLoop.Run(1.5f);
            Assert.Empty(names);
            EngineLoop.Run(3f);
            Assert.Equal(new[] { "AutoNext" }, names);
        }
        finally
        {
            TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(onName);
        }
    }
}
