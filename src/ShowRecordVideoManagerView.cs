/*
 * Replays a saved or randomly generated dance-show recording as a staged 3D scene with six
 * dancers, a following camera, timed effects and music, and then returns to the main scene. A play
 * signal runs StartInitVideoData, which picks a RecordVideoData and builds a new environment root
 * holding the camera rig, lineup, dancers, scene models and effect prefabs. It then starts the
 * StartPlayDance coroutine, which applies morphs and makeup, plays entrances, runs each recorded
 * dance step through PlayCharaterAniamtion, plays the ending and dispatches "VideoBack". The
 * named-button signal sends "VideoBack" to StopVideoAndBack, which stops every coroutine, destroys
 * the environment and restores UI, audio and state. Shared flags such as isCameraAnimPlaying,
 * animIsPlaying, closeVideo and paused coordinate the coroutines running side by side.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using TabTale;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;
using LitJson;

#region MONO
/// <summary>
/// A GameView that also listens for the device back button through IBackButtonService while the
/// view is registered.
/// </summary>
public class ShowRecordVideoManagerView : GameView, IBackButtonListener
{
	/// <summary>
	/// UI hidden (scaled to zero) when playback starts and scaled back to one when it stops.
	/// </summary>
	public GameObject hideTargetParent;

	/// <summary>
	/// Shown while the scene is being prepared, then hidden once the dance starts.
	/// </summary>
	public GameObject transitionParent;

	/// <summary>
	/// Playback UI: shown when the dance starts and hidden in StopVideoAndBack.
	/// </summary>
	public GameObject showTargetParent;

	public GameObject recordUITip;

	/// <summary>
	/// Hidden during playback and restored on stop; both steps skip it when it is null.
	/// </summary>
	public GameObject grayBg;

	/// <summary>
	/// Input shield: collapsed on register and on stop, expanded to full scale while a video is
	/// being set up and played.
	/// </summary>
	public GameObject shieldBg;

	public GameObject backUIButton;

	/// <summary>
	/// Reset to its off state and sprite when a video stops, so the next playback does not start
	/// showing "paused".
	/// </summary>
	[SerializeField]
	private TallenorUIButtonView mPauseBtn;

	[Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GamePlayerDressController dressController { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    private GameCharacterController[] allCharacters;

    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    [Inject]
    public TallenorAssetsManager tallenorAssetsManager { get; set; }

    [Inject]
    public GameMainController mainController { get; set; }

  /// <summary>
  /// True from the moment the dance starts until the ending finishes; the back button pauses only
  /// while this is set.
  /// </summary>
  private bool isPlayingVideo = false;

  /// <summary>
  /// Record currently being played; it is set in StartInitVideoData and set to null again in
  /// StopVideoAndBack.
  /// </summary>
  private RecordVideoData recordVideoData;

  /// <summary>
  /// Root of everything created for one playback; destroying it in StopVideoAndBack removes the
  /// camera, lineup, dancers, scene models and effects together.
  /// </summary>
  private GameObject environmentParent;

  private Camera mainCamera;

  /// <summary>
  /// Animated camera rig; its child "camera" supplies the camera position and "cameratarget" the
  /// look-at point.
  /// </summary>
  private GameObject cameraAnimParent;

  /// <summary>
  /// Six slots: 0 is the main character and 1 to 5 are crew members, matching the lineup anchors
  /// Dummy001 to Dummy006.
  /// </summary>
  private GameCharacterController[] characterControllers;

  private GamePlayerShadowController[] shadowControllers;

  private Animator[] characterAnimators;

  /// <summary>
  /// Main character's transform, used for makeup renderer lookup and face morph targets.
  /// </summary>
  private Transform mCharacterTrans;

  /// <summary>
  /// Kept so ClearVideoData can unload this controller asset after playback.
  /// </summary>
  private RuntimeAnimatorController animatorControllerGirl;

  /// <summary>
  /// One coroutine per dancer for the current dance step; each step overwrites the entries, and
  /// they are stopped at the end and on stop.
  /// </summary>
  private Coroutine[] characterCoroutines;

  private GameObject[] characterParent;

  /// <summary>
  /// Legacy Animation on the lineup that moves the formation: "typeA" at setup, "a_b" and "b_a" for
  /// switches between formations.
  /// </summary>
  public Animation typeControllerAnimation;

  private GameObject curCurtainParent;

  private GameObject curMusicParent;

  /// <summary>
  /// Recorded order of dance-step indices, with negative entries removed.
  /// </summary>
  private List<int> animIndexList;

  /// <summary>
  /// Timed dance effects consumed from the front by StartPlayDanceEffect.
  /// </summary>
  private List<RecordEffectData> effectDataList;

  private Transform roseParticle;

  /// <summary>
  /// Face morph values from the record, keyed by face step; a later entry for the same step
  /// replaces an earlier one.
  /// </summary>
  private Dictionary<DesignFaceStep, int> morphDataDic;

  private List<TallenorAssetData> makeupDataList;

  private bool paused;

  /// <summary>
  /// Set by the first "VideoBack" so later ones are ignored until StopVideoAndBack resets it;
  /// StartPlayDance also checks it to abandon the ending.
  /// </summary>
  private bool closeVideo;

  /// <summary>
  /// Keeps the StartPlayDanceEffect loop running; cleared before the ending and on stop.
  /// </summary>
  private bool animIsPlaying;

  private Coroutine playDanceCoro;

  private Coroutine charaterAnimationCoroutine;

  /// <summary>
  /// Holds only the camera coroutine started for the latest dance step.
  /// </summary>
  private Coroutine camraCoroutine;

  /// <summary>
  /// Loop condition of StartPlayCameraAnim; setting it false ends that camera-follow loop at its
  /// next frame.
  /// </summary>
  private bool isCameraAnimPlaying;

  private Animator cameraAnimator;

  /// <summary>
  /// Number of 0.1 second ticks counted by StartPlayDanceEffect since the dance started; reset to 0
  /// on stop.
  /// </summary>
  private int timeRecord;

  private Coroutine playDanceEffectCoro;

  [Inject]
  public TabTale.MusicManager musicManager { get; set; }

  /// <summary>
  /// Set when a picked song has been stopped, so PauseAnimBgMusic does not start it again on
  /// unpause.
  /// </summary>
  private bool m_MusicIsStopped;

  /// <summary>
  /// While true, WaitForSongPrepare holds StartPlayDance before it starts the show.
  /// </summary>
  private bool m_MusicIsPreparing;

  /// <summary>
  /// One of the three conditions of PickedSongAvailable; false after a failed preparation, so the
  /// scene's AudioSource is used instead.
  /// </summary>
  private bool m_MusicIsPreparedToPlay;

  /// <summary>
  /// Resources paths of the animator controllers given to female and male dancers.
  /// </summary>
  private string girlAnimatorControllerName = "UIPrefabs/ShowAnimController_girl";

    private string boyAnimatorControllerName = "UIPrefabs/ShowAnimController_boy";

    private static Dictionary<string, int> bmn; 

    /// <summary>
    /// Resources path of the lineup prefab holding the Dummy00N anchors.
    /// </summary>
    private string lineupName = "Show/lineup";

    private bool votingFinished = true;

    /// <summary>
    /// Current formation; it starts as TypeA, SetAniamiotnType changes it per step, and
    /// StopVideoAndBack resets it to TypeA.
    /// </summary>
    private DanceAnimationType mDanceAnimaType = DanceAnimationType.TypeA;

    /// <summary>
    /// Hooks the play signal and the named-button signal, registers for the back button, and
    /// collapses the input shield so nothing is blocked before a video starts.
    /// </summary>
    protected override void OnRegister()
	{
		base.OnRegister ();

        gameData.playRecordVideoSignal.AddListener (StartInitVideoData);
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(ProcessNameButtonClickEvent);

        SubscribeToBackButtonEvent();

        if (shieldBg != null)
        {
            shieldBg.transform.localScale = Vector3.zero;
        }
    }

    /// <summary>
    /// Undoes OnRegister, drops the serialized UI references, then unloads unused resources and
    /// forces a garbage collection before the base unregister.
    /// </summary>
    protected override void OnUnRegister()
	{
		hideTargetParent = null;
        transitionParent = null;
        showTargetParent = null;
        recordUITip = null;
        grayBg = null;
        // Clearing the cached random record makes CreateRandomVideoData build a new one the next
        // time this view is used.
        gameData.curRandomVideoData = null;
        UnSubscribeFromBackButtonEvent();

		gameData.playRecordVideoSignal.RemoveListener (StartInitVideoData);
        TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(ProcessNameButtonClickEvent);

        Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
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

    [Inject]
    public TabTale.IBackButtonService backButtonService { get; set; }

    /// <summary>
    /// During playback the back button can only pause, and only after the dance has started; during
    /// setup or the ending it is swallowed. Outside playback it requests "VideoExit". Returning
    /// true always marks the press as handled.
    /// </summary>
    public bool HandleBackButtonPress()
    {
		if (gameData.isPlayingRecord)
		{
			if (isPlayingVideo)
            	TallenorSignals.tallenorUIButtonHandleNameSignal.Dispatch("VideoPause");
		}
		else
			TallenorSignals.tallenorUIButtonHandleNameSignal.Dispatch("VideoExit");
        return true;          
    }

	/// <summary>
	/// Entry point for a playback. A request that arrives while a recording is already playing is
	/// ignored. Otherwise it marks the game as playing, hides the main scene character, pauses the
	/// music layer, chooses the record, swaps the UI and builds the staged scene. Each Init step
	/// parents its objects under environmentParent, so that root must exist first.
	/// </summary>
	private void StartInitVideoData (string pName , bool isRandomVideo)
	{
        if (gameData.isPlayingRecord) return;

        if (shieldBg != null)
        {
            shieldBg.transform.localScale = Vector3.one;
        }
        gameData.ChangeMainSceneIdSignal.Dispatch (GameSceneID.Playing_Saved_Video);

        gameData.processRecordVideoSignal.Dispatch(true);
        gameData.isPlayingRecord = true;

		if (dressController.mCharacterRootTrans != null)
            dressController.mCharacterRootTrans.gameObject.SetActive(false);

        soundManager.PauseSoundLayer(TabTale.SoundLayer.Music);

		if (isRandomVideo)
		{
			CreateRandomVideoData();
		}
		else
		{
			// Stored records are JSON strings; the first one whose showName matches pName is used,
			// marked as not new and written back. If none matches, recordVideoData keeps its
			// value, and the Init steps return early when it is null.
			for (int i = 0; i < recordStateModel.ShowRecordList.Count; i++)
			{
				string showRecordData = recordStateModel.ShowRecordList[i];
				if (string.IsNullOrEmpty (showRecordData))
					continue;

				RecordVideoData areadyRecordVideoData = LitJson.JsonMapper.ToObject<RecordVideoData> (showRecordData);
				string videoName = areadyRecordVideoData.showName;

				if (pName == videoName)
				{
					recordVideoData = areadyRecordVideoData;
					recordVideoData.isNew = false;
					recordStateModel.ShowRecordList[i] = LitJson.JsonMapper.ToJson (recordVideoData);
					// Assigning the list back to the property runs its setter; changing the
					// element in place does not run it.
					recordStateModel.ShowRecordList = recordStateModel.ShowRecordList;
					break;
				}
			}
		}

		transitionParent.transform.localScale = Vector3.one;

		if (hideTargetParent != null)
			hideTargetParent.transform.localScale = Vector3.zero;

		if (grayBg != null)
            grayBg.transform.localScale = Vector3.zero;

        environmentParent = new GameObject ("environmentParent_New");
		environmentParent.transform.position = Vector3.zero;
		environmentParent.transform.rotation = Quaternion.identity;
		environmentParent.transform.localScale = Vector3.one;

        // InitSceneModels may start preparing a picked song here, so m_MusicIsPreparing is already
        // set when StartPlayDance first checks it.
        InitCameraData();
		InitCharacterData();
		InitMakeupData();
		InitSceneModels();
		InitAnimData();
		InitDanceEffectData();
		InitMorphData();

		// Everything was built around the origin; moving the root shifts the whole staged scene
		// 1000 units along x.
		environmentParent.transform.position = Vector3.right * 1000;
		playDanceCoro = StartCoroutine (StartPlayDance());
	}

	/// <summary>
	/// Reuses the random record cached in gameData, so repeated plays during one registration show
	/// the same random video; otherwise it asks the main controller for one and caches it.
	/// </summary>
	private void CreateRandomVideoData()
	{
		if (gameData.curRandomVideoData != null)
		{
			recordVideoData = gameData.curRandomVideoData;
			return;
		}

		gameData.curRandomVideoData = mainController.CreateRandomVideoData();
		recordVideoData = gameData.curRandomVideoData;

	}

	/// <summary>
	/// Instantiates the show camera and the animated camera rig under the environment root. If
	/// either prefab fails to load, it returns early and leaves the later fields unset. A camera
	/// depth of 89 makes it draw after cameras with a lower depth.
	/// </summary>
	private void InitCameraData()
	{
		GameObject mainCameraTemp = Resources.Load("UIPrefabs/ShowRecordCamera", typeof(GameObject)) as GameObject;
		if (mainCameraTemp == null)
		{
			return;
		}
		GameObject curCameraPar = (GameObject)Instantiate(mainCameraTemp);
		mainCamera = curCameraPar.GetComponentInChildren<Camera>();
		mainCamera.depth = 89;
		curCameraPar.transform.SetParent(environmentParent.transform);

		GameObject cameraAnimTemp = Resources.Load("UIPrefabs/ShowCameraAnimParent", typeof(GameObject)) as GameObject;
		if (cameraAnimTemp == null)
		{
			return;
		}
		cameraAnimParent = (GameObject)Instantiate(cameraAnimTemp);
		cameraAnimParent.transform.SetParent(environmentParent.transform);
		cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();

		// With more than one Light already in the scene, the camera prefab's own light is turned
		// off.
		if (FindObjectsOfType<Light>().Length > 1)
        {
            if (curCameraPar.GetComponentInChildren<Light>() != null)
				curCameraPar.GetComponentInChildren<Light>().enabled = false;
		}
    }

	/// <summary>
	/// Builds the six dancers. The main character wears the recorded clothes, and crew members come
	/// from gameData.crewGroupsList[0]. Each dancer gets an animator controller, a shadow
	/// controller and a GameMorphController, and is placed on its lineup anchor at zero local
	/// offset, rotation and unit scale.
	/// </summary>
	private void InitCharacterData()
    {
        if (recordVideoData == null) return;
        if (recordVideoData.allCloths == null || recordVideoData.allCloths.Count < 0)
            return;

        characterControllers = new GameCharacterController[6];
		shadowControllers = new GamePlayerShadowController[6];
		characterAnimators = new Animator[6];
		characterParent = new GameObject[6];
		characterCoroutines = new Coroutine[6];

		GameObject objLineup = (GameObject)Instantiate(Resources.Load<GameObject>(lineupName));
		typeControllerAnimation = objLineup.GetComponent<Animation>();
        typeControllerAnimation.Play("typeA");
		objLineup.transform.SetParent(environmentParent.transform);

        // For i = 0 the name searched is "Dummy001", so anchor k fills characterParent[k - 1].
        for(int i = 0; i < objLineup.transform.childCount; i++)
        {
            if (objLineup.transform.Find("Dummy00" + (i + 1).ToString()) != null)
            {
                characterParent[i] = objLineup.transform.Find("Dummy00" + (i + 1).ToString()).gameObject;
            }
        }

		characterControllers[0] = dressController.CreateNewCharaterTrans ("pNewCharacter_main" , DressPersonType.tallenor , 0);
		mCharacterTrans = characterControllers[0].mCharacterTrans;

		string curHairID = string.Empty;
		List<string> clothsList = new List<string>();
		// Every non-empty, non-helmet entry is put on the main character. Tops, pom_poms, skirts
		// and shoes are also collected so the crew wear the same outfit pieces.
		for (int i = 0 ; i < recordVideoData.allCloths.Count ; i ++)
        {
			if (string.IsNullOrEmpty (recordVideoData.allCloths[i]))
				continue;
			if (recordVideoData.allCloths[i].ToLower().Contains("helmet"))
				continue;
			if (recordVideoData.allCloths[i].ToLower().Contains("top") || recordVideoData.allCloths[i].ToLower().Contains("pom_poms") || recordVideoData.allCloths[i].ToLower().Contains("skirts") || recordVideoData.allCloths[i].ToLower().Contains("shoes"))
				clothsList.Add(recordVideoData.allCloths[i]);
			if (recordVideoData.allCloths[i].ToLower().Contains("hair"))
			{
				string hairID = recordVideoData.allCloths[i];
				// Takes the third underscore-separated part of the hair id, for example "a_b_c"
				// gives "c".
				curHairID = hairID.Split('_')[2];
			}
				characterControllers[0].RequestNewClothByDesign(recordVideoData.allCloths[i] , false);
		}

		characterControllers[0].mCharacterRootTrans.SetParent (characterParent[0].transform);
        characterControllers[0].mCharacterRootTrans.localScale = Vector3.one;
		characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
        characterControllers[0].mCharacterRootTrans.localEulerAngles = Vector3.zero;
        characterControllers[0].mCharacterTrans.gameObject.AddComponent<GameMorphController>();
        // The dress controller is pointed at this playback's main character for particle effects.
        dressController.mCharacterTransPlayParticles = characterControllers[0].mCharacterTrans;

        characterAnimators[0] = characterControllers[0].GetComponent<Animator>();
		shadowControllers[0] = mCharacterTrans.GetComponent<GamePlayerShadowController>();
        animatorControllerGirl = Resources.Load(girlAnimatorControllerName, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;
        characterAnimators[0].runtimeAnimatorController = animatorControllerGirl;

        List<CrewRoleData> allCrewList = gameData.crewGroupsList[0];
		// Crew member i uses slot i + 1, so these arrays hold the main character plus at most five
		// crew members.
		for (int i = 0 ; i < allCrewList.Count ; i ++)
		{
			DressPersonType curPersonType = allCrewList[i].isGirl ? DressPersonType.tallenor : DressPersonType.boy;
			characterControllers[i + 1] = dressController.CreateNewCharaterTrans ("pNewCharacter_"+ (i + 1).ToString() , curPersonType , 0);

			string[] cloths = allCrewList[i].allCloths.ToArray();
			for (int j = 0 ; j < cloths.Length ; j ++)
			{
				characterControllers[i + 1].RequestNewClothByDesign (cloths[j], false);
			}

			string[] commonCloths = clothsList.ToArray();
			for (int j = 0 ; j < commonCloths.Length ; j ++)
			{
				characterControllers[i + 1].RequestNewClothByDesign (commonCloths[j], false);
			}

			// Makeup tools of the crew member are applied through this component, not through the
			// main character's makeup path.
			GameCrewRoleController crewController = characterControllers[i + 1].gameObject.AddComponent<GameCrewRoleController>();

            cloths = allCrewList[i].allMakeupTools.ToArray();
            for (int j = 0 ; j < cloths.Length ; j ++)
            {
                crewController.SetMakeupData(cloths[j]);
			}

			characterAnimators[i + 1] = characterControllers[i + 1].GetComponent<Animator>();

			string animatorControllerName = allCrewList[i].isGirl ? girlAnimatorControllerName : boyAnimatorControllerName;
			characterAnimators[i + 1].runtimeAnimatorController = Resources.Load(animatorControllerName, typeof(RuntimeAnimatorController)) as RuntimeAnimatorController;

			shadowControllers[i + 1] = characterControllers[i + 1].GetComponent<GamePlayerShadowController>();

			characterControllers[i + 1].mCharacterRootTrans.SetParent (characterParent[i + 1].transform);
            characterControllers[i + 1].mCharacterRootTrans.localScale = Vector3.one;
			characterControllers[i + 1].mCharacterRootTrans.localPosition = Vector3.zero;
            characterControllers[i + 1].mCharacterRootTrans.localEulerAngles = Vector3.zero;
            characterControllers[i + 1].mCharacterTrans.gameObject.AddComponent<GameMorphController>();
        }
    }

    /// <summary>
    /// Loads each recorded scene model from "Show/", strips its VenueMaskMove objects and "Effect"
    /// child, and parents it under the environment root. Models whose names contain "light" keep
    /// their prefab position; others are moved 0.8 forward. It also remembers the curtain and music
    /// models by name.
    /// </summary>
    private void InitSceneModels()
	{
		if (recordVideoData == null) return;

		for (int i = 0 ; i < recordVideoData.sceneModels.Count ; i ++)
		{
			if (string.IsNullOrEmpty (recordVideoData.sceneModels[i]))
				continue;

			GameObject curModelTemp = Resources.Load("Show/" + recordVideoData.sceneModels[i] , typeof(GameObject)) as GameObject;
			if (curModelTemp == null)
				continue;
			GameObject curModelObject = (GameObject)Instantiate(curModelTemp);
			VenueMaskMove[] curMoveMaskArray = curModelObject.GetComponentsInChildren<VenueMaskMove>();
			for (int j = 0 ; j < curMoveMaskArray.Length; j++)
			{
				Destroy (curMoveMaskArray[j].gameObject);
			}

			Transform curEffectTrans = curModelObject.transform.FindChild("Effect");
			if (curEffectTrans != null)
			{
				Destroy (curEffectTrans.gameObject);
			}

			curModelObject.transform.SetParent (environmentParent.transform);

			if (!curModelObject.name.ToLower().Contains("light"))
			{
                curModelObject.transform.localPosition = Vector3.forward * 0.8f;
            }

			if (curModelObject.transform.name.ToLower().Contains("curtain"))
			{
				curCurtainParent = curModelObject;
			}
			else if (curModelObject.transform.name.ToLower().Contains("music"))
			{
				curMusicParent = curModelObject;
				// The music model's audio is stopped so it only starts when PlayAnimBgMusic runs
				// after the entrances.
				AudioSource curAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
				if (curAudioSource != null)
				{
					curAudioSource.playOnAwake = false;
					curAudioSource.Stop ();
                }

				AudioMixer masterMixer = Resources.Load<AudioMixer>("TTMasterMixer");
				// Routes the scene music through the first mixer group matching "Music" in
				// TTMasterMixer.
				curAudioSource.outputAudioMixerGroup = masterMixer.FindMatchingGroups("Music")[0];

				if (recordVideoData.isPickedSong)
				{
					PlayPickedSong();
				}

            }
        }
	}

	/// <summary>
	/// Copies the recorded step order, dropping negative indices. The list is created before the
	/// null checks, so it is empty rather than null when there is no record.
	/// </summary>
	private void InitAnimData()
	{
		animIndexList = new List<int>();
		if (recordVideoData == null) return;
		if (recordVideoData.animOrderIndex == null) return;
		
		for (int i = 0 ; i < recordVideoData.animOrderIndex.Count ; i ++)
		{
			if (recordVideoData.animOrderIndex[i] < 0)
				continue;
			animIndexList.Add (recordVideoData.animOrderIndex[i]);
		}
	}

	/// <summary>
	/// Places the dance-effect prefab 0.3 units back from the root and reads the record's timed
	/// effects. Each entry is "ticks,name": "35,spark" becomes timeIndex 35, fired at the 35th 0.1
	/// second tick (3.5 s), with effect "spark". Entries whose first field is not an integer are
	/// skipped.
	/// </summary>
	private void InitDanceEffectData()
	{
		effectDataList = new List<RecordEffectData>();
		GameObject danceEffectParentTemp = Resources.Load("UIPrefabs/ShowPlayDanceEffects", typeof(GameObject)) as GameObject;
		if (danceEffectParentTemp == null)
		{
			return;
		}
		GameObject danceEffectParent = (GameObject)Instantiate(danceEffectParentTemp);
		danceEffectParent.transform.SetParent(environmentParent.transform);
		danceEffectParent.transform.localPosition = Vector3.back * 0.3f;
		roseParticle = danceEffectParent.transform.FindChild("RosePartile");

		if (recordVideoData == null || recordVideoData.danceEffectData == null)
			return;

		for (int i = 0; i < recordVideoData.danceEffectData.Count; i++)
		{
			if (string.IsNullOrEmpty (recordVideoData.danceEffectData[i]))
				continue;

			string[] danceEffect = recordVideoData.danceEffectData[i].Split (',');
			int timeIndex = -1;
			if (!int.TryParse (danceEffect[0], out timeIndex))
				continue;
			
			effectDataList.Add (new RecordEffectData (timeIndex , danceEffect[1]));
		}
	}

	/// <summary>
	/// Reads entries of the form "StepName,value", for example "Fat,3", which maps
	/// DesignFaceStep.Fat to 3. Entries whose value is not an integer are skipped, and a repeated
	/// step keeps only its last value.
	/// </summary>
	private void InitMorphData()
	{
		morphDataDic = new Dictionary<DesignFaceStep, int> ();
		string pChildName = string.Empty;
		if (recordVideoData == null || recordVideoData.morphData == null)
			return;
		for (int i = 0 ; i < recordVideoData.morphData.Count; i ++)
        {
			if (string.IsNullOrEmpty (recordVideoData.morphData[i]))
				continue;
			string[] morphData = recordVideoData.morphData[i].Split(',');
			int curIndex = 0;
			if (!int.TryParse (morphData[1], out curIndex))
				continue;

			DesignFaceStep targetFaceState = (DesignFaceStep)(int)Enum.Parse (typeof(DesignFaceStep) , morphData[0]);
			if (morphDataDic.ContainsKey (targetFaceState))
			{
				morphDataDic.Remove (targetFaceState);
			}
			morphDataDic.Add (targetFaceState, curIndex);
		}
	}

	/// <summary>
	/// Runs once all clothes are ready. Crew slot i takes skin color and fat index from
	/// crewDataList[i - 1]. The main character gets the fat index of crewDataList[0] and then every
	/// recorded face morph through setTargetMorphValueByIndexSignal.
	/// </summary>
	private void ProcessMorphDataToCharacter()
	{
		List<CrewRoleData> crewDataList = gameData.crewGroupsList[0];
		for (int i = 1; i < characterControllers.Length; i++)
		{
			if (characterControllers[i] != null)
			{
				GameCrewRoleController crewController = characterControllers[i].gameObject.AddComponent <GameCrewRoleController>();
				crewController.SetSkinColor(crewDataList[i - 1].colorIndex);
				gameData.setTargetMorphValueByIndexSignal.Dispatch(characterControllers[i].mCharacterTrans , DesignFaceStep.Fat , crewDataList[i - 1].fatIndex);
			}
		}

		GameMorphController morphController = characterControllers[0].GetComponent<GameMorphController>();
		if (morphController == null)
		{
			morphController = characterControllers[0].gameObject.AddComponent<GameMorphController>();
		}
		gameData.setTargetMorphValueByIndexSignal.Dispatch(characterControllers[0].mCharacterTrans , DesignFaceStep.Fat , crewDataList[0].fatIndex);
		foreach (DesignFaceStep curState in morphDataDic.Keys)
		{
			gameData.setTargetMorphValueByIndexSignal.Dispatch(mCharacterTrans , curState , morphDataDic[curState]);
		}
    }

    /// <summary>
    /// Builds makeup assets for the main character. If no entry contains "eyelash", "eyelash_001_1"
    /// is added to the record's own list first. Tools without materials, or whose first material
    /// fails to load, are skipped. The material is instantiated so later changes and CleanAll act
    /// on a copy.
    /// </summary>
    private void InitMakeupData()
	{
		makeupDataList = new List<TallenorAssetData>();
		if (recordVideoData == null || recordVideoData.allMakeupTools == null)
			return;

		bool isEyelash = false;
		for (int i = 0; i < recordVideoData.allMakeupTools.Count; i++)
		{
			if (recordVideoData.allMakeupTools[i].Contains("eyelash"))
				isEyelash = true;
		}
		if (!isEyelash)
			recordVideoData.allMakeupTools.Add ("eyelash_001_1");

		for (int i = 0 ; i < recordVideoData.allMakeupTools.Count ; i ++)
		{
			if (string.IsNullOrEmpty (recordVideoData.allMakeupTools[i]))
				continue;
			TallenorAssetsHolder assetHolder = tallenorAssetsManager.GetTallenorAssetsHolderById(recordVideoData.allMakeupTools[i]);
			if (assetHolder.materialHolderList == null || assetHolder.materialHolderList.Count < 1)
				continue;

			TallenorAssetData assetData = new TallenorAssetData ();
			assetData.InitAssetData (assetHolder);
			Material curMaterialTemp = Resources.Load<Material>(assetHolder.materialHolderList[0].materialPath);
			if (curMaterialTemp == null)
				continue;
			curMaterialTemp = Instantiate (curMaterialTemp);
			assetData.targetMats.Add (curMaterialTemp);
			makeupDataList.Add (assetData);
		}
	}

	/// <summary>
	/// Chooses a renderer name fragment for each makeup category: lips, cheek and painting go to
	/// "head", eyeline and eye shadow to "eyeshadow", and eyelash to "eyelash". Other categories
	/// are skipped. It then appends a new instance of "Show/MakeupMat", carrying the makeup
	/// texture, as an extra material on that renderer.
	/// </summary>
	private void ProcessMakeupDataToCharacter()
	{
		for (int i = 0 ; i < makeupDataList.Count ; i ++)
		{
			string pChildName = string.Empty;
			switch (makeupDataList[i].targetCategoryType)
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

			if (makeupDataList[i].targetMats[0] == null)
				continue;

			if (string.IsNullOrEmpty (pChildName))
				continue;

			SkinnedMeshRenderer curRender = GetTargetRenderByName (pChildName);

			if (curRender == null)
				continue;

			Material makeupMatTemp = Resources.Load("Show/MakeupMat", typeof(Material)) as Material;

			Material makupMat = Instantiate(makeupMatTemp);

			makupMat.mainTexture = makeupDataList[i].targetMats[0].mainTexture;

			List<Material> allMaterialList = new List<Material>();

			for (int j = 0 ; j < curRender.materials.Length ; j ++)
			{
				allMaterialList.Add(curRender.materials[j]);
			}
			allMaterialList.Add(makupMat);

			curRender.materials = allMaterialList.ToArray ();
		}
	}

	/// <summary>
	/// Returns the first SkinnedMeshRenderer under the main character whose name contains pName, or
	/// null if none does.
	/// </summary>
	private SkinnedMeshRenderer GetTargetRenderByName (string pName)
	{
		SkinnedMeshRenderer targetRender = null;
		SkinnedMeshRenderer[] cmptArray = mCharacterTrans.GetComponentsInChildren<SkinnedMeshRenderer>();
		for (int j = 0 ; j < cmptArray.Length ; j ++)
		{
			if (cmptArray[j].name.Contains(pName))
			{
				targetRender = cmptArray[j];
				break;
			}
		}

		return targetRender;
	}

	/// <summary>
	/// Releases the makeup materials through CleanAll and drops the per-playback references. In the
	/// character arrays only slot 0 is cleared, and the girl animator controller is unloaded.
	/// StopVideoAndBack calls this after the environment has been destroyed.
	/// </summary>
	private void ClearVideoData()
	{
		if (makeupDataList != null)
		{
			for (int i = 0 ; i < makeupDataList.Count ; i ++)
			{
				makeupDataList[i].CleanAll();
			}
		}

		makeupDataList = null;
		roseParticle = null;

		if (effectDataList != null)
		{
			for (int i = 0 ; i < effectDataList.Count ; i ++)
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

		shadowControllers[0] = null;

		characterControllers[0] = null;
		mCharacterTrans = null;

		if (characterAnimators[0] != null)
            characterAnimators[0].runtimeAnimatorController = null;
		characterAnimators[0] = null;

        Resources.UnloadAsset(animatorControllerGirl);
	}

	/// <summary>
	/// "VideoBack" starts StopVideoAndBack at most once per playback. "VideoPause" toggles pause:
	/// timeScale 0 halts WaitForSeconds waits, scaled-time animators and the Time.time step timer,
	/// while the sound layers and pause signal listeners follow the same flag.
	/// </summary>
	private void ProcessNameButtonClickEvent (string pName)
    {
        switch (pName)
        {
			case "VideoBack":
				if (!closeVideo)
				{
					closeVideo = true;
					StartCoroutine (StopVideoAndBack ());
				}
				break;
			case "VideoPause":
				paused = !paused;
				mainController.PauseSound(paused);
                Time.timeScale = paused ? 0 : 1;
                PauseAnimBgMusic (paused);
				gameData.pauseGameSignal.Dispatch (paused);
				mainController.PauseSound(paused);
				break;
        }   
    }

    /// <summary>
    /// Playback timeline: wait for song preparation and clothing, apply morphs and makeup, then
    /// standby poses. After 1 s the entrances start, and the camera runs "StartEntry" for 4 s;
    /// clearing isCameraAnimPlaying for 0.1 s ends that follow loop. Then all dance steps run,
    /// followed by the ending, so the first step starts 5.1 s after the standby poses.
    /// </summary>
    private IEnumerator StartPlayDance()
	{
        yield return  WaitForSongPrepare();
        
        // Without a main character, for example when no record matched, the coroutine ends here.
        if (characterControllers[0] == null) yield break;
        while (!characterControllers[0].IsAllClothReady)
		{
			yield return new WaitForEndOfFrame();
		}

		gameData.enableMeshRenderCloth.Dispatch (true);
		ProcessMorphDataToCharacter();
		ProcessMakeupDataToCharacter();
		yield return new WaitForEndOfFrame();

		for (int i = 0 ; i < characterAnimators.Length ; i ++)
		{
			// Slots 0, 1 and 3 use the enter02 standby because PlayEnterAniamtion plays enter02 on
			// those slots and enter01 on the others.
			if (i == 0 || i == 1 || i == 3)
				characterAnimators[i].Play ("enter02_standby", 0, 0f);
			else
				characterAnimators[i].Play ("enter01_standby", 0, 0f);
		}

		yield return new WaitForSeconds (1);
		gameData.playEffectAudioSignal.Dispatch(false);
		StartCoroutine (PlayEnterAniamtion());

		for (int i = 0; i < shadowControllers.Length; i++)
		{
			if (shadowControllers[i] == null)
				continue;
			shadowControllers[i].offsetPos = Vector3.up * 0.01f;
		}

		animIsPlaying = true;
		playDanceEffectCoro = StartCoroutine (StartPlayDanceEffect());
		transitionParent.transform.localScale = Vector3.zero;
		showTargetParent.transform.localScale = Vector3.one;

		isPlayingVideo = true;
		PlayAnimBgMusic ();
		isCameraAnimPlaying = true;
		StartCoroutine (StartPlayCameraAnim(0));
		soundManager.PlaySound(CustomSoundMapping.Map.ShowBeforeCurtainOpen, TabTale.SoundLayer.Main);

		gameData.canPlayDanceEffect = true;
		yield return new WaitForSeconds(4);
		isCameraAnimPlaying = false;

		yield return new WaitForSeconds(0.1f);

		isCameraAnimPlaying = true;
		charaterAnimationCoroutine = StartCoroutine (PlayCharaterAniamtion());
		yield return charaterAnimationCoroutine;

		// After the last step, any camera and dancer coroutines still running are stopped and the
		// scene music starts its fade-out.
		if (camraCoroutine != null) 
			StopCoroutine (camraCoroutine);
		
		for (int i = 0 ; i < characterCoroutines.Length ; i ++)
		{
			if (characterCoroutines[i] != null)
				StopCoroutine (characterCoroutines[i]);
		}
		
		if (charaterAnimationCoroutine != null) 
			StopCoroutine (charaterAnimationCoroutine);
		
		StopAnimBgMusic();

		yield return new WaitForSeconds (0.5f);
		isCameraAnimPlaying = false;
		
		// Each 0.5 s wait is followed by a closeVideo check, so a "VideoBack" during the gap skips
		// the ending.
		if (closeVideo)
			yield break;

		yield return new WaitForSeconds (0.5f);
		
		if (closeVideo)
			yield break;

		isCameraAnimPlaying = true;
		soundManager.PlaySound(CustomSoundMapping.Map.ShowEndEffect, TabTale.SoundLayer.Main);
		gameData.showEffectRoseSingal.Dispatch (0);

		animIsPlaying = false;

		// The win animations are played from formation A, so a show that ended in B first plays
		// the "b_a" switch, taking 1.8 s.
		if (mDanceAnimaType == DanceAnimationType.TypeB)
		{
			typeControllerAnimation.Play ("b_a");

			for (int characterIndex = 0 ; characterIndex < characterAnimators.Length ; characterIndex ++)
			{
				characterAnimators[characterIndex].Play (gameData.danceAnimName_TypeB_A[characterIndex], 0, 0f);
			}
			yield return new WaitForSeconds(1.8f);
		}
		
		StartCoroutine (StartPlayCameraAnim (2));
		for (int i = 0 ; i < characterAnimators.Length ; i ++)
		{
			characterAnimators[i].Play (gameData.danceAnimName_Win[i], 0, 0f);
		}

		// The ending lasts 4.7 + 0.5 + 0.5 s after the win animations start; the two end-of-frame
		// waits then let the last updates run before "VideoBack" starts the teardown.
		yield return new WaitForSeconds (4.7f);

		gameData.showEffectRoseSingal.Dispatch (1);
		yield return new WaitForSeconds (0.5f);
		gameData.canPlayDanceEffect = false;
		yield return new WaitForSeconds (0.5f);
		
		isPlayingVideo = false;
		isCameraAnimPlaying = false;
		yield return new WaitForEndOfFrame ();
		yield return new WaitForEndOfFrame ();

		TallenorSignals.tallenorUIButtonNameSignal.Dispatch("VideoBack");
	}

	/// <summary>
	/// Staggers the entrances 0.32 s apart: slot 3, then 1 and 5, then 4, then 0 and 2. After 3.79
	/// s in total it switches cloth mesh rendering off and on again. It does nothing unless exactly
	/// six animators exist.
	/// </summary>
	private IEnumerator PlayEnterAniamtion()
	{
		if (characterAnimators == null)
			yield break;
		if (characterAnimators.Length != 6)
			yield break;
		
		characterAnimators[3].Play ("enter02");
		yield return new WaitForSeconds (0.32f);
		characterAnimators[1].Play ("enter02");
		characterAnimators[5].Play ("enter01");
		yield return new WaitForSeconds (0.32f);
		characterAnimators[4].Play ("enter01");
		yield return new WaitForSeconds (0.32f);
		characterAnimators[0].Play ("enter02");
		characterAnimators[2].Play ("enter01");
		yield return new WaitForSeconds (2.83f);

		if (characterAnimators != null)
		{
			gameData.enableMeshRenderCloth.Dispatch (false);
			gameData.enableMeshRenderCloth.Dispatch (true);
		}
	}

	/// <summary>
	/// Plays each recorded step. SetAniamiotnType may switch formation, and a switch plays its
	/// transition first: "b_a" (1.8 s) into A or "a_b" (1.833 s) into B. It then starts the step's
	/// camera state and one clip sequence per dancer, and waits for the step's duration in the
	/// current formation's time table.
	/// </summary>
	private IEnumerator PlayCharaterAniamtion ()
    {
        for (int index = 0 ; index < animIndexList.Count ; index ++)
		{
			if (animIndexList == null)
				yield break;
			int animIndex = animIndexList[index];

			if (animIndex < 0)
				continue;
			
			bool isChangeType = SetAniamiotnType(animIndex);
			
			if (isChangeType && mDanceAnimaType == DanceAnimationType.TypeA)
			{
				typeControllerAnimation.Play ("b_a");

				for (int characterindex = 0 ; characterindex < characterAnimators.Length ; characterindex ++)
				{
					characterAnimators[characterindex].Play (gameData.danceAnimName_TypeB_A[characterindex], 0, 0f);
				}
				yield return new WaitForSeconds (1.8f);
			}
			else if (isChangeType && mDanceAnimaType == DanceAnimationType.TypeB)
			{
				typeControllerAnimation.Play ("a_b");
				for (int characterIndex = 0 ; characterIndex < characterAnimators.Length ; characterIndex ++)
				{
					characterAnimators[characterIndex].Play (gameData.danceAnimName_TypeA_B[characterIndex], 0, 0f);
				}
				yield return new WaitForSeconds (1.833f);
			}

			if (mDanceAnimaType == DanceAnimationType.TypeA)
			{
					camraCoroutine = StartCoroutine (PlayCameraAnim (gameData.camraAnimName_TypeA[animIndex]));
			}
			if (mDanceAnimaType == DanceAnimationType.TypeB)
			{
					camraCoroutine = StartCoroutine (PlayCameraAnim (gameData.camraAnimName_TypeB[animIndex]));
			}

			for (int characterIndex = 0 ; characterIndex < characterAnimators.Length ; characterIndex ++)
			{
			    characterCoroutines[characterIndex] = StartCoroutine(PlayCharacterAnimation (characterAnimators[characterIndex] , GetAniamtionDataInformation (animIndex , (characterIndex + 1)), false));
			}
			
			float pTimeLength = mDanceAnimaType == DanceAnimationType.TypeA ? gameData.danceAnimTime_TypeA[animIndex] : gameData.danceAnimTime_TypeB[animIndex];
			// Time.time is scaled time, so the step deadline does not come closer while the game
			// is paused.
			float pTime = Time.time + pTimeLength;
			int pCount = 0;

			float audioTime = 0;
			bool isPlayDanceEffectAudio = false;
			while (pTime > Time.time)
			{
				// Restarts the step's audio when it is not playing, at most twice per step and
				// never while paused.
				if (Time.timeScale != 0 && pCount < 2 && !mainController.audioSource.isPlaying)
				{
					mainController.PlaySound(gameData.GetAudioNameByAnimIndex (animIndex), false);
					pCount++;
				}

				if (!isPlayDanceEffectAudio)
				{
					// Scaled delta time makes the cheer wait pause too; with
					// danceEffectAudioTime[animIndex] = 3 the cheer plays once, about 3 s into the
					// step.
					audioTime += Time.deltaTime;
					if (audioTime > gameData.danceEffectAudioTime[animIndex])
					{
						isPlayDanceEffectAudio = true;
						soundManager.PlaySound(CustomSoundMapping.Map.ShowRandomCheer, TabTale.SoundLayer.Main);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}
	}

	/// <summary>
	/// Plays the given states in order, each from its start. The one-frame wait lets the state info
	/// report the new state before the loop waits for normalizedTime to reach 1, one full pass. It
	/// stops early if the animator is destroyed.
	/// </summary>
	private IEnumerator PlayCharacterAnimation (Animator pAnimator , List<string> pAnimationData , bool isDesign = true)
	{
		if (pAnimator == null)
			yield break;

		int count = 0;
        while(count < pAnimationData.Count)
        {
			if (pAnimator == null)
			{
				yield break;
			}
			pAnimator.Play(pAnimationData[count], 0, 0);
			yield return new WaitForEndOfFrame();
	
			while (pAnimator != null && pAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
			{
				yield return new WaitForEndOfFrame();
			}
			
			count++;
		}
	}

	/// <summary>
	/// Picks the formation for a step index and returns true only when it changed. In A, an index
	/// in the TypeA table stays in A, and any other index switches to B. In B, an index in the
	/// TypeB table stays in B; otherwise an index in the TypeA table switches to A; otherwise it
	/// stays in B and returns false.
	/// </summary>
	private bool SetAniamiotnType (int pIndex)
	{
		bool returnValue = false;
		if ((int)mDanceAnimaType == 0 || mDanceAnimaType == DanceAnimationType.TypeA)
		{
			if (gameData.danceAnimData_TypeA.ContainsKey (pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeA;
			}
			else
			{
				mDanceAnimaType = DanceAnimationType.TypeB;
				returnValue = true;
			}
		}
		else if (mDanceAnimaType == DanceAnimationType.TypeB)
		{
			if (gameData.danceAnimData_TypeB.ContainsKey (pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeB;
			}
			else if (gameData.danceAnimData_TypeA.ContainsKey (pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeA;
				returnValue = true;
			}
		}
		return returnValue;
	}

	/// <summary>
	/// Returns the clip list of lineup position pPos (1 to 6) from the current formation's data for
	/// step pIndex, or null for any other position. Callers pass slot + 1, so slot 0 reads
	/// posData_1.
	/// </summary>
	private List<string> GetAniamtionDataInformation (int pIndex , int pPos)
	{
		if (mDanceAnimaType == DanceAnimationType.TypeA)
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
			}
		}

		return null;
	}
	
	/// <summary>
	/// Chooses a camera state by index: 0 is "StartEntry", 1 is "stage_dance_001", and 2 is "End".
	/// Index 1 also sets "Short" when exactly eight steps are recorded. Other indices exit. While
	/// isCameraAnimPlaying stays true, it moves the camera's parent to the rig's "camera" child at
	/// the end of each frame and aims at "cameratarget".
	/// </summary>
	private IEnumerator StartPlayCameraAnim (int pIndex)
	{
		if (cameraAnimParent == null)
		{
			Debug.LogError ("cameraAnimParent is null !");
			yield break;
		}
		cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();
		if (cameraAnimator == null)
		{
			Debug.LogError ("cameraAnimator is null !");
			yield break;
		}
		
		int pAnimCount = animIndexList.Count;
		string pStateName = string.Empty;
		switch (pIndex)
		{
			case 0:
				pStateName = "StartEntry";
				break;
			case 1:
				pStateName = "stage_dance_001";
				if (pAnimCount == 8)
					cameraAnimator.SetBool("Short" , true);
				else
					cameraAnimator.SetBool("Short" , false);
				break;
			case 2:
				pStateName = "End";
				break;
		}

		if (string.IsNullOrEmpty (pStateName))
			yield break;

		cameraAnimator.Play (pStateName, 0, 0f);

		Transform pFollowTrans = cameraAnimParent.transform.GetChild (0).FindChild ("camera");
		Transform pFocusTrans = cameraAnimParent.transform.GetChild (0).FindChild ("cameratarget");

		while (isCameraAnimPlaying)
		{
			yield return new WaitForEndOfFrame();
			mainCamera.transform.parent.position = pFollowTrans.position;
			if (pIndex != 100)
			{
				mainCamera.transform.LookAt (pFocusTrans);
			}
			else
			{
				Vector3 pCharacterPos = characterAnimators[0].transform.GetChild (0).position;
				pCharacterPos.y = 1.2f;
				Vector3 pDir = pCharacterPos - mainCamera.transform.position;
				Quaternion pRotation = Quaternion.LookRotation (pDir);
				mainCamera.transform.rotation = pRotation;
			}
		}
	}

	/// <summary>
	/// Per-step camera: plays one rig state and, until that state's normalizedTime reaches 1, moves
	/// the camera itself, not its parent, onto the rig's "camera" point looking at "cameratarget".
	/// </summary>
	private IEnumerator PlayCameraAnim (string pStateName)
	{
		if (cameraAnimator == null)
		{
			Debug.LogError ("cameraAnimator is null !");
			yield break;
		}
		if (string.IsNullOrEmpty (pStateName))
			yield break;

		cameraAnimator.Play (pStateName, 0, 0f);
		Transform pFollowTrans = cameraAnimParent.transform.GetChild (0).FindChild ("camera");
		Transform pFocusTrans = cameraAnimParent.transform.GetChild (0).FindChild ("cameratarget");
		yield return new WaitForEndOfFrame();
		while (cameraAnimator != null && cameraAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
		{
			yield return new WaitForEndOfFrame();
			if (mainCamera != null)
			{
				mainCamera.transform.position = pFollowTrans.position;
				mainCamera.transform.LookAt (pFocusTrans);
			}
		}
	}

	/// <summary>
	/// Every 0.1 s of scaled time it advances timeRecord and fires each effect at the front of the
	/// list whose timeIndex equals that tick. It stops at the first one that does not match, so
	/// entries must be in ascending tick order to fire.
	/// </summary>
	private IEnumerator StartPlayDanceEffect ()
	{
		int pCurIndex = 0;
		while (animIsPlaying)
		{
			yield return new WaitForSeconds (0.1f);
			timeRecord ++;

			while (effectDataList.Count > 0)
			{
				if (effectDataList[0].timeIndex == timeRecord)
				{
					gameData.curDanceItemSelectSignal.Dispatch(DanceStep.PlayDance, effectDataList[0].effectName);
					effectDataList.RemoveAt (0);
				}
				else
				{
					break;
				}
			}

			for (int i = pCurIndex ; i < recordVideoData.cheerAudioList.Count ; i ++)
			{
				if (recordVideoData.cheerAudioList[i] == timeRecord)
				{
					pCurIndex = i;
					break;
				}
			}
		}
	}

	/// <summary>
	/// Maps a step index through danceAnimIndexDic, and returns the index unchanged when the map is
	/// null or has no entry for it.
	/// </summary>
	private int GetAnimatorAnimIndex (int pIndex)
	{
		if (gameData.danceAnimIndexDic == null)
			return pIndex;
		if (gameData.danceAnimIndexDic.ContainsKey (pIndex))
		{
			return gameData.danceAnimIndexDic[pIndex];
		}
		return pIndex;
	}

	/// <summary>
	/// Tears down a playback. It stops the dance, camera, dancer and effect coroutines, resets the
	/// camera to "Empty", removes the playback character controller, restores sounds and UI,
	/// destroys the environment root and resets every flag. Finally it clears the data, unloads
	/// resources, collects garbage and switches the scene id back to MainScene.
	/// </summary>
	private IEnumerator StopVideoAndBack()
	{
		if (gameData.CurSceneID == GameSceneID.MainScene)
		{
			gameData.enableMeshRenderCloth.Dispatch(false);
		}
		// Captured before anything else because the later "VideoPause" dispatch flips paused.
		bool pPaused = paused;
		Debug.LogError("StopVideoAndBack");
		if (playDanceCoro != null)
			StopCoroutine (playDanceCoro);

		mDanceAnimaType = DanceAnimationType.TypeA;

		if (camraCoroutine != null) 
			StopCoroutine (camraCoroutine);
		
		cameraAnimator.Play ("Empty", 0, 0f);
		
		for (int i = 0 ; i < characterCoroutines.Length ; i ++)
		{
			if (characterCoroutines[i] != null)
				StopCoroutine (characterCoroutines[i]);
		}
		
		if (charaterAnimationCoroutine != null) 
			StopCoroutine (charaterAnimationCoroutine);

		gameData.showEffectRoseSingal.Dispatch (2);
		animIsPlaying = false;
		isCameraAnimPlaying = false;
		if (playDanceEffectCoro != null)
			StopCoroutine (playDanceEffectCoro);

        dressController.RemoveCharacterController("pNewCharacter");
        dressController.mCurCharacterController = dressController.mCharacterController;

        soundManager.UnPauseSoundLayer(TabTale.SoundLayer.Music);
		soundManager.StopSoundLayer(TabTale.SoundLayer.Main);
		yield return new WaitForEndOfFrame ();
        // Sending "VideoPause" while paused runs the toggle once more, so sound managers and
        // pause-signal listeners see an unpause.
        if (pPaused)
        {
            TallenorSignals.tallenorUIButtonNameSignal.Dispatch("VideoPause");
        }
		gameData.processRecordVideoSignal.Dispatch(false);
        showTargetParent.transform.localScale = Vector3.zero;
		if (mPauseBtn != null)
		{
			mPauseBtn.isOn = false;
			mPauseBtn.SetSpriteStatus(false);
		}

		if (hideTargetParent != null)
			hideTargetParent.transform.localScale = Vector3.one;

		if (grayBg != null)
            grayBg.transform.localScale = Vector3.one;

        if (shieldBg != null)
        {
            shieldBg.transform.localScale = Vector3.zero;
        }

        Destroy (environmentParent);
		gameData.isPlayingRecord = false;
		gameData.playEffectAudioSignal.Dispatch(true);
        closeVideo = false;
        timeRecord = 0;
		paused = false;
        Time.timeScale = 1;
        PauseAnimBgMusic(false);
        // Stops at once rather than fading, because the environment holding the scene music has
        // just been destroyed.
        StopAnimBgMusic(true);
        soundManager.StopSoundLayer(TabTale.SoundLayer.Main);
		if (dressController.mCharacterRootTrans != null)
            dressController.mCharacterRootTrans.gameObject.SetActive(true);
        recordVideoData = null;
		ClearVideoData();
		yield return new WaitForEndOfFrame ();
		Resources.UnloadUnusedAssets ();
		System.GC.Collect ();
		gameData.ChangeMainSceneIdSignal.Dispatch (GameSceneID.MainScene);
	}

	/// <summary>
	/// Starts the show music unless the music layer is muted: a prepared picked song through
	/// musicManager, otherwise the music model's AudioSource from time 0 at full volume, since a
	/// previous fade-out may have left it at volume 0.
	/// </summary>
	private void PlayAnimBgMusic ()
	{
		if (soundManager.IsLayerMuted(TabTale.SoundLayer.Music)) return;

		if (PickedSongAvailable)
		{
			musicManager.MusicPlay ();
			m_MusicIsStopped = false;
			return;
		}
		if (curMusicParent == null)
			return;

		AudioSource curAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
		if (curAudioSource == null)
			return;
		
		curAudioSource.volume = 1;
		curAudioSource.time = 0;
		curAudioSource.Play ();
	}

    /// <summary>
    /// Pauses or resumes the Main sound layer even when music is muted. A picked song is only
    /// paused or resumed while it has not been stopped, so unpausing after the ending does not
    /// start it again.
    /// </summary>
    private void PauseAnimBgMusic(bool pPause)
    {
        if (pPause)
		{
            soundManager.PauseSoundLayer(TabTale.SoundLayer.Main);
		}
		else
		{
			soundManager.UnPauseSoundLayer(TabTale.SoundLayer.Main);
		}
		if (soundManager.IsLayerMuted(TabTale.SoundLayer.Music)) return;

		if (PickedSongAvailable && !m_MusicIsStopped)
		{
			if (pPause)
				musicManager.MusicPause ();
			else
				musicManager.MusicPlay ();
			return;
		}
        if (curMusicParent == null)
            return;

        AudioSource curAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
        if (curAudioSource == null)
            return;

        if (pPause)
        {
            curAudioSource.Pause();
        }
        else
        {
            curAudioSource.Play();
        }
    }

    /// <summary>
    /// Always stops the main controller's step audio. Scene music, unless pAtOnece is set, fades
    /// from 1 to 0 over 1 s through ChangeAudioVolume. A prepared picked song, or a request to stop
    /// at once, stops immediately.
    /// </summary>
    private void StopAnimBgMusic (bool pAtOnece = false)
	{
		mainController.StopSound();
		if (soundManager.IsLayerMuted(TabTale.SoundLayer.Music)) return;

		if (!pAtOnece && !PickedSongAvailable)
		{
            LeanTween.value(gameObject, 1f, 0, 1f).setOnUpdate(ChangeAudioVolume);
		}
		else 
		{
			if (PickedSongAvailable)
			{
				musicManager.MusicStop ();
				m_MusicIsStopped = true;
			}
			else
			{
				if (curMusicParent == null)
					return;

				AudioSource curAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
				if (curAudioSource == null)
					return;

				curAudioSource.Stop ();
			}
			
		}
	}

    /// <summary>
    /// LeanTween update callback for the fade; the source is stopped when the value reaches 0, the
    /// tween's end value.
    /// </summary>
    private void ChangeAudioVolume(float pValue)
    {
        if (curMusicParent == null)
            return;

        AudioSource curAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
        if (curAudioSource == null)
            return;
        curAudioSource.volume = pValue;
        if (pValue == 0)
            curAudioSource.Stop();
	}

	/// <summary>
	/// Timed effect read from the record; timeIndex counts 0.1 second ticks, matching timeRecord.
	/// </summary>
	private class RecordEffectData
	{
		public int timeIndex;
		public string effectName;

		public RecordEffectData (int pIndex , string pName)
		{
			timeIndex = pIndex;
			effectName = pName;
		}
	}

	#region Pick Songs

	[Inject]
	public TabTale.MusicSongIsPreparedToPlaySignal songIsPreparedToPlaySignal { get; set; }

	/// <summary>
	/// Starts the picked song while the scene is built. With the music layer muted, it goes
	/// straight to the failed-preparation path. When the song info sets IsSongFromAppleMusic, it
	/// waits for the prepared signal and marks preparation as running; otherwise the song counts as
	/// ready at once. The song is played on loop.
	/// </summary>
	private void PlayPickedSong ()
	{
		Debug.LogError (GetType() + " -> PlayPickedSong : {" + recordVideoData.pickedSongInfo + "}");
		if(soundManager.IsLayerMuted(TabTale.SoundLayer.Music))
		{
			Debug.LogError ("SSS PlayPickedSong IsLayerMuted true");
			OnSongIsPreparedToPlayEvent (false);
			return;
		}
		if(recordVideoData.pickedSongInfo.IsSongFromAppleMusic)
		{
			songIsPreparedToPlaySignal.AddListener (OnSongIsPreparedToPlayEvent);
			m_MusicIsPreparing = true;
			m_MusicIsPreparedToPlay = false;
		}
		else
		{
			m_MusicIsPreparing = false;
			m_MusicIsPreparedToPlay = true;
		}
		musicManager.MusicSetLoop (true);
		musicManager.MusicPlayBySongInfo (recordVideoData.pickedSongInfo);
	}

	/// <summary>
	/// One-shot handler that removes itself and ends the wait in WaitForSongPrepare. On failure it
	/// stops musicManager and loads the default clip "Sounds/theatre_dance_music_01" into the music
	/// model's AudioSource, which PlayAnimBgMusic then uses because PickedSongAvailable is false.
	/// </summary>
	private void OnSongIsPreparedToPlayEvent (bool success)
	{
		Debug.LogError (GetType() + " -> OnSongIsPreparedToPlayEvent: " + success);
		songIsPreparedToPlaySignal.RemoveListener (OnSongIsPreparedToPlayEvent);
		m_MusicIsPreparing = false;
		m_MusicIsPreparedToPlay = success;
		if(!m_MusicIsPreparedToPlay)
		{
			musicManager.MusicStop ();
			AudioSource curAudioSource = curMusicParent.GetComponentInChildren<AudioSource>();
			if (curAudioSource != null)
			{
				curAudioSource.clip = Resources.Load<AudioClip> ("Sounds/" + "theatre_dance_music_01");
			}
		}
	}

	/// <summary>
	/// Checks once per frame until OnSongIsPreparedToPlayEvent clears m_MusicIsPreparing.
	/// </summary>
	private IEnumerator WaitForSongPrepare()
	{
		while(m_MusicIsPreparing)
        {
			yield return new WaitForEndOfFrame ();
		}

	}

	/// <summary>
	/// True only with a record, a picked song and a successful preparation; a picked song whose
	/// preparation failed gives false, so the AudioSource paths are used.
	/// </summary>
	private bool PickedSongAvailable 
	{
		get 
		{
			return recordVideoData != null &&  recordVideoData.isPickedSong && m_MusicIsPreparedToPlay;
		}
	}


	#endregion
}
#endregion
