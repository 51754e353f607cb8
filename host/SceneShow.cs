// The Show scene (stage design, the performance with its tap rings, the judges' vote, the final
// score) and the popups the map scenes open about shows: the rank table and the recorded shows.
using System;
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
        GameObject root = DanceKit.Popup("UIPrefabs/VideoBackground");
        ShowRecordVideoManagerView view = root.AddComponent<ShowRecordVideoManagerView>();
        view.transitionParent = DanceKit.UI("Transition", root.transform).gameObject;
        DanceKit.Set(view, "mPauseBtn", DanceKit.Button("VideoPause", root.transform, 0));
        DanceKit.Button("VideoBack", root.transform, 0);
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
        DanceKit.UI("statesIcon", ui, typeof(Image));
        m.uiParentTrans = DanceKit.UI("PopupParent", ui);
        m.animPlayProcessUI = DanceKit.ProgressBars(ui, GameData.DanceSlotCount, false);
        m.touchParticleParent = DanceKit.UI("Touch", ui).gameObject;
        m.designDacneAudio.AddComponent<AudioSource>();
        DanceKit.Replace(m, "cameraAnimParent", CameraRig().gameObject).transform.SetParent(m.transform);

        // The judges' panel: a speech bubble, the judge's talk (text, countdown, name), the judge.
        Transform judges = DanceKit.UI("VotingJudge", ui);
        DanceKit.UI("Text", DanceKit.UI("Bubble", judges, typeof(Image)), typeof(Text));
        Transform talk = DanceKit.UI("Talk", judges);
        DanceKit.UI("Bg", talk, typeof(Image));
        foreach (string n in new[] { "Text", "Count", "Name" }) DanceKit.UI(n, talk, typeof(Text));
        DanceKit.UI("Image_UI", judges, typeof(Image));
        DanceKit.Replace(m, "votingJudgeUIParent", judges.gameObject);
        DanceKit.UI("TextParent", m.mentorDialogUI.transform);
        DanceKit.UI("TextParent", m.judgeDialogUI.transform);
        m.bgButton.AddComponent<Button>();

        // The tap game's combo and perfect counters; the rings spawn in CombooButPanel.
        DanceKit.UI("Text", ((GameObject)DanceKit.Get(m, "CombooPanel")).transform, typeof(Text));
        DanceKit.UI("Text", ((GameObject)DanceKit.Get(m, "PerfectPanel")).transform, typeof(Text));
        TallenorUIButtonView pause = DanceKit.Button("MusicPause", ui, 0);
        pause.handleImage = true;
        DanceKit.Replace(m, "m_MusicPauseButton", pause);

        // The stage: one model of each category, and the views that design it.
        m.environmentModelsParent.transform.SetParent(m.environmentParent.transform);
        foreach (string category in stageCategories)
        {
            GameObject holder = new GameObject(category);
            holder.transform.SetParent(m.environmentModelsParent.transform);
            StageModel(category + "_01").transform.SetParent(holder.transform);
            DanceKit.Set(holder.AddComponent<DesignStageModelView>(), "selfCategoryName", category);
            DanceKit.Set(holder.GetComponent<DesignStageModelView>(), "targetDanceStep", DanceStep.DesignStage);
        }

        DesignStageManagerView stage = DanceKit.UI("DesignStage", ui).gameObject.AddComponent<DesignStageManagerView>();
        stage.targetHomeButton = DanceKit.Button("ShowBackToMap", ui, 0).gameObject;
        stage.targetNextButton = DanceKit.Button("SwitchToDesignDance", ui, 2).gameObject;
        stage.particleEffect = DanceKit.Prefab("NextParticle");
        stage.m_MusicControl = (GameMusicControl)DanceKit.Get(m, "m_MusicControl");
        stage.categoryUIParent = DanceKit.UI("Categories", stage.transform);
        foreach (string tab in new[] { "Stages", "Musics", "Backgrounds", "Lights" })
        {
            Transform t = DanceKit.UI("Category_" + tab, stage.categoryUIParent, typeof(Image));
            DanceUICategoryView view = t.gameObject.AddComponent<DanceUICategoryView>();
            DanceKit.Set(view, "targetDanceStep", DanceStep.DesignStage);
            DanceKit.Set(view, "selfName", "UIPrefabs/Show_Items_" + tab);
        }

        DanceMusicManager(ui, stage.m_MusicControl);
        PlayDanceManagerView play = DanceKit.UI("PlayDance", ui).gameObject.AddComponent<PlayDanceManagerView>();
        play.pauseButtonObj = DanceKit.Button("DancePause", ui, 0).gameObject;
        play.secondTipObj = DanceKit.UI("SecondTip", play.transform).gameObject;
        play.handParent = DanceKit.UI("Hand", play.transform).gameObject;
        VideoPopup(ui);
    }

    // The music list that slides in beside the stage, the song upload item last.
    static void DanceMusicManager(Transform ui, GameMusicControl control)
    {
        Transform t = DanceKit.UI("MusicManager", ui);
        var view = t.gameObject.AddComponent<TabTale.Zenmenia.DanceMusicManagerView>();
        DanceKit.Set(view, "m_MusicControl", control);
        GameObject list = DanceKit.UI("MusicList", t).gameObject;
        DanceKit.Set(view, "m_MusicItemList", list);
        Transform grid = DanceKit.UI("Grid", list.transform, typeof(GridLayoutGroup));
        DanceKit.Set(view, "m_MusicPluginItem", DanceKit.UI("Image_MusicPlugin", grid, typeof(Image)).gameObject);
    }

    // A prefab popup made of name buttons.
    static GameObject ButtonsPopup(string path, params string[] buttons)
    {
        GameObject popup = DanceKit.Popup(path);
        foreach (string b in buttons)
        {
            DanceKit.Button(b, popup.transform, 0);
        }
        return popup;
    }

    static void ShowPopups()
    {
        ButtonsPopup("UIPrefabs/ShowLeaveConfirmPopup", "ShowConfirmOk", "ShowConfirmClose");
        ButtonsPopup("UIPrefabs/ShowPauseUIPrefab", "ShowPauseClose", "ShowPauseHome");
        ButtonsPopup("UIPrefabs/MiniGameTips", "OnTipClose");
        // The store offer scales its content in.
        GameObject store = ButtonsPopup("UIPrefabs/ShowFinalStorePopup", "ShowStoreClose", "FinalStoreFullVersion");
        DanceKit.UI("PopupContent", store.transform, typeof(Image));
        store.AddComponent<GameTShowTalkPopupsView>().isScale = true;

        // The stage-design tip: a panel that slides in with the captain's line.
        ShowFinalUIPopupViw tip = FinalPopup("UIPrefabs/ShowDesignStageTIpPopup", DanceStep.DesignStage);
        tip.designStageTipUI = DanceKit.UI("TipPanel", tip.transform).gameObject;
        tip.dialogUIParent = DanceKit.UI("Dialog", tip.designStageTipUI.transform).gameObject;
        DanceKit.UI("Text", tip.dialogUIParent.transform, typeof(Text));
        Fill(tip, 0);

        // The show's snapshot flies to the corner, then the vote begins.
        ShowFinalUIPopupViw video = FinalPopup("UIPrefabs/ShowViewVideoUIPrefab", DanceStep.Finished);
        video.videoCaptureImage = DanceKit.UI("Capture", video.transform, typeof(RawImage)).gameObject;
        video.videoCaptureFlyImage = DanceKit.UI("CaptureFly", video.transform, typeof(RawImage)).gameObject;
        video.topLeftParent = DanceKit.UI("Corner", video.transform, typeof(Animation)).gameObject;
        video.closeButton = DanceKit.Button("ViewVideoClose", video.transform, 0).gameObject;
        video.closeButton.SetActive(false);
        Fill(video, 0);

        // The final score: three skill bars, the total and the fans, up to three cups, next/replay.
        ShowFinalUIPopupViw score = FinalPopup("UIPrefabs/ShowFinalScoreUIPrefab", DanceStep.ShowFinalScore);
        Transform t = score.transform;
        score.storeUIParent = DanceKit.UI("Store", t).gameObject;
        DanceKit.UI("RightPoint", score.storeUIParent.transform);
        score.judgeDialogUI = DanceKit.UI("JudgeDialog", t).gameObject;
        DanceKit.UI("TextParent", score.judgeDialogUI.transform);
        score.scoreTextParent = DanceKit.UI("Scores", t).gameObject;
        foreach (string n in new[] { "Total_FansScore", "Total_Score" }) DanceKit.UI(n, score.scoreTextParent.transform, typeof(Text));
        foreach (string n in new[] { "Look_Score", "Shape_Score", "Dance_Score" })
        {
            DanceKit.UI("Text", DanceKit.UI(n, DanceKit.UI(n + "_Bar", score.scoreTextParent.transform), typeof(Image)), typeof(Text));
        }
        score.yellowStars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            Transform cup = DanceKit.UI("Cup_" + i, t, typeof(Image));
            DanceKit.UI("Shine", cup, typeof(ParticleSystem));
            score.yellowStars[i] = DanceKit.UI("Star", cup, typeof(Image)).gameObject;
        }
        score.cupSprites = new Sprite[5];
        score.cupSpriteBgs = new Sprite[5];
        for (int i = 0; i < 5; i++)
        {
            score.cupSprites[i] = DanceKit.Icon();
            score.cupSpriteBgs[i] = DanceKit.Icon();
        }
        score.effectButtons = new[] { DanceKit.Button("ShowFinalScoreNext", t, 0).gameObject, DanceKit.Button("ShowFinalScoreReplay", t, 0).gameObject };
        score.particleParent = DanceKit.UI("Particles", t, typeof(ParticleSystem)).gameObject;
        // The judge shows one of her faces.
        DanceKit.UI("JudgeFace", score.judgeDialogUI.transform, typeof(Image)).gameObject.AddComponent<GameTShowRandomFace>().sprites = new[] { DanceKit.Icon(), DanceKit.Icon(), DanceKit.Icon() };
        Fill(score, 0);

        // The effect packs: two free, one for a rank league, one with a watched ad.
        GameObject packs = DanceKit.Popup("UIPrefabs/selectEffectPopup");
        SelectEffectPopupView select = packs.AddComponent<SelectEffectPopupView>();
        GameObject[] items = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            Transform item = DanceKit.UI("EffectPack_" + i, packs.transform, typeof(Image));
            item.localPosition = new Vector3(-375 + 250 * i, 0, 0);
            EffectPackItemView pack = item.gameObject.AddComponent<EffectPackItemView>();
            DanceKit.Set(pack, "packIndex", i);
            pack.neverLocked = i < 2;
            pack.useRankLock = i == 2;
            pack.rankLockLevel = 3;
            pack.useRvLock = i == 3;
            pack.mLockekObj = DanceKit.UI("Lock", item).gameObject;
            pack.getFreeObj = DanceKit.UI("Free", item).gameObject;
            pack.rankLockUI = DanceKit.UI("League", item, typeof(Image)).gameObject;
            items[i] = item.gameObject;
        }
        DanceKit.Set(select, "items", items);
        DanceKit.Set(select, "backButton", DanceKit.UI("Back", packs.transform).gameObject);
        RingPrefab("UIPrefabs/show_effect_button_one", 1);
        RingPrefab("UIPrefabs/show_effect_button_double", 2);
    }

    // A tap ring: its button over the shrinking ring, its perfect/hit/miss marks; the clip's end
    // counts untapped rings as missed.
    static void RingPrefab(string path, int rings)
    {
        GameObject root = DanceKit.Popup(path);
        AnimationClip clip = new AnimationClip { name = "ring", length = 2.5f };
        clip.AddEvent(new AnimationEvent { time = 2.4f, functionName = "onButtonShowEnd" });
        root.AddComponent<Animation>().clip = clip;
        DanceKit.Set(root.AddComponent<ShowEffectButtonView>(), "needChangeSprites", new Image[0]);
        DanceSceneButton button = rings == 1 ? root.AddComponent<DanceSceneButton>() : root.AddComponent<DanceSceneDoubleButton>();
        button.mButtonObjs = new GameObject[rings];
        button.mScorePerfect = new GameObject[rings];
        button.mScoreHit = new GameObject[rings];
        button.mScoreMiss = new GameObject[rings];
        for (int i = 0; i < rings; i++)
        {
            Transform ring = rings == 1 ? root.transform : DanceKit.UI("Ring" + i, root.transform);
            DanceKit.UI("Image - Button - BG", ring, typeof(Image)).localScale = Vector3.one * 0.5f;
            button.mButtonObjs[i] = DanceKit.UI("Button", ring, typeof(Image), typeof(CanvasGroup)).gameObject;
            button.mScorePerfect[i] = Mark("Perfect", ring);
            button.mScoreHit[i] = Mark("Hit", ring);
            button.mScoreMiss[i] = Mark("Miss", ring);
        }
        if (button is DanceSceneDoubleButton two)
        {
            two.mDanceButton1 = root.transform.GetChild(0);
            two.mDanceButton2 = root.transform.GetChild(1);
            two.mFlash = DanceKit.UI("Flash", root.transform, typeof(Image));
        }
    }

    static GameObject Mark(string name, Transform ring)
    {
        GameObject mark = DanceKit.UI(name, ring, typeof(Animation)).gameObject;
        mark.SetActive(false);
        return mark;
    }

    // The vote: the show replayed on a render texture, three stars to vote with.
    static void VideoPopup(Transform parent)
    {
        Transform t = DanceKit.UI("VideoPopup", parent);
        ShowRecordVideoPopupView view = t.gameObject.AddComponent<ShowRecordVideoPopupView>();
        view.videoRenderTexture = new RenderTexture(512, 512, 16);
        view.videoImage = DanceKit.UI("Video", t, typeof(RawImage)).GetComponent<RawImage>();
        view.transitionParent = DanceKit.UI("Transition", t).gameObject;
        DanceKit.UI("Fade", view.transitionParent.transform);
        view.votingStars = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            view.votingStars[i] = DanceKit.Button("VotingStar" + i, t, 1).gameObject;
        }
        DanceKit.Button("VotingStarFinished", t, 0);
        Fill(view, 0);
    }

    // The show's popups share one view; its arrays start empty, as a prefab's do.
    static ShowFinalUIPopupViw FinalPopup(string path, DanceStep step)
    {
        ShowFinalUIPopupViw view = DanceKit.Popup(path).AddComponent<ShowFinalUIPopupViw>();
        view.targetDanceStep = step;
        view.yellowStars = new GameObject[0];
        view.effectButtons = new GameObject[0];
        view.cupSprites = new Sprite[0];
        view.cupSpriteBgs = new Sprite[0];
        return view;
    }

    // A design category's list: its four looks (the last two locked in the store), the music list
    // ending with the song upload item.
    static void StageItems(string path, string category)
    {
        GameObject root = DanceKit.Popup(path);
        bool music = category.Contains("music");
        Transform grid = DanceKit.UI("Grid", music ? DanceKit.UI("ScrollRectParent", root.transform) : root.transform, typeof(GridLayoutGroup));
        for (int i = 1; i <= 4; i++)
        {
            Transform t = DanceKit.UI(category + "_0" + i, grid, typeof(Image));
            DanceUIItemView item = t.gameObject.AddComponent<DanceUIItemView>();
            DanceKit.Set(item, "targetDanceStep", DanceStep.DesignStage);
            DanceKit.Set(item, "selfName", category + "_0" + i);
            item.isDesignStage = true;
            item.neverLocked = i <= 2;
            item.selectBgObj = DanceKit.UI("SelectBg", t).gameObject;
            item.selectEffectObj = DanceKit.UI("Select", t).gameObject;
            item.lockEffectObj = DanceKit.UI("Lock", t, typeof(Image)).gameObject;
            item.getFreeObj = DanceKit.UI("Free", t, typeof(Image)).gameObject;
        }
        DanceKit.UI(music ? "Image_MusicPlugin" : "More", grid, typeof(Image));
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
        GameObject lineup = DanceKit.Popup("Show/lineup", typeof(Animation));
        for (int i = 1; i <= 6; i++)
        {
            new GameObject("Dummy00" + i).transform.SetParent(lineup.transform);
        }
        GameObject camera = DanceKit.Popup("UIPrefabs/ShowRecordCamera");
        new GameObject("CameraParent").transform.SetParent(camera.transform);
        camera.transform.GetChild(0).gameObject.AddComponent<Camera>();
        EngineLoop.RegisterAsset("UIPrefabs/ShowCameraAnimParent", CameraRig().gameObject);

        // Each effect is a particle system that plays on its name; the lights also follow a dancer.
        GameObject effects = DanceKit.Popup("UIPrefabs/ShowPlayDanceEffects");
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
                DanceKit.Set(shadow, "targetDanceStep", DanceStep.PlayDance);
                shadow.isFollowPlayer = true;
                DanceKit.Set(shadow, "targetFollowName", "Bip001 Head");
            }
            PlayDanceParticleEffectView view = effect.AddComponent<PlayDanceParticleEffectView>();
            DanceKit.Set(view, "targetDanceStep", DanceStep.PlayDance);
            view.workTime = 2f;
        }
        Transform cheers = new GameObject("Cheers").transform;
        cheers.SetParent(effects.transform);
        GameObject cheer = new GameObject("Viewer_Effect_1", typeof(AudioSource));
        cheer.transform.SetParent(new GameObject("Crowd").transform);
        cheer.transform.parent.SetParent(cheers);
        DanceKit.Set(cheer.AddComponent<PlayDanceAudioEffectView>(), "targetDanceStep", DanceStep.PlayDance);
        GameObject roses = new GameObject("RosePartile");
        roses.transform.SetParent(new GameObject("Roses").transform);
        roses.transform.parent.SetParent(effects.transform);
        roses.AddComponent<ShowDropRoseView>().rosePrefabs = new[] { DanceKit.Prefab("Rose") };
        roses.GetComponent<ShowDropRoseView>().rosePrefabs[0].transform.SetParent(effects.transform);
    }

    // The rank table: a league of twenty rows scrolled in its own canvas, five league tabs.
    static void RankPrefab()
    {
        GameObject root = DanceKit.Popup("UIPrefabs/RankBackground");
        Transform canvas = DanceKit.AsCanvas(root);
        RankPrefabView view = DanceKit.UI("Rank", canvas).gameObject.AddComponent<RankPrefabView>();
        view.bgImage = DanceKit.UI("Bg", view.transform, typeof(Image)).gameObject;
        view.uiParent = DanceKit.UI("Panel", view.transform).gameObject;
        view.startTrans = DanceKit.UI("Start", view.transform).gameObject;
        view.startTrans.transform.localPosition = new Vector3(-500, 300, 0);
        ScrollRect scroll = DanceKit.UI("Scroll", view.uiParent.transform).gameObject.AddComponent<ScrollRect>();
        view.rankGride = DanceKit.UI("Grid", scroll.transform).gameObject;
        scroll.content = (RectTransform)view.rankGride.transform;
        view.scrollRolerTrans = DanceKit.UI("Roller", view.rankGride.transform);
        view.rankLines = new GameObject[20];
        for (int i = 0; i < view.rankLines.Length; i++)
        {
            view.rankLines[i] = RankLine("Line_" + i, view.rankGride.transform);
        }
        view.tempRankListLine = RankLine("MyLine", view.rankGride.transform);
        for (int i = 0; i < 5; i++)
        {
            DanceKit.Button("table" + i, view.uiParent.transform, 0);
        }
        view.rankPar = DanceKit.UI("RankParticle", view.transform).gameObject;
        view.rankPar.SetActive(false);
        view.particlParent = DanceKit.UI("UpParticle", view.transform).gameObject;
        view.particlParent.SetActive(false);
        view.handTip = DanceKit.UI("HandTip", view.transform).gameObject;
        view.shieldUIForEffect = DanceKit.UI("Shield", view.transform).gameObject;
        view.moveParent = DanceKit.UI("Move", view.transform).gameObject;
        view.bgButton = DanceKit.UI("BgButton", view.transform, typeof(Image), typeof(Button)).GetComponent<Button>();
        VideoPopup(canvas);
    }

    // A row: name, fans and shows, the video button with its "new" badge, the avatar.
    static GameObject RankLine(string name, Transform parent)
    {
        Transform line = DanceKit.UI(name, parent, typeof(Image), typeof(Button));
        RankItemView item = line.gameObject.AddComponent<RankItemView>();
        item.mPlayerName = DanceKit.UI("Name", line, typeof(Text)).GetComponent<Text>();
        item.mPlayerFans = DanceKit.UI("Fans", line, typeof(Text)).GetComponent<Text>();
        item.mPlayerShows = DanceKit.UI("Shows", line, typeof(Text)).GetComponent<Text>();
        item.videoButton = DanceKit.UI("Image_Video", line, typeof(Image), typeof(Button)).gameObject;
        DanceKit.UI("New", item.videoButton.transform, typeof(Image));
        item.avatarButton = DanceKit.UI("Image_Avatar_BG", line, typeof(Image)).gameObject;
        DanceKit.UI("Avatar", item.avatarButton.transform, typeof(Image));
        item.mMyRankItemBG = DanceKit.Icon();
        return line.gameObject;
    }
}
