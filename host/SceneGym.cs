// What the gym scene holds: the three stage games and the countdown on the manager's object, the
// combo, score and perfect labels, the star bar with its flying stars, the grade and description
// popups, the pause button and panel, the timed rings (one and double), the result panel and the
// character's gym state machine.
using TabTale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void GymContent(GYMSceneManager manager)
    {
        Transform t = manager.transform;
        manager.gameObject.AddComponent<GYMBalanceGame>();
        manager.gameObject.AddComponent<GYMRotateGame>();
        GYMJumpGame jump = manager.gameObject.AddComponent<GYMJumpGame>();
        GameObject countDown = UI(t, "CountDown", typeof(Image));
        countDown.SetActive(false);
        GYMCountDownView view = countDown.AddComponent<GYMCountDownView>();
        view.countDownSprites = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
        jump.countDown = countDown;
        foreach (string label in new[] { "CombooPanel", "ScorePanel", "PerfectPanel" })
            t.Find(label).gameObject.AddComponent<Text>();
        manager.bubbleSprites = new[] { new Sprite(), new Sprite(), new Sprite() };
        manager.targetAnimatorController = GymAnimator();

        GoldScoreBarView bar = GoldBar(t);
        GymGoldFlyView fly = UI(t, "GoldFly").AddComponent<GymGoldFlyView>();
        fly.GoldParent = fly.transform;
        fly.flyToTarget = bar.TargetGold;
        // Once the finished star has flown, the bubble tip and the next button show.
        GameBubbleView bubble = UI(t, "Bubble").AddComponent<GameBubbleView>();
        bubble.next = manager.nextButton;
        bubble.bubbleTip = UI(bubble.transform, "BubbleBg", typeof(Image));
        CommonPrefab("UIPrefabs/GYMGold", UI(null, "GYMGold", typeof(Image)));
        CommonPrefab("UIPrefabs/GYMSelectGradePrefab", GymGradePopup());
        GameObject desc = UI(null, "GYMDescPanel", typeof(Image));
        PopupButton(desc, "GymDescCloseButton", ModalClose(desc));
        CommonPrefab("UIPrefabs/GYMDescPanel", desc);
        CommonPrefab("GYMCatwalk_Button_One", GymOneRing());
        CommonPrefab("GYMCatwalk_Button_Double", GymDoubleRing());
        GiftPrefabs();

        // The pause button and the pause panel's buttons.
        DanceKit.Replace(manager, "btnPause", Button(t, "GymBtnPause").gameObject);
        Button(manager.pausePanel.transform, "GymBtnPlay");
        Button(manager.pausePanel.transform, "GymBtnHome").gameObject.AddComponent<HomeButtonFlurry>();
        DanceKit.Replace(manager, "btnHome", Button(t, "GymBtnHome").gameObject).AddComponent<HomeButtonFlurry>();
        manager.pausePanel.SetActive(false);

        // The result the end shows: the best combo, the score and the perfect taps; Yes and Home.
        GameObject result = manager.resultPanel;
        result.SetActive(false);
        GYMResultView shown = result.AddComponent<GYMResultView>();
        shown.txtTime = UI(result.transform, "Time", typeof(Text)).GetComponent<Text>();
        shown.txtScore = UI(result.transform, "Score", typeof(Text)).GetComponent<Text>();
        shown.txtCal = UI(result.transform, "Cal", typeof(Text)).GetComponent<Text>();
        Button(result.transform, "GYMResultYesBtn");
        Button(result.transform, "GYMResultHomeBtn");
    }

    static AnimationClip GymClip(string name, float length)
    {
        AnimationClip c = new AnimationClip();
        c.name = name;
        c.length = length;
        return c;
    }

    // Each stage starts, loops its "ing" state, drops back into it after a fall and ends on a win.
    static RuntimeAnimatorController GymAnimator()
    {
        RuntimeAnimatorController c = new RuntimeAnimatorController();
        c.defaultState = "gym_idle";
        c.animationClips = new[]
        {
            GymClip("gym_idle", 2f), GymClip("gym_jump_start", 1f), GymClip("gym_jump_ing", 2f), GymClip("gym_jump_drop", 3.2f),
            GymClip("gym_jump_win", 2.7f), GymClip("gym_balance_start", 1f), GymClip("gym_balance_ing", 2f),
            GymClip("gym_balance_drop", 4.5f), GymClip("gym_balance_win", 2.3f), GymClip("gym_rotate_start", 2f),
            GymClip("gym_rotate_drop", 3.3f), GymClip("gym_rotate_win", 2.7f),
        };
        c.transitions.Add(new AnimatorTransition { from = "gym_jump_start", to = "gym_jump_ing", hasExitTime = true });
        c.transitions.Add(new AnimatorTransition { from = "gym_jump_drop", to = "gym_jump_ing", hasExitTime = true });
        c.transitions.Add(new AnimatorTransition { from = "gym_balance_start", to = "gym_balance_ing", hasExitTime = true });
        c.transitions.Add(new AnimatorTransition { from = "gym_balance_drop", to = "gym_balance_ing", hasExitTime = true });
        c.transitions.Add(new AnimatorTransition { from = "gym_rotate_drop", to = "gym_rotate_start", hasExitTime = true });
        return c;
    }

    static GameObject GymGradePopup()
    {
        // Picking a grade closes the popup.
        GameObject root = UI(null, "GYMSelectGradePrefab", typeof(Image), typeof(AppModalView));
        foreach (GYMGrade grade in new[] { GYMGrade.Easy, GYMGrade.Normal, GYMGrade.Hard })
        {
            GymGradeBtnView button = UI(root.transform, grade.ToString(), typeof(Image)).AddComponent<GymGradeBtnView>();
            button.grade = grade;
            button.targetEvent = new UnityEvent();
            button.targetEvent.AddListener(root.GetComponent<AppModalView>().Close);
        }
        return root;
    }

    // A ring: its clip shrinks the background ring and ends with onButtonShowEnd; the four score
    // marks wait hidden.
    static GameObject GymOneRing()
    {
        GameObject root = UI(null, "GYMCatwalk_Button_One");
        root.AddComponent<Animation>().clip = RingClip("GYMDance_ButtonEffect", 2f, "Image - Button - BG");
        GYMDanceSceneButton ring = root.AddComponent<GYMDanceSceneButton>();
        ring.mButtonObj = UI(root.transform, "Button", typeof(Image), typeof(CanvasGroup));
        UI(root.transform, "Image - Button - BG", typeof(Image));
        ring.mScorePerfect = ScoreMark(root.transform, "Perfect");
        ring.mScoreGood = ScoreMark(root.transform, "Good");
        ring.mScoreCool = ScoreMark(root.transform, "Cool");
        ring.mScoreMiss = ScoreMark(root.transform, "Miss");
        ring.mTralling = UI(root.transform, "Tralling", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        ring.mBoom = UI(root.transform, "Boom", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        ring.mNotCanClickSpr = new Sprite();
        return root;
    }

    static GameObject GymDoubleRing()
    {
        GameObject root = UI(null, "GYMCatwalk_Button_Double");
        root.AddComponent<Animation>().clip = RingClip("GYMDance_DoubleButtonEffect", 2f, "DanceButton1/Image - Button - BG", "DanceButton2/Image - Button - BG");
        GYMDanceSceneDoubleButton pair = root.AddComponent<GYMDanceSceneDoubleButton>();
        GameObject[] rings = { UI(root.transform, "DanceButton1"), UI(root.transform, "DanceButton2") };
        GameObject[] buttons = new GameObject[2];
        pair.mScorePerfect = new GameObject[2];
        pair.mScoreGood = new GameObject[2];
        pair.mScoreCool = new GameObject[2];
        pair.mScoreMiss = new GameObject[2];
        pair.mTralling = new ParticleSystem[2];
        pair.mBoom = new ParticleSystem[2];
        for (int i = 0; i < 2; i++)
        {
            Transform r = rings[i].transform;
            buttons[i] = UI(r, "Button", typeof(Image), typeof(CanvasGroup));
            UI(r, "Image - Button - BG", typeof(Image));
            pair.mScorePerfect[i] = ScoreMark(r, "Perfect");
            pair.mScoreGood[i] = ScoreMark(r, "Good");
            pair.mScoreCool[i] = ScoreMark(r, "Cool");
            pair.mScoreMiss[i] = ScoreMark(r, "Miss");
            pair.mTralling[i] = UI(r, "Tralling", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
            pair.mBoom[i] = UI(r, "Boom", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        }
        pair.mButton1Obj = buttons[0];
        pair.mButton2Obj = buttons[1];
        pair.mNotCanClickSpr = new Sprite();
        SetField(pair, "mDanceButton1", rings[0]);
        SetField(pair, "mDanceButton2", rings[1]);
        SetField(pair, "mFlash", UI(root.transform, "Flash", typeof(Image)));
        return root;
    }

    // A tap ring's clip (the gym's and the show's): the background ring shrinks from 1.5 to nothing
    // over the clip, which a tap is scored by, best midway; the clip ends with onButtonShowEnd.
    static AnimationClip RingClip(string name, float length, params string[] backgrounds)
    {
        AnimationClip clip = GymClip(name, length);
        foreach (string path in backgrounds)
            foreach (string axis in new[] { "x", "y" })
                clip.SetCurve(path, typeof(Transform), "m_LocalScale." + axis, AnimationCurve.Linear(0f, 1.5f, length, 0f));
        clip.AddEvent(new AnimationEvent { time = length, functionName = "onButtonShowEnd" });
        return clip;
    }

    // A hidden score mark of a ring (Perfect, Good, Miss...), animated when shown.
    static GameObject ScoreMark(Transform parent, string name)
    {
        GameObject mark = UI(parent, name, typeof(Image), typeof(Animation));
        mark.SetActive(false);
        return mark;
    }

}
