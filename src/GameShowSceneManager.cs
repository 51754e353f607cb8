/*
 * Runs the show scene of a dance game: it builds a stage of six characters, walks the player
 * through a chain of dance steps, plays the designed dance alongside a tap mini-game, then scores,
 * records and saves the performance. Control moves through danceStepSignal. ProcessDanceStepEvent
 * reacts to each step (Start, DesignStage, DesignDance, PlayDance, Finished, ViewVideo,
 * ShowFinalScore, ShowStorePack), and button names routed into OnButtonClickByName dispatch the
 * next step. OnRegister subscribes the listeners and starts InitCharacter, which dispatches the
 * first step only after every character exists. The coroutines share state through gameData,
 * recordStateModel and fields such as timeCount, isCameraAnimPlaying and the parallel character
 * arrays, and PlayEnd and OnUnRegister undo the setup when the scene ends.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
using System.Collections;
using System;
using UnityEngine.UI;

public class GameShowSceneManager : GameSceneManagerBase
{
    /// <summary>
    /// Toggles the level-loading overlay: it is dispatched true at registration and false once
    /// InitCharacter has built the cast.
    /// </summary>
    [Inject]
    public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

    /// <summary>
    /// Central step signal. Every step change passes through ProcessDanceStepEvent, which drops a
    /// repeat of the current step.
    /// </summary>
    [Inject]
    public ProcessDanceStepSignal danceStepSignal { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    /// <summary>
    /// Animator controller given to the main character in InitCharacter; crew members load their
    /// own controllers from Resources instead.
    /// </summary>
    public RuntimeAnimatorController targetAnimController;

    /// <summary>
    /// Shadow component of the main character. Its original offset is kept in shadowPosRecord and
    /// put back in PlayEnd.
    /// </summary>
    private GamePlayerShadowController shadowController;
    /// <summary>
    /// Six parallel slots shared with the animator and coroutine arrays: index 0 is the player's
    /// character and indices 1 to 5 are crew members created in InitCharacter.
    /// </summary>
    private GameCharacterController[] characterControllers;
    private Animator[] characterAnimators;
    /// <summary>
    /// One running animation-sequence coroutine per slot, kept so each can be stopped before new
    /// moves start or when the scene ends.
    /// </summary>
    private Coroutine[] characterCoroutines;
    private Camera mMainCamera;
    private Vector3 mOrignCharacteLocalScale;

    private Vector3 shadowPosRecord = Vector3.zero;
    private int recordAnimIndex;
    private bool animChanged;
    private float animDuration;
    private bool characterActiveStatus;
    public DanceStep initDanceStep;
    public GameObject curCurtainParent;
    public GameObject cameraAnimParent;
    public GameObject environmentParent;
    public GameObject environmentModelsParent;
    public GameObject animPlayProcessUI;
    public GameObject pauseButton;
    public GameObject tipEffect;
    public GameObject roseParticle;
    public GameObject designDacneAudio;
    public GameObject votingJudgeUIParent;
    public GameObject[] votingStars;
    public GameObject votingTip;
    public GameObject grayVotingShieldBg;
    public GameObject tipHandEffect;
    private float animTime = 0;
    private float animTimeLeft = 0;
    private float animTimeRight = 0;
    public GameObject homeButton;
    public GameObject closeDesignStageTipButton;
    public GameObject touchParticleParent;
    public GameObject exploresionParticle;
    private Camera uiCamera;
    [SerializeField]
    private GameObject CombooPanel;
    [SerializeField]
    private GameObject PerfectPanel;
    private Text combooText;
    private Text perfectText;
    [SerializeField]
    private GameObject combooIcon;
    [SerializeField]
    private GameObject perfectIcon;
    [SerializeField]
    private GameObject ProgressPanel;
    [SerializeField]
    private Image progressBar;
    /// <summary>
    /// Number of non-negative entries in designDanceDataArray, counted in OnRegister; it is the
    /// divisor for the overall progress bar in ShowAnimProgress.
    /// </summary>
    private int CurDanceAnimNum;
    public GameObject[] characterParent;
    public Animation typeControllerAnimation;
    /// <summary>
    /// Set on the Finished step. OnUnRegister adds fans and updates the leaderboard only when it is
    /// true.
    /// </summary>
    private bool haveCompleteDance;
    private GameObject curTouchParticle;
    private bool createTouch;
    private float pFactor;
    private Transform originParent;
    /// <summary>
    /// True once the final-score Next button was pressed; otherwise OnUnRegister records that the
    /// scene was left some other way.
    /// </summary>
    private bool isClickDone = false;
    /// <summary>
    /// Set when the player confirms leaving, so ReadyDelayToFinalScoreStep stops before dispatching
    /// the final score.
    /// </summary>
    private bool isEndGame;
    private bool isExchangePos;
    private Transform curDragRoleTrans;
    private Vector3 hitPointPos;
    private Vector3 hitPointOffset;
    private Vector3 recordDragPos;
    /// <summary>
    /// Guards the voting countdown so a second VotingClosePopup press starts no second countdown;
    /// cleared just before the final score step.
    /// </summary>
    private bool showTimeCount;
    /// <summary>
    /// True only during the PlayDance step; ProcessGamePause does nothing while it is false.
    /// </summary>
    private bool canPauseGame;
    public GameObject bottomLeftPoint;
    /// <summary>
    /// Set on PlayDance; OnUnRegister resets star data and counters only for a visit that reached
    /// the dance.
    /// </summary>
    private bool haveEnteredScene;
    /// <summary>
    /// Handle to StartPlayDanceAnims so PlayEnd can stop the dance part-way.
    /// </summary>
    private Coroutine playDanceCoroutine;

    protected override void OnRegister()
    {
        // Prepares the scene before any character exists: restores design data, places the camera,
        // hides the voting and combo UI, subscribes the listeners and starts InitCharacter. The
        // listeners added here are removed in OnUnRegister, except endSceneSignal, which PlayEnd
        // removes itself.
        base.OnRegister();
        // While the guide is unfinished, the stage design item for the current music is
        // preselected.
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            gameData.curDanceItemSelectSignal.Dispatch(DanceStep.DesignStage, gameData.currMusicModelName);            
        }else
        {
            pluginManager.LogEvent("Main_Scene_Enter_After_FTF");
        }
        // Every visit starts in the TypeA animation set; SetAniamiotnType switches it per move
        // during the dance.
        gameData.mDanceAnimaType = DanceAnimationType.TypeA;
        List<int> designList = recordStateModel.designDanceStepDataList;
        // The saved design list replaces the current array only when it has at least as many
        // slots, so a shorter saved list never truncates the array.
        if (designList.Count >= gameData.designDanceDataArray.Length)
        {
            gameData.designDanceDataArray = designList.ToArray();
        }

        tipHandEffect.SetActive(false);
        soundManager.StopSoundLayer(SoundLayer.Music);
        // Shows the loading overlay; InitCharacter hides it again after the cast is built.
        delayLoadLevelSignal.Dispatch(true);
		
        mMainCamera = Camera.main;
        mMainCamera.transform.localPosition = new Vector3(-2.56f, 4.26f, 13.65f);
        mMainCamera.transform.localEulerAngles= new Vector3(9.4f,170,0f);
        mMainCamera.transform.localScale = Vector3.one;

        grayVotingShieldBg.SetActive(false);
        // Parks the voting judge panel off-screen at x = -1000 and collapses both of its children;
        // StartTimeCountToFinalScore later slides it to x = 0.
        UnityEngine.Vector3 tPos = votingJudgeUIParent.transform.localPosition;
        tPos = new UnityEngine.Vector3(-1000f, 0, 0);
        votingJudgeUIParent.transform.localPosition = tPos;
        votingJudgeUIParent.transform.GetChild(0).localScale = UnityEngine.Vector3.zero;
        votingJudgeUIParent.transform.GetChild(1).localScale = UnityEngine.Vector3.zero;
        // With the music layer muted, the dance background music is stopped at once.
        if(soundManager.IsLayerMuted(SoundLayer.Music))
        {
            MusicControl.StopAnimBgMusic(true);
        }
        // Combo and perfect counters start at zero both in their texts and in gameData; the panels
        // stay hidden until the dance begins.
        combooText = CombooPanel.GetComponentInChildren<Text>();
        combooText.text = "0";
        gameData.CombooNum = 0;
        perfectText = PerfectPanel.GetComponentInChildren<Text>();
        perfectText.text = "0";
        gameData.PerfectNum = 0;
        CombooPanel.SetActive(false);
        PerfectPanel.SetActive(false);

        gameData.showVideoPopupSignal.AddListener(onVoteVideoStart);
        gameData.popupVideoPlayEndSignal.AddListener(onVoteVideoFinished);
        gameData.processRecordVideoSignal.AddListener(ProcessRecordVideoEvent);
        danceStepSignal.AddListener(ProcessDanceStepEvent);
        gameData.mShowSceneMiniGameClickSignal.AddListener(OnButtonClick);
        gameData.mShowMissSignal.AddListener(OnButtonMiss);
        gameData.mClickPerfectSignal.AddListener(OnClickPerfect);
        gameData.OnCloseSelectEffectSignal.AddListener(OnSelectEffectPopupClose);
        // A fresh record object; PlayDance replaces it again right before recording.
        gameData.curRecordVideoData = new RecordVideoData();

        InitDialogUIs();

        // Characters are built over several frames, so anything that needs them has to wait for
        // the step this coroutine dispatches at its end.
        StartCoroutine(InitCharacter());

        closeDesignStageTipButton.SetActive(false);

        // Reward-video and purchase usage lists and the fan count start empty on each visit;
        // SetDanceScore reads the reward-video list.
        gameData.listUsedRvItems = new List<string>();
        gameData.listUsedIapItems = new List<string>();
        gameData.fansNum = 0;
        gameData.endSceneSignal.AddListener(PlayEnd);
        // On the first show visits the home button is shrunk to zero scale rather than
        // deactivated; the DesignStage step uses the same rule.
        if (recordStateModel.showTimes < 2)
        {
            homeButton.transform.localScale = Vector3.zero;
        }
        if (!mainController.GuideOver)
        {
            HideMusicPauseButton();
        }
        uiCamera = touchParticleParent.GetComponentInParent<Camera>();
        CurDanceAnimNum = 0;
        // Negative entries mark empty dance slots and are skipped; for example [3, -1, 5, 2] gives
        // 3.
        for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
        {
            if (gameData.designDanceDataArray[i] < 0)
            {
                continue;
            }
            CurDanceAnimNum++;
        }
        SetProgress(0f);
        // Parks the progress panel at y = 120. StartPlayDanceAnims tweens it to y = 8 while
        // dancing and back to 120 afterwards.
        ProgressPanel.transform.localPosition = new Vector3(ProgressPanel.transform.localPosition.x, 120, ProgressPanel.transform.localPosition.z);
        // An analytics event is logged once, on the first visit after one completed show, guarded
        // by a stored key.
        if (recordStateModel.ShowCompleteTimes == 1)
        {
            if (!recordStateModel.HasKey("Show2_record_Flurry"))
            {
                pluginManager.LogEvent("First_Time_Flow_21_show2_start");
                recordStateModel.SetData("Show2_record_Flurry", true);
            }
        }

        // Caches the camera rig's animator for PlayCameraAnim, which plays one shot per dance
        // move.
        if (cameraAnimParent != null)
        {
            cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();
        }
    }

    private void PlayEnd(GameSceneID pSceneId)
    {        
        // Runs when the scene end is signalled: stops the dance, detaches the crew animators,
        // returns the main character to its former parent with a reset transform and keeps it
        // alive across the scene load. It unsubscribes itself, so it acts once per registration.
        if (playDanceCoroutine != null)
        {
            StopCoroutine(playDanceCoroutine);
        }
        // Cloth mesh rendering is turned off before the character is handed back.
        gameData.enableMeshRenderCloth.Dispatch(false);
        gameData.endSceneSignal.RemoveListener(PlayEnd);
        mainController.HideTipDialogUI();
        TallenorSignals.tallenorUIButtonNameSignal.Dispatch("DesignStagePopupClose");

        MusicControl.StopAnimBgMusic(true);
        gameData.delayPlayVideo = false;
        // Points the dress controller back at its main character controller.
        dressController.mCurCharacterController = dressController.mCharacterController;
        if (shadowController != null)
        {
            shadowController.offsetPos = shadowPosRecord;
        }
        // Stops every per-character animation sequence so none keeps playing states after the
        // controllers are cleared.
        for (int i = 0; i < characterCoroutines.Length; ++i)
        {

            if (characterCoroutines[i] != null)
            {
                StopCoroutine(characterCoroutines[i]);
            }

        }

        // Starts at 1: only crew animators lose their controller, and the main character keeps its
        // animator for the next scene.
        for (int j = 1; j < characterAnimators.Length; ++j)
        {
            if (characterAnimators[j] != null)
            {
                characterAnimators[j].runtimeAnimatorController = null;
            }
        }

        if (characterControllers != null)
        {
            if (characterControllers[0] != null)
            {
                // originParent was captured in InitCharacter before the character was moved under
                // its stage slot.
                characterControllers[0].mCharacterRootTrans.SetParent(originParent);
                characterControllers[0].mCharacterRootTrans.localScale = Vector3.one;
                characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
                characterControllers[0].mCharacterRootTrans.localEulerAngles = Vector3.zero;
            }
            // Removes the five crew controllers by name; this loop expects slots 1 to 5 to be
            // filled.
            for (int i = 1; i < 6; ++i)
            {
                dressController.RemoveCharacterController(characterControllers[i].selfCharacterName);
            }            
        }
        // The main character's root is kept through the level load.
        DontDestroyOnLoad(characterControllers[0].mCharacterRootTrans.gameObject);
    }

    /// <summary>
    /// Fans are added to the total only after a completed dance. The leaderboard gets the updated
    /// total.
    /// </summary>
    protected override void OnUnRegister()
    {
        gameData.mDanceAnimaType = DanceAnimationType.TypeA;

        // Leaving without the Next button records the entry type as coming from elsewhere.
        if (!isClickDone)
            gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;

        // Clears every listener on the shared finger-down signal, including one-shot ones left by
        // the tip and dialog coroutines.
        TallenorSignals.DownEventSignal.RemoveAllListeners();

        if (haveCompleteDance)
        {
            // Fans earned in this visit are added to the saved total before the total is reported
            // to the leaderboard.
            recordStateModel.fansValue += gameData.fansNum;
            recordStateModel.SetData("Scenes_entered_after_3stars_reached", 0);
            recordStateModel.SetData("Scenes_completed_after_3stars_reached", 0);

           
            int curFansValue = recordStateModel.fansValue;
            TallenorGcGpgsService.Instance.SetLeaderboardScoreByName("leaderboard_cheerleading_star", curFansValue);

            // The third and fourth completed shows refresh the matching league rank data.
            switch (recordStateModel.ShowCompleteTimes)
            {
                case 3:
                    mainController.RefreshRankDataByLeagueThree();
                    break;
                case 4:
                    mainController.RefreshRankDataByLeagueFour();
                    break;
            }
        }

        // Steps up to DesignDance count as unfinished; PlayDance and any later step mark the show
        // as finished.
        switch (gameData.curDanceStep)
        {
            case DanceStep.Start:
                gameData.showSceneFinished = false;
                pluginManager.ShowSceneEndDurationFlurry("Show_Scene", true);
                break;
            case DanceStep.None:
            case DanceStep.DesignStage:
            case DanceStep.DesignDance:
                {
                    gameData.showSceneFinished = false;

                    break;
                }
            default:
                gameData.showSceneFinished = true;
                break;
        }


        gameData.isLimitShowScene = false;

        if (isProcessVotingFlurry)
        {
            isProcessVotingFlurry = false;
        }

        if (haveEnteredScene)
        {
            // Once the player has had more than one show and at least one completion, stars reset:
            // to maxStar with the UltimateDance purchase, otherwise to 0. Per-scene completion
            // data is cleared as well.
            if(recordStateModel.showTimes > 1 && recordStateModel.ShowCompleteTimes >= 1)
            {
                if (tallenorStoreService.IsPurchasedByProductId(GameProductId.UltimateDance))
                {
                    recordStateModel.currentStar = recordStateModel.maxStar;
                }
                else
                {
                    recordStateModel.currentStar = 0;
                }

                gameData.lastStarCount = recordStateModel.currentStar;

                gameData.ClearAllHaveCompleteScene();

                recordStateModel.ClearEnterSceneStarNums();
            }
            
            ProcessResetFlurry();

            // Writes the stored entry count back, creating the key with 0 when it is absent.
            int tNumber = recordStateModel.HasKey("ShowEntryNum") ? recordStateModel.GetInt("ShowEntryNum") : 0;
            recordStateModel.SetData("ShowEntryNum", tNumber);
        }
        gameData.isLimitShowScene = false;

        // These removals mirror the subscriptions made in OnRegister.
        gameData.processRecordVideoSignal.RemoveListener(ProcessRecordVideoEvent);
        danceStepSignal.RemoveListener(ProcessDanceStepEvent);
        gameData.showVideoPopupSignal.RemoveListener(onVoteVideoStart);
        gameData.popupVideoPlayEndSignal.RemoveListener(onVoteVideoFinished);

        gameData.ResetDanceData();
        gameData.mShowSceneMiniGameClickSignal.RemoveListener(OnButtonClick);
        gameData.mShowMissSignal.RemoveListener(OnButtonMiss);
        gameData.mClickPerfectSignal.RemoveListener(OnClickPerfect);
        gameData.OnCloseSelectEffectSignal.RemoveListener(OnSelectEffectPopupClose);

        // Drops inspector references before the base class finishes unregistering.
        targetAnimController = null;
        curCurtainParent = null;
        cameraAnimParent = null;
        environmentParent = null;
        animPlayProcessUI = null;
        pauseButton = null;
        tipEffect = null;
        roseParticle = null;
        designDacneAudio = null;
        // Resetting to None lets the next visit's first step pass the same-step guard in
        // ProcessDanceStepEvent.
        gameData.curDanceStep = DanceStep.None;
        base.OnUnRegister();
    }

    void Update()
    {
        // Debug keys, active only on the macOS editor once the main character's animator exists: T
        // jumps to the final score, and Y and U fire rose effects 1 and 2.
        if (characterAnimators==null || characterAnimators[0] == null)
            return;

        if (Application.platform != RuntimePlatform.OSXEditor)
            return;

        if (Input.GetKeyDown(KeyCode.T))
        {
            danceStepSignal.Dispatch(DanceStep.ShowFinalScore);
        }

        if (Input.GetKeyDown(KeyCode.Y))
        {
            gameData.showEffectRoseSingal.Dispatch(1);
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            gameData.showEffectRoseSingal.Dispatch(2);
        }
    }

    IEnumerator InitCharacter()
    {
        // Builds the stage over several frames: the main character first, then one crew member per
        // entry of the first crew group, each dressed, styled and given an animator. At the end it
        // plays standby poses, hides the cast below the stage, adds the effects prefab, hides the
        // loading overlay and dispatches initDanceStep.
        yield return new WaitForEndOfFrame();
        MusicControl.PlayAnimBgMusic();

        characterControllers = new GameCharacterController[6];
        characterAnimators = new Animator[6];
        characterCoroutines = new Coroutine[6];
      
        // Slot 0 is the player's character; its root and body transforms are zeroed so it sits
        // exactly on the stage anchor.
        characterControllers[0]=dressController.CreateMainCharacter(true);
        mOrignCharacteLocalScale = characterControllers[0].transform.localScale;
        dressController.mCharacterRootTrans.localPosition = Vector3.zero;
        dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
        dressController.mCharacterTrans.localScale = Vector3.one;
        dressController.mCharacterTrans.localPosition = Vector3.zero;
        dressController.mCharacterTrans.localEulerAngles = Vector3.zero;
        characterControllers[0].MakeCharacterFaceToCamera(mMainCamera.transform, null);
        characterAnimators[0] = characterControllers[0].GetComponent<Animator>();
        characterAnimators[0].runtimeAnimatorController = targetAnimController;
       
        // The previous parent is saved so PlayEnd can put the character back.
        originParent = characterControllers[0].mCharacterRootTrans.parent;
        characterControllers[0].mCharacterRootTrans.SetParent(characterParent[0].transform);
        characterControllers[0].mCharacterRootTrans.localScale =Vector3.one;
        characterControllers[0].mCharacterRootTrans.localPosition =Vector3.zero;
        characterControllers[0].mCharacterTrans.localEulerAngles = Vector3.zero;
        // A morph component is added to the main and the crew bodies so face and fat morph values
        // can be applied to them.
        characterControllers[0].mCharacterTrans.gameObject.AddComponent<GameMorphController>();
        dressController.mCharacterTransPlayParticles = dressController.mCharacterTrans;

        shadowController = characterControllers[0].GetComponent<GamePlayerShadowController>();
        // The shadow is lifted 0.01 units above the floor for the show; the original offset is
        // saved for PlayEnd.
        if (shadowController != null)
        {
            shadowPosRecord = shadowController.offsetPos;
            shadowController.offsetPos = Vector3.up * 0.01f;
        }

        // Clothing ids are read below, so this waits until every cloth of the main character has
        // loaded.
        while (!characterControllers[0].IsAllClothReady)
        {
            yield return new WaitForEndOfFrame();
        }

        // Top, skirt, shoes and, when present, pompoms form the team outfit copied onto each crew
        // member.
        List<string> dressIds = new List<string>();
        dressIds.Add(characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Top).targetAssetId);
        dressIds.Add(characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Skirts).targetAssetId);
        dressIds.Add(characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Shoes).targetAssetId);
        string hairId = characterControllers[0].GetDressupStatusRef(AssetCategoryType.HairSalon_Hair).targetAssetId;
        string hairColorIndex = hairId.Split('_')[2];

        if (characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Pompoms) != null)
        {
            dressIds.Add(characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Pompoms).targetAssetId);
        }

        // Crew members come from the first crew group; entry i fills slot i + 1 and sits under
        // characterParent[i + 1].
        List<CrewRoleData> tCrewRoles = gameData.crewGroupsList[0];
        for (int i = 0; i < tCrewRoles.Count; ++i)
        {
            DressPersonType tTyp = tCrewRoles[i].isGirl ? DressPersonType.tallenor : DressPersonType.boy;
            characterControllers[i + 1] = dressController.CreateNewCharaterTrans("TempRole_" + (i + 1), tTyp, 0);
            characterControllers[i + 1].mCharacterRootTrans.SetParent(characterParent[i + 1].transform);
            characterControllers[i + 1].mCharacterRootTrans.localScale = Vector3.one;
            characterControllers[i + 1].mCharacterRootTrans.localPosition = Vector3.zero;
            characterControllers[i + 1].mCharacterTrans.gameObject.AddComponent<GameMorphController >();

            // The crew member's own clothes are requested first and the player's team outfit
            // second, so the outfit pieces are applied after the crew's own.
            string[] tAssetsArray = tCrewRoles[i].allCloths.ToArray();
            for (int j = 0; j < tAssetsArray.Length; ++j)
            {
                characterControllers[i + 1].RequestNewClothByDesign(tAssetsArray[j], false);
            }

            tAssetsArray = dressIds.ToArray();
            for (int j = 0; j < tAssetsArray.Length; ++j)
            {
                characterControllers[i + 1].RequestNewClothByDesign(tAssetsArray[j], false);
            }

            // One frame passes before makeup and skin colour are set on the newly dressed crew
            // member.
            yield return new WaitForEndOfFrame();

            GameCrewRoleController tCrewController = characterControllers[i + 1].gameObject.AddComponent<GameCrewRoleController>();
            tAssetsArray = tCrewRoles[i].allMakeupTools.ToArray();
            for (int j = 0; j < tAssetsArray.Length; ++j)
            {
               tCrewController.SetMakeupData(tAssetsArray[j]);
            }
            tCrewController.SetSkinColor(tCrewRoles[i].colorIndex);
            // Applies the crew member's fat index through the morph signal.
            gameData.setTargetMorphValueByIndexSignal.Dispatch(characterControllers[i + 1].mCharacterTrans, DesignFaceStep.Fat, tCrewRoles[i].fatIndex);
            // Girl and boy crew members use different show animator controllers loaded from
            // Resources.
            string tAnimName = tCrewRoles[i].isGirl ? "UIPrefabs/ShowAnimController_girl" : "UIPrefabs/ShowAnimController_boy";
            characterAnimators[i + 1] = characterControllers[i + 1].GetComponent<Animator>();
            characterAnimators[i + 1].runtimeAnimatorController = Resources.Load(tAnimName) as RuntimeAnimatorController;

            GamePlayerShadowController tShadowController = characterControllers[i + 1].GetComponent<GamePlayerShadowController>();
            if (tShadowController != null)
            {
                tShadowController.offsetPos = Vector3.up * 0.01f;
            }
        }
        yield return new WaitForEndOfFrame();
        // Slots 0, 1 and 3 stand in the enter02 pose and the rest in enter01, matching the entry
        // clips PlayEnterAniamtion plays for each slot. This loop indexes all six animators.
        for (int i = 0; i < characterAnimators.Length; ++i)
        {
            if (i == 0 || i == 1 || i == 3)
            {
                characterAnimators[i].Play("enter02_standby", 0, 0);
            }
            else
            {
                characterAnimators[i].Play("enter01_standby", 0, 0);
            }
        }
        // The cast is dropped below the stage until the dance begins.
        HideRolesForChangePos();

        GameObject tEffectsPrefab = Resources.Load("UIPrefabs/ShowPlayDanceEffects", typeof(GameObject)) as GameObject;
        if (tEffectsPrefab != null)
        {
            GameObject tEffect = (GameObject)Instantiate(tEffectsPrefab);
            tEffect.transform.SetParent(environmentParent.transform);
            tEffect.transform.localPosition = Vector3.back*0.3f;
        }
        yield return new WaitForEndOfFrame();
        recordAnimIndex = characterAnimators[0].GetCurrentAnimatorStateInfo(0).fullPathHash;
        delayLoadLevelSignal.Dispatch(false);
        recordStateModel.SetFirstEnteredScene(GameSceneID.Show, false);
        // The style score is computed now and again at PlayDance.
        SetStyleScore();
        // Starts the step chain with the inspector-chosen initDanceStep, only once the whole cast
        // exists.
        danceStepSignal.Dispatch(initDanceStep);
    }

    private void SetStyleScore()
    {
        // Scores styling from 50 to 100: +15 if any worn cloth, used makeup or salon item is a
        // reward-video item, +25 if any is locked or the store condition below holds, plus a
        // random 50 to 80. Example: both bonuses and a roll of 70 give 110, clamped to 100.
        int score = 0;
        bool haveHigerItem = false;
        bool havePaidItem = false;

        foreach (TallenorAssetData tTallenorAssetData in characterControllers[0].GetDressupStatusDic.Values)
        {
            // An item counts as paid when it has reward-video button data; otherwise a locked
            // asset holder counts it as higher tier.
            if (gameData.GetExistRvButtonData(tTallenorAssetData.targetAssetId))
            {
                havePaidItem = true;
            }
            else if (tTallenorAssetData.AssetsHolder.isLock)
            {
                haveHigerItem = true;
            }
        }

        
        if (gameData.listMakupUsedItems != null)
        {
            for (int i = 0; i < gameData.listMakupUsedItems.Count; i++)
            {
                if (gameData.GetExistRvButtonData(gameData.listMakupUsedItems[i]))
                {
                    havePaidItem = true;
                }
                else
                {
                    if (tallenorAssetsManager.GetTallenorAssetsHolderById(gameData.listMakupUsedItems[i]).isLock)
                    {
                        haveHigerItem = true;
                    }
                }
            }
        }

        // The higher-tier bonus is also granted when Spa is not purchased or when AllItems is
        // purchased.
        if (!TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.Spa) || TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.AllItems))
        {
            haveHigerItem = true;
        }

        // One reward-video salon item is enough, so the loop stops at the first.
        for (int j = 0; j < gameData.usedSalonItems.Count; ++j)
        {
            if (gameData.GetExistRvButtonData(gameData.usedSalonItems[j]))
            {
                havePaidItem = true;
                break;
            }
        }
        
        if (havePaidItem) score += 15;
        if (haveHigerItem) score += 25;

        // Random.Range with int arguments excludes the upper bound, so this adds 50 to 80.
        score += UnityEngine.Random.Range(50, 81);
        gameData.styleScore = Mathf.Clamp(score, 0, 100);
    }
    private void SetFitnessScore()
    {
        // Fitness stays 0 unless the Clinic or the Gym scene has a star; then it is a random 50 to
        // 80, plus 25 with the Clinic purchase, clamped to 100.
        int score = 0;
        bool haveHigerItem = false;

        if (recordStateModel.GetEnterSceneStarNum(GameSceneID.Clinic) > 0 || recordStateModel.GetEnterSceneStarNum(GameSceneID.Gym) > 0)
        {
            if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.Clinic))
            {
                haveHigerItem = true;
            }
            if (haveHigerItem)
                score += 25;

            score += UnityEngine.Random.Range(50, 81);
        }
        gameData.fitnessScore = Mathf.Clamp(score, 0,100);
    }
    private void SetDanceScore()
    {
        // Combines design bonuses with the tap mini-game hit rate and the chosen effect pack. It
        // runs after the last move, when haveClickNum and AllClickNum hold this dance's hits and
        // attempts.
        int score = 0;
        bool haveHigerItem = false;
        bool havePaidItem = false;
        int totalNum = 0;
        for (int j = 0; j < gameData.designDanceDataArray.Length; j++)
        {
            if (gameData.designDanceDataArray[j] < 0)
            {
                continue;
            }
            totalNum++;
            if (gameData.GetExistRvButtonData("DanceMove_" + gameData.designDanceDataArray[j].ToString()))
            {
                havePaidItem = true;
            }
        }
        // More than six filled dance slots count as a higher-tier routine.
        if (totalNum > 6)
        {
            haveHigerItem = true;
        }

        for (int i = 0; i < gameData.listDesignStageData.Count; ++i)
        {
            if (gameData.GetExistRvButtonData(gameData.listDesignStageData[i]))
            {
                havePaidItem = true;
            }
        }
        // Any reward-video item used during this visit marks the dance as paid.
        if (gameData.listUsedRvItems.Count > 0)
        {
            havePaidItem = true;
        }
        if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.DanceMoves))
        {
            haveHigerItem = true;
        }

        if (havePaidItem) score += 15;
        if (haveHigerItem) score += 25;
        // The random part's upper bound grows with the hit rate: 30 hits of 40 attempts give 31 +
        // 37.5 = 68.5, truncated to 68, so Range(30, 68) yields 30 to 67; a perfect rate gives 81.
        int maxScore = (int)(31 + 50 * ((float)haveClickNum / (float)AllClickNum));
        score += UnityEngine.Random.Range(30, maxScore);
        // Each effect pack index adds 10 percent: pack 3 with 90 points gives 117, which the clamp
        // cuts to 100. The floor is 30.
        score = (int)(score * (1 + (gameData.selectEffectPackIndex * 0.1f)));
        gameData.danceScore = Mathf.Clamp(score, 30, 100);

    }
    private void SetDesignDanceScore()
    {
        // Sums design points over distinct moves: each new move index adds 400 if its slot is
        // flagged advanced, otherwise 100, and the running total is clamped to 100 to 3200 after
        // every add. Example: [2, 2, 5] with only the third slot advanced gives 100 + 400 = 500,
        // and the repeated 2 is skipped. An array with no filled slot leaves 0.
        List<int> tDanceIndex = new List<int>();
        gameData.DanceScore = 0;
        for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
        {
            if (gameData.designDanceDataArray[i] < 0)
            {
                continue;
            }
            if (tDanceIndex.Contains(gameData.designDanceDataArray[i]))
            {
                continue;
            }
            tDanceIndex.Add(gameData.designDanceDataArray[i]);

            int tScore = gameData.designDanceAdvancedArray[i] ? 400 : 100;
            gameData.DanceScore += tScore;
            gameData.DanceScore = Mathf.Clamp(gameData.DanceScore, 100, 3200);

        }
    }

    protected override void OnButtonClickByName(string pName)
    {
        // Maps UI button names to step dispatches and actions; names not listed fall through to
        // the base class.
        switch (pName)
        {
            case "ShowBackToMap":
                CreateUIPopup("UIPrefabs/ShowLeaveConfirmPopup");
                break;
            case "SwitchToDesignStage":
                // Ignored while a camera animation sequence is running.
                if (!isCameraAnimPlaying)
                {
                    danceStepSignal.Dispatch(DanceStep.DesignStage);
                }
                break;
            case "SwitchToDesignDance":
                if (!recordStateModel.HasKey("Record_DesignStage_Flurry"))
                {
                    pluginManager.LogEvent("First_Time_Flow_22_show2_complete_stage_design");
                    recordStateModel.SetData("Record_DesignStage_Flurry", true);
                }
                danceStepSignal.Dispatch(DanceStep.DesignDance);
                gameData.hideFeedTipHandSignal.Dispatch(0);
                break;
            case "SwitchToPlayDance":
                // Reaches PlayDance through the skill popup, which has to close first.
                StartCoroutine(ShowSkillPopup());
                break;
            case "ShowFinalScoreClose":
                Debug.LogError("ShowFinalScoreClose");
                break;
            case "ShowFinalScoreNext":
                Debug.LogError("ShowFinalScoreNext");
                // Marks a Done exit before moving on to the store step.
                isClickDone = true;
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Done_Click;
                danceStepSignal.Dispatch(DanceStep.ShowStorePack);
                break;
            case "ShowFinalScoreReplay":
                // Replay clears the roses, hides the voting UI and goes back to dance design.
                gameData.showEffectRoseSingal.Dispatch(2);
                ResetVotingJudgeUI();
                danceStepSignal.Dispatch(DanceStep.DesignDance);
                break;
            case "ViewVideoClose":
                danceStepSignal.Dispatch(DanceStep.ViewVideo);
                break;
            case "VideoBack":
                environmentParent.SetActive(true);
                break;
            case "DancePause":
                ProcessGamePause(true);
                break;
            case "ShowPauseClose":
                ProcessGamePause(false);
                break;
            case "ShowPauseHome":
                ProcessGamePause(false);
                // Home from the pause menu leaves for the main scene, except on the second show.
                if (recordStateModel.showTimes != 2)
                {
                    loadLevelSignal.Dispatch(GameSceneID.MainScene);
                }
                break;
            case "ShowLimitClose":
                loadLevelSignal.Dispatch(GameSceneID.MainScene);
                break;
            case "LimitGoScene":
                // Candidate scenes are the purchased optional ones plus four that are always
                // listed, and one is picked uniformly. With only Clinic purchased there are 5
                // candidates, and Range(0, 5) gives an index from 0 to 4.
                List<GameSceneID> tGoSceneList = new List<GameSceneID>();
                if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.Clinic))
                {
                    tGoSceneList.Add(GameSceneID.Clinic);
                }
                if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.Photo))
                {
                    tGoSceneList.Add(GameSceneID.Photo);
                }
                if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.Spa))
                {
                    tGoSceneList.Add(GameSceneID.Spa);
                }
                tGoSceneList.Add(GameSceneID.Dress);
                tGoSceneList.Add(GameSceneID.MakeUp);
                tGoSceneList.Add(GameSceneID.Gym);
                tGoSceneList.Add(GameSceneID.HairSalon);
                int rdIndex = UnityEngine.Random.Range(0, tGoSceneList.Count);
                loadLevelSignal.Dispatch(tGoSceneList[rdIndex]);
                break;
            case "LimitGoStore":
                // Opens the mini store on the UltimateDance product; OnUnRegister clears
                // isLimitShowScene.
                gameData.LimitShowSceneProductId = GameProductId.UltimateDance;	
                gameData.isLimitShowScene = true;
                GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
                break;
            case "ShowConfirmOk":
                ProcessShowConfirmLeave();
                break;
            case "ShowConfirmClose":
                ProcessShowConfirmStay();
                break;
            case "VotingPlayButton":
                if (!GameMainController.Instance.isGuideOver)
                {
                    GamePluginManager.Instance.LogEvent("FirstTimeFlow_12_Voting_Started");
                }
                // Hides the stage and the voting panel and opens the vote video popup with the
                // room music stopped.
                environmentParent.SetActive(false);
                ResetVotingJudgeUI();
                gameData.showVideoPopupSignal.Dispatch(null);
                StopActivityBgMusic();
                break;
            case "VotingStartPlayButton":
                gameData.playPopupVideoSignal.Dispatch(null);
                StopActivityBgMusic();
                break;
            case "VotingClosePopup":
                pluginManager.ShowSceneEndDurationFlurry("MainScene_voting", false);
                // Only the first close starts the countdown; showTimeCount is cleared again just
                // before the final score.
                if(!showTimeCount)
                {
                    showTimeCount = true;
                    StartCoroutine(StartTimeCountToFinalScore());
                    PlayActivityBgMusic();
                    Debug.LogError("VotingClosePopup\tPlayActivityBgMusic ");
                }
                break;
            case "VotingFinishedToScore":
                // Invoke calls by method name, so renaming ProcessDelayToFinalScoreStep breaks
                // this 0.8 second delayed call.
                Invoke("ProcessDelayToFinalScoreStep", 0.8f);
                break;
            case "MusicPause":
                SwitchMusicPauseButtonStatus();
                break;
            case "MusicReset":
                ResetPauseButtonState();
                break;
            case "OnTipClose":
                danceStepSignal.Dispatch(DanceStep.PlayDance);
                break;
            case "ShowStoreClose":
                // Guide analytics are logged only for the special-offer store.
                if (gameData.curTallenorStoreType == TallenorStoreType.DanceBetterStore)
                {
                    if (!mainController.isGuideOver)
                    {
                        pluginManager.LogEvent("FirstTimeFlow_15a_Special_Offer_Click_Close");
                    }
                }
                ResetVotingJudgeUI();
                gameData.showEffectRoseSingal.Dispatch(2);
                // Leaves for the main scene, after any rate popup has closed.
                StartCoroutine(PrepareToPlayEnd());
                break;
            case "FinalStoreFullVersion":
                if (!mainController.isGuideOver)
                {
                    pluginManager.LogEvent("FirstTimeFlow_15b_Special_Offer_Click_FullVersion");
                }
                break;
            default:
                base.OnButtonClickByName(pName);
                break;
        }
    }

    IEnumerator PrepareToPlayEnd()
    {
        // When the rate popup was shown, waits 0.1 s for it to register as modal and then until no
        // modal remains; one frame later the main scene loads.
        if (mainController.ShowRateUs())
        {
            yield return new WaitForSeconds(0.1f);

            while (modalityManager.IsModalPresent)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        yield return new WaitForEndOfFrame();

        loadLevelSignal.Dispatch(GameSceneID.MainScene);
    }

    public void ClickVotingCloseButton()
    {
        if(!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {

        }
    }

    public void ClickVotingReplayButton()
    {
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
           
        }
    }

    void ProcessShowConfirmLeave()
    {
        // Loads the main scene and sets isEndGame so a pending voting countdown does not dispatch
        // the final score.
        loadLevelSignal.Dispatch(GameSceneID.MainScene);
        isEndGame = true;
    }

    void ProcessShowConfirmStay()
    {
    }

    void onVoteVideoStart(RecordVideoData videoData)
    {
        // The vote video stops the room music; onVoteVideoFinished starts it again when playback
        // ends.
        StopActivityBgMusic();
    }

    void onVoteVideoFinished()
    {
        PlayActivityBgMusic();
        Debug.LogError("DanceStep.Finished\tPlayActivityBgMusic ");
    }

    IEnumerator ReadyDelayToFinalScoreStep()
    {
        // Waits 0.8 s in total after the voting countdown, then clears showTimeCount and shows the
        // final score unless the player chose to leave.
        yield return new WaitForSeconds(0.3f);
        bool tHaveCrew = recordStateModel.curCrewGroupIndex < gameData.crewGroupsList.Count - 1;

        UnityEngine.Vector3 pPos = new UnityEngine.Vector3(-0.81f, .89f, 2.82f);
        yield return new WaitForSeconds(0.5f);
        if (isEndGame) yield break;
        showTimeCount = false;
        danceStepSignal.Dispatch(DanceStep.ShowFinalScore);
    }

    void ChangePosFinished(Transform pTrans, float pDir)
    {
        // Translates the animator's Blend value between move index and animator index. Direction 0
        // looks for the key whose mapped value equals the current Blend; any other direction maps
        // forward through GetAnimatorAnimIndex. Example: with the map {7: 2}, Blend 2 becomes 7
        // for direction 0, and Blend 7 becomes 2 for any other direction. Values with no match are
        // kept.
        Animator tAnimator = pTrans.GetComponentInChildren<Animator>();
        // The float parameter is truncated to an int.
        int tIndex = (int)tAnimator.GetFloat("Blend");
        if (pDir == 0)
        {
            int tDanceIndex = tIndex;
            foreach (int key in gameData.danceAnimIndexDic.Keys)
            {
                if (gameData.danceAnimIndexDic[key] != tIndex)
                {
                    continue;
                }
                tDanceIndex = key;
                break;
            }
			tIndex = tDanceIndex;
        }
        else
        {
            tIndex = GetAnimatorAnimIndex(tIndex);
        }
        tAnimator.SetFloat("Blend", (float)tIndex);
    }

    Vector3 GetScreenToWorldPos(Camera pTargetCamera, Vector3 pScreenPos)
    {
        return pTargetCamera.ScreenToWorldPoint(pScreenPos);
    }
    Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pZ)
    {
        // Intersects the camera ray through a screen point with the plane z = pZ, using t = (pZ -
        // origin.z) / direction.z. Example: origin z 10, direction z -2 and pZ 0 give t = 5, the
        // point five direction lengths along the ray.
        Ray ray = pCamera.ScreenPointToRay(pScreenPos);
        float pt = (pZ - ray.origin.z) / ray.direction.z;
        return ray.GetPoint(pt);
    }

    private IEnumerator StartTimeCountToFinalScore()
    {
        // Voting countdown: slides the judge panel in over 0.3 s, pops its text box, shows a
        // speaker chosen by completion count, counts from 3 to 0 at one second per tick with a
        // sound each, then slides everything out and hands over to ReadyDelayToFinalScoreStep.
        LeanTween.moveLocalX(votingJudgeUIParent, 0f, 0.3f);
        votingJudgeUIParent.transform.localScale = UnityEngine.Vector3.one;
        votingJudgeUIParent.transform.GetChild(0).localScale = UnityEngine.Vector3.zero;
        votingJudgeUIParent.transform.GetChild(1).localScale = UnityEngine.Vector3.zero;
        yield return new WaitForSeconds(0.3f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        LeanTween.scale(votingJudgeUIParent.transform.GetChild(1).gameObject, Vector3.one, 0.3f);
        // The first completed show uses one speaker's text and sprite; later shows use the
        // judge's, with the sprite moved and the name set.
        if (recordStateModel.ShowCompleteTimes == 1)
        {
            votingJudgeUIParent.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = GameLocalization.Get("txt_tutorial_10_3_Mean");
            votingJudgeUIParent.transform.Find("Image_UI").GetComponent<Image>().sprite = (Sprite)Instantiate(Resources.Load<Sprite>("StoryMean"));
        }
        else
        {
            votingJudgeUIParent.transform.GetChild(1).GetChild(1).GetComponent<Text>().text = GameLocalization.Get("txt_tutorial_11_1_Judge");
            votingJudgeUIParent.transform.Find("Image_UI").GetComponent<Image>().sprite = (Sprite)Instantiate(Resources.Load<Sprite>("StoryJudge"));
            votingJudgeUIParent.transform.Find("Image_UI").transform.localPosition = new Vector3(-408, 140, 0);
            votingJudgeUIParent.transform.GetChild(1).Find("Name").GetComponent<Text>().text = "Judge";
        }
        // The image is resized to the loaded sprite.
        votingJudgeUIParent.transform.Find("Image_UI").GetComponent<Image>().SetNativeSize();
        Text pText = votingJudgeUIParent.transform.GetChild(1).GetChild(2).GetComponent<Text>();
        // Four ticks, 3, 2, 1 and 0, about four seconds.
        for (int i = 3; i >= 0; -- i)
        {
            pText.text = i.ToString();
            soundManager.PlaySound(CustomSoundMapping.Map.Timing, SoundLayer.Main);
            yield return new WaitForSeconds(1f);
        }
        LeanTween.scale(votingJudgeUIParent.transform.GetChild(1).gameObject, Vector3.zero, 0.3f);
        yield return new WaitForSeconds(0.3f);
        LeanTween.moveLocalX(votingJudgeUIParent, -1000f, 0.3f);
        yield return new WaitForSeconds(0.3f);
        grayVotingShieldBg.SetActive(false);
        if (isProcessVotingFlurry)
        {
            isProcessVotingFlurry = false;
            pluginManager.ShowSceneEndDurationFlurry("Voting_duration_unlocked", false);
        }
        yield return new WaitForEndOfFrame();
        StartCoroutine(ReadyDelayToFinalScoreStep());
    }

    void ProcessDelayToFinalScoreStep()
    {
        danceStepSignal.Dispatch(DanceStep.ShowFinalScore);
    }

    protected override void ProcessAppPauseEvent(bool pause)
    {
        // Reacts to app pause only during PlayDance with no story shield up, and never on the
        // macOS editor. On resume (pause false) the game is put into its paused state, so the
        // pause popup is there when the player returns.
        if (Application.platform == RuntimePlatform.OSXEditor)
            return;
        if (gameData.curDanceStep != DanceStep.PlayDance)
        {
            return;
        }

        if (bgShield.activeSelf)
        {
            return;
        }

        if (!pause)
        {
            ProcessGamePause(!pause);
        }
        base.ProcessAppPauseEvent(pause);

    }

    protected override void ProcessAppQuitEvent()
    {
        base.ProcessAppQuitEvent();
    }

    void ProcessGamePause(bool pIsPause)
    {
        // Pauses by setting Time.timeScale to 0 and resumes by setting it to 1. The timeScale
        // checks keep a repeated pause from adding a second popup. The whole method is ignored
        // unless canPauseGame, which only PlayDance sets.
        if (!canPauseGame) return;
        mainController.PauseSound(pIsPause);
        pauseButton.SetActive(pIsPause);

        if (pIsPause)
        {
            if (Time.timeScale != 0)
            {
                modalityManager.Add(new AppModalHandle("UIPrefabs/ShowPauseUIPrefab", IModalMaskType.NonMasked));
                Time.timeScale = 0;
                MusicControl.PauseAnimBgMusic(true);
                gameData.pauseGameSignal.Dispatch(true);
            }
        }
        else
        {
            if (Time.timeScale == 0)
            {
                Time.timeScale = 1;
                MusicControl.PauseAnimBgMusic(false);
                gameData.pauseGameSignal.Dispatch(false);
            }
        }
    }

    IEnumerator ShowSkillItemTipAfterFTUE()
    {
        // After 0.5 s the player has 4 s to touch the screen. If no touch comes, the skill item
        // tip is shown at bottomLeftPoint and hidden on the next touch by dispatching -1.
        yield return new WaitForSeconds(0.5f);
        float pTime = Time.time + 4;
        bool pUseGesture = false;
        TallenorSignals.DownEventSignal.AddOnce((FingerDownEvent gesture) =>
        {
            pTime = 0f;
            pUseGesture = true;
        });
        while (pTime > Time.time)
        {
            yield return new WaitForEndOfFrame();
        }
        // RemoveAllListeners clears the whole shared signal, not only the handler added above.
        TallenorSignals.DownEventSignal.RemoveAllListeners();

        if (!pUseGesture)
        {
            gameData.showSkillItemTipByDisSignal.Dispatch(bottomLeftPoint.transform);
            TallenorSignals.DownEventSignal.AddOnce((FingerDownEvent gesture) =>
            {
                gameData.showSkillItemTipSignal.Dispatch(-1);
            });
        }
    }

    void ProcessRecordVideoEvent(bool pIsPlay)
    {
        if(votingJudgeUIParent == null)
        {
            return;
        }
        // While the recorded video plays, the judge panel collapses and the grey shield hides;
        // both come back when playback stops.
        votingJudgeUIParent.transform.localScale = pIsPlay ? Vector3.zero : Vector3.one;
        grayVotingShieldBg.SetActive(!pIsPlay);
    }

    void ProcessDanceStepEvent(DanceStep pStep)
    {
        // A repeated step is dropped, so code that must re-enter a step first sets curDanceStep to
        // None, as ShowSkillPopup does. canPauseGame is cleared on every step change and set again
        // only by PlayDance.
        if (gameData.curDanceStep == pStep)
        {
            return;
        }
        gameData.curDanceStep = pStep;
        canPauseGame = false;
        switch (pStep)
        {
            case DanceStep.Start:
                // Start resets the camera, hides the cast and lets StartCheckStarNnum choose the
                // next step.
                mMainCamera.transform.localPosition = new Vector3(-2.56f, 4.26f, 13.65f);
                HideRolesForChangePos();
                StartCoroutine(StartCheckStarNnum());
                break;
            case DanceStep.DesignStage:
                homeButton.transform.localScale = recordStateModel.showTimes < 2 ? Vector3.zero : Vector3.one;
                if (!recordStateModel.HasKey("FirstStartStageDesign"))
                {
                    recordStateModel.SetData("FirstStartStageDesign", "AsFirstFlow");
                }
                StopActivityBgMusic();
                // The stage design tip popup appears once, guarded by a stored key.
                if (!recordStateModel.HasKey("ShowDesignStageTIpPopup"))
                {
                    closeDesignStageTipButton.SetActive(true);
                    recordStateModel.SetData("ShowDesignStageTIpPopup", 0);
                    modalityManager.Add(new AppModalHandle("UIPrefabs/ShowDesignStageTIpPopup", IModalMaskType.NonMasked));
                }
                EntryShowAfterFirstFlowFlurry();

                pluginManager.StartSceneEntryFlurryForPartyDance(DanceStep.DesignStage);
                MusicControl.PlayAnimBgMusic();
                MusicControl.ChangeAudioVolume(1);
                StopDesignDanceAudio();
                // Same camera pose as set in OnRegister.
                mMainCamera.transform.localPosition = new Vector3(-2.56f, 4.26f, 13.65f);
                mMainCamera.transform.localEulerAngles = new Vector3(9.4f, 170, 0f);

                HideRolesForChangePos();

                break;
            case DanceStep.DesignDance:
                HideMusicPauseButton();
                // After the guide, the effect pack popup opens and its close continues the flow;
                // during the guide pack 3 is chosen and the close handler runs at once.
                if (mainController.GuideOver)
                {
                    // OnSelectEffectPopupClose removes itself, so it is added again on every
                    // DesignDance entry.
                    gameData.OnCloseSelectEffectSignal.AddListener(OnSelectEffectPopupClose);
                    mainController.ShowPopup("UIPrefabs/selectEffectPopup", IModalMaskType.NonMasked);
                }
                else
                {
                    gameData.selectEffectPackIndex = 3;
                    OnSelectEffectPopupClose();
                }
                break;
            case DanceStep.PlayDance:
                haveEnteredScene = true;
                homeButton.transform.localScale = Vector3.zero;
                pluginManager.StartSceneEntryFlurryForPartyDance(DanceStep.PlayDance);
                MusicControl.StopAnimBgMusic(true);
                StopDesignDanceAudio();
                int tShowTimes = recordStateModel.showTimes;

                gameData.isEnteredShow = true;
                // curShowTimes starts at -1, so the first PlayDance of this scene instance counts
                // one show, and replays in the same instance do not.
                if (curShowTimes != recordStateModel.showTimes)
                {
                    recordStateModel.showTimes++;
                    curShowTimes = recordStateModel.showTimes;
                    FirstTimeShowFinishedFlurry();
                }
                gameData.sceneIdList = new List<GameSceneID>();
                // Lets SaveRecordData run once for this performance.
                recordDataSaved = false;
                if (tShowTimes > 1 && !TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.UltimateDance))
                {

                }

                // Outfit, stage models, moves, makeup and morphs are recorded before the dance so
                // the saved video data describes this performance.
                gameData.curRecordVideoData = new RecordVideoData();
                RecordClothData();
                RecordSceneModelsData();
                RecordCharacterAnims();
                RecordMakeupData();
                RecordMorphData();

                // The recording timer runs for as long as the step stays PlayDance.
                StartCoroutine(StartRecordTime());
                canPauseGame = true;
                // Design, style and fitness scores are set here; the dance score waits until the
                // last move ends.
                SetDesignDanceScore();
                SetStyleScore();
                SetFitnessScore();
                addAutoEffect();
                HideRolesForChangePos();
                // Show camera pose; StartPlayDanceAnims drives the camera from here on.
                mMainCamera.transform.localPosition = new Vector3(3.2f, 2.68f, 26.96f);
                mMainCamera.transform.localEulerAngles = new Vector3(3.6f, -173.162f, 0f);
                gameData.EffectsScore = 0;
                gameData.listRecordDanceEffect = new List<string>();
                playDanceCoroutine = StartCoroutine(StartPlayDanceAnims());
                break;
            case DanceStep.Finished:
                if (!GameMainController.Instance.isGuideOver)
                {
                    GamePluginManager.Instance.LogEvent("FirstTimeFlow_11_Main_Scene_Show_Completed");
                }
                // Enables the fan reward and leaderboard update in OnUnRegister.
                haveCompleteDance = true;
                gameData.showSceneFinished = true;
                if(recordStateModel.ShowCompleteTimes < 1)
                {

                }
                else if (recordStateModel.ShowCompleteTimes == 1)
                {
                    pluginManager.LogEvent("First_Time_Flow_24_complete_show2");
                }

                // Same once-per-instance guard as for showTimes: only the first finish in this
                // scene raises ShowCompleteTimes and sets the scores and fans.
                if (curCompleteTimes != recordStateModel.ShowCompleteTimes)
                {
                    recordStateModel.ShowCompleteTimes++;
                    curCompleteTimes = recordStateModel.ShowCompleteTimes;
                    if (recordStateModel.ShowCompleteTimes == 1)
                    {
                        // The first completed show moves the guide on to the dance store index.
                        recordStateModel.curGuideIndex = (int)GameGuideIndex.Dance_EnterStore;
                    }
                    ResultScoreAndFansData();
                }
                // Saved after the fan count is set so the record carries it.
                SaveRecordData();
                modalityManager.Add(new AppModalHandle("UIPrefabs/ShowViewVideoUIPrefab", IModalMaskType.NonMasked));
                break;
            case DanceStep.ShowFinalScore:
                {
                    soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, SoundLayer.Main);
                    modalityManager.Add(new AppModalHandle("UIPrefabs/ShowFinalScoreUIPrefab", IModalMaskType.NonMasked));
                    break;
                }
            case DanceStep.ViewVideo:
                pluginManager.StartSceneEntryFlurryForPartyDance(DanceStep.ViewVideo);
                pluginManager.ShowSceneStartDurationFlurry("MainScene_voting", false);
                // Runs the voting sequence once the video view has closed.
                StartCoroutine(ShowVotingJudgeUI());
                break;

            case DanceStep.ShowStorePack:
                {
                    // Without the FullVersion purchase the final store popup opens; with it the
                    // store close is signalled at once, which leads straight to PrepareToPlayEnd.
                    if (!tallenorStoreService.IsPurchasedByProductId(GameProductId.FullVersion))
                    {
                        if (!mainController.isGuideOver)
                        {
                            pluginManager.LogEvent("FirstTimeFlow_14_Special_Offer_PopUp");
                        }
                        Debug.LogError("ShowStorePack");
                        gameData.curTallenorStoreType = TallenorStoreType.DanceBetterStore;
                        modalityManager.Add(new AppModalHandle("UIPrefabs/ShowFinalStorePopup", IModalMaskType.NonMasked));
                    }
                    else
                    {
                        TallenorSignals.tallenorUIButtonNameSignal.Dispatch("ShowStoreClose");
                    }
                    break;
                }
        }
    }

    private void ResultScoreAndFansData()
    {
        // The first five completions use fixed scores and fans; after that, fans are computed from
        // the scores set during the dance.
        switch (recordStateModel.ShowCompleteTimes)
        {
            case 1:
                gameData.styleScore = 80;
                gameData.fitnessScore = 20;
                gameData.danceScore = 75;
                gameData.fansNum = 337;
                break;
            case 2:
                gameData.styleScore = 90;
                gameData.fitnessScore = 20;
                gameData.danceScore = 90;
                gameData.fansNum = 712;
                break;
            case 3:
                gameData.styleScore = 70;
                gameData.fitnessScore = 55;
                gameData.danceScore = 80;
                gameData.fansNum = 970;
                break;
            case 4:
                gameData.styleScore = 55;
                gameData.fitnessScore = 50;
                gameData.danceScore = 40;
                gameData.fansNum = 125;
                break;
            case 5:
                gameData.styleScore = 85;
                gameData.fitnessScore = 65;
                gameData.danceScore = 95;
                gameData.fansNum = 1500;
                break;
            default:
                float averageScores = gameData.styleScore + gameData.fitnessScore + gameData.danceScore;
                // 1800 / 300 makes this round(6 x (style + fitness + dance) + 20 x completions).
                // Example: 80, 60 and 90 at the sixth completion give 1380 + 120 = 1500.
                gameData.fansNum =
                    Mathf.RoundToInt(1800 * averageScores / 300 + 20 * recordStateModel.ShowCompleteTimes);
                break;
        }
    }

    IEnumerator ShowSkillPopup()
    {
        // Setting the step to None first keeps the same-step guard from dropping PlayDance on a
        // replay. The popup's close event is hooked after one frame, and PlayDance is dispatched
        // once the flag is set.
        gameData.curDanceStep = DanceStep.None;
        gameData.hideFeedTipHandSignal.Dispatch(3);
        IModalHandle pModalHandle = modalityManager.Add(new AppModalHandle("UIPrefabs/FinishedStarPrefab", IModalMaskType.NonMasked));
        yield return new WaitForEndOfFrame();
        skillPopupIsClose = false;

        pModalHandle.CloseCompleteEvent += onSkillPopupClose;
        while (!skillPopupIsClose)
        {
            yield return new WaitForEndOfFrame();
        }
        pModalHandle.CloseCompleteEvent -= onSkillPopupClose;
        yield return new WaitForEndOfFrame();
        danceStepSignal.Dispatch(DanceStep.PlayDance);
    }

    private void onSkillPopupClose(IModalHandle pHandle)
    {
        skillPopupIsClose = true;
    }

    /// <summary>
    /// Set by onSkillPopupClose and polled by ShowSkillPopup.
    /// </summary>
    private bool skillPopupIsClose = false;

    // Dialog UI
    public GameObject bgShield;
    public GameObject bgButton;
    public GameObject mentorDialogUI;
    public GameObject judgeDialogUI;

    void InitDialogUIs()
    {
        // Parks the mentor dialog off-screen left (x -1200) and the judge dialog off-screen right
        // (x 1200), with their texts collapsed, and hides the shield and the background button.
        bgShield.SetActive(false);
        bgButton.SetActive(false);
        Vector3 tPos = mentorDialogUI.transform.localPosition;
        tPos.x = -1200;
        mentorDialogUI.transform.localPosition = tPos;
        mentorDialogUI.transform.FindNode("TextParent", true).transform.localScale = Vector3.zero;
        tPos = judgeDialogUI.transform.localPosition;
        tPos.x = 1200;
        judgeDialogUI.transform.localPosition = tPos;
        judgeDialogUI.transform.FindNode("TextParent", true).transform.localScale = Vector3.zero;
    }

    IEnumerator ShowStoryForDesignDance()
    {
        // bgShield stays active while the story plays; ProcessAppPauseEvent ignores app pauses
        // while it is up.
        bgShield.SetActive(true);
        yield return StartCoroutine(Tutorial7());
        bgShield.SetActive(false);
    }

    bool isProcessVotingFlurry = false;

    IEnumerator ShowDialogUI(GameObject pDialogUI, string pContent)
    {
        // Pops up a dialog text and holds it up to 8 s. A background button click or
        // HandleBackButtonPress zeroes timeCount to end it early, and the tip hand appears once
        // fewer than 4 s remain. On exit the click listener is removed and the text collapses.
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        Text pText = pDialogUI.GetComponentInChildren<Text>();
        pText.text = pContent;
        LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);
        // timeCount is a shared deadline in Time.time seconds: these dialog waits set it, and
        // HandleBackButtonPress and the click handlers zero it.
        timeCount = Time.time + 8;
        bgButton.SetActive(true);
        bgButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
            timeCount = 0;
        });
        Transform pTip = pDialogUI.transform.FindNode("TipHandParent", true).GetChild(0);
        bool pTipShowed = false;

        while (timeCount > Time.time)
        {
            if (!pTipShowed && timeCount < Time.time + 4 && pTip != null)
            {
                pTipShowed = true;
                pTip.gameObject.SetActive(true);
            }
            yield return new WaitForEndOfFrame();
        }
        if (pTip != null)
        {
            pTip.gameObject.SetActive(false);
        }
        bgButton.GetComponent<UnityEngine.UI.Button>().onClick.RemoveAllListeners();
        bgButton.SetActive(false);
        LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.3f);
    }

    IEnumerator ShowVoteVideoTip(string pTexcontent, bool pNeedDelay = false)
    {
        // Waits up to 3 s or until a touch, then allows the delayed video to play.
        timeCount = Time.time + 3;
        TallenorSignals.DownEventSignal.AddOnce((FingerDownEvent gesture) =>
       {
           timeCount = 0;
           soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
       });
        while (timeCount > Time.time)
        {
            yield return new WaitForEndOfFrame();
        }
        gameData.delayPlayVideo = false;
        TallenorSignals.DownEventSignal.RemoveAllListeners();

    }

    IEnumerator ShowTipDialog(string pTexcontent, bool pNeedDelay = false)
    {
        // When pNeedDelay is set, the dialog uses style index 1 and first waits for the video to
        // be ready. It closes after 5 s unless the player closes it sooner, and then delayed video
        // play is allowed.
        int pIndex = pNeedDelay ? 1 : 0;
        if (pNeedDelay)
        {
            while (gameData.videoIsReady != true && pNeedDelay)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        mainController.ShowTipDialogUI(pTexcontent, pIndex);
        float pTime = Time.time + 5;
        while (pTime > Time.time && mainController.TipDialogIsShow)
        {
            yield return new WaitForEndOfFrame();
        }
        if (mainController.TipDialogIsShow)
        {
            mainController.HideTipDialogUI();
        }
        gameData.delayPlayVideo = false;
    }

    void HideRolesForChangePos()
    {
        // Hides the cast by setting each root's local y to -10, below the stage, while keeping x
        // and z. ShowRolesForChangePos sets y back to 0. Empty crew slots are skipped, but slot 0
        // must exist.
        Vector3 pPos = characterControllers[0].mCharacterRootTrans.localPosition;
        pPos.y = -10;
        characterControllers[0].mCharacterRootTrans.localPosition = pPos;
        for (int i = 1; i < characterControllers.Length; ++i)
        {
            if (characterControllers[i] == null) continue;
            pPos = characterControllers[i].mCharacterRootTrans.localPosition;
            pPos.y = -10;
            characterControllers[i].mCharacterRootTrans.localPosition = pPos;
        }
    }
    void ShowRolesForChangePos()
    {
        Vector3 pPos = characterControllers[0].mCharacterRootTrans.localPosition;
        pPos.y = 0;
        characterControllers[0].mCharacterRootTrans.localPosition = pPos;
        for (int i = 1; i < characterControllers.Length; ++i)
        {
            if (characterControllers[i] == null) continue;
            pPos = characterControllers[i].mCharacterRootTrans.localPosition;
            pPos.y = 0;
            characterControllers[i].mCharacterRootTrans.localPosition = pPos;
        }
    }
    void ProcessChangeTextAfterVoting()
    {
        // Brings back the final score popup with the judge text, moving the judge panel's first
        // child up to y = 40.
        grayVotingShieldBg.SetActive(false);
        modalityManager.Add(new AppModalHandle("UIPrefabs/ShowFinalScoreUIPrefab", IModalMaskType.NonMasked));
        votingJudgeUIParent.transform.localPosition = Vector3.zero;
        Text pText = votingJudgeUIParent.transform.GetChild(1).GetComponentInChildren<Text>();
        pText.text = GameLocalization.Get("txt_tutorial_11_1_judge");
        LeanTween.moveLocalY(votingJudgeUIParent.transform.GetChild(0).gameObject, 40, 0.2f);
    }
    void ResetVotingJudgeUI()
    {
        // Moves the judge panel off-screen and collapses its first child; the second child is left
        // as it is.
        grayVotingShieldBg.SetActive(false);
        votingJudgeUIParent.transform.localPosition = new Vector3(-1000, 0, 0);
        votingJudgeUIParent.transform.GetChild(0).localScale = UnityEngine.Vector3.zero;
    }

    IEnumerator ShowVotingJudgeUI()
    {
        // Puts the judge panel at x -1200 with both children collapsed, shows the grey shield,
        // plays the tutorial dialog and then triggers the voting button by dispatching its name as
        // if it had been pressed.
        Vector3 pPos = votingJudgeUIParent.transform.localPosition;
        pPos.x = -1200;
        votingJudgeUIParent.transform.localPosition = pPos;
        votingJudgeUIParent.transform.localScale = UnityEngine.Vector3.one;
        votingJudgeUIParent.transform.GetChild(0).localScale = UnityEngine.Vector3.zero;
        votingJudgeUIParent.transform.GetChild(1).localScale = UnityEngine.Vector3.zero;
        grayVotingShieldBg.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        yield return base.StartCoroutine(Tutorial10());

        yield return new WaitForSeconds(0.3f);
        TallenorSignals.tallenorUIButtonNameSignal.Dispatch("VotingPlayButton");
    }

    IEnumerator JudgeButtonClicked(string pContent, float pTimeAutoClose = 4)
    {
        // Shows a judge line and holds it for pTimeAutoClose seconds or until a touch. With the
        // default of 4 the tip hand shows on the first pass; with a longer time it shows once
        // fewer than 4 s remain.
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        Text pText = votingJudgeUIParent.transform.GetChild(0).GetComponentInChildren<Text>();
        pText.text = pContent;
        LeanTween.scale(pText.transform.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);
        timeCount = Time.time + pTimeAutoClose;
        bool pTipShowed = false;
        TallenorSignals.DownEventSignal.AddOnce((FingerDownEvent gesture) =>
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
            timeCount = 0;
        });
        while (timeCount > Time.time)
        {
            if (!pTipShowed && timeCount < Time.time + 4)
            {
                pTipShowed = true;
                tipHandEffect.SetActive(true);
            }
            yield return new WaitForEndOfFrame();
        }
        TallenorSignals.DownEventSignal.RemoveAllListeners();
        tipHandEffect.SetActive(false);
        LeanTween.scale(pText.transform.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.4f);
    }

    IEnumerator StartCheckStarNnum()
    {
        // After the guide the next step is PlayDance, during it DesignStage. The coroutine waits
        // for the scene transition plus one frame and starts the record music when going straight
        // to the dance.
        DanceStep pNextStep = gameData.isGuideOver(recordStateModel.curGuideIndex) ? DanceStep.PlayDance : DanceStep.DesignStage;
        while (!mainController.SceneTranstionFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        yield return new WaitForEndOfFrame();

        if (pNextStep != DanceStep.DesignStage)
        {
            MusicControl.PlayRecordMusic();
        }

        bool isUnLimit = recordStateModel.currentStar >= recordStateModel.maxStar || TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.UltimateDance);
        isUnLimit = true;
        if (isUnLimit)
        {
            danceStepSignal.Dispatch(pNextStep);
            yield break;
        }
        IModalHandle pModalHandle = modalityManager.Add(new AppModalHandle("UIPrefabs/ShowEnterLimitUIPrefab", IModalMaskType.Masked));
        while (!isUnLimit && pModalHandle != null)
        {
            yield return new WaitForEndOfFrame();
            isUnLimit = false;
            if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.UltimateDance) || recordStateModel.currentStar >= recordStateModel.maxStar)
            {
                isUnLimit = true;
            }
        }
        pluginManager.ShowSceneEndDurationFlurry("Show_Scene", true);
        if (pModalHandle != null)
        {
            pModalHandle.Close();
            danceStepSignal.Dispatch(pNextStep);
        }
    }

    /// <summary>
    /// Deadline for the current timed dialog; 0 or a past time means none is waiting.
    /// </summary>
    float timeCount;
    /// <summary>
    /// Keeps StartPlayCameraAnim copying the rig camera; it is cleared briefly so a running
    /// follower leaves its loop.
    /// </summary>
    bool isCameraAnimPlaying;
    Animator cameraAnimator;
    int curShowVideoIndex = 0;
    /// <summary>
    /// Guards SaveRecordData; reset on each PlayDance.
    /// </summary>
    bool recordDataSaved = false;
    IEnumerator StartPlayDanceAnims()
    {
        // Plays the whole dance: opening camera and entry animations, the tap mini-game, each
        // designed move in order with its camera shot, audio and progress, then the win pose, and
        // finally dispatches Finished. Each move lasts its duration-table entry measured with
        // scaled deltaTime, so a pause halts progress.
        MusicControl.PlayAnimBgMusic();
        isCameraAnimPlaying = true;
        Debug.LogWarning("-----camera anim ----------");
        StartCoroutine(StartPlayCameraAnim(0));
        CombooPanel.SetActive(true);
        PerfectPanel.SetActive(true);
        SetProgress(0f);
        // The progress panel slides in to y = 8 and the cast rises to the stage.
        LeanTween.moveLocalY(ProgressPanel, 8, 0.3f);
        ShowRolesForChangePos();
        gameData.enableMeshRenderCloth.Dispatch(true);
        characterControllers[0].mCharacterTrans.localEulerAngles = Vector3.zero;
        StartCoroutine(PlayEnterAniamtion());
        soundManager.PlaySound(CustomSoundMapping.Map.ShowBeforeCurtainOpen, SoundLayer.Main);
        gameData.canPlayDanceEffect = true;
        // Four seconds for the entry sequence; during the guide a story dialog plays before the
        // moves.
        yield return new WaitForSeconds(4);
        if (!mainController.GuideOver)
        {
            gameData.IsDelayShowHandTip = true;
            yield return StartCoroutine(ShowStoryForDesignDance());
        }
        // Dropping the flag for 0.1 s lets the opening camera follower leave its loop, since it
        // checks the flag only after each frame; it is raised again for later followers.
        isCameraAnimPlaying = false;
        yield return new WaitForSeconds(0.1f);
        isCameraAnimPlaying = true;
        if (recordStateModel.ShowTeachStep == 1)
        {
            gameData.showEffectUISingal.Dispatch();
        }
        // Starts spawning tap buttons; the spawner is stopped after the last move.
        tapGameButtonCoroutine = StartCoroutine(ShowTrainButton());
        // Stops leftover per-character sequences before the moves take over.
        if (characterCoroutines != null)
        {
            for (int i = 0; i < characterCoroutines.Length; ++i)
            {
                if (characterCoroutines[i] != null)
                {
                    StopCoroutine(characterCoroutines[i]);
                }
            }
        }
        for (int j = 0; j < gameData.designDanceDataArray.Length; j++)
        {
            int tAnimIndex = gameData.designDanceDataArray[j];
            if (tAnimIndex < 0)
            {
                continue;
            }

            // When a move belongs to the other animation set, a transition plays first: a_b into
            // TypeB for 1.833 s, or b_a back to TypeA for 1.8 s. The type has already been
            // switched when these checks run.
            bool tIsChangeType = SetAniamiotnType(tAnimIndex);
            if (tIsChangeType && gameData.mDanceAnimaType == DanceAnimationType.TypeA)
            {
                typeControllerAnimation.Play("b_a");
                for (int i = 0; i < characterAnimators.Length; i++)
                {
                    characterAnimators[i].Play(gameData.danceAnimName_TypeB_A[i], 0, 0);
                }
                yield return new WaitForSeconds(1.8f);

            }
            else if (tIsChangeType && gameData.mDanceAnimaType == DanceAnimationType.TypeB)
            {
                typeControllerAnimation.Play("a_b");
                for (int i = 0; i < characterAnimators.Length; i++)
                {
                    characterAnimators[i].Play(gameData.danceAnimName_TypeA_B[i], 0, 0);
                }
                yield return new WaitForSeconds(1.833f);
            }
            if (gameData.mDanceAnimaType == DanceAnimationType.TypeA)
            {
                StartCoroutine(PlayCameraAnim(gameData.camraAnimName_TypeA[tAnimIndex]));
            }
            if (gameData.mDanceAnimaType == DanceAnimationType.TypeB)
            {
                StartCoroutine(PlayCameraAnim(gameData.camraAnimName_TypeB[tAnimIndex]));
            }
            // Slot i plays the move's posData for position i + 1, with all six started in the same
            // frame.
            for (int i = 0; i < characterAnimators.Length; ++i)
            {
                characterCoroutines[i] = StartCoroutine(
                   PlayCharacterAnimation(
                       characterAnimators[i],
                       GetAniamtionDataInformation(tAnimIndex, i + 1)
                       , false));
            }
            float pFillAmount = 0;
            int pCount = 0;
            float audioTime = 0;
            bool isPlayDanceEffectAudio = false;
            // Fill goes from 0 to 1 over the move's duration; for a 5 s move each 0.02 s frame
            // adds 0.004. While paused, deltaTime is 0, so the loop waits.
            while (pFillAmount < 1)
            {
                // Move audio starts at most twice and only while the audio source is idle and time
                // is running, so a clip shorter than the move plays once more.
                if (Time.timeScale != 0 && pCount < 2 && !mainController.audioSource.isPlaying)
                {
                    mainController.PlaySound(gameData.GetAudioNameByAnimIndex(tAnimIndex), false);
                    pCount++;
                }
                if(!isPlayDanceEffectAudio)
                {
                    audioTime += Time.deltaTime;
                    // One cheer sound after the move's cheer delay.
                    if(audioTime > gameData.danceEffectAudioTime[tAnimIndex])
                    {
                        isPlayDanceEffectAudio = true;
                        soundManager.PlaySound(CustomSoundMapping.Map.ShowRandomCheer, SoundLayer.Main);
                    }
                }

                if (gameData.mDanceAnimaType == DanceAnimationType.TypeA)
                {
                    pFillAmount += Time.deltaTime * (1 / gameData.danceAnimTime_TypeA[tAnimIndex]);
                }
                else
                {
                    pFillAmount += Time.deltaTime * (1 / gameData.danceAnimTime_TypeB[tAnimIndex]);
                }
                
                pFillAmount = Mathf.Clamp(pFillAmount, 0, 1);
                // j is the array position, so progress uses the slot index and not a count of
                // filled slots.
                ShowAnimProgress(j, pFillAmount);
                yield return new WaitForEndOfFrame();
            }
        }
        // Stops the tap spawner and removes any buttons still on screen.
        if (tapGameButtonCoroutine != null)
        {
            StopCoroutine(tapGameButtonCoroutine);

            CombooButPanel.transform.RemoveAllChildren();
        }
        // The dance score needs the final hit counts, so it is set only here.
        SetDanceScore();
        CombooPanel.SetActive(false);
        PerfectPanel.SetActive(false);
        LeanTween.moveLocalY(ProgressPanel, 120, 0.3f);
        yield return new WaitForSeconds(0.5f);
        isCameraAnimPlaying = false;
        yield return new WaitForSeconds(0.3f);
        MusicControl.StopAnimBgMusic(false);
        isCameraAnimPlaying = true;
        soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, SoundLayer.Main);
        gameData.showEffectRoseSingal.Dispatch(0);
        // The dance ends in TypeA: a TypeB dance plays b_a before the win pose.
        if (gameData.mDanceAnimaType == DanceAnimationType.TypeB)
        {
            typeControllerAnimation.Play("b_a");
            for (int i = 0; i < characterAnimators.Length; i++)
            {
                characterAnimators[i].Play(gameData.danceAnimName_TypeB_A[i], 0, 0);
            }
            yield return new WaitForSeconds(1.8f);
        }
        // End camera shot; the 4.7 s wait covers the win animation.
        StartCoroutine(StartPlayCameraAnim(2));
        for (int i = 0; i < characterAnimators.Length; i++)
        {
            characterAnimators[i].Play(gameData.danceAnimName_Win[i], 0, 0);
        }
        yield return new WaitForSeconds(4.7f);
        gameData.showEffectRoseSingal.Dispatch(1);
        gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Light_Effect_unSelect");
        gameData.canPlayDanceEffect = false;

        // Removes only the first stage entry that names a light effect.
        for (int i = 0; i < gameData.listDesignStageData.Count; i++)
        {
            if (!gameData.listDesignStageData[i].Contains("Light_Effect_"))
            {
                continue;
            }
            gameData.listDesignStageData.RemoveAt(i);
            break;
        }

        canPauseGame = false;
        isCameraAnimPlaying = false;
        animTime = Time.time + UnityEngine.Random.Range(0.3f, 1.5f);
        animTimeLeft = Time.time + UnityEngine.Random.Range(0.3f, 1.5f);
        animTimeRight = Time.time + UnityEngine.Random.Range(0.3f, 1.5f);

        // Finished opens the video view, and the room music resumes after it.
        danceStepSignal.Dispatch(DanceStep.Finished);

        PlayActivityBgMusic();
        Debug.LogError("DanceStep.Finished\tPlayActivityBgMusic ");
    }

    IEnumerator PlayEnterAniamtion()
    {
        // Staggers the entrances 0.32 s apart: slot 3, then 1 and 5, then 4, then 0 and 2. After
        // 2.83 s more the cloth mesh renderers are switched off and on again. It needs exactly six
        // animators.
        if (characterAnimators == null) yield break;
        if (characterAnimators.Length != 6) yield break;

        characterAnimators[3].Play("enter02");
        yield return new WaitForSeconds(0.32f);
        characterAnimators[1].Play("enter02");
        characterAnimators[5].Play("enter01");
        yield return new WaitForSeconds(0.32f);
        characterAnimators[4].Play("enter01");
        yield return new WaitForSeconds(0.32f);
        characterAnimators[0].Play("enter02");
        characterAnimators[2].Play("enter01");
        yield return new WaitForSeconds(2.83f);
        gameData.enableMeshRenderCloth.Dispatch(false);
        gameData.enableMeshRenderCloth.Dispatch(true);
    }

    IEnumerator StartPlayCameraAnim(int pIndex)
    {
        // Plays the opening (0), move (1) or ending (2) camera state, and copies the rig camera's
        // position onto the main camera each frame while isCameraAnimPlaying holds. Any other
        // index ends at once.
        if (cameraAnimParent == null)
        {
            Debug.LogError("cameraAnimParent is null !");
            yield break;
        }
        Animator cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();
        if (cameraAnimator == null)
        {
            Debug.LogError("cameraAnimator is null !");
            yield break;
        }
        int pAnimCount = 0;
        for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
        {
            if (gameData.designDanceDataArray[i] < 0)
            {
                continue;
            }
            pAnimCount++;
        }
        string pStateName = string.Empty;
        switch (pIndex)
        {
            case 0:
                pStateName = "StartEntry";
                break;
            case 1:
                pStateName = "stage_dance_001";
                // The Short flag is set when exactly eight dance slots are filled.
                if (pAnimCount == 8)
                {
                    cameraAnimator.SetBool("Short", true);
                }
                else
                {
                    cameraAnimator.SetBool("Short", false);
                }
                break;
            case 2:
                pStateName = "End";
                break;
        }
        if (string.IsNullOrEmpty(pStateName))
        {
            yield break;
        }
        cameraAnimator.Play(pStateName, 0, 0f);
        Transform pFollowTrans = cameraAnimParent.transform.GetChild(0).FindChild("camera");
        Transform pFocusTrans = cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");
        while (isCameraAnimPlaying)
        {
            yield return new WaitForEndOfFrame();
            mMainCamera.transform.position = pFollowTrans.position;
            // Index 100 aims with LookRotation toward the target instead of LookAt.
            if (pIndex != 100)
            {
                mMainCamera.transform.LookAt(pFocusTrans);
            }
            else
            {
                Vector3 pCharacterPos = pFocusTrans.position;
                Vector3 pDir = pCharacterPos - mMainCamera.transform.position;
                Quaternion pRotation = Quaternion.LookRotation(pDir);
                mMainCamera.transform.rotation = pRotation;
            }
        }
    }

    IEnumerator PlayCameraAnim(string pStateName)
    {
        // Plays one named camera state and follows its camera and target until the state's
        // normalized time reaches 1. One frame is skipped first so the state info refers to the
        // new state. It uses the animator cached in OnRegister.
        if (cameraAnimator == null)
        {
            Debug.LogError("cameraAnimator is null !");
            yield break;
        }
        if (string.IsNullOrEmpty(pStateName))
        {
            yield break;
        }
        cameraAnimator.Play(pStateName, 0, 0f);
        Transform pFollowTrans = cameraAnimParent.transform.GetChild(0).FindChild("camera");
        Transform pFocusTrans = cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");
        yield return new WaitForEndOfFrame();
        while (cameraAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
        {
            yield return new WaitForEndOfFrame();
            mMainCamera.transform.position = pFollowTrans.position;
            mMainCamera.transform.LookAt(pFocusTrans);
        }
    }

    private int GetAnimatorAnimIndex(int pIndex)
    {
        // Maps a move index to its animator index through danceAnimIndexDic; a missing map or key
        // returns the input unchanged.
        if (gameData.danceAnimIndexDic == null)
        {
            return pIndex;
        }
        if (gameData.danceAnimIndexDic.ContainsKey(pIndex))
        {
            return gameData.danceAnimIndexDic[pIndex];
        }
        return pIndex;
    }

    void PlayActivityBgMusic()
    {
        // Stops first so the looped room music never plays twice at once.
        StopActivityBgMusic();
        soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Main, true);
    }

    void StopActivityBgMusic()
    {
        soundManager.StopSound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Main);
    }

    void PlayDesignDanceAudio()
    {
        // Design dance audio is skipped while the music layer is muted.
        if (soundManager.IsLayerMuted(SoundLayer.Music)) return;
        AudioSource aud = designDacneAudio.GetComponent<AudioSource>();
        aud.Play();
    }

    void StopDesignDanceAudio()
    {
        if (soundManager.IsLayerMuted(SoundLayer.Music)) return;
        AudioSource aud = designDacneAudio.GetComponent<AudioSource>();
        aud.Stop();
    }

    void SetAnimPlayProgressUI(int pIndex, float pVaule)
    {
        // Fills the pIndex-th child image of the progress UI.
        Image pImage = animPlayProcessUI.transform.GetChild(pIndex).GetComponent<Image>();
        pImage.fillAmount = pVaule;
    }

    IEnumerator StartRecordTime()
    {
        // Ticks every 0.1 s while the step is PlayDance, blinking the tip effect every fifth tick
        // and taking one half-resolution screenshot at a random tick.
        gameData.curTimeIndex = 0;
        int pMaxTime = 0;
        for (int i = 0; i < gameData.designDanceDataArray.Length; i++)
        {
            if (gameData.designDanceDataArray[i] < 0)
            {
                continue;
            }
            pMaxTime++;
        }
        // About 57 ticks (5.7 s) per filled slot plus one; 8 moves give 457.
        pMaxTime = 1 + 57 * pMaxTime;
        // The screenshot tick is chosen from 5 to pMaxTime - 1.
        int pCaptureTime = UnityEngine.Random.Range(5, pMaxTime);
        gameData.curRecordVideoData.cheerAudioList = new List<int>();
        // Plans cheer ticks up to pMaxTime - 70: a 30 percent roll skips 11 to 21 ticks, otherwise
        // the tick is stored and the next 71 to 90 ticks are skipped.
        for (int i = 0; i < pMaxTime - 70; ++i)
        {
            if (UnityEngine.Random.value > 0.7)
            {
                i += UnityEngine.Random.Range(10, 21);
            }
            else
            {
                gameData.curRecordVideoData.cheerAudioList.Add(i);
                i += UnityEngine.Random.Range(70, 90);
            }
        }
        int pCurIndex = 0;
        while (gameData.curDanceStep == DanceStep.PlayDance)
        {
            yield return new WaitForSeconds(0.1f);
            if (gameData.curTimeIndex % 5 == 0)
            {
                tipEffect.SetActive(!tipEffect.activeSelf);
            }
            gameData.curTimeIndex++;
            if (pCaptureTime == gameData.curTimeIndex)
            {
                pluginManager.TempScreenCaptureTexture = pluginManager.TakeCameraScreenCapture(mMainCamera, (int)(Screen.width * .5f), (int)(Screen.height * .5f));
                Debug.LogWarning("Screen Shot Scapture "+ gameData.curTimeIndex);
            }
            for (int i = pCurIndex; i < gameData.curRecordVideoData.cheerAudioList.Count; i++)
            {
                if (gameData.curRecordVideoData.cheerAudioList[i] == gameData.curTimeIndex)
                {
                    pCurIndex = i;
                    break;
                }
            }
        }
        tipEffect.SetActive(false);
        gameData.curRecordVideoData.DebugDatas();
    }

    void RecordClothData()
    {
        // Copies the player's hair colour, crew, song choice and worn clothing ids into the
        // record, along with the stage side of each occupied slot.
        gameData.curRecordVideoData.isMy = true;
        gameData.curRecordVideoData.hairColor = recordStateModel.GirlHairColor;
        gameData.curRecordVideoData.crewIndex = recordStateModel.curCrewGroupIndex;
        gameData.curRecordVideoData.crewSkinIndex = recordStateModel.curCrewSkinColorIndex;
        gameData.curRecordVideoData.isPickedSong = gameData.havePickedSong;
        gameData.curRecordVideoData.pickedSongInfo = gameData.pickedSongInfo;
        // Crew achievements are set for every crew group except the last.
        if (recordStateModel.curCrewGroupIndex < gameData.crewGroupsList.Count - 1)
        {
            mainController.SetCrewsAchievements(recordStateModel.curCrewGroupIndex);
        }

        foreach (TallenorAssetData tTallenorAssetData in characterControllers[0].GetDressupStatusDic.Values)
        {
            gameData.curRecordVideoData.allCloths.Add(tTallenorAssetData.targetAssetId);
        }

        gameData.curRecordVideoData.rolesPosIndex = new List<int>();
        for (int i = 0; i < characterControllers.Length; ++i)
        {
            if (characterControllers[i] == null) continue;
            // Side codes: 1 for negative x, 2 for positive x, 0 at the centre.
            if (characterControllers[i].mCharacterRootTrans.localPosition.x < 0)
            {
                gameData.curRecordVideoData.rolesPosIndex.Add(1);
            }
            else if (characterControllers[i].mCharacterRootTrans.localPosition.x > 0)
            {
                gameData.curRecordVideoData.rolesPosIndex.Add(2);
            }
            else
            {
                gameData.curRecordVideoData.rolesPosIndex.Add(0);
            }

        }
    }

    void RecordSceneModelsData()
    {
        // Stores the name of the first child of each stage model.
        DesignStageModelView[] tModelsObjs = environmentModelsParent.GetComponentsInChildren<DesignStageModelView>();
        for (int i = 0; i < tModelsObjs.Length; ++i)
        {
            gameData.curRecordVideoData.sceneModels.Add(tModelsObjs[i].transform.GetChild(0).name);
        }
    }

    void RecordMakeupData()
    {
        // Lip entries are held back and appended at the end, so a lip tool comes last; if several
        // names contain _lip, only the last is kept.
        string tLipString = string.Empty;
        foreach (string tString in gameData.MakeupToolsRecordNameList)
        {
            if (tString.ToLower().Contains("_lip"))
            {
                tLipString = tString;
            }
            else
            {
                gameData.curRecordVideoData.allMakeupTools.Add(tString);
            }
        }
        if (string.IsNullOrEmpty(tLipString))
        {
            return;
        }
        gameData.curRecordVideoData.allMakeupTools.Add(tLipString);
    }

    void RecordMorphData()
    {
        // Each face step and its value are stored as "Step,value".
        gameData.curRecordVideoData.morphData = new List<string>();
        foreach (DesignFaceStep tStep in gameData.DesignFaceDataDic.Keys)
        {
            gameData.curRecordVideoData.morphData.Add(tStep.ToString() + "," + gameData.DesignFaceDataDic[tStep]);
        }
        Debug.LogError("gameData.curRecordVideoData.morphData.Count:" + gameData.curRecordVideoData.morphData.Count);
    }

    void RecordCharacterAnims()
    {
        // In design order, awards move achievements and records the move sequence.
        for (int j = 0; j < gameData.designDanceDataArray.Length; j++)
        {
            if (gameData.designDanceDataArray[j] < 0)
            {
                continue;
            }
            mainController.SetDanceMovesAchievements(gameData.designDanceDataArray[j]);
            gameData.curRecordVideoData.animOrderIndex.Add(gameData.designDanceDataArray[j]);
        }
    }

    void SaveRecordData()
    {
        // Runs once per performance. It assigns the next video number, random likes of 15 to 40
        // and a time factor of 60 to 100, names the record "completions_index", saves the
        // screenshot under that name in persistent data, then stores the JSON in the show list and
        // as the rank video.
        if (recordDataSaved) return;
        recordDataSaved = true;
        recordStateModel.ShowVideoTotalNum++;
        Debug.LogWarning("Show Video Total Num "+ recordStateModel.ShowVideoTotalNum);
        gameData.curRecordVideoData.showTimesIndex = recordStateModel.ShowVideoTotalNum;

        gameData.curRecordVideoData.likesNum = UnityEngine.Random.Range(15, 41);
        gameData.curRecordVideoData.timeBaseFactor = UnityEngine.Random.Range(60, 101);
        gameData.curRecordVideoData.saveTime = System.DateTime.Now.ToString();
        gameData.curRecordVideoData.fansNum = gameData.fansNum;
        gameData.curRecordVideoData.showName = recordStateModel.ShowCompleteTimes.ToString() + "_" + curShowVideoIndex.ToString();
        gameData.curRecordVideoData.preViewTexturePath = pluginManager.TempTextureName + recordStateModel.ShowCompleteTimes.ToString() + "_" + curShowVideoIndex.ToString();
        curShowVideoIndex++;
        pluginManager.ShowVideoAccumulateFlurry(recordStateModel.ShowVideoTotalNum.ToString());
        pluginManager.SaveTextureToPersistentDataPath(pluginManager.TempScreenCaptureTexture, gameData.curRecordVideoData.preViewTexturePath);
        string tRecordData = LitJson.JsonMapper.ToJson(gameData.curRecordVideoData);
        recordStateModel.AddShowRecordData(tRecordData);
        recordStateModel.PlayerRankVideo = tRecordData;
    }

    protected override bool ProcessBackkeyEvent()
    {
        // Returning true consumes the back key. The video popup lets it through, and it is
        // swallowed during the voting countdown.
        if (gameData.videoPopupIsShow) return false;
        if (showTimeCount) return true;
        if (HandleBackButtonPress())
            return true;
        return false;
    }
    public bool HandleBackButtonPress()
    {
        // A running timed dialog is closed first by zeroing timeCount. Otherwise back depends on
        // the step: a leave popup in DesignStage after the first show, a return to DesignStage
        // from DesignDance after the guide (swallowed during it), a pause in PlayDance, and
        // swallowed on the score and store steps.
        bool pResult = false;
        if (timeCount > Time.time)
        {
            timeCount = 0;
            return true;
        }
        switch (gameData.curDanceStep)
        {
            case DanceStep.DesignStage:
                if (recordStateModel.showTimes > 1)
                {
                    CreateUIPopup("UIPrefabs/ShowLeaveConfirmPopup");
                    pResult = true;
                }
                break;
            case DanceStep.DesignDance:
                if (!gameData.isGuideOver(recordStateModel.curGuideIndex)) return true;
                danceStepSignal.Dispatch(DanceStep.DesignStage);
                return true;
            case DanceStep.PlayDance:
                ProcessGamePause(true);
                pResult = true;
                break;
            case DanceStep.ViewVideo:
                break;
            case DanceStep.ShowFinalScore:
            case DanceStep.ShowStorePack:
                pResult = true;
                break;
                
        }
        return pResult;
    }

    void FirstTimeShowFinishedFlurry()
    {
    }

    void EntryShowAfterFirstFlowFlurry()
    {
        // From the third show on, counts entries in a stored key and logs the count.
        if (recordStateModel.showTimes < 3)
        {
            return;
        }
        int tValue = 1;
        if (!recordStateModel.HasKey("ShowEntryTimes"))
        {
            recordStateModel.SetData("ShowEntryTimes", 1);
        }
        else
        {
            tValue = recordStateModel.GetInt("ShowEntryTimes") + 1;
            recordStateModel.SetData("ShowEntryTimes", tValue);
        }

        pluginManager.LogEvent("Show_Scene_Entry_After_1st_Time_Flow", "Count", tValue.ToString());
    }

    void ProcessResetFlurry()
    {
        if (recordStateModel.showTimes < 3)
        {
            return;
        }
    }

    void CreateUIPopup(string pPath)
    {
        // Instantiates a popup prefab under uiParentTrans, stretched by zero offsets to fill it;
        // does nothing when the parent or the prefab is missing.
        if (uiParentTrans == null)
        {
            return;
        }
        GameObject pPopupPrefab = Resources.Load<GameObject>(pPath);
        if (pPopupPrefab == null) return;
        pPopupPrefab = (GameObject)Instantiate(pPopupPrefab);
        pPopupPrefab.transform.SetParent(uiParentTrans);
        pPopupPrefab.transform.localPosition = Vector3.zero;
        pPopupPrefab.transform.localScale = Vector3.one;
        pPopupPrefab.GetComponent<RectTransform>().offsetMin = Vector3.zero;
        pPopupPrefab.GetComponent<RectTransform>().offsetMax = Vector3.zero;
    }

    private GameMusicControl MusicControl
    {
        get
        {
            // Looks up the music component on this object when the serialized field is empty.
            if (m_MusicControl == null)
            {
                m_MusicControl = GetComponent<GameMusicControl>();
            }

            return m_MusicControl;
        }
    }
    public GameObject curMusicParent;
    public Transform uiParentTrans;

    [SerializeField]
    private TallenorUIButtonView m_MusicPauseButton;

    [SerializeField]
    private GameMusicControl m_MusicControl;

    void SwitchMusicPauseButtonStatus()
    {
        // Any running tween on the button is cancelled first. While the button is on, it pulses
        // between scale 1 and 1.2 with ping-pong, and its state pauses or resumes the dance music.
        LeanTween.cancel(m_MusicPauseButton.gameObject);
        if (m_MusicPauseButton.isOn)
        {
            LeanTween.scale(m_MusicPauseButton.gameObject, UnityEngine.Vector3.one * 1.2f, 1.2f).setRepeat(int.MaxValue).setLoopPingPong().setEase(LeanTweenType.easeInOutQuad);
        }
        MusicControl.PauseAnimBgMusic(m_MusicPauseButton.isOn);
    }

    public void HideMusicPauseButton()
    {
        ((Graphic)m_MusicPauseButton.GetComponent<Image>()).raycastTarget = false;
        LeanTween.cancel(m_MusicPauseButton.gameObject);
        LeanTween.scale(m_MusicPauseButton.gameObject, UnityEngine.Vector3.zero, 0.5f);
    }

    void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
    {
        // Only a music pick during DesignStage turns the pause button off and stops its pulse.
        if (pStep != DanceStep.DesignStage ||
            string.IsNullOrEmpty(pName) ||
            !pName.Contains("music"))
        {
            return;
        }

        if (m_MusicPauseButton.isOn)
        {
            LeanTween.cancel(m_MusicPauseButton.gameObject);
            m_MusicPauseButton.isOn = false;
            m_MusicPauseButton.SetSpriteStatus(false);
        }


    }

    void ResetPauseButtonState()
    {
        // Turns an active pause button off through its own click handler, then restores its scale.
        if (m_MusicPauseButton.isOn)
        {
            m_MusicPauseButton.OnButtonClicked();
            m_MusicPauseButton.transform.localScale = Vector3.one;
        }
    }

    private Vector3 curScreenPos = Vector3.zero;
    /// <summary>
    /// Six-point offset paths between the centre (x 0), left (x 1) and right (x -1) stage spots,
    /// with z moving to -0.45, -0.9 or -1.35 on the way; the first and last points repeat.
    /// </summary>
    private Vector3[] centerToLeftLine = new Vector3[] 
    {
        new Vector3(0,0,0),
        new Vector3(0,0,0),
        new Vector3(0,0,-0.45f),
        new Vector3(0.5f,0,-0.9f),
        new Vector3(1,0,-0.9f),
        new Vector3(1,0,-0.9f),
    };

    private Vector3[] leftToCenterLine = new Vector3[] 
    {
        new Vector3(1,0,-0.9f),
        new Vector3(1,0,-0.9f),
        new Vector3(1,0,-0.45f),
        new Vector3(0.5f,0,0),
        new Vector3(0,0,0),
        new Vector3(0,0,0),
    };

    private Vector3[] centerToRightLine = new Vector3[] 
    {
        new Vector3(0,0,0),
        new Vector3(0,0,0),
        new Vector3(-0.5f,0,-0.0f),
        new Vector3(-1,0,-0.45f),
        new Vector3(-1,0,-0.9f),
        new Vector3(-1,0,-0.9f),
    };

    private Vector3[] rightToCenterLine = new Vector3[] 
    {
        new Vector3(-1,0,-0.9f),
        new Vector3(-1,0,-0.9f),
        new Vector3(-0.5f,0,-0.9f),
        new Vector3(0,0,-0.45f),
        new Vector3(0,0,0),
        new Vector3(0,0,0),
    };

    private Vector3[] leftToRightLine = new Vector3[]
    {
        new Vector3(1,0,-0.9f),
        new Vector3(1,0,-0.9f),
        new Vector3(0.4f,0,-0.45f),
        new Vector3(-0.4f,0,-0.45f),
        new Vector3(-1,0,-0.9f),
        new Vector3(-1,0,-0.9f),
    };

    private Vector3[] rightToLeftLine = new Vector3[]
    {
        new Vector3(-1,0,-0.9f),
        new Vector3(-1,0,-0.9f),
        new Vector3(-0.4f,0,-1.35f),
        new Vector3(0.4f,0,-1.35f),
        new Vector3(1,0,-0.9f),
        new Vector3(1,0,-0.9f),
    };

    public float limitDis = 0.2f;
    /// <summary>
    /// Both start at -1 so the first PlayDance and the first Finished of this instance always
    /// count.
    /// </summary>
    private int curShowTimes = -1;
    private int curCompleteTimes = -1;

    #region play scene
    /// <summary>
    /// Hits, and attempts counting hits plus misses, of the tap game; reset in ShowTrainButton and
    /// read by SetDanceScore.
    /// </summary>
    int haveClickNum =0;
    Coroutine tapGameButtonCoroutine;
    int AllClickNum = 0;
    int DoubleButtonRatio;
    bool isCreayTime;
    [SerializeField]
    private GameObject CombooButPanel;

    IEnumerator ShowTrainButton()
    {
        // Spawns a tap button every level interval until it is stopped. The level is showTimes
        // clamped to 1 to 11. recordTime starts above the interval so the first button appears at
        // once, and afterwards the overshoot past the interval carries over.
        yield return new WaitForEndOfFrame();
        AllClickNum = 0;
        haveClickNum = 0;
        int tapGameTimes = Mathf.Clamp(recordStateModel.showTimes, 1, 11);
        float randomtime = gameData.tapGameLevelInfo[tapGameTimes].apperaInterval;
        float recordTime = randomtime + .01f;
        while (true)
        {

            if (recordTime > randomtime)
            {

                recordTime = Mathf.Abs(recordTime - randomtime);
                RandomButton();
            }

            else
            {
                recordTime += Time.deltaTime;
            }

            yield return new WaitForEndOfFrame();
        }
    }
    void RandomButton()
    {
        // Rolls 1 to 100; a roll at or below the level's doubleBtnRate makes a double button, so
        // the rate is a percentage. Speed is the inverse of the level's animation time, and the
        // level here is curShowTimes clamped to 1 to 11.
        float speed = 0;
        ButtonType type = ButtonType.None;
        int tappGameTimes = Mathf.Clamp(curShowTimes, 1, 11);
        TapGameData levelInfo = gameData.tapGameLevelInfo[tappGameTimes];
        float tValue = UnityEngine.Random.Range(1, 101);
        type = tValue <= levelInfo.doubleBtnRate ? ButtonType.Double : ButtonType.One;
        speed = 1f / levelInfo.animTime;
        GenerButton(type, speed);
    }
    #region combo
    void GenerButton(ButtonType type, float speed)
    {
        // Creates a single or double tap button under CombooButPanel aimed at the combo icon. When
        // nextIsEffectButton is set it carries a random effect from the current pack, and a single
        // button gets a _b suffix on its button name.
        string tEffectName = string.Empty;
        if (nextIsEffectButton)
        {
            tEffectName =gameData.GetRandomEffectCurPack();
        }

        switch (type)
        {          
            case ButtonType.One:
                GameObject tOneObj = Resources.Load<GameObject>("UIPrefabs/show_effect_button_one");
                tOneObj = Instantiate(tOneObj) as GameObject;
                tOneObj.transform.SetParent(CombooButPanel.transform);
                tOneObj.transform.localScale = Vector3.one;
                tOneObj.transform.localRotation = Quaternion.identity;
                DanceSceneButton oneButton = tOneObj.GetComponent<DanceSceneButton>();
                oneButton.SetButtonPosition(gameData.getDanceOneButtonData(),true, combooIcon.transform.position);
                oneButton.SetAnimSpeed(speed);
                if (!tEffectName.IsNullOrEmpty())
                {
                    ShowEffectButtonView m_sebv = tOneObj.GetComponent<ShowEffectButtonView>();

                    m_sebv.ButtonName = tEffectName+"_b";

                    m_sebv.effectName = tEffectName;
                }
                break;
            case ButtonType.Double:
                
                GameObject tDoubleObj = Resources.Load<GameObject>("UIPrefabs/show_effect_button_double");
                tDoubleObj = Instantiate(tDoubleObj) as GameObject;
                tDoubleObj.transform.SetParent(CombooButPanel.transform);
                tDoubleObj.transform.localScale = Vector3.one;
                tDoubleObj.transform.localPosition = Vector3.zero;
                tDoubleObj.transform.localRotation = Quaternion.identity;
                DanceSceneDoubleButton doubleButton = tDoubleObj.GetComponent<DanceSceneDoubleButton>();
                doubleButton.setButtonPosition(gameData.getDanceTwoButtonData(), true, combooIcon.transform.position);
                doubleButton.SetAnimSpeed(speed);
                if (!tEffectName.IsNullOrEmpty())
                {
                    ShowEffectButtonView m_sebv = tDoubleObj.GetComponent<ShowEffectButtonView>();
                    m_sebv.ButtonName = tEffectName;
                    m_sebv.effectName = tEffectName;
                }
                break;
        }
    }

    /// <summary>
    /// After closing the effect popup, the mini-game tips show until the first-guide flag is
    /// stored. After that, play starts directly. The listener is removed, so only the first close
    /// is acted on; it is added again each time the popup opens.
    /// </summary>
    void OnSelectEffectPopupClose()
    {
        if (!recordStateModel.GetBool("ShowScene_First_Guide"))
        {
            modalityManager.Add(new AppModalHandle("UIPrefabs/MiniGameTips"), false, false);
        }
        else
        {
            danceStepSignal.Dispatch(DanceStep.PlayDance);
        }
        gameData.OnCloseSelectEffectSignal.RemoveListener(OnSelectEffectPopupClose);
    }

    bool nextIsEffectButton = false;
    Coroutine combooAnim;
    int clickNum;

    void OnButtonClick(string effectname)
    {
        // Counts a hit: raises the combo, restarts the icon bounce and, on every fourth hit, fires
        // that button's effect after 0.2 s. After the third hit the next spawned button is flagged
        // as an effect button. Example: hits 1 and 2 clear the flag, hit 3 sets it, hit 4 fires
        // the effect and clears it.
        Debug.LogWarning("----------" + effectname);
        gameData.CombooNum++;
        if (combooAnim != null)
        {
            StopCoroutine(combooAnim);
        }
        combooAnim = StartCoroutine(OnClickAction());
        if (++clickNum >= 4)
        {
            StartCoroutine(showEffect(effectname));
            clickNum = 0;
        }

        if (clickNum == 3)
        {
            nextIsEffectButton = true;
        }
        else 
        {
            nextIsEffectButton = false;
        }
        AllClickNum ++ ;
        haveClickNum++;
    }

    IEnumerator showEffect(string effectname)
    {
        yield return new WaitForSeconds(0.2f);
        if (!effectname.IsNullOrEmpty())
        {
            gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, effectname);
        }
    }
    IEnumerator OnClickAction()
    {
        // Restarted on each hit, so the combo text shows the count 0.5 s after the latest hit.
        yield return new WaitForEndOfFrame();
        LeanTween.scale(combooIcon, Vector3.one * 1.2f, 0.3f).setEase(LeanTweenType.easeInOutElastic);
        yield return new WaitForSeconds(0.3f);
        LeanTween.scale(combooIcon, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutElastic);
        yield return new WaitForSeconds(0.2f);
        combooText.text = gameData.CombooNum.ToString();
        combooAnim = null;
    }

    Coroutine PerfectAnim;
    void OnClickPerfect()
    {
        // Same pattern as the combo: each perfect restarts the bounce and the text updates 0.5 s
        // after the latest one.
        gameData.PerfectNum++;
        if (PerfectAnim != null)
        {
            StopCoroutine(PerfectAnim);
        }
        PerfectAnim = StartCoroutine(playPerfectAnim());
    }

    IEnumerator playPerfectAnim()
    {
        LeanTween.scale(perfectIcon, Vector3.one * 1.2f, 0.3f).setEase(LeanTweenType.easeInOutElastic);
        yield return new WaitForSeconds(0.3f);
        LeanTween.scale(perfectIcon, Vector3.one, 0.2f).setEase(LeanTweenType.easeInOutElastic);
        yield return new WaitForSeconds(0.2f);
        perfectText.text = gameData.PerfectNum.ToString();
        PerfectAnim = null;

    }
    int missNum;
    void OnButtonMiss()
    {
        // A miss resets the combo, counts as an attempt, and every third miss plays a boo.
        gameData.CombooNum = 0;
        combooText.text = gameData.CombooNum.ToString();
        AllClickNum++;
        if (++missNum >=3)
        {
            missNum = 0;
            soundManager.PlaySound(CustomSoundMapping.Map.Boo, SoundLayer.Main,false);
        }
    }
    #endregion
    void SetProgress(float progress)
    {
        progressBar.fillAmount = progress;

    }

    void ShowAnimProgress(int curIndex,float curprogress)
    {
        // Overall progress is (slot index + move fill) / filled slot count; 8 moves with the third
        // half done give 2.5 / 8 = 0.3125. The next auto effect fires once progress passes its
        // time, at most one per call.
        float pRate = (curIndex + curprogress) / CurDanceAnimNum;
        SetProgress(pRate);
        if(autoEffectInfo == null || autoEffectInfo.Count <= 0)
        {
            return;
        }
        if(autoEffectInfo[0].time <= pRate)
        {
            gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, autoEffectInfo[0].effectname);
            autoEffectInfo.RemoveAt(0);
        }
    }
    List<AutoEffectData> autoEffectInfo;
    private void addAutoEffect()
    {
        // Plans automatic effects: the chosen pack sets how many effects of levels 0, 1 and 2 to
        // use, doubled when more than six slots are filled. They are shuffled and spaced evenly
        // from 0.01 to 0.99 of the progress bar. Example: pack 3 with eight moves gives 24 effects
        // about 0.043 apart.
        if(autoEffectInfo != null)
        {
            autoEffectInfo.Clear();
        }
        else
        {
            autoEffectInfo = new List<AutoEffectData>();
        }
        int tAnimCount = 0;
        for(int i = 0; i < gameData.designDanceDataArray.Length;i++)
        {
            if (gameData.designDanceDataArray[i] < 0)
            {
                continue;
            }
            tAnimCount++;
        }
        List<string> effectName = new List<string>();
        int tLevel0Count = 0;
        int tLevel1Count = 0;
        int tLevel2Count = 0;
        switch (gameData.selectEffectPackIndex)
        {
            case 0:
                tLevel1Count = 2;
                tLevel2Count = 3;
                break;
            case 1:
                tLevel0Count = 2;
                tLevel2Count = 3;
                break;
            case 2:
                tLevel0Count = 4;
                tLevel1Count = 5;
                break;
            case 3:
                tLevel0Count = 5;
                tLevel1Count = 4;
                tLevel2Count = 3;
                break;
        }
        tLevel0Count *= tAnimCount > 6 ? 2 : 1;
        tLevel1Count *= tAnimCount > 6 ? 2 : 1;
        tLevel2Count *= tAnimCount > 6 ? 2 : 1;
        for (int i = 0; i < tLevel0Count; i++)
        {
            effectName.Add(gameData.GetRandomEffect(0));
        }
        for (int i = 0; i < tLevel1Count; i++)
        {
            effectName.Add(gameData.GetRandomEffect(1));
        }
        for (int i = 0; i < tLevel2Count; i++)
        {
            effectName.Add(gameData.GetRandomEffect(2));
        }
        int num = tLevel0Count + tLevel1Count + tLevel2Count;
        // Spacing in fractions of progress, not seconds: 0.98 / (num - 1) puts the last effect at
        // 0.99.
        float recordTime = 0.98f / (num - 1);
        for (int n = 0; n < num; n++)
        {
            int position = UnityEngine.Random.Range(0, effectName.Count);
            string effect = effectName[position];
            autoEffectInfo.Add(new AutoEffectData(effect, 0.01f + (n* recordTime)));
            // Removes one matching name, so duplicates each still get a slot.
            effectName.Remove(effect);
        }
    }
    #endregion

    IEnumerator PlayCharacterAnimation(Animator pAnimator, List<string> pAnimationData,bool isDesign = true)
    {
        // Plays the listed states one after another from the start, each until its normalized time
        // reaches 1; one frame is waited after Play so the state info refers to the new state.
        if (pAnimator == null)
        {
            yield break;
        }
        int count = 0;
        while (count < pAnimationData.Count)
        {
           
            pAnimator.Play(pAnimationData[count], 0, 0f);
            yield return new WaitForEndOfFrame();
            while (pAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return new WaitForEndOfFrame();
            }
            count++;
        }
    }

    private bool SetAniamiotnType(int pIndex)
    {
        // Chooses the animation set for a move and reports a switch. From TypeA or the default
        // value, a move missing from the TypeA table switches to TypeB. From TypeB it stays when
        // TypeB has the move, switches to TypeA when only TypeA has it, and otherwise stays as it
        // is.
        bool tIsChanged = false;
        if (gameData.mDanceAnimaType == default(DanceAnimationType) || gameData.mDanceAnimaType == DanceAnimationType.TypeA)
        {
            if (gameData.danceAnimData_TypeA.ContainsKey(pIndex))
            {
                gameData.mDanceAnimaType = DanceAnimationType.TypeA;
            }
            else
            {
                gameData.mDanceAnimaType = DanceAnimationType.TypeB;
                tIsChanged = true;
            }
        }
        else if (gameData.mDanceAnimaType == DanceAnimationType.TypeB)
        {
            if (gameData.danceAnimData_TypeB.ContainsKey(pIndex))
            {
                gameData.mDanceAnimaType = DanceAnimationType.TypeB;
            }
            else if (gameData.danceAnimData_TypeA.ContainsKey(pIndex))
            {
                gameData.mDanceAnimaType = DanceAnimationType.TypeA;
                tIsChanged = true;
            }
        }
        return tIsChanged;
    }

    private List<string> GetAniamtionDataInformation(int pIndex, int pPos)
    {
        // Returns the state list for slot position pPos from the current type's table; positions
        // outside 1 to 6 return null.
        if (gameData.mDanceAnimaType == DanceAnimationType.TypeA)
        {
            switch (pPos)
            {
                case 1:
                    return gameData.danceAnimData_TypeA[pIndex].posData_1;
                case 2:
                    return gameData.danceAnimData_TypeA[pIndex].posData_2;
                case 3:
                    return gameData.danceAnimData_TypeA[pIndex].posData_3;
                case 4:
                    return gameData.danceAnimData_TypeA[pIndex].posData_4;
                case 5:
                    return gameData.danceAnimData_TypeA[pIndex].posData_5;
                case 6:
                    return gameData.danceAnimData_TypeA[pIndex].posData_6;
                default:
                    return null;
            }
        }
        switch (pPos)
        {
            case 1:
                return gameData.danceAnimData_TypeB[pIndex].posData_1;
            case 2:
                return gameData.danceAnimData_TypeB[pIndex].posData_2;
            case 3:
                return gameData.danceAnimData_TypeB[pIndex].posData_3;
            case 4:
                return gameData.danceAnimData_TypeB[pIndex].posData_4;
            case 5:
                return gameData.danceAnimData_TypeB[pIndex].posData_5;
            case 6:
                return gameData.danceAnimData_TypeB[pIndex].posData_6;
        }
        return null;
    }

    private void RefreshRvEvent()
    {
        // Closes the store step at once if FullVersion was purchased while it was open.
        if (gameData.curDanceStep == DanceStep.ShowStorePack && tallenorStoreService.IsPurchasedByProductId(GameProductId.FullVersion))
        {
            TallenorSignals.tallenorUIButtonNameSignal.Dispatch("ShowStoreClose");
        }
    }

    IEnumerator Tutorial7()
    {
        // Plays one line, then after 0.1 s a two-speaker chat; each closes by itself and shows the
        // tip.
        TallenorStoryDialogDataModel tMean = TallenorStoryDialogDB.MeanData(StoryPerfabType.Right, new string[] { "txt_tutorial_7_1_Mean" });
        tMean.autoClose = true;
        tMean.tipEnable = true;
        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(tMean, null));
        yield return new WaitForSeconds(0.1f);
        TallenorStoryDialogDataModel tCaptain = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Left, new string[] { "txt_tutorial_7_2_Kim" });
        tCaptain.autoClose = true;
        tCaptain.tipEnable = true;
        TallenorStoryDialogDataModel tJudge = TallenorStoryDialogDB.JudgeData(StoryPerfabType.Right, new string[] { string.Empty });
        tJudge.autoClose = true;
        tJudge.tipEnable = true;
        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowChatDialog(tCaptain, tJudge));
    }

    IEnumerator Tutorial10()
    {
        // The first completed show uses a two-line dialog with an adjusted text position; later
        // shows use a single judge line. Both wait for the dialog's button.
        if (recordStateModel.ShowCompleteTimes == 1)
        {
            TallenorStoryDialogDataModel tMean = TallenorStoryDialogDB.MeanData(StoryPerfabType.Left, new string[] { "txt_tutorial_10_1_Mean", "txt_tutorial_10_2_Mean" });
            tMean.buttonEnable = true;
            tMean.tipEnable = true;
            tMean.TextRootPosition = new Vector2(65f, 10f);
            tMean.name = "Harper";
            yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(tMean, null));
        }
        else
        {
            TallenorStoryDialogDataModel tMean = TallenorStoryDialogDB.JudgeData(StoryPerfabType.Left, new string[] { "txt_tutorial_10_4_Judge" });
            tMean.buttonEnable = true;
            tMean.tipEnable = true;
            tMean.name = "Judge";
            yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(tMean, null));
        }
    }
}
