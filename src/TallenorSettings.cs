// The game's switches. isRvTestMode is handed with every rewarded-ad request; it stays off.
public class TallenorSettings
{
    private static TallenorSettings instance;
    public static TallenorSettings Instance
    {
        get { return instance ?? (instance = new TallenorSettings()); }
    }

    public bool isRvTestMode = false;
}
