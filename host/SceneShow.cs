// The Show scene (stage design, the performance with its tap rings, the judges' vote, the final
// score) and the popups the map scenes open about shows: the rank table and the recorded shows.
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // The stage's design categories; each model comes in four looks ("dance_background_01"...).
    static readonly string[] stageCategories = { "dance_scene_stage", "dance_background", "Light_scene", "opera_stage_music" };
    // The show's effects, by the names GameData gives them.
    static readonly string[] showEffects = {
        "Light_Effect_1", "Light_Effect_2", "Light_Effect_3", "Character_Effect_1", "Character_Effect_2", "Character_Effect_3",
        "Viewer_Effect_1", "Viewer_Effect_2", "Particle_firework_01", "Particle_fire_01", "Particle_star_01" };

    static partial void ShowPrefabs()
    {
        RankPrefab();
        VideoPrefab();
    }

    // The recorded shows: the replay stage's screen and controls, and the vote popup for the
    // rivals' clips. The replays load the show's stage and dancers.
    static void VideoPrefab()
    {
        GameObject root = UIPrefab("UIPrefabs/VideoBackground");
        ShowRecordVideoManagerView view = root.AddComponent<ShowRecordVideoManagerView>();
        view.transitionParent = UI(root.transform, "Transition");
        SetField(view, "mPauseBtn", Button(root.transform, "VideoPause"));
        Button(root.transform, "VideoBack");
        Fill(view, 0);
        VideoPopup(root.transform);
        ShowStagePrefabs();
    }

    static partial void ShowContent(GameShowSceneManager m)
    {
        m.targetAnimController = DanceKit.DanceController();
        m.initDanceStep = DanceStep.Start;
        GiftPrefabs();
        ShowStagePrefabs();
        ShowPopups();
        Transform ui = DanceKit.MakeCanvas("ShowUI", m.transform);
        UI(ui, "statesIcon", typeof(Image));
        m.uiParentTrans = UI(ui, "PopupParent").transform;
        m.animPlayProcessUI = DanceKit.ProgressBars(ui, GameData.DanceSlotCount, false);
        m.touchParticleParent = UI(ui, "Touch");
        m.designDacneAudio.AddComponent<AudioSource>();
        DanceKit.Replace(m, "cameraAnimParent", CameraRig().gameObject).transform.SetParent(m.transform);

        // The judges' panel: a speech bubble, the judge's talk (text, countdown, name), the judge.
        Transform judges = UI(ui, "VotingJudge").transform;
        UI(UI(judges, "Bubble", typeof(Image)).transform, "Text", typeof(Text));
        Transform talk = UI(judges, "Talk").transform;
        UI(talk, "Bg", typeof(Image));
        foreach (string n in new[] { "Text", "Count", "Name" }) UI(talk, n, typeof(Text));
        UI(judges, "Image_UI", typeof(Image));
        DanceKit.Replace(m, "votingJudgeUIParent", judges.gameObject);
        UI(m.mentorDialogUI.transform, "TextParent");
        UI(m.judgeDialogUI.transform, "TextParent");
        m.bgButton.AddComponent<Button>();

        // The tap game's combo and perfect counters; the rings spawn in CombooButPanel.
        UI(((GameObject)GetField(m, "CombooPanel")).transform, "Text", typeof(Text));
        UI(((GameObject)GetField(m, "PerfectPanel")).transform, "Text", typeof(Text));
        TallenorUIButtonView pause = Button(ui, "MusicPause");
        pause.handleImage = true;
        DanceKit.Replace(m, "m_MusicPauseButton", pause);

        // The stage: one model of each category, and the views that design it.
        m.environmentModelsParent.transform.SetParent(m.environmentParent.transform);
        foreach (string category in stageCategories)
        {
            GameObject holder = new GameObject(category);
            holder.transform.SetParent(m.environmentModelsParent.transform);
            StageModel(category + "_01").transform.SetParent(holder.transform);
            SetField(holder.AddComponent<DesignStageModelView>(), "selfCategoryName", category);
            SetField(holder.GetComponent<DesignStageModelView>(), "targetDanceStep", DanceStep.DesignStage);
        }

        DesignStageManagerView stage = UI(ui, "DesignStage").AddComponent<DesignStageManagerView>();
        stage.targetHomeButton = Button(ui, "ShowBackToMap").gameObject;
        stage.targetHomeButton.AddComponent<HomeButtonFlurry>();
        stage.targetNextButton = Button(ui, "SwitchToDesignDance", 2).gameObject;
        stage.particleEffect = Node(null, "NextParticle");
        stage.m_MusicControl = (GameMusicControl)GetField(m, "m_MusicControl");
        stage.categoryUIParent = UI(stage.transform, "Categories").transform;
        foreach (string tab in new[] { "Stages", "Musics", "Backgrounds", "Lights" })
        {
            Transform t = UI(stage.categoryUIParent, "Category_" + tab, typeof(Image)).transform;
            DanceUICategoryView view = t.gameObject.AddComponent<DanceUICategoryView>();
            SetField(view, "targetDanceStep", DanceStep.DesignStage);
            SetField(view, "selfName", "UIPrefabs/Show_Items_" + tab);
        }

        DanceMusicManager(ui, stage.m_MusicControl);
        PlayDanceManagerView play = UI(ui, "PlayDance").AddComponent<PlayDanceManagerView>();
        play.pauseButtonObj = Button(ui, "DancePause").gameObject;
        play.secondTipObj = UI(play.transform, "SecondTip");
        play.handParent = UI(play.transform, "Hand");
        VideoPopup(ui);
    }

    // The music list that slides in beside the stage, the song upload item last.
    static void DanceMusicManager(Transform ui, GameMusicControl control)
    {
        Transform t = UI(ui, "MusicManager").transform;
        var view = t.gameObject.AddComponent<TabTale.Zenmenia.DanceMusicManagerView>();
        SetField(view, "m_MusicControl", control);
        GameObject list = UI(t, "MusicList");
        SetField(view, "m_MusicItemList", list);
        Transform grid = UI(list.transform, "Grid", typeof(GridLayoutGroup)).transform;
        SetField(view, "m_MusicPluginItem", UI(grid, "Image_MusicPlugin", typeof(Image)));
        SongList(ui, grid.Find("Image_MusicPlugin").gameObject);
    }

    // A prefab popup made of name buttons.
    static GameObject ButtonsPopup(string path, params string[] buttons)
    {
        GameObject popup = UIPrefab(path);
        foreach (string b in buttons)
        {
            Button(popup.transform, b);
        }
        return popup;
    }

    static void ShowPopups()
    {
        LeaveConfirmPopup();
        // Resuming or leaving closes the pause popup; the tip closes as the dance starts.
        GameObject pause = UIPrefab("UIPrefabs/ShowPauseUIPrefab");
        PopupButton(pause, "ShowPauseClose", ModalClose(pause));
        PopupButton(pause, "ShowPauseHome", ModalClose(pause));
        GameObject tips = UIPrefab("UIPrefabs/MiniGameTips");
        PopupButton(tips, "OnTipClose", ModalClose(tips));
        // The store offer scales its content in; its close closes it.
        GameObject store = ButtonsPopup("UIPrefabs/ShowFinalStorePopup", "FinalStoreFullVersion");
        PopupButton(store, "ShowStoreClose", ModalClose(store));
        UI(store.transform, "PopupContent", typeof(Image));
        store.AddComponent<GameTShowTalkPopupsView>().isScale = true;

        // The stage-design tip: a panel that slides in with the captain's line.
        ShowFinalUIPopupViw tip = FinalPopup("UIPrefabs/ShowDesignStageTIpPopup", DanceStep.DesignStage);
        tip.designStageTipUI = UI(tip.transform, "TipPanel");
        tip.dialogUIParent = UI(tip.designStageTipUI.transform, "Dialog");
        UI(tip.dialogUIParent.transform, "Text", typeof(Text));
        Fill(tip, 0);

        // The show's snapshot flies to the corner, then the vote begins.
        ShowFinalUIPopupViw video = FinalPopup("UIPrefabs/ShowViewVideoUIPrefab", DanceStep.Finished);
        video.videoCaptureImage = UI(video.transform, "Capture", typeof(RawImage));
        video.videoCaptureFlyImage = UI(video.transform, "CaptureFly", typeof(RawImage));
        video.topLeftParent = UI(video.transform, "Corner", typeof(Animation));
        video.closeButton = Button(video.transform, "ViewVideoClose").gameObject;
        video.closeButton.SetActive(false);
        Fill(video, 0);

        // The final score: three skill bars, the total and the fans, up to three cups, next/replay.
        ShowFinalUIPopupViw score = FinalPopup("UIPrefabs/ShowFinalScoreUIPrefab", DanceStep.ShowFinalScore);
        Transform t = score.transform;
        score.storeUIParent = UI(t, "Store");
        UI(score.storeUIParent.transform, "RightPoint");
        score.judgeDialogUI = UI(t, "JudgeDialog");
        UI(score.judgeDialogUI.transform, "TextParent");
        score.scoreTextParent = UI(t, "Scores");
        foreach (string n in new[] { "Total_FansScore", "Total_Score" }) UI(score.scoreTextParent.transform, n, typeof(Text));
        foreach (string n in new[] { "Look_Score", "Shape_Score", "Dance_Score" })
        {
            Transform bar = UI(score.scoreTextParent.transform, n + "_Bar").transform;
            UI(UI(bar, n, typeof(Image)).transform, "Text", typeof(Text));
            FullBarGlow(bar);
        }
        score.yellowStars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            Transform cup = UI(t, "Cup_" + i, typeof(Image)).transform;
            UI(cup, "Shine", typeof(ParticleSystem));
            score.yellowStars[i] = UI(cup, "Star", typeof(Image));
        }
        score.cupSprites = new Sprite[5];
        score.cupSpriteBgs = new Sprite[5];
        for (int i = 0; i < 5; i++)
        {
            score.cupSprites[i] = DanceKit.Icon();
            score.cupSpriteBgs[i] = DanceKit.Icon();
        }
        // Next and replay shrink the popup away, which closes it.
        score.effectButtons = new GameObject[2];
        score.effectButtons[0] = PopupButton(score.gameObject, "ShowFinalScoreNext", score.DisappearPopupView).gameObject;
        score.effectButtons[1] = PopupButton(score.gameObject, "ShowFinalScoreReplay", score.DisappearPopupView).gameObject;
        score.particleParent = UI(t, "Particles", typeof(ParticleSystem));
        // The judge shows one of her faces.
        UI(score.judgeDialogUI.transform, "JudgeFace", typeof(Image)).AddComponent<GameTShowRandomFace>().sprites = new[] { DanceKit.Icon(), DanceKit.Icon(), DanceKit.Icon() };
        Fill(score, 0);

        // The effect packs: two free, one for a rank league, one with a watched ad.
        GameObject packs = UIPrefab("UIPrefabs/selectEffectPopup");
        SelectEffectPopupView select = packs.AddComponent<SelectEffectPopupView>();
        GameObject[] items = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            Transform item = UI(packs.transform, "EffectPack_" + i, typeof(Image)).transform;
            item.localPosition = new Vector3(-375 + 250 * i, 0, 0);
            EffectPackItemView pack = item.gameObject.AddComponent<EffectPackItemView>();
            SetField(pack, "packIndex", i);
            pack.neverLocked = i < 2;
            pack.useRankLock = i == 2;
            pack.rankLockLevel = 3;
            pack.useRvLock = i == 3;
            pack.mLockekObj = UI(item, "Lock");
            pack.getFreeObj = UI(item, "Free");
            pack.rankLockUI = UI(item, "League", typeof(Image));
            items[i] = item.gameObject;
        }
        SetField(select, "items", items);
        SetField(select, "backButton", UI(packs.transform, "Back"));
        RingPrefab("UIPrefabs/show_effect_button_one", 1);
        RingPrefab("UIPrefabs/show_effect_button_double", 2);
    }

    // A full score bar's glow and shine, off (images and views) until the bar fills: the glow
    // fades in and out, the shine swells and shrinks, over and over.
    static void FullBarGlow(Transform bar)
    {
        GameObject glow = UI(bar, "Glow", typeof(Image));
        glow.GetComponent<Image>().enabled = false;
        GameLeanTweenAlphaView fade = glow.AddComponent<GameLeanTweenAlphaView>();
        fade.initAlpha = 0.2f;
        fade.targetAlpha = 1f;
        fade.time = 0.5f;
        fade.IsPingPang = true;
        fade.enabled = false;
        GameObject shine = UI(bar, "Shine", typeof(Image));
        shine.GetComponent<Image>().enabled = false;
        GameLeanTweenScaleView swell = shine.AddComponent<GameLeanTweenScaleView>();
        swell.initScale = Vector3.one;
        swell.targetScale = Vector3.one * 1.2f;
        swell.time = 0.5f;
        swell.isPingPong = swell.isLoop = true;
        swell.enabled = false;
    }

    // A tap ring: its button over the ring that shrinks over the ring's time (a one-second clip the
    // show plays at one over that time), its perfect/hit/miss marks; the clip's end counts untapped
    // rings as missed.
    static void RingPrefab(string path, int rings)
    {
        GameObject root = UIPrefab(path);
        string bg = "Image - Button - BG";
        root.AddComponent<Animation>().clip = rings == 1 ? RingClip("ring", 1f, bg) : RingClip("ring", 1f, "Ring0/" + bg, "Ring1/" + bg);
        SetField(root.AddComponent<ShowEffectButtonView>(), "needChangeSprites", new Image[0]);
        DanceSceneButton button = rings == 1 ? root.AddComponent<DanceSceneButton>() : root.AddComponent<DanceSceneDoubleButton>();
        button.mButtonObjs = new GameObject[rings];
        button.mScorePerfect = new GameObject[rings];
        button.mScoreHit = new GameObject[rings];
        button.mScoreMiss = new GameObject[rings];
        for (int i = 0; i < rings; i++)
        {
            Transform ring = rings == 1 ? root.transform : UI(root.transform, "Ring" + i).transform;
            UI(ring, bg, typeof(Image));
            button.mButtonObjs[i] = UI(ring, "Button", typeof(Image), typeof(CanvasGroup));
            button.mScorePerfect[i] = ScoreMark(ring, "Perfect");
            button.mScoreHit[i] = ScoreMark(ring, "Hit");
            button.mScoreMiss[i] = ScoreMark(ring, "Miss");
        }
        if (button is DanceSceneDoubleButton two)
        {
            two.mDanceButton1 = root.transform.GetChild(0);
            two.mDanceButton2 = root.transform.GetChild(1);
            two.mFlash = UI(root.transform, "Flash", typeof(Image)).transform;
        }
    }

    // The vote: the show replayed on a render texture, three stars to vote with.
    static void VideoPopup(Transform parent)
    {
        Transform t = UI(parent, "VideoPopup").transform;
        ShowRecordVideoPopupView view = t.gameObject.AddComponent<ShowRecordVideoPopupView>();
        view.videoRenderTexture = new RenderTexture(512, 512, 16);
        view.videoImage = UI(t, "Video", typeof(RawImage)).GetComponent<RawImage>();
        view.transitionParent = UI(t, "Transition");
        UI(view.transitionParent.transform, "Fade");
        view.votingStars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            view.votingStars[i] = Button(t, "VotingStar" + i, 1).gameObject;
        }
        Button(t, "VotingStarFinished");
        Fill(view, 0);
    }

    // The show's popups share one view; its arrays start empty, as a prefab's do.
    static ShowFinalUIPopupViw FinalPopup(string path, DanceStep step)
    {
        ShowFinalUIPopupViw view = UIPrefab(path).AddComponent<ShowFinalUIPopupViw>();
        view.targetDanceStep = step;
        view.yellowStars = new GameObject[0];
        view.effectButtons = new GameObject[0];
        view.cupSprites = new Sprite[0];
        view.cupSpriteBgs = new Sprite[0];
        return view;
    }

    // A design category's list: its four looks (the last two locked in the store), the music list
    // ending with the song upload item. The list slides out by itself, to where a replaced list
    // goes, a while after the finger leaves it.
    static void StageItems(string path, string category)
    {
        GameObject root = UIPrefab(path);
        AutoDestoryUIView close = root.AddComponent<AutoDestoryUIView>();
        close.targetDestoryObj = root;
        close.toPos = Vector3.right * 80;
        close.targetDanceStep = DanceStep.DesignStage;
        bool music = category.Contains("music");
        Transform grid = UI(music ? UI(root.transform, "ScrollRectParent").transform : root.transform, "Grid", typeof(GridLayoutGroup)).transform;
        for (int i = 1; i <= 4; i++)
        {
            Transform t = UI(grid, category + "_0" + i, typeof(Image)).transform;
            DanceUIItemView item = t.gameObject.AddComponent<DanceUIItemView>();
            SetField(item, "targetDanceStep", DanceStep.DesignStage);
            SetField(item, "selfName", category + "_0" + i);
            item.isDesignStage = true;
            item.neverLocked = i <= 2;
            item.selectBgObj = UI(t, "SelectBg");
            item.selectEffectObj = UI(t, "Select");
            item.lockEffectObj = UI(t, "Lock", typeof(Image));
            item.getFreeObj = UI(t, "Free", typeof(Image));
        }
        UI(grid, music ? "Image_MusicPlugin" : "More", typeof(Image));
    }

    // The camera rig the show's camera follows: its animator drives "camera" and "cameratarget".
    static Transform CameraRig()
    {
        Transform rig = new GameObject("CameraAnimParent").transform;
        Transform clip = new GameObject("CameraClip").transform;
        clip.SetParent(rig);
        clip.gameObject.AddComponent<Animator>().runtimeAnimatorController = new RuntimeAnimatorController();
        new GameObject("camera").transform.SetParent(clip);
        new GameObject("cameratarget").transform.SetParent(clip);
        clip.Find("camera").localPosition = new Vector3(0, 1.5f, 6f);
        clip.Find("cameratarget").localPosition = new Vector3(0, 1f, 0);
        return rig;
    }

    // A stage model; the music ones play their song.
    static GameObject StageModel(string name)
    {
        GameObject model = new GameObject(name);
        if (name.Contains("music"))
        {
            model.AddComponent<AudioSource>();
        }
        return model;
    }

    // What the stage design and the replays load: "Show/<model>", the dancers' lineup, the effects.
    static void ShowStagePrefabs()
    {
        foreach (string category in stageCategories)
        {
            for (int i = 1; i <= 4; i++)
            {
                EngineLoop.RegisterAsset("Show/" + category + "_0" + i, StageModel(category + "_0" + i));
            }
        }
        EngineLoop.RegisterAsset("Show/stage_001_box", StageModel("stage_001_box"));
        string[] tabs = { "Stages", "Backgrounds", "Lights", "Musics" };
        for (int c = 0; c < tabs.Length; c++)
        {
            StageItems("UIPrefabs/Show_Items_" + tabs[c], stageCategories[c]);
        }
        // The name a list sends when it slides out by itself: the resources hold no list under it.
        EngineLoop.RegisterAsset("none", null);
        GameObject lineup = UIPrefab("Show/lineup", typeof(Animation));
        for (int i = 1; i <= 6; i++)
        {
            new GameObject("Dummy00" + i).transform.SetParent(lineup.transform);
        }
        GameObject camera = UIPrefab("UIPrefabs/ShowRecordCamera");
        new GameObject("CameraParent").transform.SetParent(camera.transform);
        camera.transform.GetChild(0).gameObject.AddComponent<Camera>();
        EngineLoop.RegisterAsset("UIPrefabs/ShowCameraAnimParent", CameraRig().gameObject);

        // Each effect is a particle system that plays on its name; the lights also follow a dancer.
        GameObject effects = UIPrefab("UIPrefabs/ShowPlayDanceEffects");
        foreach (string name in showEffects)
        {
            GameObject effect = new GameObject(name);
            effect.transform.SetParent(effects.transform);
            new GameObject("Particles", typeof(ParticleSystem)).transform.SetParent(effect.transform);
            if (name.StartsWith("Light"))
            {
                GameObject spot = new GameObject(name);
                spot.transform.SetParent(effects.transform);
                PlayDanceShadowEffectView shadow = spot.AddComponent<PlayDanceShadowEffectView>();
                SetField(shadow, "targetDanceStep", DanceStep.PlayDance);
                shadow.isFollowPlayer = true;
                SetField(shadow, "targetFollowName", "Bip001 Head");
            }
            PlayDanceParticleEffectView view = effect.AddComponent<PlayDanceParticleEffectView>();
            SetField(view, "targetDanceStep", DanceStep.PlayDance);
            view.workTime = 2f;
        }
        Transform cheers = new GameObject("Cheers").transform;
        cheers.SetParent(effects.transform);
        // The crowd's cheer: its clip is missing art, a silent one.
        GameObject cheer = new GameObject("Viewer_Effect_1", typeof(AudioSource));
        cheer.GetComponent<AudioSource>().clip = new AudioClip();
        cheer.transform.SetParent(new GameObject("Crowd").transform);
        cheer.transform.parent.SetParent(cheers);
        SetField(cheer.AddComponent<PlayDanceAudioEffectView>(), "targetDanceStep", DanceStep.PlayDance);
        GameObject roses = new GameObject("RosePartile");
        roses.transform.SetParent(new GameObject("Roses").transform);
        roses.transform.parent.SetParent(effects.transform);
        roses.AddComponent<ShowDropRoseView>().rosePrefabs = new[] { Node(null, "Rose") };
        roses.GetComponent<ShowDropRoseView>().rosePrefabs[0].transform.SetParent(effects.transform);
    }

    // The rank table: a league of twenty rows scrolled in its own canvas, five league tabs.
    static void RankPrefab()
    {
        GameObject root = UIPrefab("UIPrefabs/RankBackground");
        Transform canvas = DanceKit.AsCanvas(root);
        RankPrefabView view = UI(canvas, "Rank").AddComponent<RankPrefabView>();
        view.bgImage = UI(view.transform, "Bg", typeof(Image));
        view.uiParent = UI(view.transform, "Panel");
        view.startTrans = UI(view.transform, "Start");
        view.startTrans.transform.localPosition = new Vector3(-500, 300, 0);
        ScrollRect scroll = UI(view.uiParent.transform, "Scroll").AddComponent<ScrollRect>();
        view.rankGride = UI(scroll.transform, "Grid");
        scroll.content = (RectTransform)view.rankGride.transform;
        view.scrollRolerTrans = UI(view.rankGride.transform, "Roller").transform;
        view.rankLines = new GameObject[20];
        for (int i = 0; i < view.rankLines.Length; i++)
        {
            view.rankLines[i] = RankLine("Line_" + i, view.rankGride.transform);
        }
        view.tempRankListLine = RankLine("MyLine", view.rankGride.transform);
        for (int i = 0; i < 5; i++)
        {
            Button(view.uiParent.transform, "table" + i);
        }
        view.rankPar = UI(view.transform, "RankParticle");
        view.rankPar.SetActive(false);
        view.particlParent = UI(view.transform, "UpParticle");
        view.particlParent.SetActive(false);
        view.handTip = UI(view.transform, "HandTip");
        view.shieldUIForEffect = UI(view.transform, "Shield");
        view.moveParent = UI(view.transform, "Move");
        view.bgButton = UI(view.transform, "BgButton", typeof(Image), typeof(Button)).GetComponent<Button>();
        VideoPopup(canvas);
    }

    // A row: name, fans and shows, the video button with its "new" badge, the avatar.
    static GameObject RankLine(string name, Transform parent)
    {
        Transform line = UI(parent, name, typeof(Image), typeof(Button)).transform;
        RankItemView item = line.gameObject.AddComponent<RankItemView>();
        item.mPlayerName = UI(line, "Name", typeof(Text)).GetComponent<Text>();
        item.mPlayerFans = UI(line, "Fans", typeof(Text)).GetComponent<Text>();
        item.mPlayerShows = UI(line, "Shows", typeof(Text)).GetComponent<Text>();
        item.videoButton = UI(line, "Image_Video", typeof(Image), typeof(Button));
        UI(item.videoButton.transform, "New", typeof(Image));
        item.avatarButton = UI(line, "Image_Avatar_BG", typeof(Image));
        UI(item.avatarButton.transform, "Avatar", typeof(Image));
        item.mMyRankItemBG = DanceKit.Icon();
        return line.gameObject;
    }
}
