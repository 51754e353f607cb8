using UnityEngine;

// One speaker of a story dialog and how its lines close.
public class TallenorStoryDialogDataModel
{
    public string ItemPerfabPath;
    public string name = string.Empty;
    public string[] contentTexts = new string[0];
    // Zero keeps the prefab's own position.
    public Vector2 itemRootPosition;
    public Vector2 TextRootPosition;

    public bool hasMask = true;
    public bool canClickMaskClose = true;
    public bool backEvent = true;
    // Each line waits for the bubble's button.
    public bool buttonEnable = false;
    public bool autoClose = false;
    public float autoCloseTime = 4f;
    // The "tap to go on" tip appears tipDelayTime after a line starts.
    public bool tipEnable = false;
    public float tipDelayTime = 2f;
}
