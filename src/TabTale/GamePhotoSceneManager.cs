/*
 * Runs the photo scene: it creates the dressed main character at ten times scale in front of a
 * fixed camera, fills the background image list, and routes touch gestures to moving the
 * character, rotating it, zooming the camera or scrolling the background. Background changes go
 * out through PhotoInitBgImageByTypeSignal from ProcessBgStatus, which also swaps which mode
 * buttons are visible. Gesture tips are hidden the first time their gesture is used and recorded
 * in recordStateModel so they stay hidden. OnUnRegister undoes the character, shadow, multi-touch
 * and listener changes made in OnRegister and InitCharacter.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TabTale;
using strange.extensions.context.api;

namespace TabTale
{
public class GamePhotoSceneManager : GameSceneManagerBase
{
	[Inject]
	public RequestPickImageByAlbumSignal requestPickImageSignal { get; set; }

	[Inject]
	public ResultPickImageByAlbumSignal resultPickImageSignal { get; set; }

	/// <summary>
	/// The m main camera.
	/// </summary>
	private Camera mMainCamera;

	/// <summary>
	/// The m character trans.
	/// </summary>
	private Transform mCharacterTrans;

	/// <summary>
	/// The m scene root trans.
	/// </summary>
	private Transform mSceneRootTrans;

	/// <summary>
	/// The character controller.
	/// </summary>
	private GameCharacterController characterController;

	/// <summary>
	/// The m switch camera mode object.
	/// </summary>
	private GameObject mSwitchCameraModeObj;

	/// <summary>
	/// The m change camera object.
	/// </summary>
	private GameObject mChangeCameraObj;

	/// <summary>
	/// The m current photo type.
	/// </summary>
	private PhotoBgType mCurPhotoType;

	/// <summary>
	/// The m switch image mode object.
	/// </summary>
	private GameObject mSwitchImageModeObj;

	/// <summary>
	/// The m pick image object.
	/// </summary>
	private GameObject mPickImageObj;

	/// <summary>
	/// The m orign character local scale.
	/// </summary>
	private Vector3 mOrignCharacteLocalScale;

	/// <summary>
	/// The m is back camera.
	/// </summary>
	private bool mIsBackCamera = true;

	private GameSceneID mCurSceneId = GameSceneID.Photo;

	/// <summary>
	/// The target anim controller.
	/// </summary>
	public RuntimeAnimatorController targetAnimController;

	/// <summary>
	/// The character animator.
	/// </summary>
	private Animator characterAnimator;

	public ParticleSystem[] photoParticleEffects;

	private Vector3 recordShadowOffSet = Vector3.zero;

	public GameObject oneFingerDragTip;
	public GameObject TwoFingerDragTip;
	public GameObject pinchTip;
	public GameObject bgTip;

	private List<GameObject> listGestureTips;
	private List<GameObject> listActiveGestureTips;

	private int recordAntiAliasing;

	public GameObject buttonShield;
	private bool multiTouchEnable;
	/// <summary>
	/// Bag of draws for the idle pose picker. It is refilled with two false and one true whenever
	/// empty, so every three draws trigger exactly one pose.
	/// </summary>
	private List<bool> randomPosList = new List<bool>();
	/// <summary>
	/// Earliest time the next idle pose draw may happen.
	/// </summary>
	private float currentTime;
	/// <summary>
	/// Shield flag set by EnableButtonShield and cleared 0.3 s later by DisableButtonShield through
	/// Invoke.
	/// </summary>
	private bool canTouchUI;
	/// <summary>
	/// Index of the last particle effect played, so the next one differs.
	/// </summary>
	private int mLastRandom=0;
	protected override void Start()
	{
		base.Start();

		InitBgTexturePath();

		buttonShield.SetActive(false);
	}

	void Update()
	{
		if (characterAnimator == null || characterAnimator.runtimeAnimatorController == null)return;
		if (mainController.SceneTranstionFinished)
		{
			AnimatorStateInfo info = characterAnimator.GetCurrentAnimatorStateInfo(0);
			if (info.IsName("Idle") && currentTime < Time.time)
			{
				AnimatorStateInfo infos = characterAnimator.GetCurrentAnimatorStateInfo(0);
				// Draws only near the start of an Idle loop (fractional normalized time below
				// 0.1), then waits at least 2 s before the next draw.
				if (infos.normalizedTime % 1 < 0.1f)
				{
					currentTime = Time.time + 2;
					if (randomPosList.Count < 1)
						randomPosList = new List<bool> { false, false, true };
					int ammount = UnityEngine.Random.Range(0, randomPosList.Count);
					if (randomPosList[ammount])
					{
						// Integer Random.Range excludes the upper bound, so Blend is 0, 1 or 2.
						characterAnimator.SetFloat("Blend", UnityEngine.Random.Range(0, 3));
						characterAnimator.Play("Blend Tree", 0, 0f);
					}
					randomPosList.RemoveAt(ammount);
				}

			}
		}
	}

	protected override void OnRegister()
	{
		base.OnRegister();

		soundManager.StopSoundLayer(SoundLayer.Music);
		soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);

		// Scale factors against a 1024x768 layout, used for the drag clamping margins; e.g. a
		// 2048x1536 screen gives 2 and 2.
		pRatioX = Screen.width / 1024f;
		pRatioY = Screen.height / 768f;

		gameData.CurSceneID = GameSceneID.Photo;

		TallenorSignals.DragGestureSignal.AddListener(ProcessDragGesture);
		TallenorSignals.SwipeGestureSignal.AddListener(ProcessSwipeGesture);
		TallenorSignals.TwoFingerDragGestureSignal.AddListener(ProcessTwoFingerDragGesture);
		TallenorSignals.PinchGestureSignal.AddListener(ProcessPinchGesture);
		resultPickImageSignal.AddListener(ResultPickImageFromAlbum);

		mMainCamera = Camera.main;
		mMainCamera.transform.localPosition = new Vector3(0, 10f, 25);
		mMainCamera.transform.localEulerAngles = new Vector3(10f, -180, 0);

		mSwitchCameraModeObj = GameObject.Find("Button_SwitchToCameraImageBg");
		mChangeCameraObj = GameObject.Find("Button_ChangeFrontOrBackCamera");
		mSwitchImageModeObj = GameObject.Find("Button_SwitchToImageBg");
		mPickImageObj = GameObject.Find("Button_PickImageFromAlbum");

		InitGestureTips();

		// Saved so OnUnRegister can restore the previous multi-touch setting; pinch and two-finger
		// drag need it on.
		multiTouchEnable = Input.multiTouchEnabled;
		Input.multiTouchEnabled = true;

		StartCoroutine(InitCharacter());
	}

	protected override void OnUnRegister()
	{
		Input.multiTouchEnabled =multiTouchEnable;
		// Returns the character and its root to identity transforms and restores the shadow offset
		// saved in InitCharacter.
		if (dressController.mCharacterController != null)
		{
			dressController.mCharacterController.mCharacterTrans.localScale = Vector3.one;
			dressController.mCharacterController.mCharacterTrans.localPosition = Vector3.zero;
			dressController.mCharacterController.mCharacterTrans.localEulerAngles = Vector3.zero;

			dressController.mCharacterController.mCharacterRootTrans.localScale = Vector3.one;
			dressController.mCharacterController.mCharacterRootTrans.localPosition = Vector3.zero;
			dressController.mCharacterController.mCharacterRootTrans.localEulerAngles = Vector3.zero;

			var tempController = dressController.mCharacterController.GetComponent<GamePlayerShadowController>();
			if (tempController != null)
			{
				tempController.offsetPos = recordShadowOffSet;
			}
		}

		// Stops each effect and detaches it from the scene root it was parented to in
		// InitCharacter before passing it to Destroy.
		if (photoParticleEffects != null)
		{
			for (int i = 0; i < photoParticleEffects.Length; i++)
			{
				if (photoParticleEffects[i]==null)continue;
				photoParticleEffects[i].Stop();
				photoParticleEffects[i].transform.SetParent(null);
				Destroy(photoParticleEffects[i]);
				photoParticleEffects[i] = null;
			}
		}

		if (gameData.listPhotoImageData != null)
		{
			gameData.listPhotoImageData.Clear();
		}

		characterAnimator.runtimeAnimatorController = null;
		targetAnimController = null;

		TallenorSignals.PinchGestureSignal.RemoveListener(ProcessPinchGesture);
		TallenorSignals.TwoFingerDragGestureSignal.RemoveListener(ProcessTwoFingerDragGesture);
		TallenorSignals.SwipeGestureSignal.RemoveListener(ProcessSwipeGesture);
		TallenorSignals.DragGestureSignal.RemoveListener(ProcessDragGesture);
		resultPickImageSignal.RemoveListener(ResultPickImageFromAlbum);

		// Restores the scale recorded before InitCharacter enlarged the character tenfold.
		mCharacterTrans.localScale = mOrignCharacteLocalScale;
		mCharacterTrans.localEulerAngles = Vector3.zero;
		mSceneRootTrans.localEulerAngles = Vector3.zero;

		mMainCamera = null;
		mCharacterTrans = null;
		mSceneRootTrans = null;
		characterController = null;

		mSwitchCameraModeObj = null;
		mChangeCameraObj = null;
		mSwitchImageModeObj = null;
		mPickImageObj = null;

		for (int i = 0; i < photoParticleEffects.Length; i++)
		{
			photoParticleEffects[i] = null;
		}
		
		oneFingerDragTip = null;
		TwoFingerDragTip = null;
		pinchTip = null;
		bgTip = null;

		base.OnUnRegister();
	}

	private IEnumerator InitCharacter()
	{
		// mSceneRootTrans is what one-finger drags move, so the particle effects reparented under
		// it below follow those drags.
		characterController = dressController.CreateMainCharacter(true);
		mCharacterTrans = dressController.mCharacterTrans;
		mOrignCharacteLocalScale = mCharacterTrans.localScale;
		mCharacterTrans.localScale = Vector3.one * 10;

		mSceneRootTrans = dressController.mCharacterRootTrans;
		dressController.mCharacterRootTrans.localPosition = Vector3.zero;
		dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;

		mCharacterTrans.localPosition = new Vector3(0.05f, 0.05f, 0);
		mCharacterTrans.localEulerAngles = Vector3.zero;

		dressController.mCurCharacterController.MakeCharacterFaceToCamera(mMainCamera.transform);

		characterAnimator = mCharacterTrans.GetComponent<Animator>();
		characterAnimator.runtimeAnimatorController = targetAnimController;

		if (photoParticleEffects != null)
		{
			for (int i = 0; i < photoParticleEffects.Length; i++)
			{
				photoParticleEffects[i].transform.SetParent(mSceneRootTrans);
			}
		}

		// Waits until every cloth piece reports ready before touching the shadow controller.
		while (!characterController.IsAllClothReady)
		{
			yield return new WaitForEndOfFrame();
		}

		var tempController = characterController.GetComponent<GamePlayerShadowController>();
		if (tempController != null)
		{
			// Keeps the original offset for OnUnRegister and changes only x, to 0.05.
			recordShadowOffSet = tempController.offsetPos;
			Vector3 tempOffSet = tempController.offsetPos;
			tempOffSet.x = 0.05f;
			tempController.offsetPos = tempOffSet;
		}

		// Holds the coroutine until initImageBgNum, raised by ResultDownloadImage, reaches 3.
		while (initImageBgNum < 3)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return new WaitForEndOfFrame();
	}

	protected override void OnButtonClickById(TallenorUIButtonId pId)
	{
		// While the shield flag is set, every button is ignored, including those passed to the
		// base handler.
		if (canTouchUI)return;
		switch (pId)
		{
		case TallenorUIButtonId.Photo_SwitchToCamera:
			EnableButtonShield();

			// Switches to the back camera only if the camera permission is granted; a refusal
			// leaves the background unchanged.
			StartCoroutine(pluginManager.RequestPremission("android.permission.CAMERA",GameLocalization.Get("txt_permission_rationale_use_camera"), (bool passed) =>
				{
					if (passed)
					{
						mIsBackCamera = true;
						mCurPhotoType = PhotoBgType.RealBg_BackCamera;
						ProcessBgStatus(mCurPhotoType);
					}
				}));
			break;

		case TallenorUIButtonId.Photo_ChangeCamera:
			EnableButtonShield();

			// Toggles between back and front camera; mIsBackCamera starts true, so the first press
			// with no camera request before it selects the front camera.
			mIsBackCamera = !mIsBackCamera;
			mCurPhotoType = (mIsBackCamera ? PhotoBgType.RealBg_BackCamera : PhotoBgType.RealBg_FrontCamera);
			ProcessBgStatus(mCurPhotoType);
			break;

		case TallenorUIButtonId.Photo_SwitchToImageBg:
			EnableButtonShield();
			ProcessBgStatus(PhotoBgType.ImageBg);
			break;

		case TallenorUIButtonId.Photo_PickImageByAlbum:
			EnableButtonShield();

			requestPickImageSignal.Dispatch();
			break;
		case TallenorUIButtonId.Photo_ScreenShot:
			UnityEngine.Debug.LogWarning("Photo_ScreenShot_Click "+Time.unscaledTime);
			// Opens the photo popup, which captures and saves the screenshot in its own Start.
			modalityManager.Add(new AppModalHandle("UIPrefabs/PhotoStudio_Photo_Prefab"));
			break;

		case TallenorUIButtonId.Photo_ParticleEffect:
			photoSceneEffectController();
			break;

		default:
			base.OnButtonClickById(pId);
			break;
		}
	}

	/// <summary>
	/// 启动计时器
	/// </summary>
	private void EnableButtonShield()
	{
		canTouchUI = true;
		// Invoke uses the method name as a string, so renaming DisableButtonShield would stop the
		// shield from clearing, with no compile error.
		Invoke("DisableButtonShield", 0.3f);
	}

	private void DisableButtonShield()
	{
		canTouchUI = false;
	}

	private void photoSceneEffectController()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.CoverShootParticle,SoundLayer.Main);
		// Redraws until the index differs from the last one played; e.g. with three effects and
		// last index 1, only 0 or 2 is accepted.
		int random = UnityEngine.Random.Range (0,	photoParticleEffects.Length);
		while (mLastRandom == random)
		{
			random = UnityEngine.Random.Range (0,photoParticleEffects.Length);
		}
		mLastRandom = random;
		Debug.Log(random);
		photoParticleEffects[random].Play();
	}

	private void ProcessBgStatus(PhotoBgType pTargetType, bool pForceOrder = false)
	{
		TallenorSignals.PhotoInitBgImageByTypeSignal.Dispatch(pTargetType, pForceOrder);

		// Image mode shows the switch-to-camera and album buttons; camera modes show the
		// front/back toggle and the switch-to-image button.
		if (pTargetType == PhotoBgType.ImageBg)
		{
			mSwitchCameraModeObj.SetActive(true);
			mChangeCameraObj.SetActive(false);
			mSwitchImageModeObj.SetActive(false);
			mPickImageObj.SetActive(true);
		}
		else
		{
			mSwitchCameraModeObj.SetActive(false);
			mChangeCameraObj.SetActive(true);
			mSwitchImageModeObj.SetActive(true);
			mPickImageObj.SetActive(false);
		}
	}

	/// <summary>
	/// Overwritten in OnRegister with the screen-to-1024x768 ratios before any gesture uses them.
	/// </summary>
	private float pRatioX = 100;

	private float pRatioY = 40;

	/// <summary>
	/// The is operate character.
	/// </summary>
	private bool isOperateCharacter;

	/// <summary>
	/// The is ugu touched.
	/// </summary>
	private bool isUGUITouched;

	/// <summary>
	/// The m hit point pos.
	/// </summary>
	private Vector3 mHitPointPos;

	/// <summary>
	/// The m hit point offset.
	/// </summary>
	private Vector3 mHitPointOffset;

	/// <summary>
	/// The init image background number.
	/// </summary>
	private int initImageBgNum;

	/// <summary>
	/// Processes the drag gesture.
	/// </summary>
	/// <param name="gesture">Gesture.</param>
	private void ProcessDragGesture(DragGesture gesture)
	{
		switch (gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			isOperateCharacter = false;
			// Whether the drag began on UI is fixed at Started and reused for the Updated and
			// Ended phases of the same drag.
			isUGUITouched = mainController.IsUGUITouched;
			if (!isUGUITouched)
			{
				Ray tempRay = mMainCamera.ScreenPointToRay((Vector3)(gesture.Position));
				RaycastHit tempHit;
				// Only a hit on the character's own transform, within 300 units and the camera's
				// culling mask, makes the drag move the character; anything else scrolls the
				// background.
				if ( Physics.Raycast(tempRay, out tempHit, 300f, mMainCamera.cullingMask)  
					&& tempHit.transform == mCharacterTrans)
				{
					isOperateCharacter = true;
					Debug.Log(tempHit.collider.transform.name);
					// The grab point is where the touch ray meets the character's z plane, with x
					// snapped to the character's, so the stored offset has no x component.
					mHitPointPos = GetWorldPos(mMainCamera, gesture.Position, mCharacterTrans.position.z);
					mHitPointPos.x = mCharacterTrans.position.x;
					mHitPointOffset = mHitPointPos - mCharacterTrans.position;
				}
			}
			break;

		case ContinuousGesturePhase.Updated:
			if (!isUGUITouched)
			{
				if (isOperateCharacter)
				{
					Vector2 pos = gesture.Position;
					// Keeps the finger point inside margins of 40 ratio-units on the left, top and
					// bottom and 100 on the right; at 1024x768, x stays within 40..924 and y
					// within 40..728.
					pos.x = Mathf.Clamp(pos.x, 40f * pRatioX, Screen.width - 100f * pRatioX);
					pos.y = Mathf.Clamp(pos.y, 40f * pRatioY, Screen.height - 40f * pRatioY);
					// Subtracts the grab offset so the grabbed point, not the root's origin,
					// follows the finger.
					Vector3 worldPos = GetWorldPos(mMainCamera, pos, mHitPointPos.z) - mHitPointOffset;
					mSceneRootTrans.position = worldPos;
				}
				else {
					// Background scroll by this frame's movement is dispatched with false, while
					// Ended dispatches the total movement with true.
					TallenorSignals.PhotoStudioBgImageMoveSignal.Dispatch(gesture.DeltaMove, false);
				}
			}
			break;

		case ContinuousGesturePhase.Ended:
			if (!isUGUITouched)
			{
				if (!isOperateCharacter)
				{
					TallenorSignals.PhotoStudioBgImageMoveSignal.Dispatch(gesture.TotalMove, true);
					// A background drag completes the background tip; any drag that did not start
					// on UI completes the one-finger tip.
					ProcessGestureTips(bgTip);
				}
				ProcessGestureTips(oneFingerDragTip);
			}
			break;
		}
	}

	/// <summary>
	/// Processes the swipe gesture.
	/// </summary>
	/// <param name="gesture">Gesture.</param>
	private void ProcessSwipeGesture(SwipeGesture gesture)
	{
		if (mainController.IsUGUITouched)return;

		switch (gesture.Direction)
		{
		case FingerGestures.SwipeDirection.Left:
			// Swipes send a fixed 1000-unit move with the true flag, as a finished drag does.
			TallenorSignals.PhotoStudioBgImageMoveSignal.Dispatch(Vector3.left * 1000f, true);
			break;
		case FingerGestures.SwipeDirection.Right:
			TallenorSignals.PhotoStudioBgImageMoveSignal.Dispatch(Vector3.right * 1000f, true);
			break;
		}

		ProcessGestureTips(bgTip);
		ProcessGestureTips(oneFingerDragTip);
	}

	/// <summary>
	/// Processes the two finger drag gesture.
	/// </summary>
	/// <param name="gesture">Gesture.</param>
	private void ProcessTwoFingerDragGesture(DragGesture gesture)
	{
		if (mainController.IsUGUITouched)return;

		switch (gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			break;

		case ContinuousGesturePhase.Updated:
			if (mCharacterTrans != null)
			{
				// Turns the character about its Y axis by half a degree per pixel of horizontal
				// finger movement, opposite in sign to the movement.
				mCharacterTrans.Rotate(0, -gesture.DeltaMove.x * 0.5f, 0);
			}
			break;

		case ContinuousGesturePhase.Ended:
			ProcessGestureTips(TwoFingerDragTip);
			break;
		}
	}

	/// <summary>
	/// Processes the pinch gesture.
	/// </summary>
	/// <param name="gesture">Gesture.</param>
	private void ProcessPinchGesture(PinchGesture gesture)
	{
		switch (gesture.Phase)
		{
		case ContinuousGesturePhase.Started:
			// As with the one-finger drag, the UI check is taken once at Started and applies to
			// the whole pinch.
			isUGUITouched = mainController.IsUGUITouched;
			break;

		case ContinuousGesturePhase.Updated:
			if (!isUGUITouched)
			{
				Vector3 tempVector = mMainCamera.transform.localPosition;
				// Moves the camera along local z by Delta times frame time times 0.8, so a
				// positive Delta lowers z from its starting 25; z is then clamped to 9..75.
				tempVector = tempVector - (Vector3.forward * gesture.Delta * Time.deltaTime * 0.8f);
				tempVector.z = Mathf.Clamp(tempVector.z, 9, 75);
				mMainCamera.transform.localPosition = tempVector;
			}
			break;

		case ContinuousGesturePhase.Ended:
			if (!isUGUITouched)
			{
				ProcessGestureTips(pinchTip);
			}
			break;
		}
	}

	/// <summary>
	/// Gets the screen to world position.
	/// </summary>
	/// <returns>The screen to world position.</returns>
	/// <param name="pTargetCamera">P target camera.</param>
	/// <param name="pScreenPos">P screen position.</param>
	private Vector3 GetScreenToWorldPos(Camera pTargetCamera, Vector3 pScreenPos)
	{
		return pTargetCamera.ScreenToWorldPoint(pScreenPos);
	}

	private Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pZ)
	{
		Ray ray = pCamera.ScreenPointToRay((Vector3)pScreenPos);
		// Intersects the ray with the plane z = pZ; e.g. origin z 25, direction z -1 and pZ 0 give
		// distance 25.
		float distance = (pZ - ray.origin.z) / ray.direction.z;
		return ray.GetPoint(distance);
	}

	/// <summary>
	/// Inits the background texture path.
	/// </summary>
	private void InitBgTexturePath()
	{
		gameData.listPhotoImageData = new List<TallenorAssetData>();

		var targetCategoryHolder = tallenorAssetsManager.GetTargetCategoryHolder(AssetCategoryType.Photo_BgTxture);
		// With no background category, three placeholder entries are added and no background
		// signal is sent.
		if (targetCategoryHolder == null)
		{
			Debug.LogError("Photo Image Is Null !");

			TallenorAssetData tempAssetData = new TallenorAssetData();
			tempAssetData.targetCategoryType = AssetCategoryType.Photo_BgTxture;
			gameData.listPhotoImageData.Add(tempAssetData);

			tempAssetData = new TallenorAssetData();
			tempAssetData.targetCategoryType = AssetCategoryType.Photo_BgTxture;
			gameData.listPhotoImageData.Add(tempAssetData);

			tempAssetData = new TallenorAssetData();
			tempAssetData.targetCategoryType = AssetCategoryType.Photo_BgTxture;
			gameData.listPhotoImageData.Add(tempAssetData);
		}
		else
		{
			// Entries follow each holder's index order, so list position matches the configured
			// order.
			List<TallenorAssetsHolder> listAssetHolder = targetCategoryHolder.assetsHolderList.OrderBy(item => item.index).ToList();
			for (int i = 0; i < listAssetHolder.Count; i++)
			{
				var tempAssetData = new TallenorAssetData();
				tempAssetData.targetCategoryType = AssetCategoryType.Photo_BgTxture;
				tempAssetData.InitAssetData(listAssetHolder[i]);
				gameData.listPhotoImageData.Add(tempAssetData);
			}
			ProcessBgStatus(PhotoBgType.ImageBg);
		}
	}

	/// <summary>
	/// Results the pick image from album.
	/// </summary>
	/// <param name="pAssetData">P asset data.</param>
	private void ResultPickImageFromAlbum(TallenorAssetData pAssetData)
	{
		// Ignores a pick whose first icon path is null or empty.
		if (string.IsNullOrEmpty(pAssetData.targetIconPaths[0]))
		{
			return;
		}
		// Inserts at the current centre index so the picked image takes the centred slot and
		// shifts the rest right, then forces the background refresh.
		gameData.listPhotoImageData.Insert(gameData.PhotoStudioCenterImageIndex, pAssetData);

		ProcessBgStatus(PhotoBgType.ImageBg, true);
	}

	private void ResultDownloadImage(TallenorAssetData pTargetData)
	{
		initImageBgNum ++;
		// Counts results for InitCharacter's wait, capped at 3.
		initImageBgNum = Mathf.Clamp(initImageBgNum, 0 , 3);
	}

	private void InitGestureTips()
	{
		listGestureTips = new List<GameObject>();

		listGestureTips.Add(oneFingerDragTip);
		listGestureTips.Add(TwoFingerDragTip);
		listGestureTips.Add(pinchTip);
		listGestureTips.Add(bgTip);

		string pStr = recordStateModel.GetFinishedPhotoGestureTips();
		foreach (var tempObj in listGestureTips)
		{
			// Tips whose names already appear in the recorded string start hidden.
			if (pStr.Contains(tempObj.name))
			{
				tempObj.SetActive(false);
			}
		}

		MoveGestureTips();
	}

	private void ProcessGestureTips(GameObject pObj)
	{
		if (pObj.activeSelf == false)
		{
			return;
		}

		// Each tip is recorded and hidden at most once; inactive or already recorded tips are left
		// alone, and the remaining tips are laid out again.
		if (recordStateModel.GetFinishedPhotoGestureTips().Contains(pObj.name))
		{
			return;
		}
		recordStateModel.SetFinishedPhotoGestureTips(pObj.name);
		pObj.SetActive(false);
		MoveGestureTips();
	}

	private void MoveGestureTips()
	{
		// Lays visible tips out at x 180, 280 and 380 in order; e.g. with the one-finger tip
		// hidden and the two-finger tip shown, two-finger goes to 180 and pinch to 280.
		if (TwoFingerDragTip.activeSelf)
		{
			float value = oneFingerDragTip.activeSelf ? 280 : 180;
			LeanTween.moveLocalX(TwoFingerDragTip, value, 0.2f);
		}

		if (pinchTip.activeSelf)
		{
			float value;
			if (oneFingerDragTip.activeSelf && TwoFingerDragTip.activeSelf)
			{
				value = 380;
			}
			else if (oneFingerDragTip.activeSelf || TwoFingerDragTip.activeSelf)
			{
				value = 280;
			}
			else
			{
				value = 180;
			}
			LeanTween.moveLocalX(pinchTip, value, 0.2f);
		}
	}

	public void ChangeNextSceneId()
	{
		// Clears FirstPhotoNextButton; later calls leave it false.
		if (recordStateModel.FirstPhotoNextButton)
		{
			recordStateModel.FirstPhotoNextButton = false;
		}
	}
}
}
