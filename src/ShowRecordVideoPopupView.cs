/*
 * Plays back a recorded dance show inside a popup. It builds an off-screen stage under one new
 * root object, films it with its own camera into a render texture shown in a RawImage, and runs
 * about fifteen seconds of character, camera, effect and music animation. It then collects a
 * one-to-three star vote and tears everything down. ShowVideoPopup and StartInitVideoData, both
 * reached through gameData signals, prepare the stage with InitVideoData. StartPlayDance is the
 * playback timeline, and CloseVideoPopup hands teardown to StopVideoAndBack. Shared gameData flags
 * such as isPlayingRecord, videoPopupIsShow and videoIsReady carry the state between these stages.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using TabTale;
using strange.extensions.mediation.impl;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Audio;

public class ShowRecordVideoPopupView : GameView, IBackButtonListener
{
	/// <summary>
	/// Passed to both the scene-entry and the scene-duration analytics calls, so the two events
	/// report under the same popup name.
	/// </summary>
	private const string popupName = "Videos_Watch";

	[Inject]	public GameData gameData { get; set; }
	[Inject]	public GamePlayerDressController dressController { get; set; }	
	[Inject]	public GameRecordStateModel recordStateModel { get; set; }
	[Inject]	public SoundManager soundManager { get; set; }
	[Inject]	public GamePluginManager pluginManager { get; set; }
	[Inject]	public IBackButtonService backButtonService { get; set; }
	[Inject]	public TallenorAssetsManager tallenorAssetsManager { get; set; }
	[Inject]	public GameMainController mainController { get; set; }
	[Inject]	public MusicManager musicManager { get; set; }
	/// <summary>
	/// The current stage formation. SetAniamiotnType switches it per dance segment, and
	/// CloseVideoPopup resets it to TypeA so the next playback starts from the lineup's typeA pose.
	/// </summary>
	DanceAnimationType mDanceAnimaType = DanceAnimationType.TypeA;
	public GameObject hideTargetParent;
	public GameObject transitionParent;
	public GameObject showTargetParent;
	public GameObject grayBg;
	public GameObject shieldBg;
	public GameObject backUIButton;
	public GameObject bgImageUI;
	public Text randomNameTxt;
	public GameObject startPlayButton;
	public GameObject replayButton;
	public GameObject grayBgImage;
	public GameObject topShieldBg;
	public GameObject[] votingStars;
	public GameObject votingTip;
	public Image progressFillBar;
	public Image progressFillBarBg;
	public Text timeText;
	public GameObject bottomLeftAnchor;
	public GameObject bottomRightAnchor;
	public RawImage videoImage;
	/// <summary>
	/// The stage camera renders into this texture. StopVideoAndBack releases it after each
	/// playback, and OnUnRegister releases it and drops the reference.
	/// </summary>
	public RenderTexture videoRenderTexture;
	public GameObject storeUIParent;
	public GameObject videoUIParent;
	public GameObject viewRectPointTrans;

	/// <summary>
	/// Seconds left on the countdown label. StartProgressBar resets it to 15 and lowers it once per
	/// second.
	/// </summary>
	private int totalTime = 15;
	/// <summary>
	/// Becomes true only once the dance actually starts. The back button closes the popup only
	/// while this is set.
	/// </summary>
	private bool isPlayingVideo = false;
	private RecordVideoData recordVideoData;
	private GameObject environmentParent;
	
	private GameCharacterController[] allExistCharacterControllers;
	/// <summary>
	/// Guards InitVideoData so the stage is built once per opening. StopVideoAndBack clears it so
	/// the next opening builds a new stage.
	/// </summary>
	private bool initVideoData = false;
	/// <summary>
	/// Stops ShowVideoPopupCoro from running twice while the popup is already open. CloseVideoPopup
	/// clears it.
	/// </summary>
	private bool isOpen = false;
	private Camera mainCamera;
	private GameObject cameraAnimParent;
	/// <summary>
	/// Slot 0 is the player and slots 1 to 5 are crew members. Every per-character array below has
	/// six entries and uses the same indexing, and slots without a character stay null.
	/// </summary>
	private GameCharacterController[] characterControllers;					
	private GamePlayerShadowController[] shadowControllers;
	private Animator[] characterAnimators;
	private Coroutine[] characterCoroutines;
	private Transform mCharacterTrans;
	private RuntimeAnimatorController animatorControllerGirl;
	private string girlAnimatorControllerName = "UIPrefabs/ShowAnimController_girl";
	private string boyAnimatorControllerName = "UIPrefabs/ShowAnimController_boy";
	private GameObject[] characterParent;
	public Animation typeControllerAnimation;
	private string lineupName = "Show/lineup";
	private GameObject curCurtainParent;
	private GameObject curMusicParent;
	/// <summary>
	/// Dance segment indices with negative entries removed. PlayCharaterAniamtion plays the first
	/// three.
	/// </summary>
	private List<int> animIndexList;
	/// <summary>
	/// Size in UI units of the video image. InitVideoData centres the image with half of it on each
	/// side.
	/// </summary>
	public Vector2 viewRectSize = new Vector2(500,380);
	private List<RecordEffectData> effectDataList;
	private Transform roseParticle;
	/// <summary>
	/// Face morph values per step for the player, filled by InitMorphData and applied in
	/// ProcessMorphDataToCharacter.
	/// </summary>
	private Dictionary<DesignFaceStep,int> morphDataDic;
	private List<TallenorAssetData> makeupDataList;
	/// <summary>
	/// Makes ProcessMakeupDataToCharacter run once per stage, so a replay does not append the
	/// makeup materials a second time.
	/// </summary>
	private bool hasAddMakeupData = false;
	private bool paused = false;
	private bool closeVideo = false;
	/// <summary>
	/// Starts true, and InitVideoData sets it false. A star click or a close sets it true again. At
	/// the end of playback it decides whether the top shield appears and whether the popup closes
	/// by itself.
	/// </summary>
	private bool votingFinished = true;
	private bool isClickVoteClose = false;
	private bool isVoted = false;
	/// <summary>
	/// True after the first star click of this opening. Only that first click plays the vote sound
	/// and sets voteFinishedTime.
	/// </summary>
	private bool haveVote = false;
	/// <summary>
	/// Time until which StartPlayDance waits before closing after a vote. It is set 3 seconds after
	/// the first click.
	/// </summary>
	private float voteFinishedTime = 0f;
	//Animation播放相关
	private bool animIsPlaying = false;
	private Coroutine playDanceCoro;
	private Coroutine charaterAnimationCoroutine;
	private Coroutine camraCoroutine;
	private bool isCameraAnimPlaying = false;
	private Animator cameraAnimator;
	private int timeRecord = 0;
	private Coroutine playDanceEffectCoro;
	private bool hasPlayed = false;
	private Coroutine ProgressBarCoro;
	/// <summary>
	/// True after a picked song was stopped. PauseAnimBgMusic then sends pause or resume to the
	/// scene audio source instead of the music manager.
	/// </summary>
	private bool m_MusicIsStopped = false;
	/// <summary>
	/// While true, WaitForSongPrepare holds StartPlayDance back until the picked song reports
	/// whether it can play.
	/// </summary>
	private bool m_MusicIsPreparing = false;
	private bool m_MusicIsPreparedToPlay = false;
	
	/// <summary>
	/// Listens for the two signals that open the popup and for named UI button clicks. It also
	/// starts with the backgrounds scaled to zero, because this view shows and hides its parts by
	/// scale rather than by activation.
	/// </summary>
	protected override void OnRegister ()
	{
		base.OnRegister ();

		gameData.showVideoPopupSignal.AddListener (ShowVideoPopup);
		gameData.playPopupVideoSignal.AddListener (StartInitVideoData);
		TallenorSignals.tallenorUIButtonNameSignal.AddListener (ProcessNameButtonClickEvent);
		

		SubscribeToBackButtonEvent();

		if (shieldBg != null)
		{
			shieldBg.transform.localScale = Vector3.zero;
		}
		bgImageUI.transform.localScale = Vector3.zero;
		topShieldBg.transform.localScale = Vector3.zero;
		gameData.videoIsReady = false;
	}

	/// <summary>
	/// Stops any running character coroutines and removes every listener added in OnRegister. It
	/// also unloads unused assets and releases the render texture before the base class
	/// unregisters.
	/// </summary>
	protected override void OnUnRegister ()
	{
		if(characterCoroutines != null)
		{
			for (int i = 0; i < characterCoroutines.Length; i++)
			{
				if(characterCoroutines[i] != null)
				{
					StopCoroutine(characterCoroutines[i]);
				}
			}
		}
		hideTargetParent = null;
		transitionParent = null;
		showTargetParent = null;
		grayBg = null;
		gameData.curRandomVideoData = null;
		UnSubscribeFromBackButtonEvent();
		
		gameData.showVideoPopupSignal.RemoveListener (ShowVideoPopup);
		gameData.playPopupVideoSignal.RemoveListener (StartInitVideoData);
		TallenorSignals.tallenorUIButtonNameSignal.RemoveListener (ProcessNameButtonClickEvent);
		
		Resources.UnloadUnusedAssets();
		GC.Collect();
		videoRenderTexture.Release();
		videoRenderTexture = null;
		base.OnUnRegister ();
	}
	
	public void SubscribeToBackButtonEvent()
	{
		backButtonService.AddListener(this);
	}
	public void UnSubscribeFromBackButtonEvent()
	{
		backButtonService.RemoveListener(this);
	}
	/// <summary>
	/// Returning true consumes the press. During playback it closes the popup. While the popup is
	/// shown but not yet playing, the press is swallowed without closing anything.
	/// </summary>
	public bool HandleBackButtonPress()
	{
		if (this.isPlayingVideo)
		{
			this.votingFinished = true;
			this.CloseVideoPopup();
			this.isClickVoteClose = true;
			return true;
		}
		else if (gameData.videoPopupIsShow)
		{
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Outside the Show scene it marks the map popup status as 2, and CloseVideoPopup later sets it
	/// back to 1. ProcessStars(0) clears all stars without counting as a vote. The stage is
	/// prepared first, and the coroutine then waits for the clothes to load.
	/// </summary>
	private void ShowVideoPopup(RecordVideoData videoData)
	{
		if(gameData.CurSceneID != GameSceneID.Show)
		{
			gameData.curMapPopupStatus = 2;
		}
		progressFillBar.fillAmount = 0;
		progressFillBarBg.fillAmount = 0;
		haveVote = false;
		ProcessStars(0);
		InitVideoData(videoData);
		StartCoroutine(ShowVideoPopupCoro());
	}
	
	/// <summary>
	/// Keeps the popup invisible until the player's clothes are ready, then reveals the video and
	/// the start button. It starts playback only if no other path has already set isPlayingRecord.
	/// </summary>
	private IEnumerator ShowVideoPopupCoro()
	{
		if(isOpen)
		{
			yield break;
		}

		// Logs the first-time-flow voting step once. The recorded flag keeps it from being logged
		// again, and it applies only during the Show-scene guide.
		if (!mainController.isGuideOver && gameData.CurSceneID == GameSceneID.Show 
		    && !recordStateModel.GetBool("FirstTimeFlow_13_Voting_Score"))
		{
			pluginManager.LogEvent("FirstTimeFlow_13_Voting_Score");
			recordStateModel.SetData("FirstTimeFlow_13_Voting_Score", true);
		}
		
		isOpen = true;
		bgImageUI.transform.localScale = Vector3.zero;
		showTargetParent.transform.localScale = Vector3.zero;
		// The camera stays off while the clothes load, so half-dressed characters are never
		// rendered into the texture.
		this.mainCamera.enabled = false;
		this.replayButton.SetActive(false);
		this.grayBgImage.SetActive(false);
		if(this.characterControllers[0] == null)
		{
			yield break;
		}
		// Polls once per frame until every requested cloth on the player has loaded.
		while (!this.characterControllers[0].IsAllClothReady)
		{
			yield return new WaitForEndOfFrame();
		}
		
		this.grayBgImage.SetActive(true);
		this.bgImageUI.transform.localScale = Vector3.one;
		this.showTargetParent.transform.localScale = Vector3.one;
		this.startPlayButton.SetActive(true);
		this.mainCamera.enabled = true;
		// If StartInitVideoData already started playback, this only reveals the UI. The shared
		// flag prevents a second StartPlayDance.
		if(gameData.isPlayingRecord)
		{
			yield break;
		}
		gameData.isPlayingRecord = true;
		playDanceCoro = StartCoroutine(StartPlayDance());
	}
	
	/// <summary>
	/// Prepares the stage and starts playback right away, without the reveal step of
	/// ShowVideoPopupCoro. The shared isPlayingRecord flag keeps playback from starting twice.
	/// </summary>
	private void StartInitVideoData(RecordVideoData videoData)
	{
		this.InitVideoData(videoData);
		if(gameData.isPlayingRecord)
		{
			return;
		}
		Debug.LogError("isPlayingRecord:" + gameData.isPlayingRecord);
		gameData.isPlayingRecord = true;
		playDanceCoro = StartCoroutine(StartPlayDance());
	}
	
	/// <summary>
	/// The two gameData flags are set on every call, but the stage is built only on the first call
	/// of an opening. A null videoData makes it use a randomly generated video.
	/// </summary>
	private void InitVideoData(RecordVideoData videoData)
	{
		gameData.videoPopupIsShow = true;
		gameData.videoIsReady = false;
		if(!initVideoData)
		{
			if(gameData.CurSceneID != GameSceneID.Show)
			{
				pluginManager.StartSceneEntryFlurry(EnteySceneClickType.From_Other, false, popupName);
			}
			
			initVideoData = true;
			if(shieldBg != null)
			{
				shieldBg.transform.localScale = Vector3.one;
			}

			// Centres the image on its anchor with a size of viewRectSize. For 500 by 380,
			// offsetMin is (-250, -190) and offsetMax is (250, 190).
			videoImage.GetComponent<RectTransform>().offsetMin = new Vector2(-this.viewRectSize.x * 0.5f, -this.viewRectSize.y * 0.5f);
			videoImage.GetComponent<RectTransform>().offsetMax = new Vector2(this.viewRectSize.x * 0.5f, this.viewRectSize.y * 0.5f);
			videoImage.texture = videoRenderTexture;

			float viewRectHeight = videoImage.GetComponent<RectTransform>().GetHeight();
			float viewRectWidth = videoImage.GetComponent<RectTransform>().GetWidth();
			
			// Compares aspect ratios so the texture can be cropped to fill the image without
			// stretching. isFit is true when the texture is relatively taller than the image.
			bool isFit = videoImage.texture.height / (float)videoImage.texture.width > viewRectHeight / viewRectWidth;
			
			Rect rect = videoImage.uvRect;
			if(isFit)
			{
				//适应offset_max 这边自动拉伸 那么 我给一个分界处 这边高度等拉伸适应后高度，然后就会发现，这边固定的缩放
				float relativeHeight = viewRectWidth / videoImage.texture.width * videoImage.texture.height;
				// Shows only the vertical band that fits, centred. For a 512 by 512 texture in a
				// 500 by 380 image, relativeHeight is 500, rect.height is 0.76 and rect.y is 0.12,
				// so the top and bottom 12 percent are cut off.
				rect.height = viewRectHeight / relativeHeight;
				rect.y = Mathf.Abs(1 - rect.height) / 2;
			}
			else
			{
				//适应offset_max 这边自动拉伸 那么 我给一个分界处 这边高度等拉伸适应后高度，然后就会发现，这边固定的缩放
				
				float relativeWidth = viewRectHeight / videoImage.texture.height * videoImage.texture.width;
				// This is the same crop along the width, for a texture that is relatively wider
				// than the image. The visible band is centred horizontally.
				rect.width = viewRectWidth / relativeWidth;
				rect.x = Mathf.Abs(1 - rect.width) / 2;
			}
			
			videoImage.uvRect = rect;

			votingFinished = false;
			bgImageUI.transform.localScale = Vector3.one;
			bool shouldCreateRandomData = (videoData == null);
			// Dispatched with true here and with false in StopVideoAndBack, marking the span while
			// a recorded video is shown.
			gameData.processRecordVideoSignal.Dispatch(true);
			
			// Every character controller in the scene is disabled, and random idle animations are
			// switched off, while the stage characters are created. The controllers are turned
			// back on after the Init steps.
			allExistCharacterControllers = FindObjectsOfType<GameCharacterController>();
			for (int i = 0; i < allExistCharacterControllers.Length; i++)
			{
				allExistCharacterControllers[i].enabled = false;
				RandomControlControl randomControl = allExistCharacterControllers[i].GetComponent<RandomControlControl>();
				
				if (randomControl != null)
				{
					randomControl.CanRandomAnim = false;
				}
			}
			// Scene music is paused so it does not play over the show. StopVideoAndBack resumes
			// the layer.
			soundManager.PauseSoundLayer(SoundLayer.Music);
			
			if (shouldCreateRandomData)
			{
				this.CreateRandomVideoData();
				// Random.Range with integers excludes the upper bound. With a level count of 10 it
				// picks a player name for levels 1 to 8.
				randomNameTxt.text = GameLocalization.Get("txt_vote_clip_by") + gameData.getPlayerName(UnityEngine.Random.Range(1,gameData.getLevelCount()-1));
			}
			else
			{
				recordVideoData = videoData;
				// Uses the stored video name when one is set, and otherwise a random player name
				// as in the random case.
				string targetPlayerName = string.IsNullOrEmpty(gameData.curVideoName) ? gameData.getPlayerName(UnityEngine.Random.Range(1,gameData.getLevelCount()-1)) : gameData.curVideoName;
				randomNameTxt.text = GameLocalization.Get("txt_vote_clip_by") + targetPlayerName;
			}
			
			showTargetParent.transform.localScale = Vector3.one;
			if(hideTargetParent != null)
			{
				hideTargetParent.transform.localScale = Vector3.zero;
			}
			if(grayBg != null)
			{
				grayBg.transform.localScale = Vector3.zero;
			}
			
			// Every stage object is parented under this root, so the single Destroy call in
			// StopVideoAndBack removes the whole stage.
			environmentParent = new GameObject("environmentParent_New");
			environmentParent.transform.position = Vector3.zero;
			environmentParent.transform.rotation = Quaternion.identity;
			environmentParent.transform.localScale = Vector3.one;
			
			// The root must exist before these steps because each one parents objects under it.
			// The camera and character steps fill fields that the playback coroutines use later.
			InitCameraData();
			InitCharacterData();
			InitMakeupData();
			InitSceneModels();
			InitAnimData();
			InitDanceEffectData();
			InitMorphData();
			
			for (int i = 0; i < allExistCharacterControllers.Length; i++)
			{
				allExistCharacterControllers[i].enabled = true;
			}
			// Moving the root after building keeps every child's local layout and shifts the whole
			// stage 1000 units along x. The stage camera moves with it.
			environmentParent.transform.position = Vector3.right * 1000;

			SetTimeText(totalTime);
		}
	}
	
	/// <summary>
	/// Reuses the random video cached on gameData, so reopening shows the same random clip until
	/// StopVideoAndBack clears the cache.
	/// </summary>
	private void CreateRandomVideoData()
	{
		if(gameData.curRandomVideoData != null)
		{
			recordVideoData = gameData.curRandomVideoData;
			return;
		}
		gameData.curRandomVideoData = mainController.CreateRandomVideoData() ;
		recordVideoData = gameData.curRandomVideoData;
	}
	
	/// <summary>
	/// Loads the stage camera and the separate animated camera rig. If either prefab is missing it
	/// returns early, leaving the later fields unset.
	/// </summary>
	private void InitCameraData()
	{
		GameObject targetGo = Resources.Load("UIPrefabs/ShowRecordCamera", typeof(GameObject)) as GameObject;
		if(targetGo == null)
		{
			return;
		}
		GameObject tempGo = GameObject.Instantiate(targetGo) as GameObject;
		mainCamera = tempGo.GetComponentInChildren<Camera>();
		tempGo.transform.SetParent(environmentParent.transform);
		
		GameObject animParentobj = Resources.Load("UIPrefabs/ShowCameraAnimParent", typeof(GameObject)) as GameObject;
		if(animParentobj == null)
		{
			return;
		}
		cameraAnimParent = GameObject.Instantiate(animParentobj) as GameObject;
		cameraAnimParent.transform.SetParent(environmentParent.transform);
		cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();
		// The count includes the prefab's own light, so more than one means another light already
		// exists. The prefab's light is then turned off.
		if( FindObjectsOfType<Light>().Length > 1 && tempGo.GetComponentInChildren<Light>() != null)
		{
			tempGo.GetComponentInChildren<Light>().enabled = false;
		}

		// Sets the fixed starting pose. StartPlayDance restores the same values after the dance.
		this.mainCamera.transform.parent.localPosition = new Vector3(-0.0033f, 1.296504f, 5.730361f);
		this.mainCamera.transform.parent.localEulerAngles = new Vector3(10f, -180f, 0f);
		this.mainCamera.transform.localPosition = Vector3.zero;
		this.mainCamera.transform.localEulerAngles = new Vector3(-6.712006f, 0.00124f, -0.00021f);
		mainCamera.targetTexture = videoRenderTexture;
	}

	/// <summary>
	/// Fills up to six slots: the player from the recorded clothes in slot 0, and crew members from
	/// the first crew group in the following slots. It returns early without data, leaving the
	/// arrays unset.
	/// </summary>
	private void InitCharacterData()
	{
		if (recordVideoData == null)
		{
			return;
		}
		if (recordVideoData.allCloths == null || recordVideoData.allCloths.Count < 0)
		{
			return;
		}
		
		characterControllers = new GameCharacterController[6];
		shadowControllers = new GamePlayerShadowController[6];
		characterAnimators = new Animator[6];
		characterParent = new GameObject[6];
		characterCoroutines = new Coroutine[6];

		// The lineup's children named Dummy001 and upward are the standing spots. A missing name
		// leaves that slot's parent null.
		GameObject lineupObj = GameObject.Instantiate(Resources.Load<GameObject>(lineupName)) as GameObject;
		//舞台动画 
		typeControllerAnimation = lineupObj.GetComponent<Animation>();
		// The lineup starts in typeA to match the initial mDanceAnimaType.
		typeControllerAnimation.Play("typeA");

		lineupObj.transform.SetParent(environmentParent.transform);
		for (int i = 0;i < lineupObj.transform.childCount; i++)
		{
			if(lineupObj.transform.Find("Dummy00" + (i + 1).ToString()) != null)
			{
				characterParent[i] = lineupObj.transform.Find("Dummy00" + (i + 1).ToString()).gameObject;
			}
		}
		
		//player创建

		this.characterControllers[0] = this.dressController.CreateNewCharaterTrans("pNewCharacter_main", DressPersonType.tallenor, 0);
		this.mCharacterTrans = this.characterControllers[0].mCharacterTrans;
		//脸部数据已经单独做处理
		List<string> allClothNameList = new List<string>();
		string targetEyeColorName = string.Empty;
		// Empty and helmet entries are skipped. Tops, pom poms, skirts and shoes are also
		// collected for the crew. For a hair item, the third part of the name split on underscores
		// is kept, so a hair name needs at least two underscores.
		for (int i = 0; i < recordVideoData.allCloths.Count; i++)
		{
			if(string.IsNullOrEmpty(recordVideoData.allCloths[i]))
			{
				continue;
			}
			if(recordVideoData.allCloths[i].ToLower().Contains("helmet"))
			{
				continue;
			}
			if(recordVideoData.allCloths[i].ToLower().Contains("top") 
			   || recordVideoData.allCloths[i].ToLower().Contains("pom_poms") 
			   || recordVideoData.allCloths[i].ToLower().Contains("skirts")
			   || recordVideoData.allCloths[i].ToLower().Contains("shoes"))
			{
				allClothNameList.Add(recordVideoData.allCloths[i]);
			}
			if(recordVideoData.allCloths[i].ToLower().Contains("hair"))
			{
				string curEyeColorName = recordVideoData.allCloths[i];
				targetEyeColorName = curEyeColorName.Split('_')[2];
			}
			// Every non-empty, non-helmet entry is requested on the player, including the items
			// shared with the crew.
			this.characterControllers[0].RequestNewClothByDesign(recordVideoData.allCloths[i], false);
		}
		
		// Placing the root under the first spot with a zero local transform makes the player stand
		// exactly on that spot.
		this.characterControllers[0].mCharacterRootTrans.SetParent(characterParent[0].transform);
		this.characterControllers[0].mCharacterRootTrans.localScale = Vector3.one;
		this.characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
		this.characterControllers[0].mCharacterRootTrans.localEulerAngles = Vector3.zero;
		
		// Morph values are sent later by signal to this transform, so a GameMorphController is
		// attached now.
		this.characterControllers[0].mCharacterTrans.gameObject.AddComponent<GameMorphController>();
		this.dressController.mCharacterTransPlayParticles = this.characterControllers[0].mCharacterTrans;
		this.characterAnimators[0] = this.characterControllers[0].GetComponent<Animator>();
		this.shadowControllers[0] = this.mCharacterTrans.GetComponent<GamePlayerShadowController>();
		
		this.animatorControllerGirl = Resources.Load(girlAnimatorControllerName, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
		this.characterAnimators[0].runtimeAnimatorController = animatorControllerGirl;
		// Animators stay off until StartPlayDance, so the characters hold still while the clothes
		// load.
		this.characterAnimators[0].enabled = false;

		//crew数据
		List<CrewRoleData> pCrewRoleDataList = this.gameData.crewGroupsList[0];		
		for (int i = 0; i < pCrewRoleDataList.Count; i++)
		{
			DressPersonType tempType = (pCrewRoleDataList[i].isGirl ? DressPersonType.tallenor : DressPersonType.boy);
			this.characterControllers[i + 1] = this.dressController.CreateNewCharaterTrans("pNewCharacter_" + (i + 1), tempType, 0);

			string[] allTempCloths = pCrewRoleDataList[i].allCloths.ToArray();
			for (int j = 0; j < allTempCloths.Length; j++)
			{
				this.characterControllers[i + 1].RequestNewClothByDesign(allTempCloths[j], false);
			}
			
			// Crew members also receive the player's shared items, requested after their own
			// clothes.
			string[] allScoreCloths = allClothNameList.ToArray();
			for (int j = 0; j < allScoreCloths.Length; j++)
			{
				this.characterControllers[i + 1].RequestNewClothByDesign(allScoreCloths[j], false);
			}
			// Each makeup tool of the crew member is applied through its own crew role controller.
			GameCrewRoleController pGameCrewRoleController = characterControllers[i + 1].gameObject.AddComponent<GameCrewRoleController>();
			allTempCloths = pCrewRoleDataList[i].allMakeupTools.ToArray();
			for (int j = 0; j < allTempCloths.Length; j++)
			{
				pGameCrewRoleController.SetMakeupData(allTempCloths[j]);
			}
			
			this.characterAnimators[i + 1] = this.characterControllers[i + 1].GetComponent<Animator>();
			string targetAnimationController = (pCrewRoleDataList[i].isGirl) ? girlAnimatorControllerName : boyAnimatorControllerName;
			this.characterAnimators[i + 1].runtimeAnimatorController = Resources.Load(targetAnimationController, typeof(RuntimeAnimatorController) ) as RuntimeAnimatorController;
			this.characterAnimators[i + 1].enabled = false;
			this.shadowControllers[i + 1] = this.characterControllers[i + 1].GetComponent<GamePlayerShadowController>();

			this.characterControllers[i + 1].mCharacterRootTrans.SetParent(characterParent[i + 1].transform);
			this.characterControllers[i + 1].mCharacterRootTrans.localScale = Vector3.one;
			this.characterControllers[i + 1].mCharacterRootTrans.localPosition = Vector3.zero;
			this.characterControllers[i + 1].mCharacterRootTrans.localEulerAngles = Vector3.zero;
			
			this.characterControllers[i + 1].mCharacterTrans.gameObject.AddComponent<GameMorphController>();
		}
	}

	/// <summary>
	/// Each named prefab under Show is loaded and spawned. Mask-move parts and an Effect child are
	/// removed. Every model except lights moves 0.8 units forward. The curtain model and the music
	/// model are remembered, and a name without a matching prefab is skipped.
	/// </summary>
	private void InitSceneModels()
	{
		if (recordVideoData == null)
		{
			return;
		}
		for (int i = 0; i < recordVideoData.sceneModels.Count; i++)
		{
			if(string.IsNullOrEmpty(recordVideoData.sceneModels[i]))
			{
				continue;
			}

			GameObject loadGO = Resources.Load("Show/" + recordVideoData.sceneModels[i], typeof(GameObject)) as GameObject;

			if (loadGO == null)
			{
				continue;
			}

			GameObject resultGO = Instantiate(loadGO) as GameObject;
			VenueMaskMove[] tempArr = resultGO.GetComponentsInChildren<VenueMaskMove>();
			for (int j = 0; j < tempArr.Length; j++)
			{
				Destroy(tempArr[j].gameObject);
			}
			Transform tempTrans = resultGO.transform.FindChild("Effect");
			if(tempTrans != null)
			{
				Destroy(tempTrans.gameObject);
			}

			resultGO.transform.SetParent(environmentParent.transform);

			if(!resultGO.name.ToLower().Contains("light") )
			{
				resultGO.transform.localPosition = Vector3.forward * 0.8f;
			}
			if(resultGO.transform.name.ToLower().Contains("curtain"))
			{
				curCurtainParent = resultGO;
			}
			else if (resultGO.transform.name.ToLower().Contains("music"))
			{
				curMusicParent = resultGO;
				// The music source is silenced now and routed to the first mixer group matching
				// Music. PlayAnimBgMusic starts it once the dance begins.
				AudioSource pAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
				if(pAudioSource != null)
				{
					pAudioSource.playOnAwake = false;
					pAudioSource.Stop();
					AudioMixer masterMixer = Resources.Load<AudioMixer>("TTMasterMixer");
					pAudioSource.outputAudioMixerGroup = masterMixer.FindMatchingGroups("Music")[0];
				}

				// A picked song starts preparing here, early, because StartPlayDance later waits
				// for that preparation to finish.
				if (recordVideoData.isPickedSong)
				{
					PlayPickedSong();
				}
			}
		}
	}
	
	/// <summary>
	/// Copies the recorded segment order without negative indices. It leaves an empty list when
	/// there is no data.
	/// </summary>
	private void InitAnimData()
	{
		animIndexList = new List<int>();
		if(recordVideoData == null)
		{
			return;
		}			
		if(recordVideoData.animOrderIndex == null)
		{
			return;
		}
		for (int i = 0; i < recordVideoData.animOrderIndex.Count; i++)
		{
			if(recordVideoData.animOrderIndex[i] < 0)
			{
				continue;
			}
			animIndexList.Add(recordVideoData.animOrderIndex[i]);
		}
	}	
	
	/// <summary>
	/// Spawns the effects prefab slightly back from the stage. It then parses entries of the form
	/// index,name, where the index counts 0.1-second ticks of StartPlayDanceEffect, so index 25
	/// fires at about 2.5 seconds. Entries whose index does not parse are skipped.
	/// </summary>
	private void InitDanceEffectData()
	{
		effectDataList = new List<RecordEffectData>();
		GameObject targetGO = Resources.Load("UIPrefabs/ShowPlayDanceEffects", typeof(GameObject)) as GameObject;
		if(targetGO == null)
		{
			return;
		}
		
		GameObject go = GameObject.Instantiate(targetGO) as GameObject;
		go.transform.SetParent(environmentParent.transform);
		go.transform.localPosition = Vector3.back * 0.3f;
		roseParticle = go.transform.FindChild("RosePartile");
		if(recordVideoData == null || recordVideoData.danceEffectData == null)
		{
			return;
		}
		for (int i = 0; i < recordVideoData.danceEffectData.Count; i++)
		{
			if(string.IsNullOrEmpty(recordVideoData.danceEffectData[i]))
			{
				continue;
			}
			string[] temsDsataArr = recordVideoData.danceEffectData[i].Split(',');
			int index = -1;
			if (!int.TryParse(temsDsataArr[0], out index))
			{
				continue;
			}
			effectDataList.Add(new RecordEffectData(index, temsDsataArr[1]));
		}
	}
	
	/// <summary>
	/// Parses entries of the form StepName,value into the dictionary. A later entry for the same
	/// step replaces the earlier one, and a step name that is not a DesignFaceStep makes Enum.Parse
	/// throw.
	/// </summary>
	private void InitMorphData()
	{
		morphDataDic = new Dictionary<DesignFaceStep, int>();
		string morphValue = string.Empty;
		if( recordVideoData == null || recordVideoData.morphData == null)
		{
			return;
		}
		for (int i = 0; i < recordVideoData.morphData.Count; i++)
		{
			if(string.IsNullOrEmpty(recordVideoData.morphData[i]))
			{
				continue;
			}
			string[] temsDsataArr = recordVideoData.morphData[i].Split(',');
			int value = 0;
			if (!int.TryParse(temsDsataArr[1], out value))
			{
				continue;
			}
			DesignFaceStep step = (DesignFaceStep)System.Enum.Parse(typeof(DesignFaceStep), temsDsataArr[0]);
			if (morphDataDic.ContainsKey(step))
			{
				morphDataDic.Remove(step);
			}
			
			morphDataDic.Add(step, value);
		}
	}
	
	/// <summary>
	/// Crew slot i takes skin colour and fat from crew data i-1. The player gets the fat index of
	/// crew data 0 and then every recorded face morph. It needs the characters built by
	/// InitCharacterData.
	/// </summary>
	private void ProcessMorphDataToCharacter()
	{
		List<CrewRoleData> pCrewRoleDataList = this.gameData.crewGroupsList[0];
		for (int i = 1; i < characterControllers.Length; i++)
		{
			if(characterControllers[i] != null)
			{
				GameCrewRoleController pGameCrewRoleController = characterControllers[i].gameObject.AddComponent<GameCrewRoleController>();
				pGameCrewRoleController.SetSkinColor(pCrewRoleDataList[i - 1].colorIndex);
				gameData.setTargetMorphValueByIndexSignal.Dispatch(characterControllers[i].mCharacterTrans, DesignFaceStep.Fat, pCrewRoleDataList[i - 1].fatIndex);
			}
		}

		GameMorphController pMorphController = characterControllers[0].GetComponent<GameMorphController>();
		if(pMorphController == null)
		{
			pMorphController = characterControllers[0].gameObject.AddComponent<GameMorphController>();
		}
		gameData.setTargetMorphValueByIndexSignal.Dispatch(characterControllers[0].mCharacterTrans, DesignFaceStep.Fat, pCrewRoleDataList[0].fatIndex);
		foreach (DesignFaceStep pType in morphDataDic.Keys)
		{
			gameData.setTargetMorphValueByIndexSignal.Dispatch(this.mCharacterTrans, pType, morphDataDic[pType]);
		}
	}
	
	/// <summary>
	/// Adds a default eyelash when none is listed, appending to the recorded list itself. A reused
	/// video object therefore already has it next time. Each tool with a material becomes an asset
	/// entry that holds an instanced copy of its first material.
	/// </summary>
	private void InitMakeupData()
	{
		makeupDataList = new List<TallenorAssetData>();
		if( recordVideoData == null || recordVideoData.allMakeupTools == null)
		{
			return;
		}
		bool hasEyelash = false;
		for(int i =0;i<recordVideoData.allMakeupTools.Count;i++)
		{
			if(recordVideoData.allMakeupTools[i].Contains("eyelash"))
			{
				hasEyelash = true;
			}
		}
		if(!hasEyelash)
		{
			recordVideoData.allMakeupTools.Add("eyelash_001_1");
		}
		for (int i = 0; i < recordVideoData.allMakeupTools.Count; i++)
		{
			if(string.IsNullOrEmpty(recordVideoData.allMakeupTools[i]))
			{
				continue;
			}
			
			TallenorAssetsHolder pAssetHolder = tallenorAssetsManager.GetTallenorAssetsHolderById(recordVideoData.allMakeupTools[i]);
			if( pAssetHolder.materialHolderList == null || pAssetHolder.materialHolderList.Count < 1)
			{
				continue;
			}
			
			TallenorAssetData pTempAssetData = new TallenorAssetData();
			pTempAssetData.InitAssetData(pAssetHolder);
			
			Material pMat = Resources.Load<Material>(pAssetHolder.materialHolderList[0].materialPath);
			if(pMat == null)
			{
				continue;
			}
			pMat = GameObject.Instantiate(pMat) as Material;
			pTempAssetData.targetMats.Add(pMat);
			makeupDataList.Add(pTempAssetData);
		}
	}
	
	/// <summary>
	/// Runs once per stage. Each makeup item is matched by category to a renderer name, and a new
	/// copy of the Show/MakeupMat material with the item's texture is appended to that renderer, so
	/// it layers over the existing materials. Categories without a mapping are skipped.
	/// </summary>
	private void ProcessMakeupDataToCharacter()
	{
		if(hasAddMakeupData)
		{
			return;
		}
		hasAddMakeupData = true;

		foreach (TallenorAssetData pTempMakeupData in makeupDataList)
		{
			string pChildName = string.Empty;
			switch(pTempMakeupData.targetCategoryType)
			{
				case AssetCategoryType.Makeup_Lipstick:
				case AssetCategoryType.Makeup_Lipgloss:
				case AssetCategoryType.Makeup_Cheek:
				case AssetCategoryType.Makeup_Painting:
					pChildName = "head";
					break;
				case AssetCategoryType.Makeup_Eyeline:
				case AssetCategoryType.Makeup_EyeShadow:
					pChildName = "eyeshadow";
					break;
				case AssetCategoryType.Makeup_Eyelash:
                    pChildName = "eyelash";
				    break;
				}

                if (pTempMakeupData.targetMats[0] == null)
                {
                    continue;
                }

				if(string.IsNullOrEmpty(pChildName))
				{
					continue;
				}

				SkinnedMeshRenderer pTargetRend = GetTargetRenderByName(pChildName);
				if(pTargetRend == null)
				{
					continue;
				}
				Material pMat = Resources.Load("Show/MakeupMat", typeof(Material)) as Material;				
				Material pNewMat = Material.Instantiate(pMat) as Material;
				pNewMat.mainTexture = pTempMakeupData.targetMats[0].mainTexture;

				List<Material> pTempMaterial = new List<Material>();
				for (int i = 0; i < pTargetRend.materials.Length; i++)
				{
					pTempMaterial.Add(pTargetRend.materials[i]);
				}

				pTempMaterial.Add(pNewMat);
				pTargetRend.materials = pTempMaterial.ToArray();
		}
	}
	
	/// <summary>
	/// Returns the first skinned mesh renderer under the player whose name contains the given text,
	/// or null when none does.
	/// </summary>
	private SkinnedMeshRenderer GetTargetRenderByName(string pName)
	{
		SkinnedMeshRenderer pTemp = null;
		SkinnedMeshRenderer[] pList = mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int i = 0; i < pList.Length; i++)
		{
			if(pList[i].name.Contains(pName))
			{
				pTemp = pList[i];
				break;
			}
		}
		return pTemp;
	}

	/// <summary>
	/// Cleans each makeup entry and drops the stage references. Only the player slot of the
	/// controller array is cleared, and the player's animator loses its controller.
	/// </summary>
	private void ClearVideoData()
	{
		if(makeupDataList != null)
		{
			for (int i = 0; i < makeupDataList.Count; i++)
			{
				makeupDataList[i].CleanAll();
			}
		}
		hasAddMakeupData = false;
		makeupDataList = null;
		roseParticle = null;
		if(effectDataList != null)
		{
			for (int i = 0; i < effectDataList.Count; i++)
			{
				effectDataList[i] = null;
			}
		}
		effectDataList = null;
		animIndexList = null;
		curCurtainParent = null;
		curMusicParent = null;
		mainCamera = null;
		cameraAnimParent = null;
		if(characterControllers != null && characterControllers.Length > 0)
		{
			characterControllers[0] = null;
		}
		mCharacterTrans = null;
		if(characterAnimators != null && characterAnimators.Length > 0 && characterAnimators[0] != null)
		{
			characterAnimators[0].runtimeAnimatorController = null;
		}
	}

	/// <summary>
	/// The three star buttons give one, two or three stars. The finish button closes like the back
	/// button does. The special-offer button only logs events.
	/// </summary>
	private void ProcessNameButtonClickEvent (string pName)
	{
	    switch (pName)
	    {
	        case "VotingStar0":
	            ProcessStars(1, true);
	            break;
	        case "VotingStar1":
	            ProcessStars(2, true);
	            break;
	        case "VotingStar2":
	            ProcessStars(3, true);
	            break;
	        case "VotingStarFinished":
	            this.votingFinished = true;
	            isClickVoteClose = true;
	            this.CloseVideoPopup();
	            break;
	        case "VideoSpecialOffer":
	            {
					pluginManager.LogEvent ("Voting_popup_click_on_special_offer");
                    pluginManager.LogEvent ("Special_offer_click");
	            }
	            break;
	        default:
	            break;
	    }
	}
	
	/// <summary>
	/// closeVideo stops a second close while teardown runs, and StopVideoAndBack clears it at the
	/// end. This stops the camera and dance coroutines immediately and leaves the rest to
	/// StopVideoAndBack.
	/// </summary>
	private void CloseVideoPopup()
	{
		if (!closeVideo)
		{
			if (gameData.CurSceneID == GameSceneID.MainScene)
			{
				gameData.enableMeshRenderCloth.Dispatch(false);
			}

			if(gameData.CurSceneID != GameSceneID.Show)
			{
				gameData.curMapPopupStatus = 1;
			}
			isPlayingVideo = false;
			isOpen = false;
			grayBgImage.SetActive(false);
			replayButton.SetActive(false);
			mDanceAnimaType = DanceAnimationType.TypeA;
			if(camraCoroutine != null)
			{
				StopCoroutine(camraCoroutine);
			}
			if(this.cameraAnimator != null)
			{
				// Playing the Empty state puts the camera rig back at rest.
				this.cameraAnimator.Play("Empty", 0, 0);
			}
			for (int i = 0; i < characterCoroutines.Length; i++)
			{
				if(characterCoroutines[i] != null)
				{
					StopCoroutine(characterCoroutines[i]);
				}
			}
			if(charaterAnimationCoroutine != null)
			{
				StopCoroutine(charaterAnimationCoroutine);
			}

			if(gameData.CurSceneID != GameSceneID.Show)
			{
				pluginManager.ShowSceneEndDurationFlurry(popupName, false);
				pluginManager.LogEvent("Rank_Watch_Video_Completed");
			}


			closeVideo = true;
			StartCoroutine(StopVideoAndBack());
		}
	}
	
	/// <summary>
	/// Lights the first pTapedIndex stars, so 2 lights stars 0 and 1. A click after playback has
	/// ended shows the top shield and closes about 3.3 seconds later: 0.3 seconds until
	/// VoteToCloseVideo, plus its 3-second invoke. A click during playback is handled by
	/// StartPlayDance through voteFinishedTime.
	/// </summary>
	private void ProcessStars(int pTapedIndex, bool pIsClicked = false)
	{
		if(pTapedIndex > 0)
		{
			isVoted = true;
		}
		if(pIsClicked)
		{
			if (!this.mainController.isGuideOver && gameData.CurSceneID == GameSceneID.Show 
			    && !recordStateModel.GetBool("FirstTimeFlow_13a_Vote"))
			    {
			        pluginManager.LogEvent("FirstTimeFlow_13a_Vote");
			        recordStateModel.SetData("FirstTimeFlow_13a_Vote", true);
			}

			if(gameData.CurSceneID != GameSceneID.Show)
			{
				pluginManager.LogEvent("Rank_Watched_Video_Vote");
			}

			if (!haveVote)
			{
				soundManager.PlaySound(CustomSoundMapping.Map.ShowVoteEffect, SoundLayer.Main, false);
				voteFinishedTime = Time.time + 3f;
			}
			haveVote = true;
			votingFinished = true;
			if (!gameData.isPlayingRecord)
			{
				topShieldBg.transform.localScale = Vector3.one;
				this.Invoke("VoteToCloseVideo",0.3f);
			}
		}
		
		this.votingTip.SetActive(false);
		for (int i = 0; i < 3; i++)
		{
			this.votingStars[i].transform.GetChild(0).localScale = Vector3.zero;
		}
		for (int i = 0; i < pTapedIndex; i++)
		{
			this.votingStars[i].transform.GetChild(0).localScale = Vector3.one;
		}
	}


	private void ShowVotingTip()
	{
		if (!haveVote)
		{
			this.votingTip.SetActive(true);
		}
	}

	/// <summary>
	/// Schedules the close 3 seconds later with Invoke, giving the vote time to register.
	/// </summary>
	private void VoteToCloseVideo()
	{
		this.Invoke("CloseVideoPopup",3f);

	}
	
	/// <summary>
	/// The playback timeline. It waits for clothes, applies morphs and makeup, poses everyone in
	/// Idle, waits for delayPlayVideo and the song, then runs 15 seconds of dance. Afterwards it
	/// resets the camera and shows the replay button. It closes only if a vote or close has marked
	/// voting finished.
	/// </summary>
	private IEnumerator StartPlayDance()
	{
		if (gameData.CurSceneID == GameSceneID.Show && !GameMainController.Instance.isGuideOver)
		{
			GamePluginManager.Instance.LogEvent("FirstTimeFlow_12a_Voting_Video_Started");
		}
		this.replayButton.SetActive(false);
		this.startPlayButton.SetActive(false);
		transitionParent.transform.localScale = Vector3.zero;
		transitionParent.transform.GetChild(0).localScale = Vector3.zero;
		grayBgImage.SetActive(false);
		animIsPlaying = true;
		if(this.characterControllers[0] == null)
		{
			yield break;
		}
		while (!this.characterControllers[0].IsAllClothReady)
		{
			yield return new WaitForEndOfFrame();
		}
		gameData.enableMeshRenderCloth.Dispatch(true);
		ProcessMorphDataToCharacter();
		ProcessMakeupDataToCharacter();
		for (int i = 0; i < characterAnimators.Length; i++)
		{
			if (characterAnimators[i] != null)
			{
				characterAnimators[i].enabled = true;
				characterAnimators[i].Play("Idle", 0, 0);
			}
		}
		for (int i = 0; i < shadowControllers.Length; i++)
		{
			if( shadowControllers[i] == null)
			{
				continue;
			}
			shadowControllers[i].offsetPos = Vector3.up * 0.01f;
		}
		
		// Animators run for one frame so the Idle pose is applied, then they are frozen until
		// playback begins.
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < characterAnimators.Length; i++)
		{
			if (characterAnimators[i] != null)
			{
				characterAnimators[i].enabled = false;
			}
		}
		
		this.gameData.videoIsReady = true;
		// Another part of the game can hold playback here while videoIsReady is already true.
		while (this.gameData.delayPlayVideo)
		{
			yield return new WaitForEndOfFrame();
		}

		yield return WaitForSongPrepare();
		
		for (int i = 0; i < characterAnimators.Length; i++)
		{
			if (characterAnimators[i] != null)
			{
				characterAnimators[i].enabled = true;
			}
		}

		// This 15.5-second deadline matches the progress bar's length, so the end screen waits for
		// the bar to finish.
		float pTimeCount = Time.time + 15.5f;
		ProgressBarCoro = StartCoroutine(StartProgressBar());
		gameData.canPlayDanceEffect = true;
		playDanceEffectCoro = StartCoroutine(StartPlayDanceEffect());
		isPlayingVideo = true;
		
		yield return new WaitForSeconds(0.1f);
		PlayAnimBgMusic();
		isCameraAnimPlaying = true;
		charaterAnimationCoroutine = StartCoroutine(PlayCharaterAniamtion());
		// The dance always gets a fixed 15 seconds. After that every animation, effect and sound
		// of the show is stopped.
		yield return new WaitForSeconds(15f);
		if(camraCoroutine != null)
		{
			StopCoroutine(camraCoroutine);
		}
		cameraAnimator.Play("Empty", 0, 0);
		gameData.stopPlayDanceEffectSignal.Dispatch();
		for (int i = 0; i < characterCoroutines.Length; i++)
		{
			if(characterCoroutines[i] != null)
			{
				StopCoroutine(characterCoroutines[i]);
			}
		}
		if(charaterAnimationCoroutine != null)
		{
			StopCoroutine(charaterAnimationCoroutine);
		}
		StopAnimBgMusic(true);
		soundManager.StopSoundLayer(SoundLayer.Main);
		isCameraAnimPlaying = false;
		
		// If the popup was closed during the dance, StopVideoAndBack has already taken over
		// cleanup.
		if(closeVideo)
		{
			yield break;
		}
		animIsPlaying = false;
		yield return new WaitForSeconds(0.1f);
		while (pTimeCount > Time.time)
		{
			yield return new WaitForEndOfFrame();
		}
		
		gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, "Light_Effect_unSelect");
		gameData.canPlayDanceEffect = false;
		this.mainCamera.transform.parent.localPosition = new Vector3(-0.0033f, 1.296504f, 5.730361f);
		this.mainCamera.transform.parent.localEulerAngles = new Vector3(10f, -180f, 0f);
		this.mainCamera.transform.localPosition = Vector3.zero;
		this.mainCamera.transform.localEulerAngles = new Vector3(-6.712006f, 0.00124f, -0.00021f);

		// After a vote the top shield covers the stars, so a second vote cannot be given.
		if (votingFinished)
		{
			topShieldBg.transform.localScale = Vector3.one;
		}
		ShowVotingTip();
		for (int i = 0; i < characterAnimators.Length; i++)
		{
			if (characterAnimators[i] != null)
			{
				characterAnimators[i].enabled = true;
				characterAnimators[i].Play("Idle", 0, 0);
			}
		}
		grayBgImage.SetActive(true);
		replayButton.SetActive(true);
		yield return new WaitForEndOfFrame();
		for (int i = 0; i < characterAnimators.Length; i++)
		{
			if (characterAnimators[i] != null)
			{
				characterAnimators[i].enabled = false;
			}
		}
		yield return new WaitForSeconds(0.5f);
		yield return new WaitForEndOfFrame();
		yield return new WaitForEndOfFrame();
		
		// Clearing the flag lets a later star click use the Invoke path in ProcessStars to close
		// the popup.
		gameData.isPlayingRecord = false;
		gameData.popupVideoPlayEndSignal.Dispatch();
		if (votingFinished)
		{
			// Waits until 3 seconds after the first vote before closing.
			while (voteFinishedTime > Time.time)
			{
				yield return new WaitForEndOfFrame();
			}
			
			CloseVideoPopup();

		}
	}

	/// <summary>
	/// Plays three segments from animIndexList. When the formation type changes, it first plays the
	/// lineup transition and its character clips, waiting 1.8 or 1.833 seconds. Then it starts that
	/// segment's camera move, sound and per-character clip lists, and waits the segment length.
	/// Meanwhile it restarts the sound up to two times if it stops.
	/// </summary>
	private IEnumerator PlayCharaterAniamtion()
	{
		for (int i = 0; i < 3; i++)
		{
			if(animIndexList == null)
			{
				yield break;
			}
			int animIndex = animIndexList[i];
			if(animIndex < 0)
			{
				continue;
			}
			bool isChangeType = SetAniamiotnType(animIndex);
			if(isChangeType && mDanceAnimaType == DanceAnimationType.TypeA)
			{
				typeControllerAnimation.Play("b_a");
				for (int charaterindex = 0; charaterindex < characterAnimators.Length; charaterindex ++)
				{
					characterAnimators[charaterindex].Play(gameData.danceAnimName_TypeB_A[charaterindex],0,0);
				}
				yield return new WaitForSeconds(1.8f);
			}
			else if(isChangeType && mDanceAnimaType == DanceAnimationType.TypeB)
			{
				typeControllerAnimation.Play("a_b");
				for (int charaterindex = 0; charaterindex < characterAnimators.Length; charaterindex ++)
				{
					characterAnimators[charaterindex].Play(gameData.danceAnimName_TypeA_B[charaterindex],0,0);
				}
				yield return new WaitForSeconds(1.833f);
			}
			if(mDanceAnimaType == DanceAnimationType.TypeA)
			{
				camraCoroutine = StartCoroutine(PlayCameraAnim(gameData.camraAnimName_TypeA[animIndex]));
			}
			if(mDanceAnimaType == DanceAnimationType.TypeB)
			{
				camraCoroutine = StartCoroutine(PlayCameraAnim(gameData.camraAnimName_TypeB[animIndex]));
			}

			this.mainController.PlaySound(gameData.GetAudioNameByAnimIndex(animIndex), false);
			
			for (int characterIndex = 0; characterIndex < characterAnimators.Length; characterIndex++)
			{
				// Character slot n reads position data n+1, so the player uses posData_1.
				characterCoroutines[characterIndex] = StartCoroutine(PlayCharacterAnimation(characterAnimators[characterIndex], GetAniamtionDataInformation(animIndex, characterIndex + 1),false));
			}
			
			float pTimeLength = mDanceAnimaType == DanceAnimationType.TypeA ? gameData.danceAnimTime_TypeA[animIndex] : gameData.danceAnimTime_TypeB[animIndex];
			float pTime = Time.time + pTimeLength;
			int pCount = 0;
			while(pTime > Time.time)
			{
				if(pCount < 2)
				{
					if(!this.mainController.audioSource.isPlaying)
					{
						this.mainController.PlaySound(gameData.GetAudioNameByAnimIndex(animIndex), false);
						pCount ++;
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}
	}
	
	/// <summary>
	/// Plays the listed states one after another, moving on when normalized time reaches 1, meaning
	/// one full pass of the state. The frame wait after Play lets the animator report the new state
	/// before it is checked.
	/// </summary>
	private IEnumerator PlayCharacterAnimation(Animator pAnimator, List<string> pAnimationData, bool isDesign = true)
	{
		if(pAnimator == null)
		{
			yield break;
		}
		int count = 0;
		while (count < pAnimationData.Count)
		{
			if(pAnimator == null)
			{
				yield break;
			}
			pAnimator.Play(pAnimationData[count],0,0);
			yield return new WaitForEndOfFrame();
			while (pAnimator != null && pAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1) //播放的时间大于 1.0 则为一个循环
			{
				yield return new WaitForEndOfFrame();
			}
			count ++;
		}
	}
	
	/// <summary>
	/// Returns true only when the formation switches. In TypeA, an index not found in the TypeA
	/// data switches to TypeB. In TypeB, an index found in neither dictionary keeps TypeB and
	/// returns false.
	/// </summary>
	private bool SetAniamiotnType(int pIndex)
	{
		bool isChangeTempType = false;
		if(mDanceAnimaType == DanceAnimationType.None || mDanceAnimaType == DanceAnimationType.TypeA )
		{
			if(gameData.danceAnimData_TypeA.ContainsKey(pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeA;
			}
			else 
			{
				mDanceAnimaType = DanceAnimationType.TypeB;
				isChangeTempType = true;
			}
		}
		else if( mDanceAnimaType == DanceAnimationType.TypeB )
		{
			if(gameData.danceAnimData_TypeB.ContainsKey(pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeB;
			}
			else if(gameData.danceAnimData_TypeA.ContainsKey(pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeA;
				isChangeTempType = true;
			}
		}
		return isChangeTempType;
	}
	
	/// <summary>
	/// Position 1 to 6 selects the matching list from the current type's data. Any other position
	/// returns null.
	/// </summary>
	private List<string> GetAniamtionDataInformation(int pIndex, int pPos)
	{
		if(mDanceAnimaType == DanceAnimationType.TypeA)
		{
			switch(pPos)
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
			}
		}
		else
		{
			switch(pPos)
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
		}
		return null;
	}	
	
	/// <summary>
	/// Maps 0, 1 and 2 to the entry, dance and end camera states. The dance state sets the Short
	/// parameter when exactly eight segments are listed. Afterwards it keeps the camera on the rig
	/// each frame while isCameraAnimPlaying stays true.
	/// </summary>
	private IEnumerator StartPlayCameraAnim(int pIndex)
	{
		if(cameraAnimParent == null)
		{
			Debug.LogError("cameraAnimParent is null !");
			yield break;
		}
		this.cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();
		if(this.cameraAnimator == null)
		{
			Debug.LogError("cameraAnimator is null !");
			yield break;
		}
		int pAnimCount = animIndexList.Count;
		string pStateName = string.Empty;
		switch(pIndex)
		{
		case 0://StartEntry
			pStateName = "StartEntry";
			break;
		case 1://DanceEntry
			pStateName = "stage_dance_001";
			if(pAnimCount == 8)
			{
				this.cameraAnimator.SetBool("Short", true);
			}
			else
			{
				this.cameraAnimator.SetBool("Short", false);
			}
			break;
		case 2://EndEntry
			pStateName = "End";
			break;
		}

		if(string.IsNullOrEmpty(pStateName))
		{
			yield break;
		}
		this.cameraAnimator.Play(pStateName, 0, 0);
		
		Transform pFollowTrans = cameraAnimParent.transform.GetChild(0).FindChild("camera");
		Transform pFocusTrans = cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");
		while (isCameraAnimPlaying)
		{
			yield return new WaitForEndOfFrame();
			this.mainCamera.transform.parent.position = pFollowTrans.position;
			if(pIndex != 100)
			{
				this.mainCamera.transform.LookAt(pFocusTrans);
			}
			else
			{
				Vector3 pCharacterPos = this.characterAnimators[0].transform.GetChild(0).position;
				pCharacterPos.y = 1.2f;
				Vector3 pDir = pCharacterPos - this.mainCamera.transform.position;
				Quaternion pRotation = Quaternion.LookRotation(pDir);				
				this.mainCamera.transform.rotation = pRotation;
			}
		}
	}
	
	
	/// <summary>
	/// Plays one camera state. Each frame it copies the rig's camera child position and aims at its
	/// cameratarget child, until the state has played once. It stops early if teardown has cleared
	/// mainCamera.
	/// </summary>
	private IEnumerator PlayCameraAnim(string pStateName)
	{
		if(this.cameraAnimator == null)
		{
			Debug.LogError("cameraAnimator is null !");
			yield break;
		}
		if(string.IsNullOrEmpty(pStateName))
		{
			yield break;
		}
		this.cameraAnimator.Play(pStateName, 0, 0);
		
		Transform pFollowTrans = cameraAnimParent.transform.GetChild(0).FindChild("camera");
		Transform pFocusTrans = cameraAnimParent.transform.GetChild(0).FindChild("cameratarget");
		yield return new WaitForEndOfFrame();
		while (cameraAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
		{
			yield return new WaitForEndOfFrame();
			if (this.mainCamera == null)
			{
				yield break;
			}
			this.mainCamera.transform.position = pFollowTrans.position;
			this.mainCamera.transform.LookAt(pFocusTrans);
		}
	}

	/// <summary>
	/// Counts 0.1-second ticks while the dance plays. Effects fire when the head of the list
	/// matches the tick, so entries must be in ascending tick order. Cheers scan from the last
	/// matched index for a tick match.
	/// </summary>
	private IEnumerator StartPlayDanceEffect()
	{
		int pCurIndex = 0;
		timeRecord = 0;
		List<RecordEffectData> pEffectDataList = new List<RecordEffectData>(effectDataList);
		while (animIsPlaying)
		{
			yield return new WaitForSeconds(0.1f);
			timeRecord ++;
			while (pEffectDataList.Count > 0)
			{
				if(pEffectDataList[0].timeIndex == timeRecord)
				{
					gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, pEffectDataList[0].effectName);
					pEffectDataList.RemoveAt(0);
				}
				else
				{
					break;
				}
			}
			for (int i = pCurIndex; i < recordVideoData.cheerAudioList.Count; i++)
			{
				
				if(recordVideoData.cheerAudioList[i] == timeRecord)
				{

					soundManager.PlaySound(CustomSoundMapping.Map.ShowRandomCheer, SoundLayer.Main, false);
					pCurIndex = i;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Fills the bar over 15.5 seconds by adding deltaTime divided by 15.5 each frame. Once per
	/// second it lowers the countdown, clamped to 0 to 15, and ends at zero.
	/// </summary>
	private IEnumerator StartProgressBar()
	{
		totalTime = 15;
		float pTimeCount = Time.time + 1f;
		progressFillBar.fillAmount = 0f;
		SetTimeText(totalTime);

		float pSpeed = 1f / 15.5f;
		float pTime = Time.time + 15.5f;
		while (pTime > Time.time)
		{
			progressFillBar.fillAmount = Mathf.Clamp (progressFillBar.fillAmount + Time.deltaTime * pSpeed, 0f, 1.0f);
			if(pTimeCount < Time.time)
			{
				pTimeCount = Time.time + 1f;
				totalTime = Mathf.Clamp(totalTime - 1, 0, 15);
				
				SetTimeText(totalTime);
			}
			
			yield return new WaitForEndOfFrame();
		}
		
		totalTime = 0;
		
		SetTimeText(totalTime);
	}

	/// <summary>
	/// Formats as minutes and seconds, so 15 becomes 00:15. The background bar moves to the fill
	/// plus a random 0.05 to 0.2 but never moves backward. With a fill of 0.4 and a random 0.1 it
	/// becomes 0.5, clamped to at most 1.
	/// </summary>
	private void SetTimeText(int pTime)
	{
		TimeSpan pTimeSpan = TimeSpan.FromSeconds(pTime);
		timeText.text = string.Format("{0:D2}:{1:D2}",pTimeSpan.Minutes, pTimeSpan.Seconds);
		float pFillBarWidth = progressFillBar.fillAmount + UnityEngine.Random.Range(0.05f, 0.2f);
		pFillBarWidth = pFillBarWidth > progressFillBarBg.fillAmount ? pFillBarWidth : progressFillBarBg.fillAmount;
		progressFillBarBg.fillAmount = Mathf.Clamp(pFillBarWidth, 0, 1);
	}
	
	/// <summary>
	/// Maps an index through gameData.danceAnimIndexDic. It returns the index unchanged when there
	/// is no dictionary or no entry.
	/// </summary>
	private int GetAnimatorAnimIndex(int pIndex)
	{
		if(gameData.danceAnimIndexDic == null)
		{
			return pIndex;
		}
		if(gameData.danceAnimIndexDic.ContainsKey(pIndex))
		{
			return gameData.danceAnimIndexDic[pIndex];
		}
		return pIndex;
	}

	/// <summary>
	/// Tears down after a close. It stops progress, effects and playback, restores the normal
	/// character controller and sound, shows the hidden UI again, destroys the stage, resets the
	/// flags and releases the texture. After one more frame it clears cached data and returns to
	/// the main scene.
	/// </summary>
	private IEnumerator StopVideoAndBack()
	{
		if(ProgressBarCoro != null)
		{
			StopCoroutine(ProgressBarCoro);
		}
		
		gameData.stopPlayDanceEffectSignal.Dispatch();
		gameData.videoIsReady = false;
		initVideoData = false;
		// The pause state is read before it is reset below, so the pause button can be toggled
		// back afterwards.
		bool pPaused = paused;
		gameData.showEffectRoseSingal.Dispatch(2);
		animIsPlaying = false;
		isCameraAnimPlaying = false;
		if(playDanceCoro != null)
		{
			StopCoroutine(playDanceCoro);			
		}
		if(playDanceEffectCoro != null)
		{
			StopCoroutine(playDanceEffectCoro);
		}
		dressController.RemoveCharacterController("pNewCharacter");
		// The current character controller points back at the main one, replacing the stage
		// characters.
		dressController.mCurCharacterController = dressController.mCharacterController;
		
		soundManager.UnPauseSoundLayer (SoundLayer.Music);
		soundManager.StopSoundLayer(SoundLayer.Main);
		yield return new WaitForEndOfFrame ();
		
		transitionParent.transform.localScale = Vector3.zero;
		transitionParent.transform.GetChild(0).localScale = Vector3.zero;
		if(pPaused)
		{
			TallenorSignals.tallenorUIButtonNameSignal.Dispatch("VideoPause");
		}
		gameData.processRecordVideoSignal.Dispatch(false);
		showTargetParent.transform.localScale = Vector3.zero;
		if(hideTargetParent != null)
		{
			hideTargetParent.transform.localScale = Vector3.one;
		}
		if(grayBg != null)
		{
			grayBg.transform.localScale = Vector3.one;
		}
		if(shieldBg != null)
		{
			shieldBg.transform.localScale = Vector3.zero;
		}
		bgImageUI.transform.localScale = Vector3.zero;
		// Destroying the root removes the camera, the lineup with its characters, the models and
		// the effects together.
		Destroy (environmentParent);
		gameData.isPlayingRecord = false;
		topShieldBg.transform.localScale = Vector3.zero;
		closeVideo = false;
		timeRecord = 0;
		paused = false;
		Time.timeScale = 1f;
		
		PauseAnimBgMusic(false);
		StopAnimBgMusic(true);
		soundManager.StopSoundLayer(SoundLayer.Main);
		videoRenderTexture.Release();
		if (dressController.mCharacterRootTrans != null)
		{
			dressController.mCharacterRootTrans.gameObject.SetActive(true);
		}
		ClearVideoData();
		recordVideoData = null;
		yield return new WaitForEndOfFrame();
		// Clearing the cached random video makes the next random opening generate new data.
		gameData.curRandomVideoData = null;
		Resources.UnloadUnusedAssets();
		GC.Collect();
		gameData.ChangeMainSceneIdSignal.Dispatch(GameSceneID.MainScene);
		TallenorSignals.tallenorUIButtonNameSignal.Dispatch("VotingClosePopup");
		gameData.videoPopupIsShow = false;
	}
	
	/// <summary>
	/// Plays nothing when the music layer is muted. Otherwise it starts the prepared picked song
	/// through the music manager, or replays the scene's audio source from the start at full
	/// volume.
	/// </summary>
	private void PlayAnimBgMusic()
	{
		if(soundManager.IsLayerMuted(SoundLayer.Music))
		{
			return;
		}
		if(curMusicParent == null)
		{
			return;
		}
		AudioSource pAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
		if (pAudioSource == null)
		{
			return;
		}

		if (PickedSongAvailable)
		{
			musicManager.MusicPlay();
			m_MusicIsStopped = false;
		}
		else
		{
			pAudioSource.volume = 1.0f;
			pAudioSource.time = 0;
			pAudioSource.Play();
		}
	}
	
	/// <summary>
	/// Always pauses or resumes the Main sound layer. It then pauses or resumes the music through
	/// whichever source is playing it, unless music is muted.
	/// </summary>
	private void PauseAnimBgMusic(bool pPause)
	{
		if (pPause)
		{
			soundManager.PauseSoundLayer (SoundLayer.Main);
		}
		else
		{
			soundManager.UnPauseSoundLayer (SoundLayer.Main);
		}
		if(soundManager.IsLayerMuted(SoundLayer.Music))
		{
			return;
		}
		if(curMusicParent == null)
		{
			return;
		}
		AudioSource pAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
		if (pAudioSource == null)
		{
			return;
		}
		if (PickedSongAvailable && !m_MusicIsStopped)
		{
			if (pPause)
			{
				musicManager.MusicPause();
			}
			else
			{
				musicManager.MusicPlay();
			}
		}
		else
		{
			if (pPause)
			{
				pAudioSource.Pause();
			}
			else
			{
				pAudioSource.Play();
			}
		}
	}
	
	/// <summary>
	/// Stops the controller's sound first. When not immediate and no picked song is used, it fades
	/// the scene source from 1 to 0 over one second, and ChangeAudioVolume stops it at zero.
	/// </summary>
	private void StopAnimBgMusic(bool pAtOnece = false)
	{
		mainController.StopSound ();

		if(soundManager.IsLayerMuted(SoundLayer.Music))
		{
			return;
		}
		if(curMusicParent == null)
		{
			return;
		}
		AudioSource pAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
		if(pAudioSource == null)
		{
			return;
		}
		if(!pAtOnece && !PickedSongAvailable)
		{
			LeanTween.value(gameObject, 1.0f, 0f, 1.0f).setOnUpdate(ChangeAudioVolume);
		}
		else
		{
			if (PickedSongAvailable)
			{
				musicManager.MusicStop();
				m_MusicIsStopped = true;
			}
			else
			{
				pAudioSource.Stop();
			}
		}
	}
	
	/// <summary>
	/// Called for each tween step of the fade. It stops the source once the value reaches zero.
	/// </summary>
	private void ChangeAudioVolume(float pValue)
	{
		if(curMusicParent == null)
		{
			return;
		}
		AudioSource pAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
		if (pAudioSource == null)
		{
			return;
		}
		pAudioSource.volume = pValue;
		if( pValue == 0)
		{
			pAudioSource.Stop();
		}
	}

	/// <summary>
	/// Turns the view rectangle into a normalised camera viewport. For a 1000 by 760 canvas and a
	/// 500 by 380 view centred at (400, 300) from the bottom-left anchor, the rect is x 0.15, y
	/// about 0.145, width 0.5 and height 0.5. Negative offsets clamp to zero.
	/// </summary>
	private void InitModelCameraViewportRect(Camera pCamera)
	{
		RectTransform pCanvasRect = this.GetComponentInParent<CanvasScaler>().GetComponent<RectTransform>();
		if (pCanvasRect == null)
		{
			Debug.LogError("Parent Size Not Get !");
			return;
		}
		float pWidth = pCanvasRect.rect.width;
		float pHeight = pCanvasRect.rect.height;

		
		Vector3 pCenterPos = this.bottomLeftAnchor.transform.InverseTransformPoint(this.viewRectPointTrans.transform.position);

		float pTWidth = this.viewRectSize.x / pWidth;
		float pTHeight = this.viewRectSize.y / pHeight;

		float pTx = Mathf.Clamp(pCenterPos.x - this.viewRectSize.x * 0.5f, 0, float.MaxValue) / pWidth;
		float pTy = Mathf.Clamp(pCenterPos.y - this.viewRectSize.y * 0.5f, 0, float.MaxValue)/ pHeight;

		Rect pTargetRect = new Rect(pTx, pTy, pTWidth, pTHeight);

		pCamera.rect = pTargetRect;
		pCamera.clearFlags = CameraClearFlags.Nothing;

		Debug.LogWarning("rect size " + pTargetRect);
	}
	
	/// <summary>
	/// Hides the store UI once the full version is owned, then moves the video UI to its parent's
	/// origin.
	/// </summary>
	private void InitStoreUI()
	{
		if(TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.FullVersion))
		{
			storeUIParent.transform.localScale = Vector3.zero;
			storeUIParent.transform.localPosition = Vector3.zero;
		}
		videoUIParent.transform.localPosition = Vector3.zero;
	}
	

	public void ClickRestartButtonEvent()
	{
	}
	
	/// <summary>
	/// One parsed effect entry: the 0.1-second tick at which it fires and the effect name sent with
	/// the dance signal.
	/// </summary>
	private class RecordEffectData
	{
		public int timeIndex;
		public string effectName;
		
		public RecordEffectData (int pIndex, string pName)
		{
			timeIndex = pIndex;
			effectName = pName;
		}
	}

	[Inject]
	public MusicSongIsPreparedToPlaySignal songIsPreparedToPlaySignal { get; set; }

	/// <summary>
	/// A muted music layer counts as a failed preparation, so the scene clip is used instead. Apple
	/// Music songs stay preparing until the prepared signal arrives. Other songs are marked ready
	/// at once. The song loops.
	/// </summary>
	private void PlayPickedSong()
	{
		Debug.LogError(this.GetType() + " -> PlayPickedSong : {" + recordVideoData.pickedSongInfo + "}");
		if (soundManager.IsLayerMuted(SoundLayer.Music))
		{
			Debug.LogError("SSS PlayPickedSong IsLayerMuted true");
			OnSongIsPreparedToPlayEvent(false);
			return;
		}
		
		// deal with Apple Music click preview pause issue by song preview lifecycle
		if (recordVideoData.pickedSongInfo.IsSongFromAppleMusic)
		{
			songIsPreparedToPlaySignal.AddListener(OnSongIsPreparedToPlayEvent);
			m_MusicIsPreparing = true;
			m_MusicIsPreparedToPlay = false;
		}
		else
		{
			m_MusicIsPreparing = false;
			m_MusicIsPreparedToPlay = true;
		}

		musicManager.MusicSetLoop(true);
		musicManager.MusicPlayBySongInfo(recordVideoData.pickedSongInfo);
	}

	/// <summary>
	/// Runs once per preparation, since it removes itself as a listener. On failure it stops the
	/// music manager and gives the scene source a fallback clip.
	/// </summary>
	private void OnSongIsPreparedToPlayEvent(bool success)
	{
		Debug.LogError(this.GetType() + " -> OnSongIsPreparedToPlayEvent: " + success + " " + musicManager.MusicIsPlaying());
		songIsPreparedToPlaySignal.RemoveListener(OnSongIsPreparedToPlayEvent);
		m_MusicIsPreparing = false;
		m_MusicIsPreparedToPlay = success;
		if (!m_MusicIsPreparedToPlay)
		{
			musicManager.MusicStop();
			AudioSource pAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
			if (pAudioSource != null)
			{
				pAudioSource.clip = Resources.Load<AudioClip>("Sounds/theatre_dance_music_01");
			}
		}
	}

	/// <summary>
	/// Holds StartPlayDance until an Apple Music song reports whether it can play. For other songs
	/// it ends right away.
	/// </summary>
	private IEnumerator WaitForSongPrepare()
	{
		while (m_MusicIsPreparing)
		{
			yield return new WaitForEndOfFrame();
		}
		yield break;
	}

	/// <summary>
	/// True only when there is video data, it asks for a picked song, and that song prepared
	/// successfully. Otherwise the scene audio source carries the music.
	/// </summary>
	private bool PickedSongAvailable
	{
		get
		{
			return recordVideoData != null && recordVideoData.isPickedSong && m_MusicIsPreparedToPlay;
		}
	}
}
