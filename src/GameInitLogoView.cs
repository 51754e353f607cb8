/*
 * Shows or hides this logo image according to the device language. On Android the language is
 * taken from the prefix of the device code; on other platforms it comes from Unity's
 * systemLanguage, and English is the default. The image is shown when the result being Chinese
 * matches IsChinese.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using TabTale;

public class GameInitLogoView : GameView
{
	/// <summary>
	/// Set on the Chinese variant of the logo: its image shows only for Chinese languages, while an
	/// instance with this flag off shows only for other languages.
	/// </summary>
	public bool IsChinese = false;
	#region Inherit（继承）

	protected override void OnRegister()
	{
		base.OnRegister ();
	}

	protected override void OnUnRegister()
	{
		base.OnUnRegister();
	}
	#endregion
	void Start () {
        GameLanguage mLanguage = GameLanguage.English;
        string deviceLanguageCode;
        RuntimePlatform platform = Application.platform;
        switch (platform)
        {
            case RuntimePlatform.Android:
                deviceLanguageCode = TallenorCommonAndroid.GetCurrentLanguage();
                // Prefix matching: zh_CN maps to simplified and zh_TW or zh_HK to traditional;
                // other codes such as zh_SG fall through to English.
                if (deviceLanguageCode.StartsWith("zh_CN"))
                {
                    mLanguage = GameLanguage.ChineseSimplified;
                }
                else if (deviceLanguageCode.StartsWith("ja"))
                {
                    mLanguage = GameLanguage.Japanese;
                }
                else if (deviceLanguageCode.StartsWith("ko"))
                {
                    mLanguage = GameLanguage.Korean;
                }
                else if (deviceLanguageCode.StartsWith("zh_TW") || deviceLanguageCode.StartsWith("zh_HK"))
                {
                    mLanguage = GameLanguage.ChineseTraditional;
                }else if (deviceLanguageCode.StartsWith("ru"))
                {
                    mLanguage = GameLanguage.Russia;
                }
                break;
            default:
                // On other platforms, Chinese maps to simplified, and unlisted languages keep
                // English.
                switch (Application.systemLanguage)
                {
                    case SystemLanguage.Chinese:
                        mLanguage = GameLanguage.ChineseSimplified;
                        break;
                    case SystemLanguage.Japanese:
                        mLanguage = GameLanguage.Japanese;
                        break;
                    case SystemLanguage.Korean:
                        mLanguage = GameLanguage.Korean;
                        break;
                    case SystemLanguage.Russian:
                        mLanguage = GameLanguage.Russia;
                        break;

                }
                break;
        }
        // The image is enabled exactly when the Chinese-language result equals IsChinese; for
        // example, Japanese with IsChinese off enables it.
        if (mLanguage == GameLanguage.ChineseSimplified || mLanguage == GameLanguage.ChineseTraditional){
				if (IsChinese) {
					GetComponent<Image>()
					.enabled = true;
				}else{
					GetComponent<Image>()
					.enabled = false;
				}
		}else{
				if (IsChinese) {
					GetComponent<Image>()
					.enabled = false;
				}else{
					GetComponent<Image>()
					.enabled = true;
				}
		}
	}


	// Update is called once per frame
	void Update () {
		
	}
}
