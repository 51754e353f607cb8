using System.Globalization;
using System.Linq;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

public class SalonSpaMakeupClinicTests
{
    static PointerEventData At(Vector3 world)
    {
        Camera cam = GameObject.Find("Camera_UI").GetComponent<Camera>();
        return new PointerEventData(null) { position = cam.WorldToScreenPoint(world) };
    }

    static T Named<T>(string name) where T : Component
    {
        return Object.FindObjectsOfType<T>().First(c => c.name == name);
    }

    // A new player taps the place in the main scene's activity menu.
    static void Enter(GameSceneID scene, float seconds = 5f)
    {
        GameFixture.NewPlayer();
        GameFixture.EnterPlace(scene, 5f + seconds);
        Assert.Equal(scene.GetSceneName(), SceneManager.GetActiveScene().name);
    }

    // A paid scene bought by the test's own call, entered and played, then unbought again.
    static void EnterPaid(GameSceneID scene, GameProductId product, System.Action play)
    {
        TabTale.Billing.BillingService.MarkPaid(product.ToString());
        try
        {
            Enter(scene);
            play();
        }
        finally
        {
            TabTale.Billing.BillingService.MarkPaid(product.ToString(), false);
        }
    }

    // A clinic tool taken from the tray, dragged onto the point and let go.
    static void UseTool(GameClinicItemId id, Vector3 point)
    {
        GameClinicItemView tool = Object.FindObjectsOfType<GameClinicItemView>().First(v => v.itemId == id);
        tool.OnPointerDown(At(Vector3.zero));
        tool.OnBeginDrag(At(Vector3.zero));
        tool.OnDrag(At(point));
        tool.OnEndDrag(At(point));
        tool.OnPointerUp(At(point));
    }

    // The X-ray machine dragged over the broken bone it shows; returns that bone's game.
    static GameObject XRay(GameClinicMeachinView machine)
    {
        machine.OnBeginDrag(At(Vector3.zero));
        int broken = System.Array.FindIndex(machine.boneColliders, b => b.activeSelf);
        machine.OnDrag(At(machine.boneColliders[broken].transform.position + new Vector3(0.7f, -0.7f, 0)));
        EngineLoop.Run(1.5f);
        return machine.bones[broken];
    }

