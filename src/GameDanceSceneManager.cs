/*
 * Runs a scene where the player builds a dance routine from numbered moves, which the player's
 * character and up to five crew characters perform together. OnRegister sets up the camera and
 * signal listeners and starts InitCharacter, which builds and dresses the characters and then
 * enters the DesignDance step. Selecting a move in ProcessDanceSkillItemSelectEvent starts one
 * PlayCharacterAnimation coroutine per character slot. ShowDancePreview plays the saved sequence
 * in designDanceDataArray in order and fills a per-slot progress bar. Pause, leave-confirm and
 * music-pause popups share Time.timeScale and m_PausePopupIsShowing. PlayEnd and OnUnRegister undo
 * the setup when the scene ends.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using TabTale.Zenmenia;

public class GameDanceSceneManager : GameSceneManagerBase
{
    [Inject]
    public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

    [Inject]
    public ProcessDanceStepSignal danceStepSignal { get; set; }

    public RuntimeAnimatorController targetAnimController;

    /// <summary>
    /// Set only when the main character has a shadow component; its original offset is kept in
    /// shadowPosRecord and restored in PlayEnd.
    /// </summary>
    private GamePlayerShadowController shadowController;
    /// <summary>
    /// Six slots: index 0 is the player's main character and indices 1 onward hold crew roles in
    /// list order. Slots with no crew role stay null.
    /// </summary>
    private GameCharacterController[] characterControllers;
    private Animator[] characterAnimators;
    /// <summary>
    /// One running animation coroutine per character slot, with the same indexing as
    /// characterControllers, so a new move or a preview can stop the previous one.
    /// </summary>
    private Coroutine[] characterCoroutines;
    private Camera mMainCamera;
    /// <summary>
    /// Camera pose used when the scene opens and when the DesignDance step settles.
    /// </summary>
    private Vector3 m_CameraTargetPos = new Vector3(0.02f, 1.42f, 4.89f);
    private Vector3 m_CameraTargetEulerAngles = new Vector3(5, 180, 0);

    private GameSceneID mCurSceneId = GameSceneID.Dance;
    public GameObject curMusicParent;
    public GameObject environmentParent;
    public GameObject animPlayProcessUI;
    public GameObject designDacneAudio;
    public GameObject homeButton;
    public GameObject[] characterParent;
    public Animation typeControllerAnimation;
    /// <summary>
    /// Original shadow offset of the main character, written back in PlayEnd so later scenes see
    /// the value from before this scene lowered it.
    /// </summary>
    private Vector3 shadowPosRecord = Vector3.zero;
    /// <summary>
    /// Deadline in Time.time seconds for the open story dialog in ShowDialogUI. While it lies in
    /// the future, a back press only clears it and closes the dialog.
    /// </summary>
    private float timeCount;
    public GameObject dance_Complete;
    public DesignDanceManagerView designDanceView;
    /// <summary>
    /// Parent of the main character's root before it was moved under characterParent[0], so PlayEnd
    /// can put it back.
    /// </summary>
    private Transform originParent;
    /// <summary>
    /// Index of the move now playing from the skill list, or -1 when none is playing. It blocks a
    /// repeated selection of the same move while it still runs.
    /// </summary>
    private int mLastAnimIndex = -1;
    /// <summary>
    /// True while the leave-confirm popup is open; it blocks a second leave popup and keeps a
    /// closing music popup from unpausing the game.
    /// </summary>
    private bool m_PausePopupIsShowing;
    public GameObject bottomLeftPoint;
    /// <summary>
    /// Coroutine that waits for the current move to end before hinting at the next skill item; it
    /// is restarted on every selection.
    /// </summary>
    private Coroutine showNextSkillTipCoro;
    private bool haveEnteredScene;
    public ScrollRect skillListScrollRect;
    public Transform uiParentTrans;
    private Coroutine m_DancePreviewCoroutine;

    [SerializeField]
    private DesignDanceSaveView m_DanceSave;

    /// <summary>
    /// Set when the player presses the complete button; after this the leave popup is no longer
    /// shown and back goes straight to save-finish handling.
    /// </summary>
    private bool m_IsDesignDanceCompleted;
    /// <summary>
    /// Guards OnDanceSaveFinish so it runs once, even if both the save signal and a back press
    /// trigger it.
    /// </summary>
    private bool m_IsDesignDanceSaveFinished;
    /// <summary>
    /// Star count on entry, used to award at most one star for finishing this scene.
    /// </summary>
    private int m_OriginStarNum;
    public GameObject bgShield;
    public GameObject bgButton;

    [SerializeField]
    private StoryDialogData[] m_DialogDatas;

    [SerializeField]
    private GameObject m_MusicPauseButton;

    /// <summary>
    /// Open music-pause popup, or null when none is shown. Unity's null check also reports it as
    /// null once its object is destroyed.
    /// </summary>
    private TallenorUIPopupView m_MusicPausePopup;

    [SerializeField]
    private GameMusicControl m_MusicControl;

    static Dictionary<string, int> bkg;
    [Inject]
    public DanceSaveFinishSignal danceSaveFinishSignal { get; set; }

    /// <summary>
    /// Prepares the scene when it is registered. Every listener added here has a matching
    /// RemoveListener in OnUnRegister, so both lists must change together.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();
        // Single-touch input is used for the whole scene; PlayEnd turns multi-touch back on.
        Input.multiTouchEnabled = false;
        gameData.mDanceAnimaType = DanceAnimationType.TypeA;
        soundManager.StopSoundLayer(SoundLayer.Music);
        // Holds the loading screen until InitCharacter has built all characters and dispatches
        // false.
        delayLoadLevelSignal.Dispatch(true);
        mMainCamera = Camera.main;
        mMainCamera.transform.localPosition = m_CameraTargetPos;
        mMainCamera.transform.localEulerAngles = m_CameraTargetEulerAngles;
        mMainCamera.transform.localScale = Vector3.one;
        // If the music layer is already muted, the scene's background music is stopped right away.
        if (soundManager.IsLayerMuted(SoundLayer.Music))
        {
            StopAllSceneSounds();
        }
        danceSaveFinishSignal.AddListener(OnDanceSaveFinish);
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(ProcessNameButtonClick);
        danceStepSignal.AddListener(ProcessDanceStepEvent);
        gameData.curDanceShowAnimSignal.AddListener(ProcessDanceSkillItemSelectEvent);
        gameData.curDanceItemSelectSignal.AddListener(ProcessDanceItemSelectEvent);
        gameData.checkDesignDanceOverSignal.AddListener(CheckDesignDanceOverEvent);

        InitDialogUIs();
        // Character setup runs as a coroutine because it waits frames for clothes to load.
        StartCoroutine(InitCharacter());
        if (!mainController.GuideOver)
        {
            // During the first-time guide, the home button is hidden by scaling it to zero rather
            // than by deactivating it.
            homeButton.transform.localScale = Vector3.zero;
        }

        if (!mainController.GuideOver)
            pluginManager.LogEvent("First_Time_Flow_18_start_play_scene_for_2nd_star", "scene", "Dance");
        // Recorded before any progress is made so OnDanceSaveFinish can compare the current star
        // count against it.
        m_OriginStarNum = recordStateModel.currentStar;

        // Falls back to a default music model when no music was chosen earlier.
        if (string.IsNullOrEmpty(gameData.currMusicModelName))
            gameData.currMusicModelName = "opera_stage_music_01";
    }

    #region 角色和动作初始化

    /// <summary>
    /// Tears down the characters before the next scene loads: it stops their coroutines, clears
    /// their animator controllers, returns the main character to its original parent and pose, and
    /// removes the crew characters from the dress controller.
    /// </summary>
    protected override void PlayEnd(GameSceneID pSceneId)
    {
        Input.multiTouchEnabled = true;
        gameData.enableMeshRenderCloth.Dispatch(false);
        gameData.delayPlayVideo = false;
        gameData.enableMeshRenderCloth.Dispatch(false);

        // Points the dress controller back at its own main character controller.
        dressController.mCurCharacterController = dressController.mCharacterController;

        if (shadowController != null)
        {
            shadowController.offsetPos = shadowPosRecord;
        }

        // This reads characterCoroutines without a null check, so it expects InitCharacter to have
        // allocated the arrays.
        for (int i = 0; i < characterCoroutines.Length; i++)
        {
            if (characterCoroutines[i] != null)
            {
                StopCoroutine(characterCoroutines[i]);
            }
        }

        for (int i = 0; i < characterAnimators.Length; i++)
        {
            if (characterAnimators[i] != null)
            {
                // Clearing the controller stops the scene's dance controller from staying on
                // characters that outlive this scene.
                characterAnimators[i].runtimeAnimatorController = null;
            }
        }

        if (characterControllers != null)
        {
            if (characterControllers[0] != null)
            {
                characterControllers[0].mCharacterRootTrans.SetParent(this.originParent);
                characterControllers[0].mCharacterRootTrans.localScale = Vector3.one;
                characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
                characterControllers[0].mCharacterRootTrans.localEulerAngles = Vector3.zero;
            }

            // A crew group with fewer than five roles leaves null entries, which are skipped here.
            for (int i = 1; i < 6; i++)
            {
                if (characterControllers[i] != null)
                    dressController.RemoveCharacterController(characterControllers[i].selfCharacterName);
            }
        }

        // The main character is kept across the scene load, unlike the crew characters, which are
        // removed above.
        DontDestroyOnLoad(characterControllers[0].mCharacterRootTrans.gameObject);

        base.PlayEnd(pSceneId);
    }

    /// <summary>
    /// Removes the listeners added in OnRegister and clears the shared dance data and scene
    /// references. Stopping the music comes after base.OnUnRegister.
    /// </summary>
    protected override void OnUnRegister()
    {
        gameData.isLimitShowScene = false;

        gameData.mDanceAnimaType = DanceAnimationType.TypeA;
        // Removes every finger-down listener, including any one-shot listener left by the skill
        // tip coroutines.
        TallenorSignals.DownEventSignal.RemoveAllListeners();
        danceSaveFinishSignal.RemoveListener(OnDanceSaveFinish);
        TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(ProcessNameButtonClick);
        danceStepSignal.RemoveListener(ProcessDanceStepEvent);
        gameData.curDanceShowAnimSignal.RemoveListener(ProcessDanceSkillItemSelectEvent);
        gameData.curDanceItemSelectSignal.RemoveListener(ProcessDanceItemSelectEvent);
        gameData.checkDesignDanceOverSignal.RemoveListener(CheckDesignDanceOverEvent);

        gameData.ResetDanceData();

        targetAnimController = null;
        curMusicParent = null;
        environmentParent = null;
        animPlayProcessUI = null;
        designDacneAudio = null;
        base.OnUnRegister();

        StopAllSceneSounds();
    }

    /// <summary>
    /// Debug hooks only: once characters exist, and only in the macOS editor, the Y and U keys
    /// dispatch the rose effect signal with 1 or 2.
    /// </summary>
    void Update()
    {
        if (characterAnimators == null || characterAnimators[0] == null)
            return;

        if (Application.platform != RuntimePlatform.OSXEditor)
            return;
        if (Input.GetKeyDown(KeyCode.Y))
        {
            gameData.showEffectRoseSingal.Dispatch(1);
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            gameData.showEffectRoseSingal.Dispatch(2);
        }
        
    }

    /// <summary>
    /// Builds the main character and the crew characters in order, dresses and animates them, hides
    /// them, and then enters the DesignDance step. It yields between steps because clothes and
    /// components need frames to settle.
    /// </summary>
    IEnumerator InitCharacter()
    {
        // Waits one frame so that scene objects and the camera set in OnRegister are in place
        // before the characters are created.
        yield return new WaitForEndOfFrame();
        PlayAllSceneSounds();

        this.characterControllers = new GameCharacterController[6];
        this.characterAnimators = new Animator[6];
        this.characterCoroutines = new Coroutine[6];

        // The main character is reset to local zero position and rotation with unit scale, then
        // turned to face the camera.
        this.characterControllers[0] = dressController.CreateMainCharacter(true);
        dressController.mCharacterRootTrans.localPosition = Vector3.zero;
        dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
        dressController.mCharacterTrans.localScale = Vector3.one;
        dressController.mCharacterTrans.localPosition = Vector3.zero;
        dressController.mCharacterTrans.localEulerAngles = Vector3.zero;
        characterControllers[0].MakeCharacterFaceToCamera(mMainCamera.transform);
        this.characterAnimators[0] = characterControllers[0].GetComponent<Animator>();
        characterAnimators[0].runtimeAnimatorController = targetAnimController;
        originParent = characterControllers[0].mCharacterRootTrans.parent;
        // Reparenting the root under the first stand point puts the player at that spot.
        // originParent is recorded first so PlayEnd can undo this.
        characterControllers[0].mCharacterRootTrans.SetParent(characterParent[0].transform);

        characterControllers[0].mCharacterRootTrans.localScale = Vector3.one;
        characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
        characterControllers[0].mCharacterTrans.gameObject.AddComponent<GameMorphController>();
        shadowController = characterControllers[0].GetComponent<GamePlayerShadowController>();
        if (shadowController != null)
        {
            shadowPosRecord = shadowController.offsetPos;
            // Lowers the shadow offset to a small lift above the stage. The original value was
            // saved just above.
            shadowController.offsetPos = Vector3.up * 0.01f;
        }

        // The dress status read below is only reliable once every cloth has finished loading, so
        // this polls once per frame.
        while (!characterControllers[0].IsAllClothReady)
        {
            yield return new WaitForEndOfFrame();
        }

    
       
        // Collects the player's top, skirt and shoes, plus pompoms when that category exists. The
        // crew characters then wear the same pieces.
        List<string> dressIds = new List<string>();
        dressIds.Add(characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Top).targetAssetId);
        dressIds.Add(characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Skirts).targetAssetId);
        dressIds.Add(characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Shoes).targetAssetId);
        if (characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Pompoms) != null)
        {
            dressIds.Add(characterControllers[0].GetDressupStatusRef(AssetCategoryType.Dressup_Pompoms).targetAssetId);
        }
        string hairId = characterControllers[0].GetDressupStatusRef(AssetCategoryType.HairSalon_Hair).targetAssetId;
        // Takes the third underscore-separated segment of the hair id; an id with segments a_b_c
        // gives c. An id with fewer than three segments makes the index throw.
        string[] Spl=hairId.Split('_');
        string hairColorIndex = Spl[2];
       

        // Only the first crew group is used. Role i goes to slot and stand point i + 1.
        List<CrewRoleData> pCrewRoles = gameData.crewGroupsList[0];
        for (int i = 0; i < pCrewRoles.Count; i++)
        {
            DressPersonType pTyp = pCrewRoles[i].isGirl ? DressPersonType.tallenor : DressPersonType.boy;
            characterControllers[i + 1] = dressController.CreateNewCharaterTrans("TempRole_" + (i + 1).ToString(), pTyp);
            characterControllers[i + 1].mCharacterRootTrans.SetParent(characterParent[i + 1].transform);
            characterControllers[i + 1].mCharacterRootTrans.localScale = Vector3.one;
            characterControllers[i + 1].mCharacterRootTrans.localPosition = Vector3.zero;
            characterControllers[i + 1].mCharacterTrans.gameObject.AddComponent<GameMorphController>();

            string[] pAssetsArray = pCrewRoles[i].allCloths.ToArray();
            for (int j = 0; j < pAssetsArray.Length; j++)
            {
                characterControllers[i + 1].RequestNewClothByDesign(pAssetsArray[j], false);
            }

            // The player's outfit pieces are requested after each role's own clothes.
            pAssetsArray = dressIds.ToArray();
            for (int j = 0; j < pAssetsArray.Length; j++)
            {
                characterControllers[i + 1].RequestNewClothByDesign(pAssetsArray[j], false);
            }

            // One frame passes before the crew controller is added, so the requested clothes have
            // been applied before makeup and skin are set.
            yield return new WaitForEndOfFrame();

            GameCrewRoleController pCrewController = characterControllers[i + 1].gameObject.AddComponent<GameCrewRoleController>();

            pAssetsArray = pCrewRoles[i].allMakeupTools.ToArray();
            for (int j = 0; j < pAssetsArray.Length; j++)
            {
                pCrewController.SetMakeupData(pAssetsArray[j]);
            }

            pCrewController.SetSkinColor(pCrewRoles[i].colorIndex);

            // Sets the role's body shape through the morph signal, using the role's fatIndex for
            // the Fat step.
            gameData.setTargetMorphValueByIndexSignal.Dispatch(characterControllers[i + 1].mCharacterTrans, DesignFaceStep.Fat, pCrewRoles[i].fatIndex);

            // Crew roles use a show animator controller chosen by gender, loaded from Resources;
            // the main character keeps targetAnimController.
            string pAnimName = pCrewRoles[i].isGirl ? "UIPrefabs/ShowAnimController_girl" : "UIPrefabs/ShowAnimController_boy";
            characterAnimators[i + 1] = characterControllers[i + 1].GetComponent<Animator>();
            characterAnimators[i + 1].runtimeAnimatorController = Resources.Load<RuntimeAnimatorController>(pAnimName);

            GamePlayerShadowController pShadowController = characterControllers[i + 1].GetComponent<GamePlayerShadowController>();
            if (pShadowController != null)
            {
                pShadowController.offsetPos = Vector3.up * 0.01f;
            }
        }

        // The first three characters are hidden below the stage until the DesignDance step shows
        // them.
        HideRolesForChangePos();

        if (dressController.mCharacterTrans != null)
            dressController.mCharacterTrans.gameObject.SetActive(true);

        yield return new WaitForEndOfFrame();

        delayLoadLevelSignal.Dispatch(false);

        // Marks the scene as visited before the step change, so the record shows the scene as
        // entered.
        recordStateModel.SetFirstEnteredScene(GameSceneID.Dance, false);
        // Entering DesignDance here drives the rest of the scene setup in ProcessDanceStepEvent.
        danceStepSignal.Dispatch(DanceStep.DesignDance);
        gameData.enableMeshRenderCloth.Dispatch(true);
		if (!mainController.isGuideOver) {
			pluginManager.LogEvent("FirstTimeFlow_5_Enter_Dance_Scene");
		}
    }

    #endregion

    #region 界面按钮控制

    /// <summary>
    /// Routes UI button names to their actions. Names not listed here are ignored.
    /// </summary>
    private void ProcessNameButtonClick(string pButtonName)
    {
        switch (pButtonName)
        {
            case "ShowBackToMap":
                HideMusicPausePopup();
                ShowConfirmLeavePopup();
                break;
            case "ShowConfirmOk":
                ProcessShowConfirmLeave(true);
                break;
            case "ShowConfirmClose":
                ProcessShowConfirmLeave(false);
                break;
            case "PlayDancePreivew":
                PlayDancePreview();
                break;
            case "DanceComplete":
                // Only during the first-time guide is the completion click logged as an analytics
                // event.
                if (!(GameMainController.Instance.isGuideOver))
                    pluginManager.LogEvent("FirstTimeFlow_8_Dance_V_Clicked");
                gameData.hideFeedTipHandSignal.Dispatch(3);
                // The flag is set before saving, so the leave popup and the back key act as
                // completed from this point on.
                m_IsDesignDanceCompleted = true;
                SaveDance();
                break;
            case "DanceMusicPause":
                ShowMusicPausePopup();
                break;
            case "DanceMusicClose":
                StartCoroutine(ProcessMusicPopupClose(false));
                break;
            case "DanceMusicHome":
                StartCoroutine(ProcessMusicPopupClose(true));
                break;
        }
    }

    /// <summary>
    /// Opens the leave-confirm popup at most once, and not after the dance is completed. It pauses
    /// the game first so time stops while the popup is shown.
    /// </summary>
    private void ShowConfirmLeavePopup()
    {
        if (m_PausePopupIsShowing || m_IsDesignDanceCompleted)
            return;
        m_PausePopupIsShowing = true;
        ProcessGamePause(true);
        CreateUIPopup("UIPrefabs/ShowLeaveConfirmPopup");
    }

    /// <summary>
    /// Closes the leave popup, unpauses, and loads the main scene only when the player confirmed.
    /// </summary>
    private void ProcessShowConfirmLeave(bool leave)
    {
        m_PausePopupIsShowing = false;
        ProcessGamePause(false);
        if (leave)
        {
            gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
            loadLevelSignal.Dispatch(GameSceneID.MainScene);
        }
    }

    /// <summary>
    /// Pauses or resumes by switching Time.timeScale between 0 and 1. The timeScale checks make
    /// repeated calls with the same value a no-op for scene sounds and the pause signal, but
    /// mainController.PauseSound is called every time.
    /// </summary>
    private void ProcessGamePause(bool pIsPause)
    {
        mainController.PauseSound(pIsPause);

        if (pIsPause)
        {
            if (Time.timeScale != 0)
            {
                Time.timeScale = 0;
                PauseAllSceneSounds(true);

                gameData.pauseGameSignal.Dispatch(true);
            }
        }
        else
        {
            if (Time.timeScale == 0)
            {
                Time.timeScale = 1;
                PauseAllSceneSounds(false);

                gameData.pauseGameSignal.Dispatch(false);
            }
        }
    }
    #endregion

    #region 舞蹈动作

    /// <summary>
    /// The back key is handled here first; the base handler runs only when this scene does not
    /// consume it.
    /// </summary>
    protected override bool ProcessBackkeyEvent()
    {
        if (HandleBackButtonPress())
            return true;
        return base.ProcessBackkeyEvent();
    }

    /// <summary>
    /// After the guide is over, waits 0.5 seconds and then up to 4 seconds for a finger-down. If
    /// none comes, it shows the skill item tip near the bottom-left point, and the next finger-down
    /// hides the tip by dispatching -1.
    /// </summary>
    private IEnumerator ShowSkillItemTipAfterFTUE()
    {
        yield return new WaitForSeconds(0.5f);

        float pTime = Time.time + 4;
        bool pUseGesture = false;

        // The one-shot listener ends the wait early by setting the deadline to 0, which is always
        // in the past.
        TallenorSignals.DownEventSignal.AddOnce((FingerDownEvent gesture) => {
            pTime = 0;
            pUseGesture = true;
        });

        while (pTime > Time.time)
        {
            yield return new WaitForEndOfFrame();
        }

        // Clears the listener above in case no touch came, so it cannot fire later.
        TallenorSignals.DownEventSignal.RemoveAllListeners();

        if (!pUseGesture)
        {
            gameData.showSkillItemTipByDisSignal.Dispatch(bottomLeftPoint.transform);
            TallenorSignals.DownEventSignal.AddOnce((FingerDownEvent gesture) => {
                gameData.showSkillItemTipSignal.Dispatch(-1);
            });
        }
    }

    /// <summary>
    /// Plays move pAnimIndex on all six slots, switching the stage between the two animation types
    /// when needed, and then schedules the hint for the next move.
    /// </summary>
    private void ProcessDanceSkillItemSelectEvent(int pAnimIndex)
    {
        HideMusicPausePopup();
        // Any running preview is stopped so it does not fight the new move for the animators.
        StopDancePreview();

        if (characterAnimators == null)
        {
            return;
        }

        // Only move indices 0 through 13 are accepted.
        if (pAnimIndex < 0 || pAnimIndex > 13)
        {
            return;
        }

        // Selecting the move that is still playing does nothing. It can be replayed once the main
        // character is back in Idle.
        if (!characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Idle") && mLastAnimIndex == pAnimIndex)
            return;

        mLastAnimIndex = pAnimIndex;

        // The coroutines are stopped only when slot 0 has one, that is, after a selection has
        // already started the set of six.
        if (characterCoroutines.Length > 0)
        {
            if (characterCoroutines[0] != null)
            {
                for (int i = 0; i < 6; i++)
                {
                    StopCoroutine(characterCoroutines[i]);
                }
            }
        }

        // This may change gameData.mDanceAnimaType, and the stage animation below follows the new
        // type.
        bool isChangeType = SetAniamiotnType(pAnimIndex);

        if (isChangeType && gameData.mDanceAnimaType == DanceAnimationType.TypeA)
        {
            typeControllerAnimation.Play("typeA");
            // Each type switch turns cloth mesh rendering off for one frame and then back on.
            StartCoroutine(ChangeClothState());
        }
        else if (isChangeType && gameData.mDanceAnimaType == DanceAnimationType.TypeB)
        {
            typeControllerAnimation.Play("typeB");
            StartCoroutine(ChangeClothState());
        }



        // Each slot receives its own list of clip names for this move; GetAniamtionDataInformation
        // uses positions 1 to 6 for slots 0 to 5.
        for (int i = 0; i < 6; i++)
        {
            characterCoroutines[i] = StartCoroutine(PlayCharacterAnimation(characterAnimators[i], GetAniamtionDataInformation(pAnimIndex, i + 1)));
        }

        gameData.showSkillItemTipSignal.Dispatch(-1);

        if (showNextSkillTipCoro != null)
        {
            StopCoroutine(showNextSkillTipCoro);
        }
        // The next hint goes to the following move and wraps after the last one: move 13 gives 0.
        int tCount = pAnimIndex + 1;
        if (tCount > 13)
            tCount = 0;
        showNextSkillTipCoro = StartCoroutine(ShowNextSkillItemTip(tCount));
    }

    private IEnumerator ChangeClothState()
    {
        gameData.enableMeshRenderCloth.Dispatch(false);
        yield return new WaitForEndOfFrame();
        gameData.enableMeshRenderCloth.Dispatch(true);
    }

    /// <summary>
    /// Waits for the length of the move before pIndex and then highlights item pIndex. While
    /// waiting it plays the audio for pIndex at most twice, only when not paused and the main audio
    /// source is silent.
    /// </summary>
    private IEnumerator ShowNextSkillItemTip(int pIndex)
    {
        int pCount = 0;
        // Looks up the duration of move pIndex - 1, falling back to 9 seconds. For pIndex 0 the
        // key is -1, so the 9-second fallback applies unless that key exists.
        float pTimeLength = gameData.danceAnimTime_TypeA.ContainsKey(pIndex - 1) ? gameData.danceAnimTime_TypeA[pIndex - 1] : 9;
        float pTime = Time.time + pTimeLength;

        while (pTime > Time.time)
        {
            if (Time.timeScale != 0 && pCount < 2 && !mainController.audioSource.isPlaying)
            {
                mainController.PlaySound(gameData.GetAudioNameByAnimIndex(pIndex));
                pCount++;
            }
            yield return new WaitForEndOfFrame();
        }

        // When every dance slot is filled, no further hint is shown.
        if (gameData.designDanceIsFull)
        {        
            yield break;
        }

        // During the guide, the skill list is unlocked again here, reversing the lock applied when
        // the DesignDance step began.
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            gameData.setDanceItemStateSignal.Dispatch(true);
            gameData.openMusicListTimeSignal.Dispatch();
            skillListScrollRect.enabled = true;
        }

        gameData.showSkillItemTipSignal.Dispatch(pIndex);
    }


    /// <summary>
    /// While the step stays DesignDance, forces the main character's Blend parameter to -1 in every
    /// frame it is in Idle.
    /// </summary>
    private IEnumerator CheckAnimStatus()
    {
        if (characterAnimators == null)
        {
            yield break;
        }
        while (gameData.curDanceStep == DanceStep.DesignDance)
        {
            yield return new WaitForEndOfFrame();
            if (characterAnimators[0].GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                characterAnimators[0].SetFloat("Blend", -1);
            }
        }

    }
    /// <summary>
    /// Plays each clip in pAnimationData in order from its start, moving on when the clip's
    /// normalized time reaches 1, meaning one full pass. In design mode it then returns to Idle and
    /// clears mLastAnimIndex.
    /// </summary>
    private IEnumerator PlayCharacterAnimation(Animator pAnimator, List<string> pAnimationData, bool isDesign = true)
    {
        if (pAnimator == null)
        {
            yield break;
        }
        int count = 0;

        while (count < pAnimationData.Count)
        {
            pAnimator.Play(pAnimationData[count], 0, 0);
            // Waits one frame so that the state info read below belongs to the clip just started
            // and not to the previous state.
            yield return new WaitForEndOfFrame();

            while (pAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
            {
                yield return new WaitForEndOfFrame();
            }
                
            count++;
        }

        if (isDesign)
        {
            pAnimator.Play("Idle", 0, 0);

            // Clearing the index lets the same move be selected again after it finishes.
            if (mLastAnimIndex != -1)
            {
                mLastAnimIndex = -1;
            }
        }
    }

    #endregion

    #region show roles animation
    /// <summary>
    /// Reacts to a dance step change. A repeat of the current step is ignored, and only DesignDance
    /// has actions.
    /// </summary>
    private void ProcessDanceStepEvent(DanceStep pStep)
    {
        if (gameData.curDanceStep == pStep)
            return;

        gameData.curDanceStep = pStep;
        switch (pStep)
        {

            case DanceStep.DesignDance:
                {
                    haveEnteredScene = true;
                    // During the guide, the story dialog is shown and the skill list is locked;
                    // ShowNextSkillItemTip unlocks it later.
                    if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
                    {
                        gameData.IsDelayShowHandTip = true;
                        StartCoroutine(ShowStoryForDesignDance());
                        gameData.setDanceItemStateSignal.Dispatch(false);
                        skillListScrollRect.enabled = false;
                    }
                    else
                    {
                        StartCoroutine(ShowSkillItemTipAfterFTUE());
                    }
                    environmentParent.SetActive(true);
                    gameData.enableMeshRenderCloth.Dispatch(true);
                    // Clears all eight dance item list slots by sending null data for each index.
                    for (int i = 0; i < 8; i++)
                    {
                        gameData.setDanceItemListItemDataSignal.Dispatch(i, null);
                    }
                    // The check signal also reaches CheckDesignDanceOverEvent in this class, which
                    // closes any music-pause popup.
                    gameData.checkDesignDanceOverSignal.Dispatch();
                    ResetDanceProgressUI();
                    StopAllSceneSounds();
                    // Stop followed by play restarts the background music from the top.
                    PlayAllSceneSounds();
                    if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
                    {
                        // During the guide, the camera starts farther back and eases to the target
                        // position over 0.8 seconds.
                        mMainCamera.transform.localPosition = new Vector3(0, 1.45f, 6.08f);
                        mMainCamera.transform.localEulerAngles = m_CameraTargetEulerAngles;
                        LeanTween.moveLocal(mMainCamera.gameObject, m_CameraTargetPos, 0.8f).setEase(LeanTweenType.easeOutQuad);
                    }
                    else
                    {
                        mMainCamera.transform.localPosition = m_CameraTargetPos;
                        mMainCamera.transform.localEulerAngles = m_CameraTargetEulerAngles;
                    }
                    // Brings the first three characters back from below the stage.
                    ShowRolesForChangePos();
                    characterAnimators[0].Play("Idle", 0, 0);
                    if (characterAnimators[1] != null)
                        characterAnimators[1].Play("Idle", 0, 0);
                    if (characterAnimators[2] != null)
                        characterAnimators[2].Play("Idle", 0, 0);
                    StartCoroutine(CheckAnimStatus());
                    break;
                }
            default:
                break;
        }
    }

    /// <summary>
    /// Hides characters by setting their local y to -10 and keeping x and z, so
    /// ShowRolesForChangePos can bring them back by resetting y to 0. Only slots 0 to 2 are moved.
    /// </summary>
    private void HideRolesForChangePos()
    {
        Vector3 pVec = characterControllers[0].mCharacterRootTrans.localPosition;
        pVec.y = -10;
        characterControllers[0].mCharacterRootTrans.localPosition = pVec;

        if (characterControllers[1] != null)
        {
            pVec = characterControllers[1].mCharacterRootTrans.localPosition;
            pVec.y = -10;
            characterControllers[1].mCharacterRootTrans.localPosition = pVec;
        }
        if (characterControllers[2] != null)
        {
            pVec = characterControllers[2].mCharacterRootTrans.localPosition;
            pVec.y = -10;
            characterControllers[2].mCharacterRootTrans.localPosition = pVec;
        }
    }

    private void ShowRolesForChangePos()
    {
        Vector3 pVec = characterControllers[0].mCharacterRootTrans.localPosition;
        pVec.y = 0;
        characterControllers[0].mCharacterRootTrans.localPosition = pVec;

        if (characterControllers[1] != null)
        {
            pVec = characterControllers[1].mCharacterRootTrans.localPosition;
            pVec.y = 0;
            characterControllers[1].mCharacterRootTrans.localPosition = pVec;
        }
        if (characterControllers[2] != null)
        {
            pVec = characterControllers[2].mCharacterRootTrans.localPosition;
            pVec.y = 0;
            characterControllers[2].mCharacterRootTrans.localPosition = pVec;
        }
    }
    #endregion

    #region animation 控制
    /// <summary>
    /// Maps a move index through danceAnimIndexDic when that dictionary exists and has the key;
    /// otherwise the index is returned unchanged.
    /// </summary>
    private int GetAnimatorAnimIndex(int pIndex)
    {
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

    /// <summary>
    /// Sets the fill of progress bar pIndex, a direct child of animPlayProcessUI, to pVaule. Its
    /// first child image is hidden at 0 and shown with its animation the first time the fill
    /// reaches 0.5. For example, fills of 0, 0.3 and 0.6 hide, keep hidden, then show and play.
    /// </summary>
    private void SetAnimPlayProgressUI(int pIndex, float pVaule)
    {
        Transform pItem = animPlayProcessUI.transform.GetChild(pIndex);
        pItem.GetComponent<Image>().fillAmount = pVaule;
        if (pVaule == 0 && pItem.GetChild(0) != null)
        {
            pItem.GetChild(0).GetComponent<Image>().enabled = false;
        }

        // The enabled check makes the animation start only once per fill; it restarts only after a
        // reset to 0 hides the image again.
        if (pVaule >= 0.5 && pItem.GetChild(0) != null && !pItem.GetChild(0).GetComponent<Image>().enabled)
        {
            pItem.GetChild(0).GetComponent<Image>().enabled = true;
            pItem.GetChild(0).GetComponent<Animation>().Play();
        }
    }

    /// <summary>
    /// Picks the animation type that contains move pIndex and reports whether the type changed.
    /// From None or TypeA, an index missing from TypeA switches to TypeB and returns true. From
    /// TypeB, an index in TypeB stays, one only in TypeA switches back and returns true, and one in
    /// neither leaves the type unchanged and returns false.
    /// </summary>
    private bool SetAniamiotnType(int pIndex)
    {
        bool isChangeType = false;
        if (gameData.mDanceAnimaType == DanceAnimationType.None || gameData.mDanceAnimaType == DanceAnimationType.TypeA)
        {
            if (gameData.danceAnimData_TypeA.ContainsKey(pIndex))
            {
                gameData.mDanceAnimaType = DanceAnimationType.TypeA;
            }
            else
            {
                gameData.mDanceAnimaType = DanceAnimationType.TypeB;
                isChangeType = true;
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
                isChangeType = true;
            }
        }

        return isChangeType;
    }

    /// <summary>
    /// Returns the clip list for stage position pPos (1 to 6) of move pIndex in the current type,
    /// or null for any other position. pIndex must be a key of that type's dictionary, or the
    /// indexer throws.
    /// </summary>
    private List<string> GetAniamtionDataInformation(int pIndex, int pPos)
    {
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
                    break;
            }
        }
        else
        {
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
                default:
                    break;
            }
        }

        return null;
    }
    #endregion

    #region 返回键处理
    /// <summary>
    /// Returns true when the back press was consumed. An open story dialog is closed first. In
    /// DesignDance the press opens the leave popup, or after completion finishes the save flow.
    /// Other steps return false.
    /// </summary>
    public bool HandleBackButtonPress()
    {
        bool handled = false;

        if (timeCount > Time.time)
        {
            timeCount = 0;
            return true;
        }
        switch (gameData.curDanceStep)
        {
            case DanceStep.DesignDance:
                {
                    if (!m_IsDesignDanceCompleted)
                    {
                        ShowConfirmLeavePopup();
                    }
                    else
                    {
                        this.OnDanceSaveFinish();
                    }
                    return true;
                }
        }

        return handled;
    }
    #endregion

    #region Create pop window
    /// <summary>
    /// Loads a prefab from Resources, instantiates it under uiParentTrans and zeroes its
    /// RectTransform offsets so it fills its anchors. Returns null when the parent or the prefab is
    /// missing.
    /// </summary>
    private GameObject CreateUIPopup(string pPath)
    {
        if (uiParentTrans == null)
            return null;
        GameObject pPopupGo = Resources.Load<GameObject>(pPath);
        if (pPopupGo == null)
        {
            return null;
        }
        pPopupGo = Instantiate(pPopupGo) as GameObject;
        pPopupGo.transform.SetParent(uiParentTrans);
        pPopupGo.transform.localPosition = Vector3.zero;
        pPopupGo.transform.localScale = Vector3.one;
        pPopupGo.GetComponent<RectTransform>().offsetMin = Vector3.zero;
        pPopupGo.GetComponent<RectTransform>().offsetMax = Vector3.zero;
        return pPopupGo;
    }
    #endregion

    /// <summary>
    /// Restarts the preview from the beginning and deselects the current skill by dispatching -1.
    /// The preview runs only when the record flag isNotPlayingGuide is set.
    /// </summary>
    private void PlayDancePreview()
    {
        StopDancePreview();

        HideMusicPausePopup();
        gameData.curDanceSkillSelectSignal.Dispatch(-1);

        if (recordStateModel.GetBool("isNotPlayingGuide"))
            m_DancePreviewCoroutine = StartCoroutine(ShowDancePreview());
    }

    /// <summary>
    /// Plays every filled slot of designDanceDataArray in order on all characters, with a type
    /// transition clip when the type changes, and fills that slot's progress bar over the move's
    /// duration. At the end it returns everyone to Idle and resets the bars.
    /// </summary>
    private IEnumerator ShowDancePreview()
    {
        #region Reset All State
        if (characterCoroutines != null)
        {
            int characterIndex = 0;
            while (characterIndex < characterCoroutines.Length)
            {
                if (characterCoroutines[characterIndex] != null)
                    StopCoroutine(characterCoroutines[characterIndex]);
                ++characterIndex;
            }
        }
        #endregion

        for (int danceIndex = 0; danceIndex < gameData.designDanceDataArray.Length; ++danceIndex)
        {
            int animIndex = gameData.designDanceDataArray[danceIndex];
            // Negative entries are empty slots. They are skipped but keep their position, so
            // danceIndex still matches its progress bar.
            if (animIndex < 0)
                continue;
            
            bool isChangeType = SetAniamiotnType(animIndex);
            // On the first slot, when the stage is in TypeB and the move has a TypeA duration, the
            // b_a transition plays for 1.8 seconds and the type is forced to TypeA.
            if (danceIndex == 0 && !isChangeType && gameData.mDanceAnimaType == DanceAnimationType.TypeB && gameData.danceAnimTime_TypeA.ContainsKey(animIndex))
            {
                typeControllerAnimation.Play("b_a");
                for (int i = 0; i < characterAnimators.Length; i++)
                {
                    // Transition clip names are indexed by slot, so each danceAnimName array needs
                    // at least as many entries as characterAnimators.
                    characterAnimators[i].Play(gameData.danceAnimName_TypeB_A[i], 0, 0);
                }
                yield return new WaitForSeconds(1.8f);
                gameData.mDanceAnimaType = DanceAnimationType.TypeA;
            }

            if (isChangeType && gameData.mDanceAnimaType == DanceAnimationType.TypeA)
            {
                typeControllerAnimation.Play("b_a");
                for (int i = 0; i < characterAnimators.Length; i++)
                {
                    characterAnimators[i].Play(gameData.danceAnimName_TypeB_A[i], 0, 0);
                }
                yield return new WaitForSeconds(1.8f);
            }
            else if (isChangeType && gameData.mDanceAnimaType == DanceAnimationType.TypeB)
            {
                typeControllerAnimation.Play("a_b");
                for (int i = 0; i < characterAnimators.Length; i++)
                {
                    characterAnimators[i].Play(gameData.danceAnimName_TypeA_B[i], 0, 0);
                }
                yield return new WaitForSeconds(1.833f);
            }

            int characterIndex = 0;

            while (characterIndex < characterAnimators.Length)
            {
                // Design mode is off here, so the characters do not return to Idle between moves.
                characterCoroutines[characterIndex] = StartCoroutine(PlayCharacterAnimation(characterAnimators[characterIndex], GetAniamtionDataInformation(animIndex, characterIndex + 1), false));
                ++characterIndex;
            }


            float pFillAmount = 0;
            int pCount = 0;   

            // The bar advances by deltaTime divided by the move's duration; with 4 seconds at 60
            // frames per second each frame adds about 0.0042 and the bar fills after about 240
            // frames. deltaTime is 0 while timeScale is 0, so a pause freezes the bar.
            while (pFillAmount < 1)
            {
                // Plays the move's audio up to two times, only while not paused and when the main
                // audio source is silent.
                if (Time.timeScale != 0 && pCount < 2 && !mainController.audioSource.isPlaying)
                {
                    mainController.PlaySound(gameData.GetAudioNameByAnimIndex(animIndex));
                    pCount++;
                }
                
                if (gameData.mDanceAnimaType == DanceAnimationType.TypeA)
                {
                    pFillAmount += (Time.deltaTime * (1 / gameData.danceAnimTime_TypeA[animIndex]));
                }
                else
                {
                    pFillAmount += (Time.deltaTime * (1 / gameData.danceAnimTime_TypeB[animIndex]));
                }
              
                pFillAmount = Mathf.Clamp(pFillAmount, 0, 1);
                SetAnimPlayProgressUI(danceIndex, pFillAmount);
                yield return new WaitForEndOfFrame();
            }
        }

        // Once every slot is filled, the preview ends by pointing the player at the complete
        // button.
        if (gameData.designDanceIsFull)
        {
            designDanceView.ShowDesignDanceButtonTip(dance_Complete);
        }

        if (characterAnimators != null)
        {
            int pIndex = 0;
            while (pIndex < characterAnimators.Length)
            {
                if (characterAnimators[pIndex] != null)
                    characterAnimators[pIndex].Play("Idle", 0, 0);
                pIndex++;
            }
        }
        ResetDanceProgressUI();
        // Cleared so that StopDancePreview does not try to stop a coroutine that has already
        // finished.
        m_DancePreviewCoroutine = null;
    }

    /// <summary>
    /// Stops any running preview and clears all progress bars. It is safe to call when no preview
    /// runs.
    /// </summary>
    private void StopDancePreview()
    {
        if (m_DancePreviewCoroutine != null)
        {
            StopCoroutine(m_DancePreviewCoroutine);
            m_DancePreviewCoroutine = null;
        }
        ResetDanceProgressUI();
    }

    /// <summary>
    /// Expects animPlayProcessUI to have one child bar for each entry of designDanceDataArray.
    /// </summary>
    private void ResetDanceProgressUI()
    {
        for (int i = 0; i < gameData.designDanceDataArray.Length; ++i)
            SetAnimPlayProgressUI(i, 0f);
    }

    /// <summary>
    /// Stores a copy of the designed sequence in the record model, closes the music popup and stops
    /// the preview before the save view saves.
    /// </summary>
    private void SaveDance()
    {
        recordStateModel.designDanceStepDataList = new List<int>(gameData.designDanceDataArray);
        HideMusicPausePopup();
        StopDancePreview();
        m_DanceSave.SaveDance();
    }

    /// <summary>
    /// Finishes the scene once: it advances the guide index during the guide, awards a star, marks
    /// the scene complete and loads the main scene.
    /// </summary>
    private void OnDanceSaveFinish()
    {
        if (m_IsDesignDanceSaveFinished) return;
        m_IsDesignDanceSaveFinished = true;

        if (!mainController.GuideOver)
        {
            recordStateModel.curGuideIndex = 2;
        }

        // Awards one star over the entry count, capped by maxStar, and only if no star was gained
        // since entry. For example, origin 1, current 1 and max 3 give 2; current 2 is left
        // unchanged.
        if (recordStateModel.currentStar < recordStateModel.maxStar && recordStateModel.currentStar <= m_OriginStarNum)
        {
            recordStateModel.currentStar = m_OriginStarNum + 1;
        }

        gameData.AddCompleteScene(GameSceneID.Dance);
        gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
        loadLevelSignal.Dispatch(GameSceneID.MainScene);
    }

    /// <summary>
    /// Hides the shield and dialog button and parks each story dialog off screen at x -1200 (left)
    /// or 1200 (right), with its text scaled to zero so it can grow in later.
    /// </summary>
    private void InitDialogUIs()
    {
        bgShield.SetActive(false);
        bgButton.SetActive(false);
        for (int i = 0; i < m_DialogDatas.Length; ++i)
        {
            StoryDialogData pDialogData = m_DialogDatas[i];
            Transform pTrans = pDialogData.dialogGo.transform;
            Vector3 pVec = pTrans.localPosition;
            pVec.x = pDialogData.isLeft ? -1200 : 1200;
            pTrans.localPosition = pVec;
            pTrans.FindNode("TextParent").localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Inspector data for one story dialog: its object, which side it enters from, and its text.
    /// </summary>
    [System.Serializable]
    private class StoryDialogData
    {
        public GameObject dialogGo;
        public bool isLeft;
        public string dialogText = string.Empty;
    }

    /// <summary>
    /// Shows the guide story dialog behind the background shield after 0.8 seconds and waits for it
    /// to close itself. It then lifts the shield and allows the hand tip to show.
    /// </summary>
    private IEnumerator ShowStoryForDesignDance()
    {
        GameObject lastDialogGo = null;
        bgShield.SetActive(true);
        yield return new WaitForSeconds(0.8f);
        TallenorStoryDialogDataModel tDialogDataModel = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, new string[]{"txt_tutorial_4_1_Kim"});
        tDialogDataModel.autoClose = true;
        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(tDialogDataModel));

        bgShield.SetActive(false);
        gameData.IsDelayShowHandTip = false;
    }


    /// <summary>
    /// Shows pContent in a dialog, scales it in, then waits up to 8 seconds or until the background
    /// button or a back press clears timeCount. When 4 seconds remain, the tip hand appears. The
    /// dialog then scales out.
    /// </summary>
    private IEnumerator ShowDialogUI(GameObject pDialogUI, string pContent)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        Text pText = pDialogUI.GetComponentInChildren<Text>();
        pText.text = pContent;
        // The scaled object is the text's grandparent, so the dialog hierarchy must have at least
        // two levels above the Text.
        LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.one, 0.3f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.4f);

        timeCount = Time.time + 8;

        bgButton.SetActive(true);
        bgButton.GetComponent<Button>().onClick.AddListener(() => {
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
            timeCount = 0;
        });

        Transform pTip = pDialogUI.transform.FindNode("TipHandParent").GetChild(0);
        bool pTipShowed = false;

        while (timeCount > Time.time)
        {
            // timeCount below Time.time + 4 means fewer than 4 seconds remain, so the hand appears
            // about 4 seconds after the dialog opens unless it is dismissed first.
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

        // Removes the click listener so listeners do not pile up across dialogs.
        bgButton.GetComponent<Button>().onClick.RemoveAllListeners();
        bgButton.SetActive(false);
        LeanTween.scale(pText.transform.parent.parent.gameObject, Vector3.zero, 0.3f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.3f);

    }

    /// <summary>
    /// Opens one music-pause popup at a time. It hides the pause button and pauses music and time
    /// only when the prefab has a popup view.
    /// </summary>
    private void ShowMusicPausePopup()
    {
        if (m_MusicPausePopup != null)
            return;

        GameObject pPopupGo = CreateUIPopup("UIPrefabs/DanceMusicPauseUIPrefab");
        if (pPopupGo == null)
            return;

        m_MusicPausePopup = pPopupGo.GetComponent<TallenorUIPopupView>();
        if (m_MusicPausePopup != null)
        {
            m_MusicPauseButton.SetActive(false);
            this.PauseAllSceneSounds(true);
            ProcessGamePause(true);
        }
    }

    /// <summary>
    /// Asks the open popup to disappear and lets ProcessMusicPopupClose finish the cleanup after it
    /// is gone.
    /// </summary>
    private void HideMusicPausePopup()
    {
        if (m_MusicPausePopup == null)
            return;
        
        m_MusicPausePopup.DisappearPopupView();
        StartCoroutine(ProcessMusicPopupClose(false));
    }

    /// <summary>
    /// When leave is false, waits until Unity reports the popup as destroyed, then restores the
    /// pause button and unpauses, unless the leave popup is open. When leave is true, it acts only
    /// if a popup exists, clears it at once and opens the leave popup, which keeps the game paused.
    /// </summary>
    private IEnumerator ProcessMusicPopupClose(bool leave)
    {
        if (!leave)
        {
            while (m_MusicPausePopup != null)
            {
                yield return new WaitForEndOfFrame();
            }
        }
        else if (m_MusicPausePopup == null)
            yield break;

        m_MusicPausePopup = null;
        m_MusicPauseButton.SetActive(true);
        if (leave)
        {
            ShowConfirmLeavePopup();
        }
        else if (!m_PausePopupIsShowing)
        {
            ProcessGamePause(false);
        }
    }

    /// <summary>
    /// In the DesignStage step, selecting an item whose name contains "music" starts the dance
    /// preview.
    /// </summary>
    private void ProcessDanceItemSelectEvent(DanceStep pStep, string pName)
    {
        if (pStep != DanceStep.DesignStage)
            return;
        if (!pName.Contains("music"))
            return;
        PlayDancePreview();
    }

    private void CheckDesignDanceOverEvent()
    {
        HideMusicPausePopup();
    }

    /// <summary>
    /// Uses the serialized music control, falling back once to a component on the same object.
    /// </summary>
    private GameMusicControl MusicControl
    {
        get
        {
            if(m_MusicControl == null)
            {
                m_MusicControl = GetComponent<GameMusicControl>();
            }

            return m_MusicControl;
        }
    }

    private void PlayAllSceneSounds()
    {
        MusicControl.PlayAnimBgMusic();
    }

    private void StopAllSceneSounds()
    {
        MusicControl.StopAnimBgMusic(true);
    }

    private void PauseAllSceneSounds(bool pPause)
    {
        MusicControl.PauseAnimBgMusic(pPause);
    }
}
