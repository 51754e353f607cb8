// The main scene: the character in front of the town, the activity menu of places that slides in
// beside it, lock badges on the paid places, the phone, the tutorial guide (hand, dialog, mask),
// the dress-code label and the crew head. The story dialogs live on the
// persistent dialog canvas, since every scene's stories use the one manager.
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static readonly GameSceneID[] menuPlaces =
    {
        GameSceneID.Dress, GameSceneID.Home, GameSceneID.HairSalon, GameSceneID.Spa, GameSceneID.MakeUp, GameSceneID.Clinic,
        GameSceneID.Gym, GameSceneID.Restaurant, GameSceneID.Photo, GameSceneID.CoverShoot, GameSceneID.Dance, GameSceneID.Map, GameSceneID.SelectCrew
    };

    // On the persistent dialog canvas: the story dialog manager, its mask and the bubbles' parent.
    static void StoryDialogContent(Transform dialogCanvas)
    {
        GameObject story = Node(dialogCanvas, "StoryDialog", typeof(RectTransform));
        story.SetActive(false);
        TallenorStoryDialogManager manager = story.AddComponent<TallenorStoryDialogManager>();
        // A tap on the mask closes the line shown.
        GameObject mask = Node(story.transform, "Mask", typeof(Image), typeof(Button));
        mask.GetComponent<Button>().onClick.AddListener(manager.OnMaskClose);
        SetField(manager, "m_Mask", mask);
        SetField(manager, "m_ItemParent", Node(story.transform, "Items", typeof(RectTransform)).transform);
        story.SetActive(true);
    }

    static partial void MainSceneContent(GameMainSceneManager manager)
    {
        Transform root = manager.transform;
        Camera.main.transform.position = new Vector3(0.1f, 1f, -6f);

        GameObject ui = Node(root, "MainUI", typeof(RectTransform));
        GameMainSceneUIControl uiControl = ui.AddComponent<GameMainSceneUIControl>();
        SetField(manager, "m_MainSceneUIControl", uiControl);
        GameObject store = Node(ui.transform, "StoreButton", typeof(Image));
        store.AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Store;
        uiControl.tutorialHideObjs = new[] { Node(ui.transform, "TopBar", typeof(Image)), store };
        // The stage in the town, where the guide's finger points once the routine is made.
        GameObject stage = Node(ui.transform, "ShowStage", typeof(Image));
        stage.transform.localPosition = new Vector3(-355, 30, 0);
        stage.AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Show;
        uiControl.fingerTip = Node(ui.transform, "FingerTip", typeof(Image)).GetComponent<RectTransform>();
        uiControl.fingerTip.gameObject.SetActive(false);
        uiControl.menuHidePos = new Vector3(800, 0, 0);
        uiControl.menuShowPos = new Vector3(300, 0, 0);
        uiControl.activityMenu = Node(ui.transform, "ActivityMenu", typeof(RectTransform)).GetComponent<RectTransform>();
        uiControl.activityMenu.localPosition = uiControl.menuHidePos;
        for (int i = 0; i < menuPlaces.Length; i++)
        {
            GameObject place = Node(uiControl.activityMenu, menuPlaces[i].ToString(), typeof(Image));
            place.transform.localPosition = new Vector3(0, 250 - 45 * i, 0);
            place.AddComponent<GameLoadLevelButtonView>().targetSceneId = menuPlaces[i];
            if (menuPlaces[i] == GameSceneID.Dress)
            {
                SceneEnterBtnControl enter = place.AddComponent<SceneEnterBtnControl>();
                enter.buttonImages = new[] { place.GetComponent<Image>() };
                SetField(manager, "mDressEnterBtnCtrl", enter);
            }
            GameProductId product;
            if (System.Enum.TryParse(menuPlaces[i].ToString(), out product))
            {
                // The paid places carry a lock badge until their product is bought.
                MapSceneLockView badge = Node(place.transform, "Lock", typeof(Image)).AddComponent<MapSceneLockView>();
                badge.lockType = LockGameObjectType.UI;
                badge.gameProductId = product;
            }
        }
        uiControl.activityMenu.gameObject.SetActive(false);

        GameObject phone = Node(root, "PhoneRoot");
        SetField(manager, "mPhoneAnimatorControl", Node(phone.transform, "Phone", typeof(Animator)).GetComponent<Animator>());

        // The tutorial guide: a mask, the pointing hand and the guide's sliding dialog.
        Node(root, "Camera_UI2", typeof(Camera)).GetComponent<Camera>().orthographic = true;
        GameObject guide = Node(root, "Guide", typeof(RectTransform));
        guide.SetActive(false);
        GuideSystemControl guideControl = guide.AddComponent<GuideSystemControl>();
        SetField(guideControl, "mask", Node(guide.transform, "Mask", typeof(Image)));
        GameObject hand = Node(guide.transform, "GuideHand", typeof(RectTransform));
        Node(hand.transform, "halo", typeof(Image));
        Node(hand.transform, "hand", typeof(Image)).transform.localPosition = new Vector3(40, -40, 0);
        Node(hand.transform, "clicktarget", typeof(Image)).AddComponent<TallenorNameButtonView>().buttonName = "guidebut";
        SetField(guideControl, "GuideHand", hand);
        SetField(guideControl, "guideTouchTarget", hand.GetComponent<RectTransform>());
        GameObject dialog = Node(guide.transform, "GuideDialog", typeof(RectTransform));
        Node(dialog.transform, "npc", typeof(Image));
        GameObject frame = Node(Node(dialog.transform, "dialoganchor").transform, "dialog_frame", typeof(Image));
        Node(frame.transform, "dialog_text", typeof(Text));
        SetField(guideControl, "guideDialog", dialog.AddComponent<MainSceneGuideDialogControl>());
        guide.SetActive(true);

        // The town's dress-code sign and the crew head in the corner.
        Node(root, "DressCodeSign", typeof(TextMesh)).AddComponent<MapDressCodeView>();
        GameMapCharacterChooseView head = Node(ui.transform, "CrewHead", typeof(Image)).AddComponent<GameMapCharacterChooseView>();
        head.roleDatas = new RoleHeadData[System.Enum.GetValues(typeof(GameCharacterTypes)).Length];
        int r = 0;
        foreach (GameCharacterTypes type in System.Enum.GetValues(typeof(GameCharacterTypes)))
        {
            head.roleDatas[r++] = new RoleHeadData { roleType = type, sprite = new Sprite { name = "head_" + type } };
        }
    }
}