    [Fact]
    public void ClinicToolsAndBoneGameTreatTheFiveSpotsAndTheFinishPanelChecksThem()
    {
        EnterPaid(GameSceneID.Clinic, GameProductId.Clinic, () =>
        {
            GameData data = GameData.Instance;
            int stars = 0;
            System.Action<int, int> count = (n, v) => stars++;
            TallenorSignals.GenerateStarSingal.AddListener(count);
            GameClinicItemView injector = Object.FindObjectsOfType<GameClinicItemView>().First(v => v.itemId == GameClinicItemId.Injector);
            GameClinicSickItemView arm = Named<GameClinicSickItemView>("spot_Injector");

            // Each tool treats its spot; the patient reacts and the tool goes back marked complete.
            injector.OnPointerDown(At(Vector3.zero));
            Assert.True(arm.tipObj.activeSelf);
            injector.OnBeginDrag(At(Vector3.zero));
            injector.OnDrag(At(new Vector3(-5f, -1f, 0)));
            Assert.False(data.GetClinicItemState(GameClinicItemId.Injector));
            injector.OnDrag(At(arm.transform.position));
            injector.OnEndDrag(null);
            Assert.True(data.GetClinicItemState(GameClinicItemId.Injector));
            Assert.False(arm.tipObj.activeSelf);
            EngineLoop.Run(1.6f);
            Assert.Equal(0f, injector.TargetGameObject.transform.Find("bar").GetComponent<UnityEngine.UI.Image>().fillAmount);
            Assert.True(arm.transform.parent.GetComponent<Animation>().isPlaying);
            EngineLoop.Run(2f);
            Assert.True(injector.mCompleteObj.activeSelf);
            Assert.False(injector.TargetGameObject.activeSelf);
            foreach (GameClinicItemId id in new[] { GameClinicItemId.Termomete, GameClinicItemId.Stethoscope, GameClinicItemId.Pill })
            {
                UseTool(id, Named<GameClinicSickItemView>("spot_" + id).transform.position);
                EngineLoop.Run(3.5f);
            }

            // The X-ray machine finds a broken bone and opens its bone game; five pieces mend it.
            GameClinicMeachinView machine = Object.FindObjectOfType<GameClinicMeachinView>();
            GameObject bone = XRay(machine);
            Assert.True(bone.activeSelf);
            foreach (GameClinicPieceDragItemView piece in bone.GetComponentsInChildren<GameClinicPieceDragItemView>())
            {
                piece.OnPointerDown(At(Vector3.zero));
                piece.OnDrag(At(piece.targetTrans.position));
                Assert.Equal(piece.tarPos, piece.transform.localPosition);
            }
            EngineLoop.Run(1.5f);
            Assert.False(bone.activeSelf);
            Assert.True(machine.mCompleteObj.activeSelf);

            // With the five treated, each gave stars and the finish panel checks them all;
            // closing it goes back to the main scene.
            GameObject finish = GameObject.Find("Clinic").transform.Find("FinishPanel").gameObject;
            Assert.False(finish.activeSelf);
            EngineLoop.Run(3.5f);
            TallenorSignals.GenerateStarSingal.RemoveListener(count);
            Assert.Equal(5, stars);
            Assert.True(finish.activeSelf);
            Assert.All(finish.transform.Cast<Transform>().Where(c => c.name.StartsWith("check_")), c => Assert.True(c.gameObject.activeSelf));
            finish.GetComponentInChildren<GameClinicCloseFinishPanelView>().OnPointerClick(null);
            Assert.False(finish.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal(GameSceneID.MainScene, data.CurSceneID);
        });
    }

    [Fact]
    public void ClinicTrayHandTipHeartMonitorBackKeyAndHomeButtonFollowThePlayer()
    {
        EnterPaid(GameSceneID.Clinic, GameProductId.Clinic, () =>
        {
            // The tray has come up, and a click leaves it up; a hand points at a sore spot.
            GameLeanTweenPositionView tray = Object.FindObjectOfType<GameLeanTweenPositionView>();
            Assert.Equal(tray.targetPosition, tray.target.transform.localPosition);
            tray.OnPointerClick(null);
            EngineLoop.Run(0.5f);
            Assert.Equal(tray.targetPosition, tray.target.transform.localPosition);
            Transform hand = Object.FindObjectOfType<GameHandTipView>().handTip;
            Assert.True(hand.gameObject.activeSelf);
            Assert.Contains(Object.FindObjectsOfType<GameClinicSickItemView>(), s => s.transform.position == hand.position);

            // Taking the stethoscope hides the hand; on the chest it shows the heart beat.
            GameClinicItemView stethoscope = Object.FindObjectsOfType<GameClinicItemView>().First(v => v.itemId == GameClinicItemId.Stethoscope);
            stethoscope.OnPointerDown(At(Vector3.zero));
            Assert.False(hand.gameObject.activeSelf);
            stethoscope.OnBeginDrag(At(Vector3.zero));
            stethoscope.OnDrag(At(Named<GameClinicSickItemView>("spot_Stethoscope").transform.position));
            GameClinicHeartBeatEffectView monitor = Object.FindObjectOfType<GameClinicHeartBeatEffectView>();
            EngineLoop.Run(3.5f);
            Assert.All(monitor.hearts, h => Assert.Equal(Vector3.one, h.transform.localScale));

            // The back key closes an open bone game, dropping its progress.
            GameClinicMeachinView machine = Object.FindObjectOfType<GameClinicMeachinView>();
            Assert.False(machine.HandleBackButtonPress());
            GameObject bone = XRay(machine);
            bone.GetComponentInChildren<GameClinicPieceDragItemView>().OnDrag(At(bone.transform.Find("slot1").position));
            Assert.True(machine.HandleBackButtonPress());
            EngineLoop.Run(1f);
            Assert.False(bone.activeSelf);
            Assert.False(machine.mCompleteObj.activeSelf);
            Assert.False(GameData.Instance.GetClinicItemState(GameClinicItemId.Perspective));

            // The Home button leaves the clinic.
            Assert.True(Scenes.Tap("HomeButton"));
            EngineLoop.Run(5f);
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        });
    }

    static GameObject Step(int index)
    {
        return Object.FindObjectOfType<GameHairSalonSceneManager>().SalonGameObjects[index];
    }

    [Fact]
    public void HairSalonWashesDriesDyesCombsCombsOutTheGermsAndDecoratesTheHair()
    {
        Enter(GameSceneID.HairSalon, 2f);
        GameHairSalonSceneManager salon = Object.FindObjectOfType<GameHairSalonSceneManager>();
        int stars = 0;
        System.Action<int, int> count = (n, v) => stars++;
        TallenorSignals.GenerateStarSingal.AddListener(count);
        GameCharacterController girl = GameFixture.Get<GamePlayerDressController>().mCharacterController;
        System.Func<AssetCategoryType, TallenorAssetData> worn = girl.GetDressupStatusRef;
        GameObject drop = ((Transform)Scenes.GetField(salon, "dropObj")).gameObject;
        Assert.False(drop.activeSelf);
        Assert.Equal(0f, salon.allItemGrid.transform.localPosition.x);

        // Shampoo: foam rises where the bottle passes over the hair.
        GameSalonShampooItemView shampoo = Object.FindObjectOfType<GameSalonShampooItemView>();
        shampoo.OnBeginDrag(At(Vector3.zero));
        foreach (Transform spot in shampoo.FoamParent.transform) shampoo.OnDrag(At(spot.position));
        Assert.True(drop.activeSelf);
        EngineLoop.Run(5f);
        Assert.True(Step(1).activeSelf);

        // Shower: rinsing every foam starts the drops.
        GameSalonShowerItemView shower = Object.FindObjectOfType<GameSalonShowerItemView>();
        shower.OnPointerDown(At(Vector3.zero));
        foreach (Transform f in shower.FoamParent.transform) shower.OnDrag(At(f.position));
        bool dropping = false;
        for (int i = 0; i < 30 * 5; i++)
        {
            EngineLoop.Step();
            dropping |= Object.FindObjectsOfType<UnityEngine.UI.Image>().Any(image => image.name == "Water(Clone)");
        }
        Assert.True(Step(2).activeSelf);
        Assert.True(dropping);

        // Drier: blowing over the drops dries them away.
        GameSalonDrierItemView drier = Object.FindObjectOfType<GameSalonDrierItemView>();
        drier.OnPointerDown(At(Vector3.zero));
        Vector3 wet = drier.waterParent.GetChild(3).position;
        for (int i = 0; i < 110; i++) drier.OnDrag(At(wet));
        EngineLoop.Step();
        Assert.True(drop == null);
        EngineLoop.Run(5f);
        Assert.True(Step(3).activeSelf);

        // Dried, the doll turns by a drag across her.
        Vector2 face = new Vector2(Screen.width / 2f, Screen.height / 2f);
        FingerGestures.Give(new DragGesture { Phase = ContinuousGesturePhase.Started, Position = face, DeltaMove = new Vector2(10, 0) });
        FingerGestures.Give(new DragGesture { Phase = ContinuousGesturePhase.Updated, Position = face, DeltaMove = new Vector2(40, 0) });
        Assert.Equal(340f, girl.transform.eulerAngles.y, 1);

        // Dye: the item panel has slid in with its grids back in their scroll views; a bottle of
        // each colour, and brushing the head with the blue one turns the hair blue. The device
        // writes decimals with a comma.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo comma = (CultureInfo)CultureInfo.InvariantCulture.Clone();
        comma.NumberFormat.NumberDecimalSeparator = ",";
        comma.NumberFormat.NumberGroupSeparator = ".";
        CultureInfo.CurrentCulture = comma;
        Assert.Equal(-227f, salon.allItemGrid.transform.localPosition.x, 1);
        Assert.All(new[] { salon.mColorGrid, salon.mHairTypeGrid, salon.mHeadDressGrid }, g => Assert.Equal(0f, g.transform.localPosition.y, 1));
        GameSalonDyeItemView[] dyes = Object.FindObjectsOfType<GameSalonDyeItemView>();
        Assert.Equal(10, dyes.Select(d => d.hairColor).Distinct().Count());
        GameSalonDyeItemView blue = dyes.First(d => d.hairColor == AssetColorType.Color_Blue);
        blue.OnBeginDrag(At(Vector3.zero));
        for (int i = 0; i < 200; i++) blue.OnDrag(At(blue.mCollider.transform.position));
        Color dyed = GameFixture.Get<GamePlayerDressController>().GetTargetColorByColorType(AssetColorType.Color_Blue);
        Assert.Equal(dyed, worn(AssetCategoryType.HairSalon_Hair).targetMats[0].GetColor("_Discolor"));
        EngineLoop.Run(5f);
        Assert.True(Step(4).activeSelf);

        // Style: after a tap on the third hair colour, a tap on a style in the grid puts it on in
        // that colour; combing gives the comb's style, still in that colour and blue.
        GameFixture.Click(Object.FindObjectsOfType<GameSalonItemView>().First(v => v.type == SalonItemType.Color && v.itemData.colorIndex == 3).gameObject, 1f);
        GameSalonItemView style = Object.FindObjectsOfType<GameSalonItemView>().First(v => v.type == SalonItemType.HairType && v.itemData.modelName == "hair_003");
        GameFixture.Click(style.gameObject, 1f);
        Assert.Equal("hair_003_3", worn(AssetCategoryType.HairSalon_Hair).targetAssetId);
        Assert.True(style.mSelectObj.activeSelf);
        GameSalonCombItemView comb = Object.FindObjectOfType<GameSalonCombItemView>();
        comb.OnBeginDrag(At(Vector3.zero));
        for (int i = 0; i < 40; i++) comb.OnDrag(At(comb.mCollider.transform.position));
        EngineLoop.Run(5f);
        CultureInfo.CurrentCulture = culture;
        Assert.True(Step(5).activeSelf);
        Assert.Equal("hair_002_3", worn(AssetCategoryType.HairSalon_Hair).targetAssetId);
        Assert.Equal(dyed, worn(AssetCategoryType.HairSalon_Hair).targetMats[0].GetColor("_Discolor"));

        // Germs: combing the head opens the bug panel; closed, it leaves the step open, and the
        // comb opens it again; killing its four bugs ends the step.
        GameSalonBacteriaVombItemView germs = Object.FindObjectOfType<GameSalonBacteriaVombItemView>();
        System.Action brush = () =>
        {
            germs.OnPointerDown(At(Vector3.zero));
            for (int i = 0; i < 40; i++) germs.OnDrag(At(germs.mCollider.transform.position));
            germs.OnPointerUp(null);
            EngineLoop.Run(1f);
        };
        brush();
        Assert.True(germs.BacteriaPanel.activeSelf);
        GameFixture.Click(germs.BacteriaPanel.GetComponentInChildren<GameSalonCloseBugPanelView>().gameObject, 1f);
        Assert.False(germs.BacteriaPanel.activeSelf);
        Assert.Equal(5, stars);
        brush();
        foreach (Transform bug in germs.BacteriaPanel.transform.Cast<Transform>().Where(b => b.name.StartsWith("bug")).ToList()) GameFixture.Click(bug.gameObject);
        EngineLoop.Run(1f);
        Assert.False(germs.BacteriaPanel.activeSelf);
        Assert.Equal(6, stars);

        // Head dress: a tap on one in its grid puts it on; each of the six steps gave stars once.
        GameSalonItemView deco = Object.FindObjectsOfType<GameSalonItemView>().First(v => v.type == SalonItemType.HeadDress);
        GameFixture.Click(deco.gameObject, 1f);
        TallenorSignals.GenerateStarSingal.RemoveListener(count);
        Assert.Equal(deco.itemData.modelName + "_1", worn(AssetCategoryType.HairSalon_HeadDress).targetAssetId);
        Assert.Equal(6, stars);

        // The stars' coins fill the bar; once its star has flown, Next leaves the salon, and the
        // girl keeps the style and colour picked in the grid.
        for (int i = 0; i < 30 * 20 && Object.FindObjectOfType<GameFinishedStarView>() == null; i++) EngineLoop.Step();
        EngineLoop.Run(8f);
        Assert.True(Scenes.Tap("NextButton"));
        EngineLoop.Run(7f);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal("hair_003_3", worn(AssetCategoryType.HairSalon_Hair).targetAssetId);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The main character's head, the face quad the spa and make-up tools paint on.
    static Transform Head()
    {
        GameCharacterController girl = GameFixture.Get<GamePlayerDressController>().mCharacterController;
        return girl.GetComponentsInChildren<SkinnedMeshRenderer>().First(r => r.name.Contains("_head_")).transform;
    }

    static Texture2D FaceTexture()
    {
        return (Texture2D)Head().GetComponent<Renderer>().material.mainTexture;
    }

    // The screen point over a texture coordinate of the face quad.
    static PointerEventData Face(float u, float v)
    {
        Vector3 world = Head().TransformPoint(new Vector3(0.08f - 0.16f * u, 1.02f + 0.16f * v, 0.09f));
        return new PointerEventData(null) { position = Camera.main.WorldToScreenPoint(world) };
    }

    // A spa brush taken from the plate, dragged from the chin over the spots and let go.
    static void Brush(AssetCategoryType tool, System.Collections.Generic.IEnumerable<Vector2> spots)
    {
        GameSpaPaintItemView view = Object.FindObjectsOfType<GameSpaPaintItemView>().First(v => v.targetCategoryType == tool);
        view.OnPointerDown(Face(0.5f, 0.9f));
        view.OnBeginDrag(Face(0.5f, 0.9f));
        view.OnDrag(Face(0.5f, 0.9f));
        foreach (Vector2 spot in spots.ToArray()) view.OnDrag(Face(spot.x, spot.y));
        view.OnEndDrag(null);
        view.OnPointerUp(null);
    }

    static void Finger(ContinuousGesturePhase phase, Vector2 at)
    {
        FingerGestures.Give(new DragGesture { Phase = phase, Position = at });
    }

    // A finger on the nozzle, moved so the spray (120 px left of it, 50 px up) passes over the
    // rinse spots and once more over the face, then lifted.
    static void Rinse()
    {
        Vector2 nozzle = Camera.main.WorldToScreenPoint(Object.FindObjectOfType<GameSpaNozzleItemView>().transform.position);
        Finger(ContinuousGesturePhase.Started, nozzle);
        foreach (Vector2 spot in GameData.Instance.listSpaNozzlePos.ToArray().Concat(new[] { new Vector2(0.5f, 0.5f) }))
        {
            Finger(ContinuousGesturePhase.Updated, Face(spot.x, spot.y).position + new Vector2(120f, -50f));
        }
        Finger(ContinuousGesturePhase.Ended, nozzle);
        EngineLoop.Run(0.5f);
    }

    [Fact]
    public void SpaLaysTheBlemishesAndItsStepsCleanTheFaceOneAfterAnother()
    {
        EnterPaid(GameSceneID.Spa, GameProductId.Spa, () =>
        {
            GameData data = GameData.Instance;
            Texture2D face = FaceTexture();
            Assert.Equal(2, data.listPimeplePos.Count);
            Vector2 pimple = data.listPimeplePos[0];
            System.Func<bool> red = () => { Color c = face.GetPixel((int)(pimple.x * face.width), (int)(pimple.y * face.height)); return c.r == 1f && c.g == 0f && c.b == 0f; };
            Assert.True(red());
            Color bare = face.GetPixel(face.width * 45 / 100, face.height * 58 / 100);
            int stars = 0;
            System.Action<int, int> count = (n, v) => stars++;
            TallenorSignals.GenerateStarSingal.AddListener(count);

            // Cleanser, then mask: brushed over the face, then rinsed off by the nozzle.
            foreach (AssetCategoryType brush in new[] { AssetCategoryType.Spa_Cleanser, AssetCategoryType.Spa_Mask })
            {
                Brush(brush, data.listSpaPaintPos);
                Assert.NotEqual(bare, face.GetPixel(face.width * 45 / 100, face.height * 58 / 100));
                if (brush == AssetCategoryType.Spa_Mask)
                {
                    // A cucumber slice goes to the nearest free place over an eye, and back to
                    // the plate when the water starts.
                    GameSpaDropItemView cucumber = Object.FindObjectOfType<GameSpaDropItemView>();
                    Vector3 tray = cucumber.transform.localPosition;
                    cucumber.OnPointerDown(At(Vector3.zero));
                    cucumber.OnPointerUp(null);
                    EngineLoop.Run(0.5f);
                    Assert.Equal(new Vector3(-190f, 335f, 0), cucumber.transform.localPosition);
                    Rinse();
                    Assert.Equal(tray, cucumber.transform.localPosition);
                }
                else Rinse();
                Assert.Equal(bare, face.GetPixel(face.width * 45 / 100, face.height * 58 / 100));
            }

            // The needle and the swab pop the pimples.
            Brush(AssetCategoryType.Spa_Pimple, data.listPimeplePos);
            Brush(AssetCategoryType.Spa_PimpleSwab, data.listPimepleSwabPos);
            Assert.False(red());
            EngineLoop.Run(0.5f);

            // The nose strip is laid on, sets while its bar fills, and is peeled off.
            GameSpaDropPaintItemView strip = Object.FindObjectOfType<GameSpaDropPaintItemView>();
            strip.OnPointerDown(At(Vector3.zero));
            strip.OnPointerUp(null);
            EngineLoop.Run(6f);
            Assert.False(strip.processBarImage.enabled);
            strip.OnPointerDown(At(Vector3.zero));
            strip.OnBeginDrag(At(Vector3.zero));
            strip.OnEndDrag(At(Vector3.zero));
            Assert.Equal(Vector3.zero, strip.transform.parent.localScale);
            EngineLoop.Run(0.5f);

            // The pouch and concealer brushes finish the last two steps.
            Brush(AssetCategoryType.Spa_Pouch, data.listSpaPaintPos);
            EngineLoop.Run(0.5f);
            Brush(AssetCategoryType.Spa_Concealer, data.listSpaPaintPos);
            TallenorSignals.GenerateStarSingal.RemoveListener(count);
            Assert.Equal(new[] { AssetCategoryType.Spa_Cleanser, AssetCategoryType.Spa_Mask, AssetCategoryType.Spa_PimpleSwab,
                AssetCategoryType.Spa_Nosestrip, AssetCategoryType.Spa_Pouch, AssetCategoryType.Spa_Concealer }, data.listSpaOverCategory);
            Assert.Equal(6, stars);
            Assert.True(Scenes.Tap("HomeButton"));
            EngineLoop.Run(5f);
            Assert.Empty(EngineLoop.Exceptions);
            Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        });
    }

    [Fact]
    public void SpaNeedlePopsOnlyOnAPimpleAndAHalfDoneMaskIsTakenBackWhenAnotherStepIsChosen()
    {
        EnterPaid(GameSceneID.Spa, GameProductId.Spa, () =>
        {
            GameData data = GameData.Instance;
            Texture2D face = FaceTexture();
            Assert.True(Scenes.Tap("Spa_Pimple"));
            EngineLoop.Run(0.5f);
            GameSpaPaintItemView needle = Object.FindObjectsOfType<GameSpaPaintItemView>().First(v => v.targetCategoryType == AssetCategoryType.Spa_Pimple);
            needle.OnPointerDown(Face(0.5f, 0.9f));
            needle.OnBeginDrag(Face(0.5f, 0.9f));
            needle.OnDrag(Face(0.5f, 0.9f));
            needle.OnEndDrag(null);
            needle.OnPointerUp(null);
            Assert.Equal(2, data.listPimeplePos.Count);
            Brush(AssetCategoryType.Spa_Pimple, data.listPimeplePos);
            Assert.Empty(data.listPimeplePos);
            Assert.Empty(data.listSpaOverCategory);

            Assert.True(Scenes.Tap("Spa_Mask"));
            EngineLoop.Run(0.5f);
            Color bare = face.GetPixel(28, 37);
            GameSpaPaintItemView mask = Object.FindObjectsOfType<GameSpaPaintItemView>().First(v => v.targetCategoryType == AssetCategoryType.Spa_Mask);
            mask.OnPointerDown(Face(0.45f, 0.58f));
            mask.OnDrag(Face(0.45f, 0.58f));
            mask.OnPointerUp(null);
            Assert.NotEqual(bare, face.GetPixel(28, 37));
            Assert.Equal(5, data.listSpaPaintPos.Count);
            Assert.True(Scenes.Tap("Spa_Cleanser"));
            Assert.Equal(bare, face.GetPixel(28, 37));
        });
    }

    // Entered unpaid, the spa and the clinic lie under the lock mask, which opens the mini store
    // at once and on a tap; no blemish is laid, no step comes out and no tool treats a spot.
    [Fact]
    public void SpaAndClinicEnteredUnpaidStayUnderTheLockThatLeadsToTheStore()
    {
        System.Func<string[]> open = () => ((ModalityManager)GameFixture.Get<IModalityManager>()).OpenModals.Select(m => ((AppModalHandle)m).path).ToArray();
        Enter(GameSceneID.Spa);
        Assert.Equal(new[] { "SceneLockMaskPerfab", "MiniStorePrefab" }, open());
        GameFixture.Click(Object.FindObjectOfType<GameSceneLockMaskView>().gameObject);
        Assert.Equal(3, open().Length);
        Assert.True(Scenes.Tap("Spa_Mask"));
        EngineLoop.Run(0.5f);
        Assert.Empty(Object.FindObjectsOfType<GameSpaPaintItemView>());
        Assert.Empty(GameData.Instance.listPimeplePos);

        Enter(GameSceneID.Clinic);
        Assert.Equal(new[] { "SceneLockMaskPerfab", "MiniStorePrefab" }, open());
        UseTool(GameClinicItemId.Injector, Named<GameClinicSickItemView>("spot_Injector").transform.position);
        Assert.False(GameData.Instance.GetClinicItemState(GameClinicItemId.Injector));
    }

    [Fact]
    public void MakeupListsACategoryPaintsItOnTheFaceAndWearsAndRemovesEyelashes()
    {
        Enter(GameSceneID.MakeUp, 0.5f);
        var over = new System.Collections.Generic.List<string>();
        System.Action<AssetCategoryType, string> done = (c, id) => over.Add(c + " " + id);
        TallenorSignals.MakeupCategoryOverSignal.AddListener(done);
        int stars = 0;
        System.Action<int, int> count = (n, v) => stars++;
        TallenorSignals.GenerateStarSingal.AddListener(count);

        // The lipsticks are listed first; a sideways drag from one paints it where the tool passes.
        Transform content = GameObject.Find("Content").transform;
        Assert.Equal(5, content.childCount);
        MakeupPaintItemView lipstick = content.GetChild(0).GetComponent<MakeupPaintItemView>();
        lipstick.OnPointerDown(Face(0.3f, 0.2f));
        Texture2D face = FaceTexture();
        Color bare = face.GetPixel(32, 12);
        lipstick.OnBeginDrag(Face(0.3f, 0.2f));
        lipstick.OnDrag(Face(0.4f, 0.2f));
        Assert.Equal(bare, face.GetPixel(32, 12));
        lipstick.OnDrag(Face(0.5f, 0.2f));
        lipstick.OnEndDrag(Face(0.5f, 0.2f));
        lipstick.OnPointerUp(Face(0.5f, 0.2f));
        TallenorSignals.MakeupCategoryOverSignal.RemoveListener(done);
        Assert.NotEqual(bare, face.GetPixel(32, 12));
        Assert.Equal(new[] { "Makeup_Lipstick lipstick_001_1" }, over);
        Assert.Contains("lipstick_001_1", GameData.Instance.listMakupUsedItems);

        // The eyelashes are listed in their place; one goes on with a tap and comes off with another.
        Assert.True(Scenes.Tap("Makeup_Eyelash"));
        Assert.Equal(5, content.childCount);
        GameMakeupWearItemView lashes = content.GetChild(0).GetComponentInChildren<GameMakeupWearItemView>();
        GameCharacterController girl = GameFixture.Get<GamePlayerDressController>().mCharacterController;
        lashes.OnPointerClick(null);
        EngineLoop.Run(0.5f);
        Assert.Equal("eyelash_001_1", girl.GetDressupStatusRef(AssetCategoryType.Makeup_Eyelash).targetAssetId);
        Assert.True(lashes.mSelectObj.activeSelf);
        lashes.OnPointerClick(null);
        EngineLoop.Run(0.5f);
        TallenorSignals.GenerateStarSingal.RemoveListener(count);
        Assert.Null(girl.GetDressupStatusRef(AssetCategoryType.Makeup_Eyelash));
        Assert.Equal(2, stars);
        Assert.True(Scenes.Tap("HomeButton"));
        EngineLoop.Run(5f);
        Assert.Empty(EngineLoop.Exceptions);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
    }


    [Fact]
    public void MakeupUpwardDragScrollsTheListAndALockedItemOpensTheStoreWithoutPainting()
    {
        Enter(GameSceneID.MakeUp, 0.5f);
        Assert.True(Scenes.Tap("Makeup_Cheek"));
        EngineLoop.Run(0.5f);
        Transform content = GameObject.Find("Content").transform;
        MakeupPaintItemView open = content.GetChild(0).GetComponent<MakeupPaintItemView>();
        MakeupPaintItemView locked = content.GetChild(4).GetComponent<MakeupPaintItemView>();
        Assert.False(open.lockUI.activeSelf);
        Assert.True(locked.lockUI.activeSelf);

        // Upward, the drag moves the list and paints nothing.
        float y = content.position.y;
        open.OnPointerDown(Face(0.5f, 0.5f));
        Texture2D face = FaceTexture();
        Color bare = face.GetPixel(32, 32);
        open.OnBeginDrag(Face(0.5f, 0.5f));
        open.OnDrag(Face(0.5f, 0.9f));
        open.OnDrag(Face(0.5f, 0.4f));
        Assert.NotEqual(y, content.position.y);
        EngineLoop.Step();
        open.OnEndDrag(Face(0.5f, 0.4f));
        open.OnPointerUp(Face(0.5f, 0.4f));
        Assert.Equal(bare, face.GetPixel(32, 32));

        // A locked item sends its sideways drag to the store (no ad is ready) and paints nothing.
        locked.OnPointerDown(Face(0.3f, 0.5f));
        locked.OnBeginDrag(Face(0.3f, 0.5f));
        locked.OnDrag(Face(0.4f, 0.5f));
        locked.OnDrag(Face(0.5f, 0.5f));
        locked.OnDrag(Face(0.6f, 0.5f));
        Assert.Equal(bare, face.GetPixel(32, 32));
        Assert.Contains(((ModalityManager)GameFixture.Get<IModalityManager>()).OpenModals, m => ((AppModalHandle)m).path == "MiniStorePrefab");
        Assert.DoesNotContain("cheek_005_1", GameData.Instance.listMakupUsedItems);
    }
}
