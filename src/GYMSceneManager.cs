/*
 * Runs the gym scene from grade choice to result. After the grade picker and the description
 * panel, the jump game starts and OnLoop spawns one- or two-tap buttons at a grade-based interval
 * while the state is Start and the current sub-game allows it. Each hit raises combo and score and
 * awards stars. The star total hands play from jump to balance at 33 and from balance to rotate at
 * 66, and ends the run at 100. Pause, focus loss, the back key and leaving the scene all go
 * through gameState and Time.timeScale.
 */
using UnityEngine;
using TabTale;
using System.Collections;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

public class GYMSceneManager : GameSceneManagerBase {

	public RuntimeAnimatorController targetAnimatorController;
	private Animator charaterAnimator;

	/// <summary>
	/// This is None until the description panel closes, Start while playing, Stop while paused, and
	/// Over once finished or leaving. OnLoop only spawns buttons in Start.
	/// </summary>
	private GYMGameState gameState = GYMGameState.None;

	string dialogKey = string.Empty;

	[SerializeField]
	private GameObject CombooButPanel; //生成按钮组的panel

	[SerializeField]
	private GameObject CombooPanel;  //combo数值显示

	[SerializeField]
	private GameObject ScorePanel;  //分数数值显示

	[SerializeField]
	private GameObject PerfectPanel;  //perfect数值显示

	Text CombooNumText;

	Text ScoreNumText;

	Text PerfectNumText;

	public GameObject TopPanel;

	bool recordTouch;

	/// <summary>
	/// The percent threshold for two-tap buttons, set from the grade in selectGradeHandler.
	/// </summary>
	int DoubleButtonRatio;

	int goldScore; // 获得的星星总数 根据这个数量进行后续游戏

	/// <summary>
	/// The number of seconds OnLoop waits after each spawn, set from the grade.
	/// </summary>
	float delayTime;

	GYMJumpGame jumpGame;
	GYMBalanceGame balanceGame;
	GYMRotateGame rotateGame;

	public GameObject btnHome;

	public GameObject btnPause;

	GYMType curType;

	GameObject cameraAnimParent;

	public GameObject pausePanel;

	public GameObject resultPanel;

	Coroutine combooAnim;
	Coroutine PerfectAnim;

	/// <summary>
	/// Every setIsPause call sets this, even when the state did not change, and the back key
	/// handler reads it.
	/// </summary>
	bool mCurrentPause;

    public Sprite[] bubbleSprites;

    bool isMySelf;

	protected override void OnRegister() {
		base.OnRegister ();
		TallenorSignals.GameGenerGiftSignal.AddListener(NextButton);
		TallenorSignals.GymSelectGrade.AddListener(selectGradeHandler);
		TallenorSignals.GymMissSignal.AddListener(OnButtonMiss);
		TallenorSignals.GymClickButtonSignal.AddListener(OnButtonClick);
		TallenorSignals.GymClickPerfectSignal.AddListener(OnClickPerfect);
		TallenorSignals.GymShowSendScoreSignal.AddListener(OnbuttonEffectOver);
		TallenorSignals.FinishedStarCompleteSignal.AddListener(OnFinishStarCompleteHandler);
	}

	protected override void OnUnRegister() {
		base.OnUnRegister ();
		TallenorSignals.GameGenerGiftSignal.RemoveListener(NextButton);
		TallenorSignals.GymSelectGrade.RemoveListener(selectGradeHandler);
		TallenorSignals.GymMissSignal.RemoveListener(OnButtonMiss);
		TallenorSignals.GymClickButtonSignal.RemoveListener(OnButtonClick);
		TallenorSignals.GymClickPerfectSignal.RemoveListener(OnClickPerfect);
		TallenorSignals.GymShowSendScoreSignal.RemoveListener(OnbuttonEffectOver);
		TallenorSignals.FinishedStarCompleteSignal.RemoveListener(OnFinishStarCompleteHandler);
	}

