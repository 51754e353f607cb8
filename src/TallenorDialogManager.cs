using UnityEngine;

/// <summary>
/// Shared state of the story dialogs. timeCount is the time until which a shown line holds the
/// back key: a back press before then only sets it to 0, which closes that line.
/// </summary>
public class TallenorDialogManager
{
    private static TallenorDialogManager instance;
    public static TallenorDialogManager Instance
    {
        get { return instance ?? (instance = new TallenorDialogManager()); }
    }

    public float timeCount;

    public TallenorDialogManager()
    {
        instance = this;
    }
}
