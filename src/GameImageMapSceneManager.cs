/*
 * Runs the map screen. Start sets up music, the star bar, the rank and fan labels and the avatar,
 * then launches MapEnterMove. That coroutine waits for the scene transition to finish, slides the
 * map, lights a star for each scene recorded in gameData.sceneIdList and clears that list. It may
 * also fly a captured screenshot into videoTarget, and only then enables the level buttons and
 * dragging. Dragging, button touches and back-button events all depend on mainCtrl.isCanDrag,
 * which is switched off while animations or level loads run. Listeners added in OnRegister are
 * removed in OnUnRegister.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using strange.extensions.context.api;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class GameImageMapSceneManager : GameView
{
    public Transform mFingerGestureTrans;
    public Camera uiCamera;
    public GameObject phone;
    public Transform UIMapMiddleTrans;
    public Transform archor;
    public GameObject videoImage;
    public Transform buttonParent;
    private bool isCanDrag = false;
    /// <summary>
    /// Set by InitFingerGensture from the UI canvas width.
    /// </summary>
    int maxWidth;
    /// <summary>
    /// Horizontal position of mFingerGestureTrans recorded when a drag starts.
    /// </summary>
    float StartX = 0;
    /// <summary>
    /// Last value passed to SetButtonState, so a drag disables the buttons once rather than on
    /// every update.
    /// </summary>
    bool buttonState = false;
    GameObject pObj;

    //Star
    public Image starProcessImage;
    public Text starText;
    public GameObject[] mapStar;
    public Transform createPos;
    public Transform videoPos;
    public Transform targetPos;
    public Transform videoTarget;

    /// <summary>
    /// Position of moveParent captured in Start; its x is the centre of the map's horizontal range.
    /// </summary>
    Vector3 recordPos = Vector3.zero;
    Vector3 startPos = Vector3.zero;

    float Speed = .6f;
    GameObject star;
    GameObject video;
    string starStr;

    //Rank And Fans
    public Image playerIcon;
    public Text fansText;
    public Text rankText;
    public Sprite phoneHead;
    Sprite oriPhoneHead;
    /// <summary>
    /// Horizontal gap between imageTopLeft and topLeft. Only its absolute value is used, as the
    /// half-width of the range the map may move in.
    /// </summary>
    float dis;

    public GameObject topLeft;
    public GameObject imageTopLeft;
    public GameObject moveParent;
    public GameObject starEnoughPar;

    private GameSceneID mCurSceneId = GameSceneID.Map;

    [Inject]
    public GameMainController mainCtrl { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }


    [Inject]
    public CanClickButtonSignal canClickButtonSignal { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public GameLoadLevelSignal loadlevelSignal { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    [Inject]
    public GameMainController gameMainController { get; set; }

    [Inject]
    public GameLoadMyStatusSignal loadMyStatusSignal { get; set; }

    [Inject]
    public MapStarFlyFinishSignal starFinish { get; set; }

    string pId;

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public CloseRankAndVideoSignal closeRankAndVideoSignal { get; set; }

    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }

    /// <summary>
    /// When true, SetMaxStar forces a 3-star cap with a full bar, and AddStarCount skips the
    /// star-enough panel.
    /// </summary>
    private bool mIsUnlocked;

    public Animation starAnima;

    public GameObject mHomeBtnMaskObj;

    private float mLerpPosX;

    /// <summary>
    /// Each listener added here must be removed in OnUnRegister, or a destroyed view would keep
    /// receiving signals.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();
        TallenorSignals.DragGestureSignal.AddListener(ProcessDragGesture);
        starFinish.AddListener(AddStarCount);
        nameButtonSignal.AddListener(ProcessBackButtonEvent);
    }

    protected override void OnUnRegister()
    {
        TallenorSignals.DragGestureSignal.RemoveListener(ProcessDragGesture);
        starFinish.RemoveListener(AddStarCount);
        nameButtonSignal.RemoveListener(ProcessBackButtonEvent);
        if (pObj != null)
        {
            Destroy(pObj);
        }
        base.OnUnRegister();
    }

    /// <summary>
    /// Recomputes the rank from the fan count before refreshing both labels, so the rank label
    /// shows the new value.
    /// </summary>
    private void rankAttenuation()
    {
        ChangeRank();

        fansText.text = recordStateModel.fansValue.ToString();
        rankText.text = recordStateModel.rankValue.ToString();
    }

    /// <summary>
    /// Resolves the avatar's persistent-storage path and waits on the plugin download, which
    /// reports back through ProcessImageDownloadFinished.
    /// </summary>
    IEnumerator setPlayerIcon()
    {
        string pImagePath = pluginManager.GetTexturePersistentDataPath(pluginManager.characterAvatarImagePath);
        yield return StartCoroutine(pluginManager.ProcessDownloadImage(pImagePath, ProcessImageDownloadFinished));
    }

    void ProcessImageDownloadFinished(Texture2D pTex)
    {
        // A null texture leaves the current icon in place. Vector2.zero puts the sprite pivot at
        // its bottom-left corner.
        if (pTex != null)
        {
            playerIcon.sprite = Sprite.Create(pTex, new Rect(0, 0, pTex.width, pTex.height), Vector2.zero);
        }
    }

    void Start()
    {

        soundManager.StopSoundLayer(SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.MapBgMusic, SoundLayer.Music, true);
        recordPos = moveParent.transform.position;

        // The sign depends on which object is further left, so later uses wrap it in Mathf.Abs.
        dis = imageTopLeft.transform.position.x - topLeft.transform.position.x;

        SetButtonState(false);
        mainCtrl.isCanDrag = false;

        InitFingerGensture();

        // Parks the map at the left end of its range, where MapEnterMove's tween starts.
        UIMapMiddleTrans.position = new Vector3(recordPos.x - Mathf.Abs(dis), 0, 0);
        oriPhoneHead = phone.GetComponent<Image>().sprite;

        // sceneIdList is emptied at the end of MapEnterMove, so an empty list reseeds the bar from
        // currentStar. The cap uses maxStar as it stands before SetMaxStar recomputes it below.
        if (gameData.sceneIdList.Count == 0)
        {
            gameData.lastStarCount = recordStateModel.currentStar;
            if (gameData.lastStarCount >= recordStateModel.maxStar)
            {
                gameData.lastStarCount = recordStateModel.maxStar;
            }
        }

        // Closes a gift modal left open from an earlier screen, found by its instantiated-clone
        // name.
        GameObject gift = UnityEngine.GameObject.Find("Gift(Clone)");
        if (gift != null)
        {
            gift.GetComponent<AppModalView>().Close();
        }

        SetMaxStar();
        ChangeRank();
        StartCoroutine(setPlayerIcon());
        fansText.text = recordStateModel.fansValue.ToString();
        rankText.text = recordStateModel.rankValue.ToString();

        StartCoroutine("MapEnterMove");
    }

    void Update()
    {
        if (mainCtrl.isCanDrag && mainCtrl.ShowRateUs())
        {
        }

    }

    /// <summary>
    /// showTimes of 1 caps the bar at 1 star; any other value caps it at 3. The count is clamped
    /// only when the cap exceeds 1. Example: lastStarCount 2, maxStar 3 gives a fill of 0.667 and
    /// the text "2 / 3".
    /// </summary>
    void SetMaxStar()
    {
        switch (recordStateModel.showTimes)
        {
            case 1:
                recordStateModel.maxStar = 1;
                break;
            default:
                recordStateModel.maxStar = 3;
                break;

        }
        if (mIsUnlocked)
        {
            recordStateModel.maxStar = 3;
            gameData.lastStarCount = recordStateModel.maxStar;
        }

        if (gameData.lastStarCount >= recordStateModel.maxStar && recordStateModel.maxStar > 1)
        {
            gameData.lastStarCount = recordStateModel.maxStar;
        }
        // The 1F factor forces float division; plain ints would give 2 / 3 = 0.
        starProcessImage.fillAmount = gameData.lastStarCount * 1F / (recordStateModel.maxStar);
        starStr = gameData.lastStarCount.ToString() + " / " + recordStateModel.maxStar.ToString();
        starText.text = starStr;
        if (gameData.isEnteredShow)
        {
            gameData.isEnteredShow = false;
        }
    }

    /// <summary>
    /// Runs on MapStarFlyFinishSignal after a star reaches the bar, which counts it; restarting the animation lets
    /// back-to-back stars each replay it from the start.
    /// </summary>
    void AddStarCount()
    {
        if (starAnima.isPlaying)
            starAnima.Stop();

        starAnima.Play();
        gameData.lastStarCount++;

        // With maxStar 3, the step from 2 to 3 shows starEnoughPar. A further star gives 4, which
        // fails the equality test and is clamped back to 3, so the panel appears only on the star
        // that lands exactly on the cap.
        if (gameData.lastStarCount >= recordStateModel.maxStar && recordStateModel.maxStar > 1)
        {
            if (!mIsUnlocked && gameData.lastStarCount == recordStateModel.maxStar)
            {
                starEnoughPar.SetActive(true);
            }
            gameData.lastStarCount = recordStateModel.maxStar;
        }
        starProcessImage.fillAmount = gameData.lastStarCount * 1F / (recordStateModel.maxStar);
        starStr = gameData.lastStarCount.ToString() + " / " + recordStateModel.maxStar.ToString();
        starText.text = starStr;
    }

    /// <summary>
    /// Needs a child named "Canvas - UI" under uiCamera; FindChild returns null otherwise, and
    /// GetComponent then throws. The float width is cast to int before halving, so the division is
    /// integer. Example: width 1334 gives 1024 - 667 = 357.
    /// </summary>
    private void InitFingerGensture()
    {
        maxWidth = 1024 - (int)uiCamera.transform.FindChild("Canvas - UI").GetComponent<RectTransform>().GetWidth() / 2;
    }

    IEnumerator MapEnterMove()
    {

        // Polls once per frame until the controller reports the transition finished, so the slide
        // is not hidden behind it.
        while (!mainCtrl.SceneTranstionFinished)
        {
            yield return new WaitForEndOfFrame();
        }
        UIMapMiddleTrans.transform.position = new Vector3(recordPos.x - Mathf.Abs(dis), 0, 0);
        // Slides the map from the left to the right end of its range, 2 × |dis|, over 2.5 seconds.
        LeanTween.moveX(UIMapMiddleTrans.gameObject, recordPos.x + Mathf.Abs(dis), 2.5f);

        // Each mapStar index belongs to one scene. The first five light together, Dress one second
        // later and Clinic one second after that. The extra wait after Clinic runs only if Clinic
        // was visited.
        if (gameData.sceneIdList.Contains(GameSceneID.Gym))
        {
            mapStar[0].SetActive(true);
        }
        if (gameData.sceneIdList.Contains(GameSceneID.Spa))
        {
            mapStar[1].SetActive(true);
        }
        if (gameData.sceneIdList.Contains(GameSceneID.MakeUp))
        {
            mapStar[2].SetActive(true);
        }
        if (gameData.sceneIdList.Contains(GameSceneID.HairSalon))
        {
            mapStar[3].SetActive(true);
        }
        if (gameData.sceneIdList.Contains(GameSceneID.Restaurant))
        {
            mapStar[4].SetActive(true);
        }
        yield return new WaitForSeconds(1f);

        if (gameData.sceneIdList.Contains(GameSceneID.Dress))
        {
            mapStar[5].SetActive(true);
        }
        yield return new WaitForSeconds(1f);

        if (gameData.sceneIdList.Contains(GameSceneID.Clinic))
        {
            mapStar[6].SetActive(true);
            yield return new WaitForSeconds(1f);
        }

        // Clearing the list keeps these stars from relighting and makes the next Start reseed the
        // star count.
        gameData.sceneIdList = new List<GameSceneID>();

        // Plays only when a screen capture is pending. The capture appears at a fixed offset under
        // videoPos, holds for 0.5 seconds, then shrinks, tilts and flies into videoTarget over 1
        // second.
        if (pluginManager.TempScreenCaptureTexture != null)
        {
            Debug.Log("!null");

            soundManager.PlaySound(CustomSoundMapping.Map.ClickStarFlyToMapButton, SoundLayer.Main, false);

            video = Instantiate(videoImage) as GameObject;
            video.GetComponent<RawImage>().texture = pluginManager.TempScreenCaptureTexture;
            video.transform.SetParent(videoPos);
            video.transform.localScale = Vector3.one;
            video.GetComponent<RectTransform>().anchoredPosition3D = new Vector3(-46.4f, 75.2f, 0f);

            soundManager.PlaySound(CustomSoundMapping.Map.CommonScreenShot, SoundLayer.Main, false);

            yield return new WaitForSeconds(0.5f);

            LeanTween.move(video, videoTarget.position, 1f);
            LeanTween.rotateZ(video, 30, 1f);
            LeanTween.scale(video, Vector3.one * 0.2f, 1f);

            yield return new WaitForSeconds(1f);
            // Nulling the texture keeps the capture from replaying on the next map visit.
            // videoTarget then pulses to 1.2 and back.
            pluginManager.TempScreenCaptureTexture = null;
            Destroy(video);
            LeanTween.scale(videoTarget.gameObject, Vector3.one * 1.2f, 0.5f);
            yield return new WaitForSeconds(0.5f);
            LeanTween.scale(videoTarget.gameObject, Vector3.one, 0.5f);
        }

        // Input is unlocked only here, after every entry animation has finished.
        canClickButtonSignal.Dispatch();
        SetButtonState(true);
        mainCtrl.isCanDrag = true;
    }

    /// <summary>
    /// Moves the map by DeltaMove.x × deltaTime × Speed, clamped to recordPos.x ± |dis|. Example:
    /// recordPos.x 0 and |dis| 5 give a range of [-5, 5]. A delta of 300 at deltaTime 0.02 moves
    /// 300 × 0.02 × 0.6 = 3.6 units. Buttons are disabled while the drag moves, then re-enabled
    /// with reset scales when it ends.
    /// </summary>
    void ProcessDragGesture(DragGesture pDragGesture)
    {
        if (!mainCtrl.isCanDrag)
            return;

        switch (pDragGesture.Phase)
        {
            case ContinuousGesturePhase.Started:
                StartX = mFingerGestureTrans.position.x;
                break;
            case ContinuousGesturePhase.Updated:
                if (buttonState)
                {
                    SetButtonState(false);
                }

                mLerpPosX = mFingerGestureTrans.transform.position.x + pDragGesture.DeltaMove.x * Time.deltaTime * Speed;
                mLerpPosX = Mathf.Clamp(mLerpPosX, (recordPos.x - Mathf.Abs(dis)), (recordPos.x + Mathf.Abs(dis)));
                mFingerGestureTrans.position = new Vector3(mLerpPosX, mFingerGestureTrans.position.y, mFingerGestureTrans.position.z);

                break;
            case ContinuousGesturePhase.Ended:
                SetButtonState(true);
                ReSetButtonScale();
                break;
        }
    }

    /// <summary>
    /// Re-enables dragging and buttons after the given delay in seconds.
    /// </summary>
    IEnumerator ReSetButtonState(float time)
    {
        yield return new WaitForSeconds(time);
        mainCtrl.isCanDrag = true;
        SetButtonState(true);
    }

    /// <summary>
    /// Looks up the button views under buttonParent on every call, so buttons added later are
    /// included.
    /// </summary>
    void SetButtonState(bool State)
    {
        buttonState = State;
        GameLoadLevelMapButtonView[] buttonChilds = buttonParent.GetComponentsInChildren<GameLoadLevelMapButtonView>();
        foreach (GameLoadLevelMapButtonView buttonChild in buttonChilds)
        {
            buttonChild.allowTouch = State;
        }
    }

    /// <summary>
    /// Restores every map button to unit scale, since a drag may leave a pressed button scaled.
    /// </summary>
    void ReSetButtonScale()
    {
        GameLoadLevelMapButtonView[] buttonChilds = buttonParent.GetComponentsInChildren<GameLoadLevelMapButtonView>();
        foreach (GameLoadLevelMapButtonView buttonChild in buttonChilds)
        {
            buttonChild.transform.localScale = Vector3.one;
        }
    }

    /// <summary>
    /// Locks dragging and buttons before starting the load, so no second scene can be chosen
    /// meanwhile.
    /// </summary>
    void GetSceneId(GameSceneID gameId)
    {
        mainCtrl.isCanDrag = false;
        SetButtonState(false);
        StartCoroutine(ControlLoadLevel(gameId));
    }

    /// <summary>
    /// For the listed scenes, createPos zooms to 1.5× toward a fixed per-scene position over 1.5
    /// seconds. Store and Home load at once and restore input. Every other id waits 2 seconds,
    /// letting the tween finish, and loads with input still locked.
    /// </summary>
    IEnumerator ControlLoadLevel(GameSceneID gameId)
    {
        switch (gameId)
        {
            case GameSceneID.Clinic:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(1173.4f, -152.4f), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Dress:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(737, 191), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Restaurant:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(162.8f, 47f), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Show:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(659.14f, -195.7f), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.HairSalon:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-327, 178), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Photo:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-330.7f, -192f), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.MakeUp:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-726, -80), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Spa:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-1163.5f, 194.3f), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
            case GameSceneID.Gym:
                LeanTween.move(createPos.GetComponent<RectTransform>(), new Vector3(-1181.8f, -194.3f), 1.5f);
                LeanTween.scale(createPos.gameObject, new Vector3(1.5f, 1.5f, 1.5f), 1.5f);
                break;
        }

        if (gameId == GameSceneID.Store || gameId == GameSceneID.Home)
        {
            loadlevelSignal.Dispatch(gameId);
            mainCtrl.isCanDrag = true;
            SetButtonState(true);
        }
        else
        {
            yield return new WaitForSeconds(2f);
            mainCtrl.isCanDrag = false;
            SetButtonState(false);
            loadlevelSignal.Dispatch(gameId);
        }
    }

    /// <summary>
    /// Walks the fan thresholds from the last index down. The first index n whose threshold the fan
    /// count meets gives rank = count - n. Example: 5 levels with a match at n = 3 give rank 2.
    /// With no match the rank is unchanged. A smaller new rank logs Rank_Reached_Up and a larger
    /// one logs Rank_Reached_Down.
    /// </summary>
    void ChangeRank()
    {
        int i = recordStateModel.rankValue;
        for (int n = gameData.getLevelCount() - 1; n >= 0; n--)
        {
            if (recordStateModel.fansValue >= gameData.getLevelNum(n))
            {
                recordStateModel.rankValue = gameData.getLevelCount() - n;
                break;
            }
        }
        string[] pParams = { "Rank", "Game_Duration", "Session_Number" };
        string[] pParamsValue = { recordStateModel.rankValue.ToString(), recordStateModel.totalTime.ToString(), recordStateModel.totalSessionNum.ToString() };

        if (recordStateModel.rankValue < i)
        {
            pluginManager.LogEvent("Rank_Reached_Up", pParams, pParamsValue);
        }
        else if (recordStateModel.rankValue > i)
        {
            pluginManager.LogEvent("Rank_Reached_Down", pParams, pParamsValue);
        }



        // lastRank follows the rank only when the star cap is above 1.
        if(recordStateModel.rankValue != recordStateModel.lastRank && recordStateModel.maxStar > 1)
        {
            recordStateModel.lastRank = recordStateModel.rankValue;
        }
    }

    /// <summary>
    /// Does nothing when no stars are earned and the cap is 3. Otherwise it clears the first-flow
    /// video flag once and locks dragging.
    /// </summary>
    void CloseRankAndVideo()
    {
        if (recordStateModel.currentStar == 0 && recordStateModel.maxStar == 3)
            return;
        if (gameData.isFristFlowOpenVideo)
        {
            gameData.isFristFlowOpenVideo = false;
            mainCtrl.isCanDrag = false;
        }
    }

    [Inject]
    public GamePlayerDressController dressController { get; set; }

    /// <summary>
    /// Latest name received by ProcessCharacterNameChangeEvent; saved only when HomeEditNameOk
    /// arrives.
    /// </summary>
    string curCharacterNameString = string.Empty;
    void ProcessCharacterNameChangeEvent(string pName)
    {
        curCharacterNameString = pName;
    }

    /// <summary>
    /// Ignored while dragging is locked, so presses during the entry animation or a level load are
    /// dropped.
    /// </summary>
    void ProcessBackButtonEvent(string pButtonName)
    {
        if (!mainCtrl.isCanDrag)
            return;
        switch (pButtonName)
        {
            case "MapBackButtonEvent":
                gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
                loadlevelSignal.Dispatch(GameSceneID.CoverPage);
                break;
            case "VideoExit":
                recordStateModel.isFirstFlow = false;
                break;
            case "HomeEditNameOk":
                // An empty name is not saved, so the stored character name stays unchanged.
                if (!string.IsNullOrEmpty(curCharacterNameString))
                {
                    pluginManager.LogEvent("Rank_PopUp_Use", "Completed", "NewName");

                    gameData.curCharacterName = curCharacterNameString;
                    recordStateModel.SetData(gameData.characterNameKey, gameData.curCharacterName);
                }
                break;
            case "HomeEditNameClose":
                break;
        }
    }
}
