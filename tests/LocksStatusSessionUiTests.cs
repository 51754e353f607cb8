using System.Linq;
using TabTale;
using TabTale.Analytics;
using TabTale.Billing;
using TabTale.Publishing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class LocksStatusSessionUiTests
{
    static readonly PointerEventData Tap = new PointerEventData(null);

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

    // Job 23: a locked item opens the store while no ad is ready, asks for an ad once one is, and
    // unlocks neither way (nor through the store) until the product is paid.
    [Fact]
    public void LockedItemOpensTheStoreOrAsksForAnAdAndUnlocksOnlyWhenPaid()
    {
        GameFixture.Boot();
        var modals = (ModalityManager)GameFixture.Get<IModalityManager>();
        var ads = GameFixture.Get<RewardedAds>();
        GameObject locked = null, free = null;
        GameButtonLockView item = View<GameButtonLockView>("Hat_3", v =>
        {
            v.isNeverLock = false;
            Scenes.SetField(v, "id", "Hat_3");
            v.mLockedObj = locked = Scenes.Node(v.transform, "Locked");
            v.mGetFreeObj = free = Scenes.Node(v.transform, "GetFree");
        });
        Assert.True(locked.activeSelf);
        Assert.False(free.activeSelf);

        item.OnPointerClick(Tap);
        EngineLoop.Step();
        IModalHandle store = modals.OpenModals.Single();
        Assert.Equal("MiniStorePrefab", ((AppModalHandle)store).path);
        Assert.Equal(TallenorStoreType.Mini, GameData.Instance.curTallenorStoreType);
        store.Parent.GetComponentInChildren<GameStoreCloseFlurryView>().OnPointerClick(Tap);
        Assert.Contains("Store_Close", Events());
        store.Close();
        Assert.True(locked.activeSelf);

        ads.SetAdReady(true);
        Assert.True(free.activeSelf);
        Assert.False(locked.activeSelf);
        item.OnPointerClick(Tap);
        EngineLoop.Step();
        Assert.Equal("Hat_3", ads.requests.Single().key);
        Assert.False(GameData.Instance.GetExistRvButtonData("Hat_3"));
        Assert.True(free.activeSelf);
        Assert.Empty(modals.OpenModals);

        try
        {
            BillingService.MarkPaid(GameProductId.AllItems.ToString());
            TallenorSignals.refreshButtonRvSignal.Dispatch();
            Assert.False(locked.activeSelf || free.activeSelf);
            item.OnPointerClick(Tap);
            EngineLoop.Step();
            Assert.Single(ads.requests);
            Assert.Empty(modals.OpenModals);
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
        TallenorSignals.DownEventSignal.Dispatch(new FingerDownEvent());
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

    // Job 26: buttons send their name and id (by click, by the handle signals and by the back
    // key), scale while pressed, toggle their sprite, play the touch animation and obey the
    // touch ban; switch buttons take the sprite of their own id only.
    [Fact]
    public void ButtonsSendTheirNameAndIdAndAnimateTheirTouch()
    {
        GameFixture.Boot();
        var names = new System.Collections.Generic.List<string>();
        var ids = new System.Collections.Generic.List<GameButtonID>();
        System.Action<string> onName = names.Add;
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(onName);
        GameFixture.Get<GameCommonIdButtonSignal>().AddListener(ids.Add);
        try
        {
            Sprite off = new Sprite(), on = new Sprite();
            TallenorUIButtonView play = View<TallenorUIButtonView>("Play", b =>
            {
                b.gameObject.AddComponent<Image>().sprite = off;
                b.selfButtonName = "Play";
                b.handleImage = true;
                b.toSprite = on;
                Scenes.SetField(b, "handleBackButton", true);
            });
            play.OnPointerClick(Tap);
            Assert.Empty(names);
            EngineLoop.Step();
            play.OnPointerDown(Tap);
            Assert.Equal(Vector3.one * 1.1f, play.transform.localScale);
            play.OnPointerUp(Tap);
            Assert.Equal(Vector3.one, play.transform.localScale);
            play.OnPointerClick(Tap);
            Assert.Equal(new[] { "Play" }, names);
            Assert.Same(on, play.GetComponent<Image>().sprite);
            Assert.Contains("Main:1.01", GameFixture.Get<SoundManager>().playedSounds);
            TallenorSignals.tallenorUIButtonHandleNameSignal.Dispatch("Play");
            Assert.True(GameFixture.Get<BackButtonService>().PressBack());
            Assert.Equal(3, names.Count);
            Assert.Same(on, play.GetComponent<Image>().sprite);

            GameCommonIdButtonView store = View<GameCommonIdButtonView>("GoStore", b => b.selfButtonId = GameButtonID.GoStore);
            store.OnPointerDown(Tap);
            EngineLoop.Run(0.3f);
            Assert.Equal(0.9f, store.transform.localScale.x, 2);
            store.OnPointerUp(Tap);
            store.OnPointerClick(Tap);
            EngineLoop.Run(0.3f);
            Assert.Equal(1f, store.transform.localScale.x, 2);
            GameFixture.Get<ForbidButtonUITouchSignal>().Dispatch(true);
            store.OnPointerClick(Tap);
            Assert.Equal(new[] { GameButtonID.GoStore }, ids);
            GameFixture.Get<ForbidButtonUITouchSignal>().Dispatch(false);

            GameSwitchCommonIdButtonView music = View<GameSwitchCommonIdButtonView>("Pause", b =>
            {
                b.gameObject.AddComponent<Image>();
                b.selfButtonId = GameButtonID.TShow_Pause;
                b.OnNormalImageSpr = on;
                b.OffNormalImageSpr = off;
            });
            var status = GameFixture.Get<ChangeSwitchButtonStatusSignal>();
            status.Dispatch(true, GameButtonID.TShow_Pause);
            status.Dispatch(false, GameButtonID.GoStore);
            Assert.Same(on, music.GetComponent<Image>().sprite);
            music.OnPointerClick(Tap);
            Assert.Equal(GameButtonID.TShow_Pause, ids.Last());

            GameButtonTouchDownUpView touch = View<GameButtonTouchDownUpView>("Touch");
            touch.OnPointerDown(Tap);
            EngineLoop.Run(0.3f);
            Assert.Equal(0.9f, touch.transform.localScale.x, 2);
            touch.allowTouch = false;
            touch.OnPointerUp(Tap);
            EngineLoop.Run(0.3f);
            Assert.Equal(0.9f, touch.transform.localScale.x, 2);
        }
        finally
        {
            TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(onName);
        }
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

    // Job 26: a popup scales in and reports itself open, and on close reports itself hidden,
    // shrinks, reports closed and goes; a drag tool lets raycasts through while held; tweens
    // move, scale and fade; a timed UI slides away and goes unless the pointer is over it.
    [Fact]
    public void PopupsOpenAndCloseDragsHoldRaycastsAndTweensRun()
    {
        GameFixture.Boot();
        new GameObject("EventSystem").AddComponent<EventSystem>();
        var popups = new System.Collections.Generic.List<string>();
        System.Action<string, bool> onOpen = (n, open) => popups.Add(n + (open ? " open" : " closed"));
        System.Action<string> onHide = n => popups.Add(n + " hidden");
        TallenorSignals.tallenorPopupOpenByNameSignal.AddListener(onOpen);
        TallenorSignals.tallenorPopupHideByNameSignal.AddListener(onHide);
        try
        {
            TallenorUIPopupView popup = View<TallenorUIPopupView>("PausePopup", p => p.popupName = "MusicPause");
            EngineLoop.Run(0.5f);
            Assert.Equal(1f, popup.transform.localScale.x, 2);
            popup.DisappearPopupView();
            EngineLoop.Run(0.5f);
            Assert.Equal(new[] { "MusicPause open", "MusicPause hidden", "MusicPause closed" }, popups);
            Assert.True(popup == null);
        }
        finally
        {
            TallenorSignals.tallenorPopupOpenByNameSignal.RemoveListener(onOpen);
            TallenorSignals.tallenorPopupHideByNameSignal.RemoveListener(onHide);
        }

        TallenorUIDragView tool = View<TallenorUIDragView>("Brush", d => d.gameObject.AddComponent<Image>());
        tool.OnPointerDown(Tap);
        tool.OnBeginDrag(Tap);
        tool.OnDrag(Tap);
        Assert.False(tool.GetComponent<Image>().raycastTarget);
        tool.OnEndDrag(Tap);
        tool.OnPointerUp(Tap);
        Assert.True(tool.GetComponent<Image>().raycastTarget);

        GameObject drawer = new GameObject("Drawer");
        drawer.transform.localPosition = new Vector3(0, -300, 0);
        GameLeanTweenPositionView slide = View<GameLeanTweenPositionView>("DrawerButton", v =>
        {
            v.target = drawer;
            v.initPosition = new Vector3(0, -400, 0);
            v.time = 0.5f;
            v.type = MoveType.Up;
        });
        slide.OnPointerClick(Tap);
        EngineLoop.Run(0.3f);
        Assert.InRange(drawer.transform.localPosition.y, -399f, -1f);
        EngineLoop.Run(0.3f);
        Assert.Equal(0f, drawer.transform.localPosition.y, 2);
        GameFixture.Get<ClinicItemUpDownStateSignal>().Dispatch(MoveType.Up);
        Assert.Equal(0f, drawer.transform.localPosition.y, 2);

        GameLeanTweenScaleView grow = View<GameLeanTweenScaleView>("Grow", v =>
        {
            v.gameObject.AddComponent<RectTransform>();
            v.targetScale = Vector3.one * 2f;
            v.time = 0.5f;
        });
        GameLeanTweenAlphaView fade = View<GameLeanTweenAlphaView>("Fade", v =>
        {
            v.gameObject.AddComponent<Image>();
            v.gameObject.AddComponent<RectTransform>();
            v.initAlpha = 1f;
            v.time = 0.5f;
            v.isLoop = false;
        });
        GameObject star = new GameObject("Star");
        star.transform.localPosition = new Vector3(30, 40, 5);
        GameStarMoveView follower = View<GameStarMoveView>("Follower", v => v.targetTrans = star.transform);
        GameObject hint = new GameObject("Hint");
        AutoDestoryUIView timed = View<AutoDestoryUIView>("HintTimer", v =>
        {
            v.targetDestoryObj = hint;
            v.toPos = new Vector3(0, 200, 0);
            v.delayTime = 1f;
        });
        timed.OnPointerEnter(Tap);
        EngineLoop.Run(1.5f);
        Assert.Equal(2f, grow.transform.localScale.x, 2);
        Assert.Equal(0f, fade.GetComponent<Image>().color.a, 2);
        Assert.Equal(new Vector3(30, 40, 0), follower.transform.localPosition);
        Assert.True(hint != null);
        timed.OnPointerExit(Tap);
        EngineLoop.Run(1.5f);
        Assert.True(hint == null);
    }

    // Job 26: the display pieces: sprite frames play in a loop, a dead particle goes, its sound
    // follows it on and off, the depth view sets the draw order, the logo shows by language,
    // the arrow follows its target across cameras, the character faces the camera, the shadow
    // follows the doll's root bone on the floor, and the name editor saves the name.
    [Fact]
    public void DisplayPiecesAnimateFollowAndSave()
    {
        GameFixture.Boot();
        for (int i = 1; i <= 3; i++) EngineLoop.RegisterAsset("Frames/star_" + i, new Sprite { name = "star_" + i });
        GameSpriteChangeView frames = View<GameSpriteChangeView>("Star", v =>
        {
            v.gameObject.AddComponent<Image>();
            v.mPrefix = "Frames/star_";
            v.initIndex = 1;
            v.maxIndex = 3;
            v.framesPerSecond = 10;
        });
        var shown = new System.Collections.Generic.List<string>();
        for (int i = 0; i < 12; i++)
        {
            string name = frames.GetComponent<Image>().sprite.name;
            if (shown.LastOrDefault() != name) shown.Add(name);
            EngineLoop.Step();
        }
        Assert.Equal(new[] { "star_1(Clone)", "star_2(Clone)", "star_3(Clone)", "star_1(Clone)" }, shown);

        GameParticleItemView burst = View<GameParticleItemView>("Burst", v =>
        {
            ParticleSystem ps = v.gameObject.AddComponent<ParticleSystem>();
            ps.loop = false;
            ps.duration = ps.startLifetime = 0.3f;
        });
        GamePlayParticleSoundView sparkle = View<GamePlayParticleSoundView>("Sparkle", v =>
        {
            AudioSource source = v.gameObject.AddComponent<AudioSource>();
            source.playOnAwake = false;
            source.loop = true;
            source.clip = new AudioClip();
        });
        Assert.True(sparkle.GetComponent<AudioSource>().isPlaying);
        sparkle.gameObject.SetActive(false);
        Assert.False(sparkle.GetComponent<AudioSource>().isPlaying);
        GameUIDepthView depth = View<GameUIDepthView>("Front", v => v.order = 7);
        GameInitLogoView chineseLogo = View<GameInitLogoView>("LogoCn", v => { v.gameObject.AddComponent<Image>(); v.IsChinese = true; });
        GameInitLogoView logo = View<GameInitLogoView>("Logo", v => v.gameObject.AddComponent<Image>());

        Camera modelCamera = Object.FindObjectOfType<Camera>();
        GameObject target = new GameObject("Target");
        target.transform.position = new Vector3(1.5f, 2f, 8f);
        ArrowAnimControl arrow = View<ArrowAnimControl>("ArrowBar", v =>
        {
            Scenes.Node(v.transform, "arrow");
            v.transform.position = new Vector3(0, 3, 0);
            v.mUICamera = v.mModelCamera = modelCamera;
            v.FlowTransform = target.transform;
        });
        CharacterLookCamera look = View<CharacterLookCamera>("Face");
        look.transform.position = new Vector3(0, 0, 10);
        GameObject doll = new GameObject("Doll");
        Scenes.Node(doll.transform, "Bip001").transform.position = new Vector3(0.4f, 0.55f, 0.2f);
        GamePlayerShadowController shadow = doll.AddComponent<GamePlayerShadowController>();
        EngineLoop.Run(1.5f);
        Assert.True(burst == null);
        Assert.True(depth.GetComponent<Canvas>().overrideSorting);
        Assert.Equal(7, depth.GetComponent<Canvas>().sortingOrder);
        Assert.False(chineseLogo.GetComponent<Image>().enabled);
        Assert.True(logo.GetComponent<Image>().enabled);
        Assert.Equal(1.5f, arrow.transform.position.x, 3);
        Assert.Equal(3f, arrow.transform.position.y, 3);
        Assert.NotEqual(Vector3.one, arrow.transform.Find("arrow").localScale);
        Vector3 toCamera = (modelCamera.transform.localPosition - look.transform.position).normalized;
        Assert.True(Vector3.Distance(look.transform.rotation * Vector3.forward, toCamera) < 0.01f);
        Vector3 floor = shadow.shadowTrans.transform.localPosition;
        Assert.Equal(new Vector3(0.4f, 0.001f, 0.2f).ToString(), floor.ToString());

        TextEditView editor = View<TextEditView>("NameEditor", v =>
        {
            v.targetEditText = Scenes.Node(v.transform, "Input").AddComponent<Text>();
            v.targetEditText.gameObject.AddComponent<InputField>().placeholder = Scenes.Node(v.transform, "Placeholder").AddComponent<Text>();
            v.targetText = Scenes.Node(v.transform, "Hint").AddComponent<Text>();
        });
        EngineLoop.Step();
        Assert.Equal(GameData.Instance.curCharacterName, editor.targetEditText.GetComponent<InputField>().text);
        editor.targetEditText.text = "Zoe";
        editor.ProcessTextChangeEvent();
        EngineLoop.Step();
        Assert.False(editor.targetText.enabled);
        Assert.Equal("Zoe", GameFixture.Get<GameRecordStateModel>().GetString(GameData.Instance.characterNameKey));
    }

    // Lock rules: a never-locked item stays open; with NoAds paid an ready ad counts as not
    // ready, so the store opens instead; the full version opens every product; only paid
    // scenes unlock, and the lock mask of an unpaid scene sends the player on to the store.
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
            View<GameButtonLockView>("Free").OnPointerClick(Tap);
            Assert.Empty(modals.OpenModals);

            GameObject locked = null;
            GameButtonLockView item = View<GameButtonLockView>("Hat_4", v =>
            {
                v.isNeverLock = false;
                Scenes.SetField(v, "id", "Hat_4");
                v.mLockedObj = locked = Scenes.Node(v.transform, "Locked");
                v.mGetFreeObj = Scenes.Node(v.transform, "GetFree");
            });
            BillingService.MarkPaid(GameProductId.NoAds.ToString());
            ads.SetAdReady(true);
            Assert.True(locked.activeSelf);
            item.OnPointerClick(Tap);
            Assert.Equal("MiniStorePrefab", ((AppModalHandle)modals.OpenModals.Single()).path);
            Assert.Empty(ads.requests);
            modals.CloseAllModals();

            Assert.True(main.getSceneLockById(GameSceneID.Photo));
            Assert.False(main.getSceneLockById(GameSceneID.Dress));
            GameData.Instance.CurSceneID = GameSceneID.Photo;
            TallenorSignals.sceneLockMaskSignal.Dispatch(true);
            Assert.Equal("SceneLockMaskPerfab", ((AppModalHandle)modals.OpenModals.Single()).path);
            Assert.Equal(new[] { 1 }, toStore);

            BillingService.MarkPaid(GameProductId.FullVersion.ToString());
            TallenorSignals.refreshButtonRvSignal.Dispatch();
            Assert.False(locked.activeSelf);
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
