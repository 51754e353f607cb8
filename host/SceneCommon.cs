// Prefabs that views of any scene load by path: the tip dialog, the alert view, the store popups
// and the guide's arrow by the Next button. Missing art is blank; each prefab holds the objects
// and fields its views read. Also the popup button that the popup files share.
using TabTale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void CommonContent()
    {
        CommonPrefab("UIPrefabs/GameTipDialogPrefab", TipDialogPrefab());
        CommonPrefab("UIPrefabs/ShowAlertViewUIPrefab", AlertViewPrefab());
        CommonPrefab("MiniStorePrefab", StorePrefab("Mini"));
        CommonPrefab("NormalStorePrefab", StorePrefab("Normal"));
        CommonPrefab("nextguide", NextGuidePrefab());
    }

    // Built inactive so no script runs, then kept as an asset.
    static void CommonPrefab(string path, GameObject root)
    {
        EngineLoop.RegisterAsset(path, root);
        root.SetActive(true);
    }

    // A left and a right panel, each a bubble holding its text, and a hidden hint hand.
    static GameObject TipDialogPrefab()
    {
        GameObject root = Node(null, "GameTipDialogPrefab", typeof(RectTransform));
        GameTipDialogUIView view = root.AddComponent<GameTipDialogUIView>();
        view.dialogUiParentLeft = TipPanel(root.transform, "DialogLeft");
        view.dialogUiParentRight = TipPanel(root.transform, "DialogRight");
        return root;
    }

    static GameObject TipPanel(Transform parent, string name)
    {
        GameObject panel = Node(parent, name, typeof(RectTransform));
        GameObject bubble = Node(panel.transform, "Bubble", typeof(Image));
        Node(bubble.transform, "Text", typeof(Text));
        GameObject hands = Node(panel.transform, "TipHandParent");
        Node(hands.transform, "Hand", typeof(Image)).SetActive(false);
        return panel;
    }

    // Title, message and two buttons named as the alert's caller reads them; each closes the alert.
    static GameObject AlertViewPrefab()
    {
        GameObject root = Node(null, "ShowAlertViewUIPrefab", typeof(RectTransform));
        GameUIAlertViewContentAdjuster adjuster = root.AddComponent<GameUIAlertViewContentAdjuster>();
        adjuster.title = Node(root.transform, "Title", typeof(Text)).GetComponent<Text>();
        adjuster.message = Node(root.transform, "Message", typeof(Text)).GetComponent<Text>();
        adjuster.buttonOne = AlertButton(root, "ShowAlertViewOne");
        adjuster.buttonTwo = AlertButton(root, "ShowAlertViewTwo");
        return root;
    }

    static Text AlertButton(GameObject popup, string name)
    {
        GameObject button = PopupButton(popup, name, ModalClose(popup)).gameObject;
        button.AddComponent<TallenorNameButtonView>();
        button.transform.localPosition = new Vector3(0, -120, 0);
        return Node(button.transform, "Label", typeof(Text)).GetComponent<Text>();
    }

    // The arrow that blinks beside a scene's Next button while the guide runs.
    static GameObject NextGuidePrefab()
    {
        GameObject root = UI(null, "nextguide", typeof(Image));
        NextGuideControl blink = root.AddComponent<NextGuideControl>();
        SetField(blink, "showTime", 0.5f);
        SetField(blink, "showIntervalTime", 0.5f);
        return root;
    }

    // The store popup: its close button shrinks the popup away, which closes it, and logs which
    // store was closed.
    static GameObject StorePrefab(string storeType)
    {
        GameObject root = Node(null, storeType + "StorePrefab", typeof(RectTransform));
        TallenorUIPopupView popup = root.AddComponent<TallenorUIPopupView>();
        popup.popupName = root.name;
        TallenorUIButtonView button = PopupButton(root, "StoreCloseButton", popup.DisappearPopupView);
        GameStoreCloseFlurryView close = button.gameObject.AddComponent<GameStoreCloseFlurryView>();
        close.eventName = "Store_Close";
        close.parameterNams = new[] { "Store_Type" };
        close.parameterValues = new[] { storeType };
        return root;
    }

    // A popup's named button as its prefab wires it: before it reports its name it runs its
    // calls, the last one closing the popup (a copy's button calls the copy's views).
    static TallenorUIButtonView PopupButton(GameObject popup, string name, params UnityAction[] calls)
    {
        TallenorUIButtonView button = Button(popup.transform, name);
        button.handleEvents = true;
        button.targetEvent = new UnityEvent();
        foreach (UnityAction call in calls) button.targetEvent.AddListener(call);
        return button;
    }

    // The close of a popup that the modality manager opens: the modal view on its root.
    static UnityAction ModalClose(GameObject popup)
    {
        AppModalView modal = popup.GetComponent<AppModalView>();
        return (modal != null ? modal : popup.AddComponent<AppModalView>()).Close;
    }
}
