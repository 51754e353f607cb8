/*
 * Lets the player browse crew groups laid out side by side along negative x, moving the camera
 * with the left/right buttons or by dragging, choosing skin colours for a group's two roles, and
 * confirming an unlocked group. OnRegister wires the signals, places the camera at the saved group
 * and builds the main character. Start then runs CreateAllCrew, which starts one CreateCrews
 * coroutine per group and waits until every group is in CrewsDic before enabling touch. mCurIndex
 * is shared by the buttons, the drag handler and the camera animation, and each change is followed
 * by a refresh of the page marker, arrows, select button and colour bars. Skin colours are saved
 * as ids 0, 2 and 5 but shown on the bars as indices 0, 1 and 2.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using TabTale;

public class GameSelectCrewSceneManager : GameView
{
    /// <summary>
    /// Roles of the group at mCurIndex, or null when that group has fewer than two roles; the
    /// colour handlers and Select check for null.
    /// </summary>
    private GameCharacterController[] curCrewsControl;
    /// <summary>
    /// Group index to that group's role controllers. Filled by CreateCrews; its Count tells
    /// CreateAllCrew when creation is done; clearCrewInfo sets it to null.
    /// </summary>
    private Dictionary<int, GameCharacterController[]> CrewsDic;
    /// <summary>
    /// Group index to the lock item built for that group, read by Select and UpdateSelectBtn.
    /// </summary>
    private Dictionary<int, CrewGroundControl> crewLockControlDic;

    public RuntimeAnimatorController targetAnimController;
    public RuntimeAnimatorController mBoyAnimController;
    public RuntimeAnimatorController mGirlAnimController;

    [SerializeField]
    private float mDistance;//检测对应scene size的z轴坐标
    [SerializeField]
    private SkinColorBarControl skinbarLeft;
    [SerializeField]
    private SkinColorBarControl skinbarRight;
    [SerializeField]
    private GameObject pages;
    [SerializeField]
    private GameObject pageSelect;
    [SerializeField]
    private GameObject mCrewLockPanel;
    /// <summary>
    /// Groups are spaced screenwidthInGolbal / ScreenRatio apart on x; see crewPos.
    /// </summary>
    private float ScreenRatio = 2.9f;
    private GameSceneID mCurSceneId = GameSceneID.SelectCrew;
    private float screenwidthInGolbal;//可视区域宽度单位，随检测的Z坐标变化
    private Transform CameraRoot;
    /// <summary>
    /// Current group, kept in 0..mCrewGroundCount-1 by the button clamps and GetIndexByCameraPos.
    /// </summary>
    private int mCurIndex = 0;
    private int mCrewGroundCount = 0;

    [SerializeField]
    private GameObject[] leftbtn;
    [SerializeField]
    private GameObject[] rightbtn;
    [SerializeField]
    private TallenorNameButtonView mSelectBtn;
    [SerializeField]
    private Sprite[] selectBtnState;

    [SerializeField]
    private GameObject CharacterCamera;
    /// <summary>
    /// Depth at which the main character is placed and at which the character camera's visible
    /// width is measured.
    /// </summary>
    private float characterDistance = -3.2f;
    private Transform mCharacterTrans;

    private RandomControlControl animRandomControl;

    [Inject]
    public GamePlayerDressController dressController {get;set;}
    [Inject]
    public GameMainController mainCtrl { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }
    [Inject]
    public SelectCrewSignal mSelectCrewSignal { get; set; }
    [Inject]
    public SelectCrewColorSignal mSelectCrewColorSingal { get; set; }
    [Inject]
    public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }
    [Inject]
    public GameMainController gameMainController { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }

    private GameCharacterController characterController { get; set; }
    /// <summary>
    /// screenwidthInGolbal must be set before SetCameraPosX, because crewPos scales by it. The
    /// dictionaries must exist before Start's coroutine adds groups to them.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();

        TallenorSignals.DragGestureSignal.AddListener(ProcessDragGesture);

        // Dispatched with true here and with false once CreateAllCrew finishes.
        delayLoadLevelSignal.Dispatch(true);
        nameButtonSignal.AddListener(OnButtonClick);
        gameData.endSceneSignal.AddListener(clearCrewInfo);
        CameraRoot = Camera.main.transform;
        screenwidthInGolbal = GetSceneSize(Camera.main, mDistance).x;

        // A negative saved index is treated as the first group.
        if (recordStateModel.curCrewGroupIndex < 0)
        {
            recordStateModel.curCrewGroupIndex = 0;
        }
        SetCameraPosX(recordStateModel.curCrewGroupIndex);
        mCurIndex = recordStateModel.curCrewGroupIndex;

        CrewsDic = new Dictionary<int, GameCharacterController[]>();
        crewLockControlDic = new Dictionary<int, CrewGroundControl>();
        initCharacter();

        if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            pluginManager.LogEvent("First_Time_Flow_6_Select_Crew_Scene_Start");
        }
        else
        {
            pluginManager.LogEvent("Select_Crew_Scene_Start_After_1st_Time_Flow");
        }
    }

    /// <summary>
    /// Removes the three listeners added in OnRegister and destroys the random-animation component
    /// that initCharacter attached.
    /// </summary>
    protected override void OnUnRegister()
    {
        base.OnUnRegister();
        nameButtonSignal.RemoveListener(OnButtonClick);
        TallenorSignals.DragGestureSignal.RemoveListener(ProcessDragGesture);
        gameData.endSceneSignal.RemoveListener(clearCrewInfo);

        if (animRandomControl != null)
        {
            Destroy(animRandomControl);
            animRandomControl = null;
        }
    }


    /// <summary>
    /// Creates the main character through dressController and stands it in front of
    /// CharacterCamera, at the camera's x, y 0.01 and z characterDistance. It then attaches the
    /// RandomControlControl that SelectCrewCameraAnim asks to ShowPose.
    /// </summary>
    private void initCharacter()
    {
        characterController = dressController.CreateMainCharacter(true);
        mCharacterTrans = dressController.mCharacterTrans;
        mCharacterTrans.localScale = Vector3.one;

        float ScreenWidth = GetSceneSize(CharacterCamera.GetComponent<Camera>(), characterDistance).x;
        float clothPan = CharacterCamera.transform.position.x + ScreenWidth * 3.5f / 10f;
        mCharacterTrans.position = new Vector3(CharacterCamera.transform.position.x, 0.01f, characterDistance);
        Animator anim = mCharacterTrans.GetComponent<Animator>();
        anim.runtimeAnimatorController = targetAnimController;
        characterController.MakeCharacterFaceToCamera(CharacterCamera.transform);

        animRandomControl = mCharacterTrans.gameObject.AddComponent<RandomControlControl>();
        animRandomControl.mAnimator = anim;
        animRandomControl.CanRandomAnim = true;
    }

    /// <summary>
    /// Runs once every group exists. It applies the saved skin ids to the current group's two roles
    /// and converts them to bar indices for the bars; for example, saved [2, 5] gives left bar 1
    /// and right bar 2.
    /// </summary>
    private void InitCameraAndSelectdCrew()
    {
        SetCameraPosX(recordStateModel.curCrewGroupIndex);

        curCrewsControl = CrewsDic[mCurIndex];
        // A group with fewer than two roles has no left/right pair. Clearing curCrewsControl here
        // makes Select keep the saved colours and the colour buttons do nothing on that group.
        if (curCrewsControl.Length < 2)
        {
            curCrewsControl = null;
            return;
        }
        GameCrewRoleController pCrewController;
        pCrewController = curCrewsControl[0].gameObject.AddComponent<GameCrewRoleController>();
        pCrewController.SetSkinColor(recordStateModel.curCrewSkinColorIndex[0]);
        pCrewController = curCrewsControl[1].gameObject.AddComponent<GameCrewRoleController>();
        pCrewController.SetSkinColor(recordStateModel.curCrewSkinColorIndex[1]);

        CharacterColorControl colorControl = curCrewsControl[0].gameObject.GetComponent<CharacterColorControl>();
        int colorIndex = realIdToIndex(recordStateModel.curCrewSkinColorIndex[0]);
        colorControl.ColorIndex = colorIndex;
        skinbarLeft.SetColorType(colorIndex);
        colorControl.RecordColors();

        CharacterColorControl colorControl2 = curCrewsControl[1].gameObject.GetComponent<CharacterColorControl>();
        colorIndex = realIdToIndex(recordStateModel.curCrewSkinColorIndex[1]);
        colorControl2.ColorIndex = colorIndex;
        colorControl2.RecordColors();
        skinbarRight.SetColorType(colorIndex);
    }


    /// <summary>
    /// Handler for endSceneSignal. It clears the dress state of every crew role, removes each one
    /// from dressController, then nulls CrewsDic so a later call returns at once. Finally it makes
    /// the main character current again.
    /// </summary>
    private void clearCrewInfo(GameSceneID id)
    {
        if (CrewsDic == null)
        {
            return;
        }

        foreach (GameCharacterController[] _charactorControllerArray in CrewsDic.Values)
        {
            foreach (GameCharacterController _charactorController in _charactorControllerArray)
            {
                _charactorController.ClearDressupStatusRef();
                dressController.RemoveCharacterController(_charactorController.selfCharacterName);
            }
        }
        CrewsDic.Clear();
        CrewsDic = null;
        dressController.mCurCharacterController = characterController;
    }

    /// <summary>
    /// Swaps to the looping map music and clears the first-entry flag before starting crew
    /// creation.
    /// </summary>
    protected override void Start()
    {
        this.soundManager.StopSoundLayer(SoundLayer.Music);
        this.soundManager.PlaySound(CustomSoundMapping.Map.MapBgMusic, SoundLayer.Music, true);
        base.Start();

        if (this.recordStateModel.firstEnterScene(GameSceneID.SelectCrew))
        {
            this.recordStateModel.SetFirstEnteredScene(GameSceneID.SelectCrew, false);
        }

        StartCoroutine(CreateAllCrew());
    }

    private void OnButtonClick(string btnName)
    {
        switch (btnName)
        {
            case "LeftBtn":
                // Clamped at 0, so pressing Left on the first group starts no animation.
                int lindex = Mathf.Max(0, mCurIndex - 1);
                if (mCurIndex != lindex)
                {
                    mCurIndex = lindex;
                    StartCoroutine(SelectCrewCameraAnim());
                }
                break;
            case "RightBtn":
                // Clamped at the last group, so Right on the last group does nothing.
                int rindex = Mathf.Min(mCrewGroundCount - 1, mCurIndex + 1);
                if (mCurIndex != rindex)
                {
                    mCurIndex = rindex;
                    StartCoroutine(SelectCrewCameraAnim());
                }
                break;
            case "Select":
                // Select is ignored on a locked group. Otherwise it saves both roles' bar indices
                // converted back to ids, saves the group index, and loads Show once the guide is
                // over or MainScene before that.
                if (!crewLockControlDic[mCurIndex].IsUnLocked)
                {
                    return;
                }
                // A group without a left/right pair keeps the saved skin colours.
                if (curCrewsControl != null)
                {
                    List<int> colorcontrl = new List<int>();
                    colorcontrl.Add(indexTorealId(curCrewsControl[0].GetComponent<CharacterColorControl>().ColorIndex));
                    colorcontrl.Add(indexTorealId(curCrewsControl[1].GetComponent<CharacterColorControl>().ColorIndex));
                    recordStateModel.curCrewSkinColorIndex = colorcontrl;
                }
                recordStateModel.curCrewGroupIndex = mCurIndex;
                if (gameData.isGuideOver(recordStateModel.curGuideIndex))
                {
                    this.loadLevelSignal.Dispatch(GameSceneID.Show);
                }
                else
                {
                    this.loadLevelSignal.Dispatch(GameSceneID.MainScene);
                }
                break;
            // Each colour button maps to (side, bar index): _L is side 0, _R is side 1, and
            // color1..color3 are indices 0..2.
            case "color1_L":
                OnColorBtnClick(0, 0);
                break;
            case "color2_L":
                OnColorBtnClick(0, 1);
                break;
            case "color3_L":
                OnColorBtnClick(0, 2);
                break;
            case "color1_R":
                OnColorBtnClick(1, 0);
                break;
            case "color2_R":
                OnColorBtnClick(1, 1);
                break;
            case "color3_R":
                OnColorBtnClick(1, 2);
                break;
        }
    }

    /// <summary>
    /// Touch stays disabled while groups are built. The CreateCrews coroutines run side by side and
    /// can finish in any order, which is why results are keyed by group index.
    /// </summary>
    private IEnumerator CreateAllCrew()
    {
        float starttime = Time.realtimeSinceStartup;
        mainCtrl.SetTouchEnable(false);
        mCrewGroundCount = gameData.crewGroupsList.Count;

        for (int i = 0; i < mCrewGroundCount; i++)
        {
            StartCoroutine(CreateCrews(i));
        }

        // Polls each frame until every CreateCrews has added its group.
        while (CrewsDic.Count < mCrewGroundCount)
        {
            yield return new WaitForEndOfFrame();
        }

        mSelectCrewSignal.Dispatch(recordStateModel.curCrewGroupIndex);
        InitPageBar();

        yield return new WaitForEndOfFrame();

        InitCameraAndSelectdCrew();
        UpdatePageSelectPos(mCurIndex, true);
        UpdateSlectBtn();
        mainCtrl.SetTouchEnable(true);
        delayLoadLevelSignal.Dispatch(false);

        // Logs the seconds the whole creation took.
        Debug.LogWarning("open time ----------" + (Time.realtimeSinceStartup-starttime));
    }

    /// <summary>
    /// barindex 0 targets the left role and skinbarLeft, 1 the right. The bar index is stored on
    /// the colour control, while the skin itself is set from the converted id; for example,
    /// color3_R gives (1, 2), which becomes skin id 5.
    /// </summary>
    private void OnColorBtnClick(int barindex, int colorIndex)
    {
        if (curCrewsControl == null)
        {
            return;
        }
        SkinColorBarControl skinbar = barindex == 0 ? skinbarLeft : skinbarRight;
        CharacterColorControl colorControl = curCrewsControl[barindex].gameObject.GetComponent<CharacterColorControl>();
        colorControl.ColorIndex = colorIndex;
        skinbar.SetColorType(colorIndex);

        GameCrewRoleController pCrewController;
        pCrewController = curCrewsControl[barindex].gameObject.AddComponent<GameCrewRoleController>();
        int _idx = indexTorealId(colorIndex);
        pCrewController.SetSkinColor(_idx);
        colorControl.RecordColors();
    }


    /// <summary>
    /// Maps a bar index to a saved skin id: 0→0, 1→2, 2→5, and anything else to 0.
    /// </summary>
    public int indexTorealId(int id)
    {
        int colorIndex = 0;
        switch (id)
        {
            case 0://first
                colorIndex = 0;
                break;
            case 1://second
                colorIndex = 2;
                break;

            case 2://third
                colorIndex = 5;
                break;
        }
        return colorIndex;
    }

    /// <summary>
    /// Inverse of indexTorealId: 0→0, 2→1, 5→2, and any other id to 0, so ids 0, 2 and 5 survive a
    /// round trip.
    /// </summary>
    public int realIdToIndex(int id)
    {
        int idx = 0;
        switch (id)
        {
            case 0://first
                idx = 0;
                break;
            case 2://second
                idx = 1;
                break;

            case 5://third
                idx = 2;
                break;
            default:
                idx = 0;
                break;
        }
        return idx;
    }

    /// <summary>
    /// Uses the existing child "page0" as a template and clones it once for each further group,
    /// naming the clones page1, page2 and so on. As a result pageitems[i] is group i's marker.
    /// </summary>
    private void InitPageBar()
    {
        if (pageitems == null)
        {
            pageitems = new List<GameObject>();
        }

        GameObject firstItem = pages.transform.FindChild("page0").gameObject;
        pageitems.Add(firstItem);
        for (int i = 1; i < mCrewGroundCount; ++i)
        {
            GameObject item = GameObject.Instantiate(firstItem);
            item.transform.SetParent(pages.transform);
            item.name = "page" + i;
            pageitems.Add(item);
        }
    }

    private List<GameObject> pageitems;
    /// <summary>
    /// Moves the selection marker onto the group's page item; an index with no item is ignored.
    /// </summary>
    private void UpdatePageSelectPos(int itemindex, bool showFlurry = true)
    {
        if (pageitems == null || pageitems.Count <= itemindex)
        {
            return;
        }
        pageSelect.transform.position = pageitems[itemindex].transform.position;
    }
    /// <summary>
    /// A locked group shows selectBtnState[1] and disables the select button; an unlocked one shows
    /// [0] and enables it. Each lock item also calls this through refeshStateCallBack when its
    /// state refreshes, and the guards cover groups not yet created.
    /// </summary>
    private  void UpdateSelectBtn()
    {
        if (crewLockControlDic == null || mCurIndex >= crewLockControlDic.Count)
        {
            return;
        }
        CrewGroundControl lockcontrol =  crewLockControlDic[mCurIndex];
        if (lockcontrol == null)
        {
            return;
        }
        if (!lockcontrol.IsUnLocked)
        {
            mSelectBtn.gameObject.GetComponent<Image>().sprite = selectBtnState[1];
            mSelectBtn.enabled = false;
        }
        else
        {
            mSelectBtn.gameObject.GetComponent<Image>().sprite = selectBtnState[0];
            mSelectBtn.enabled = true;
        }
    }

    /// <summary>
    /// Both arrows start with object [0] shown and [1] hidden. On the first group the left arrow
    /// swaps to [1], and on the last group the right arrow does. The select button is refreshed as
    /// well.
    /// </summary>
    private void UpdateSlectBtn()
    {
        leftbtn[0].SetActive(true);
        leftbtn[1].SetActive(false);

        rightbtn[0].SetActive(true);
        rightbtn[1].SetActive(false);

        if (mCurIndex <= 0)
        {
            leftbtn[0].SetActive(false);
            leftbtn[1].SetActive(true);
            rightbtn[1].SetActive(false);
        }
        if (mCurIndex >= mCrewGroundCount - 1)
        {
            leftbtn[1].SetActive(false);
            rightbtn[0].SetActive(false);
            rightbtn[1].SetActive(true);
        }
        UpdateSelectBtn();
    }

    /// <summary>
    /// Group i sits at x = -i * screenwidthInGolbal / 2.9; for example, with width 5.8, group 2 is
    /// at -4.
    /// </summary>
    private float crewPos(int index)
    {
        return  -index * screenwidthInGolbal / ScreenRatio;
    }
    /// <summary>
    /// Updates the marker and arrows at once, then tweens the camera root to the group's x over 0.5
    /// s with quadratic ease in-out. It keeps touch off for the same 0.5 s, then refreshes the
    /// colour bars for the new group.
    /// </summary>
    private IEnumerator SelectCrewCameraAnim(bool showflurry = true)
    {
        mainCtrl.SetTouchEnable(false);
        UpdatePageSelectPos(mCurIndex, showflurry);
        UpdateSlectBtn();

        float posx = crewPos(mCurIndex);
        LeanTween.moveX(CameraRoot.gameObject, posx, 0.5f).setEase(LeanTweenType.easeInOutQuad);
        mSelectCrewSignal.Dispatch(mCurIndex);
        animRandomControl.ShowPose();
        yield return new WaitForSeconds(0.5f);
        mainCtrl.SetTouchEnable(true);
        UpdateColorBar();
    }
    /// <summary>
    /// Points curCrewsControl at the new group and shows each role's current bar index. A group
    /// with fewer than two roles clears it, as InitCameraAndSelectdCrew does.
    /// </summary>
    private void UpdateColorBar()
    {
        curCrewsControl = CrewsDic[mCurIndex];
        if (curCrewsControl.Length < 2)
        {
            curCrewsControl = null;
            return;
        }
        CharacterColorControl cController = curCrewsControl[0].gameObject.GetComponent<CharacterColorControl>();
        skinbarLeft.SetColorType(cController.ColorIndex);

        CharacterColorControl cController2 = curCrewsControl[1].gameObject.GetComponent<CharacterColorControl>();
        skinbarRight.SetColorType(cController2.ColorIndex);
    }



    /// <summary>
    /// Builds group index: an empty root "Crew{index}" at crewPos x and depth mDistance, a lock
    /// item under mCrewLockPanel, and one character per role parented at the root's origin. Each
    /// character is dressed in that role's clothes, and girls get the tallenor type and the girl
    /// animator.
    /// </summary>
    private IEnumerator CreateCrews(int index)
    {
        List<CrewRoleData> pCrewRoles = gameData.crewGroupsList[index];
        GameCharacterController[] crewCharacterControl = new GameCharacterController[pCrewRoles.Count];
        string ground = "Crew" + index;
        GameObject crewGround = new GameObject(ground);
        float crewX = crewPos(index);
        crewGround.transform.position = new Vector3(crewX, 0, mDistance);

        GameObject crewLock = Resources.Load<GameObject>("SelectCrew/CrewLockItem");
        crewLock = GameObject.Instantiate(crewLock) as GameObject;
        crewLock.transform.SetParent(mCrewLockPanel.transform);

        for (int i = 0; i < pCrewRoles.Count; i++)
        {

            DressPersonType type = DressPersonType.none;
            type = pCrewRoles[i].isGirl ? DressPersonType.tallenor : DressPersonType.boy;
            crewCharacterControl[i] = dressController.CreateNewCharaterTrans(ground + "_TempRole_" + (i + 1), type);
            crewCharacterControl[i].transform.parent.SetParent(crewGround.transform);
            crewCharacterControl[i].transform.parent.localPosition = Vector3.zero;

            string[] pAssetsArray = pCrewRoles[i].allCloths.ToArray();
            for (int j = 0; j < pAssetsArray.Length; j++)
            {
                crewCharacterControl[i].RequestNewClothByDesign(pAssetsArray[j], false);
            }

            GameCrewRoleController pCrewController = crewCharacterControl[i].gameObject.AddComponent<GameCrewRoleController>();
            Animator anim = crewCharacterControl[i].GetComponent<Animator>();
            if (type == DressPersonType.tallenor)
            {
                anim.runtimeAnimatorController = mGirlAnimController;
            }
            else
            {
                anim.runtimeAnimatorController = mBoyAnimController;
            }

            // Waits two frames before setting the facing bool: the first role gets Left and every
            // later role gets Right.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            if (i == 0)
            {
                anim.SetBool("Left", true);
            }
            else
            {
                anim.SetBool("Right", true);
            }

            // The colour control records the group, the role's position and its stored bar index,
            // while the skin is set from the matching id.
            CharacterColorControl colorcontrol = crewCharacterControl[i].gameObject.AddComponent<CharacterColorControl>();
            colorcontrol.GroundIndex = index;
            colorcontrol.directionIndex = i;
            colorcontrol.ColorIndex = pCrewRoles[i].colorIndex;
            pAssetsArray = pCrewRoles[i].allMakeupTools.ToArray();
            for (int j = 0; j < pAssetsArray.Length; j++)
            {
                pCrewController.SetMakeupData(pAssetsArray[j]);
            }

            int colorindex = indexTorealId(pCrewRoles[i].colorIndex);

            pCrewController.SetSkinColor(colorindex);
            yield return new WaitForEndOfFrame();
            colorcontrol.init();
        }

        CrewGroundControl lockcontrl = crewLock.GetComponent<CrewGroundControl>();
        lockcontrl.flowTransform = crewGround.transform;
        lockcontrl.crewName = ground;
        // The group's lock state comes from its first role only: if that role is not locked, the
        // group is never locked.
        lockcontrl.isNeverLock = !pCrewRoles[0].isLock;
        lockcontrl.crewIndex = index;
        lockcontrl.refeshStateCallBack += UpdateSelectBtn;
        lockcontrl.Init();

        // Adding to CrewsDic is the last step, so CreateAllCrew only proceeds once the whole group
        // is built.
        CrewsDic.Add(index, crewCharacterControl);
        crewLockControlDic.Add(index, lockcontrl);
        // Makes the main character dressController's current one again after this group's roles
        // are created.
        dressController.mCurCharacterController = characterController;
    }

    /// <summary>
    /// Captured when a drag starts, so a drag that began on UI leaves the camera alone for its
    /// whole length.
    /// </summary>
    bool isUGUITouched;
    /// <summary>
    /// Drags are ignored until the scene transition has finished.
    /// </summary>
    private void ProcessDragGesture(DragGesture pDragGesture)
    {
        if (!mainCtrl.SceneTranstionFinished) return;

        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                isUGUITouched = mainCtrl.IsUGUITouched;
                break;
            case ContinuousGesturePhase.Updated:
                if (!isUGUITouched)
                {
                    // Moves the camera by drag delta × deltaTime × 0.15; for example, a 100 px
                    // delta at 0.02 s moves it 0.3 units.
                    CameraRoot.position += Vector3.right * pDragGesture.DeltaMove.x * Time.deltaTime * 0.15f;
                }

                int index = GetIndexByCameraPos(CameraRoot.position.x);
                if (mCurIndex != index)
                {
                    mCurIndex = index;
                    UpdatePageSelectPos(mCurIndex);
                    mSelectCrewSignal.Dispatch(mCurIndex);
                    UpdateColorBar();
                    UpdateSlectBtn();
                }
                break;
            case ContinuousGesturePhase.Ended:
                if (!isUGUITouched)
                {
                    // On release the camera eases onto the nearest group's x.
                    StartCoroutine(SelectCrewCameraAnim(false));
                }
                break;
        }
    }

    private void SetCameraPosX(int index)
    {
        Vector3 pos = CameraRoot.position;
        pos.x = crewPos(index);
        CameraRoot.position = pos;
    }

    /// <summary>
    /// x ≥ 0 gives group 0. Otherwise it finds the first gap between crewPos(i) and crewPos(i+1)
    /// that contains x and returns the nearer end, and anything past the last group returns the
    /// last index. For example, with spacing 2, x = -2.6 lies between -2 and -4 at distances 0.6
    /// and 1.4, so it returns 1.
    /// </summary>
    private int GetIndexByCameraPos(float posX)
    {
        if (posX >= 0)
        {
            return 0;
        }

        for (int i = 0; i < (mCrewGroundCount-1); i++)
        {
            float _next = crewPos(i+1);
            if (posX >= _next)
            {
                float _cur = crewPos(i);
                return Mathf.Abs(_next - posX) < Mathf.Abs(_cur - posX) ? i + 1 : i;
            }

        }


        return (mCrewGroundCount-1);
    }

    /// <summary>
    /// Projects world (0,0,z) to find its screen depth, then unprojects the bottom-left and
    /// top-right screen corners at that depth; Width is their x distance. Only x is used by the
    /// callers here.
    /// </summary>
    private Vector2 GetSceneSize(Camera camera, float z)
    {
        Vector3 BL = camera.WorldToScreenPoint(new Vector3(0, 0, z));
        Vector3 BL_S = new Vector3(0, 0, BL.z);
        Vector3 BL_I = camera.ScreenToWorldPoint(BL_S);

        Vector3 TR = new Vector3(Screen.width, Screen.height, BL.z);
        Vector3 TR_I = camera.ScreenToWorldPoint(TR);

        float Width = Mathf.Abs(BL_I.x - TR_I.x);
        float Height = Mathf.Abs(BL_S.y - TR_I.y);

        return new Vector2(Width, Height);
    }

}
