/*
 * Serves as a single shared hub that the game's screens call for analytics events, rewarded-ad
 * readiness, camera screenshots saved as PNG files, per-device camera mirroring factors, Android
 * runtime permission prompts and a few play-time counters. OnRegister claims the static Instance,
 * hooks the ad-ready signal, and fills the device lists, session count and permission map that
 * later calls read, so those members rely on it having run first. Most analytics methods turn a
 * scene ID, store type or click source taken from GameData into an event name or parameter string.
 * They send it through the injected analytics service and most also echo it to the Unity log
 * through LogFlurry. Session count, minute counter, close time, permission-request bits and
 * sent-once keys all live in the injected recordStateModel, which these methods both read and
 * update.
 */
using System;
using System.Collections;
using UnityEngine;
using System.IO;
using TabTale;
using TabTale.Analytics;
using TabTale.Publishing;
using strange.extensions.signal.impl;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Only the first registered component becomes Instance. Every other field here belongs to that
/// component, so callers that reach it through Instance all share one set of device lists, timers
/// and permission map.
/// </summary>
public class GamePluginManager : GameView
{

    private enum ProcessResult
    {
        None,
    }
    /// <summary>
    /// These three Android permission names are the only keys put into mPermissionFlagsMapping.
    /// RequestPremission passes any other string straight to its callback as not granted.
    /// </summary>
    public const String PERMISSION_READ_EXTERNAL_STORAGE = "android.permission.READ_EXTERNAL_STORAGE";
    public const String PERMISSION_WRITE_EXTERNAL_STORAGE = "android.permission.WRITE_EXTERNAL_STORAGE";
    public const String PERMISSION_CAMERA = "android.permission.CAMERA";

    /// <summary>
    /// Maps a permission name to a RecordReqCheckFlags value. RequestPremission ORs that value into
    /// recordStateModel.PermissionRequestFlag and tests it with &amp;, so permissions stay apart
    /// only as far as those enum values use distinct bits.
    /// </summary>
    private Dictionary<String, int> mPermissionFlagsMapping;

    /// <summary>
    /// Stays null until the first OnRegister, so anything that reads Instance before this view
    /// registers gets null.
    /// </summary>
    private static GamePluginManager instance = null;
    public static GamePluginManager Instance
    {
        get { return instance; }
    }

    /// <summary>
    /// Every event method below sends through this service. The plain events and the start/end
    /// pairs differ only in the bool argument or in the call to EndLogEvent.
    /// </summary>
    [Inject]
    public IAnalyticsService flurryAnalystics { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    /// <summary>
    /// OnRegister subscribes ProcessRvReadyEvetnt to this signal, so each dispatch leads to a
    /// button refresh.
    /// </summary>
    [Inject]
    public RewardedAdReadySignal rewardedAdReadySignal { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public IRewardedAds rewardedAds { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    /// <summary>
    /// Set to true in OnRegister. No other code in this class reads or writes it.
    /// </summary>
    public bool MusicIsOn { get; set; }

    /// <summary>
    /// ShowAlert listens on this signal for the name of the alert button the player pressed.
    /// </summary>
    [Inject]
    public GameCommonNameButtonSignal namebuttonSignal { get; set; }

    #region LifeCycle首次进入游戏
    /// <summary>
    /// base.OnRegister runs before the duplicate check, so a second instance still completes base
    /// registration before it removes itself.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();
        // A later copy destroys only this component, not its GameObject, and returns before
        // touching the signal, lists or counters. This keeps a duplicate from counting a second
        // session or adding a second listener.
        if (instance != null)
        {
            Destroy(this);
            return;
        }
        // The calls below depend on this order. The device lists must exist before any
        // ScaleReverse getter runs, InitRecordTime counts one session per registration, and the
        // permission map must be filled before RequestPremission looks anything up.
        instance = this;

        MusicIsOn = true;

        rewardedAdReadySignal.AddListener(ProcessRvReadyEvetnt);
        InitScaleReverseDevices();
        InitRecordTime();
        // RegistNotification reads GameMainController.Instance, so that controller must already
        // exist by the time this view registers.
        RegistNotification();
        InitPermissionFlagMapping();
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }



    /// <summary>
    /// Scales rank values by the time since recordStateModel.CloseAppTime, at a rate of one full
    /// factor per 24 hours, with hours counted whole and capped at 168.
    /// </summary>
    private void RankAttenuation()
    {
        DateTime GetNowTime = System.DateTime.Now;
        DateTime EndTime = recordStateModel.CloseAppTime;
        TimeSpan ts = GetNowTime - EndTime;
        // The cast truncates the elapsed time, so 23.9 hours counts as 23. A CloseAppTime in the
        // future gives a negative count, and that would raise the star count instead of lowering
        // it.
        int getHourCount = (int)ts.TotalHours;

        // 168 hours is seven days, so the largest factor is 168 / 24 = 7.
        if (getHourCount > 168)
        {
            getHourCount = 168;
        }
        // Example: 12 hours away gives 12 / 24 = 0.5. Any gap over 24 hours gives a factor above
        // 1, which takes away more stars than the player holds, and the clamp below then stops the
        // count at 0.
        float getLossPecert = (float)getHourCount / 24f;

        // Convert.ToInt32 rounds to the nearest whole number, with exact halves going to the even
        // one. For example, RankStar 7 at factor 0.5 gives 3.5, which rounds to 4, leaving 3
        // stars.
        int StarKey = System.Convert.ToInt32(recordStateModel.RankStar * getLossPecert);

        recordStateModel.RankStar -= StarKey;

        if (recordStateModel.RankStar < 0)
        {
            recordStateModel.RankStar = 0;
        }



        // Ranking moves the opposite way to stars: it grows by the same factor. For example, 1000
        // at factor 0.5 becomes 1500, and the result is capped at 50000.
        int RankKey = System.Convert.ToInt32(recordStateModel.Ranking * getLossPecert);

        recordStateModel.Ranking += RankKey;
        if (recordStateModel.Ranking > 50000)
        {
            recordStateModel.Ranking = 50000;
        }
    }

    #endregion

    #region LocalNotification

    public void InitLevelDropNotifications(bool pCancelAllOldOnes)
    {
    }

    /// <summary>
    /// Losing focus stamps CloseAppTime, which RankAttenuation measures from. Regaining focus runs
    /// RegistNotification again.
    /// </summary>
    private void OnApplicationFocus(bool focus)
    {
        if (!focus)
        {
            recordStateModel.CloseAppTime = System.DateTime.Now;
        }
        else
        {
            RegistNotification();
        }
    }

    /// <summary>
    /// Also stamps the time on quit, in case the app closes without a focus-loss callback coming
    /// first.
    /// </summary>
    void OnApplicationQuit()
    {
        //最后一次离开的时间就是最新进入时的时间
        recordStateModel.CloseAppTime = System.DateTime.Now;
    }

    /// <summary>
    /// Always clears the local notifications first. Past that, the body only checks whether the
    /// guide is over, so this method needs GameMainController.Instance to be non-null.
    /// </summary>
    public void RegistNotification()
    {
        ClearLocalNotifications();
        if (!GameMainController.Instance.isGuideOver)
        {
            return;
        }
    }

    private void ClearLocalNotifications()
    {
    }
    #endregion

    #region RewardVideo
    /// <summary>
    /// The readiness flag is not read. Every dispatch just asks the rewarded-video buttons to
    /// refresh, and they then query RvIsReady themselves.
    /// </summary>
    private void ProcessRvReadyEvetnt(bool pIsReady)
    {
        TallenorSignals.refreshButtonRvSignal.Dispatch();
    }

    private bool clickRvIsDebugMode = false;
    public bool ClickRvIsDebugMode
    {
        get { return clickRvIsDebugMode; }
    }

    /// <summary>
    /// A NoAds purchase forces this to false before the ad service is asked, so buyers see rewarded
    /// video as unavailable no matter what the service reports.
    /// </summary>
    public bool RvIsReady
    {
        get
        {
            if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.NoAds))
            {
                return false; //NoAds 一律为 rv not ready
            }
            return this.rewardedAds.IsAdReady();
        }
    }

