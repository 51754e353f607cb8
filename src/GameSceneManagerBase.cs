/*
 * Serves as the shared base for scene views. It subscribes to the end-scene signal, the UI button
 * signals and the back-button service while registered. Start records scene-entry analytics,
 * starts scene-duration tracking once the scene transition has finished, and starts the background
 * music. Button ids load the scene held in backSceneId, nextSceneId or bubbleSceneId. NextButton
 * logs completion and may switch the next and bubble targets to the Show scene, then animates the
 * next button and shows a repeating bubble. Virtual hooks let subclasses change button, back-key,
 * pause, focus and quit handling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine.UI;

/// <summary>
/// Handles navigation, analytics and back-key behaviour shared by the game's scenes.
/// </summary>
public class GameSceneManagerBase : GameView, IBackButtonListener
{
    /// <summary>
    /// Read from gameData in Start. Analytics, the lock check and NextButton all use this value,
    /// not the live gameData.CurSceneID.
    /// </summary>
    private GameSceneID curSceneId;
    public Image bubbleImage;
    [Inject]
    public GameData gameData { get; set; }                                                              //游戏进度相关的函数
    [Inject]
    public GameMainController mainController { get; set; }                                              //资源相关的函数
    [Inject]
    public IModalityManager modalityManager { get; set; }                                               //UI生成以及管理
    [Inject]
    public GamePlayerDressController dressController { get; set; }                                      //换装相关函数
    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }                                                 //插件相关的函数
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public IBackButtonService backButtonService { get; set; }

    [Inject]
    public TallenorDialogManager tallenorDialogManager { get; set; }

    [Inject]
    public TallenorAssetsManager tallenorAssetsManager { get; set; }
    [Inject]
    public TallenorStoreService tallenorStoreService { get; set; }

    /// <summary>
    /// Targets of the BackHome, NextScene and BubbleButton ids. All default to MainScene, and
    /// NextButton may set nextSceneId and bubbleSceneId to Show.
    /// </summary>
    public GameSceneID backSceneId = GameSceneID.MainScene;
    public GameSceneID nextSceneId = GameSceneID.MainScene;
    public Sprite showSprite;

    public GameSceneID bubbleSceneId = GameSceneID.MainScene;

    protected override void OnRegister()
    {
        base.OnRegister();
        // Sends false on enableMeshRenderCloth as each scene registers.
        gameData.enableMeshRenderCloth.Dispatch(false);
        gameData.endSceneSignal.AddListener(PlayEnd);
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(OnButtonClickByName);
        TallenorSignals.tallenorUIButtonIdSignal.AddListener(OnButtonClickById);
        SubscribeToBackButtonEvent();
    }

    protected override void OnUnRegister()
    {
        gameData.endSceneSignal.RemoveListener(PlayEnd);
        TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(OnButtonClickByName);
        TallenorSignals.tallenorUIButtonIdSignal.RemoveListener(OnButtonClickById);
        UnSubscribeFromBackButtonEvent();
        base.OnUnRegister();
    }

    #region 统计相关

    protected override void Start()
    {
        base.Start();
        curSceneId = gameData.CurSceneID;
        Debug.LogWarning("GameSceneManagerBase "+curSceneId);
        // Counts entries only when the scene is unlocked and is not MainScene, Show or CoverPage,
        // the guide is over, all of at least 3 stars are earned, and UltimateDance is not bought.
        // The counter is stored in recordStateModel and logged with its new value.
        if (!isSceneLocked && curSceneId != GameSceneID.MainScene && curSceneId != GameSceneID.Show && curSceneId != GameSceneID.CoverPage && mainController.isGuideOver && recordStateModel.currentStar >= recordStateModel.maxStar && recordStateModel.maxStar >= 3 && !tallenorStoreService.IsPurchasedByProductId(GameProductId.UltimateDance))
        {
            Debug.LogError("ss\t1");
            int num = recordStateModel.GetInt("Scenes_entered_after_3stars_reached");
            num++;
            recordStateModel.SetData("Scenes_entered_after_3stars_reached", num);
            pluginManager.LogEvent("Scenes_entered_after_3stars_reached", "Count", num.ToString());
        }

        StartCoroutine(StartSceneDurationFlurry());

        //play bg music
        PlayBgMusic();
    }

    /// <summary>
    /// Closes dialogs and modals, stops the unlock watcher and ends duration tracking with the
    /// current lock state. It then removes itself, so a second end signal does nothing here.
    /// </summary>
    protected virtual void PlayEnd(GameSceneID pSceneId)
    {
        TallenorSignals.TallenorCloseAllStoryDialog.Dispatch();
        if (waitSceneUnlockCoro != null)
            StopCoroutine(waitSceneUnlockCoro);

        pluginManager.EndCurSceneDurationFlurry(curSceneId,isSceneLocked);
        modalityManager.CloseAllModals();

        gameData.endSceneSignal.RemoveListener(PlayEnd);
    }

    /// <summary>
    /// Stops the music layer and then plays the track for the scene. Scene ids not listed are left
    /// with no music.
    /// </summary>
    private void PlayBgMusic()
    {
        soundManager.StopSoundLayer(SoundLayer.Music);
        switch (curSceneId)
        {
            case GameSceneID.Nail:
            case GameSceneID.Clinic:
            case GameSceneID.Shaping:
            case GameSceneID.Gym:
           case GameSceneID.CoverShoot:
            case GameSceneID.Dress:
            case GameSceneID.Photo:
            case GameSceneID.Spa:
            case GameSceneID.MakeUp:
            case GameSceneID.HairSalon:
            case GameSceneID.Home:
                soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic,SoundLayer.Music,true);
                break;
            case GameSceneID.CoverPage:
                soundManager.PlaySound(CustomSoundMapping.Map.CoverBgMusic, SoundLayer.Music, true);
                break;
            case GameSceneID.MainScene:
                soundManager.PlaySound(CustomSoundMapping.Map.MapBgMusic, SoundLayer.Music,true);
                break;
        }
    }

    void OnApplicationPause(bool pause)
    {
        ProcessAppPauseEvent(pause);
    }

    /// <summary>
    /// Empty by default, so subclasses can react to pause.
    /// </summary>
    protected virtual void ProcessAppPauseEvent(bool pause)
    {
    }

    void OnApplicationFocus(bool focus)
    {
        ProcessAppFocusEvent(focus);
    }

    /// <summary>
    /// When focus is lost, an app-close event is logged. The Show scene includes the current dance
    /// step, and the others include the lock state and scene id.
    /// </summary>
    protected virtual void ProcessAppFocusEvent(bool focus)
    {
        if (!focus)
        {
            if (gameData.CurSceneID == GameSceneID.Show)
            {
                pluginManager.StartAppCloseFlurryForPartyDance(gameData.curDanceStep);
            }
            else
            {
                pluginManager.StartAppCloseFlurry(isSceneLocked, curSceneId);
            }
        }
    }

    void OnApplicationQuit()
    {
        ProcessAppQuitEvent();
    }

    /// <summary>
    /// Logs an app-close event the same way as on focus loss.
    /// </summary>
    protected virtual void ProcessAppQuitEvent()
    {
        if (gameData.CurSceneID == GameSceneID.Show)
        {
            pluginManager.StartAppCloseFlurryForPartyDance(gameData.curDanceStep);
        }
        else
        {
            pluginManager.StartAppCloseFlurry(isSceneLocked, curSceneId);
        }
    }

    /// <summary>
    /// Polls each frame until the scene transition finishes, then records scene entry and starts
    /// duration tracking. For a locked scene, it also starts a watcher that reports the unlock.
    /// </summary>
    private IEnumerator StartSceneDurationFlurry()
    {
        while (!mainController.SceneTranstionFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        pluginManager.SceneEntryRecord(curSceneId, isSceneLocked);
        pluginManager.StartSceneEntryFlurry(isSceneLocked, curSceneId);
           
		pluginManager.StartCurSceneDurationFlurry(curSceneId, isSceneLocked);
        if (isSceneLocked)
            waitSceneUnlockCoro = StartCoroutine(waitSceneUnlock());
    }

    /// <summary>
    /// Kept so PlayEnd can stop the unlock watcher.
    /// </summary>
    private Coroutine waitSceneUnlockCoro = null;
    /// <summary>
    /// Polls the lock every frame and updates duration tracking once the scene unlocks.
    /// </summary>
    private IEnumerator waitSceneUnlock()
    {
        while (isSceneLocked)
        {
            yield return new WaitForEndOfFrame();
        }
        pluginManager.ChangeCurSceneDurationFlurry(curSceneId);
    }

    /// <summary>
    /// Queried from mainController on each read, so successive reads can differ once the scene
    /// unlocks.
    /// </summary>
    private bool isSceneLocked
    {
        get { return mainController.getSceneLockById(curSceneId); }
    }
    #endregion

    /// <summary>
    /// Empty by default. Subclasses handle name-based buttons.
    /// </summary>
    protected virtual void OnButtonClickByName(string pName)
    {
        
    }

    /// <summary>
    /// Records how the next scene was entered before loading it. Ids not listed are ignored.
    /// </summary>
    protected virtual void OnButtonClickById(TallenorUIButtonId pId)
    {
        switch (pId)
        {
            case TallenorUIButtonId.BackHome:
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
                loadLevelSignal.Dispatch(backSceneId);
                break;
            case TallenorUIButtonId.NextScene:
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Done_Click;
                loadLevelSignal.Dispatch(nextSceneId);
                break;
            case TallenorUIButtonId.BubbleButton:
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Thought_Bubble_Click;
                loadLevelSignal.Dispatch(bubbleSceneId);
                break;
            case TallenorUIButtonId.TestButton:
                mainController.ShowPopup("Prefabs/TallenorCommonTestPenel", IModalMaskType.Masked);
                break;
            case TallenorUIButtonId.PrivacyPolicy:
                pluginManager.ShowPrivacyPolicy();
                break;
            case TallenorUIButtonId.TermsOfUse:
                pluginManager.ShowTermsOfUse();
                break;
        }
    }

    #region 返回键相关

    public void SubscribeToBackButtonEvent()
    {
        backButtonService.AddListener(this);
    }

    public void UnSubscribeFromBackButtonEvent()
    {
        backButtonService.RemoveListener(this);
    }

    /// <summary>
    /// Back-button service callback that defers to the overridable ProcessBackkeyEvent.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        return ProcessBackkeyEvent();
    }

    /// <summary>
    /// If timeCount is still ahead of Time.time, the press only resets timeCount. Otherwise it acts
    /// like the BackHome button. It returns true either way.
    /// </summary>
    protected virtual bool ProcessBackkeyEvent()
    {
        if (tallenorDialogManager.timeCount > Time.time)
        {
            tallenorDialogManager.timeCount = 0;
            return true;
        }
        OnButtonClickById(TallenorUIButtonId.BackHome);
        return true;
    }
    #endregion

    #region NextButtonBubbleRelated
    /// <summary>
    /// Marks the scene complete. It logs the completion events, increases the per-scene counter
    /// keyed by the scene id's name and adds the scene to gameData. It then picks the next target,
    /// shows the bubble and pops in the next button.
    /// </summary>
    protected virtual void NextButton()
    {
        if (mainController.isGuideOver)
        {
            pluginManager.LogEvent("Scene_Completed_After_1st_Time_Flow", "scene", pluginManager.GetFlurryStringBySceneId(curSceneId));
            pluginManager.LogEvent("Main_Scene_Unlock_Progress", "Progress", recordStateModel.currentStar.ToString() + "_of_" + recordStateModel.maxStar.ToString());
            if (recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                pluginManager.LogEvent("MainScene_Unlocked");
            }
            else
            {
                pluginManager.LogEvent("MainScene_Lock");
            }
        }

        pluginManager.LogEvent("Scene_Complete_" + pluginManager.GetFlurryStringBySceneId(curSceneId));
        int num = recordStateModel.GetInt(curSceneId.ToString());
        recordStateModel.SetData(curSceneId.ToString(), ++num);
        gameData.AddCompleteScene(curSceneId);

        // In the Dress scene before the guide is over, the next target is MainScene and no bubble
        // appears. In every other case the bubble starts, and Show becomes the target when all
        // stars are earned and UltimateDance is not bought.
        if (curSceneId == GameSceneID.Dress)
        {
            if (mainController.isGuideOver)
            {
                if (recordStateModel.currentStar >= recordStateModel.maxStar && !tallenorStoreService.IsPurchasedByProductId(GameProductId.UltimateDance)) 
                {

                    nextSceneId = GameSceneID.Show;
                    bubbleSceneId = GameSceneID.Show;
                    bubbleImage.sprite = showSprite;
                    bubbleImage.SetNativeSize();
                }
                StartCoroutine(ShowBubble());
            }
            else
            {
                nextSceneId = GameSceneID.MainScene;
                pluginManager.LogEvent("FirstTimeFlow_4_DU_Scene_Completed");
            }
        }
        else
        {
            if (recordStateModel.currentStar >= recordStateModel.maxStar && !tallenorStoreService.IsPurchasedByProductId(GameProductId.UltimateDance)) 
            {
                nextSceneId = GameSceneID.Show;
                bubbleSceneId = GameSceneID.Show;
                bubbleImage.sprite = showSprite;
                bubbleImage.SetNativeSize();
            }
            StartCoroutine(ShowBubble());
        }
        nextButton.SetActive(true);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main,false);
        // The button scales from 0 to 1 over 1 second with an elastic ease, then PingpongAnim
        // keeps it pulsing.
        nextButton.transform.localScale = Vector3.zero;
        ParticleSystem particle = nextButton.transform.GetComponentInChildren<ParticleSystem>();
        if (particle != null)
        {
            particle.Play();
        }
        LeanTween.scale(nextButton, Vector3.one * 1f, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
    }

    private void PingpongAnim()
    {
        // Loops the scale between its current value and 1.1 with no end.
        LeanTween.scale(nextButton, Vector3.one * 1.1f, 1f).setLoopPingPong();
    }

    /// <summary>
    /// Each cycle pops the bubble in over 1 second, pulses it for 6 seconds, hides it for 3 seconds
    /// and then starts a new cycle, one every 10 seconds. It keeps repeating until the coroutines
    /// are stopped or the object goes away.
    /// </summary>
    protected virtual IEnumerator ShowBubble()
    {
        bubble.SetActive(true);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenBubble, SoundLayer.Main,false);
        bubble.transform.localScale = Vector3.zero;
        LeanTween.scale(bubble, Vector3.one * 1f, 1f).setEase(LeanTweenType.easeOutElastic);
        yield return new WaitForSeconds(1f);
        LeanTween.scale(bubble, Vector3.one * 1.1f, 1f).setLoopPingPong().setRepeat(3);
        yield return new WaitForSeconds(6f);
        bubble.SetActive(false);
        yield return new WaitForSeconds(3f);
        StartCoroutine(ShowBubble());
    }

    public GameObject nextButton;
    public GameObject bubble;
    #endregion
}
