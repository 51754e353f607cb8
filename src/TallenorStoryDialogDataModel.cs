using UnityEngine;

/// <summary>
/// One speaker of a story dialog: its bubble prefab, name and text keys, and how each line closes
/// (after autoCloseTime, on a mask tap, on its button, on the back key).
/// </summary>
public class TallenorStoryDialogDataModel
{
    public string ItemPerfabPath;
    public string name = string.Empty;
    public string[] contentTexts = new string[0];
    /// <summary>
    /// Zero keeps the prefab's own position.
    /// </summary>
    public Vector2 itemRootPosition;
    public Vector2 TextRootPosition;

    public bool hasMask = true;
    public bool canClickMaskClose = true;
    public bool backEvent = true;
    /// <summary>
    /// Each line waits for the bubble's button; pressing it on the last line runs the dialog's
    /// button callback.
    /// </summary>
    public bool buttonEnable = false;
    public bool autoClose = false;
    public float autoCloseTime = 4f;
    /// <summary>
    /// The "tap to go on" tip appears tipDelayTime after a line starts.
    /// </summary>
    public bool tipEnable = false;
    public float tipDelayTime = 2f;
}