    private GameObject watchRvConfirmPopup;
    /// <summary>
    /// This is a coroutine the caller must run with StartCoroutine. It ends by calling pAction with
    /// the debug flag and whether the player chose to be rewarded.
    /// </summary>
    public IEnumerator ShowWatchRvConfirmPopup(System.Action<bool, bool> pAction, bool pIsDebugMode = true, string pContent = "")
    {
        bool pPopupIsOpen = false;
        bool pShouldReward = false;

        // With pIsDebugMode false, no popup opens and the wait loop is skipped. pAction then gets
        // (false, false) in the same frame.
        if (pIsDebugMode)
        {
            GameObject pPopup = Resources.Load<GameObject>("UIPrefabs/DebugWatchRvPopup");
            watchRvConfirmPopup = Instantiate<GameObject>(pPopup);
            pPopupIsOpen = true;

            // FindNode looks up child objects by name, so the prefab must contain TextTitle,
            // Image_Yes and Image_No, or GetComponent is called on a missing node. An empty
            // pContent keeps the title text the prefab already has.
            Text pTitleText = watchRvConfirmPopup.transform.FindNode("TextTitle").GetComponent<Text>();
            pTitleText.text = string.IsNullOrEmpty(pContent) ? pTitleText.text : pContent;

            Button pYesButton = watchRvConfirmPopup.transform.FindNode("Image_Yes").GetComponent<Button>();
            // The lambdas write the coroutine's captured locals. Pressing either button ends the
            // loop below on the next end of frame, and only Yes sets pShouldReward.
            pYesButton.onClick.AddListener(() => { pPopupIsOpen = false; pShouldReward = true; });

            Button pNoButton = watchRvConfirmPopup.transform.FindNode("Image_No").GetComponent<Button>();
            pNoButton.onClick.AddListener(() => { pPopupIsOpen = false; pShouldReward = false; });
        }

        //wait for the pop up response
        while (pPopupIsOpen)
        {
            // The loop polls the flags once per frame at end of frame, so the callback runs at the
            // earliest in the frame after the click.
            yield return new WaitForEndOfFrame();
        }

        // A null pAction is allowed. The popup is still shown and waited on, but its result is
        // dropped.
        if (pAction != null)
        {
            pAction(pIsDebugMode, pShouldReward);
        }
    }
    #endregion

    #region MediaPlane
    public int curAlbumImageIndex { get; set; }

    #endregion


    #region LoadResourceMatchDevice

    /// <summary>
    /// Returns the asset at pResName loaded as T, or null if Resources has nothing of that type
    /// under that name. The second lookup uses the same name and type as the first.
    /// </summary>
    public static T LoadResourceMatchDevice<T>(string pResName) where T : UnityEngine.Object
    {
        T pRes = Resources.Load(pResName, typeof(T)) as T;

        if (pRes != null)
        {
            return pRes;
        }

        pRes = Resources.Load(pResName, typeof(T)) as T;

        return pRes;
    }
    #endregion



    /// <summary>
    /// Builds a path from Application.temporaryCachePath and pName with ".png" added. Nothing is
    /// written to disk here.
    /// </summary>
    public string ScreenshotPath(string pName)
    {
        return Application.temporaryCachePath + pName + ".png";
    }

    /// <summary>
    /// Renders one frame of pCamera off screen at the given size and copies it into a new RGB24
    /// texture with no mipmaps, which the caller then owns.
    /// </summary>
    public Texture2D TakeCameraScreenCapture(Camera pCamera, int pImageWidth, int pImageHeight)
    {
        // The third argument gives the render texture a 24-bit depth buffer, so geometry sorts
        // correctly while pCamera.Render draws into it.
        RenderTexture rt = new RenderTexture(pImageWidth, pImageHeight, 24);
        pCamera.targetTexture = rt;
        pCamera.Render();
        // ReadPixels copies from whichever render texture is active, so rt has to be made active
        // after rendering and before reading.
        RenderTexture.active = rt;

        Texture2D pTexture2D = new Texture2D(pImageWidth, pImageHeight, TextureFormat.RGB24, false);
        pTexture2D.ReadPixels(new Rect(0, 0, pImageWidth, pImageHeight), 0, 0);
        // Apply uploads the copied pixels to the GPU copy of the texture. Without it, anything
        // drawing this texture would not show the capture.
        pTexture2D.Apply();

        // Both targets are reset before rt is freed, so the camera draws to the screen again and
        // nothing keeps pointing at a released texture.
        pCamera.targetTexture = null;
        RenderTexture.active = null;

        rt.Release();
        // Release frees the GPU memory and Destroy removes the object. Leaving both out would leak
        // one render texture per capture.
        Destroy(rt);

        return pTexture2D;
    }

    #region TemporarScreenShot

    public Texture2D TempScreenCaptureTexture { get; set; }

    /// <summary>
    /// These four strings are bare file stems. They are passed to the Get...Path helpers, which add
    /// the folder and the ".png" extension.
    /// </summary>
    private string tempTextureName = "ShowRecordTexture_";
    public string TempTextureName
    {
        get { return tempTextureName; }
    }


    private string characterAvatarImagPath = "characterAvatarImage";
    public string characterAvatarImagePath
    {
        get { return characterAvatarImagPath; }
    }

    private string characterAvatarImagPathForSmall = "characterAvatarImageSamll";
    public string characterAvatarImagePathForSmall
    {
        get { return characterAvatarImagPathForSmall; }
    }
    private string characterAvatarImagPathForBig = "characterAvatarImageBig";
    public string characterAvatarImagePathForBig
    {
        get { return characterAvatarImagPathForBig; }
    }



    /// <summary>
    /// Keeps what the camera frames as the player's avatar, in the sizes the map and the rank table
    /// read.
    /// </summary>
    public void SaveCharacterAvatar(Camera pCamera)
    {
        // The camera is rendered twice, once at 128x128 under characterAvatarImagePath and once at
        // 64x64 under the small name. Each file is overwritten on every call, and the big name is
        // not written here.
        SaveTextureToPersistentDataPath(TakeCameraScreenCapture(pCamera, 128, 128), characterAvatarImagePath);
        SaveTextureToPersistentDataPath(TakeCameraScreenCapture(pCamera, 64, 64), characterAvatarImagePathForSmall);
    }

    /// <summary>
    /// Encodes the texture as PNG and writes it under persistentDataPath. File.WriteAllBytes
    /// replaces any file already at that path, and IO failures surface as exceptions to the caller.
    /// </summary>
    public void SaveTextureToPersistentDataPath(Texture2D pTargetTexture, string pTextureName)
    {
        byte[] pTextureBytes = pTargetTexture.EncodeToPNG();
        File.WriteAllBytes(GetTexturePersistentDataPath(pTextureName), pTextureBytes);
    }

    /// <summary>
    /// Example: "characterAvatarImage" becomes persistentDataPath + "/characterAvatarImage.png".
    /// SaveTextureToPersistentDataPath and any reader must both go through this method to agree on
    /// the path.
    /// </summary>
    public string GetTexturePersistentDataPath(string pTextureName)
    {
        return Application.persistentDataPath + "/" + pTextureName + ".png";
    }


