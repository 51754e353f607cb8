// The Home (face design) and Dress-up scenes: their grids, swatches and buttons, and the category
// and item prefabs their managers load by name.
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    // A scrolling grid of three columns.
    static Transform Grid(Transform parent, string name)
    {
        // Builds an object named name plus " Scroll" holding a grid child named name; for
        // "ItemGrideParent" that gives "ItemGrideParent Scroll" with "ItemGrideParent" under it.
        // The grid, not the scroll, is returned, so callers put cells under the grid.
        GameObject scroll = UI(parent, name + " Scroll", typeof(ScrollRect));
        GameObject grid = UI(scroll.transform, name, typeof(GridLayoutGroup));
        grid.GetComponent<GridLayoutGroup>().constraintCount = 3;
        return grid.transform;
    }

    static partial void HomeContent(GameHomeSceneManager manager)
    {
        RegisterHomePrefabs();
        // GameObject.Find only sees active objects, so the scene needs an active object named
        // "Canvas" here, or reading transform throws.
        Transform canvas = GameObject.Find("Canvas").transform;
        manager.categoryGrideTrans = Grid(canvas, "CategoryGrideParent");
        manager.itemGrideTrans = Grid(canvas, "ItemGrideParent");
        // Next stays scaled to nothing until the first pick pops it in.
        manager.nextButton = Button(canvas, "NextButton").gameObject;
        manager.nextButton.transform.localScale = Vector3.zero;
        Button(canvas, "HomeEditNameButton");
        Button(canvas, "HomeButton", 0, TallenorUIButtonId.BackHome).gameObject.AddComponent<HomeButtonFlurry>();
        // The two spheres beside the face take the skin colour the skin buttons pick.
        new GameObject("Sphere").AddComponent<MeshRenderer>();
        new GameObject("Sphere1").AddComponent<MeshRenderer>();
        manager.colorUI = UI(canvas, "SkinColors").transform;
        // Six skin buttons: i runs 0 to 5, so i = 2 makes "skinother_3" with morph index 2; names
        // count from 1 and indexes from 0.
        for (int i = 0; i < 6; i++)
        {
            GameObject skin = UI(manager.colorUI, "skinother_" + (i + 1), typeof(Image));
            // AddComponent on an inactive object defers the component's Awake until activation, so
            // it runs only after the fields below are set.
            skin.SetActive(false);
            ChangeSkin view = skin.AddComponent<ChangeSkin>();
            view.selectEffectObj = UI(skin.transform, "Select");
            SetField(view, "selfName", skin.name);
            SetField(view, "targetMorphIndex", i);
            skin.SetActive(true);
        }
    }

    static void RegisterHomePrefabs()
    {
        // A category button takes its category when made and selects it when tapped.
        UIPrefab("Home_Category_Button", typeof(Image), typeof(HomeUICategoryView));

        // The face item's view sits on the root, beside its Image, with child markers for
        // selection, lock and the free offer.
        GameObject face = UIPrefab("Home_FaceDesign_Item");
        face.AddComponent<Image>();
        HomeUIItemView item = face.AddComponent<HomeUIItemView>();
        item.selectEffectObj = UI(face.transform, "Select");
        item.lockEffectObj = UI(face.transform, "Lock");
        item.getFreeObj = UI(face.transform, "GetFree");
        item.getFreeEffect = UI(face.transform, "GetFreeEffect");

        // The eye colour and eyebrow items: a cell whose "changeImage" is the wear button.
        GameObject makeup = UIPrefab("Home_Makeup_Item");
        // Here the view lives on the "changeImage" child, not on the prefab root, and its target
        // image is that child's own Image.
        GameObject image = UI(makeup.transform, "changeImage", typeof(Image));
        GameMakeupWearItemView wear = image.AddComponent<GameMakeupWearItemView>();
        wear.mTargetImage = image.GetComponent<Image>();
        wear.mLockekObj = UI(image.transform, "Lock");
        wear.mGetFreeObj = UI(image.transform, "GetFree");
        wear.mSelectObj = UI(image.transform, "Select");
        wear.rankLockUI = UI(image.transform, "RankLock", typeof(Image));
        wear.getFreeEffect = UI(image.transform, "GetFreeEffect");
    }

    static partial void DressupContent(GameDressupSceneManager manager)
    {
        RegisterDressupPrefabs();
        Transform canvas = GameObject.Find("Canvas").transform;
        // Only the item grid is handed to the manager; the big-category grid is made but not
        // stored.
        Grid(canvas, "Gride - BigCategory");
        manager.itemGrideTrans = Grid(canvas, "Gride - Items");
        SceneButtons(manager);
        StarBar(manager.transform);
        new GameObject("Canvas_SceneBg_Texture");
        // The colour swatches; a click tints the worn item of the chosen category.
        Transform colors = UI(canvas, "ColorPanel").transform;
        // Swatch i gets tint i and the ChangeColorType whose value is i; for example, i = 1 pairs
        // red with (ChangeColorType)1, and the swatch is named after that enum value.
        Color[] tints = { Color.white, Color.red, Color.blue, Color.green, Color.yellow };
        for (int i = 0; i < tints.Length; i++)
        {
            GameObject swatch = UI(colors, ((ChangeColorType)i).ToString(), typeof(Image));
            // Kept inactive while its fields are set, as with the skin buttons, so the view starts
            // with its colour and effect in place.
            swatch.SetActive(false);
            GameDressupChangeColorView view = swatch.AddComponent<GameDressupChangeColorView>();
            view.targetColorType = (ChangeColorType)i;
            view.targetChangeColor = tints[i];
            view.selectEffectObj = UI(swatch.transform, "Select");
            swatch.SetActive(true);
        }
    }

    static void RegisterDressupPrefabs()
    {
        GameObject category = UIPrefab("Dressup_Category_Button");
        category.AddComponent<Image>();
        category.AddComponent<GameDressupCategoryView>().contentImage = UI(category.transform, "Content", typeof(Image)).GetComponent<Image>();

        // The dress-up item takes the same fields as the makeup item, but its view sits on the
        // root and its image is the "Icon" child.
        GameObject item = UIPrefab("Dressup_Item");
        GameDressupItemView view = item.AddComponent<GameDressupItemView>();
        view.mTargetImage = UI(item.transform, "Icon", typeof(Image)).GetComponent<Image>();
        view.mLockekObj = UI(item.transform, "Lock");
        view.mGetFreeObj = UI(item.transform, "GetFree");
        view.mSelectObj = UI(item.transform, "Select");
        view.rankLockUI = UI(item.transform, "RankLock", typeof(Image));
        view.getFreeEffect = UI(item.transform, "GetFreeEffect");
    }
}
