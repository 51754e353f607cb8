/*
 * Runs the cover page scene. It builds the player's character and a six-slot dancing line-up,
 * loops random group dances with matching camera moves, handles the cover page buttons, and plays
 * a scripted intro before loading the main scene. Start launches InitCharacter, which fills
 * characterControllers, characterAnimators and characterCoroutines, then sets playStatus to Play
 * and starts PlayDanceAnims. Button clicks are ignored until playStatus is Play or Intro.
 * PlayDanceAnims and PlayIntroDanceAnims share mDanceAnimaType through SetAniamiotnType, so a
 * change of type plays a transition before the next round. PlayEnd stops the dance coroutines and
 * keeps the main character alive across the scene load.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using TabTale;
using Object = UnityEngine.Object;

public class GameCoverPageManager : GameSceneManagerBase
{
    #region Settings

    /// <summary>
    /// Gates buttons and both dance loops. It is None until InitCharacter finishes, Play during the
    /// cover loop and Intro during the intro. StartIntroStep sets it back to None near its end,
    /// which ends the PlayIntroDanceAnims loop.
    /// </summary>
    private PlayStatus playStatus = PlayStatus.None ;
    
    [SerializeField]
    private GameObject loadingObj = null;
    private Camera mMainCamera = null;
    
    // Main character
    private GameCharacterController mainCharacterController = null;
    private Animator mainAnimator = null;
    /// <summary>
    /// Controller given to the main character, to slot 0 of the line-up and to the two intro
    /// dancers.
    /// </summary>
    public RuntimeAnimatorController targetAnimController;
    
    // TypeController
    public Animation typeControllerAnimation;
    
    // Character
    public GameObject[] characterParent;
    /// <summary>
    /// InitCharacter sizes these three arrays to 6. Slot 0 is the leader: the main character once
    /// the guide is over, otherwise a separately created TempRole_0. Slots 1 to 5 hold the crew
    /// roles of the first crew group. A slot's index also picks its transition state name and, plus
    /// one, its posData list.
    /// </summary>
    private GameCharacterController[] characterControllers = null;
    private Animator[] characterAnimators = null;
    /// <summary>
    /// Kept so PlayEnd and PlayIntroDanceAnims can stop the per-character playback.
    /// PlayIntroDanceAnims replaces the array with one sized to its own animators.
    /// </summary>
    private Coroutine[] characterCoroutines = null;

    // Dance Control
    private Coroutine playAnimCoro;
    
    // Animator
    public GameObject cameraAnimParent;
    /// <summary>
    /// Looked up under cameraAnimParent at the end of InitCharacter. PlayCameraAnim logs an error
    /// and does nothing while it is still null.
    /// </summary>
    private Animator cameraAnimator = null;
	
	// character chat
	public RuntimeAnimatorController introAnimController;

	// Intro UI	
	public GameObject introButton;
	public GameObject introStepParent;
	public Camera introCamera;
	public GameObject skipButton;
	
	private AudioSource introAudio;

	private static Dictionary<string, int> cachedIndexes;
	
	// Set Animation data
	private DanceAnimationType mDanceAnimaType = DanceAnimationType.TypeA;
	
	// MainScene Index
	private GameSceneID mCurSceneId = GameSceneID.CoverPage;

	// Guide Key
	private string intronStepKey = "intronStepKey";

	#endregion

	/// <summary>
	/// Dispatched only from CoverPageStart, and only the first time gameData.GamePlayStarted is
	/// found false.
	/// </summary>
	[Inject]
	public PsdkSessionStartSignal psdkSessionStartSignal{ get; set; }

	/// <summary>
	/// The loading overlay stays up until InitCharacter has dressed every character. InitIntroUIs,
	/// called from Start, deactivates introStepParent again.
	/// </summary>
	protected override void OnRegister()
	{
		base.OnRegister();
		loadingObj.SetActive(true);
		introStepParent.SetActive(true);
	}
	
	/// <summary>
	/// InitCharacter spreads over many frames as a coroutine, while InitIntroUIs finishes within
	/// this frame.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		StartCoroutine(InitCharacter());
		InitIntroUIs();
	}

	protected override void OnUnRegister()
	{
		base.OnUnRegister();
	}

	/// <summary>
	/// Expects InitCharacter to have allocated characterCoroutines, characterAnimators and
	/// characterControllers. The coroutines are stopped first so none of them touches an animator
	/// or character removed below.
	/// </summary>
	protected override void PlayEnd(GameSceneID pSceneId)
	{
        for (int i = 0; i < characterCoroutines.Length; ++i)
        {
            if (null != characterCoroutines[i])
            {
                StopCoroutine(characterCoroutines[i]);
            }
        }
	    
		if (null != playAnimCoro)
			StopCoroutine (playAnimCoro);
		
		// Turns off cloth mesh rendering through the shared signal. InitCharacter and
		// StartIntroStep turn it back on once their characters are ready.
		gameData.enableMeshRenderCloth.Dispatch (false);

		// 转移角色
		dressController.mCurCharacterController = dressController.mCharacterController;
		// The main character is detached to the scene root and marked DontDestroyOnLoad so it
		// survives the scene change. Its transforms are then reset to identity, which also undoes
		// the 10-unit drop InitCharacter applies when the guide is not over.
		mainCharacterController.mCharacterRootTrans.SetParent(null);
		DontDestroyOnLoad(mainCharacterController.mCharacterRootTrans.gameObject);
		
		mainCharacterController.mCharacterRootTrans.localScale = Vector3.one;
		mainCharacterController.mCharacterRootTrans.localPosition = Vector3.zero;
		mainCharacterController.mCharacterRootTrans.localEulerAngles = Vector3.zero;

		mainCharacterController.mCharacterTrans.localScale = Vector3.one;
		mainCharacterController.mCharacterTrans.localPosition = Vector3.zero;
		mainCharacterController.mCharacterTrans.localEulerAngles = Vector3.zero;

		// 放置移除给主场景的角色到了原来的位置，所以这里可以直接移除干掉
        for (int i = 1; i < characterAnimators.Length; ++i)
        {
            // Starts at 1 because slot 0 may be the main character's own animator, which goes on
            // to the next scene with it.
            if (characterAnimators[i] != null)
            {
                characterAnimators[i].runtimeAnimatorController = null;
            }
        }
        // When the guide is over, slot 0 is the main character and is kept. Otherwise slot 0 is
        // TempRole_0 and is removed along with the crew.
        for(int i = mainController.isGuideOver ? 1 : 0; i < characterControllers.Length; ++i)
        {
            dressController.RemoveCharacterController(characterControllers[i].selfCharacterName);
        }

        base.PlayEnd (pSceneId);
	}
	
	#region  Init
	/// <summary>
	/// Creates and dresses every character, waiting for each one's clothes to load. It then places
	/// the camera rig, waits one second, hides the loading overlay and starts the dance loop. Any
	/// exception here leaves playStatus at None, so all buttons stay ignored.
	/// </summary>
	IEnumerator InitCharacter()
	{
		mMainCamera = Camera.main;

        characterControllers = new GameCharacterController[6];
        characterAnimators = new Animator[6];
        characterCoroutines = new Coroutine[6];	
		
		// The root and character transforms are normalised so later parenting starts from a known
		// scale and position.
		mainCharacterController = dressController.CreateMainCharacter (true);
		mainCharacterController.mCharacterRootTrans.localScale = Vector3.one;
		mainCharacterController.mCharacterRootTrans.localPosition = Vector3.zero;

		mainCharacterController.mCharacterTrans.localScale = Vector3.one;
		mainCharacterController.mCharacterTrans.localPosition = Vector3.zero;
		mainCharacterController.mCharacterTrans.localEulerAngles = Vector3.zero;

		mainAnimator = mainCharacterController.GetComponent<Animator> ();
		mainAnimator.runtimeAnimatorController = targetAnimController;

		GamePlayerShadowController shadowController = mainCharacterController.GetComponent<GamePlayerShadowController>();
		if (shadowController != null)
		{
			// Lifts the shadow 0.01 units above the floor. The same offset is applied to each crew
			// role.
			shadowController.offsetPos = Vector3.up * 0.01f;
		}
		
		while(!mainCharacterController.IsAllClothReady) yield return new WaitForEndOfFrame();
		// First-run case: the guide index is below 1 and no DressSpecialCloth record exists. The
		// top, skirt, shoe and suit slots are cleared and intro_dress_1 is requested. The record
		// is then written, so this happens once.
		if (recordStateModel.curGuideIndex < 1 && !recordStateModel.HasKey("DressSpecialCloth"))
		{
			yield return new WaitForEndOfFrame();
			mainCharacterController.RemoveDressupStatusRef(AssetCategoryType.Dressup_Top);
			mainCharacterController.RemoveDressupStatusRef(AssetCategoryType.Dressup_Skirts);
			mainCharacterController.RemoveDressupStatusRef(AssetCategoryType.Dressup_Shoes);
			mainCharacterController.RemoveDressupStatusRef(AssetCategoryType.Dressup_Suits);

			mainCharacterController.RequestNewClothByDesign("intro_dress_1", false);
			recordStateModel.SetData("DressSpecialCloth", 1);
		}

		// With the guide over, the main character leads the line-up directly. Otherwise it is
		// dropped 10 units out of view, and TempRole_0 is built from gameData.GameDesignDressInfos
		// for the current role. Any eyelash_001 is swapped for eyelash_002.
		if (mainController.isGuideOver)
		{
			characterControllers[0] = mainCharacterController;
			characterAnimators[0] = mainAnimator;
		}
		else
		{
			mainCharacterController.mCharacterRootTrans.localPosition = Vector3.down * 10;

			characterControllers[0]	= dressController.CreateNewCharaterTrans("TempRole_0", DressPersonType.tallenor, 0);
			
			string [] pAllDefaultDress = gameData.GameDesignDressInfos(gameData.curRole);
			for (int i = 0; i < pAllDefaultDress.Length; ++i)
			{
				if(pAllDefaultDress[i] == "eyelash_001")
				{
					characterControllers[0].RequestNewClothByDesign("eyelash_002", false);
				}
				else
				{
					characterControllers[0].RequestNewClothByDesign(pAllDefaultDress[i], false);
				}
			}
			characterAnimators[0] = characterControllers[0].GetComponent<Animator> ();
			characterAnimators[0].runtimeAnimatorController = targetAnimController;

			while(!characterControllers[0].IsAllClothReady) yield return new WaitForEndOfFrame();
		}

		// Slot 0 is placed under characterParent[0] at its origin, whichever character fills it.
		characterControllers[0].mCharacterRootTrans.SetParent(characterParent[0].transform);
		characterControllers[0].mCharacterRootTrans.localScale = Vector3.one;
		characterControllers[0].mCharacterRootTrans.localPosition = Vector3.zero;
		
		// Collects the leader's top, skirt, shoes and, when present, pompoms. Each crew role
		// requests these after its own cloths so the crew share the leader's outfit pieces.
		List<string> dressIds = new List<string>();
		dressIds.Add (characterControllers [0].GetDressupStatusRef (AssetCategoryType.Dressup_Top).targetAssetId);
		dressIds.Add (characterControllers [0].GetDressupStatusRef (AssetCategoryType.Dressup_Skirts).targetAssetId);
		dressIds.Add (characterControllers [0].GetDressupStatusRef (AssetCategoryType.Dressup_Shoes).targetAssetId);	
		string hairId = characterControllers [0].GetDressupStatusRef (AssetCategoryType.HairSalon_Hair).targetAssetId;
		string hairColorIndex = hairId.Split ('_') [2];
		if (characterControllers [0].GetDressupStatusRef (AssetCategoryType.Dressup_Pompoms) != null) {
			dressIds.Add (characterControllers [0].GetDressupStatusRef (AssetCategoryType.Dressup_Pompoms).targetAssetId);	
		}
		{ // crew roles
			// The arrays hold 6 slots, so the group can supply at most 5 roles. The wait on slot 5
			// further down assumes exactly 5.
			List<CrewRoleData> pCrewRoles = gameData.crewGroupsList [0];
			for (int i = 0; i < pCrewRoles.Count; ++i) {
				
				// Girls use the tallenor person type and the girl show controller. Everyone else
				// uses boy for both.
				DressPersonType pTyp = pCrewRoles [i].isGirl ? DressPersonType.tallenor : DressPersonType.boy;
				characterControllers [i + 1] = dressController.CreateNewCharaterTrans ("TempRole_" + (i + 1), pTyp, 0);
				characterControllers [i + 1].mCharacterRootTrans.SetParent (characterParent [i + 1].transform);
				characterControllers [i + 1].mCharacterRootTrans.localScale = Vector3.one;
				characterControllers [i + 1].mCharacterRootTrans.localPosition = Vector3.zero;
				characterControllers [i + 1].mCharacterTrans.gameObject.AddComponent<GameMorphController> ();
				
				string[] pAssetsArray = pCrewRoles [i].allCloths.ToArray ();
				for (int j = 0; j < pAssetsArray.Length; ++j) {
					characterControllers [i + 1].RequestNewClothByDesign (pAssetsArray [j], false);
				}
				pAssetsArray = dressIds.ToArray ();
				for (int j = 0; j < pAssetsArray.Length; ++j) {
					characterControllers [i + 1].RequestNewClothByDesign (pAssetsArray [j], false);
				}

				// One frame passes between the cloth requests and adding GameCrewRoleController
				// with its makeup, skin colour and fat morph index.
				yield return new WaitForEndOfFrame ();

				GameCrewRoleController pCrewController = characterControllers [i + 1].gameObject.AddComponent<GameCrewRoleController> ();
				pAssetsArray = pCrewRoles [i].allMakeupTools.ToArray ();
				for (int j = 0; j < pAssetsArray.Length; ++j) {
					pCrewController.SetMakeupData (pAssetsArray [j]);
				}
				pCrewController.SetSkinColor (pCrewRoles [i].colorIndex);
				gameData.setTargetMorphValueByIndexSignal.Dispatch(characterControllers [i + 1].mCharacterTrans, DesignFaceStep.Fat, pCrewRoles [i].fatIndex);

				string pAnimName = pCrewRoles [i].isGirl == true ? "UIPrefabs/ShowAnimController_girl" : "UIPrefabs/ShowAnimController_boy";
				characterAnimators [i + 1] = characterControllers [i + 1].GetComponent<Animator> ();
				// The controller is loaded from Resources by path on every crew role creation.
				characterAnimators [i + 1].runtimeAnimatorController = Resources.Load<RuntimeAnimatorController> (pAnimName);

				GamePlayerShadowController pShadowController = characterControllers [i + 1].GetComponent<GamePlayerShadowController> ();
				if (pShadowController != null) {
					pShadowController.offsetPos = Vector3.up * 0.01f;
				}
			}
		}

		while(!characterControllers[5].IsAllClothReady) yield return new WaitForEndOfFrame();
		
		// Sets the camera rig's starting pose. PlayCameraAnim later drives the same parent
		// transform.
		mMainCamera.transform.parent.localPosition = new Vector3 (0, 1.37f, 4.55f);
		mMainCamera.transform.parent.localEulerAngles = new Vector3 (5f, 180f, 0f);
		cameraAnimator = cameraAnimParent.GetComponentInChildren<Animator>();

		// After one more second the overlay is hidden, cloth rendering is enabled and the age gate
		// popup is requested.
		yield return new WaitForSeconds(1f);

		loadingObj.SetActive(false);

		gameData.enableMeshRenderCloth.Dispatch (true);
		TallenorGcGpgsService.Instance.ShowAgeGatePopup();

		dressController.mCurCharacterController = dressController.mCharacterController;
		// Switching to Play both enables the buttons and keeps the PlayDanceAnims loop running.
		playStatus = PlayStatus.Play;
		playAnimCoro = StartCoroutine(PlayDanceAnims());
	}
	#endregion

    /// <summary>
    /// With the guide over, any index from 0 to 13 (the int Range upper bound is exclusive).
    /// Otherwise one of six fixed indexes. Each index must exist in the gameData animation tables
    /// for the current dance type.
    /// </summary>
    private int GetRandomAnimIndex
    {
        get
        {
            if (mainController.isGuideOver)
            {
                return UnityEngine.Random.Range(0, 14);
            }
            else
            {
                int[] pRandomIndexs = new int[]{1, 2, 3, 5, 8, 9};
                return pRandomIndexs[UnityEngine.Random.Range(0, pRandomIndexs.Length)];
            }
        }
    }

	#region ButtonEvent

	/// <summary>
	/// Clicks arriving while playStatus is None are dropped. GameIntroButton always replays the
	/// intro. CoverPageStart plays it only when no completion record exists, and otherwise goes
	/// straight to the main scene.
	/// </summary>
	protected override void OnButtonClickByName(string pName)
	{
		if(playStatus != PlayStatus.Play && playStatus != PlayStatus.Intro)
			return;
		
		switch(pName)
		{
		case "GameIntroButton":
			StartCoroutine(StartIntroStep());
			break;
			
		case "CoverPageStart":
			if(!gameData.GamePlayStarted)
			{
				gameData.GamePlayStarted = true;
	            // Dispatched once, guarded by the GamePlayStarted flag that is set just before.
	            psdkSessionStartSignal.Dispatch();
			}			
			if(recordStateModel.HasKey(intronStepKey))
					loadLevelSignal.Dispatch (GameSceneID.MainScene);
			else
			{
				pluginManager.LogEvent("FirstTimeFlow_0_Intro_Start");
				StartCoroutine(StartIntroStep());
			}
			break;
			
		case "SkipIntro":
			// Writing the record makes later CoverPageStart clicks skip the intro, the same as
			// finishing it.
			recordStateModel.SetData(intronStepKey,1);
			loadLevelSignal.Dispatch (GameSceneID.MainScene);
			break;

		case "CoverPageStore":
			// The store type is set before the popup is shown.
			gameData.curTallenorStoreType = TallenorStoreType.Normal;
			mainController.ShowPopup("NormalStorePrefab", IModalMaskType.Masked);
			break;

        default:
            base.OnButtonClickByName(pName);
            break;
		}
	}

	/// <summary>
	/// HandleBackButtonPress always returns true, so the base handler is never reached from here.
	/// </summary>
	protected override bool ProcessBackkeyEvent()
	{
		if (HandleBackButtonPress()) 
		{
			return true;
		}
		return base.ProcessBackkeyEvent ();
	}
	
	public bool HandleBackButtonPress()
	{
		// A timeCount later than the current time means the dialog manager is still within its
		// window. That back press only resets timeCount. Otherwise Android logs the event and
		// quits, and other platforms do nothing.
		if (tallenorDialogManager.timeCount > Time.time)
		{
			tallenorDialogManager.timeCount = 0;
			return true;
		}
			
		if (Application.platform == RuntimePlatform.Android)
		{
			pluginManager.LogEvent("CoverPage", "Clicks", "Andriod_BackButton");	
			Application.Quit();
		}
		return true;
	}
	#endregion

    #region CharacterDanceAnimation
    
	/// <summary>
	/// Each round picks a dance index different from the last and updates the dance type. On a type
	/// change it plays the transition and waits its fixed length. It then starts the camera move
	/// and every character's state sequence, and waits out the round's configured duration. The
	/// loop exits only when playStatus leaves Play.
	/// </summary>
	IEnumerator PlayDanceAnims()
	{
		int pCurAnimIndex = -1;
	    while (playStatus == PlayStatus.Play)
	    {
	        int animIndex = GetRandomAnimIndex;
	        // Rerolls until the index differs from the previous round's. Both pools have more than
	        // one value, so this terminates.
	        while (pCurAnimIndex == animIndex)
	        {
	            animIndex = GetRandomAnimIndex;
	        }
	        pCurAnimIndex = animIndex;
	        
	        if (animIndex < 0)
	        {
	            continue;
	        }

			bool isChangeType = SetAniamiotnType(animIndex);
			// Switching to TypeA plays the b_a clip and each slot's TypeB_A transition state for
			// 0.933 s. Switching to TypeB plays a_b and TypeA_B for 0.9 s.
			if(isChangeType && mDanceAnimaType == DanceAnimationType.TypeA)
			{
				typeControllerAnimation.Play("b_a");
				for(int i = 0; i < characterAnimators.Length; ++i)
				{
					characterAnimators[i].Play(gameData.danceAnimName_TypeB_A[i], 0, 0f);
				}
				yield return new WaitForSeconds(0.933f);
			}
			else if(isChangeType && mDanceAnimaType == DanceAnimationType.TypeB)
			{
				typeControllerAnimation.Play("a_b");
				for(int i = 0; i < characterAnimators.Length; ++i)
				{
					characterAnimators[i].Play(gameData.danceAnimName_TypeA_B[i], 0, 0f);
				}
				yield return new WaitForSeconds(0.9f);
			}
			if(mDanceAnimaType == DanceAnimationType.TypeA)
			{
				StartCoroutine(PlayCameraAnim(gameData.camraAnimName_TypeA[animIndex]));
			}
			if(mDanceAnimaType == DanceAnimationType.TypeB)
			{
				StartCoroutine(PlayCameraAnim(gameData.camraAnimName_TypeB[animIndex]));
			}

            // posData lists are numbered from 1, hence characterIndex + 1.
            for (int characterIndex = 0; characterIndex < characterAnimators.Length; ++characterIndex)
            {
                characterCoroutines[characterIndex] = StartCoroutine(
                    PlayCharacterAnimation(characterAnimators[characterIndex], GetAniamtionDataInformation(animIndex, characterIndex + 1), false));
            }

	        float pFillAmount = 0f;

	        // The round length comes from danceAnimTime alone, not from the character animations.
	        // For a 4 s entry at 60 fps, each frame adds about 0.0167 / 4 ≈ 0.0042, so the round
	        // ends after roughly 240 frames.
	        while (pFillAmount < 1f)
	        {
	            if (mDanceAnimaType == DanceAnimationType.TypeA)
	            {
	                pFillAmount += Time.deltaTime * (1f / gameData.danceAnimTime_TypeA[animIndex]);
	            }
	            else
	            {
	                pFillAmount += Time.deltaTime * (1f / gameData.danceAnimTime_TypeB[animIndex]);
	            }
	            pFillAmount = Mathf.Clamp(pFillAmount, 0f, 1f);

	            yield return new WaitForEndOfFrame();				
	        }
	    }
	}
	
	/// <summary>
	/// Plays each state name in order from time 0. It waits one frame so the Animator reports the
	/// new state, then waits until its normalized time reaches 1. A null list throws on Count.
	/// Destroying the animator mid-sequence lets the remaining names pass without playing.
	/// </summary>
	IEnumerator PlayCharacterAnimation(Animator pAnimator, List<string> pAnimationData, bool isDesign = true)
	{
		if (null == pAnimator)
			yield break;
		
		int count = 0;

		while(count < pAnimationData.Count)
		{
			if (null != pAnimator)
                pAnimator.Play (pAnimationData[count], 0, 0f);
			
			yield return new WaitForEndOfFrame ();
			
			while(pAnimator != null && pAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f)
			{
                yield return new WaitForEndOfFrame ();
            }
            count++;
        }
	}
	
	/// <summary>
	/// From None or TypeA: stays TypeA if the index is in the TypeA data, otherwise becomes TypeB
	/// and returns true. From TypeB: stays TypeB if the index is in the TypeB data, becomes TypeA
	/// and returns true if it is only in the TypeA data, and otherwise stays TypeB and returns
	/// false. For example, TypeA with an index missing from the TypeA data gives TypeB and true.
	/// </summary>
	bool SetAniamiotnType(int pIndex)
	{
		bool pIsChageType = false;
		if(mDanceAnimaType == DanceAnimationType.None || mDanceAnimaType == DanceAnimationType.TypeA)
		{
			if(gameData.danceAnimData_TypeA.ContainsKey(pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeA;
			}
			else
			{
				mDanceAnimaType = DanceAnimationType.TypeB;
				pIsChageType = true;
			}
		}
		else if(mDanceAnimaType == DanceAnimationType.TypeB)
		{
			if(gameData.danceAnimData_TypeB.ContainsKey(pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeB;
			}
			else if(gameData.danceAnimData_TypeA.ContainsKey(pIndex))
			{
				mDanceAnimaType = DanceAnimationType.TypeA;
				pIsChageType = true;
			}
		}
		
		return pIsChageType;
	}
	
	/// <summary>
	/// Maps a 1-based slot position to posData_1 through posData_6 of the current type's entry. The
	/// index is looked up without a ContainsKey check. Null is returned for a position outside 1–6
	/// or a type of None.
	/// </summary>
	List<string> GetAniamtionDataInformation(int pIndex, int pPos)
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
		if(mDanceAnimaType == DanceAnimationType.TypeB)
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
	/// Plays the camera state from the start. It then moves the main camera's parent onto the
	/// animated camera child each frame and aims it at the cameratarget child, until the state's
	/// normalized time reaches 1. An empty state name leaves the camera where it is.
	/// </summary>
	IEnumerator PlayCameraAnim(string pStateName)
	{
		
		if (null == cameraAnimator) 
		{
			Debug.LogError("cameraAnimator is null !");
			yield break;
		}

		if (string.IsNullOrEmpty(pStateName))
		{
			yield break;
		}
		cameraAnimator.Play (pStateName, 0, 0);
		// Both children are looked up under the first child of cameraAnimParent, by these exact
		// names.
		Transform pFollowTrans = cameraAnimParent.transform.GetChild (0).FindChild ("camera");
		Transform pFocusTrans = cameraAnimParent.transform.GetChild (0).FindChild ("cameratarget");
		
		yield return new WaitForEndOfFrame ();
		
		while (cameraAnimator.GetCurrentAnimatorStateInfo(0).normalizedTime <1f)
		{
			yield return new WaitForEndOfFrame ();
			mMainCamera.transform.parent.position = pFollowTrans.position;
			mMainCamera.transform.parent.LookAt(pFocusTrans);
		}
	}

	/// <summary>
	/// Same round logic as PlayDanceAnims, but over the animators passed in, with a fixed pool of
	/// five indexes, while playStatus is Intro. Earlier character coroutines are stopped first. The
	/// array is then resized to the passed animators, so later stops cover only these.
	/// </summary>
	IEnumerator PlayIntroDanceAnims(Animator[] pAnims)
	{
		int[] pRandomIndexs = new int[] { 1, 3, 5, 8, 9};

        for (int i = 0; i < characterCoroutines.Length; ++i)
        {
            if (null != characterCoroutines[i])
            {
                StopCoroutine(characterCoroutines[i]);
            }
        }	    
        characterCoroutines = new Coroutine[pAnims.Length];
        
        int pCurAnimIndex = -1;
		// Waits one frame before the first round.
		yield return new WaitForEndOfFrame();
		
		while(playStatus == PlayStatus.Intro)
		{
			int animIndex = pRandomIndexs[UnityEngine.Random.Range(0, pRandomIndexs.Length)];
			while(pCurAnimIndex == animIndex)
			{
				animIndex = pRandomIndexs[UnityEngine.Random.Range(0, pRandomIndexs.Length)];
			}
			pCurAnimIndex = animIndex;
			
			if(animIndex < 0)
				continue;
			
			bool isChangeType = SetAniamiotnType(animIndex);
			if(isChangeType && mDanceAnimaType == DanceAnimationType.TypeA)
			{
				typeControllerAnimation.Play("b_a");
				for(int i = 0; i < pAnims.Length; ++i)
				{
					pAnims[i].Play(gameData.danceAnimName_TypeB_A[i], 0, 0f);
				}
				yield return new WaitForSeconds(0.933f);
			}
			else if(isChangeType && mDanceAnimaType == DanceAnimationType.TypeB)
			{
				typeControllerAnimation.Play("a_b");
				for(int i = 0; i < pAnims.Length; ++i)
				{
					pAnims[i].Play(gameData.danceAnimName_TypeA_B[i], 0, 0f);
				}
				yield return new WaitForSeconds(0.9f);
			}
			if(mDanceAnimaType == DanceAnimationType.TypeA)
			{
				StartCoroutine(PlayCameraAnim(gameData.camraAnimName_TypeA[animIndex]));
			}
			if(mDanceAnimaType == DanceAnimationType.TypeB)
			{
				StartCoroutine(PlayCameraAnim(gameData.camraAnimName_TypeB[animIndex]));
			}

			for(int characterIndex =0; characterIndex < pAnims.Length; ++ characterIndex)
            {
                characterCoroutines[characterIndex] = StartCoroutine(
                    PlayCharacterAnimation(pAnims[characterIndex], GetAniamtionDataInformation(animIndex, characterIndex + 1), false));
            }
			
			float pFillAmount = 0f;
			
			while (pFillAmount < 1f)
			{
				if(mDanceAnimaType == DanceAnimationType.TypeA)
				{
					pFillAmount += Time.deltaTime * (1f / gameData.danceAnimTime_TypeA[animIndex]);
				}
				else
				{
					pFillAmount += Time.deltaTime * (1f / gameData.danceAnimTime_TypeB[animIndex]);
				}
				pFillAmount = Mathf.Clamp(pFillAmount, 0f, 1f);
				
				yield return new WaitForEndOfFrame();				
			}
		}
	}

	#endregion

	#region IntroStep

	// Init Intro UIs
	private void InitIntroUIs()
	{
		// The intro button appears only once the intro has been completed or skipped, giving a way
		// to replay it.
		bool isHave = recordStateModel.HasKey(intronStepKey);
		introButton.SetActive(isHave);
		
		// The skip button is hidden by zero scale rather than deactivation.
		skipButton.transform.localScale = Vector3.zero;

		introStepParent.SetActive(false);
		
		// Reuses the intro camera's AudioSource or adds one. playOnAwake is off, so music starts
		// only through PlayIntroBgMusic.
		introAudio = introCamera.GetComponent<AudioSource>();
		if(introAudio == null)
		{
			introAudio = introCamera.gameObject.AddComponent<AudioSource>();
		}
		introAudio.playOnAwake = false;

        string[] introMusics = new string[]
            {
                "Sounds/theatre_dance_music_01", "Sounds/theatre_dance_music_02",
                "Sounds/theatre_dance_music_03", "Sounds/theatre_dance_music_04", "Sounds/theatre_dance_music_05"
            };

        // The clip path is one of the five entries, picked by GetRandomItem.
        var introMusicClip = Resources.Load<AudioClip>(introMusics.GetRandomItem());
        
		introAudio.clip = introMusicClip;
		introAudio.volume = 1f;
	}
	
	// Start Intro Step
	IEnumerator StartIntroStep()
	{
	    // Setting Intro ends the cover dance loop's condition, and the coroutine is also stopped
	    // outright so no round continues.
	    loadingObj.SetActive(true);
		introStepParent.SetActive(true);
		
		playStatus = PlayStatus.Intro;
		if (null != playAnimCoro)
			StopCoroutine (playAnimCoro);

		yield return new WaitForEndOfFrame();
		// Crew slots 1 to 5 are removed. The leader and the main character are instead detached
		// and dropped 10 units out of view.
		for(int i = 1; i < characterControllers.Length; ++i)
		{
			dressController.RemoveCharacterController(characterControllers[i].selfCharacterName);
		}
		yield return new WaitForSeconds(0.1f);
		
		characterControllers[0].mCharacterRootTrans.SetParent(null);
		characterControllers[0].mCharacterRootTrans.localPosition = Vector3.down * 10;
		
		mainCharacterController.mCharacterRootTrans.SetParent(null);
		mainCharacterController.mCharacterRootTrans.localPosition = Vector3.down * 10;
		{
			// Turns the main camera and disables its first child Light, if any. The intro is then
			// framed by introCamera.
			mMainCamera.transform.localEulerAngles = Vector3.up * 180;
			
			var pLight = mMainCamera.GetComponentInChildren<Light>();
			if (pLight != null)
			    pLight.gameObject.SetActive(false);
		}
		
		// This pose matches the first waypoint of the camera tween that follows the opening dance.
		introCamera.transform.localPosition = new Vector3 (0.1f, 0.83f, 0.13f);
		introCamera.transform.localEulerAngles = new Vector3 (5f, -180f, 0f);
		
		// chat character
		GameCharacterController[] pCrewControllers = new GameCharacterController[4];
		// NPC_Main
		pCrewControllers[0] = dressController.CreateNewCharaterTrans ("NPC_Main", DressPersonType.tallenor, 0);
		// The two talking characters use introAnimController: NPC_Main starts in Idle and
		// NPC_Friend in TalkIdle. The Speak states below are played on these same animators.
		pCrewControllers [0].characterAnimator.runtimeAnimatorController = introAnimController;
		pCrewControllers [0].characterAnimator.Play ("Idle", 0, 0f);

		pCrewControllers[0].mCharacterRootTrans.SetParent(introStepParent.transform);
		pCrewControllers[0].mCharacterRootTrans.localPosition = new Vector3(0.361f, 0f, 1.603f);
		pCrewControllers[0].mCharacterRootTrans.localEulerAngles = new Vector3(0f, 165.52f, 0f);
		
		List<string> pRandomDress = new List<string>(){"head_001", "body_002", "eyecolor_002_1", 
			"eyebrow_001_1", "eyelash_002", "intro_dress_1", "hair_002_1"};
		for(int i = 0; i < pRandomDress.Count; ++ i )
		{
			pCrewControllers[0].RequestNewClothByDesign(pRandomDress[i], false);
		}
		
		// NPC_Friend
		pCrewControllers[1] = dressController.CreateNewCharaterTrans ("NPC_Friend", DressPersonType.tallenor, 0);
		pCrewControllers [1].characterAnimator.runtimeAnimatorController = introAnimController;
		pCrewControllers [1].characterAnimator.Play ("TalkIdle", 0, 0f);

		pCrewControllers[1].mCharacterRootTrans.SetParent(introStepParent.transform);
		pCrewControllers[1].mCharacterRootTrans.localPosition = new Vector3(-0.858f, 0f, 1.926f);
		pCrewControllers[1].mCharacterRootTrans.localEulerAngles = new Vector3(0f, 166.61f, 0f);
		
		pRandomDress = new List<string>(){"head_001", "body_002", "eyecolor_001_1", 
			"eyebrow_001_1", "eyelash_002", "intro_dress_2"};		
		for(int i = 0; i < pRandomDress.Count; ++ i )
		{
			pCrewControllers[1].RequestNewClothByDesign(pRandomDress[i], false);
		}
		
		// Crew_1
		pCrewControllers[2] = dressController.CreateNewCharaterTrans ("NPC_Crew_01", DressPersonType.tallenor, 0);
		// The two dancers use the dance controller, so PlayIntroDanceAnims can drive them with the
		// same tables as the cover loop.
		pCrewControllers [2].characterAnimator.runtimeAnimatorController = targetAnimController;
		
		pCrewControllers[2].mCharacterRootTrans.SetParent(introStepParent.transform);
		pCrewControllers[2].transform.parent.localPosition = new Vector3(-0.282f, 0, -2.169f);
		
		// Removing each picked colour keeps the two dancers' hair different. If 4 is picked first,
		// the second pick comes from 1, 3, 5, 6 and 7.
		List<int> hairColors=new List<int> (){ 1, 3, 4, 5, 6, 7};
		int pColor = hairColors [UnityEngine.Random.Range (0, hairColors.Count)];
		hairColors.Remove (pColor);
		
		pRandomDress = new List<string>(){"head_001", "body_002", "eyecolor_001_1", 
			"eyebrow_001_1", "eyelash_002", "top_013_1", "skirts_013_1", "socks_001_1", "shoes_001_1", "hair_002_"+pColor.ToString(), "pom_poms_002_1"};		
		for(int i = 0; i < pRandomDress.Count; ++ i )
		{
			pCrewControllers[2].RequestNewClothByDesign(pRandomDress[i], false);
		}
		
		// Crew_2
		pCrewControllers[3] = dressController.CreateNewCharaterTrans ("NPC_Crew_02", DressPersonType.tallenor, 0);
		pCrewControllers [3].characterAnimator.runtimeAnimatorController = targetAnimController;
		
		pCrewControllers[3].mCharacterRootTrans.SetParent(introStepParent.transform);
		pCrewControllers[3].transform.parent.localPosition = new Vector3(0.449f, 0, -2.169f);
		
		pColor = hairColors [UnityEngine.Random.Range (0, hairColors.Count)];
		hairColors.Remove (pColor);
		
		pRandomDress = new List<string>(){"head_001", "body_002", "eyecolor_001_1", 
			"eyebrow_001_1", "eyelash_002", "top_013_1", "skirts_013_1", "socks_001_1", "shoes_001_1", "hair_005_"+pColor.ToString(), "pom_poms_002_1"};		
		for(int i = 0; i < pRandomDress.Count; ++ i )
		{
			pCrewControllers[3].RequestNewClothByDesign(pRandomDress[i], false);
		}
		
		while(!pCrewControllers[3].IsAllClothReady) yield return new WaitForEndOfFrame();

		// Only the two dancers dance. The talkers keep their own idle and speak states.
		StartCoroutine(PlayIntroDanceAnims(new Animator[]{pCrewControllers[2].characterAnimator, pCrewControllers[3].characterAnimator}));

		yield return new WaitForSeconds(1f);
		
		loadingObj.SetActive(false);
		
		gameData.enableMeshRenderCloth.Dispatch (true);
	

		// The sound runs for 3 s. The intro camera then tweens through four local points over 2 s
		// while rotating, and the sound stops when the tween ends.
		soundManager.PlaySound(new List<string>{ "player@dance_01_huaqiu"}, SoundLayer.Main, false);
		yield return new WaitForSeconds(3f);
		
		LeanTween.moveLocal(introCamera.gameObject,
		                    new []{ new Vector3 (0.1f, 0.83f, 0.13f),
			new Vector3(-0.86f, 0.83f, 1.42f),
			new Vector3(-0.31f, 0.986f, 3.25f),
			new Vector3(0.605f, 0.986f, 4.463f),}, 2f);
		LeanTween.rotateLocal (introCamera.gameObject, new Vector3 (5, -162.5f, 0), 2f);
		
		yield return new WaitForSeconds(2f);
		soundManager.StopSoundLayer (SoundLayer.Main);

		// The two talkers turn over 0.5 s, and the dialog waits 0.6 s so the turn finishes first.
		LeanTween.rotateLocal(pCrewControllers[0].mCharacterRootTrans.gameObject, Vector3.down*28, 0.5f);
		LeanTween.rotateLocal(pCrewControllers[1].mCharacterRootTrans.gameObject, Vector3.up * 69.58864f, 0.5f);
		
		yield return new WaitForSeconds(0.6f);
		
		// Dialog
		TallenorStoryDialogManager pDialogManager = TallenorStoryDialogManager.Instance;
		
		// Two dialog models are reused for all six lines: pModel1 on the right for the friend,
		// pModel2 at the bottom with the player's name. Each closes itself after 8 s and shows its
		// tip after 4 s.
		TallenorStoryDialogDataModel pModel1 = TallenorStoryDialogDB.GeneralRight (string.Empty, new string[]{ });
		pModel1.autoClose = true;
		pModel1.autoCloseTime = 8f;
		
		pModel1.tipEnable = true;
		pModel1.tipDelayTime = 4f;
		pModel1.itemRootPosition = new Vector3 (252, 300, 0);
		
		pModel1.name = "Olivia";
		
		TallenorStoryDialogDataModel pModel2 = TallenorStoryDialogDB.GeneralBottom (string.Empty, new string[]{ });
		pModel2.autoClose = true;
		pModel2.autoCloseTime = 8f;
		
		pModel2.tipEnable = true;
		pModel2.tipDelayTime = 4f;
		pModel2.itemRootPosition = new Vector3 (-290, 300, 0);
		
		pModel2.name = gameData.curCharacterName;
		
		string[] pRoleTalkAnims = new string[] {"Speak1", "Speak1_0"};
		pModel1.contentTexts = new string[]{ 
			"txt_intro_1_friend"
		};
		pCrewControllers [1].characterAnimator.Play ("Speak2", 0, 0f);
		// Each ShowDialog is awaited, so a line and its speaking animation start only after the
		// previous box has closed.
		yield return StartCoroutine (pDialogManager.ShowDialog (pModel1, null));
		
		pModel2.contentTexts = new string[]{ 
			"txt_intro_2_player"
		};
		pCrewControllers [0].characterAnimator.Play (pRoleTalkAnims [UnityEngine.Random.Range(0, pRoleTalkAnims.Length)], 0, 0f);
		yield return StartCoroutine (pDialogManager.ShowDialog (pModel2, null));
		
		pModel1.contentTexts = new string[]{ 
			"txt_intro_3_friend"
		};
		pCrewControllers [1].characterAnimator.Play ("Speak2", 0, 0f);
		yield return StartCoroutine (pDialogManager.ShowDialog (pModel1, null));
		
		pModel2.contentTexts = new string[]{ 
			"txt_intro_4_player"
		};
		pCrewControllers [0].characterAnimator.Play (pRoleTalkAnims [UnityEngine.Random.Range(0, pRoleTalkAnims.Length)], 0, 0f);
		yield return StartCoroutine (pDialogManager.ShowDialog (pModel2, null));
		
		pModel1.contentTexts = new string[]{ 
			"txt_intro_5_friend"
		};
		pCrewControllers [1].characterAnimator.Play ("Speak2", 0, 0f);
		yield return StartCoroutine (pDialogManager.ShowDialog (pModel1, null));
		
		pModel2.contentTexts = new string[]{ 
			"txt_intro_6_player"
		};
		pCrewControllers [0].characterAnimator.Play (pRoleTalkAnims [UnityEngine.Random.Range(0, pRoleTalkAnims.Length)], 0, 0f);
		yield return StartCoroutine (pDialogManager.ShowDialog (pModel2, null));

		yield return new WaitForSeconds(0.3f);

		// The loading overlay covers the cleanup. Returning to None ends PlayIntroDanceAnims.
		loadingObj.SetActive(true);
		playStatus= PlayStatus.None;

		yield return new WaitForSeconds (0.2f);
		
		// The four intro characters are removed before the main scene load is requested.
		for(int i = 0; i < pCrewControllers.Length; ++ i )
		{
			dressController.RemoveCharacterController(pCrewControllers[i].selfCharacterName);
		}
		yield return new WaitForEndOfFrame();
		
		// The record and the completion event are written only the first time the intro finishes.
		// Replays skip both.
		if(!recordStateModel.HasKey(intronStepKey))
		{
			recordStateModel.SetData(intronStepKey,1);
			pluginManager.LogEvent("FirstTimeFlow_1_Intro_Completed");
		}
		
		loadLevelSignal.Dispatch (GameSceneID.MainScene);
		for(int i=0; i<pCrewControllers.Length;++i )
		{
			dressController.RemoveCharacterController(pCrewControllers[i].selfCharacterName);
		}
	}
	
	private void PlayIntroBgMusic()
	{
		// Does nothing when the music layer is muted or no intro audio source exists.
		if(introAudio == null || soundManager.IsLayerMuted(SoundLayer.Music))
			return;
		
		introAudio.Play();
	}
	
	private void ChangeIntroMusicVolme(float pTargetAudio)
	{
		// Tweens from the current volume to the target over 0.4 s. onChangeVolume applies each
		// intermediate value.
		LeanTween.value(gameObject, introAudio.volume, pTargetAudio, 0.4f)
			.setOnUpdate(onChangeVolume);
	}
	
	private void onChangeVolume(float pValue)
	{
		introAudio.volume = pValue;
	}


	#endregion

	private enum PlayStatus
	{
		None,
		Play,
		Intro,
	}
}