	protected override void Start () {
		base.Start();
		gameData.CurSceneID = GameSceneID.Gym;
		nextButton.transform.localScale = Vector3.zero;
		gameData.GymCrtGrade = GYMGrade.None;
		gameState = GYMGameState.None;
		gameData.isCanCreateGymBtn = false;
		bubble.SetActive(false);

		btnHome.SetActive(true);
		btnPause.SetActive(false);

		Camera cam = Camera.main;
		cam.transform.localPosition = new Vector3(0, 1.015f,3.212f);
		cam.transform.localEulerAngles = new Vector3(5, 180, 0);

		jumpGame = this.GetComponent<GYMJumpGame>();
		balanceGame = this.GetComponent<GYMBalanceGame>();
		rotateGame = this.GetComponent<GYMRotateGame>();

		StartCoroutine(InitCharacter());
        // The counters are zeroed before InitCombooAndScore so the labels open at 0.
        gameData.GYMCombooNum = 0;
        gameData.GYMScoreNum = 0;
        gameData.GYMPerfectNum = 0;
		InitCombooAndScore();

		// The previous multi-touch setting is kept so PlayEnd can restore it when the scene ends.
		recordTouch = Input.multiTouchEnabled;
		Input.multiTouchEnabled = true;

		soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

		// Opens the grade picker, whose buttons set GymCrtGrade and dispatch GymSelectGrade, which
		// selectGradeHandler answers.
		modalityManager.Add(new AppModalHandle("UIPrefabs/GYMSelectGradePrefab"), false, false);
	}

	/// <summary>
	/// Creates the main character with this scene's animator controller. It then waits frame by
	/// frame until every cloth piece is ready before handing the animator to the three sub-games
	/// and enabling cloth mesh rendering.
	/// </summary>
	protected IEnumerator InitCharacter() {
		GameCharacterController controller = dressController.CreateMainCharacter(true);
		dressController.mCurCharacterController = controller;
		charaterAnimator = controller.GetComponent<Animator>();
		charaterAnimator.runtimeAnimatorController = targetAnimatorController;
		controller.mCharacterRootTrans.localPosition = new Vector3(0, 0.04f, 0);
		controller.mCharacterTrans.localPosition = Vector3.zero;
		controller.mCharacterTrans.localEulerAngles = Vector3.zero;
		controller.mCharacterTrans.localScale = Vector3.one;
		while(!controller.IsAllClothReady)
			yield return new WaitForEndOfFrame();
		jumpGame.charaterAnimator = charaterAnimator;
		balanceGame.charaterAnimator = charaterAnimator;
		rotateGame.charaterAnimator = charaterAnimator;
		gameData.enableMeshRenderCloth.Dispatch(true);
	}

	private void InitCombooAndScore() {
		if(CombooPanel != null) {
			CombooNumText = CombooPanel.GetComponent<Text>();
		}

		if(ScorePanel != null) {
			ScoreNumText = ScorePanel.GetComponent<Text>();
		}

		if(PerfectPanel != null) {
			PerfectNumText = PerfectPanel.GetComponent<Text>();
		}
		UpdateCombooAndScore();
	}

	/// <summary>
	/// Writes all three counters straight to their labels. It runs on init and on a miss, while
	/// hits update the labels through the deferred coroutines below.
	/// </summary>
	private void UpdateCombooAndScore() {
		CombooNumText.text = gameData.GYMCombooNum.ToString();
		ScoreNumText.text = gameData.GYMScoreNum.ToString();
		PerfectNumText.text = gameData.GYMPerfectNum.ToString();
	}

