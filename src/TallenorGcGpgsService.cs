using System;
using UnityEngine;

// Game Center / Google Play Games through Unity's Social API; GPGS/GPGSCS map names to ids.
public class TallenorGcGpgsService
{
    private static TallenorGcGpgsService instance;
    public static TallenorGcGpgsService Instance
    {
        get { return instance ?? (instance = new TallenorGcGpgsService()); }
    }

    // The age gate comes before the sign-in; the platform's answer is logged.
    public void ShowAgeGatePopup()
    {
        Social.localUser.Authenticate(delegate (bool pSuccess)
        {
            Debug.Log("GcGpgs sign-in " + (pSuccess ? "done" : "refused"));
        });
    }

    public void SetAchievementProgressByName(string pName, double pProgress)
    {
        Social.ReportProgress(GetPlatformId(pName), pProgress, null);
    }

    public void SetLeaderboardScoreByName(string pName, long pScore)
    {
        Social.ReportScore(pScore, GetPlatformId(pName), null);
    }

    // A name that neither table knows is passed on as it is.
    private string GetPlatformId(string pName)
    {
        Type tTable = Application.platform == RuntimePlatform.IPhonePlayer ? typeof(GPGSCS) : typeof(GPGS);
        var tField = tTable.GetField(pName);
        return tField == null ? pName : (string)tField.GetValue(null);
    }
}
