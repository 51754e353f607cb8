/*
 * Runs the main scene: it spawns the dressed character, cycles idle poses, toggles a close-up
 * "show" pose with a phone prop, and plays at most one tutorial or story sequence chosen from the
 * saved guide index, the show-completion count and the previous scene. OnRegister starts the
 * InitCharacter coroutine. That coroutine builds the character, waits for its clothing and for the
 * scene transition, then branches. SelectCharacter is the one toggle used by taps, the back key,
 * CloseCharacterShow and the tutorials. It is gated by the shared flags mCharacterShowAnimPlaying,
 * mCharacterShowing, isStory and mTutorial12_15_ing. The rank-popup close signal sets
 * mRankPopupClose, which the story coroutines poll before they continue.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using UnityEngine;

public class GameMainSceneManager : GameSceneManagerBase
{
	[SerializeField]
	private RuntimeAnimatorController 			m_TargetAnimController;
	[SerializeField]
	private GameMainSceneUIControl 				m_MainSceneUIControl;
	[SerializeField]
	private Animator 							mPhoneAnimatorControl;
	[SerializeField]
	private SceneEnterBtnControl 				mDressEnterBtnCtrl;

	private Animator 							mCharacterAnimator;
	private GameCharacterController 			mCharacterController;
	private Transform 							mCharacterTrans;
	private GameObject							mRoleEffect;
	/// <summary>
	/// Rest pose of the character root; SelectCharacter tweens between this pair and the show pair
	/// below.
	/// </summary>
	private Vector3 							mCharacterDefaultPos = new Vector3(0.44f, 0.05f, -3.6f);
	private Vector3 							mCharacterDefaultAngle = new Vector3(0, -6, 0);
	private Vector3 							mCharacterShowPos = new Vector3(0.055f, 0.164f, -3.023f);
	private Vector3 							mCharacterShowAngle = new Vector3(0, 0, 0);
	/// <summary>
	/// Seconds used both for the move/rotate tweens and for the UI show/hide coroutines, so the
	/// character and the UI finish together.
	/// </summary>
	private float 								mCharacterShowAnimTime = 0.3f;
	/// <summary>
	/// Set by CheckFinishShow when the show-completion count has risen since the last visit; Story6
	/// plays the judge dialog only when it is true.
	/// </summary>
	private bool 								isFinishShow;
	/// <summary>
	/// True from the start of a SelectCharacter toggle until the UI coroutine's callback runs; any
	/// toggle requested in between is ignored.
	/// </summary>
	private bool								mCharacterShowAnimPlaying;
	private bool 								mCharacterShowing;
	/// <summary>
	/// Set by Tutorial1's callback; ProcessBackkeyEvent then loads the Dress scene instead of doing
	/// nothing.
	/// </summary>
	private bool 								mGuideToDress;
	/// <summary>
	/// Set by Tutorial2; while true, SelectCharacter returns at once and the back key is swallowed.
	/// </summary>
	private bool 								isStory;
	private bool 								mGuideDance;
	/// <summary>
	/// Set only by the close-signal listener; the rank-waiting loops in the tutorial and stories
	/// spin on it.
	/// </summary>
	private bool 								mRankPopupClose;
	/// <summary>
	/// True while Tutorial12_15 runs, so taps cannot toggle the character during its dialogs.
	/// </summary>
	private bool								mTutorial12_15_ing;

	#region Inject...
	[Inject]
	public GameDelayLoadLevelSignal 			delayLoadLevelSignal{ get; set; }
	[Inject]
	public GameLoadMyStatusSignal 				LoadMyStatusSignal{ get; set; }
	#endregion
	[Inject]
	public CloseRankAndVideoSignal closeSignal{ get; set;}

	protected override void AddListeners()
	{
		base.AddListeners ();
		TallenorSignals.TapGestureSignal.AddListener(ProcessTapGesture);
		closeSignal.AddListener (ListenRankPopupClose);
	}

	/// <summary>
	/// Unhooks the same two listeners before the base class, the reverse of AddListeners.
	/// </summary>
	protected override void RemoveListeners()
	{
		TallenorSignals.TapGestureSignal.RemoveListener(ProcessTapGesture);
		closeSignal.RemoveListener (ListenRankPopupClose);
		base.RemoveListeners ();
	}

	protected override void OnRegister ()
	{
		// maxStar is fixed from the completion count before anything else in the scene starts.
		base.OnRegister ();
		UpdateMaxStar ();
		// Holds the delayed level load; InitCharacter releases it with false once the character's
		// clothing is ready.
		delayLoadLevelSignal.Dispatch (true);
		StartCoroutine (InitCharacter ());
		// Runs synchronously, before InitCharacter gets past its first yield, so isFinishShow is
		// settled before Story6 can read it.
		CheckFinishShow ();
	}

	protected override void OnUnRegister ()
	{
		// Leaving the scene while the RankRunningMan step is still current moves the guide on to
		// CheckRegisterNotify, as finishing Tutorial12_15 would.
		if (recordStateModel.curGuideIndex == (int)GuideProcessType.RankRunningMan)
		{
			recordStateModel.curGuideIndex = (int)GuideProcessType.CheckRegisterNotify;
		}
		base.OnUnRegister ();
	}

	protected override void PlayEnd (GameSceneID pSceneId)
	{
		// Resets rotation and removes the effect and phone prop, which InitCharacter parented
		// under the character. It also re-shows the pompoms that InitCharacter hid, so the
		// character leaves in its full outfit.
		mCharacterTrans.localEulerAngles = Vector3.zero;
		if (mRoleEffect != null)
		{
			Destroy (mRoleEffect);
			mRoleEffect = null;
		}
		ShowDressup_Pompoms ();
		Destroy (mPhoneAnimatorControl.gameObject);
		base.PlayEnd (pSceneId);
	}

	protected override void OnButtonClickByName (string pName)
	{
		switch (pName) 
		{		
		default:
			base.OnButtonClickByName (pName);
			break;		
		}
	}

	protected override void OnButtonClickById (TallenorUIButtonId pId)
	{
		switch (pId) 
		{
		// Both store button ids open the same masked store popup.
		case TallenorUIButtonId.Map_Store:
		case TallenorUIButtonId.Map_ButtonStore:
			GameMainController.Instance.ShowPopup("NormalStorePrefab", TabTale.IModalMaskType.Masked);
			break;
		default:
			base.OnButtonClickById (pId);
			break;
		}
	}

	protected override bool ProcessBackkeyEvent ()
	{
		// These two guided loads dispatch but do not return, so the checks below still decide the
		// return value.
		if (mGuideDance)
		{
			loadLevelSignal.Dispatch(GameSceneID.Dance);
		}
		if (mGuideToDress)
		{
			loadLevelSignal.Dispatch(GameSceneID.Dress);
		}
		if (isStory)
		{
			return true;
		}
		if (gameData.videoPopupIsShow)
		{
			return false;
		}
		// Up to and including the Exchange2 guide step, the back key is consumed without reaching
		// the base handler.
		if (recordStateModel.curGuideIndex <= (int)GuideProcessType.Exchange2)
		{
			return true;
		}
		if (mCharacterShowAnimPlaying || mCharacterShowing)
		{
			// In the show pose with no tween running, back returns the character to rest. While a
			// tween runs, the key is just swallowed.
			if (mCharacterShowing && !mCharacterShowAnimPlaying)
			{
				SelectCharacter();
			}
			return true;
		}
		return base.ProcessBackkeyEvent ();
	}

	IEnumerator InitCharacter ()
	{
		// The controller's Animator gets this scene's controller before the idle-pose loop starts
		// polling it.
		mCharacterController = dressController.CreateMainCharacter (true);
		mCharacterAnimator = mCharacterController.GetComponentInChildren<Animator> ();
		mCharacterAnimator.runtimeAnimatorController = m_TargetAnimController;
		StartCoroutine (PlayGeneralAnimatin ());
		mCharacterController.mCharacterRootTrans.transform.localPosition = Vector3.zero;
		mCharacterTrans = dressController.mCharacterTrans;
		mCharacterTrans.localScale = Vector3.one;
		mCharacterTrans.localPosition = mCharacterDefaultPos;
		mCharacterTrans.localEulerAngles = mCharacterDefaultAngle;
		// The phone prop's parent is moved under the character and collapsed to zero scale. The
		// phone animations are played on it in StartPlayShowAnimation.
		mPhoneAnimatorControl.transform.parent.SetParent (mCharacterTrans);
		mPhoneAnimatorControl.transform.parent.localScale = Vector3.zero;
		// The loaded prefab reference is replaced by its instance, so only the instance is
		// destroyed later in PlayEnd.
		mRoleEffect = Resources.Load<GameObject> ("MainScene/RoleEffect");
		mRoleEffect = Instantiate<GameObject> (mRoleEffect);
		mRoleEffect.transform.SetParent (mCharacterController.transform);
		mRoleEffect.transform.localScale = Vector3.one * 1.3f;
		mRoleEffect.transform.localPosition = new Vector3 (-0.07f, 0, -0.5f);
		CapsuleCollider pCollider = mCharacterTrans.GetComponent<CapsuleCollider> ();

		if (pCollider != null)
		{
			pCollider.enabled = true;
		}

		// Clothing loads over several frames; the pompom objects are hidden only after every piece
		// is ready.
		while (!mCharacterController.IsAllClothReady)
		{
			yield return new WaitForEndOfFrame ();
		}

		HideDressup_Pompoms ();
		yield return new WaitForSeconds(0.1f);
		bool tGuideing = false;
		// This first branch runs before the delayed load is released. Tutorial1 starts right away,
		// while Exchange1/Exchange2 only hide UI here and start their tutorials after the
		// transition.
		if (recordStateModel.curGuideIndex == (int)GuideProcessType.StartChat)
		{
			tGuideing = true;
			StartCoroutine (Tutorial1 ());
		}
		else if(recordStateModel.curGuideIndex == (int)GuideProcessType.Exchange1)
		{
			m_MainSceneUIControl.HideUIInTutorial ();
		}
		else if (recordStateModel.curGuideIndex == (int)GuideProcessType.Exchange2)
		{
			m_MainSceneUIControl.HideUIInTutorial ();
		}

		delayLoadLevelSignal.Dispatch (false);
		// Everything below waits until the scene transition is done.
		while (!mainController.SceneTranstionFinished)
		{
			yield return new WaitForEndOfFrame ();
		}
		// StartChat was already handled above, so this branch keeps it from falling into the story
		// checks.
		if (tGuideing)
		{
		}
		else if (recordStateModel.curGuideIndex == (int)GuideProcessType.Exchange1)
		{
			StartCoroutine (Tutorial2 ());
		}
		else if (recordStateModel.curGuideIndex == (int)GuideProcessType.Exchange2)
		{
			StartCoroutine (Tutorial3 ());
		}
		else if(recordStateModel.curGuideIndex == (int)GuideProcessType.RankRunningMan)
		{
			yield return StartCoroutine (Tutorial12_15 ());
			// The guide index is raised to CheckRegisterNotify but never lowered if Tutorial12_15
			// moved it further.
			if (recordStateModel.curGuideIndex < (int)GuideProcessType.CheckRegisterNotify)
			{
				recordStateModel.curGuideIndex = (int)GuideProcessType.CheckRegisterNotify;
			}
			pluginManager.RegistNotification ();
		}
		else if (recordStateModel.ShowCompleteTimes == (int)CharacterShowType.Basketball && gameData.lastSceneId == GameSceneID.Show && !recordStateModel.HasKey("MainScene_Story2"))
		{
			recordStateModel.SetData("MainScene_Story2", true);
			StartCoroutine (Story2 ());
		}
		else if (recordStateModel.ShowCompleteTimes == (int)CharacterShowType.Cook && gameData.lastSceneId == GameSceneID.Show && !recordStateModel.HasKey("MainScene_Story3"))
		{
			recordStateModel.SetData("MainScene_Story3", true);
			StartCoroutine (Story3 ());
		}
		else if (recordStateModel.ShowCompleteTimes == (int)CharacterShowType.Dance && gameData.lastSceneId == GameSceneID.Show && !recordStateModel.HasKey("MainScene_Story4"))
		{
			recordStateModel.SetData("MainScene_Story4", true);
			StartCoroutine (Story4 ());
		}
		else if (recordStateModel.ShowCompleteTimes == (int)CharacterShowType.RunningMan && gameData.lastSceneId == GameSceneID.Show && !recordStateModel.HasKey("MainScene_Story5"))
		{
			recordStateModel.SetData("MainScene_Story5", true);
			StartCoroutine (Story5 ());
		}
		else if (recordStateModel.ShowCompleteTimes >= (int)CharacterShowType.Judge && gameData.lastSceneId == GameSceneID.Show)
		{
			StartCoroutine (Story6 ());
		}
		else if (gameData.CompleteSceneData.Count > 0)
		{
			SelectCharacter ();
		}
	}

	private void ProcessTapGesture(TapGesture pTapGesture)
	{
		// Taps are dropped during the transition, under popups or modals, on a miss, under a story
		// mask or when UI was touched, in that order.
		if (!mainController.SceneTranstionFinished)
		{
			return;
		}
		if (gameData.popupIsShow || modalityManager.IsModalPresent)
		{
			return;
		}
		Ray pRay = Camera.main.ScreenPointToRay (pTapGesture.Position);
		RaycastHit pRaycastHit;

		GameObject pGameObject = null;

		// Raycasts up to 10000 units against only the layers the main camera renders.
		if (Physics.Raycast (pRay, out pRaycastHit, 10000, Camera.main.cullingMask))
		{
			pGameObject = pRaycastHit.transform.gameObject;
		}

		if (pGameObject == null)
		{
			return;
		}

		if(TallenorStoryDialogManager.Instance.isUseMask)
		{
			return;
		}

		if (mainController.IsUGUITouched)
		{
			return;
		}

		// Matches by object name. The tap sound plays even if SelectCharacter then refuses the
		// toggle.
		if (pGameObject.name.Equals("MainCharacter") && recordStateModel.curGuideIndex > (int)GuideProcessType.Exchange2)
		{
			SelectCharacter();
			soundManager.PlaySound(new List<string>(){"1.01"}, SoundLayer.Main);
		}
	}

	/// <summary>
	/// Zero or one completed show caps stars at 2; any other count, for example 5, gives 3.
	/// </summary>
	private void UpdateMaxStar()
	{
		switch (recordStateModel.ShowCompleteTimes)
		{
		case 0:
			recordStateModel.maxStar = 2;
			break;
		case 1:
			recordStateModel.maxStar = 2;
			break;
		default:
			recordStateModel.maxStar = 3;
			break;
		}
	}

	private void CheckFinishShow ()
	{
		// Keeps a stored watermark of the count. With a stored 2 and a current 3, it stores 3 and
		// sets isFinishShow. The next visit with a count of still 3 leaves it false.
		if (recordStateModel.ShowCompleteTimes > recordStateModel.GetInt ("MainScene_CheckFinishShow"))
		{
			recordStateModel.SetData ("MainScene_CheckFinishShow", recordStateModel.ShowCompleteTimes);
			isFinishShow = true;
		}
	}

	/// <summary>
	/// Blocked up to Exchange2. Otherwise it toggles, so calling it while the character is at rest
	/// brings up the show pose.
	/// </summary>
	public void CloseCharacterShow()
	{
		if (recordStateModel.curGuideIndex <= (int)GuideProcessType.Exchange2)
		{
			return;
		}
		SelectCharacter ();
	}

	/// <summary>
	/// pAction runs after the UI show/hide coroutine finishes, not when this method returns.
	/// </summary>
	public void SelectCharacter (System.Action pAction = null)
	{
		if (isStory)
		{
			return;
		}

		if (mCharacterShowAnimPlaying)
		{
			return;
		}

		if (recordStateModel.curGuideIndex == (int)GuideProcessType.StartChat && mCharacterShowing)
		{
			return;
		}
		if (recordStateModel.curGuideIndex == (int)GuideProcessType.Exchange1 && mCharacterShowing)
		{
			return;
		}
		// The Goto17 guide step is advanced before the Tutorial12_15 guard, so it advances even
		// when that guard then blocks the toggle.
		if (recordStateModel.curGuideIndex == (int)GuideProcessType.Goto17)
		{
			pluginManager.LogEvent("FirstTimeFlow_17_Activity_Selection_Scene");
			recordStateModel.curGuideIndex = (int)GuideProcessType.GotoKJAnimation;
		}
		if (mTutorial12_15_ing)
		{
			return;
		}
		m_MainSceneUIControl.HideFingetTip ();
		mCharacterShowAnimPlaying = true;
		// The state flips first; everything below reads the new state to pick animations and
		// targets.
		mCharacterShowing = !mCharacterShowing;
		// Running tweens on the character and effect are cancelled, so a new move does not compete
		// with a half-finished one.
		LeanTween.cancel (mCharacterTrans.gameObject);
		LeanTween.cancel (mRoleEffect.gameObject);
		if (mCharacterShowing)
		{
			StartPlayShowAnimation ();
			StartCoroutine (m_MainSceneUIControl.CharacterShow (mCharacterShowAnimTime, delegate {
				mCharacterShowAnimPlaying = false;
				if (pAction != null)
				{
					pAction();
				}
			}));
		}
		else
		{
			StopPlayShowAnimation ();
			StartCoroutine (m_MainSceneUIControl.CharacterHide (mCharacterShowAnimTime, delegate {
				mCharacterShowAnimPlaying = false;
				if (pAction != null)
				{
					pAction();
				}
			}));
		}
		// After the flip, true means moving into the show pose and false means returning to rest.
		Vector3 pCharacterLocalPos = mCharacterShowing ? mCharacterShowPos : mCharacterDefaultPos;
		Vector3 pCharacterLocalAngle = mCharacterShowing ? mCharacterShowAngle : mCharacterDefaultAngle;
		LeanTween.moveLocal (mCharacterTrans.gameObject, pCharacterLocalPos, mCharacterShowAnimTime);
		LeanTween.rotateLocal (mCharacterTrans.gameObject, pCharacterLocalAngle, mCharacterShowAnimTime);
	}

	/// <summary>
	/// Hides the UI, plays a captain/player chat to completion, then brings up the show pose. Its
	/// callback logs progress, points a finger at the dress entry and arms the back key to load
	/// Dress.
	/// </summary>
	IEnumerator Tutorial1 ()
	{
		m_MainSceneUIControl.HideUIInTutorial ();
		TallenorStoryDialogDataModel pCaptain = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, new string[]{"txt_tutorial_1_1_Kim","txt_tutorial_1_3_Kim"});
		pCaptain.autoClose = true;
		pCaptain.tipEnable = true;

		TallenorStoryDialogDataModel pCharacter = TallenorStoryDialogDB.GeneralLeft(string.Empty, new string[]{"txt_tutorial_1_2_player"});
		pCharacter.autoClose = true;
		pCharacter.tipEnable = true;
		pCharacter.name = gameData.curCharacterName;
		pCharacter.itemRootPosition = new Vector2(-155, 400);
		yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowChatDialog (pCaptain, pCharacter));
		SelectCharacter (() => {
			pluginManager.LogEvent("FirstTimeFlow_2_Enter_Activity_Selection_Scene");
			m_MainSceneUIControl.ShowFingerTip (new Vector2 (280, -75), true);
			mGuideToDress = true;
		});
	}

	/// <summary>
	/// Shows the character and locks it with isStory. It waits 1 s, or 3 s when coming from Dress.
	/// It then starts a maskless dialog without waiting, and after 1 s points at the dance entry
	/// and arms the back key to load Dance.
	/// </summary>
	IEnumerator Tutorial2 ()
	{
		SelectCharacter ();
		isStory = true;
		yield return new WaitForSeconds (1);
		if (gameData.lastSceneId == GameSceneID.Dress)
		{
			yield return new WaitForSeconds (2);
		}
		TallenorStoryDialogDataModel pCaptain = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, new string[]{"txt_tutorial_3_1_Kim"});
		pCaptain.hasMask = false;
		StartCoroutine (TallenorStoryDialogManager.Instance.ShowDialog (pCaptain));
		yield return new WaitForSeconds (1);
		m_MainSceneUIControl.ShowFingerTip (new Vector2 (-242, 105), true);
		mDressEnterBtnCtrl.delayShowDance = true;
		mDressEnterBtnCtrl.UpdateButtonColor ();
		mGuideDance = true;
	}

	IEnumerator Tutorial3 ()
	{
		// Coming from Dance, it toggles the show pose on, waits 3 s, toggles it off and waits 1 s
		// before the dialog.
		if (gameData.lastSceneId == GameSceneID.Dance)
		{
			SelectCharacter ();
			yield return new WaitForSeconds (3);
			SelectCharacter ();
			yield return new WaitForSeconds (1);
		}
		TallenorStoryDialogDataModel pCaptain = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, new string[]{"txt_tutorial_6_1_Kim"});
		pCaptain.hasMask = false;
		// The dialog is started without waiting, so the finger tip appears alongside it.
		StartCoroutine (TallenorStoryDialogManager.Instance.ShowDialog (pCaptain));
		m_MainSceneUIControl.ShowFingerTip (new Vector2 (-355, 30), true);
	}

	private void ListenRankPopupClose()
	{
		mRankPopupClose = true;
	}

	IEnumerator Tutorial12_15 ()
	{
		mTutorial12_15_ing = true;
		// Only right after the first completed show is the leaderboard opened, and the dialogs
		// wait for it to close.
		if (recordStateModel.ShowCompleteTimes == 1 && gameData.lastSceneId == GameSceneID.Show)
		{
			GamePluginManager.Instance.LogEvent("FirstTimeFlow_16_Leaderboard_Open");
			LoadMyStatusSignal.Dispatch(MyStatusType.Rank);
			yield return new WaitForSeconds (0.1f);
			while (!mRankPopupClose)
			{
				yield return new WaitForEndOfFrame ();
			}
			yield return new WaitForSeconds (0.1f);
		}
		TallenorStoryDialogDataModel pPlayer = TallenorStoryDialogDB.GeneralBottom(string.Empty, new string[]{"txt_tutorial_14_1_player"});
		pPlayer.autoClose = true;
		pPlayer.tipEnable = true;
		pPlayer.name = gameData.curCharacterName;
		pPlayer.itemRootPosition = new Vector2(-120, 320);
		yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowDialog (pPlayer));

		TallenorStoryDialogDataModel pCaptain = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, new string[]{"txt_tutorial_15_1_Kim"});
		pCaptain.autoClose = true;
		pCaptain.tipEnable = true;
		yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowDialog (pCaptain));
		// The guide index reaches Goto17 here; the next SelectCharacter call moves it on to
		// GotoKJAnimation.
		recordStateModel.curGuideIndex = (int)GuideProcessType.Goto17;
		m_MainSceneUIControl.ShowFingerTip (new Vector2(-130, 20));
		// The flag is cleared 0.1 s after the finger tip appears, so a tap in that window does not
		// toggle.
		yield return new WaitForSeconds (0.1f);
		mTutorial12_15_ing = false;
	}

	IEnumerator Story2 ()
	{
		// Repeats the caller's condition; when it holds, the rank popup must close before the chat
		// begins.
		if (recordStateModel.ShowCompleteTimes == (int)CharacterShowType.Basketball && gameData.lastSceneId == GameSceneID.Show)
		{
			LoadMyStatusSignal.Dispatch(MyStatusType.Rank);
			yield return new WaitForSeconds (0.1f);
			while (!mRankPopupClose)
			{
				yield return new WaitForEndOfFrame ();
			}
			yield return new WaitForSeconds (0.1f);
		}
		TallenorStoryDialogDataModel pCaptain = TallenorStoryDialogDB.BasketballCaptainData(StoryPerfabType.Left, new string[]{"txt_story_2_1_basketball_captain", "txt_story_2_3_basketball_captain" , "txt_story_2_4_basketball_captain"});
		pCaptain.autoClose = true;
		pCaptain.tipEnable = true;
		pCaptain.itemRootPosition = new Vector2(-384, 151);
		pCaptain.TextRootPosition = new Vector2(107, 37);

		// The player's lines are paired by index with the captain's three lines.
		TallenorStoryDialogDataModel pCharacter = TallenorStoryDialogDB.GeneralLeft(string.Empty, new string[]{"txt_story_2_2_player", string.Empty, "txt_story_2_5_player"});
		pCharacter.autoClose = true;
		pCharacter.tipEnable = true;
		pCharacter.name = gameData.curCharacterName;
		pCharacter.itemRootPosition = new Vector2(-160, 400);
		yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowChatDialog (pCaptain, pCharacter));
		yield return new WaitForSeconds (0.1f);

		TallenorStoryDialogDataModel pCaptain2 = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, new string[]{"txt_story_2_6_Kim"});
		pCaptain2.buttonEnable = true;
		pCaptain2.tipEnable = true;
		// Only this dialog has a button; its callback marks the entry as a phone click and loads
		// Gym.
		yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowDialog (pCaptain2, delegate {
			gameData.ClickEnteySceneType = EnteySceneClickType.From_Phone_Click;
			loadLevelSignal.Dispatch(GameSceneID.Gym);
		}));
	}

	IEnumerator Story3 ()
	{
		// Opens the rank popup and ends without waiting for it or showing any dialog.
		LoadMyStatusSignal.Dispatch(MyStatusType.Rank);
		yield break;
	}

	/// <summary>
	/// Waits for the rank popup to close, runs the captain line and then the player line; the
	/// player's button loads Dance.
	/// </summary>
	IEnumerator Story4 ()
	{
		LoadMyStatusSignal.Dispatch(MyStatusType.Rank);
		yield return new WaitForSeconds (0.1f);
		while (!mRankPopupClose)
		{
			yield return new WaitForEndOfFrame ();
		}
		yield return new WaitForSeconds (0.1f);

		TallenorStoryDialogDataModel pCaptain = TallenorStoryDialogDB.BasketballCaptainData(StoryPerfabType.Right, new string[]{"txt_story_4_3_basketball_captain"});
		pCaptain.tipEnable = true;
		pCaptain.itemRootPosition = new Vector2(335, 157);
		pCaptain.TextRootPosition = new Vector2(-92, 50);
		yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowDialog (pCaptain));

		TallenorStoryDialogDataModel pPlayer = TallenorStoryDialogDB.GeneralBottom(string.Empty, new string[]{"txt_story_4_4_player"});
		pPlayer.buttonEnable = true;
		pPlayer.tipEnable = true;
		pPlayer.name = gameData.curCharacterName;
		pPlayer.itemRootPosition = new Vector2(-150, 320);
		yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowDialog (pPlayer, delegate {
			gameData.ClickEnteySceneType = EnteySceneClickType.From_Phone_Click;
			loadLevelSignal.Dispatch(GameSceneID.Dance);
		}));
	}

	/// <summary>
	/// Waits for the rank popup to close, then shows one player line whose button loads Dress.
	/// </summary>
	IEnumerator Story5 ()
	{
		LoadMyStatusSignal.Dispatch(MyStatusType.Rank);
		yield return new WaitForSeconds (0.1f);
		while (!mRankPopupClose)
		{
			yield return new WaitForEndOfFrame ();
		}
		yield return new WaitForSeconds (0.1f);
		TallenorStoryDialogDataModel pPlayer = TallenorStoryDialogDB.GeneralBottom(string.Empty, new string[]{"txt_story_5_3_player"});
		pPlayer.buttonEnable = true;
		pPlayer.tipEnable = true;
		pPlayer.name = gameData.curCharacterName;
		pPlayer.itemRootPosition = new Vector2(-150, 320);
		yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowDialog (pPlayer, delegate {
			gameData.ClickEnteySceneType = EnteySceneClickType.From_Phone_Click;
			loadLevelSignal.Dispatch(GameSceneID.Dress);
		}));
	}

	IEnumerator Story6 ()
	{
		bool tRankUp = false;
		// A negative stored rank is treated as 99, so a fresh player counts as moving up whenever
		// an insert slot is found.
		int tRecordRankValue = recordStateModel.rankValue >= 0 ? recordStateModel.rankValue : 99;
		List<RankList> tRankList = new List<RankList> ();
		int tInsertIndex = tRecordRankValue;
		for (int i = mainController.GetRankPlayerCount - 1; i >= 0; i--)
		{
			RecordVideoData pData = mainController.GetRecordVideoDataByIndex(i);
			tRankList.Add(new RankList(pData.showName, pData.showTimesIndex , pData.fansNum, false, i));
		}
		// Other players sorted by fans, most first; the player's new rank is the first slot whose
		// fans are not above the player's.
		tRankList = tRankList.OrderByDescending (item => item.playerFans).ToList ();
		for (int i = 0; i < tRankList.Count; i++)
		{
			if (tRankList[i].playerFans > recordStateModel.fansValue)
			{
				continue;
			}
			// If every entry has more fans, tInsertIndex keeps the old rank and no rank-up is
			// reported. For example, with an old rank of 5, fans 900/700/400/100 and the player's
			// 500, the slot is 2, so the popup shows.
			tInsertIndex = i;
			break;
		}
		tRankUp = tRecordRankValue > tInsertIndex;
		if (tRankUp)
		{
			LoadMyStatusSignal.Dispatch(MyStatusType.Rank);
			yield return new WaitForSeconds (0.1f);
			while (!mRankPopupClose)
			{
				yield return new WaitForEndOfFrame ();
			}
			yield return new WaitForSeconds (0.1f);
		}
		// The judge/player chat plays only when CheckFinishShow saw a new completion this visit.
		if (isFinishShow)
		{
			TallenorStoryDialogDataModel pJudge = TallenorStoryDialogDB.JudgeData(StoryPerfabType.Right, new string[]{"txt_story_6_1_Judge"});
			pJudge.tipEnable = true;
			pJudge.autoClose = true;

			TallenorStoryDialogDataModel pPlayer = TallenorStoryDialogDB.GeneralBottom(string.Empty, new string[]{"txt_story_6_2_player"});
			pPlayer.autoClose = true;
			pPlayer.tipEnable = true;
			pPlayer.itemRootPosition = new Vector2(-150, 300);
			pPlayer.name = gameData.curCharacterName;
			yield return StartCoroutine (TallenorStoryDialogManager.Instance.ShowChatDialog (pJudge, pPlayer));
		}
	}

	/// <summary>
	/// Starts Story4 directly, skipping the count, previous-scene and record-key checks
	/// InitCharacter applies.
	/// </summary>
	public void TestStory()
	{
		StartCoroutine (Story4 ());
	}


	/// <summary>
	/// Polls layer 0 every 0.2 s until the coroutine stops. Once the standby state has run four or
	/// more normalized loops, it restarts on one of two poses chosen 50/50.
	/// </summary>
	IEnumerator PlayGeneralAnimatin () 
	{
		AnimatorStateInfo animatorInfo = mCharacterAnimator.GetCurrentAnimatorStateInfo (0);
		while (true)
		{
			animatorInfo = mCharacterAnimator.GetCurrentAnimatorStateInfo (0);
			if (animatorInfo.IsName ("com_standby") && animatorInfo.normalizedTime >= 4)
			{
				if (UnityEngine.Random.Range (0, 1.0f) < 0.5)
				{
					mCharacterAnimator.Play ("du_pose01", 0, 0);
				}
				else
				{
					mCharacterAnimator.Play ("du_pose02", 0, 0);
				}
			}
			yield return new WaitForSeconds (0.2f);
		}
	}

	private void StartPlayShowAnimation ()
	{
		// The character and phone animations start together from time 0, so the prop stays in step
		// with the hand.
		mCharacterAnimator.Play ("com_standby_phone_in", 0, 0); 
		mPhoneAnimatorControl.Play ("com_standby_in", 0, 0);
	}

	private void StopPlayShowAnimation ()
	{
		mCharacterAnimator.Play ("com_standby_phone_out", 0, 0); 
		mPhoneAnimatorControl.Play ("com_standby_out", 0, 0);
	}

	private void ShowDressup_Pompoms ()
	{
		// Returns null when the character wears no pompom item, and then nothing is toggled.
		TallenorAssetData pTallenorAssetData = mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Pompoms);
		if (pTallenorAssetData != null)
		{
			List<GameObject> pList = pTallenorAssetData.targetGameObjs;
			foreach (GameObject obj in pList)
			{
				obj.SetActive (true);
			}
		}
	}

	private void HideDressup_Pompoms ()
	{
		// Counterpart of ShowDressup_Pompoms, called in InitCharacter once all clothing is ready.
		TallenorAssetData pTallenorAssetData = mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Pompoms);
		if (pTallenorAssetData != null)
		{
			foreach (GameObject obj in pTallenorAssetData.targetGameObjs)
			{
				obj.SetActive (false);
			}
		}
	}
}