	void selectGradeHandler() {
		// Easy gives a ratio of 10 and 1.2 s between spawns, Normal gives 30 and 1.0667 s, and any
		// other grade gives 50 and 1.0333 s.
		DoubleButtonRatio = gameData.GymCrtGrade == GYMGrade.Easy ? 10 : (gameData.GymCrtGrade == GYMGrade.Normal ? 30 : 50);
		delayTime = gameData.GymCrtGrade == GYMGrade.Easy ? 1.2f : (gameData.GymCrtGrade == GYMGrade.Normal ? 1.0667f : 1.0333f);

		soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);
		// The description panel comes next, and its close button, handled in OnButtonClickByName,
		// starts play.
		modalityManager.Add(new AppModalHandle("UIPrefabs/GYMDescPanel", IModalMaskType.Masked), false, false);
	}

	/// <summary>
	/// Spawns a button and then waits delayTime, or else checks again each frame. WaitForSeconds
	/// uses scaled time, so a pause with timeScale 0 holds the wait. The loop ends once goldScore
	/// reaches 100.
	/// </summary>
	IEnumerator OnLoop() {
		while(goldScore < 100) {
			if(gameState == GYMGameState.Start && gameData.isCanCreateGymBtn) {
				ButtonType bt = RandomButton(gameData.GymCrtGrade);
				yield return new WaitForSeconds (delayTime);
			}else {
				yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// Hands play from jump to balance: the jump game gets 3.2 s to finish before its component is
	/// destroyed and the balance game launches.
	/// </summary>
	IEnumerator StartBallance() {
		jumpGame.TerminateGame();
		yield return new WaitForSeconds(3.2f);
		GameObject.Destroy(jumpGame);
		jumpGame = null;
		curType = GYMType.Ballance;
		balanceGame.LaunchGame();
	}

	/// <summary>
	/// Makes the same handoff from balance to rotate, with 2.3 s between terminating the old game
	/// and launching the new one.
	/// </summary>
	IEnumerator StartRotate() {
		balanceGame.TerminateGame();
		yield return new WaitForSeconds(2.3f);
		GameObject.Destroy(balanceGame);
		balanceGame = null;
		curType = GYMType.Rotate;
		rotateGame.LaunchGame();
	}

	/// <summary>
	/// Sets the state to Over first so pausing stops working, then waits for the win animation
	/// before logging the score and showing the result.
	/// </summary>
	IEnumerator StopGame() {
		gameState = GYMGameState.Over;
		StopCoroutine(OnLoop());
		btnHome.SetActive(true);
		btnPause.SetActive(false);
		TopPanel.SetActive(false);
		rotateGame.TerminateGame();
		yield return new WaitForSeconds(2.7f);
		GameObject.Destroy(rotateGame);
		rotateGame = null;
		mainController.SetGymAchievements(1);

		// The score is logged under the grade's label, with Normal reported as Medium, and grade
		// None logs nothing.
		switch (gameData.GymCrtGrade)
		{
		case GYMGrade.Easy:
			GamePluginManager.Instance.LogEvent("Gym_Score", "Easy", ""+gameData.GYMScoreNum);
			break;

		case GYMGrade.Normal:
			GamePluginManager.Instance.LogEvent("Gym_Score", "Medium", ""+gameData.GYMScoreNum);
			break;

		case GYMGrade.Hard:
			GamePluginManager.Instance.LogEvent("Gym_Score", "Hard", ""+gameData.GYMScoreNum);
			break;
		default:
			break;
		}
		resultPanel.SetActive(true);
	}

	private ButtonType RandomButton(GYMGrade grade) {
		float speed = 0;
		ButtonType bt = ButtonType.None;
		switch (grade) {
		case GYMGrade.Easy:
			speed = 0.833f;
			break;
		case GYMGrade.Normal:
			speed = 0.94f;
			break;
		case GYMGrade.Hard:
			speed = 0.97f;
			break;
		default:
			break;
		}
		// Random.Range(0, 100) yields 0 to 99, so the <= test admits one more value than the
		// ratio: Easy's 10 makes 11 of 100 draws two-tap, Normal 31 and Hard 51.
		bt = UnityEngine.Random.Range(0, 100) <= DoubleButtonRatio ? ButtonType.Double : ButtonType.One;
		GenerButton(bt, speed);
		return bt;
	}

	/// <summary>
	/// Loads the prefab for the type, places it under CombooButPanel, and gives it position data
	/// from gameData, the score label's position and the grade's animation speed.
	/// </summary>
	private void GenerButton(ButtonType type, float speed) {
		switch (type) {
		case ButtonType.One:
			GameObject obj = AddChild(CombooButPanel, Resources.Load("GYMCatwalk_Button_One") as GameObject);
			GYMDanceSceneButton gdsb = obj.GetComponent<GYMDanceSceneButton>();
			gdsb.SetButtonPosition(gameData.getGYMDanceOneButtonData(),true,ScoreNumText.transform.position);
			gdsb.SetAnimSpeed(speed);
			break;
		case ButtonType.Double:
			GameObject obj2 = AddChild(CombooButPanel, Resources.Load("GYMCatwalk_Button_Double") as GameObject);
			GYMDanceSceneDoubleButton gdsb2 = obj2.GetComponent<GYMDanceSceneDoubleButton>();
			gdsb2.setButtonPosition(gameData.getGYMDanceTwoButtonData(), true,ScoreNumText.transform.position);
			gdsb2.SetAnimSpeed(speed);
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// A miss breaks the combo, and this scene listens to the same miss signal as the rotate game.
	/// </summary>
	void OnButtonMiss() {
		gameData.GYMCombooNum = 0;
		UpdateCombooAndScore();
	}

	/// <summary>
	/// On a hit, combo, best combo and score update at once in gameData. The combo label waits for
	/// OnClickAction and the score label for the effect-over signal.
	/// </summary>
	void OnButtonClick(int score, Vector3 pos) {
		gameData.GYMCombooNum ++;
		if(gameData.GYMMaxCombooNum < gameData.GYMCombooNum) gameData.GYMMaxCombooNum = gameData.GYMCombooNum;
		gameData.GYMScoreNum += score;
		// The label update is deferred to the end of the frame, and a newer hit replaces a pending
		// one, so only the latest count is written.
		if(combooAnim != null) StopCoroutine(combooAnim);
		combooAnim = StartCoroutine(OnClickAction());

		// Integer Random.Range excludes its upper bound, so Easy always awards 3 stars, Normal 2
		// or 3, and Hard 1 or 2.
		int starQty = gameData.GymCrtGrade == GYMGrade.Easy ? UnityEngine.Random.Range(3, 4) :
			(gameData.GymCrtGrade == GYMGrade.Normal ? UnityEngine.Random.Range(2, 4) : UnityEngine.Random.Range(1, 3));
		// Each phase change fires only on the hit that carries goldScore across its mark, because
		// the test uses the total before adding. For example, at 31 with 3 stars the total passes
		// 33 and balance starts.
		if(goldScore < 33 && goldScore + starQty >= 33) {
			StartCoroutine(StartBallance());
		}
		
		if(goldScore < 66 && goldScore + starQty >= 66) {
			StartCoroutine(StartRotate());
		}

		if(goldScore < 100 && goldScore + starQty >= 100) {
			StartCoroutine(StopGame());
		}
		goldScore += starQty;
		// The stars fly from the hit position, and GymGoldFlyView listens for this signal.
		TallenorSignals.GymGenerateStarSignal.Dispatch(starQty, pos);
	}


	void OnClickPerfect(){
		gameData.GYMPerfectNum ++;
		if(PerfectAnim != null) StopCoroutine(PerfectAnim);
		// Uses the same deferral as the combo label.
		PerfectAnim = StartCoroutine(playPerfectAnim());
	}
	
	IEnumerator playPerfectAnim() {
		yield return new WaitForEndOfFrame();
		
		PerfectNumText.text = gameData.GYMPerfectNum.ToString();
		PerfectAnim = null;
	}

	IEnumerator OnClickAction() {
		yield return new WaitForEndOfFrame();
		CombooNumText.text = gameData.GYMCombooNum.ToString();
		combooAnim = null;
	}

	void OnbuttonEffectOver(int score) {
		if(score > 0) StartCoroutine(ScoreAnim());
	}

	IEnumerator ScoreAnim() {
		yield return new WaitForEndOfFrame();
		// Tweens the score label from the number it shows now up to the stored score over 0.3 s.
		// The label must hold a plain integer for int.Parse.
		int scoreFormNum = int.Parse(ScoreNumText.text);
		LeanTween.value(ScoreNumText.gameObject, (float num) => {
				ScoreNumText.text = ((int)num).ToString();
			}, scoreFormNum, gameData.GYMScoreNum, 0.3f);
	}

	protected override void OnButtonClickById(TallenorUIButtonId pId) {
		switch (pId) {
		case TallenorUIButtonId.StoryButton:
			base.OnButtonClickById(TallenorUIButtonId.NextScene);
			break;
		default:
			base.OnButtonClickById(pId);
			break;
		}
	}

	protected override void ProcessAppFocusEvent(bool focus){
		base.ProcessAppFocusEvent(focus);
		// Losing focus pauses the game, but regaining focus does not resume it.
		if(!focus){
			setIsPause (true);
		}
	}

	protected override void OnButtonClickByName(string pName) {
		switch (pName) {
		case "GymDescCloseButton":
			// The guard stops a repeated close from launching a second jump game and spawn loop.
			if(gameState != GYMGameState.Start) {
				gameState = GYMGameState.Start;
				mCurrentPause = false;
				curType = GYMType.Jump;
				jumpGame.LaunchGame();
				StartCoroutine(OnLoop());
				btnHome.SetActive(false);
				btnPause.SetActive(true);
			}
			break;
		case "GymBtnPause":
			setIsPause(true);
			break;
		case "GymBtnPlay":
			setIsPause(false);
			break;
		case "GymBtnHome":
			gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
			gameState = GYMGameState.Over;
			// A pause may have left timeScale at 0, and the setting is global, so it is reset
			// before the scene loads.
			Time.timeScale = 1;
			loadLevelSignal.Dispatch(backSceneId);
			break;
		default:
			base.OnButtonClickByName(pName);
			break;
		}
	}

	/// <summary>
	/// If not paused, the back key pauses. If paused with the panel shown, it resumes, and if
	/// paused with the panel hidden, it goes home. Before play starts, the first press only sets
	/// mCurrentPause, so a second press goes home.
	/// </summary>
	protected override bool ProcessBackkeyEvent(){
		if(!mCurrentPause){
			OnButtonClickByName("GymBtnPause");
		}else{
			if(pausePanel.activeSelf){
				OnButtonClickByName("GymBtnPlay");
			}else{
				OnButtonClickByName("GymBtnHome");
			}
		}
		return true;
	}

	/// <summary>
	/// Pausing only takes effect from Start and resuming only from Stop, so a call in any other
	/// state changes nothing but mCurrentPause.
	/// </summary>
	private void setIsPause(bool pause){
		mCurrentPause = pause;
		if(pause){
			if(gameState == GYMGameState.Start){
				soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);
				pausePanel.SetActive(true);
				gameState = GYMGameState.Stop;
				Time.timeScale = 0;
			}
		}else{
			if(gameState == GYMGameState.Stop){
				pausePanel.SetActive(false);
				gameState = GYMGameState.Start;
				Time.timeScale = 1;
			}
		}
	}

	/// <summary>
	/// On leaving the scene, this stops the run and clears the grade and spawn flag. It rebuilds
	/// the main character at the origin without an animator controller, and restores the saved
	/// multi-touch setting.
	/// </summary>
	protected override void PlayEnd(GameSceneID pSceneId) {
		base.PlayEnd(pSceneId);
		gameData.enableMeshRenderCloth.Dispatch(false);
		StopCoroutine(StopGame());
		gameState = GYMGameState.Over;
		gameData.isCanCreateGymBtn = false;
		gameData.GymCrtGrade = GYMGrade.None;
		GameCharacterController controller = dressController.CreateMainCharacter(true);
		controller.mCharacterRootTrans.localPosition = Vector3.zero;
		Animator ani = controller.GetComponent<Animator>();
		ani.runtimeAnimatorController = null;
		Input.multiTouchEnabled = recordTouch;
	}

	void OnFinishStarCompleteHandler() {
		StartCoroutine(player());
	}

    protected override void NextButton()
    {
        base.NextButton();

		// If the bubble shows showSprite, the dialog points to ice skating. Otherwise one random
		// index picks the sprite, dialog key and target scene together from the matching arrays.
		if (bubbleImage.sprite == showSprite)
        {
			dialogKey = "txt_traning_to_ice_skating";
			isMySelf = false;
		}
        else
        {
            int random = UnityEngine.Random.Range(0, bubbleSprites.Length);
            string[] keys = new string[] { "txt_traning_to_clinic", "txt_traning_to_spa", "txt_traning_to_hairsalon" };
            GameSceneID[] idString = new GameSceneID[] { GameSceneID.Clinic, GameSceneID.Spa, GameSceneID.HairSalon };
            dialogKey = keys[random];
            bubbleImage.sprite = bubbleSprites[random];
            bubbleImage.SetNativeSize();
            nextSceneId = bubbleSceneId = idString[random];
			// isMySelf is true only for the hair salon, and it makes player() use the character's
			// dialog and name instead of the captain's.
			isMySelf = nextSceneId == GameSceneID.HairSalon;
		}
    }

    /// <summary>
    /// Runs after the star effect finishes: it shows the dialog with its button enabled and no
    /// mask, waits for it to close, then loads nextSceneId.
    /// </summary>
    protected IEnumerator player(){
        TallenorStoryDialogDataModel playerdata;
        if(!isMySelf)
            playerdata = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Left, new string[] { dialogKey });
        else
        {
			playerdata = TallenorStoryDialogDB.CharacterData(StoryPerfabType.Left, new string[] { dialogKey });
			playerdata.name = gameData.curCharacterName;
		}

        playerdata.buttonEnable = true;
        playerdata.canClickMaskClose = false;
        playerdata.hasMask = false;
        playerdata.backEvent = false;

        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(playerdata, null));
		gameData.ClickEnteySceneType = EnteySceneClickType.From_Phone_Click;
        loadLevelSignal.Dispatch(nextSceneId);
    }

	/// <summary>
	/// Instantiates the prefab under the parent with reset local position, rotation and scale, and
	/// with the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefabs)
	{
		GameObject go = GameObject.Instantiate(prefabs) as GameObject;

		go.transform.SetParent(parent.transform);
		go.transform.localPosition = Vector3.zero;
		go.transform.localRotation = Quaternion.identity;
		go.transform.localScale = Vector3.one;

		go.layer = parent.layer;

		return go;
	}
}
