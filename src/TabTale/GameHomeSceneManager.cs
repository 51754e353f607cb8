/*
 * Runs the home scene where the player designs the character's face and name before moving to the
 * main scene. OnRegister starts the music and places the camera. It subscribes to the drag,
 * item-select, skin and name signals, builds the category buttons, and starts the InitCharacter
 * coroutine. That coroutine spawns and dresses the character, hides glasses and hair decoration so
 * the face is visible, and finally enables the next-button reveal. Face item selections become
 * morph changes that are stored in gameData and saved. PlayEnd saves the avatar, undoes the
 * character changes, drops every subscription and persists the name and clothes.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using TabTale;
using System.Collections.Generic;
using UnityEngine.UI;
using FaceDesign;

namespace TabTale
{
	public class GameHomeSceneManager : GameSceneManagerBase
	{
		[Inject]
		public InitUICategoryItemButtonSignal initCategoryItemsSignal{ get; set; }
		[Inject]
		public InitUICategoryButtonSignal initCategoryButtonSignal{ get; set; }

		[Inject]
		public GameDelayLoadLevelSignal delayLoadLevelSignal{ get; set; }

		public RuntimeAnimatorController targetAnimController;

		/// <summary>
		/// Set in InitCharacter. Update does nothing until it exists.
		/// </summary>
		private Animator characterAnimator;
		private GameCharacterController characterController;
		private Camera mMainCamera;
		private Transform mCharacterTrans;
		private Vector3 mOrignCharacteLocalScale;
		private Vector3 mOrignCharacteLocalRotate;

		private bool animChanged;
		private float animDuration;

		/// <summary>
		/// The character object's active state before this scene forced it on. PlayEnd puts it
		/// back.
		/// </summary>
		private bool characterActiveStatus;

		public Text characterNameText;
		public GameObject designFaceTip;
		public GameObject editNameTip;

		public GameObject effectParticlePrefab;

		private GameSceneID mCurSceneId = GameSceneID.Home;
		private FaceDesignData faceDesignData;
		/// <summary>
		/// The earliest Time.time at which the idle animation may switch to a random variant.
		/// </summary>
		private float currentTime;

		private float animRandomIndex;

		protected override void AddListeners()
		{
			base.AddListeners();
			TallenorSignals.TallenorCharacterNameChangeSingal.AddListener (OnCharacterNameChange);
		}

		protected override void RemoveListeners()
		{
			TallenorSignals.TallenorCharacterNameChangeSingal.RemoveListener (OnCharacterNameChange);
			base.RemoveListeners();
		}

		protected override void OnRegister()
		{
			base.OnRegister ();
			// Must be created before InitHomeCategotiesUI, which reads its category list and
			// signals.
			faceDesignData = new FaceDesignData ();
			soundManager.StopSoundLayer(SoundLayer.Music);
			soundManager.PlaySound (CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
			//for preload level 
			delayLoadLevelSignal.Dispatch(true);

			mMainCamera = Camera.main;
			mMainCamera.transform.localPosition = new Vector3 (-0.08f, 1.125f, 0.6f);
			mMainCamera.transform.localEulerAngles = new Vector3 (5f, 180f, 0f);
			mMainCamera.transform.localScale = Vector3.one;
			mMainCamera.fieldOfView = 30;

			TallenorSignals.DragGestureSignal.AddListener (ProcessDragGesture);

			// These five subscriptions are removed in PlayEnd. The next-button listener is added
			// later, at the end of InitCharacter.
			gameData.curDesignFaceItemSelectSignal.AddListener (ProcessItemSelectEvent);
			gameData.ChangeSkinOtherSignal.AddListener (ProcessItemSkinOther);
			TallenorSignals.TallenorCharacterNameChangeSingal.AddListener (CharacterNameChangeEvent);
			gameData.curDanceButtonUIPressSignal.AddListener(ProcessDesignFaceUIItemPressEvent);

			characterNameText.text = gameData.curCharacterName;
			InitHomeCategotiesUI ();
			StartCoroutine (InitCharacter ());
		}

		protected override void OnUnRegister()
		{
			base.OnUnRegister ();
		}

		void Update()
		{
			if (characterAnimator == null) {
				return;
			}

			// Near the end of each idle loop, and only after the cooldown has passed, the next
			// check is pushed 2 to 4 seconds ahead. With 40% chance, a random Blend value of 0 to
			// 4 is set (the integer Range excludes 5), and the blend tree restarts from its first
			// frame.
			if (characterAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Idle")) {
				if (characterAnimator.GetCurrentAnimatorStateInfo (0).normalizedTime > 0.95f && currentTime < Time.time) {
					currentTime = Time.time + Random.Range (2f, 4f);
					if (Random.value > 0.6f) {
						characterAnimator.SetFloat ("Blend", Random.Range (0, 5));
						characterAnimator.Play ("Blend Tree", 0, 0);
					}
				}
			}

			// In the macOS editor only, the A key plays the greeting face animation.
			if (Application.platform != RuntimePlatform.OSXEditor) {
				return;
			}
			if (Input.GetKeyDown (KeyCode.A)) {
				characterAnimator.Play ("face_hi", 0, 0);
			}
		}

		protected override void PlayEnd(GameSceneID pSceneId)
		{
			// The select listener is removed before the data object is released.
			faceDesignData.curSelectedFaceCategorySignal.RemoveListener (OnFaceCategorySelected);
			faceDesignData = null;

			// The face the camera frames is kept as the player's avatar.
			pluginManager.SaveCharacterAvatar (mMainCamera);

			if (characterAnimator != null) {
				characterAnimator.runtimeAnimatorController = null;
			}
			targetAnimController = null;

			// Restores the scale and active state recorded in InitCharacter on the shared
			// character.
			if (dressController.mCharacterTrans != null) {
				dressController.mCharacterTrans.localScale = mOrignCharacteLocalScale;
				dressController.mCharacterTrans.gameObject.SetActive (characterActiveStatus);
			}

			gameData.SetSceneValue (GameSceneID.Home, 0);
			recordStateModel.SetFirstEnteredScene (GameSceneID.Home, false);

			mMainCamera = null;
			mCharacterTrans = null;

			TallenorSignals.DragGestureSignal.RemoveListener (ProcessDragGesture);
			gameData.curDesignFaceItemSelectSignal.RemoveListener (ProcessItemSelectEvent);
			gameData.ChangeSkinOtherSignal.RemoveListener (ProcessItemSkinOther);
			TallenorSignals.TallenorCharacterNameChangeSingal.RemoveListener (CharacterNameChangeEvent);
			gameData.curDanceButtonUIPressSignal.RemoveListener(ProcessDesignFaceUIItemPressEvent);
			TallenorSignals.uiItemSelectSignal.RemoveListener (ShowNextButton);

			// The name is persisted on exit, so edits in this scene survive to later scenes.
			recordStateModel.SetData (gameData.characterNameKey, gameData.curCharacterName);
			dressController.SaveMainCharacterClothRecord ();

			// Glasses and hair-decoration renderers hidden in InitCharacter are turned back on,
			// and the hair shape is restored, before the scene ends.
			glass = dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Glasses);
			if (glass != null) {
				foreach (var temp in glass.targetSMRs) {
					temp.enabled = true;
				}
			}

			glass = dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Hairdeco);
			if (glass != null) {
				foreach (var temp in glass.targetSMRs) {
					temp.enabled = true;
				}
				dressController.mCharacterController.ChangeHair (true);
			}

			base.PlayEnd(pSceneId);
		}

		private bool isUGUITouched;
		private TallenorAssetData glass;
		public Transform colorUI;
		private TallenorUICategoryData bei;
		public Transform categoryGrideTrans;

		/// <summary>
		/// Started records whether the touch began on UI and, if not, dismisses the makeup tip.
		/// Updated turns the character about Y by half the horizontal delta, in the opposite
		/// direction. A 40-unit drag right gives -20 degrees. No turn happens while the touch began
		/// on UI or while the character is facing the camera. Ended clears the flag.
		/// </summary>
		private void ProcessDragGesture(DragGesture pDragGesture)
		{
			switch (pDragGesture.Phase) {
			case ContinuousGesturePhase.Started:
				isUGUITouched = mainController.IsUGUITouched;
				if (!isUGUITouched) {
					gameData.isMakeupTipShow = false;
				}
				break;
			case ContinuousGesturePhase.Updated:
				if (!isUGUITouched && !dressController.mCurCharacterController.IsFacingCamera) {
					mCharacterTrans.Rotate (0, -pDragGesture.DeltaMove.x * 0.5f, 0);
				}
				break;
			case ContinuousGesturePhase.Ended:
				isUGUITouched = false;
				break;
			}
		}

		/// <summary>
		/// The character is positioned and its animator and morph controller are set up in the
		/// first frame. The remaining steps wait until all clothes are ready.
		/// </summary>
		private IEnumerator InitCharacter(){
			characterController = dressController.CreateMainCharacter (true);
			mCharacterTrans = characterController.mCharacterTrans;

			mOrignCharacteLocalScale = mCharacterTrans.localScale;
			mOrignCharacteLocalRotate = mCharacterTrans.localEulerAngles;

			dressController.mCharacterRootTrans.localPosition = Vector3.zero;
			dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;
			mCharacterTrans.localPosition = Vector3.zero;
			characterController.MakeCharacterFaceToCamera (mMainCamera.transform);
			characterAnimator = mCharacterTrans.GetComponent<Animator>();
			characterAnimator.runtimeAnimatorController = targetAnimController;
			morphController = characterController.mCharacterTrans.GetComponent<GameMorphController> ();

			// Polls every frame until the dress controller reports every cloth loaded.
			while (!characterController.IsAllClothReady) {
				yield return new WaitForEndOfFrame ();
			}

			if (dressController.mCharacterTrans != null) {
				// The prior active state is recorded before the object is forced active, so
				// PlayEnd can restore it.
				characterActiveStatus = dressController.mCharacterTrans.gameObject.activeSelf;
			}

			if (dressController.mCharacterTrans != null) {
				dressController.mCharacterTrans.gameObject.SetActive (true);
			}
			delayLoadLevelSignal.Dispatch (false);
			yield return new WaitForEndOfFrame ();

			// Hides the glasses and hair-decoration meshes and switches the hair variant, so the
			// face is unobstructed while it is being designed.
			if (dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Glasses) != null) {
				glass = dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Glasses);
			}
			if (glass != null) {
				foreach (var temp in glass.targetSMRs) {
					temp.enabled = false;
				}
			}

			if (dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Hairdeco) != null) {
				glass = dressController.mCharacterController.GetDressupStatusRef (AssetCategoryType.Dressup_Hairdeco);
			}

			if (glass != null) {
				foreach (var temp in glass.targetSMRs) {
					temp.enabled = false;
				}
				dressController.mCharacterController.ChangeHair (false);
			}

			// The next-button reveal is only hooked up after the scene transition finishes.
			while (!mainController.SceneTranstionFinished) {
				yield return new WaitForEndOfFrame ();
			}
			TallenorSignals.uiItemSelectSignal.AddListener (ShowNextButton);
		}

		private bool nextButtonEnable;
		public Transform itemGrideTrans;
		private GameMorphController morphController;

		/// <summary>
		/// Falls back to finding the grid by name. One button is created per category, followed by
		/// that category's init dispatch. A missing button prefab stops the loop. The first
		/// category is then selected, which needs a non-empty category list.
		/// </summary>
		private void InitHomeCategotiesUI()
		{
			if (categoryGrideTrans == null) {
				categoryGrideTrans = GameObject.Find ("CategoryGrideParent").transform;
			}

			for (int i = 0; i < faceDesignData.designFaceCategoryList.Count; i++) {
				var categoryButton = Resources.Load<GameObject> ("Home_Category_Button");
				if (categoryButton == null) {
					break;
				}
				categoryButton = GameObject.Instantiate (categoryButton);
				categoryButton.transform.SetParent (categoryGrideTrans);
				categoryButton.transform.localScale = Vector3.one;
				faceDesignData.initFaceCategorySignal.Dispatch (faceDesignData.designFaceCategoryList [i]);
			}
			faceDesignData.curSelectedFaceCategorySignal.AddListener (OnFaceCategorySelected);
			faceDesignData.curSelectedFaceCategorySignal.Dispatch (faceDesignData.designFaceCategoryList [0]);

		}

		/// <summary>
		/// Runs at most once per scene. It hides the next button, spawns a particle effect at its
		/// position on the same layer, and grows the button with an elastic ease over one second.
		/// After that it pulses between sizes without end. The argument is not used.
		/// </summary>
		private void ShowNextButton(TallenorAssetData pData)
		{
			if (nextButtonEnable) {
				return;
			}
			nextButtonEnable = true;
			nextButton.transform.localScale = Vector3.zero;

			var particleFx = GameObject.Instantiate (effectParticlePrefab);
			particleFx.layer = nextButton.layer;
			particleFx.transform.localScale = Vector3.one;
			particleFx.transform.position = nextButton.transform.position;

			LeanTween.scale (nextButton, Vector3.one * 1f, 1f).setEase (LeanTweenType.easeOutElastic).setOnComplete (PingpongAnim);
		}

		private void PingpongAnim()
		{
			LeanTween.scale (nextButton, Vector3.one * 1.1f, 1f).setLoopPingPong ();
		}

		/// <summary>
		/// Rebuilds the item grid for the chosen category. The eye-colour and eyebrow steps list
		/// makeup assets from the category config, but only when the global config is loaded. Every
		/// other step lists the category's face items. Each item is created and then its data is
		/// dispatched.
		/// </summary>
		private void OnFaceCategorySelected(FaceDesign.FaceDesignCategory pCategory)
		{
			// Copying the children into an array first keeps the loop independent of the hierarchy
			// changes.
			foreach (var temp in itemGrideTrans.GetChildren().ToArray()) {
				Destroy (temp.gameObject);
			}

			var grideLayout = this.itemGrideTrans.GetComponent<GridLayoutGroup> ();
			var grideRect = this.itemGrideTrans.GetComponent<RectTransform> ();
			var grideCount = 0;

			if (pCategory.faceStep == DesignFaceStep.Eyecolor || pCategory.faceStep == DesignFaceStep.Eyebrow) {
				AssetCategoryType targetCategory = pCategory.faceStep == DesignFaceStep.Eyecolor ? AssetCategoryType.Makeup_Eyecolor : AssetCategoryType.Makeup_Eyebrow;
				List<TallenorAssetsHolder> targetDataList = new List<TallenorAssetsHolder>();

				if (tallenorAssetsManager.GlobalConfigInit) {
					TallenorDressCategoryConfigHolder targetHolder = tallenorAssetsManager.GetTargetCategoryHolder (targetCategory);
					if (targetHolder != null) {
						targetDataList = targetHolder.assetsHolderList.ToList();
					}
				}

				var Home_Makeup_Item = Resources.Load ("Home_Makeup_Item", typeof(GameObject)) as GameObject;
				foreach (var temp in targetDataList) {
					grideCount++;
					var makeUpInstance = GameObject.Instantiate (Home_Makeup_Item);
					makeUpInstance.transform.SetParent (this.itemGrideTrans);
					makeUpInstance.transform.localScale = Vector3.one;
					makeUpInstance.name = temp.id;

					makeUpInstance.transform.FindChild ("changeImage").transform.localScale = Vector3.one * 0.8f;

					var assetData = new TallenorAssetData ();
					assetData.InitAssetData (temp);
					initCategoryItemsSignal.Dispatch (assetData);
				}
			} else {
				var Home_FaceDesign_Item = Resources.Load ("Home_FaceDesign_Item", typeof(GameObject)) as GameObject;
				foreach (var temp in pCategory.allFaceItems) {
					grideCount++;
					var animInstance = GameObject.Instantiate (Home_FaceDesign_Item);
					animInstance.transform.SetParent (this.itemGrideTrans);
					animInstance.transform.localScale = Vector3.one;
					animInstance.name = temp.itemId;
					faceDesignData.initFaceItemSignal.Dispatch (temp);
				}
			}

			grideLayout.cellSize = pCategory.grideCellSize;
			grideLayout.spacing = pCategory.grideSpace;

			var tempLocalPos = itemGrideTrans.localPosition;
			tempLocalPos.x = pCategory.itemGrideX;
			itemGrideTrans.localPosition = tempLocalPos;

			// Grid height = rows × cell height + gaps + 20. For example, 10 items with 3 columns,
			// 200 cells and 20 spacing give 4 rows and 800 + 60 + 20 = 880. That is over 700, so
			// the height is 880 and y is set to -1320. Smaller results, including zero items, use
			// the fixed 700.
			var lineCount = Mathf.CeilToInt ((float)grideCount / grideLayout.constraintCount);
			var rectHeight = lineCount * grideLayout.cellSize.y + (lineCount - 1) * grideLayout.spacing.y + 20;

			if (rectHeight > 700) {
				grideRect.SetHeight (rectHeight);
				var temp = grideRect.localPosition;
				temp.y = -grideRect.GetHeight () * 1.5f;
				grideRect.localPosition = temp;
			} else {
				grideRect.SetHeight (700);
			}

		}
		private void OnDressupItemsCreateEvent(TallenorUICategoryData pTargetData)
		{
			if (characterController != null) {
				characterController.MakeCharacterFaceToCamera (mMainCamera.transform);
			}
		}

		/// <summary>
		/// Ignored until InitCharacter has found the morph controller. A valid selection reveals
		/// the next button, turns the face to the camera, applies the morph, records it in
		/// gameData, and saves the clothing record.
		/// </summary>
		private void ProcessItemSelectEvent(DesignFaceStep pStep, string pItemName, int pIndex)
		{
			if (string.IsNullOrEmpty (pItemName) || morphController == null) {
				return;
			}
			ShowNextButton (null);
			characterController.MakeCharacterFaceToCamera (mMainCamera.transform);
			morphController.SetMorphValue (pStep, pIndex);
			gameData.AddDesignFaceData (pStep, pIndex);
			characterController.SaveClothRecord ();
		}

		/// <summary>
		/// Applies the morph like a selection, but neither records it nor saves.
		/// </summary>
		private void ProcessItemSkinOther(DesignFaceStep pStep, string pItemName, int pIndex)
		{
			if (string.IsNullOrEmpty (pItemName) || morphController == null) {
				return;
			}
			characterController.MakeCharacterFaceToCamera (mMainCamera.transform);
			morphController.SetMorphValue (pStep, pIndex);
		}

		protected override void OnButtonClickByName(string pName)
		{
			switch (pName) {
			case "HomeEditNameButton":
				modalityManager.Add (new AppModalHandle ("UIPrefabs/HomeEditNameUIPrefab", IModalMaskType.Masked), true);
				recordStateModel.SetData ("HomeEditNameTip", true);
				break;
			case "HomeEditNameOk":
				// curCharacterNameString follows the name-change signal, so OK applies the latest
				// typed name, and only when it is non-empty.
				if (!string.IsNullOrEmpty (curCharacterNameString)) {
					gameData.curCharacterName = curCharacterNameString;
					characterNameText.text = gameData.curCharacterName;
				}
				recordStateModel.SetData ("FirstFlowEnteredHome", true);
				break;
			case "HomeEditNameClose":
				recordStateModel.SetData ("FirstFlowEnteredHome", true);
				break;
			case "NextButton":
				EndHomeScene ();
				break;
			default:
				base.OnButtonClickByName (pName);
				break;
			}
		}

		private bool isEndHomeScene;
		private void EndHomeScene()
		{
			// Guards against a second scene load if Next is pressed again during the transition.
			if (isEndHomeScene) {
				return;
			}
			isEndHomeScene = true;
			recordStateModel.SetData ("FirstFlowEnteredHome", true);
			recordStateModel.SetData ("FansBar", true);
			loadLevelSignal.Dispatch (GameSceneID.MainScene);
		}

		/// <summary>
		/// Fired by item presses. It hides the design-face tip and records that it has been seen.
		/// </summary>
		private void ProcessDesignFaceUIItemPressEvent(string pName)
		{
			if (string.IsNullOrEmpty (pName)) {
				return;
			}
			designFaceTip.SetActive (false);
			recordStateModel.SetData ("HomeDesignFaceTip", true);
		}

		private void CharacterNameChangeEvent()
		{
			curCharacterNameString = gameData.curCharacterName;
		}

		private string curCharacterNameString = string.Empty;

		private void OnCharacterNameChange()
		{
			characterNameText.text = gameData.curCharacterName;
		}

		private bool isEditName;

		private static Dictionary<string, int> bkr;

	}
}
