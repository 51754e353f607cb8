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

    static void Enter(GameSceneID scene, float seconds = 5f, System.Action before = null)
    {
        GameFixture.Boot();
        if (before != null) before();
        GameFixture.Get<GameLoadLevelSignal>().Dispatch(scene);
        EngineLoop.Run(5f + seconds);
        Assert.Equal(scene.GetSceneName(), SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ClinicToolsAndBoneGameTreatThePatientAndTheChecklistShowsIt()
    {
        Enter(GameSceneID.Clinic);
        GameData data = GameData.Instance;
        GameClinicItemView injector = Object.FindObjectsOfType<GameClinicItemView>().First(v => v.itemId == GameClinicItemId.Injector);
        GameClinicSickItemView arm = Named<GameClinicSickItemView>("spot_Injector");

        injector.OnPointerDown(At(Vector3.zero));
        Assert.True(arm.tipObj.activeSelf);
        injector.OnBeginDrag(At(Vector3.zero));
        injector.OnDrag(At(new Vector3(-5f, -1f, 0)));
        Assert.False(data.GetClinicItemState(GameClinicItemId.Injector));
        injector.OnDrag(At(arm.transform.position));
        Assert.True(data.GetClinicItemState(GameClinicItemId.Injector));
        Assert.False(arm.tipObj.activeSelf);
        EngineLoop.Run(1.6f);
        Assert.Equal(0f, injector.TargetGameObject.transform.Find("bar").GetComponent<UnityEngine.UI.Image>().fillAmount);
        Assert.True(arm.transform.parent.GetComponent<Animation>().isPlaying);

        // The X-ray machine finds a broken bone and opens its bone game; five pieces mend it.
        GameClinicMeachinView machine = Object.FindObjectOfType<GameClinicMeachinView>();
        machine.OnBeginDrag(At(Vector3.zero));
        int broken = System.Array.FindIndex(machine.boneColliders, b => b.activeSelf);
        Vector3 bone = machine.boneColliders[broken].transform.position;
        machine.OnDrag(At(bone + new Vector3(0.7f, -0.7f, 0)));
        EngineLoop.Run(1.5f);
        Assert.True(machine.bones[broken].activeSelf);
        foreach (GameClinicPieceDragItemView piece in machine.bones[broken].GetComponentsInChildren<GameClinicPieceDragItemView>())
        {
            piece.OnPointerDown(At(Vector3.zero));
            piece.OnDrag(At(piece.targetTrans.position));
            Assert.Equal(piece.tarPos, piece.transform.localPosition);
        }
        Assert.True(data.GetClinicItemState(GameClinicItemId.Perspective));
        EngineLoop.Run(1.5f);
        Assert.False(machine.bones[broken].activeSelf);
        Assert.True(machine.mCompleteObj.activeSelf);
        Assert.True(injector.mCompleteObj.activeSelf);

        // The finish panel's checklist marks what was treated; closing it goes back to the main scene.
        GameObject finish = GameObject.Find("Clinic").transform.Find("FinishPanel").gameObject;
        finish.SetActive(true);
        EngineLoop.Step();
        Assert.True(finish.transform.Find("check_Injector").gameObject.activeSelf);
        Assert.True(finish.transform.Find("check_Perspective").gameObject.activeSelf);
        Assert.False(finish.transform.Find("check_Pill").gameObject.activeSelf);
        finish.GetComponentInChildren<GameClinicCloseFinishPanelView>().OnPointerClick(null);
        Assert.False(finish.activeSelf);
        Assert.Equal(GameSceneID.MainScene, data.CurSceneID);
    }

    [Fact]
    public void ClinicHeartMonitorHandTipTrayAndBackKeyFollowTheirSignals()
    {
        Enter(GameSceneID.Clinic);
        GameClinicItemView stethoscope = Object.FindObjectsOfType<GameClinicItemView>().First(v => v.itemId == GameClinicItemId.Stethoscope);
        stethoscope.OnBeginDrag(At(Vector3.zero));
        stethoscope.OnDrag(At(Named<GameClinicSickItemView>("spot_Stethoscope").transform.position));
        GameClinicHeartBeatEffectView monitor = Object.FindObjectOfType<GameClinicHeartBeatEffectView>();
        EngineLoop.Run(3f);
        Assert.All(monitor.hearts, h => Assert.Equal(Vector3.one, h.transform.localScale));

        // The hand tip goes to one sick spot and leaves it again.
        GameFixture.Get<SprayHandTipSignal>().Dispatch(true);
        Transform hand = Object.FindObjectOfType<GameHandTipView>().handTip;
        Assert.True(hand.gameObject.activeSelf);
        Assert.Contains(Object.FindObjectsOfType<GameClinicSickItemView>(), s => s.transform.position == hand.position);
        GameFixture.Get<SprayHandTipSignal>().Dispatch(false);
        Assert.False(hand.gameObject.activeSelf);

        // The tray slides up on a click, and the signal leaves it there once it is up.
        GameLeanTweenPositionView tray = Object.FindObjectOfType<GameLeanTweenPositionView>();
        tray.OnPointerClick(null);
        EngineLoop.Run(0.5f);
        Assert.Equal(tray.targetPosition, tray.target.transform.localPosition);
        GameFixture.Get<ClinicItemUpDownStateSignal>().Dispatch(MoveType.Up);
        Assert.Equal(tray.targetPosition, tray.target.transform.localPosition);

        // The back key closes an open bone game, dropping its progress.
        GameClinicMeachinView machine = Object.FindObjectOfType<GameClinicMeachinView>();
        Assert.False(machine.HandleBackButtonPress());
        machine.bones[1].SetActive(true);
        machine.bones[1].GetComponentInChildren<GameClinicPieceDragItemView>().OnDrag(At(machine.bones[1].transform.Find("slot1").position));
        Assert.True(machine.HandleBackButtonPress());
        EngineLoop.Run(1f);
        Assert.False(machine.bones[1].activeSelf);
        Assert.False(machine.mCompleteObj.activeSelf);
        Assert.False(GameData.Instance.GetClinicItemState(GameClinicItemId.Perspective));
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
        EngineLoop.Run(5f);
        Assert.True(Step(2).activeSelf);
        Assert.Contains(Object.FindObjectsOfType<UnityEngine.UI.Image>(), i => i.name == "Water(Clone)");

        // Drier: blowing over the drops dries them away.
        GameSalonDrierItemView drier = Object.FindObjectOfType<GameSalonDrierItemView>();
        drier.OnPointerDown(At(Vector3.zero));
        Vector3 wet = drier.waterParent.GetChild(3).position;
        for (int i = 0; i < 110; i++) drier.OnDrag(At(wet));
        EngineLoop.Step();
        Assert.True(drop == null);
        EngineLoop.Run(5f);
        Assert.True(Step(3).activeSelf);

        // Dye: the item panel has slid in with its grids back in their scroll views; a bottle of
        // each colour, and brushing the head with the blue one turns the hair blue.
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

        // Style: a tap on a style in the grid puts it on; combing gives the comb's style, still blue.
        GameSalonItemView style = Object.FindObjectsOfType<GameSalonItemView>().First(v => v.type == SalonItemType.HairType && v.itemData.modelName == "hair_003");
        GameFixture.Click(style.gameObject, 1f);
        Assert.Equal("hair_003_1", worn(AssetCategoryType.HairSalon_Hair).targetAssetId);
        Assert.True(style.mSelectObj.activeSelf);
        GameSalonCombItemView comb = Object.FindObjectOfType<GameSalonCombItemView>();
        comb.OnBeginDrag(At(Vector3.zero));
        for (int i = 0; i < 40; i++) comb.OnDrag(At(comb.mCollider.transform.position));
        EngineLoop.Run(5f);
        Assert.True(Step(5).activeSelf);
        Assert.Equal("hair_002_1", worn(AssetCategoryType.HairSalon_Hair).targetAssetId);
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

        // Home leaves the salon; the girl keeps the style picked in the grid.
        Assert.True(Scenes.Tap("HomeButton"));
        EngineLoop.Run(7f);
        Assert.Equal("MainScene", SceneManager.GetActiveScene().name);
        Assert.Equal("hair_003_1", worn(AssetCategoryType.HairSalon_Hair).targetAssetId);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The main character, dressed, as the scenes without a manager find it.
    static GameCharacterController Girl()
    {
        GamePlayerDressController dress = GameFixture.Get<GamePlayerDressController>();
        dress.mCurCharacterController = dress.CreateMainCharacter();
        dress.mCurCharacterTrans = dress.mCharacterTrans;
        dress.mCharacterRootTrans.localPosition = Vector3.zero;
        EngineLoop.Run(1f);
        return dress.mCurCharacterController;
    }

    // Enters a scene that has no manager, with the main character in it; returns her head.
    static Transform EnterWithGirl(GameSceneID scene, out GameCharacterController girl)
    {
        GameCharacterController g = null;
        Enter(scene, 0.5f, () => g = Girl());
        girl = g;
        return girl.GetComponentsInChildren<SkinnedMeshRenderer>().First(r => r.name.Contains("_head_")).transform;
    }

    // The screen point over a texture coordinate of the face quad.
    static PointerEventData Face(Transform head, float u, float v)
    {
        Vector3 world = head.TransformPoint(new Vector3(0.08f - 0.16f * u, 1.02f + 0.16f * v, 0.09f));
        return new PointerEventData(null) { position = Camera.main.WorldToScreenPoint(world) };
    }

    [Fact]
    public void SpaMaskCucumberNozzleAndNoseStripTreatTheFace()
    {
        Transform head = EnterWithGirl(GameSceneID.Spa, out _);
        GameData data = GameData.Instance;
        GameFixture.Get<GameSpaSetupSignal>().Dispatch(head);
        Texture2D face = (Texture2D)head.GetComponent<Renderer>().material.mainTexture;
        Color bare = face.GetPixel(face.width * 45 / 100, face.height * 58 / 100);
        var over = new System.Collections.Generic.List<AssetCategoryType>();
        System.Action<AssetCategoryType> done = c => over.Add(c);
        TallenorSignals.SpaCategoryOverSignal.AddListener(done);
        TallenorSignals.SpaShowOrHidePlateSignal.Dispatch(true, AssetCategoryType.Spa_Mask);

        // The mask brush covers the face's six spots.
        GameSpaPaintItemView mask = Object.FindObjectsOfType<GameSpaPaintItemView>().First(v => v.targetCategoryType == AssetCategoryType.Spa_Mask);
        mask.OnPointerDown(Face(head, 0.5f, 0.5f));
        mask.OnBeginDrag(Face(head, 0.5f, 0.5f));
        foreach (Vector2 spot in data.listSpaPaintPos.ToArray()) mask.OnDrag(Face(head, spot.x, spot.y));
        mask.OnEndDrag(null);
        mask.OnPointerUp(null);
        Assert.Empty(data.listSpaPaintPos);
        Assert.NotEqual(bare, face.GetPixel(face.width * 45 / 100, face.height * 58 / 100));

        // A cucumber slice goes to the nearest free place over an eye.
        GameSpaDropItemView cucumber = Object.FindObjectOfType<GameSpaDropItemView>();
        Vector3 tray = cucumber.transform.localPosition;
        cucumber.OnPointerDown(At(Vector3.zero));
        cucumber.OnPointerUp(null);
        EngineLoop.Run(0.5f);
        Assert.True(data.spaDropItemInUse);
        Assert.Equal(new Vector3(-190f, 335f, 0), cucumber.transform.localPosition);

        // The nozzle's water rinses the mask off; the slice goes back to the plate.
        GameSpaNozzleItemView nozzle = Object.FindObjectOfType<GameSpaNozzleItemView>();
        foreach (Vector2 spot in data.listSpaNozzlePos.ToArray().Concat(new[] { new Vector2(0.5f, 0.5f) }))
        {
            TallenorSignals.SpaMoveModelByPosSignal.Dispatch(nozzle.gameObject, (Vector3)Face(head, spot.x, spot.y).position + new Vector3(120f, -50f, 0));
        }
        TallenorSignals.SpaMoveModelByPosSignal.Dispatch(nozzle.gameObject, new Vector3(0, 0, -1f));
        Assert.False(data.spaDropItemInUse);
        Assert.Equal(tray, cucumber.transform.localPosition);
        Assert.Empty(data.listSpaNozzlePos);
        Assert.Equal(bare, face.GetPixel(face.width * 45 / 100, face.height * 58 / 100));

        // The nose strip is laid on, sets while its bar fills, and is peeled off.
        GameSpaDropPaintItemView strip = Object.FindObjectOfType<GameSpaDropPaintItemView>();
        strip.OnPointerDown(At(Vector3.zero));
        strip.OnPointerUp(null);
        EngineLoop.Run(0.5f);
        Assert.Equal(strip.targetPutPos, strip.transform.localPosition);
        Assert.True(data.spaDropItemInUse);
        EngineLoop.Run(5.5f);
        Assert.False(strip.processBarImage.enabled);
        strip.OnPointerDown(At(Vector3.zero));
        strip.OnBeginDrag(At(Vector3.zero));
        strip.OnEndDrag(At(Vector3.zero));
        TallenorSignals.SpaCategoryOverSignal.RemoveListener(done);
        Assert.Equal(Vector3.zero, strip.transform.parent.localScale);
        Assert.False(data.spaDropItemInUse);
        Assert.Equal(new[] { AssetCategoryType.None, AssetCategoryType.Spa_Mask, AssetCategoryType.Spa_Nosestrip }, over);
    }

    // An item of the make-up list, made and given its asset as the category list does.
    static T ListItem<T>(string prefab, AssetCategoryType type, int index) where T : Component
    {
        GameObject go = (GameObject)Object.Instantiate(Resources.Load<GameObject>(prefab));
        go.transform.SetParent(GameObject.Find("Content").transform, false);
        TallenorAssetData data = new TallenorAssetData();
        data.InitAssetData(TallenorAssetsManager.instance.GetTargetCategoryHolder(type).assetsHolderList[index]);
        GameFixture.Get<InitUICategoryItemButtonSignal>().Dispatch(data);
        return go.GetComponentInChildren<T>();
    }

    [Fact]
    public void MakeupPaintsLipstickOnTheFaceAndWearsAndRemovesEyelashes()
    {
        Transform head = EnterWithGirl(GameSceneID.MakeUp, out GameCharacterController girl);
        var over = new System.Collections.Generic.List<string>();
        System.Action<AssetCategoryType, string> done = (c, id) => over.Add(c + " " + id);
        TallenorSignals.MakeupCategoryOverSignal.AddListener(done);

        // A sideways drag from the lipstick paints it where the tool passes over the face.
        MakeupPaintItemView lipstick = ListItem<MakeupPaintItemView>("UIPrefabs/MakeupPaintItem", AssetCategoryType.Makeup_Lipstick, 0);
        lipstick.OnPointerDown(Face(head, 0.3f, 0.2f));
        Texture2D face = (Texture2D)head.GetComponent<Renderer>().material.mainTexture;
        Color bare = face.GetPixel(32, 12);
        lipstick.OnBeginDrag(Face(head, 0.3f, 0.2f));
        lipstick.OnDrag(Face(head, 0.4f, 0.2f));
        Assert.Equal(bare, face.GetPixel(32, 12));
        lipstick.OnDrag(Face(head, 0.5f, 0.2f));
        lipstick.OnEndDrag(Face(head, 0.5f, 0.2f));
        lipstick.OnPointerUp(Face(head, 0.5f, 0.2f));
        TallenorSignals.MakeupCategoryOverSignal.RemoveListener(done);
        Assert.NotEqual(bare, face.GetPixel(32, 12));
        Assert.Equal(new[] { "Makeup_Lipstick lipstick_001_1" }, over);
        Assert.Contains("lipstick_001_1", GameData.Instance.listMakupUsedItems);

        // A worn item goes on with a tap, giving stars the first time, and comes off with another.
        int stars = 0;
        System.Action<int, int> count = (n, v) => stars++;
        TallenorSignals.GenerateStarSingal.AddListener(count);
        GameMakeupWearItemView lashes = ListItem<GameMakeupWearItemView>("UIPrefabs/MakeupWearItem", AssetCategoryType.Makeup_Eyelash, 0);
        lashes.OnPointerClick(null);
        EngineLoop.Run(0.5f);
        Assert.Equal("eyelash_001_1", girl.GetDressupStatusRef(AssetCategoryType.Makeup_Eyelash).targetAssetId);
        Assert.True(lashes.mSelectObj.activeSelf);
        lashes.OnPointerClick(null);
        EngineLoop.Run(0.5f);
        TallenorSignals.GenerateStarSingal.RemoveListener(count);
        Assert.Null(girl.GetDressupStatusRef(AssetCategoryType.Makeup_Eyelash));
        Assert.Equal(1, stars);
    }

    [Fact]
    public void SpaPimplesArePoppedOneByOneAndAnUnfinishedMaskIsTakenBack()
    {
        Transform head = EnterWithGirl(GameSceneID.Spa, out _);
        GameData data = GameData.Instance;
        GameFixture.Get<GameSpaSetupSignal>().Dispatch(head);
        Texture2D face = (Texture2D)head.GetComponent<Renderer>().material.mainTexture;
        Assert.Equal(2, data.listPimeplePos.Count);
        Assert.Single(data.listPimepleSwabPos);
        Vector2 pimple = data.listPimeplePos[0];
        System.Func<bool> red = () => { Color c = face.GetPixel((int)(pimple.x * face.width), (int)(pimple.y * face.height)); return c.r == 1f && c.g == 0f && c.b == 0f; };
        Assert.True(red());
        var over = new System.Collections.Generic.List<AssetCategoryType>();
        System.Action<AssetCategoryType> done = c => over.Add(c);
        TallenorSignals.SpaCategoryOverSignal.AddListener(done);

        // The needle pops only where a pimple is; the swab finishes the last one.
        foreach (AssetCategoryType tool in new[] { AssetCategoryType.Spa_Pimple, AssetCategoryType.Spa_PimpleSwab })
        {
            GameSpaPaintItemView view = Object.FindObjectsOfType<GameSpaPaintItemView>().First(v => v.targetCategoryType == tool);
            var spots = tool == AssetCategoryType.Spa_Pimple ? data.listPimeplePos : data.listPimepleSwabPos;
            view.OnPointerDown(Face(head, 0.5f, 0.9f));
            view.OnBeginDrag(Face(head, 0.5f, 0.9f));
            view.OnDrag(Face(head, 0.5f, 0.9f));
            Assert.NotEmpty(spots);
            foreach (Vector2 spot in spots.ToArray()) view.OnDrag(Face(head, spot.x, spot.y));
            view.OnEndDrag(null);
            view.OnPointerUp(null);
            Assert.Empty(spots);
        }
        Assert.Equal(new[] { AssetCategoryType.Spa_PimpleSwab }, over);
        Assert.False(red());

        // A mask left half done is taken off the face when another step is chosen.
        TallenorSignals.SpaShowOrHidePlateSignal.Dispatch(true, AssetCategoryType.Spa_Mask);
        Color bare = face.GetPixel(28, 37);
        GameSpaPaintItemView mask = Object.FindObjectsOfType<GameSpaPaintItemView>().First(v => v.targetCategoryType == AssetCategoryType.Spa_Mask);
        mask.OnPointerDown(Face(head, 0.45f, 0.58f));
        mask.OnDrag(Face(head, 0.45f, 0.58f));
        mask.OnPointerUp(null);
        Assert.NotEqual(bare, face.GetPixel(28, 37));
        Assert.Equal(5, data.listSpaPaintPos.Count);
        TallenorSignals.SpaShowOrHidePlateSignal.Dispatch(true, AssetCategoryType.Spa_Cleanser);
        TallenorSignals.SpaCategoryOverSignal.RemoveListener(done);
        Assert.Equal(bare, face.GetPixel(28, 37));
    }

    [Fact]
    public void MakeupUpwardDragScrollsTheListAndALockedItemOpensTheStoreWithoutPainting()
    {
        Transform head = EnterWithGirl(GameSceneID.MakeUp, out _);
        MakeupPaintItemView open = ListItem<MakeupPaintItemView>("UIPrefabs/MakeupPaintItem", AssetCategoryType.Makeup_Cheek, 0);
        MakeupPaintItemView locked = ListItem<MakeupPaintItemView>("UIPrefabs/MakeupPaintItem", AssetCategoryType.Makeup_Cheek, 4);
        Assert.False(open.lockUI.activeSelf);
        Assert.True(locked.lockUI.activeSelf);

        // Upward, the drag moves the list and paints nothing.
        Transform content = GameObject.Find("Content").transform;
        float y = content.position.y;
        open.OnPointerDown(Face(head, 0.5f, 0.5f));
        Texture2D face = (Texture2D)head.GetComponent<Renderer>().material.mainTexture;
        Color bare = face.GetPixel(32, 32);
        open.OnBeginDrag(Face(head, 0.5f, 0.5f));
        open.OnDrag(Face(head, 0.5f, 0.9f));
        open.OnDrag(Face(head, 0.5f, 0.4f));
        Assert.NotEqual(y, content.position.y);
        EngineLoop.Step();
        open.OnEndDrag(Face(head, 0.5f, 0.4f));
        open.OnPointerUp(Face(head, 0.5f, 0.4f));
        Assert.Equal(bare, face.GetPixel(32, 32));

        // A locked item sends its sideways drag to the store (no ad is ready) and paints nothing.
        locked.OnPointerDown(Face(head, 0.3f, 0.5f));
        locked.OnBeginDrag(Face(head, 0.3f, 0.5f));
        locked.OnDrag(Face(head, 0.4f, 0.5f));
        locked.OnDrag(Face(head, 0.5f, 0.5f));
        locked.OnDrag(Face(head, 0.6f, 0.5f));
        Assert.Equal(bare, face.GetPixel(32, 32));
        Assert.Contains(((ModalityManager)GameFixture.Get<IModalityManager>()).OpenModals, m => ((AppModalHandle)m).path == "MiniStorePrefab");
        Assert.DoesNotContain("cheek_005_1", GameData.Instance.listMakupUsedItems);
    }
}
