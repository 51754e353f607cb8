/*
 * End-to-end tests that drive the game through GameFixture, advance simulated time with
 * EngineLoop.Run and EngineLoop.Step, and feed it fake input through FingerGestures gestures and
 * pointer handlers. They cover the first-time guide, the town map's star count, scrolling, place
 * zoom and entry lock, crew choice with skin colours and locks, the main scene's character tap,
 * back key and lock badges, and the story bubbles after a show. Purchases are set with
 * BillingService.MarkPaid and cleared again in finally blocks, so a failing assert does not leave
 * a product paid for the next test. Where the guide index matters, it is set on
 * GameRecordStateModel before the main scene is loaded.
 */
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Billing;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class MapAndCrewTests
{
    // The player's finger dragging across the screen, given to FingerGestures.
    static void Drag(ContinuousGesturePhase phase, float dx)
    {
        FingerGestures.Give(new DragGesture { Phase = phase, DeltaMove = new Vector2(dx, 0) });
    }

    /// <summary>
    /// Runs every pointer-down handler and then every pointer-up handler on the object with one
    /// shared event, and only then clicks it. The press animations run before the click, as they
    /// would for a real finger.
    /// </summary>
    static void Press(GameObject go)
    {
        var e = new PointerEventData(null);
        foreach (var h in go.GetComponents<IPointerDownHandler>()) h.OnPointerDown(e);
        foreach (var h in go.GetComponents<IPointerUpHandler>()) h.OnPointerUp(e);
        GameFixture.Click(go);
    }

    // Job 4: the first-time flow. The captain's chat opens the activity menu with the finger on
    // Dress; after Dress-up the finger points to the dance, and after the routine to the stage.
    [Fact]
    public void FirstTimeFlowLeadsFromTheChatThroughDressUpAndTheDanceToTheShow()
    {
        GameFixture.NewPlayer();
        TallenorStoryDialogManager story = TallenorStoryDialogManager.Instance;
        Assert.True(story.isUseMask);
        Assert.Equal("Mia", story.transform.Find("Items").GetChild(1).Find("Name").GetComponent<UnityEngine.UI.Text>().text);
        // The mask is clicked at most eight times, half a second apart, and stops as soon as the
        // story drops its mask, so a shorter story does not get extra clicks.
        for (int i = 0; i < 8 && story.isUseMask; i++) GameFixture.Click(story.transform.Find("Mask").gameObject, 0.5f);
        EngineLoop.Run(1f);
        GameObject menu = GameObject.Find("ActivityMenu");
        // The activity menu has slid in to x = 300 and the finger points at Dress. Spa keeps its
        // lock badge because nothing has been bought.
        Assert.Equal(300f, menu.transform.localPosition.x, 1);
        Assert.True(GameObject.Find("FingerTip").activeSelf);
        Assert.True(menu.transform.Find("Spa/Lock").gameObject.activeSelf);

        GameFixture.FirstDressUp();
        var record = GameFixture.Get<GameRecordStateModel>();
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal((int)GuideProcessType.Exchange1, record.curGuideIndex);
        // After Dress-up the guide moves on to Exchange1, and the finger moves to x = -242, the
        // dance entry.
        Assert.Equal(-242f, GameObject.Find("FingerTip").transform.localPosition.x, 1);
        GameFixture.EnterPlace(GameSceneID.Dance);
        // The skill with animation index 0 is pressed first and followed by 7 seconds. The other
        // five, indices 1 to 5, need only half a second each.
        Press(Object.FindObjectsOfType<DesignDanceSkillItemView>().Single(v => v.targetAnimIndex == 0).gameObject);
        EngineLoop.Run(7f);
        for (int i = 1; i < 6; i++)
        {
            Press(Object.FindObjectsOfType<DesignDanceSkillItemView>().Single(v => v.targetAnimIndex == i).gameObject);
            EngineLoop.Run(0.5f);
        }
        Press(GameObject.Find("DanceComplete"));
        // Steps at most 1200 frames until the main scene is active again, then runs 8 seconds for
        // its guide to settle. Finishing the routine earns the second star and moves the guide to
        // Exchange2.
        for (int i = 0; i < 30 * 40 && SceneManager.GetActiveScene().name != "MainScene"; i++) EngineLoop.Step();
        EngineLoop.Run(8f);
        Assert.Equal((int)GuideProcessType.Exchange2, record.curGuideIndex);
        Assert.Equal(2, record.currentStar);
        Transform finger = GameObject.Find("FingerTip").transform;
        // The finger sits exactly on the ShowStage entry, and a tap on it leads into the Show
        // scene at its stage-design step.
        Assert.Equal(finger.localPosition, GameObject.Find("ShowStage").transform.localPosition);
        GameFixture.Click(GameObject.Find("ShowStage"), 8f);
        Assert.Equal("Show", SceneManager.GetActiveScene().name);
        Assert.Equal(DanceStep.DesignStage, GameData.Instance.curDanceStep);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Job 5: after the first Dress-up the player opens the town map from the menu: Dress-up's
    // star flies to the bar, which counts it; a finger's drag scrolls within the map; a tapped place
    // zooms in and loads; the back button leads to the title.
    [Fact]
    public void TownMapCountsAFinishedPlacesStarScrollsAndZoomsIntoATappedPlace()
    {
        GameFixture.FirstDressUp();
        int stars = 0;
        GameFixture.Get<MapStarFlyFinishSignal>().AddListener(() => stars++);
        GameFixture.EnterPlace(GameSceneID.Map);
        EngineLoop.Run(3f);
        var map = Object.FindObjectOfType<GameImageMapSceneManager>();
        Assert.Equal(1, stars);
        // Unity's overloaded equality makes a destroyed object compare equal to null. The star for
        // slot 5 has been destroyed, while slot 0's star still exists but is hidden.
        Assert.True(map.mapStar[5] == null);
        Assert.False(map.mapStar[0].activeSelf);
        Assert.Equal("1 / 1", map.starText.text);
        // The entry sweep ends at the right edge; a drag scrolls, held inside the map.
        Assert.Equal(456f, map.mFingerGestureTrans.position.x, 1);
        Drag(ContinuousGesturePhase.Started, 0);
        Drag(ContinuousGesturePhase.Updated, -3000);
        // One update of -3000 moves the map only from 456 to 396, so the drag delta is not applied
        // one to one.
        Assert.Equal(396f, map.mFingerGestureTrans.position.x, 1);
        // Twenty more updates push well past the edge, but the position holds at -456, the mirror
        // of the entry's end at 456, so the scroll is held inside those two bounds.
        for (int i = 0; i < 20; i++) Drag(ContinuousGesturePhase.Updated, -3000);
        Drag(ContinuousGesturePhase.Ended, 0);
        Assert.Equal(-456f, map.mFingerGestureTrans.position.x, 1);

        GameFixture.Click(map.buttonParent.Find("Photo").gameObject);
        EngineLoop.Run(1.6f);
        // 1.6 seconds after the tap the map has zoomed to 1.5x around the Photo place at anchored
        // x = -330.7. The Photo scene is only loaded after 5 more seconds.
        Assert.Equal(1.5f, map.createPos.localScale.x, 2);
        Assert.Equal(-330.7f, map.createPos.GetComponent<RectTransform>().anchoredPosition.x, 1);
        EngineLoop.Run(5f);
        Assert.Equal(GameSceneID.Photo, GameData.Instance.CurSceneID);
        Assert.Equal("Photo", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void TownMapIgnoresInputDuringItsEntryThenItsBackButtonLeadsToTheTitle()
    {
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(GameSceneID.Map, 0f);
        // EnterPlace waits no time here, so the test steps up to 300 frames only until the map
        // manager exists. The input below then falls inside the entry sweep.
        for (int i = 0; i < 30 * 10 && Object.FindObjectOfType<GameImageMapSceneManager>() == null; i++) EngineLoop.Step();
        var map = Object.FindObjectOfType<GameImageMapSceneManager>();
        EngineLoop.Run(0.3f);
        // A place tap, the back button and a drag are all sent within the sweep. After 4 seconds
        // the scene is still Map and the sweep has still ended at x = 456, so all three were
        // ignored, and the place button accepts touches again.
        GameFixture.Click(map.buttonParent.Find("Photo").gameObject);
        GameFixture.Click(GameObject.Find("MapBack"));
        Drag(ContinuousGesturePhase.Started, 0);
        Drag(ContinuousGesturePhase.Updated, 3000);
        EngineLoop.Run(4f);
        Assert.Equal(GameSceneID.Map, GameData.Instance.CurSceneID);
        Assert.Equal(456f, map.mFingerGestureTrans.position.x, 1);
        Assert.True(map.buttonParent.Find("Photo").GetComponent<GameLoadLevelMapButtonView>().allowTouch);

        GameFixture.Click(GameObject.Find("MapBack"), 7f);
        Assert.Equal("CoverPage", SceneManager.GetActiveScene().name);
    }

    /// <summary>
    /// Takes the member-th character controller under the crew in hierarchy order and returns the
    /// material colour of each skinned renderer whose name contains "head" or "body".
    /// </summary>
    static Color[] SkinColours(GameObject crew, int member)
    {
        GameCharacterController doll = crew.GetComponentsInChildren<GameCharacterController>()[member];
        return doll.GetComponentsInChildren<SkinnedMeshRenderer>().Where(r => r.name.Contains("head") || r.name.Contains("body")).Select(r => r.material.color).ToArray();
    }

    // Job 6: from the main scene's menu; a locked crew cannot be picked; the open last crew's
    // members take the tapped skin colours on their head and body, and Select keeps the crew and
    // its colours.
    [Fact]
    public void SelectCrewBrowsesTheCrewsRecoloursAndPicksAnOpenOne()
    {
        GameFixture.NewPlayer(null);
        GameFixture.EnterPlace(GameSceneID.SelectCrew);
        var record = GameFixture.Get<GameRecordStateModel>();
        // Eleven pages hold the crews, and the camera starts on the last one at a negative x.
        Assert.Equal(11, GameObject.Find("Pages").transform.childCount);
        float last = Camera.main.transform.position.x;
        Assert.True(last < 0);

        // One crew left is a locked one: it cannot be picked.
        GameFixture.Click(GameObject.Find("LeftBtn"), 1f);
        // The expected value puts crew 9 at nine tenths of crew 10's x. If the last crew sits at x
        // = -20, one step left gives -18.
        Assert.Equal(last * 9 / 10, Camera.main.transform.position.x, 2);
        GameFixture.Click(GameObject.Find("Select"), 0.2f);
        Assert.Equal(GameSceneID.SelectCrew, GameData.Instance.CurSceneID);
        Assert.False(GameObject.Find("Select").GetComponent<TallenorNameButtonView>().enabled);

        // A drag to the right brings the open last crew back; its girl and boy take new skins.
        Drag(ContinuousGesturePhase.Started, 0);
        // Thirty updates of -1000 bring the camera back to exactly the last crew's x once the drag
        // ends and a second has run.
        for (int i = 0; i < 30; i++) Drag(ContinuousGesturePhase.Updated, -1000);
        Drag(ContinuousGesturePhase.Ended, 0);
        EngineLoop.Run(1f);
        Assert.Equal(last, Camera.main.transform.position.x, 2);
        GameObject crew = GameObject.Find("Crew10");
        Assert.Equal(new[] { 2, 2 }, new[] { SkinColours(crew, 0).Length, SkinColours(crew, 1).Length });
        GameFixture.Click(GameObject.Find("color3_L"));
        GameFixture.Click(GameObject.Find("color2_R"));
        Assert.True(GameObject.Find("SkinBar_L").transform.Find("color3_L/Mark").gameObject.activeSelf);
        // Both members of Crew10 have two head or body renderers. Button names do not match the
        // stored indices: color3_L gives colour index 5 to member 0 and color2_R gives index 2 to
        // member 1.
        Assert.All(SkinColours(crew, 0), c => Assert.Equal(GameData.Instance.GetColorByIndex(5), c));
        Assert.All(SkinColours(crew, 1), c => Assert.Equal(GameData.Instance.GetColorByIndex(2), c));

        GameFixture.Click(GameObject.Find("Select"), 0.2f);
        Assert.Equal(10, record.curCrewGroupIndex);
        // Select stores the crew index and the skin indices in member order, left then right, and
        // returns to the main scene.
        Assert.Equal(new List<int> { 5, 2 }, record.curCrewSkinColorIndex);
        Assert.Equal(GameSceneID.MainScene, GameData.Instance.CurSceneID);
        Assert.Empty(EngineLoop.Exceptions);
    }

    static void TapCharacter()
    {
        // The tap aims 0.6 world units above the character's transform origin, projected to screen
        // space with the main camera.
        Vector3 body = GameFixture.Get<GamePlayerDressController>().mCharacterTrans.position + Vector3.up * 0.6f;
        FingerGestures.Give(new TapGesture { Position = Camera.main.WorldToScreenPoint(body) });
        EngineLoop.Run(0.5f);
    }

    [Fact]
    public void MainSceneCharacterTapBackKeyAndLockBadgesFollowTheGuideAndPurchases()
    {
        // The purchase is marked before Boot, so the menu built on load already sees Photo as
        // bought.
        BillingService.MarkPaid("Photo");
        try
        {
            GameFixture.Boot();
            var record = GameFixture.Get<GameRecordStateModel>();
            var back = (BackButtonService)GameFixture.Get<IBackButtonService>();
            record.curGuideIndex = (int)GuideProcessType.Exchange2;
            var main = GameFixture.Load<GameMainSceneManager>("MainScene", 2f);
            GameObject menu = main.transform.Find("MainUI/ActivityMenu").gameObject;
            // Up to Exchange2 the character is not a button and the back key is swallowed.
            TapCharacter();
            Assert.False(menu.activeSelf);
            Assert.True(back.PressBack());
            EngineLoop.Run(2f);
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);

            // From CheckRegisterNotify on, the same tap opens the activity menu.
            record.curGuideIndex = (int)GuideProcessType.CheckRegisterNotify;
            TapCharacter();
            Assert.True(menu.activeSelf);
            // The bought place lost its lock badge; the others keep theirs.
            Assert.False(menu.transform.Find("Photo/Lock").gameObject.activeSelf);
            Assert.True(menu.transform.Find("Clinic/Lock").gameObject.activeSelf);
            // Back closes the open menu rather than leaving.
            Assert.True(back.PressBack());
            EngineLoop.Run(0.5f);
            Assert.False(menu.activeSelf);
            Assert.Equal(GameSceneID.CoverPage, GameData.Instance.CurSceneID);
        }
        finally
        {
            // Cleared in finally because paid state outlives this test.
            BillingService.MarkPaid("Photo", false);
        }
    }

    [Fact]
    public void SecondTutorialStepGreysTheDressEntryAndBackGoesOnToDance()
    {
        GameFixture.Boot();
        // Set before the main scene loads, so the scene opens at the second guide step. Its menu
        // is open, the Dress entry is grey and the finger points at x = -242.
        GameFixture.Get<GameRecordStateModel>().curGuideIndex = (int)GuideProcessType.Exchange1;
        var main = GameFixture.Load<GameMainSceneManager>("MainScene", 3f);
        Transform menu = main.transform.Find("MainUI/ActivityMenu");
        Assert.True(menu.gameObject.activeSelf);
        Assert.Equal(Color.gray, menu.Find("Dress").GetComponent<UnityEngine.UI.Image>().color);
        Assert.Equal(-242f, main.transform.Find("MainUI/FingerTip").localPosition.x, 1);
        // The captain speaks without a mask; the top bar stays hidden through the tutorial.
        Assert.Equal(1, TallenorStoryDialogManager.Instance.transform.Find("Items").childCount);
        Assert.False(TallenorStoryDialogManager.Instance.isUseMask);
        Assert.False(main.transform.Find("MainUI/TopBar").gameObject.activeSelf);
        // The back key is consumed and switches the current scene id to Dance at once, with no
        // time run.
        Assert.True(((BackButtonService)GameFixture.Get<IBackButtonService>()).PressBack());
        Assert.Equal(GameSceneID.Dance, GameData.Instance.CurSceneID);
    }

    [Fact]
    public void SecondShowStoryWaitsForTheRankThenItsButtonSendsToTheGym()
    {
        GameFixture.Boot();
        var record = GameFixture.Get<GameRecordStateModel>();
        // The guide index, the show count and Show as the last scene together make the main scene
        // start its second story, which records its key.
        record.curGuideIndex = (int)GuideProcessType.GotoKJAnimation;
        record.ShowCompleteTimes = (int)CharacterShowType.Basketball;
        GameData.Instance.lastSceneId = GameSceneID.Show;
        GameFixture.Load<GameMainSceneManager>("MainScene", 2f);
        Transform bubbles = TallenorStoryDialogManager.Instance.transform.Find("Items");
        Assert.True(record.HasKey("MainScene_Story2"));
        // No bubble shows while the rank table is open. Closing it with the back key lets two
        // bubbles appear a second later.
        Assert.Equal(0, bubbles.childCount);
        // The rank table is open; the back key closes it.
        Assert.True(GameFixture.Get<BackButtonService>().PressBack());
        EngineLoop.Run(1f);
        Assert.Equal(2, bubbles.childCount);
        // Mask closes advance the story, at most twelve times, until one bubble is left.
        for (int i = 0; i < 12 && bubbles.childCount != 1; i++)
        {
            TallenorStoryDialogManager.Instance.OnMaskClose();
            EngineLoop.Run(0.5f);
        }
        // The captain's last line waits for its button, which sends the player to the gym.
        TallenorStoryDialogManager.Instance.OnMaskClose();
        EngineLoop.Run(0.5f);
        Assert.Equal(1, bubbles.childCount);
        GameFixture.Click(bubbles.GetChild(0).Find("Button").gameObject);
        EngineLoop.Run(0.5f);
        Assert.Equal(GameSceneID.Gym, GameData.Instance.CurSceneID);
        // Its button leads to the gym and records the phone as the way the scene was entered.
        Assert.Equal(EnteySceneClickType.From_Phone_Click, GameData.Instance.ClickEnteySceneType);
    }

    [Fact]
    public void MapLabelsShowTheCrewHeadAndDimBoughtItems()
    {
        BillingService.MarkPaid("Spa");
        try
        {
            GameFixture.Boot();
            // The role is set before the main scene loads, and the map's head image then shows
            // that role's head sprite.
            GameData.Instance.curRole = GameCharacterTypes.Kelly;
            GameFixture.Load<GameMainSceneManager>("MainScene", 1f);
            Assert.Equal("head_Kelly", Object.FindObjectOfType<GameMapCharacterChooseView>().GetComponent<UnityEngine.UI.Image>().overrideSprite.name);

            // A 3D item whose product is bought is shown at half its colour.
            GameObject item = new GameObject("SpaSign");
            // The object stays inactive until its product id is set, so the lock view first runs
            // with Spa already in place.
            item.SetActive(false);
            item.AddComponent<MeshRenderer>().sharedMaterial.color = new Color(0.8f, 0.6f, 0.4f, 1f);
            item.AddComponent<MapSceneLockView>().gameProductId = GameProductId.Spa;
            item.SetActive(true);
            EngineLoop.Step();
            Color c = item.GetComponent<MeshRenderer>().material.color;
            // A bought product halves the colour channels: 0.8 becomes 0.4 and 0.4 becomes 0.2,
            // while alpha stays at 1.
            Assert.Equal(0.4f, c.r, 3);
            Assert.Equal(0.2f, c.b, 3);
            Assert.Equal(1f, c.a, 3);
        }
        finally
        {
            BillingService.MarkPaid("Spa", false);
        }
    }

    [Fact]
    public void LockedCrewOpensTheStoreAndOnlyABoughtUnlockLetsItBePicked()
    {
        try
        {
            GameFixture.NewPlayer();
            GameFixture.EnterPlace(GameSceneID.SelectCrew, 10f);
            GameFixture.Click(GameObject.Find("LeftBtn"), 1f);
            // One step left shows crew 9, and its ground badge is found by crewIndex.
            CrewGroundControl badge = System.Array.Find(Object.FindObjectsOfType<CrewGroundControl>(), b => b.crewIndex == 9);
            Assert.True(badge.lockObj.activeSelf);
            GameFixture.Click(badge.gameObject);
            Assert.True(GameFixture.Get<IModalityManager>().IsModalPresent);
            Assert.Equal(TallenorStoreType.Mini, GameData.Instance.curTallenorStoreType);
            // Closing the store unpaid changes nothing; paid, the crew opens.
            TallenorSignals.StorePopupCloseSignal.Dispatch();
            Assert.True(badge.lockObj.activeSelf);
            // The badge reads the purchase again only when the store-close signal comes. The first
            // dispatch, still unpaid, keeps the lock, and the dispatch after AllItems is marked
            // paid removes it and enables Select.
            BillingService.MarkPaid("AllItems");
            TallenorSignals.StorePopupCloseSignal.Dispatch();
            Assert.False(badge.lockObj.activeSelf);
            Assert.True(GameObject.Find("Select").GetComponent<TallenorNameButtonView>().enabled);
            GameFixture.Click(GameObject.Find("Select"));
            Assert.Equal(9, GameFixture.Get<GameRecordStateModel>().curCrewGroupIndex);
        }
        finally
        {
            BillingService.MarkPaid("AllItems", false);
        }
    }
}
