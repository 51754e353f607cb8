// Story dialog state: until timeCount a back press only closes the shown line (sets it to 0).
public class TallenorDialogManager
{
    private static TallenorDialogManager instance;
    public static TallenorDialogManager Instance
    {
        get { return instance ?? (instance = new TallenorDialogManager()); }
    }

    public float timeCount;
}
