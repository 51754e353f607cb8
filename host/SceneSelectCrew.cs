// The select-crew scene: the crews stand in a row before the main camera, the main character
// before its own camera; the UI holds the arrows, the page dots, the two skin colour bars with
// their colour buttons, the select button and the panel of lock badges (prefab CrewLockItem).
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void SelectCrewContent(GameSelectCrewSceneManager manager)
    {
        Transform root = manager.transform;
        SetField(manager, "mDistance", 5f);
        GameObject characterCamera = Node(root, "CharacterCamera", typeof(Camera));
        characterCamera.transform.position = new Vector3(20f, 0.8f, -6f);
        SetField(manager, "CharacterCamera", characterCamera);

        GameObject uiCamera = Node(root, "UICamera", typeof(Camera));
        uiCamera.GetComponent<Camera>().orthographic = true;
        GameObject ui = Node(uiCamera.transform, "Canvas", typeof(Canvas));
        GameObject lockPanel = Node(ui.transform, "CrewLockPanel", typeof(RectTransform));
        SetField(manager, "mCrewLockPanel", lockPanel);
        GameObject pages = Node(ui.transform, "Pages", typeof(RectTransform));
        Node(pages.transform, "page0", typeof(Image));
        SetField(manager, "pages", pages);
        SetField(manager, "pageSelect", Node(ui.transform, "PageSelect", typeof(Image)));
        SetField(manager, "leftbtn", ArrowButton(ui.transform, "LeftBtn"));
        SetField(manager, "rightbtn", ArrowButton(ui.transform, "RightBtn"));
        SetField(manager, "skinbarLeft", SkinBar(ui.transform, "_L"));
        SetField(manager, "skinbarRight", SkinBar(ui.transform, "_R"));
        SetField(manager, "mSelectBtn", Node(ui.transform, "Select", typeof(Image)).AddComponent<TallenorNameButtonView>());
        SetField(manager, "selectBtnState", new[] { new Sprite { name = "select_on" }, new Sprite { name = "select_off" } });

        // A crew's lock badge follows its crew on screen; its lock shows while the crew is locked.
        GameObject badge = UIPrefab("SelectCrew/CrewLockItem");
        badge.AddComponent<Image>();
        CrewGroundControl ground = badge.AddComponent<CrewGroundControl>();
        ground.lockObj = Node(badge.transform, "Lock", typeof(Image));
    }

    // The arrow that moves on ([0]) and its greyed form ([1]).
    static GameObject[] ArrowButton(Transform parent, string name)
    {
        GameObject on = Node(parent, name, typeof(Image));
        on.AddComponent<TallenorNameButtonView>();
        return new[] { on, Node(parent, name + "Off", typeof(Image)) };
    }

    // Three colour buttons (color1_L...) and the mark of the chosen one.
    static SkinColorBarControl SkinBar(Transform parent, string side)
    {
        GameObject bar = Node(parent, "SkinBar" + side, typeof(RectTransform));
        SkinColorBarControl control = bar.AddComponent<SkinColorBarControl>();
        control.selectMarks = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            GameObject button = Node(bar.transform, "color" + (i + 1) + side, typeof(Image));
            button.AddComponent<TallenorNameButtonView>();
            control.selectMarks[i] = Node(button.transform, "Mark", typeof(Image));
        }
        return control;
    }
}
