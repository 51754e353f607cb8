// What the hair salon scene holds, and the spa, make-up and clinic scenes: their views, and the
// tools and items their managers put out by path.
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // What the spa, make-up and clinic scenes load by path: the spa's blemish layers (a few spots
    // each, placeholders with no art, the second role's apart) and each spa step's tools; and the
    // lock popup of the paid scenes.
    public static void RegisterSalonScenes()
    {
        // SpaSpots reads its arguments as x, y pairs, so (4, 6, 11, 6) marks pixels (4, 6) and
        // (11, 6), and (8, 3) marks only pixel (8, 3).
        EngineLoop.RegisterAsset("Spa/pimple_001", SpaSpots(4, 6, 11, 6));
        EngineLoop.RegisterAsset("Spa/pimple_002", SpaSpots(8, 3));
        EngineLoop.RegisterAsset("Spa/pimple_003", SpaSpots(5, 7, 10, 7));
        EngineLoop.RegisterAsset("Spa/pimple_004", SpaSpots(8, 4));
        // spaSteps is a static readonly field declared further down, but its initializer runs when
        // the type is initialized, before this method body reads it. SpaPlate registers each plate
        // under "Spa/" plus the step's enum name.
        foreach (AssetCategoryType step in spaSteps) SpaPlate(step);
        CommonPrefab("SceneLockMaskPerfab", SceneLockMaskPrefab());
    }

    // The salon: a camera on the character's face, the water drops and the moving hair of the
    // wash, a step object for each tool in the manager's order (shampoo, shower, drier, dye, comb,
    // head dress), the head's hit areas in UI space beside the character, the item prefabs of the
    // colour, style and head-dress grids, a dye bottle for each colour the dress controller dyes
    // in, and the germ comb with its bug panel as the tool of the last step, whose head dresses
    // are in the grid.
    static partial void HairSalonContent(GameHairSalonSceneManager manager)
    {
        // FaceCamera, and GymAnimator in the gym scene, need a camera tagged MainCamera:
        // Camera.main returns null without one, and FaceCamera would then throw.
        FaceCamera();
        SceneButtons(manager);
        StarBar(manager.transform);
        // Nothing in this method keeps a reference to the drop and hair objects. They sit
        // unparented at the scene root under these exact names, each with an Animator and a
        // skinned-mesh child.
        GameObject drop = new GameObject("salon@drop", typeof(Animator));
        Node(drop.transform, "drops", typeof(SkinnedMeshRenderer));
        GameObject hair = new GameObject("salon@hair", typeof(Animator));
        Node(hair.transform, "hair", typeof(SkinnedMeshRenderer));
        // The root stays inactive until the end of the method. Components added to an inactive
        // object get Awake and OnEnable only when it is activated, so every view field is set
        // before any of them starts.
        GameObject root = new GameObject("SalonUI");
        root.SetActive(false);
        Transform t = root.transform;
        // Every head-relative placement uses this world point: the foam spots, the head center,
        // the water drops and all of the hit boxes.
        Vector3 head = new Vector3(4f, 2f, 0);
        GameObject[] steps = new GameObject[6];
        // Six steps, one per GameSalonItemId value 0 to 5, with each name taken from the enum
        // cast. manager.plates needs at least six entries, or the indexer throws.
        for (int i = 0; i < 6; i++)
        {
            steps[i] = Node(t, ((GameSalonItemId)i).ToString() + "Items");
            // The tools rest in the tray at the bottom left.
            steps[i].transform.localPosition = new Vector3(-6f, -4f, 0);
            // Only step 0's tools and plate 0 start active. The other five stay hidden.
            steps[i].SetActive(i == 0);
            manager.plates[i].SetActive(i == 0);
        }
        manager.SalonGameObjects = steps;
        // The FoamSpots image is disabled. The object only groups the eight foam images under it.
        GameObject spots = Node(t, "FoamSpots", typeof(Image));
        spots.GetComponent<Image>().enabled = false;
        // Each spot's x offset is -1.4 + i × 0.4, so the eight spots run from -1.4 (i = 0) to 1.4
        // (i = 7), in a row 0.5 above the head point. Each spot starts fully transparent.
        for (int i = 0; i < 8; i++)
        {
            GameObject spot = Node(spots.transform, "foam" + i, typeof(Image));
            spot.transform.position = head + new Vector3(-1.4f + i * 0.4f, 0.5f, 0);
            spot.GetComponent<Image>().color = new Color(1, 1, 1, 0);
        }
        // Foam is a separate node from FoamSpots. The shower's FoamParent is Foam, while the
        // shampoo's FoamParent is the spot row.
        GameObject foam = Node(t, "Foam");
        // Both prefabs are registered by path. little_foam starts with a transparent image and an
        // Animation; Water carries only an image.
        GameObject little = Prefab("UIPrefabs/little_foam");
        little.AddComponent<Image>().color = new Color(1, 1, 1, 0);
        little.AddComponent<Animation>();
        Prefab("UIPrefabs/Water").AddComponent<Image>();

        // The touch view is added before the shampoo view on the same object. Foam has one sprite,
        // a 4 × 4 blank named "foam".
        GameObject shampoo = Node(steps[0].transform, "Shampoo", typeof(Image));
        shampoo.AddComponent<GameButtonTouchDownUpView>();
        GameSalonShampooItemView wash = shampoo.AddComponent<GameSalonShampooItemView>();
        wash.Trigger = Node(shampoo.transform, "trigger");
        wash.FoamParent = spots;
        wash.sprites = new[] { SalonSprite("foam") };

        // The trigger and the rebound particles are children of the hidden ShowerHead, so they
        // show and hide with it.
        GameSalonShowerItemView shower = Node(steps[1].transform, "Shower", typeof(Image)).AddComponent<GameSalonShowerItemView>();
        shower.TargetGameObject = Node(shower.transform, "ShowerHead");
        shower.TargetGameObject.SetActive(false);
        shower.Trigger = Node(shower.TargetGameObject.transform, "trigger");
        shower.FoamParent = foam;
        // HeadCenter is parented to the salon root but placed in world space at the head point.
        shower.center = Node(t, "HeadCenter");
        shower.center.transform.position = head;
        shower.rebound = Node(shower.TargetGameObject.transform, "rebound", typeof(ParticleSystem)).GetComponent<ParticleSystem>();

        // Seven drops, drop1 to drop7, each with index equal to its number. Their x offset is
        // -1.75 + i × 0.5, running from -1.25 to 1.75. They sit 1.5 below the head point and one
        // unit nearer in z, each with a 0.5 × 1 × 1 box.
        GameObject water = Node(t, "Water");
        for (int i = 1; i <= 7; i++)
        {
            GameObject d = Node(water.transform, "drop" + i, typeof(BoxCollider));
            d.transform.position = head + new Vector3(-1.75f + i * 0.5f, -1.5f, -1f);
            d.GetComponent<BoxCollider>().size = new Vector3(0.5f, 1f, 1f);
            GameWaterDropDownView dv = d.AddComponent<GameWaterDropDownView>();
            dv.index = i;
            dv.RangeX = new Vector2(-20f, 20f);
        }
        // The drier gets the Water node's transform, which is how it reaches the seven drops built
        // above.
        GameSalonDrierItemView drier = Node(steps[2].transform, "Drier", typeof(Image)).AddComponent<GameSalonDrierItemView>();
        drier.TargetGameObject = Node(drier.transform, "DrierHead");
        drier.TargetGameObject.SetActive(false);
        drier.Trigger = Node(drier.TargetGameObject.transform, "trigger");
        drier.waterParent = water.transform;

        // The bottles share the head's hit areas and the flag that stops a second dye.
        AssetColorType[] dyes = { AssetColorType.Color_LightBrown, AssetColorType.Color_Brown, AssetColorType.Color_Red, AssetColorType.Color_Mauve, AssetColorType.Color_Purple,
            AssetColorType.Color_Blue, AssetColorType.Color_Cyan, AssetColorType.Color_Green, AssetColorType.Color_Lime, AssetColorType.Color_Yellow };
        // These two hit boxes are shared by all ten bottles. The comb later gets its own pair from
        // a second call, so it has separate objects with the same names.
        GameObject dyeHit, dyeTwinTails;
        SalonHeadColliders(t, head, out dyeHit, out dyeTwinTails);
        // CombIsComplete is one Text shared by every bottle and the comb, starting at "0".
        // IsChange, under the dye step, has no text set here.
        Text combDone = Node(t, "CombIsComplete", typeof(Text)).GetComponent<Text>();
        combDone.text = "0";
        Text dyed = Node(steps[3].transform, "IsChange", typeof(Text)).GetComponent<Text>();
        // The bottles sit 0.8 apart inside the dye step, from local x 0 for the first colour to
        // 7.2 for the tenth. Each bottle has its own lock, free and progress children.
        for (int i = 0; i < dyes.Length; i++)
        {
            GameSalonDyeItemView dye = Node(steps[3].transform, dyes[i].ToString(), typeof(Image)).AddComponent<GameSalonDyeItemView>();
            dye.transform.localPosition = new Vector3(i * 0.8f, 0, 0);
            dye.hairColor = dyes[i];
            dye.mCollider = dyeHit;
            dye.CompleteCollier = dyeTwinTails;
            dye.mLockedObj = Node(dye.transform, "lock");
            dye.mGetFreeObj = Node(dye.transform, "free");
            dye.progressBarImg = Node(dye.transform, "progress", typeof(Image));
            dye.CombIsCompleteValue = combDone;
            dye.IsChangeValue = dyed;
        }

        // The comb is fixed to HairType.Hair_02. Its sparkle lives under the hidden CombHead, so
        // the sparkle is hidden with it.
        GameSalonCombItemView comb = Node(steps[4].transform, "Comb").AddComponent<GameSalonCombItemView>();
        comb.hairType = HairType.Hair_02;
        comb.selfObj = Node(comb.transform, "icon", typeof(Image));
        comb.targetGameObject = Node(comb.transform, "CombHead");
        comb.targetGameObject.SetActive(false);
        Node(comb.targetGameObject.transform, "sparkle", typeof(ParticleSystem));
        comb.valueText = Node(comb.transform, "value", typeof(Text)).GetComponent<Text>();
        comb.valueText.text = "0";
        comb.CombIsCompleteValue = combDone;
        // Fields of a class instance can be passed as out arguments, so the comb's two hit boxes
        // are written straight into its fields.
        SalonHeadColliders(t, head, out comb.mCollider, out comb.CompleteCollier);
        comb.mLockedObj = Node(comb.transform, "lock");
        comb.mGetFreeObj = Node(comb.transform, "free");

        // The three grid item prefabs are built identically and differ only in the SalonItemType
        // set on their view.
        SalonItemPrefab("SalonColorItem", SalonItemType.Color);
        SalonItemPrefab("SalonHairTypeItem", SalonItemType.HairType);
        SalonItemPrefab("SalonHeadDressItem", SalonItemType.HeadDress);
        // The three scroll views are stacked in the item panel at y 120, 0 and -120.
        manager.mColorGrid = SalonGrid(manager.allItemGrid.transform, "ColorGrid", 120f);
        manager.mHairTypeGrid = SalonGrid(manager.allItemGrid.transform, "HairTypeGrid", 0f);
        manager.mHeadDressGrid = SalonGrid(manager.allItemGrid.transform, "HeadDressGrid", -120f);
        // The item panel's tabs between the dye, the comb and the head dress.
        GameSalonItemId[] tabs = { GameSalonItemId.Dye, GameSalonItemId.Comb, GameSalonItemId.HeadDress };
        // The tabs get index 1, 2 and 3 and names such as the enum name plus "Tab". Each tab's
        // background image is its own Image, and its icon is a child.
        for (int i = 0; i < tabs.Length; i++)
        {
            GameSalonDyeChangeNextItemView tab = Node(manager.allItemGrid.transform, tabs[i] + "Tab", typeof(Image)).AddComponent<GameSalonDyeChangeNextItemView>();
            tab.itemID = tabs[i];
            tab.index = i + 1;
            tab.sceneManager = manager;
            tab.bjImage = tab.GetComponent<Image>();
            tab.iconImage = Node(tab.transform, "Icon", typeof(Image)).GetComponent<Image>();
        }
        // The germ comb goes into step 5, the last of the six.
        SalonGerms(steps[5].transform, t, head);
        // Activating the root here wakes every salon view at once, with all fields already filled.
        root.SetActive(true);
    }

    // A grid is the content of a scroll view, which keeps it within its range, in the item
    // panel that waits off the right edge until the dye step slides it in.
    static GameObject SalonGrid(Transform panel, string name, float y)
    {
        // The grid is a child of its ScrollRect and becomes that ScrollRect's content.
        GameObject view = UI(panel, name + "View", typeof(ScrollRect));
        view.transform.localPosition = new Vector3(0, y, 0);
        GameObject grid = UI(view.transform, name);
        view.GetComponent<ScrollRect>().content = grid.GetComponent<RectTransform>();
        return grid;
    }

    // The germ comb, a tool of its step: combing the head opens the bug panel; its four bugs die
    // when tapped.
    static void SalonGerms(Transform step, Transform t, Vector3 head)
    {
        // The germ tools are shifted 3 units right within step 5.
        GameObject items = Node(step, "GermItems");
        items.transform.localPosition = new Vector3(3f, 0, 0);
        GameSalonBacteriaVombItemView germComb = Node(items.transform, "GermComb").AddComponent<GameSalonBacteriaVombItemView>();
        germComb.Trigger = Node(germComb.transform, "trigger");
        // GermHead gets the same placement and box size as the head hit boxes: the head point
        // moved one unit back, 3 × 2 × 1. It starts inactive.
        germComb.mCollider = Node(t, "GermHead", typeof(BoxCollider));
        germComb.mCollider.transform.position = head + Vector3.back;
        germComb.mCollider.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
        germComb.mCollider.SetActive(false);
        // The bug panel starts hidden. The shield is a separate node under the salon root, not
        // under the panel.
        GameObject panel = Node(t, "BacteriaPanel", typeof(RectTransform));
        panel.SetActive(false);
        germComb.BacteriaPanel = panel;
        germComb.BacteriaPanelShield = Node(t, "BacteriaShield");
        Node(panel.transform, "gray", typeof(Image));
        // Bugs alternate by number. Even ones (2 and 4) get a move view that travels within -100
        // to 100 at speed 50 and flips between an "a" and a "b" sprite. Odd ones (1 and 3) get an
        // Animation-driven view. Both kinds get a dead sprite named after their number.
        for (int i = 1; i <= 4; i++)
        {
            GameObject bug = Node(panel.transform, "bug" + i);
            GameObject body = Node(bug.transform, "body", typeof(Image));
            if (i % 2 == 0)
            {
                GameSalonBugMoveView move = bug.AddComponent<GameSalonBugMoveView>();
                move.target = body;
                move.range = new Vector2(-100f, 100f);
                move.Speed = 50;
                move.targetSpr = SalonSprite("bacteria_dead_" + i);
                move.sptires = new[] { SalonSprite("bacteria_a_" + i), SalonSprite("bacteria_b_" + i) };
            }
            else
            {
                GameSalonBugAniView ani = bug.AddComponent<GameSalonBugAniView>();
                ani.target = body;
                ani.anim = bug.AddComponent<Animation>();
                ani.targetSpr = SalonSprite("bacteria_dead_" + i);
            }
        }
        // The panel's Close child carries the view that closes the bug panel.
        Node(panel.transform, "Close").AddComponent<GameSalonCloseBugPanelView>();
    }

    /// <summary>
    /// Both boxes get identical placement and size and start inactive. Callers get back two
    /// separate objects on every call.
    /// </summary>
    static void SalonHeadColliders(Transform t, Vector3 head, out GameObject hair, out GameObject twinTails)
    {
        hair = Node(t, "HeadHit", typeof(BoxCollider));
        twinTails = Node(t, "TwinTailsHit", typeof(BoxCollider));
        foreach (GameObject go in new[] { hair, twinTails })
        {
            go.transform.position = head + Vector3.back;
            go.GetComponent<BoxCollider>().size = new Vector3(3f, 2f, 1f);
            go.SetActive(false);
        }
    }

    /// <summary>
    /// Each item prefab holds its view on an "item" child, with icon, head, lock, free, select and
    /// rank children.
    /// </summary>
    static void SalonItemPrefab(string path, SalonItemType type)
    {
        GameObject prefab = Prefab(path);
        GameObject item = Node(prefab.transform, "item", typeof(Image));
        GameSalonItemView view = item.AddComponent<GameSalonItemView>();
        view.type = type;
        view.mTargetImage = Node(item.transform, "icon", typeof(Image)).GetComponent<Image>();
        view.hairHead = Node(item.transform, "head", typeof(Image)).GetComponent<Image>();
        view.mLockekObj = Node(item.transform, "lock");
        view.mGetFreeObj = Node(item.transform, "free");
        view.mSelectObj = Node(item.transform, "select");
        view.rankLockUI = Node(item.transform, "rank", typeof(Image));
    }

    /// <summary>
    /// A 4 × 4 blank texture is used whole. A zero pivot puts the sprite's origin at its
    /// bottom-left corner. Only the name tells one sprite from another.
    /// </summary>
    static Sprite SalonSprite(string name)
    {
        Sprite sprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        sprite.name = name;
        return sprite;
    }

    // The main camera in front of the character's face, looking at it.
    static void FaceCamera()
    {
        // The camera sits 1.1 up and 0.6 forward. The 180° turn about Y makes it face down the
        // negative z axis, back toward the origin.
        Camera.main.transform.position = new Vector3(0, 1.1f, 0.6f);
        Camera.main.transform.rotation = Quaternion.Euler(0, 180f, 0);
    }

    // The spa's steps in their order, each with its button and its plate of tools.
    static readonly AssetCategoryType[] spaSteps = { AssetCategoryType.Spa_Cleanser, AssetCategoryType.Spa_Mask,
        AssetCategoryType.Spa_Pimple, AssetCategoryType.Spa_Nosestrip, AssetCategoryType.Spa_Pouch, AssetCategoryType.Spa_Concealer };

    // The spa: a camera on the character's face, the step buttons, the UI camera holding the tray
    // the chosen step's tools lie on, and the water nozzle that rinses the face.
    static void SpaContent(GameSpaSceneManager manager)
    {
        // The spa shares the salon's camera placement, scene buttons and star bar.
        FaceCamera();
        SceneButtons(manager);
        StarBar(manager.transform);
        // GameObject.Find returns only active objects, so an active object named "Canvas" must
        // exist. Each step's button is named after its enum value.
        foreach (AssetCategoryType step in spaSteps) Button(GameObject.Find("Canvas").transform, step.ToString());
        // SpaUI is 10 units along the UI camera's local z, in front of it, so the tray lies in
        // that camera's view.
        Camera ui = UICamera();
        Transform t = Node(ui.transform, "SpaUI").transform;
        t.localPosition = new Vector3(0, 0, 10f);
        // The drag parent's image is disabled, so the object serves only as a parent.
        Node(t, "Spa_ToolsDragParent", typeof(Image)).GetComponent<Image>().enabled = false;
        manager.plateParent = Node(t, "Plate").transform;
        manager.plateParent.localPosition = new Vector3(-6f, -4f, 0);
        // The nozzle is filled while inactive and activated at the end of the method, so its view
        // wakes with the particle and masks in place. Its box is a 0.05 cube.
        GameObject nozzle = new GameObject("Nozzle", typeof(BoxCollider));
        nozzle.SetActive(false);
        nozzle.GetComponent<BoxCollider>().size = Vector3.one * 0.05f;
        GameSpaNozzleItemView spray = nozzle.AddComponent<GameSpaNozzleItemView>();
        spray.waterParticle = Node(nozzle.transform, "water", typeof(ParticleSystem), typeof(AudioSource)).GetComponent<ParticleSystem>();
        // Each of the four masks is its own fresh 8 × 8 white texture. None are shared.
        spray.brushMask = SpaMask(8);
        spray.eraseMask = SpaMask(8);
        spray.cleanserEraseCanvasMask = SpaMask(8);
        spray.maskEraseCanvasMask = SpaMask(8);
        nozzle.SetActive(true);
    }

    // A step's tools: a brush (the mask's with the cucumber slices), the pimple needle and swab
    // with the sparkle they play where they pop, or the nose strip in the holder that hides once
    // it is peeled off.
    static void SpaPlate(AssetCategoryType step)
    {
        // For Spa_Nosestrip, only the strip holder is built and the method returns before any
        // brush. Every other step gets a brush at x 0. Pimple also adds the effect particle and a
        // swab at x 1.5, and only Mask goes on to add the cucumber.
        Transform plate = Prefab("Spa/" + step).transform;
        if (step == AssetCategoryType.Spa_Pimple) Node(plate, "effect", typeof(ParticleSystem));
        if (step == AssetCategoryType.Spa_Nosestrip)
        {
            GameObject holder = Node(plate, "NoseStripHolder");
            GameObject stripGo = Node(holder.transform, "NoseStrip", typeof(Image), typeof(CanvasGroup));
            Node(stripGo.transform, "image", typeof(Image));
            GameSpaDropPaintItemView strip = stripGo.AddComponent<GameSpaDropPaintItemView>();
            strip.targetCategoryType = step;
            strip.targetPutPos = new Vector3(-2f, 4f, 0);
            // The strip hides nothing when peeled, but it gets an empty array rather than null.
            strip.hideObjs = new GameObject[0];
            strip.processBarImage = Node(stripGo.transform, "Process", typeof(Image)).GetComponent<Image>();
            Node(strip.processBarImage.transform, "ProcessBar", typeof(Image));
            return;
        }
        SpaBrush(plate, step, 0);
        if (step == AssetCategoryType.Spa_Pimple) SpaBrush(plate, AssetCategoryType.Spa_PimpleSwab, 1.5f);
        // Cleanser, Pouch and Concealer stop here with their single brush.
        if (step != AssetCategoryType.Spa_Mask) return;
        GameObject cucumber = Node(plate, "Cucumber", typeof(Image), typeof(CanvasGroup));
        cucumber.transform.localPosition = new Vector3(1.5f, 0, 0);
        GameSpaDropItemView drop = cucumber.AddComponent<GameSpaDropItemView>();
        drop.targetCategoryType = step;
        drop.hideObjs = new[] { Node(cucumber.transform, "shadow") };
    }

    // A brush-like tool; the concealer's sparkle plays while it touches the face.
    static void SpaBrush(Transform plate, AssetCategoryType type, float x)
    {
        // Each brush is named after its category type and carries its own shadow, which goes into
        // hideObjs, and its three 8 × 8 masks.
        GameObject go = Node(plate, type.ToString(), typeof(Image), typeof(CanvasGroup), typeof(AudioSource));
        go.transform.localPosition = new Vector3(x, 0, 0);
        if (type == AssetCategoryType.Spa_Concealer) Node(go.transform, "sparkle", typeof(ParticleSystem));
        GameSpaPaintItemView paint = go.AddComponent<GameSpaPaintItemView>();
        paint.targetCategoryType = type;
        paint.hideObjs = new[] { Node(go.transform, "shadow") };
        paint.brushMask = SpaMask(8);
        paint.eraseMask = SpaMask(8);
        paint.canvasMask = SpaMask(8);
    }

    // The make-up: the face camera, a button for each of its categories, the item list (a scroll
    // view) with the one drag tool the paint items hand their strokes to, and the list's item
    // prefabs: a paint item and a worn one.
    static void MakeupContent(GameMakeupSceneManager manager)
    {
        // Make-up reuses the face camera, scene buttons and star bar from the other face scenes.
        FaceCamera();
        SceneButtons(manager);
        StarBar(manager.transform);
        // Every category value is tried. Categories with no holder are skipped. The others need at
        // least one entry in assetsHolderList, and only those whose first entry's scene is
        // "MakeUp" get a button.
        foreach (AssetCategoryType type in System.Enum.GetValues(typeof(AssetCategoryType)))
        {
            TallenorDressCategoryConfigHolder category = TallenorAssetsManager.instance.GetTargetCategoryHolder(type);
            if (category != null && category.assetsHolderList[0].scene == "MakeUp") Button(GameObject.Find("Canvas").transform, type.ToString());
        }
        Camera ui = UICamera();
        // SetParent with worldPositionStays false keeps the local values. The next line then puts
        // the UI 10 units in front of the UI camera.
        Transform root = Node(null, "MakeupUI").transform;
        root.SetParent(ui.transform, false);
        root.localPosition = new Vector3(0, 0, 10f);
        // The item list sits 6 units left. Its Content child is assigned as the ScrollRect's
        // content and given to the manager.
        GameObject list = Node(root, "List", typeof(ScrollRect));
        list.transform.localPosition = new Vector3(-6f, 0, 0);
        manager.itemList = list.GetComponent<ScrollRect>();
        manager.itemList.content = Node(list.transform, "Content", typeof(RectTransform)).GetComponent<RectTransform>();
        GameMakeupDragToolView tool = Node(root, "MakeupTool").AddComponent<GameMakeupDragToolView>();
        tool.toolImage = Node(tool.transform, "image", typeof(Image)).GetComponent<Image>();

        // The paint item prefab shows its content in two icon images, icon0 and icon1.
        GameObject paint = Prefab("UIPrefabs/MakeupPaintItem");
        MakeupPaintItemView item = paint.AddComponent<MakeupPaintItemView>();
        item.lockUI = Node(paint.transform, "lock");
        item.getfreeUI = Node(paint.transform, "free");
        item.rankLockUI = Node(paint.transform, "rank", typeof(Image));
        item.contentImages = new[] { Node(paint.transform, "icon0", typeof(Image)).GetComponent<Image>(), Node(paint.transform, "icon1", typeof(Image)).GetComponent<Image>() };

        // As in the salon, the worn item's view sits on an "item" child of the prefab.
        GameObject wear = Prefab("UIPrefabs/MakeupWearItem");
        GameMakeupWearItemView worn = Node(wear.transform, "item").AddComponent<GameMakeupWearItemView>();
        worn.mTargetImage = Node(worn.transform, "icon", typeof(Image)).GetComponent<Image>();
        worn.mLockekObj = Node(worn.transform, "lock");
        worn.mGetFreeObj = Node(worn.transform, "free");
        worn.mSelectObj = Node(worn.transform, "select");
        worn.rankLockUI = Node(worn.transform, "rank", typeof(Image));
        // The make-up root is explicitly made active once all its parts are set.
        root.gameObject.SetActive(true);
    }

    // A clear texture with one opaque pixel at each spot (x, y pairs).
    static Texture2D SpaSpots(params int[] spots)
    {
        // The spot arguments must come in pairs: an odd count makes spots[i + 1] read past the end
        // and throw. Apply uploads the SetPixel changes to the texture.
        Texture2D texture = new Texture2D(16, 16);
        for (int i = 0; i < spots.Length; i += 2) texture.SetPixel(spots[i], spots[i + 1], Color.red);
        texture.Apply();
        return texture;
    }

    // A plain white mask: the whole area, full strength.
    static Texture2D SpaMask(int size)
    {
        // SetPixels needs exactly one colour per pixel, which is why the array holds size × size
        // entries (64 for 8).
        Texture2D mask = new Texture2D(size, size);
        Color[] white = new Color[size * size];
        for (int i = 0; i < white.Length; i++) white[i] = Color.white;
        mask.SetPixels(white);
        mask.Apply();
        return mask;
    }

    // The clinic: the patient's sick spots, a tool for each, the X-ray machine with its three
    // bone games (five pieces each), the heart-beat monitor, the hand tip and the finish panel
    // with its checklist, and the Home and Next buttons.
    static void ClinicContent(GameClinicSceneManager manager)
    {
        // The clinic is built under an inactive root that is activated at the end of the method,
        // so its views wake fully set up.
        UICamera();
        SceneButtons(manager);
        StarBar(manager.transform);
        GameObject root = new GameObject("Clinic");
        root.SetActive(false);
        Transform t = root.transform;
        // One Shield image is handed to every tool and to the X-ray machine.
        GameObject shield = Node(t, "Shield", typeof(Image));
        GameObject patient = Node(t, "Patient", typeof(Animation));
        patient.AddComponent<GameClinicPlayTargetAnimation>();
        GameObject hand = Node(t, "HandTip");
        hand.SetActive(false);
        // The hand-tip view is placed on the patient, while the hand it moves is a hidden sibling
        // under the clinic root.
        GameHandTipView handTip = patient.AddComponent<GameHandTipView>();
        handTip.handTip = hand.transform;
        GameObject finish = Node(t, "FinishPanel");
        finish.SetActive(false);
        manager.finishPanel = finish;
        GameClinicChecklistCtrl checklist = finish.AddComponent<GameClinicChecklistCtrl>();
        // All five tools get a checklist mark. Key and value are set by field name. Perspective
        // gets no sick spot and no tray tool, because the X-ray machine covers it.
        var marks = new System.Collections.Generic.List<ClinicCheckListMaping>();
        GameClinicItemId[] tools = { GameClinicItemId.Injector, GameClinicItemId.Termomete, GameClinicItemId.Stethoscope, GameClinicItemId.Pill, GameClinicItemId.Perspective };
        for (int i = 0; i < tools.Length; i++)
        {
            GameObject mark = Node(finish.transform, "check_" + tools[i]);
            ClinicCheckListMaping map = new ClinicCheckListMaping();
            SetField(map, "key", tools[i]);
            SetField(map, "value", mark.transform);
            marks.Add(map);
            if (tools[i] != GameClinicItemId.Perspective)
            {
                GameObject spot = Node(patient.transform, "spot_" + tools[i], typeof(BoxCollider));
                // Spots are placed at x = -6 + i × 3, so Injector is at -6, Termomete at -3,
                // Stethoscope at 0 and Pill at 3, all at y 2. ClinicTool uses the same i to line
                // the tray up below them.
                spot.transform.position = new Vector3(-6f + i * 3f, 2f, 0);
                GameClinicSickItemView sick = spot.AddComponent<GameClinicSickItemView>();
                sick.itemId = tools[i];
                sick.tipObj = Node(spot.transform, "tip");
                sick.tipObj.SetActive(false);
                ClinicTool(t, tools[i], i, shield);
            }
        }
        // The filled list is written into the checklist's m_CheckListItem field by name.
        SetField(checklist, "m_CheckListItem", marks);
        ClinicMachine(t, patient.transform, shield);
        GameObject monitor = Node(t, "HeartMonitor", typeof(AudioSource));
        GameClinicHeartBeatEffectView heart = monitor.AddComponent<GameClinicHeartBeatEffectView>();
        heart.heartBeatParentObj = Node(monitor.transform, "Stethoscope", typeof(Animation));
        heart.waveImg = Node(monitor.transform, "Wave", typeof(Image)).GetComponent<Image>();
        heart.waveImg.fillAmount = 0f;
        // Three hearts start scaled to zero. The wave image starts empty, with fill 0.
        heart.hearts = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            heart.hearts[i] = Node(monitor.transform, "heart" + i);
            heart.hearts[i].transform.localScale = Vector3.zero;
        }
        heart.speed = 4f;
        GameObject drawer = Node(t, "Drawer");
        // The tray is moved to its start position now, (0, -400, 0), so it begins off screen. The
        // tween then raises it to the origin in 0.3 seconds.
        GameLeanTweenPositionView slide = drawer.AddComponent<GameLeanTweenPositionView>();
        slide.target = Node(drawer.transform, "Tray");
        slide.initPosition = new Vector3(0, -400, 0);
        slide.targetPosition = new Vector3(0, 0, 0);
        slide.target.transform.localPosition = slide.initPosition;
        slide.time = 0.3f;
        slide.type = MoveType.Up;
        // The finish panel's Close child gets the panel itself to hide.
        GameClinicCloseFinishPanelView close = Node(finish.transform, "Close").AddComponent<GameClinicCloseFinishPanelView>();
        close.mFinishPabel = finish;
        root.SetActive(true);
    }

    /// <summary>
    /// Each tool's target object is named after its id in lower case, with every tool getting an
    /// "injector_04" child. Its bar starts full and scales from 1 to 0 at speed 2. The complete
    /// mark starts hidden.
    /// </summary>
    static void ClinicTool(Transform parent, GameClinicItemId id, int i, GameObject shield)
    {
        GameObject item = Node(parent, "item");
        item.transform.localPosition = new Vector3(-6f + i * 3f, -4f, 0);
        GameClinicItemView tool = item.AddComponent<GameClinicItemView>();
        tool.itemId = id;
        tool.shiledObj = shield;
        tool.selfGameObject = Node(item.transform, "icon", typeof(Image));
        tool.TargetGameObject = Node(item.transform, id.ToString().ToLower());
        tool.TargetGameObject.SetActive(false);
        tool.trigger = Node(tool.TargetGameObject.transform, "trigger");
        Node(tool.TargetGameObject.transform, "injector_04");
        GameObject bar = Node(tool.TargetGameObject.transform, "bar", typeof(Image));
        bar.GetComponent<Image>().fillAmount = 1f;
        GameScaleView scale = bar.AddComponent<GameScaleView>();
        scale.ValueFrom = 1f;
        scale.ValueTo = 0f;
        scale.speed = 2f;
        tool.mLockedObj = Node(item.transform, "lock");
        tool.mGetFreeObj = Node(item.transform, "free");
        tool.mCompleteObj = Node(item.transform, "complete");
        tool.mCompleteObj.SetActive(false);
    }

    /// <summary>
    /// The machine is scaled to 0.01. The bone mask is a hidden object written into m_BoneMask by
    /// field name.
    /// </summary>
    static void ClinicMachine(Transform parent, Transform patient, GameObject shield)
    {
        GameObject item = Node(parent, "Machine");
        item.transform.localScale = Vector3.one * 0.01f;
        GameClinicMeachinView machine = item.AddComponent<GameClinicMeachinView>();
        machine.itemId = GameClinicItemId.Perspective;
        machine.shiledObj = shield;
        machine.selfObj = Node(item.transform, "icon", typeof(Image));
        machine.TargetGameObject = Node(item.transform, "machine", typeof(Animation));
        machine.Trriger = Node(machine.TargetGameObject.transform, "trigger");
        machine.maskObj = Node(machine.TargetGameObject.transform, "mask");
        machine.mLockedObj = Node(item.transform, "lock");
        machine.mGetFreeObj = Node(item.transform, "free");
        machine.mCompleteObj = Node(item.transform, "complete");
        machine.mCompleteObj.SetActive(false);
        GameObject mask = Node(parent, "BoneMask");
        mask.SetActive(false);
        SetField(machine, "m_BoneMask", mask);
        machine.bones = new GameObject[3];
        machine.duanlie = new GameObject[3];
        machine.boneColliders = new GameObject[3];
        // Each of the three bones gets a hidden break object and a hidden hit box on the patient,
        // all three boxes at world (6, 2, 0). It also gets a hidden bone game under the clinic
        // root.
        for (int b = 0; b < 3; b++)
        {
            machine.duanlie[b] = Node(patient, "duanlie" + b);
            machine.duanlie[b].SetActive(false);
            GameObject hit = Node(patient, "bone" + b, typeof(BoxCollider));
            hit.transform.position = new Vector3(6f, 2f, 0);
            hit.AddComponent<GameClinicSickItemView>().itemId = GameClinicItemId.Perspective;
            hit.SetActive(false);
            machine.boneColliders[b] = hit;
            GameObject game = Node(parent, "BoneGame" + b, typeof(RectTransform));
            game.SetActive(false);
            machine.bones[b] = game;
            // Slots sit at x = -4 + p × 2, which is -4, -2, 0, 2 and 4, at y -2. Each piece starts
            // 2 units below its slot. Slots are numbered 1 to 5 while pieces are numbered 0 to 4.
            for (int p = 0; p < 5; p++)
            {
                GameObject slot = Node(game.transform, "slot" + (p + 1), typeof(BoxCollider));
                slot.transform.position = new Vector3(-4f + p * 2f, -2f, 0);
                GameClinicPieceDragItemView piece = Node(game.transform, "piece" + p).AddComponent<GameClinicPieceDragItemView>();
                piece.targetTrans = slot.transform;
                piece.intScale = 1f;
                piece.targetScale = 1.2f;
                piece.startPos = new Vector3(-4f + p * 2f, -4f, 0);
                // The slot was placed in world space, but tarPos copies its local position, which
                // is relative to the bone game object.
                piece.tarPos = slot.transform.localPosition;
            }
            // Each bone game has its own Close child.
            Node(game.transform, "Close").AddComponent<GameClinicCloseBoneGameView>();
        }
    }

}
