using UnityEngine;

public static class TallenorCommonAndroid
{
    // The device language as an Android locale code ("zh_CN", "ja", "ko", "ru"; "en" otherwise).
    public static string GetCurrentLanguage()
    {
        switch (Application.systemLanguage)
        {
            case SystemLanguage.Chinese:
                return "zh_CN";
            case SystemLanguage.Japanese:
                return "ja";
            case SystemLanguage.Korean:
                return "ko";
            case SystemLanguage.Russian:
                return "ru";
        }
        return "en";
    }
}
