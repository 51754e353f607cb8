// The name editor popup (UIPrefabs/HomeEditNameUIPrefab) that Home, the rank table and its own
// row open: the name field (TextEditView's edit text, with its input field and placeholder), the
// hint shown while the field is empty, and the OK and close buttons whose names their openers
// handle. OK keeps the typed name; both close the popup.
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static void EditNamePrefab()
    {
        GameObject root = UI(null, "HomeEditNameUIPrefab", typeof(Image), typeof(AppModalView));
        TextEditView edit = root.AddComponent<TextEditView>();
        GameObject field = UI(root.transform, "NameField", typeof(Text), typeof(InputField));
        InputField input = field.GetComponent<InputField>();
        input.textComponent = field.GetComponent<Text>();
        input.placeholder = UI(field.transform, "Placeholder", typeof(Text)).GetComponent<Text>();
        edit.targetEditText = input.textComponent;
        edit.targetText = UI(root.transform, "Hint", typeof(Text)).GetComponent<Text>();
        PopupButton(root, "HomeEditNameOk", edit.ProcessTextChangeEvent, ModalClose(root));
        PopupButton(root, "HomeEditNameClose", ModalClose(root));
        CommonPrefab("UIPrefabs/HomeEditNameUIPrefab", root);
    }
}
