/*
 * Plays the gym rhythm game, the restaurant feeding scene and a Dress-up coin check end to end on
 * top of GameFixture. Tests send synthetic pointer events straight to view handlers and step the
 * engine loop one frame at a time. Each step they poll the scene (rings in the perfect band,
 * animator states, coins to click) until a finished-star view appears or a step cap runs out, so a
 * stuck scene fails rather than hangs. Totals the test builds itself, such as points and tapped
 * rings, are then compared with GameData and the record model, and most tests end by expecting no
 * exceptions from the loop.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class GymRestaurantGiftTests
{
    /// <summary>
    /// Builds a fresh event on the current event system for each handler call; callers that need a
    /// screen position set it themselves.
    /// </summary>
    static PointerEventData Pointer() { return new PointerEventData(EventSystem.current); }

    // A new player taps the place in the main scene's activity menu.
    static T Enter<T>(GameSceneID scene) where T : Component
    {
        // NewPlayer is given no folder, so each test starts on a new empty data folder with no
        // saved progress.
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(scene);
        // Returns the first T in the place's loaded scene, or null if none is found.
        return Object.FindObjectOfType<T>();
    }

    // Enters the gym from the main scene's menu, picks the grade in its popup and closes the
    // description, which starts the countdown.
    static GYMSceneManager StartGym(GYMGrade grade, bool loseFocus = false)
    {
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(GameSceneID.Gym);
        GYMSceneManager gym = Object.FindObjectOfType<GYMSceneManager>();
        // The grade button is released with pointer-up rather than clicked; the next assertion
        // expects the grade popup to be gone after half a second.
        Object.FindObjectsOfType<GymGradeBtnView>().First(b => b.grade == grade).OnPointerUp(Pointer());
        EngineLoop.Run(0.5f);
        Assert.Empty(Object.FindObjectsOfType<GymGradeBtnView>());
        // With loseFocus, focus is dropped and restored while the description is still open,
        // before play begins.
        if (loseFocus)
        {
            EngineLoop.Focus(false);
            EngineLoop.Focus(true);
        }
        // The close button is matched by its selfButtonName, not its GameObject name.
        Object.FindObjectsOfType<TallenorUIButtonView>().First(b => b.selfButtonName == "GymDescCloseButton").OnPointerClick(Pointer());
        // The manager was found before the grade was picked and is the same object that runs play.
        return gym;
    }

    // Taps each ring not tapped yet once its background has shrunk into the perfect band.
    static int TapRings(HashSet<GameObject> tapped)
    {
        // Points mirror the expected score: 50 for a ring under a GYMDanceSceneDoubleButton,
        // otherwise 80. The sum is checked against GYMScoreNum.
        int points = 0;
        foreach (EventTriggerListener button in Object.FindObjectsOfType<EventTriggerListener>())
        {
            // The sibling background's x scale decides the band, 0.4 to 0.6 inclusive: 0.5 is
            // tapped, while 0.65 and 0.35 are skipped.
            float ring = button.transform.parent.Find("Image - Button - BG").localScale.x;
            // Add runs only after the band check passes, so a ring is recorded the first time it
            // is in the band. A ring already in the set is skipped, so each ring scores at most
            // once across calls.
            if (ring > 0.6f || ring < 0.4f || !tapped.Add(button.gameObject)) continue;
            button.OnPointerDown(Pointer());
            points += button.GetComponentInParent<GYMDanceSceneDoubleButton>() != null ? 50 : 80;
        }
        return points;
    }

    /// <summary>
    /// The character's Animator is fetched through the dress controller bound in the root context;
    /// tests call this every step because its state keeps changing.
    /// </summary>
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
        // Rings are tapped on every step as they reach the band, for at most 30 * 120 steps or
        // until the finished star appears.
        for (int i = 0; i < 30 * 120 && Object.FindObjectOfType<GameFinishedStarView>() == null; i++)
        {
            EngineLoop.Step();
            points += TapRings(tapped);
            // Balance only counts once the jump game component is gone, and rotate once the
            // balance component is gone, so both flags show that the stages ran in order.
            balance |= gym.GetComponent<GYMJumpGame>() == null && Character().GetCurrentAnimatorStateInfo(0).IsName("gym_balance_ing");
            rotate |= gym.GetComponent<GYMBalanceGame>() == null && Character().GetCurrentAnimatorStateInfo(0).IsName("gym_rotate_start");
        }
        Assert.True(balance && rotate);
        Assert.NotNull(Object.FindObjectOfType<GameFinishedStarView>());
        // Every tap landed in the band and none was missed, so the perfect count and the best
        // combo both equal the number of rings tapped.
        Assert.Equal(points, data.GYMScoreNum);
        Assert.Equal(tapped.Count, data.GYMPerfectNum);
        Assert.Equal(tapped.Count, data.GYMMaxCombooNum);
        EngineLoop.Run(3f);
        // Three seconds later the rotate component is removed as well and the character is in its
        // win state.
        Assert.Null(gym.GetComponent<GYMRotateGame>());
        Assert.True(Character().GetCurrentAnimatorStateInfo(0).IsName("gym_rotate_win"));

        // The result shows the best combo, the score and the perfect taps; the gym is finished
        // once; Yes goes on.
        GYMResultView result = Object.FindObjectOfType<GYMResultView>();
        // Best combo and perfect count are both tapped.Count, so txtTime and txtCal must show the
        // same number.
        Assert.Equal(tapped.Count.ToString(), result.txtTime.text);
        Assert.Equal(points.ToString(), result.txtScore.text);
        Assert.Equal(tapped.Count.ToString(), result.txtCal.text);
        // The completed list holds only the gym, so finishing the game marked it exactly once.
        Assert.Equal(new[] { GameSceneID.Gym }, data.CompleteSceneData);
        // The Next button pops in, and while the guide runs an arrow blinks beside it.
        for (int i = 0; i < 30 * 10 && Object.FindObjectOfType<NextGuideControl>() == null; i++) EngineLoop.Step();
        Image arrow = Object.FindObjectOfType<NextGuideControl>().GetComponent<Image>();
        var blinks = new HashSet<bool>();
        // The arrow's enabled flag is sampled over 45 steps; two distinct values means it was seen
        // both on and off.
        for (int i = 0; i < 45; i++)
        {
            EngineLoop.Step();
            blinks.Add(arrow.enabled);
        }
        Assert.Equal(2, blinks.Count);
        // Tap returns true only if the named button was found; Yes leads on to the clinic.
        Assert.True(Scenes.Tap("GYMResultYesBtn"));
        Assert.Equal(GameSceneID.Clinic, data.CurSceneID);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void RestaurantFoodsDraggedOntoTheTableAreEatenAndTheirCoinsFillTheBar()
    {
        GameRestaurantSceneManager restaurant = Enter<GameRestaurantSceneManager>(GameSceneID.Restaurant);
        Camera ui = GameObject.Find("Camera_UI").GetComponent<Camera>();
        // The table's world position is projected through the UI camera, giving the screen point
        // that drag events need to land on the table collider.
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

        // The count is read before eating so that an increase of exactly one can be checked.
        int times = record.restaurantSceneTimes;
        var eaten = new List<string>();
        bool won = false;
        GameFinishedStarView star = null;
        ProgressBarControl stars = null;
        foreach (GameRestaurantDragItemView food in foods)
        {
            // Pointer-down and a drag at the table point drop the food and hide its image. The
            // loop then waits until the image shows again.
            PointerEventData drag = Pointer();
            drag.position = table;
            food.OnPointerDown(drag);
            food.OnDrag(drag);
            Assert.False(food.GetComponent<Image>().enabled);
            for (int i = 0; i < 30 * 20 && !food.GetComponent<Image>().enabled; i++)
            {
                EngineLoop.Step();
                AnimatorClipInfo[] clip = Character().GetCurrentAnimatorClipInfo(0);
                // Each distinct clip name the character plays is kept, so the list tells which
                // eating animations ran.
                if (clip.Length > 0 && !eaten.Contains(clip[0].clip.name)) eaten.Add(clip[0].clip.name);
                // Every coin on screen is clicked each step so that coins reach the bar without
                // waiting.
                foreach (GameRestaurantGoldMoveView coin in Object.FindObjectsOfType<GameRestaurantGoldMoveView>()) coin.OnPointerClick(Pointer());
            }
        }
        // A fixed 30 * 10 steps after the last food. The win flag stays set once seen, and the
        // star and the progress bar are captured on first sight because the star closes later.
        for (int i = 0; i < 30 * 10; i++)
        {
            EngineLoop.Step();
            won |= Character().GetCurrentAnimatorStateInfo(0).IsName("Win");
            star = star ?? Object.FindObjectOfType<GameFinishedStarView>();
            stars = stars ?? Object.FindObjectOfType<ProgressBarControl>();
        }
        Assert.True(restaurant.ItemCompleteState.Values.All(v => v));
        Assert.Contains("restaurant_hamburger", eaten);
        Assert.Contains("restaurant_coffee", eaten);
        Assert.True(won);
        Assert.Equal(100f, GameData.Instance.GetSceneValue(GameSceneID.Restaurant));
        Assert.Equal(times + 1, record.restaurantSceneTimes);
        // The full bar's gift gives the finished star, which flies into the crew's star bar with no
        // skill icon, closes, and marks the place for the map's star.
        EngineLoop.Run(5f);
        Assert.Equal(1, record.currentStar);
        Assert.False(star.flyStarUI.activeSelf);
        // With one star the crew bar's fill is 1 / maxStar; for example, a maxStar of 5 gives 0.2.
        Assert.Equal(1f / record.maxStar, stars.fillImage.fillAmount);
        Assert.Null(Object.FindObjectOfType<GameFinishedStarView>());
        Assert.Contains(GameSceneID.Restaurant, GameData.Instance.sceneIdList);
        Assert.Empty(EngineLoop.Exceptions);
    }

    [Fact]
    public void GymMissResetsTheComboThreeMissesDropTheJumperAndPauseStopsTime()
    {
        GYMSceneManager gym = StartGym(GYMGrade.Easy, true);
        GameData data = GameData.Instance;
        var tapped = new HashSet<GameObject>();
        // Steps until the first ring has been tapped; after that no more taps are made.
        for (int i = 0; i < 30 * 10 && tapped.Count == 0; i++)
        {
            EngineLoop.Step();
            TapRings(tapped);
        }
        // One more step lets the combo register that tap.
        EngineLoop.Step();
        Assert.Equal(1, data.GYMCombooNum);
        bool dropped = false;
        // With no further taps, rings are missed until the character enters the drop state; by
        // then the combo is 0 and ring creation is off.
        for (int i = 0; i < 30 * 20 && !dropped; i++)
        {
            EngineLoop.Step();
            dropped = Character().GetCurrentAnimatorStateInfo(0).IsName("gym_jump_drop");
        }
        Assert.True(dropped);
        Assert.Equal(0, data.GYMCombooNum);
        Assert.False(data.isCanCreateGymBtn);
        // Within 3.5 seconds ring creation is back on and the jump loop resumes.
        EngineLoop.Run(3.5f);
        Assert.True(data.isCanCreateGymBtn);
        Assert.True(Character().GetCurrentAnimatorStateInfo(0).IsName("gym_jump_ing"));

        // Focus was lost before the start; in play the back key pauses and resumes the game.
        BackButtonService back = GameFixture.Get<BackButtonService>();
        // Each back press toggles the pause panel, first on and then off.
        back.PressBack();
        Assert.True(gym.pausePanel.activeSelf);
        back.PressBack();
        Assert.False(gym.pausePanel.activeSelf);
        // The pause button stops time with a timeScale of 0. A step is taken while paused, then
        // play restores a timeScale of 1.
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
        // Clearing isNeverLock and dispatching the refresh signal make the cake show as locked,
        // with no free option.
        cake.isNeverLock = false;
        TallenorSignals.refreshButtonRvSignal.Dispatch();
        Assert.True(cake.mLockedObj.activeSelf);
        Assert.False(cake.mGetFreeObj.activeSelf);
        // Clicking a locked food opens the store view.
        cake.OnPointerClick(Pointer());
        Assert.NotNull(Object.FindObjectOfType<GameStoreCloseFlurryView>());
        PointerEventData drag = Pointer();
        drag.position = GameObject.Find("Camera_UI").GetComponent<Camera>().WorldToScreenPoint(GameObject.Find("TableCollider").transform.position);
        // A drag onto the table without a pointer-down leaves the cake's image showing, and three
        // seconds later the item is still not complete.
        cake.OnDrag(drag);
        EngineLoop.Run(3f);
        Assert.True(cake.GetComponent<Image>().enabled);
        Assert.False(restaurant.ItemCompleteState[GameRestaurantItemId.Cake]);
    }

    // Job 22: Dress-up's coins share an item's value, fly into the star bar, which stops at 100
    // and gives the scene's star; then Next pops in.
    [Fact]
    public void DressUpCoinsSplitTheirValueFillTheStarBarAndItsStarBringsNext()
    {
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(GameSceneID.Dress);
        var record = GameFixture.Get<GameRecordStateModel>();
        GameFixture.Wear("top_002_1");
        // The 1.5 seconds let the first wear's coins spawn before their values are read.
        EngineLoop.Run(1.5f);
        // A first wear's 35 over three coins: two of 35 / 2 and the remainder 35 % 2.
        Assert.Equal(new[] { 1, 17, 17 }, Object.FindObjectsOfType<GameGoldMoveView>().Select(c => c.value).OrderBy(v => v));
        GameFixture.Wear("skirts_003_1", "shoes_002_1");
        GoldScoreBarView bar = Object.FindObjectOfType<GoldScoreBarView>();
        // Waits up to 30 * 15 steps for the star. By then every coin has flown, none is left, and
        // the guide has moved on to Exchange1.
        for (int i = 0; i < 30 * 15 && Object.FindObjectOfType<GameFinishedStarView>() == null; i++) EngineLoop.Step();
        Assert.Empty(Object.FindObjectsOfType<GameGoldMoveView>());
        Assert.Equal("100/100", bar.TextScore.text);
        Assert.Equal(1, record.currentStar);
        Assert.Equal((int)GuideProcessType.Exchange1, record.curGuideIndex);
        // After 8 more seconds the star view has closed and Next is tappable; it leads back to the
        // main scene.
        EngineLoop.Run(8f);
        Assert.Null(Object.FindObjectOfType<GameFinishedStarView>());
        Assert.True(Scenes.Tap("NextButton"));
        EngineLoop.Run(7f);
        Assert.Equal(GameSceneID.MainScene, GameData.Instance.CurSceneID);
        Assert.Empty(EngineLoop.Exceptions);
    }
}
