using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GymRestaurantGiftTests
{
    static PointerEventData Pointer() { return new PointerEventData(EventSystem.current); }

    // Boots and enters a scene the way the game does, through the load-level signal.
    static T Enter<T>(GameSceneID scene) where T : Component
    {
        GameFixture.Boot();
        GameFixture.Get<GameLoadLevelSignal>().Dispatch(scene);
        for (int i = 0; i < 300 && Object.FindObjectOfType<T>() == null; i++) EngineLoop.Step();
        EngineLoop.Run(0.5f);
        return Object.FindObjectOfType<T>();
    }

    // Enters the gym from the main scene's menu, picks the grade in its popup and closes the
    // description, which starts the countdown.
    static GYMSceneManager StartGym(GYMGrade grade)
    {
        CoverAndSceneTests.EnterFromMenu("Gym");
        GYMSceneManager gym = Object.FindObjectOfType<GYMSceneManager>();
        Object.FindObjectsOfType<GymGradeBtnView>().First(b => b.grade == grade).OnPointerUp(Pointer());
        EngineLoop.Run(0.5f);
        Assert.Empty(Object.FindObjectsOfType<GymGradeBtnView>());
        Object.FindObjectsOfType<TallenorUIButtonView>().First(b => b.selfButtonName == "GymDescCloseButton").OnPointerClick(Pointer());
        return gym;
    }

    // Taps each ring not tapped yet once its background has shrunk into the perfect band.
    static int TapRings(HashSet<GameObject> tapped)
    {
        int points = 0;
        foreach (EventTriggerListener button in Object.FindObjectsOfType<EventTriggerListener>())
        {
            float ring = button.transform.parent.Find("Image - Button - BG").localScale.x;
            if (ring > 0.6f || ring < 0.4f || !tapped.Add(button.gameObject)) continue;
            button.OnPointerDown(Pointer());
            points += button.GetComponentInParent<GYMDanceSceneDoubleButton>() != null ? 50 : 80;
        }
        return points;
    }

    static Animator Character()
    {
        return GameFixture.Get<GamePlayerDressController>().mCharacterTrans.GetComponent<Animator>();
    }

    [Fact]
    public void GymRingsTappedInThePerfectBandScoreComboAndStarsThroughTheThreeStagesToTheResult()
    {
        GYMSceneManager gym = StartGym(GYMGrade.Normal);
        GameData data = GameData.Instance;
        var tapped = new HashSet<GameObject>();
        int points = 0;
        bool balance = false, rotate = false;
        for (int i = 0; i < 30 * 120 && Object.FindObjectOfType<GameFinishedStarView>() == null; i++)
        {
            EngineLoop.Step();
            points += TapRings(tapped);
            balance |= gym.GetComponent<GYMJumpGame>() == null && Character().GetCurrentAnimatorStateInfo(0).IsName("gym_balance_ing");
            rotate |= gym.GetComponent<GYMBalanceGame>() == null && Character().GetCurrentAnimatorStateInfo(0).IsName("gym_rotate_start");
        }
        Assert.True(balance && rotate);
        Assert.NotNull(Object.FindObjectOfType<GameFinishedStarView>());
        Assert.Equal(points, data.GYMScoreNum);
        Assert.Equal(tapped.Count, data.GYMPerfectNum);
        Assert.Equal(tapped.Count, data.GYMMaxCombooNum);
        EngineLoop.Run(3f);
        Assert.Null(gym.GetComponent<GYMRotateGame>());
        Assert.True(Character().GetCurrentAnimatorStateInfo(0).IsName("gym_rotate_win"));

        // The result shows the best combo, the score and the perfect taps; the gym is finished
        // once; Yes goes on.
        GYMResultView result = Object.FindObjectOfType<GYMResultView>();
        Assert.Equal(tapped.Count.ToString(), result.txtTime.text);
        Assert.Equal(points.ToString(), result.txtScore.text);
        Assert.Equal(tapped.Count.ToString(), result.txtCal.text);
        Assert.Equal(new[] { GameSceneID.Gym }, data.CompleteSceneData);
        Assert.True(Scenes.Tap("GYMResultYesBtn"));
        Assert.Equal(GameSceneID.Clinic, data.CurSceneID);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RestaurantFoodsDraggedOntoTheTableAreEatenAndTheirCoinsFillTheBar()
    {
        GameRestaurantSceneManager restaurant = Enter<GameRestaurantSceneManager>(GameSceneID.Restaurant);
        Camera ui = GameObject.Find("Camera_UI").GetComponent<Camera>();
        Vector2 table = ui.WorldToScreenPoint(GameObject.Find("TableCollider").transform.position);
        var record = GameFixture.Get<GameRecordStateModel>();
        GameRestaurantDragItemView[] foods = Object.FindObjectsOfType<GameRestaurantDragItemView>();
        Assert.Equal(5, foods.Length);

        // Pressing a food shows the hint hand; letting go hides it.
        GameObject hand = Object.FindObjectOfType<GameRestaurantTipView>().handTrans.gameObject;
        foods[0].OnPointerDown(Pointer());
        Assert.True(hand.activeSelf);
        foods[0].OnPointerUp(Pointer());
        Assert.False(hand.activeSelf);

        int times = record.restaurantSceneTimes;
        var eaten = new List<string>();
        bool won = false;
        foreach (GameRestaurantDragItemView food in foods)
        {
            PointerEventData drag = Pointer();
            drag.position = table;
            food.OnPointerDown(drag);
            food.OnDrag(drag);
            Assert.False(food.GetComponent<Image>().enabled);
            for (int i = 0; i < 30 * 20 && !food.GetComponent<Image>().enabled; i++)
            {
                EngineLoop.Step();
                AnimatorClipInfo[] clip = Character().GetCurrentAnimatorClipInfo(0);
                if (clip.Length > 0 && !eaten.Contains(clip[0].clip.name)) eaten.Add(clip[0].clip.name);
                foreach (GameRestaurantGoldMoveView coin in Object.FindObjectsOfType<GameRestaurantGoldMoveView>()) coin.OnPointerClick(Pointer());
            }
        }
        for (int i = 0; i < 30 * 10; i++)
        {
            EngineLoop.Step();
            won |= Character().GetCurrentAnimatorStateInfo(0).IsName("Win");
        }
        Assert.True(restaurant.ItemCompleteState.Values.All(v => v));
        Assert.Contains("restaurant_hamburger", eaten);
        Assert.Contains("restaurant_coffee", eaten);
        Assert.True(won);
        Assert.Equal(100f, GameData.Instance.GetSceneValue(GameSceneID.Restaurant));
        Assert.Equal(times + 1, record.restaurantSceneTimes);
    }

    [Fact]
    public void OpenedGiftsCoinFliesToTheStarBarWhichGivesTheFinishedStarAndTheBubble()
    {
        GYMSceneManager gym = Enter<GYMSceneManager>(GameSceneID.Gym);
        var record = GameFixture.Get<GameRecordStateModel>();
        int stars = record.currentStar;
        float fitness = record.fitnessProgress;
        GameObject gift = Scenes.GiftPrefab();
        gift.transform.SetParent(gym.transform);
        gift.GetComponentInChildren<GameGoldMoveView>(true).value = 100;
        gift.SetActive(true);
        EngineLoop.Run(1f);
        gift.GetComponent<GameGiftView>().OnPointerClick(Pointer());
        Assert.True(gift.GetComponentInChildren<GameGoldMoveView>().enabled);
        gift.GetComponentInChildren<GameGoldMoveView>().OnPointerClick(Pointer());
        EngineLoop.Run(3f);
        Assert.Equal("100/100", GameObject.Find("GoldScoreBar").GetComponent<GoldScoreBarView>().TextScore.text);
        Assert.True(gift == null);
        Assert.NotNull(Object.FindObjectOfType<GameFinishedStarView>());
        Assert.Equal(stars + 1, record.currentStar);
        EngineLoop.Run(8f);
        Assert.Null(Object.FindObjectOfType<GameFinishedStarView>());
        Assert.True(record.fitnessProgress > fitness || record.fitnessLevel > 1);
        Assert.True(gym.nextButton.activeSelf);
        Assert.True(Object.FindObjectOfType<GameBubbleView>().bubbleTip.activeSelf);
    }

    [Fact]
    public void GymMissResetsTheComboThreeMissesDropTheJumperAndPauseStopsTime()
    {
        GYMSceneManager gym = StartGym(GYMGrade.Easy);
        GameData data = GameData.Instance;
        var tapped = new HashSet<GameObject>();
        for (int i = 0; i < 30 * 10 && tapped.Count == 0; i++)
        {
            EngineLoop.Step();
            TapRings(tapped);
        }
        EngineLoop.Step();
        Assert.Equal(1, data.GYMCombooNum);
        bool dropped = false;
        for (int i = 0; i < 30 * 20 && !dropped; i++)
        {
            EngineLoop.Step();
            dropped = Character().GetCurrentAnimatorStateInfo(0).IsName("gym_jump_drop");
        }
        Assert.True(dropped);
        Assert.Equal(0, data.GYMCombooNum);
        Assert.False(data.isCanCreateGymBtn);
        EngineLoop.Run(3.5f);
        Assert.True(data.isCanCreateGymBtn);
        Assert.True(Character().GetCurrentAnimatorStateInfo(0).IsName("gym_jump_ing"));

        Assert.True(Scenes.Tap("GymBtnPause"));
        Assert.Equal(0f, Time.timeScale);
        Assert.True(gym.pausePanel.activeSelf);
        EngineLoop.Step();
        Assert.True(Scenes.Tap("GymBtnPlay"));
        Assert.Equal(1f, Time.timeScale);
        Assert.False(gym.pausePanel.activeSelf);
    }

    [Fact]
    public void RestaurantLockedFoodOpensTheStoreAndCannotBeEaten()
    {
        GameRestaurantSceneManager restaurant = Enter<GameRestaurantSceneManager>(GameSceneID.Restaurant);
        GameRestaurantDragItemView cake = Object.FindObjectsOfType<GameRestaurantDragItemView>().First(f => f.itemId == GameRestaurantItemId.Cake);
        cake.isNeverLock = false;
        TallenorSignals.refreshButtonRvSignal.Dispatch();
        Assert.True(cake.mLockedObj.activeSelf);
        Assert.False(cake.mGetFreeObj.activeSelf);
        cake.OnPointerClick(Pointer());
        Assert.NotNull(Object.FindObjectOfType<GameStoreCloseFlurryView>());
        PointerEventData drag = Pointer();
        drag.position = GameObject.Find("Camera_UI").GetComponent<Camera>().WorldToScreenPoint(GameObject.Find("TableCollider").transform.position);
        cake.OnDrag(drag);
        EngineLoop.Run(3f);
        Assert.True(cake.GetComponent<Image>().enabled);
        Assert.False(restaurant.ItemCompleteState[GameRestaurantItemId.Cake]);
    }

    [Fact]
    public void CoinsSplitTheirValueAGiftRequestShowsTheStarOnceAndTheStarBarStopsAtOneHundred()
    {
        Enter<GameRestaurantSceneManager>(GameSceneID.Restaurant);
        // 10 over three coins: two of 10 / 2 and the remainder 10 % 2.
        TallenorSignals.GenerateStarSingal.Dispatch(3, 10);
        EngineLoop.Run(2f);
        int[] values = Object.FindObjectsOfType<GameGoldMoveView>().Select(c => c.value).OrderBy(v => v).ToArray();
        Assert.Equal(new[] { 0, 5, 5 }, values);

        GYMSceneManager gym = Enter<GYMSceneManager>(GameSceneID.Gym);
        GoldScoreBarView bar = Object.FindObjectOfType<GoldScoreBarView>();
        TallenorSignals.GoldFlyToScoreBarFinishSignal.Dispatch(95);
        TallenorSignals.GoldFlyToScoreBarFinishSignal.Dispatch(10);
        TallenorSignals.GoldFlyToScoreBarFinishSignal.Dispatch(10);
        Assert.Equal("100/100", bar.TextScore.text);
        EngineLoop.Run(2f);
        Assert.Equal(1f, bar.Progress.GetComponent<Image>().fillAmount);
        Assert.Single(Object.FindObjectsOfType<GameFinishedStarView>());

        // A gift request opens the star once; the view stops listening after it.
        GameObject show = new GameObject("ShowGift");
        show.SetActive(false);
        show.transform.SetParent(gym.transform);
        show.AddComponent<GameShowGift>();
        show.SetActive(true);
        EngineLoop.Step();
        GameFixture.Get<GameRequestGiftSignal>().Dispatch(GameSceneID.Gym);
        GameFixture.Get<GameRequestGiftSignal>().Dispatch(GameSceneID.Gym);
        Assert.Equal(2, Object.FindObjectsOfType<GameFinishedStarView>().Length);
        Assert.Equal(1, GameData.Instance.sceneIdList.Count(id => id == GameSceneID.Gym));
    }
}