    /// <summary>
    /// Same as SaveTextureToPersistentDataPath, but the file lands in temporaryCachePath, which the
    /// platform may clear.
    /// </summary>
    public void SaveTextureToTemporaryCachePath(Texture2D pTargetTexture, string pTextureName)
    {
        byte[] pTextureBytes = pTargetTexture.EncodeToPNG();
        File.WriteAllBytes(GetTextureTemporaryCachePath(pTextureName), pTextureBytes);
    }

    public string GetTextureTemporaryCachePath(string pTextureName)
    {
        return Application.temporaryCachePath + "/" + pTextureName + ".png";
    }

    /// <summary>
    /// This is a coroutine that loads a local image file through WWW and hands the texture, or null
    /// on failure, to pImageCallBack. The callback is invoked without a null check, so it must not
    /// be null.
    /// </summary>
    public IEnumerator ProcessDownloadImage(string pImagePath, System.Action<Texture2D> pImageCallBack)
    {
        string pHeaderPath = (Application.platform == RuntimePlatform.Android) ? "file://" : "file://";
        pImagePath = pHeaderPath + pImagePath;

        Texture2D pPreViewTexture = null;
        using (WWW www = new WWW(pImagePath))
        {
            // Yielding the WWW object suspends the coroutine until the download finishes or fails.
            yield return www; //wait for loading

            // On error the message is logged and the callback receives null. Callers must handle a
            // null texture rather than expect an exception.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogError(www.error);
                pPreViewTexture = null;
            }
            else
            {
                pPreViewTexture = www.texture;
            }
        }
        // The callback runs after the using block has disposed the WWW object, so it only gets the
        // texture read out of it beforehand.
        pImageCallBack(pPreViewTexture);
    }


    #endregion



    #region UIScaleReverse
    /// <summary>
    /// Device-model substrings whose camera image must be flipped the opposite way from the
    /// platform default. InitScaleReverseDevices fills all four lists during OnRegister.
    /// </summary>
    private List<string> listFrontCamScaleXReverseDevices;
    private List<string> listFrontCamScaleYReverseDevices;

    private List<string> listBackCamScaleXReverseDevices;
    private List<string> listBackCamScaleYReverseDevices;

    /// <summary>
    /// The getters below are read against these lists, so the getters throw if used before
    /// OnRegister has created them.
    /// </summary>
    private void InitScaleReverseDevices()
    {
        listFrontCamScaleXReverseDevices = new List<string>();
        listFrontCamScaleYReverseDevices = new List<string>();

        listBackCamScaleXReverseDevices = new List<string>();
        listBackCamScaleYReverseDevices = new List<string>();


        listFrontCamScaleXReverseDevices.Add("Amazon KF");
        listFrontCamScaleXReverseDevices.Add("KFJW");

        listFrontCamScaleYReverseDevices.Add("Amazon KF");
        listFrontCamScaleYReverseDevices.Add("KFJW");


        listBackCamScaleXReverseDevices.Add("Amazon KF");
        listBackCamScaleXReverseDevices.Add("Nexus 5X");

        listBackCamScaleYReverseDevices.Add("Amazon KF");
        listBackCamScaleYReverseDevices.Add("Nexus 5X");
    }

    //前置摄像头:ios不需要变化,Android需要变化
    public float FrontCamScaleXReverse
    {
        get
        {
            // The default is -1 on Android and 1 elsewhere. A matching device inverts it: for
            // example, on Android a model containing "KFJW" gets 1.
            float ret = Application.platform == RuntimePlatform.Android ? -1.0f : 1.0f;

            // The match is a substring test on SystemInfo.deviceModel. The first hit flips the
            // sign once and stops, so a model matching two entries is still flipped only once.
            foreach (string deviceModel in listFrontCamScaleXReverseDevices)
            {
                if (SystemInfo.deviceModel.Contains(deviceModel))
                {
                    ret = -ret;
                    break;
                }
            }

            return ret;
        }
    }

    public float FrontCamScaleYReverse
    {
        get
        {
            // Unlike the X axis, the front-camera Y factor starts at 1 on every platform, and only
            // listed devices get -1.
            float ret = 1.0f;

            foreach (string deviceModel in listFrontCamScaleYReverseDevices)
            {
                if (SystemInfo.deviceModel.Contains(deviceModel))
                {
                    ret = -ret;
                    break;
                }
            }

            return ret;
        }
    }

    public float BackCamScaleXReverse
    {
        get
        {
            // The back-camera X factor starts at 1 on every platform and becomes -1 only for
            // listed models.
            float ret = 1.0f;

            foreach (string deviceModel in listBackCamScaleXReverseDevices)
            {
                if (SystemInfo.deviceModel.Contains(deviceModel))
                {
                    ret = -ret;
                    break;
                }
            }

            return ret;
        }
    }


    public float BackCamScaleYReverse
    {
        get
        {
            // The back-camera Y factor follows the same Android rule as the front X factor: -1 on
            // Android, 1 elsewhere, and inverted for listed models.
            float ret = Application.platform == RuntimePlatform.Android ? -1.0f : 1.0f;

            foreach (string deviceModel in listBackCamScaleYReverseDevices)
            {
                if (SystemInfo.deviceModel.Contains(deviceModel))
                {
                    ret = -ret;
                    break;
                }
            }

            return ret;
        }
    }
    #endregion

    #region Flurry


    /// <summary>
    /// Passes through the language currently set in GameLocalization.
    /// </summary>
    public GameLanguage Language
    {
        get
        {
            return GameLocalization.gameLanguage;
        }
    }

    /// <summary>
    /// Always false in this build, so any branch gated on it never runs.
    /// </summary>
    public bool IsGFWCustomized
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Sends the event with an empty parameter dictionary and the bool false, then echoes it to the
    /// log through LogFlurry.
    /// </summary>
    public void LogEvent(string pEventName)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        flurryAnalystics.LogEvent(pEventName, pParameterDic, false);
        LogFlurry(pEventName, pParameterDic);
    }

    public void LogEvent(string pEventName, Dictionary<String, System.Object> pParameterDic)
    {
        flurryAnalystics.LogEvent(pEventName, pParameterDic, false);
        LogFlurry(pEventName, pParameterDic);
    }

    /// <summary>
    /// The start variants pass true where plain events pass false, and the end variants call
    /// EndLogEvent under the same name. A start and its end must therefore use the exact same event
    /// name.
    /// </summary>
    public void LogStartEvent(string pEventName)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        flurryAnalystics.LogEvent(pEventName, pParameterDic, true);
        LogFlurry("LogStart: " + pEventName, pParameterDic);
    }

    /// <summary>
    /// The log line adds a "LogEnd: " prefix, but the service still gets the bare name, so it still
    /// matches the name used for the start.
    /// </summary>
    public void LogEndEvent(string pEventName)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        flurryAnalystics.EndLogEvent(pEventName, pParameterDic);
        LogFlurry("LogEnd: " + pEventName, pParameterDic);
    }

    /// <summary>
    /// A null pParaName makes Dictionary.Add throw before anything is sent.
    /// </summary>
    public void LogEvent(string pEventName, string pParaName, string pParaValue)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add(pParaName, pParaValue);
        flurryAnalystics.LogEvent(pEventName, pParameterDic, false);
        LogFlurry(pEventName, pParameterDic);
    }
    /// <summary>
    /// The start event is sent under the bare pEventName, as in the one-argument LogStartEvent.
    /// </summary>
    public void LogStartEvent(string pEventName, string pParaName, string pParaValue)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add(pParaName, pParaValue);
        flurryAnalystics.LogEvent(pEventName, pParameterDic, true);
    }

    /// <summary>
    /// The end event is likewise sent under the bare pEventName, so it closes the timer opened with
    /// that name.
    /// </summary>
    public void LogEndEvent(string pEventName, string pParaName, string pParaValue)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add(pParaName, pParaValue);
        flurryAnalystics.EndLogEvent(pEventName, pParameterDic);
    }

    /// <summary>
    /// Pairs names and values by index. pParaValues must be at least as long as pParaNames, and a
    /// repeated name makes Dictionary.Add throw. This overload does not call LogFlurry.
    /// </summary>
    public void LogEvent(string pEventName, string[] pParaNames, string[] pParaValues)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        for (int i = 0; i < pParaNames.Length; i++)
        {
            pParameterDic.Add(pParaNames[i], pParaValues[i]);
        }
        flurryAnalystics.LogEvent(pEventName, pParameterDic, false);
    }

    /// <summary>
    /// Length, in seconds, of one counted play period. Each full period adds one to
    /// recordStateModel.totalTime.
    /// </summary>
    private float recorDuration = 60; //60s
    private float timeRecord = 0;

    /// <summary>
    /// Counts one more session each time the view registers, and starts the first period at now
    /// plus 60 seconds.
    /// </summary>
    private void InitRecordTime()
    {
        timeRecord = Time.time + recorDuration;
        recordStateModel.totalSessionNum++;
    }

    private void CheckRecordTime()
    {
        // Only one period is added per check, even if a long pause spans several. For example, a
        // 150-second stall adds 1 and restarts the 60-second window from the current time.
        if (timeRecord < Time.time)
        {
            timeRecord = Time.time + recorDuration;
            recordStateModel.totalTime++;
        }
    }

    /// <summary>
    /// Time.time only advances while the game runs and Update is only called then, so totalTime
    /// counts active minutes rather than wall-clock time.
    /// </summary>
    void Update()
    {
        CheckRecordTime();
    }
    #endregion

    /// <summary>
    /// On Android the page opens in an in-app web view through the EtceteraAndroid plugin.
    /// Elsewhere Application.OpenURL hands the page to the system browser.
    /// </summary>
    public void ShowPrivacyPolicy()
    {
        string url = "https://www.publisher.example/privacy_policy_none_multiview.html";
        if (Application.platform == RuntimePlatform.Android)
        {
            EtceteraAndroid.showWebView(url);
        }
        else
        {
            Application.OpenURL(url);
        }

    }

    /// <summary>
    /// Follows the same split as ShowPrivacyPolicy, with a different page.
    /// </summary>
    public void ShowTermsOfUse()
    {
        string url = "https://publisher.example/terms_of_use_none_multiview.html";
        if (Application.platform == RuntimePlatform.Android)
        {
            EtceteraAndroid.showWebView(url);
        }
        else
        {
            Application.OpenURL(url);
        }

    }


    #region NewVersionFlagFlurry  新版本处理1203

    /// <summary>
    /// Maps a scene ID to its reporting label. For example, MakeUp gives "MU" and Show gives
    /// "MainScene". Any ID without a case, including None, returns an empty string, which yields
    /// names like "_entry_locked" further on.
    /// </summary>
    public string GetFlurryStringBySceneId(GameSceneID pID)
    {
        string pSceneString = string.Empty;
        switch (pID)
        {
            case GameSceneID.MainScene:
                pSceneString = "Map";
                break;
            case GameSceneID.Dress:
                pSceneString = "DU";
                break;

            case GameSceneID.Spa:
                pSceneString = "Spa";
                break;
            case GameSceneID.MakeUp:
                pSceneString = "MU";
                break;
            case GameSceneID.Photo:
                pSceneString = "Photobooth";
                break;

            case GameSceneID.Show:
                pSceneString = "MainScene";
                break;
            case GameSceneID.Home:
                pSceneString = "Customization";
                break;


            case GameSceneID.HairSalon:
                pSceneString = "Hair salon";
                break;
            case GameSceneID.Clinic:
                pSceneString = "Doctor";
                break;
            case GameSceneID.CoverPage:
                pSceneString = "Cover";
                break;
            case GameSceneID.Gym:
                pSceneString = "Gym";
                break;
            case GameSceneID.Activity_Selection:
                pSceneString = "Activity Selection";
                break;
            case GameSceneID.Playing_Saved_Video:
                pSceneString = "Playing Saved Video";
                break;
            case GameSceneID.Dance:
                pSceneString = "Dance";
                break;
        }
        return pSceneString;
    }

    /// <summary>
    /// Labels the store the player is in. Normal and Mini stores are prefixed with the current
    /// scene's label, and any type without a case falls back to "MainStore".
    /// </summary>
    public string GetFlurryStringByStoreType(TallenorStoreType pType)
    {
        string pStoreString = "MainStore";
        switch (pType)
        {
            case TallenorStoreType.Normal:
                // Example: a Normal store opened in the Dress scene gives "DU_Main_Store". In an
                // unmapped scene the result is just "_Main_Store".
                pStoreString = GetFlurryStringBySceneId(gameData.CurSceneID) + "_Main_Store";
                break;
            case TallenorStoreType.Mini:
                pStoreString = GetFlurryStringBySceneId(gameData.CurSceneID) + "_Mini_Store";
                break;
            case TallenorStoreType.MapBuildingStore:
                pStoreString = "map_buildingStore";
                break;

            case TallenorStoreType.MapButtonStore:
                pStoreString = "map_buttonStore";
                break;
            case TallenorStoreType.NotFullStarStore:
                pStoreString = "contest_not_enough_stars_popup";
                break;
            case TallenorStoreType.DanceBetterStore:
                pStoreString = "Want_to_do_better_Store";
                break;
        }
        return pStoreString;
    }

    /// <summary>
    /// Raises the stored purchase count before reporting. The event carries session number, counted
    /// minutes and the store label, all as strings.
    /// </summary>
    public void PurchaseRecord()   //成功购买
    {
        recordStateModel.totalPurchaseNum++;

        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
        pParameterDic.Add("Game_Duration", recordStateModel.totalTime.ToString());
        pParameterDic.Add("Scene_Name", GetFlurryStringByStoreType(gameData.curTallenorStoreType));
        flurryAnalystics.LogEvent("On_Purchase", pParameterDic, false);
        LogFlurry("On_Purchase", pParameterDic);
    }

    public void SendStoreClickFlurry(string clickitem)
    {
        // The store label itself is the event name, so clicks from different stores arrive as
        // different events that share the "Clicks" parameter.
        string eventname = GetFlurryStringByStoreType(gameData.curTallenorStoreType);
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add("Clicks", clickitem);
        pParameterDic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
        pParameterDic.Add("Game_Duration", recordStateModel.totalTime.ToString());


        flurryAnalystics.LogEvent(eventname, pParameterDic, false);
        LogFlurry(eventname, pParameterDic);
    }


    /// <summary>
    /// Builds the event name from the scene label plus "_entry_locked" or "_entry_unlocked". For
    /// example, a locked Spa gives "Spa_entry_locked". Progress is the current star count.
    /// </summary>
    public void SceneEntryRecord(GameSceneID id, bool pLock)    //完成场景中主要目标
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add("Game_Duration", recordStateModel.totalTime.ToString());
        pParameterDic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
        pParameterDic.Add("Progress", recordStateModel.currentStar.ToString());

        string eventName = string.Empty;
        if (pLock)
        {
            eventName = GetFlurryStringBySceneId(id) + "_entry_locked";
        }
        else
        {
            eventName = GetFlurryStringBySceneId(id) + "_entry_unlocked";
        }

        flurryAnalystics.LogEvent(eventName, pParameterDic, false);
        LogFlurry(eventName, pParameterDic);
    }

    /// <summary>
    /// Same as the scene-ID overload, but popName is used as given, so pop-ups without a scene ID
    /// can report entries under their own names.
    /// </summary>
    public void SceneEntryRecord(string popName, bool pLock = false)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add("Game_Duration", recordStateModel.totalTime.ToString());
        pParameterDic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
        pParameterDic.Add("Progress", recordStateModel.currentStar.ToString());

        string eventName = string.Empty;
        if (pLock)
        {
            eventName = popName + "_entry_locked";
        }
        else
        {
            eventName = popName + "_entry_unlocked";
        }

        flurryAnalystics.LogEvent(eventName, pParameterDic, false);
        LogFlurry(eventName, pParameterDic);
    }
    #endregion

    #region public flurry



    /// <summary>
	  /// 日志头.
	  /// </summary>
	public void LogFlurry(string pEventName, Dictionary<String, System.Object> pParameterDic)
    {
        // Builds one line for the Unity log: the event name followed by one "[key => value]" pair
        // per parameter. It is written at error level, and nothing is sent to the analytics
        // service from here.
        string tempLog = string.Format(" Flurry : {0} ", pEventName);

        foreach (KeyValuePair<String, System.Object> pair in pParameterDic)
        {
            tempLog += string.Format("[{0} => {1}]", pair.Key, pair.Value);
        }

        Debug.LogError(tempLog);
    }
    public void SceneCompleteRecord(GameSceneID pSceneID)
    {
    }

    public void CommonButtonClickRecord(string pEventName, string[] pParameterNames, string[] pParameterValues, bool pNeedSceneId)
    {
        // Clicks named "Back_to_Map" or "Done" are dropped before any prefixing, so neither name
        // is ever reported through this method.
        if (pEventName == "Back_to_Map" || pEventName == "Done")
        {
            return;
        }
        // With pNeedSceneId set, the event name gets the current scene's label in front. For
        // example, "Share" in the Gym scene becomes "Gym_Share".
        if (pNeedSceneId)
        {
            pEventName = GetFlurryStringBySceneId(gameData.CurSceneID) + "_" + pEventName;
        }

        // Sends one separate event per name/value pair rather than one event holding all of them.
        // Empty arrays send nothing, and pParameterValues must be at least as long as
        // pParameterNames.
        for (int i = 0; i < pParameterNames.Length; i++)
        {
            LogEvent(pEventName, pParameterNames[i], pParameterValues[i]);
        }
    }

    /// <summary>
    /// The event name records whether a video was available. The scene label joined to pFlurryValue
    /// goes in the single "Impression" parameter.
    /// </summary>
    public void ButtonRvAvailableRecord(GameSceneID pSceneId, string pFlurryValue, bool pIsRvReady)
    {
        string pEvent = pIsRvReady ? "Video_Available_Impression" : "Video_NOT_Available_Impression";
        string pValue = GetFlurryStringBySceneId(pSceneId) + "_" + pFlurryValue;
        LogEvent(pEvent, "Impression", pValue);
    }

    /// <summary>
    /// Example: scene Spa with value "Coins" logs "Video_Clicked" with Clicks = "Spa_Coins".
    /// </summary>
    public void ButtonRvClickedRecord(GameSceneID pSceneId, string pFlurryValue)
    {
        string pValue = GetFlurryStringBySceneId(pSceneId) + "_" + pFlurryValue;
        LogEvent("Video_Clicked", "Clicks", pValue);
    }

    /// <summary>
    /// Starts a timed event named after the scene label plus the lock state. The matching end must
    /// use the same lock state, or the timer started here stays open.
    /// </summary>
    public void StartCurSceneDurationFlurry(GameSceneID id, bool pLock)
    {
        if (pLock)
        {
            LogStartEvent(GetFlurryStringBySceneId(id) + "_duration_locked");
        }
        else
        {
            LogStartEvent(GetFlurryStringBySceneId(id) + "_duration_unlocked");
        }
    }

    /// <summary>
    /// Ends the scene's locked timer and starts its unlocked one. A scene that started locked can
    /// then finish with EndCurSceneDurationFlurry(id, false).
    /// </summary>
    public void ChangeCurSceneDurationFlurry(GameSceneID pSceneId)
    {
        LogEndEvent(GetFlurryStringBySceneId(pSceneId) + "_duration_locked");
        LogStartEvent(GetFlurryStringBySceneId(pSceneId) + "_duration_unlocked");
    }

    public void EndCurSceneDurationFlurry(GameSceneID id, bool pLock)
    {
        if (pLock)
        {
            LogEndEvent(GetFlurryStringBySceneId(id) + "_duration_locked");
        }
        else
        {
            LogEndEvent(GetFlurryStringBySceneId(id) + "_duration_unlocked");
        }
    }

    ///类型，是否锁住，场景名字
    public void StartSceneEntryFlurry(EnteySceneClickType pType, bool pLock, string pName)
    {

        // The defaults cover From_Other and any click type without a case: key "From_Other" and
        // the bare pName with no lock suffix.
        string tempFromKey = "From_Other";
        string tempFromValue = pName;
        string tempSceneLockedString = pLock ? "_locked" : "_unlocked";

        // The progress prefix is "1_" while the guide at recordStateModel.curGuideIndex is not
        // over, and "2_" once it is. It is used both in the Done value and in the progress
        // parameter's key.
        string tempSceneProgress = !gameData.isGuideOver(recordStateModel.curGuideIndex) ? "1_" : "2_";
        switch (pType)
        {
            case EnteySceneClickType.From_Other:
                tempFromKey = "From_Other";
                break;
            case EnteySceneClickType.From_Phone_Click:
                tempFromKey = "From_Phone_Click";
                tempFromValue = pName + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Thought_Bubble_Click:
                tempFromKey = "From_Thought_Bubble_Click";
                tempFromValue = pName + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Invite_Click:
                tempFromKey = "From_Invite_Click";
                tempFromValue = pName + tempSceneLockedString;
                break;
            // Activity-selection clicks are reported under the key "From_Map_Click", not under a
            // name of their own.
            case EnteySceneClickType.From_Activity_Select_Click:
                tempFromKey = "From_Map_Click";
                tempFromValue = pName + tempSceneLockedString;
                break;
            // Only the Done path raises clickNumVbutton and puts the progress prefix in the value.
            // For example, after the guide, "Gym" unlocked gives From_Done_Click =
            // "2_Gym_unlocked".
            case EnteySceneClickType.From_Done_Click:
                gameData.clickNumVbutton++;
                tempFromKey = "From_Done_Click";
                tempFromValue = tempSceneProgress + pName + tempSceneLockedString;
                break;
            default:
                tempFromKey = "From_Other";
                tempFromValue = pName;
                break;
        }

        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add(tempFromKey, tempFromValue);
        // The second parameter reports the running clickNumVbutton under "1_Progress" or
        // "2_Progress". Other click types send the count unchanged.
        pParameterDic.Add(tempSceneProgress + "Progress", gameData.clickNumVbutton.ToString());
        flurryAnalystics.LogEvent("Scene_Entry", pParameterDic, false);
        LogFlurry("Scene_Entry", pParameterDic);
    }

    public void StartSceneEntryFlurry(bool pLock, GameSceneID pId = GameSceneID.None)
    {
        // Passing None, the default, means the current scene is used. The click source comes from
        // gameData.ClickEnteySceneType rather than from an argument.
        GameSceneID tempSceneId = pId == GameSceneID.None ? gameData.CurSceneID : pId;

        string tempFromKey = "From_Other";
        string tempFromValue = GetFlurryStringBySceneId(tempSceneId);
        string tempSceneLockedString = pLock ? "_locked" : "_unlocked";

        string tempSceneProgress = !gameData.isGuideOver(recordStateModel.curGuideIndex) ? "1_" : "2_";
        // These branches match the other overload case by case, with the scene label in place of
        // pName.
        switch (gameData.ClickEnteySceneType)
        {
            case EnteySceneClickType.From_Other:
                tempFromKey = "From_Other";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId);
                break;
            case EnteySceneClickType.From_Phone_Click:
                tempFromKey = "From_Phone_Click";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Thought_Bubble_Click:
                tempFromKey = "From_Thought_Bubble_Click";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Invite_Click:
                tempFromKey = "From_Invite_Click";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Activity_Select_Click:
                tempFromKey = "From_Map_Click";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Done_Click:
                gameData.clickNumVbutton++;
                tempFromKey = "From_Done_Click";
                tempFromValue = tempSceneProgress + GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            default:
                tempFromKey = "From_Other";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId);
                break;
        }

        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add(tempFromKey, tempFromValue);
        pParameterDic.Add(tempSceneProgress + "Progress", gameData.clickNumVbutton.ToString());
        flurryAnalystics.LogEvent("Scene_Entry", pParameterDic, false);
        LogFlurry("Scene_Entry", pParameterDic);
    }

    public void StartSceneEntryFlurryForPartyDance(DanceStep pDanceStep)
    {
        // Opens with one clickNumVbutton increment for every call, before the click source is
        // examined.
        string tempSceneProgress = !gameData.isGuideOver(recordStateModel.curGuideIndex) ? "1_" : "2_";

        gameData.clickNumVbutton++;
        string tempFromKey = "From_Done_Click";
        string tempSceneMap = "StageDesign";


        Debug.LogError("gameData.lastSceneId:" + gameData.lastSceneId);

        // A dance step without a case keeps "StageDesign" as the label.
        switch (pDanceStep)
        {
            case DanceStep.DesignStage:
                tempSceneMap = "MainScene_stage_design";
                break;
            case DanceStep.PlayDance:
                tempSceneMap = "MainScene_play";
                break;
            case DanceStep.ViewVideo:
                tempSceneMap = "MainScene_voting";
                break;
        }


        // The click source only picks the parameter key. The value below is always the step label
        // plus "_unlocked", whatever the source.
        switch (gameData.ClickEnteySceneType)
        {
            case EnteySceneClickType.From_Other:
                tempFromKey = "From_Other";
                break;
            case EnteySceneClickType.From_Phone_Click:
                tempFromKey = "From_Phone_Click";

                break;
            case EnteySceneClickType.From_Thought_Bubble_Click:
                tempFromKey = "From_Thought_Bubble_Click";

                break;
            case EnteySceneClickType.From_Invite_Click:
                tempFromKey = "From_Invite_Click";

                break;
            case EnteySceneClickType.From_Activity_Select_Click:
                tempFromKey = "From_Map_Click";

                break;
            case EnteySceneClickType.From_Done_Click:
                gameData.clickNumVbutton++;
                tempFromKey = "From_Done_Click";
                break;
            default:
                tempFromKey = "From_Other";

                break;
        }

        string tempFromValue = tempSceneMap + "_unlocked";

        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add(tempFromKey, tempFromValue);
        pParameterDic.Add(tempSceneProgress + "Progress", gameData.clickNumVbutton.ToString());
        flurryAnalystics.LogEvent("Scene_Entry", pParameterDic, false);
        LogFlurry("Scene_Entry", pParameterDic);

        // A second event, "<label>_entry_unlocked", reports counted minutes, session number and
        // recordStateModel.maxStar as its Progress.
        string pSceneName = tempSceneMap + "_entry_unlocked";
        pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add("Game_Duration", recordStateModel.totalTime.ToString());
        pParameterDic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
        pParameterDic.Add("Progress", recordStateModel.maxStar);

        flurryAnalystics.LogEvent(pSceneName, pParameterDic, false);
        LogFlurry(pSceneName, pParameterDic);
    }

    /// <summary>
    /// Reports what the player was on when the app closed, using the same key/value scheme as
    /// StartSceneEntryFlurry, under the event "App_Closed".
    /// </summary>
    public void StartAppCloseFlurry(bool pLock, GameSceneID pId = GameSceneID.None)
    {
        GameSceneID tempSceneId = pId == GameSceneID.None ? gameData.CurSceneID : pId;

        string tempFromKey = "From_Other";
        string tempFromValue = GetFlurryStringBySceneId(tempSceneId);
        string tempSceneLockedString = "_unlocked";
        // Here the "1_"/"2_" prefix comes from recordStateModel.showTimes (below 2 gives "1_")
        // rather than from the guide state used for entries.
        string tempSceneProgress = "2_";
        if (pLock)
        {
            tempSceneLockedString = "_locked";
        }
        if (recordStateModel.showTimes < 2)
        {
            tempSceneProgress = "1_";
        }

        Debug.LogError("gameData.ClickEnteySceneType:" + gameData.ClickEnteySceneType);

        switch (gameData.ClickEnteySceneType)
        {
            case EnteySceneClickType.From_Other:
                tempFromKey = "From_Other";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId);
                break;
            case EnteySceneClickType.From_Phone_Click:
                tempFromKey = "From_Phone_Click";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Thought_Bubble_Click:
                tempFromKey = "From_Thought_Bubble_Click";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Invite_Click:
                tempFromKey = "From_Invite_Click";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Activity_Select_Click:
                tempFromKey = "From_Map_Click";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            case EnteySceneClickType.From_Done_Click:
                tempFromKey = "From_Done_Click";
                // Unlike the entry methods, a Done close does not raise clickNumVbutton, so the
                // progress value reports the count as it stands.
                tempFromValue = tempSceneProgress + GetFlurryStringBySceneId(tempSceneId) + tempSceneLockedString;
                break;
            default:
                tempFromKey = "From_Other";
                tempFromValue = GetFlurryStringBySceneId(tempSceneId);
                break;
        }
        //如果是mainscene & 使用弹窗跳入场景, 根据弹窗跳入场景

        if (tempFromKey == "From_Other" && tempSceneId == GameSceneID.MainScene && gameData.curMapPopupStatus != 0)
        {
            // This override only applies when the map was reached "From_Other" and a map pop-up is
            // open. Statuses 1, 3 and 4 become map clicks with fixed names, and any other non-zero
            // status keeps the values already set.
            switch (gameData.curMapPopupStatus)
            {

                case 1:
                    tempFromKey = "From_Map_Click";
                    tempFromValue = "Leaderboard_unlocked";

                    break;
                case 2:
                    // Status 2 replaces only the value, so the key stays "From_Other".
                    tempFromValue = "Videos_Watch";
                    break;
                case 3:

                    tempFromKey = "From_Map_Click";
                    tempFromValue = "MyDances_Videos_unlocked";
                    break;
                case 4:
                    tempFromKey = "From_Map_Click";
                    tempFromValue = "Profile_unlocked";
                    break;

            }
        }

        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add(tempFromKey, tempFromValue);
        pParameterDic.Add(tempSceneProgress + "Progress", gameData.clickNumVbutton.ToString());
        flurryAnalystics.LogEvent("App_Closed", pParameterDic, false);
        LogFlurry("App_Closed", pParameterDic);
    }

    public void StartAppCloseFlurryForPartyDance(DanceStep pDanceStep)
    {
        // Uses the same showTimes rule as StartAppCloseFlurry for the "1_"/"2_" prefix.
        string tempSceneProgress = recordStateModel.showTimes < 2 ? "1_" : "2_";

        string tempFromKey = "From_Done_Click";
        string tempSceneMap = "MainScene";

        Debug.LogError("gameData.lastSceneId:" + gameData.lastSceneId);
        switch (pDanceStep)
        {
            case DanceStep.DesignStage:
                tempSceneMap = "MainScene_stage_design";
                break;
            case DanceStep.PlayDance:
                tempSceneMap = "MainScene_play";
                break;
            case DanceStep.ViewVideo:
                tempSceneMap = "MainScene_voting";
                break;
        }

        string tempFromValue = tempSceneMap + "_unlocked";

        switch (gameData.ClickEnteySceneType)
        {
            // From_Other and phone clicks report the bare step label, without "_unlocked". The
            // other sources add it, and Done also adds the progress prefix.
            case EnteySceneClickType.From_Other:
                tempFromKey = "From_Other";
                tempFromValue = tempSceneMap;
                break;
            case EnteySceneClickType.From_Phone_Click:
                tempFromKey = "From_Phone_Click";
                tempFromValue = tempSceneMap;
                break;
            case EnteySceneClickType.From_Thought_Bubble_Click:
                tempFromKey = "From_Thought_Bubble_Click";
                tempFromValue = tempSceneMap + "_unlocked";
                break;
            case EnteySceneClickType.From_Invite_Click:
                tempFromKey = "From_Invite_Click";
                tempFromValue = tempSceneMap + "_unlocked";
                break;
            case EnteySceneClickType.From_Activity_Select_Click:
                tempFromKey = "From_Map_Click";
                tempFromValue = tempSceneMap + "_unlocked";
                break;
            case EnteySceneClickType.From_Done_Click:
                gameData.clickNumVbutton++;
                tempFromKey = "From_Done_Click";
                tempFromValue = tempSceneProgress + tempSceneMap + "_unlocked";
                break;
            default:
                tempFromKey = "From_Other";
                break;
        }

        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add(tempFromKey, tempFromValue);
        pParameterDic.Add(tempSceneProgress + "Progress", gameData.clickNumVbutton.ToString());
        flurryAnalystics.LogEvent("App_Closed", pParameterDic, false);
        LogFlurry("App_Closed", pParameterDic);
    }

    /// <summary>
    /// Sends clickNumVbutton under "&lt;pFunnelType&gt;Progress" as the only parameter, through
    /// LogEvent, so the line is echoed to the log too.
    /// </summary>
    public void RecordSceneEntryProgressFlurry(string pFunnelType)
    {
        LogEvent("Scene_Entry", pFunnelType + "Progress", gameData.clickNumVbutton.ToString());
    }

    public void RecordAppClosedProgressFlurry(string pFunnelType)
    {
        LogEvent("App_Closed", pFunnelType + "Progress", gameData.clickNumVbutton.ToString());
    }
    public void RecordAppClosedGameDurationMinFlurry()
    {
    }



    /// <summary>
    /// Example: "Dance" with isLocked false starts the timed event "Dance_duration_unlocked".
    /// ShowSceneEndDurationFlurry with the same arguments ends it.
    /// </summary>
    public void ShowSceneStartDurationFlurry(string pEvent, bool isLocked = false)
    {
        string pTag = (isLocked) ? "_duration_locked" : "_duration_unlocked";
        pEvent += pTag;
        LogStartEvent(pEvent);
    }

    public void ShowSceneEndDurationFlurry(string pEvent, bool isLocked = false)
    {
        string pTag = (isLocked) ? "_duration_locked" : "_duration_unlocked";
        pEvent += pTag;
        LogEndEvent(pEvent);
    }

    /// <summary>
    /// Example: "Step3" becomes "Tutorial_Step3" when isTutorial is set, otherwise
    /// "Progress_Step3".
    /// </summary>
    public void ShowSceneProcessFlurry(string pValue, bool isTutorial = false)
    {
        string pTag = (isTutorial) ? "Tutorial_" : "Progress_";
        string pEvent = pTag + pValue;
        LogEvent(pEvent);
    }

    /// <summary>
    /// Sends "clicked_" + pVaule as a parameterless event.
    /// </summary>
    public void ShowSceneSkillClickFlurry(string pVaule)
    {
        string pTag = "clicked_";
        string pEvent = pTag + pVaule;
        LogEvent(pEvent);
    }


    /// <summary>
    /// Uses the same "Progress_" prefix as ShowSceneProcessFlurry, so slides and progress steps
    /// with equal values arrive as one event name.
    /// </summary>
    public void ShowSceneSkillSlideFlurry(string pVaule)
    {
        string pTag = "Progress_";
        string pEvent = pTag + pVaule;
        LogEvent(pEvent);
    }

    /// <summary>
    /// Always logs "Score_Results", with pScoreType as the parameter name and pVaule as its value.
    /// </summary>
    public void ShowTheatherResultFlurry(string pScoreType, string pVaule)
    {
        string pEvent = "Score_Results";
        LogEvent(pEvent, pScoreType, pVaule);
    }

    public void ShowVideoAccumulateFlurry(string pValue)
    {
    }

    public void ShowVideoDeleteFlurry(string pValue)
    {
    }

    public void ShowVideoUIPopupFlurry(string pKey, string pValue)
    {
    }

    /// <summary>
    /// Forwards the name unchanged as a parameterless event.
    /// </summary>
    public void ShowVideoManagerFlurry(string pEvent)
    {
        LogEvent(pEvent);
    }

    public void RecordFirstFlowFlurry(string pEventName)
    {
        //为了只发送一次事件
        if (string.IsNullOrEmpty(pEventName))
        {
            return;
        }

        // The key is stored in recordStateModel, so an event already sent is skipped in later
        // calls and, if the model is saved, across sessions as well.
        if (recordStateModel.HasKey(pEventName))
        {
            return;
        }

        // The key is marked before sending, so the event is still treated as sent if the send
        // itself throws.
        recordStateModel.SetData(pEventName, true);
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
        pParameterDic.Add("Game_Duration", recordStateModel.totalTime.ToString());
        flurryAnalystics.LogEvent(pEventName, pParameterDic, false);
    }
    public void RecordDicFlurry(string pEventName)
        //为了每次发送事件，保留第一次
    {
        if (string.IsNullOrEmpty(pEventName))
        {
            return;
        }

        // The first call for a key only records it. Later calls send the event each time. For
        // example, calls 1, 2 and 3 send 0, 1 and 2 events.
        if (recordStateModel.HasKey(pEventName))
        {

            Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
            pParameterDic.Add("Session_Number", recordStateModel.totalSessionNum.ToString());
            pParameterDic.Add("Game_Duration", recordStateModel.totalTime.ToString());
            flurryAnalystics.LogEvent(pEventName, pParameterDic, false);
        }
        recordStateModel.SetData(pEventName, true);
    }

    public void ShowMainSceneScore(int dressScore, int GymScore, int DanceScore, int TotalScore)
    {
        Dictionary<String, System.Object> pParameterDic = new Dictionary<String, System.Object>();
        pParameterDic.Add("Dress", "none_" + dressScore);
        // Gym is the only score that carries its grade; the others always use the "none_" prefix.
        // For example, grade A with score 80 gives "A_80", while no grade gives "none_80".
        if (gameData.GymCrtGrade == GYMGrade.None)
        {
            pParameterDic.Add("Gym", "none_" + GymScore);
        }
        else
        {
            pParameterDic.Add("Gym", gameData.GymCrtGrade.ToString() + "_" + GymScore);
        }
        pParameterDic.Add("Dance", "none_" + DanceScore);
        pParameterDic.Add("Total", "none_" + TotalScore);

        flurryAnalystics.LogEvent("Main_Scene_Score", pParameterDic, false);
        LogFlurry("Main_Scene_Score", pParameterDic);
    }

    #endregion

    public bool processSaveImage { get; set; }

    /// <summary>
    /// Must run before RequestPremission, which looks permissions up here. A second call would
    /// replace the dictionary with identical contents.
    /// </summary>
    private void InitPermissionFlagMapping()
    {
        mPermissionFlagsMapping = new Dictionary<string, int>();
        mPermissionFlagsMapping.Add(PERMISSION_CAMERA, (int)RecordReqCheckFlags.RequestCamera);
        mPermissionFlagsMapping.Add(PERMISSION_READ_EXTERNAL_STORAGE, (int)RecordReqCheckFlags.RequestReadSD);
        mPermissionFlagsMapping.Add(PERMISSION_WRITE_EXTERNAL_STORAGE, (int)RecordReqCheckFlags.RequestWriteSD);
    }

    /// <summary>
    /// This is a coroutine that ends by calling pEndAction with whether pPermission is held. An
    /// unknown permission reaches the callback as false in the first step, without prompting.
    /// </summary>
    public IEnumerator RequestPremission(string pPermission, string pRequestRationale, System.Action<bool> pEndAction)
    {
        bool granted = false;

        Debug.LogWarning("RequestPremission: [" + pPermission + "] " + pRequestRationale);
        if (mPermissionFlagsMapping.ContainsKey(pPermission))
        {
            AndroidPermissionsWrapper wrapper = AndroidPermissionsWrapper.Instance;
            bool shouldShowRationale = false;
            bool shouldRequested = true;
            // A permission already held is reported as granted with no prompt and no request.
            if (wrapper.CheckSelfPermission(pPermission))
            {
                granted = true;
                shouldRequested = false;
            }
            else if (wrapper.ShouldShowRequestPermissionRationale(pPermission))
            {
                Debug.Log("RequestPremission: ShouldShowRequestPermissionRationale -> true");
                // The OS asks for an explanation here. The alert shows a single OK button, and the
                // request still follows.
                shouldShowRationale = true;
            }
            else if ((recordStateModel.PermissionRequestFlag & mPermissionFlagsMapping[pPermission]) != 0)
            {
                // This branch runs when the bit for this permission is already set and the OS gave
                // no rationale. The alert then offers the settings screen with a Cancel button
                // instead of asking again.
                shouldShowRationale = true;
                shouldRequested = false;
                Debug.Log("RequestPremission: already request");
            }

            if (shouldShowRationale)
            {
                Debug.Log("RequestPremission: show request rationale");
                string title = GameLocalization.Get("txt_prompt_title_info");
                string okButton = GameLocalization.Get("txt_prompt_button_ok");
                string cancelButton = string.Empty;
                // With no Cancel text, ShowAlert treats the alert as having one button.
                if (!shouldRequested)
                {
                    okButton = GameLocalization.Get("txt_permission_open_settings");
                    cancelButton = GameLocalization.Get("txt_prompt_button_cancel");
                }

                bool clickOK = false;
                // The coroutine waits for the alert to close. The lambda copies whether the first
                // button was pressed into clickOK.
                yield return StartCoroutine(ShowAlert(title, pRequestRationale, okButton, cancelButton, ok => { clickOK = ok; }));
                // Cancel, or a one-button alert on this path, skips the request, so the callback
                // reports false.
                if (!shouldRequested && clickOK)
                {
                    Debug.Log("RequestPremission: OpenAppSettings start");
                    OpenAppSettings();
                    // Two end-of-frame waits let the settings activity start before the request is
                    // sent again.
                    yield return new WaitForEndOfFrame();
                    yield return new WaitForEndOfFrame();
                    shouldRequested = true;
                    Debug.Log("RequestPremission: OpenAppSettings end");
                }
            }

            if (shouldRequested)
            {
                // The bit is set before asking, so once a request has been made and the OS later
                // gives no rationale, the next call goes down the settings branch.
                recordStateModel.PermissionRequestFlag |= mPermissionFlagsMapping[pPermission];

                Debug.Log("RequestPremission: request start");
                bool processing = true;
                // The handler scans the result for pPermission. If it is missing from the result,
                // granted stays false, and processing is cleared either way so the wait ends.
                System.Action<string[], bool[]> requestResultEvent = (string[] permissions, bool[] grants) =>
                {
                    for (int i = 0; i < permissions.Length; i++)
                    {
                        Debug.Log("RequestPremission: [" + permissions[i] + "]<->[" + pPermission + "]: " + grants[i]);
                        if (permissions[i] == pPermission)
                        {
                            granted = grants[i];
                            break;
                        }
                    }

                    processing = false;
                };

                // The handler is subscribed before the request, so a result raised during
                // RequestPermissions itself is not missed.
                wrapper.OnRequestPermissionsResultEvent += requestResultEvent;
                wrapper.RequestPermissions(new string[] { pPermission });
                if (Application.platform == RuntimePlatform.Android)
                {
                    while (processing)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                }
                else
                {
                    // Off Android no result arrives, so after one second the outcome is drawn at
                    // random with even odds.
                    yield return new WaitForSeconds(1f);
                    granted = UnityEngine.Random.value < 0.5f;
                    processing = false;
                }
                // Unsubscribing stops later results for other requests from writing to this call's
                // locals.
                wrapper.OnRequestPermissionsResultEvent -= requestResultEvent;
                Debug.Log("RequestPremission: request end -> granted: " + granted);
            }
        }

        // A null pEndAction is allowed. The prompt still runs, but its result is dropped.
        if (pEndAction != null)
        {
            pEndAction(granted);
        }
    }

    /// <summary>
    /// This is a coroutine that shows the alert prefab as a modal, fills in its texts and waits for
    /// a button name from namebuttonSignal. It then passes whether the first button was pressed.
    /// </summary>
    private IEnumerator ShowAlert(string pTitle, string pMessage, string pButtonOne, string pButtonTwo, System.Action<bool> pEndAction)
    {
        bool clickOne = false;
        bool onlyOneButton = string.IsNullOrEmpty(pButtonTwo);

        bool processing = true;
        System.Action<string> clickEvent = (string button) =>
        {
            // Only a button named "ShowAlertViewOne" counts as the first button. Any other name
            // dispatched on the signal ends the wait as false.
            clickOne = (button == "ShowAlertViewOne");
            processing = false;
        };
        // The listener is added before the modal opens, so an immediate click is still caught.
        namebuttonSignal.AddListener(clickEvent);
        IModalHandle handle = modalityManager.Add(new AppModalHandle("UIPrefabs/ShowAlertViewUIPrefab",
                                            IModalMaskType.NonMasked)
            , true, false);


        // The modal's hierarchy must contain a GameUIAlertViewContentAdjuster, or the next line
        // fails on null.
        GameUIAlertViewContentAdjuster adjuster = handle.Parent.GetComponentInChildren<GameUIAlertViewContentAdjuster>();
        adjuster.UpdateContent(pTitle, pMessage, pButtonOne, pButtonTwo);

        // The loop yields once per frame until the listener clears processing.
        while (processing)
        {
            yield return null;
        }

        // Removing the listener stops later button dispatches from writing into a finished
        // coroutine.
        namebuttonSignal.RemoveListener(clickEvent);

        if (pEndAction != null)
        {
            pEndAction(clickOne);
        }
    }

    /// <summary>
    /// Opens the system page showing this app's details, where the user can change its permissions.
    /// It uses Unity's JNI bridge classes, which only work in an Android player.
    /// </summary>
    private void OpenAppSettings()
    {
        AndroidJavaClass jClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivity = jClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass intentClass = new AndroidJavaClass("android.provider.Settings");
        // The intent action is read from android.provider.Settings rather than written out, so it
        // always matches the platform's constant.
        string AppSettingsValue = intentClass.GetStatic<string>("ACTION_APPLICATION_DETAILS_SETTINGS");

        string packageName = currentActivity.Call<string>("getPackageName");
        AndroidJavaClass uriClass = new AndroidJavaClass("android.net.Uri");
        // Example: a package named "com.example.app" gives the Uri "package:com.example.app",
        // which tells the settings page which app to show.
        AndroidJavaObject uriObject = uriClass.CallStatic<AndroidJavaObject>("parse", "package:" + packageName);

        AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", AppSettingsValue, uriObject);
        // The activity is started on top of the game. RequestPremission only waits two frames and
        // does not wait for the user to come back.
        currentActivity.Call("startActivity", intentObject);
    }
}
