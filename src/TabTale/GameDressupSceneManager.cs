/*
 * Runs the dress-up scene: it builds the main character and the category and item button lists,
 * and lets the player turn, drag and zoom the view with finger gestures. Start places the camera
 * and launches the InitCharacter coroutine, which creates the character and fills the category
 * grid. Once the clothes and the scene transition are ready, it starts listening for item picks.
 * OnRegister subscribes the gesture, category and animation handlers, and OnUnRegister removes
 * them. Choosing a category tweens the camera and scene root to that category's framing and
 * rebuilds the item grid. Update runs an idle-time tip hand and occasional random dress
 * animations, and PlayEnd undoes the scene's changes to the character before leaving.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;

namespace TabTale
{
    public partial class GameDressupSceneManager : GameSceneManagerBase
    {
        [Inject]
        public GameRequestGiftSignal gameRequestGiftSignal { get; set; }

        [Inject]
        public InitUICategoryButtonSignal initCategoryButtonSignal { get; set; }


        [Inject]
        public InitUICategoryItemButtonSignal initCategoryItemsSignal { get; set; }


        [Inject]
        public TallenorUICategoryData dressCategoryData { get; set; }

        [Inject]
        public GameDelayLoadLevelSignal delayLoadLevelSignal { get; set; }

        [Inject]
        public ChangeColorButtonSignal changeColorButtonSignal { get; set; }


        /// <summary>
        /// Key for this scene's completion records and for the scene value that OnUnRegister sets
        /// to 0; mCurSceneId below picks which category entries get buttons.
        /// </summary>
        private GameSceneID mSceneId = GameSceneID.Dress;
        private GameSceneID mCurSceneId = GameSceneID.Dress;
        private Camera mMainCamera;
        private Transform mSceneRootTrans;

        private Animator characterAnimator;
        private AnimatorStateInfo animatorInfo;
        /// <summary>
        /// Decided once, when a drag starts on the character: true turns the character about Y,
        /// false moves the scene root up and down.
        /// </summary>
        private bool mIsDragRotating;
        /// <summary>
        /// World point under the finger when the drag starts, with x snapped to the character, and
        /// its offset from the character. The root then keeps the same grab point as it follows the
        /// finger.
        /// </summary>
        private Vector3 mHitPointPos;
        private Vector3 mHitPointOffset;
        private Transform mCharacterTrans;
        private Transform mBgTextureTrans;
        private GameCharacterController characterController;

        /// <summary>
        /// Zoomed-out camera position. Pinch zoom moves between it and the focus point set in
        /// Start, and ResetCameraPos tweens back to it.
        /// </summary>
        private Vector3 mCameraFarPos;
        private Vector3 mCameraMoveDir;
        private float mCameraPosOffSet;
        /// <summary>
        /// Vertical bounds for dragging the scene root, worked out at the start of each vertical
        /// drag from how far the camera has zoomed in.
        /// </summary>
        private float mYLimitUp;
        private float mYLimitDown;
        /// <summary>
        /// Character scale before this scene enlarges it tenfold; PlayEnd puts it back.
        /// </summary>
        private Vector3 mRecordScale;
        private bool isUGUITouched = false;
        public RuntimeAnimatorController targetAnimatorController;
        /// <summary>
        /// Earliest time for the next random-animation roll in Update; each roll pushes it 2
        /// seconds ahead.
        /// </summary>
        private float currentTime = 0f;
        /// <summary>
        /// 镜子模型
        /// </summary>
        public GameObject mirrorModel;

        /// <summary>
        /// 罗盘那个map资源
        /// </summary>
        [SerializeField]
        private GameObject BackMapButton;

        /// <summary>
        /// 旋转角色提示
        /// </summary>
        public GameObject roateRoleTip;

        /// <summary>
        /// 当前角色的面部的步骤
        /// </summary>
        public int curIndex;

        /// <summary>
        /// True while ResetCameraPos's camera tween runs; drag and pinch handlers ignore input
        /// until the tween's completion callback clears it.
        /// </summary>
        private bool isResetCam = false;


        protected override void Start()
        {
            base.Start();

            mCameraFarPos = new Vector3(-1.5f, 10.9f, 23.9f);
            mMainCamera = Camera.main;

            mMainCamera.transform.localPosition = mCameraFarPos;
            mMainCamera.transform.localEulerAngles = new Vector3(10.0f, 180.0f, 0.0f);
            mMainCamera.transform.localScale = Vector3.one;

            // The focus is the closest zoom point. mCameraMoveDir runs from it to the far
            // position, and the span 23.9 - 12.4 = 11.5 scales the drag limits. Pinch clamps use
            // the same x range -1.5..0.3 and z range 12.4..23.9.
            Vector3 initFocus = new Vector3(0.3f, 10.9f, 12.4f);
            mCameraMoveDir = mCameraFarPos - initFocus;
            mCameraPosOffSet = mCameraFarPos.z - initFocus.z;

            // The map button appears only after the guide is over.
            BackMapButton.SetActive(mainController.GuideOver);

            // Found by name so InitCharacter can parent it under the scene root and PlayEnd can
            // destroy it.
            mBgTextureTrans = GameObject.Find("Canvas_SceneBg_Texture").transform;
            StartCoroutine(InitCharacter());
        }

        void Update()
        {
            // Nothing runs until InitCharacter has set the animator.
            if (characterAnimator == null)
            {
                return;
            }

            // The tip hand appears once no finger is down past unhandleTime. Pushing the deadline
            // far ahead stops it repeating until OnFingerUpEvent sets a new one.
            if (needShowTip && !isFignerDown && unhandleTime < Time.time)
            {
                unhandleTime = Time.time + 100000f;
                ShowItemTips();
            }

            // A roll happens only in Idle, near the start of a loop (fraction of normalized time
            // under 0.1), and at most every 2 seconds.
            var temp = characterAnimator.GetCurrentAnimatorStateInfo(0);
            if (temp.IsName("Idle") && currentTime < Time.time)
            {
                var info = characterAnimator.GetCurrentAnimatorStateInfo(0);
                if (info.normalizedTime % 1 < 0.1f)
                {
                    currentTime = Time.time + 2f;
                    if (randomPosList.Count < 1)
                    {
                        // Six entries with one true are drawn without replacement and refilled
                        // when empty, so exactly one roll in each six plays a random animation.
                        // After five false draws, the last entry left is the true one.
                        randomPosList = new List<bool> { false, false, false, false, true, false };
                    }
                    int randomIndex = UnityEngine.Random.Range(0, randomPosList.Count);
                    if (randomPosList[randomIndex])
                    {
                        PlayRandomDressAnim();
                    }
                    randomPosList.RemoveAt(randomIndex);
                }
            }

            if (Input.GetKeyDown(KeyCode.D))
            {
                // The D key dispatches a Fat morph step for face step curIndex on the character.
                gameData.setTargetMorphValueByIndexSignal.Dispatch(mCharacterTrans, DesignFaceStep.Fat, curIndex);
            }
        }

        protected override void OnRegister()
        {
            base.OnRegister();
            // This scene's music replaces the music layer and loops.
            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
            // Dispatched true here and false in InitCharacter once the clothes are ready,
            // bracketing the character setup.
            delayLoadLevelSignal.Dispatch(true);

            // Item-select is not subscribed here; InitCharacter adds it at its end, so picks count
            // only after setup.
            TallenorSignals.TapGestureSignal.AddListener(ProcessTapGesture);
            TallenorSignals.DragGestureSignal.AddListener(ProcessDragGesture);
            TallenorSignals.PinchGestureSignal.AddListener(ProcessPinchGesture);
            TallenorSignals.DownEventSignal.AddListener(OnFingerDownEvent);
            TallenorSignals.UpEventSignal.AddListener(OnFingerUpEvent);
            TallenorSignals.uiCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
            gameData.playAnimSignal.AddListener(ProcessPlayAnimEvent);
            gameRequestGiftSignal.AddListener(ResetCameraPos);
            TallenorSignals.playDressAnimByTypeSignal.AddListener(PlayDressAnimByType);
            TallenorSignals.GameGenerGiftSignal.AddListener(NextButton);
            // The change lists restart empty on each registration, with leotards as the starting
            // category.
            dressController.changedCategory = new List<string>();
            dressController.changedDress = new List<string>();
            dressController.currentCategory = "Dressup_Leotards";

            gameData.endSceneSignal.AddListener(PlayEnd);
        }

        /// <summary>
        /// Undoes this scene's changes to shared objects as the scene ends. It restores the
        /// collider from recordCapsule and the scale from mRecordScale, zeroes the rotations and
        /// root position, and unparents the mirror. It also destroys the background and clears the
        /// animator controller. It unsubscribes itself, so it runs once per registration.
        /// </summary>
        private void PlayEnd(GameSceneID pSceneId)
        {
            // The look made here is kept as the player's avatar, which the rank table reads.
            pluginManager.SaveCharacterAvatar(mMainCamera);

            CapsuleCollider col = characterController.GetComponent<CapsuleCollider>();
            if (col != null)
            {
                col.radius = recordCapsule.x;
                col.height = recordCapsule.y;
            }
            // The mirror was put under the scene root in InitCharacter; detaching it keeps it from
            // being moved or reset with the root.
            mirrorModel.transform.SetParent(null);
            gameData.endSceneSignal.RemoveListener(PlayEnd);
            mSceneRootTrans.localPosition = Vector3.zero;
            mCharacterTrans.localScale = mRecordScale;
            mCharacterTrans.localEulerAngles = Vector3.zero;
            mSceneRootTrans.localEulerAngles = Vector3.zero;
            // Idle is played from time 0 before the controller is removed.
            characterAnimator.Play("Idle", 0, 0f);
            Destroy(mBgTextureTrans.gameObject);
            characterAnimator.runtimeAnimatorController = null;

            if (roateRoleTip != null)
            {
                Destroy(roateRoleTip);
            }
        }

        /// <summary>
        /// Removes each listener added by OnRegister and by the end of InitCharacter. It also sets
        /// this scene's value to 0 and drops the animator controller reference before asking Unity
        /// to unload unreferenced assets.
        /// </summary>
        protected override void OnUnRegister()
        {

            gameData.endSceneSignal.RemoveListener(PlayEnd);

            // The worn-clothes record is saved before the scene's listeners are removed.
            characterController.SaveClothRecord();
            TallenorSignals.TapGestureSignal.RemoveListener(ProcessTapGesture);
            TallenorSignals.DragGestureSignal.RemoveListener(ProcessDragGesture);
            TallenorSignals.PinchGestureSignal.RemoveListener(ProcessPinchGesture);
            TallenorSignals.DownEventSignal.RemoveListener(OnFingerDownEvent);
            TallenorSignals.UpEventSignal.RemoveListener(OnFingerUpEvent);
            TallenorSignals.uiItemSelectSignal.RemoveListener(ProcessItemSelectEvent);
            TallenorSignals.uiCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
            gameData.playAnimSignal.RemoveListener(ProcessPlayAnimEvent);
            gameRequestGiftSignal.RemoveListener(ResetCameraPos);
            gameData.lastSceneUICategoryData = null;
            TallenorSignals.GameGenerGiftSignal.RemoveListener(NextButton);
            TallenorSignals.playDressAnimByTypeSignal.RemoveListener(PlayDressAnimByType);
            gameData.SetSceneValue(mSceneId, 0f);
            targetAnimatorController = null;
            Resources.UnloadUnusedAssets();

            base.OnUnRegister();
        }


        /// <summary>
        /// Skipped while a drag or pinch is in progress, so the tween doesn't fight the finger.
        /// Otherwise it tweens the camera back to the far position over 0.3 s, blocking gestures
        /// meanwhile, and lowers the character's parent to local y 0.
        /// </summary>
        private void ResetCameraPos(GameSceneID id)
        {
            if (useFingerGesture)
            {
                return;
            }
            isResetCam = true;
            LeanTween.moveLocal(mMainCamera.gameObject, mCameraFarPos, 0.3f).setOnComplete(() =>
            {
                isResetCam = false;
            });
            haveFinishScene = true;
            LeanTween.moveLocalY(mCharacterTrans.parent.gameObject, 0f, 0.3f);
        }

        /// <summary>
        /// Coroutine that sets up in order: character and animator, category UI, a wait for the
        /// clothes, collider and parenting changes, first-entry records, and a wait for the scene
        /// transition. Only then does it start the tip timer and item-pick handling.
        /// </summary>
        private IEnumerator InitCharacter()
        {
            characterController = dressController.CreateMainCharacter(true);
            mCharacterTrans = dressController.mCharacterTrans;
            mRecordScale = mCharacterTrans.localScale;
            // Enlarged to 10 for this scene; the earlier scale is kept in mRecordScale for
            // PlayEnd.
            mCharacterTrans.localScale = Vector3.one * 10f;
            mCharacterTrans.localPosition = new Vector3(2.4f, 0, 0.89f);

            characterAnimator = mCharacterTrans.GetComponent<Animator>();
            characterAnimator.runtimeAnimatorController = targetAnimatorController;

            characterController.MakeCharacterFaceToCamera(mMainCamera.transform);

            mSceneRootTrans = dressController.mCharacterRootTrans;
            // Drag and pinch move this root from the origin, carrying the character and, later,
            // the mirror and background.
            mSceneRootTrans.position = Vector3.zero;

            // The rotate tip rides on the character so it turns with it; the first rotating drag
            // destroys it.
            roateRoleTip.transform.SetParent(mCharacterTrans);
            roateRoleTip.transform.localPosition = new Vector3(0, 0f, 0f);
            roateRoleTip.transform.localScale = Vector3.one * 0.8f;

            // Building the categories also selects the first one, which builds its items and
            // tweens the camera.
            InitDressupCategoriesUI();

            // Waits frame by frame until the character controller reports all clothes ready, so
            // the collider and parenting steps below act on the dressed character.
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }

            // The collider the drag raycast hits is set to radius 1.1 and height 2.1. Its earlier
            // size is kept in recordCapsule (x radius, y height) for PlayEnd.
            CapsuleCollider col = characterController.GetComponent<CapsuleCollider>();
            if (col != null)
            {
                recordCapsule.x = col.radius;
                recordCapsule.y = col.height;
                col.radius = 1.1f;
                col.height = 2.1f;
            }
            // Parenting the mirror and background to the scene root makes them move with the
            // character during vertical drags.
            mirrorModel.transform.SetParent(mSceneRootTrans);

            mBgTextureTrans.SetParent(mSceneRootTrans);

            delayLoadLevelSignal.Dispatch(false);

            // Only on the first completion of this scene are the entry and completion records
            // written.
            if (recordStateModel.GetSceneComplteCount(mSceneId) < 1)
            {
                gameData.sceneIdList.Add(mSceneId);
                gameData.AddCompleteScene(mSceneId);
                recordStateModel.SetFirstEnteredScene(mSceneId, false);

                int diffDressUpEnter = 0;
                GameSceneID[] checkSceneIds = new GameSceneID[3] { GameSceneID.Dress, GameSceneID.Clinic, GameSceneID.Restaurant };
                foreach (GameSceneID pId in checkSceneIds)
                {
                    if (!recordStateModel.firstEnterScene(pId))
                    {
                        diffDressUpEnter++;
                    }
                }
            }

            // Waits for the scene transition, so the tip countdown below starts 1 s after the
            // scene appears.
            while (!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }

            if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
            {
                pluginManager.LogEvent("FirstTimeFlow_3_Enter_DU_Scene");
            }

            unhandleTime = Time.time + 1f;
            // The tip hand is used only while the guide is unfinished.
            needShowTip = !mainController.isGuideOver;

            TallenorSignals.uiItemSelectSignal.AddListener(ProcessItemSelectEvent);
        }


        /// <summary>
        /// Turns the character back to the camera. For a non-null category it keeps the data and
        /// tweens the camera and scene root over 0.5 s to that category's positions. This tween
        /// does not set isResetCam, so gestures still run during it.
        /// </summary>
        private void OnDressupItemsCreateEvent(TallenorUICategoryData pTargetData)
        {
            if(characterController != null)
            {
                characterController.MakeCharacterFaceToCamera(mMainCamera.transform);
            }

           
            if(pTargetData == null)
            {
                return;
            }
            dressCategoryData = pTargetData;
            LeanTween.moveLocal(mMainCamera.gameObject, pTargetData.cameraPos, 0.5f).setEase(LeanTweenType.easeOutQuad);
            LeanTween.moveLocal(mSceneRootTrans.gameObject, pTargetData.characterPos, 0.5f).setEase(LeanTweenType.easeOutQuad);
        }

        /// <summary>
        /// Plays the named state from its start on layer 0; ignored before the animator exists.
        /// </summary>
        private void ProcessPlayAnimEvent(string pAnimState)
        {
            if (characterAnimator == null)
            {
                return;
            }
            Debug.LogError("pAnimState is : " + pAnimState);
            characterAnimator.Play(pAnimState, 0, 0f);
        }


        /// <summary>
        /// Builds this scene's category buttons into the big-category grid, sizes the grid for
        /// scrolling, then selects the first category.
        /// </summary>
        private void InitDressupCategoriesUI()
        {
            List<TallenorUICategoryData> allCategoryData = gameData.SceneUIBigCategoryGroup;
            // With no category data at all, nothing is built and no category is selected.
            if (allCategoryData.Count == 0)
            {
                return;
            }

            List<TallenorUICategoryData> categoryData = new List<TallenorUICategoryData>();
            foreach (TallenorUICategoryData data in allCategoryData)
            {
                if (data.targetSceneId == mCurSceneId)
                {
                    categoryData.Add(data);
                }
                else
                {
                    continue;
                }
            }

            GridLayoutGroup bigCategoryGride = GameObject.Find("Gride - BigCategory").GetComponent<GridLayoutGroup>();
            //固定，后续拓展则取消此处
            Button[] clearRestObj = bigCategoryGride.transform.GetComponentsInChildren<Button>();
            if (clearRestObj.Length != 0)
            {
                for (int i = 0; i < clearRestObj.Length; i++)
                {
                    if (clearRestObj[i].transform.parent != bigCategoryGride.transform)
                    {
                        UnityEngine.Object.Destroy(clearRestObj[i].transform.parent.gameObject);
                    }
                    else
                    {
                        UnityEngine.Object.Destroy(clearRestObj[i].gameObject);
                    }
                }
            }

            foreach (TallenorUICategoryData data in categoryData)
            {

                // One prefab instance per category, named after it; initCategoryButtonSignal then
                // sets up that button.
                GameObject prefab = Resources.Load(data.categoryPrefabName, typeof(GameObject)) as GameObject;
                GameObject output = UnityEngine.Object.Instantiate(prefab) as GameObject;
                output.transform.SetParent(bigCategoryGride.transform);
                output.transform.localScale = Vector3.one;
                output.name = data.categoryName;

                initCategoryButtonSignal.Dispatch(data);
            }

            //调整最佳滑动距离

            RectTransform categoryTransform = bigCategoryGride.GetComponent<RectTransform>();

            //计算对应list的height
            float listHeight = categoryData.Count * (bigCategoryGride.cellSize.y) + (categoryData.Count - 1) * (bigCategoryGride.spacing.y) + 20;
            Debug.LogWarning("----------" + listHeight);
            // Example: 5 categories, cell height 150, spacing 10 give 5*150 + 4*10 + 20 = 810.
            // That is over 700, so the grid takes 810 and moves down by 1.5 * 810 = 1215. Shorter
            // lists get a fixed height of 700.
            if (listHeight > 700)
            {
                categoryTransform.SetHeight(listHeight);
                Vector3 newpos = (Vector3.down * categoryTransform.GetHeight()) * 1.5f;
                categoryTransform.localPosition = newpos;
            }
            else
            {
                ScrollRect parentScroll = bigCategoryGride.GetComponentInParent<ScrollRect>();
                categoryTransform.SetHeight(700f);
            }

            if (categoryData.Count > 0)
            {
                // Selecting the first category runs ProcessCategorySelectEvent, which builds that
                // category's items.
                TallenorSignals.uiCategorySelectSignal.Dispatch(categoryData[0]);
            }
        }

        /// <summary>
        /// Each category change hides the colour swatches. A category with no item prefab name
        /// stops there, leaving the previous item grid and camera as they were.
        /// </summary>
        private void ProcessCategorySelectEvent(TallenorUICategoryData pCategoryData)
        {
            // The colour swatches go with the category they tint.
            changeColorButtonSignal.Dispatch(ChangeColorType.Disappear);
            if (string.IsNullOrEmpty(pCategoryData.itemPrefabName))
            {
                return;
            }
            CreateCategoryItems(pCategoryData);
        }

        private void ProcessItemSelectEvent(TallenorAssetData pItemData)
        {
            // Any pick stops the tip hand from being shown again.
            needShowTip = false;
            // An item worn in the current category (not a "RemoveItem_" message) brings the colour
            // swatches, with white picked, as the new item wears its own colour.
            if (mCurCateforyData.assetCategoryTypes.Contains(pItemData.targetCategoryType) && !pItemData.targetAssetId.StartsWith("RemoveItem_"))
            {
                changeColorButtonSignal.Dispatch(ChangeColorType.Appear);
                changeColorButtonSignal.Dispatch(ChangeColorType.BeDefault);
            }
        }

        /// <summary>
        /// Last category whose items were built; ProcessItemSelectEvent tests picks against its
        /// asset types.
        /// </summary>
        private TallenorUICategoryData mCurCateforyData;


        public Transform itemGrideTrans;
        /// <summary>
        /// Rebuilds the item grid for a category and frames the view for it. Old items are
        /// destroyed, and new buttons are created from the assets manager's holders for this scene.
        /// The grid is then sized to its row count and reattached to the scroll view.
        /// </summary>
        private void CreateCategoryItems(TallenorUICategoryData pCategoryData)
        {
            mCurCateforyData = pCategoryData;

            OnDressupItemsCreateEvent(pCategoryData);

            GridLayoutGroup itemGride = itemGrideTrans.GetComponent<GridLayoutGroup>();
            ScrollRect parentScroll = itemGride.GetComponentInParent<ScrollRect>();
            // The scroll view lets go of its content while the grid is cleared and rebuilt; it is
            // reattached at the end.
            parentScroll.content = null;

            List<Transform> obj = itemGride.transform.GetChildren().ToList();
            for (int i = 0; i < obj.Count; i++)
            {
                UnityEngine.Object.Destroy(obj[i].gameObject);
            }
            obj = null;

            Vector3 newpos = itemGride.transform.localPosition;
            // The grid sits far below view while rebuilding; its final position is set after
            // sizing.
            newpos.y = -10000;
            itemGride.transform.localPosition = newpos;
            int totalCount = 0;

            List<TallenorAssetsHolder> newCategoryAssetsList = new List<TallenorAssetsHolder>();

            // For each asset type, holders for this scene are sorted by index. A single-type
            // category creates buttons in that order. A multi-type category gathers all holders
            // first and creates them after this loop in one index order, so types A (1, 3) and B
            // (2) come out 1, 2, 3.
            foreach (AssetCategoryType acType in pCategoryData.assetCategoryTypes)
            {
                List<TallenorAssetsHolder> list = new List<TallenorAssetsHolder>();

                // Before the global config is initialised the list stays empty, so that type adds
                // no items.
                if (tallenorAssetsManager.GlobalConfigInit)
                {
                    TallenorDressCategoryConfigHolder holder = tallenorAssetsManager.GetTargetCategoryHolder(acType);
                    if (holder != null)
                    {
                        list = holder.assetsHolderList.Where(item => item.scene == pCategoryData.targetSceneId.ToString()).OrderBy(item => item.index).ToList();
                    }
                }


                //取得对应Catagory下的预制体
                GameObject itemPrefab = Resources.Load(pCategoryData.itemPrefabName, typeof(GameObject)) as GameObject;

                foreach (TallenorAssetsHolder item in list)
                {
                    if (pCategoryData.assetCategoryTypes.Length > 1)
                    {
                        newCategoryAssetsList.Add(item);
                        continue;
                    }

                    totalCount++;
                    GameObject output = UnityEngine.Object.Instantiate(itemPrefab) as GameObject;
                    output.transform.SetParent(itemGride.transform);
                    output.transform.localScale = Vector3.one;
                    output.name = item.id;

                    TallenorAssetData data = new TallenorAssetData();
                    data.InitAssetData(item);
                    initCategoryItemsSignal.Dispatch(data);
                }
            }

            if (newCategoryAssetsList.Count > 0)
            {
                GameObject itemPrefab = Resources.Load(pCategoryData.itemPrefabName, typeof(GameObject)) as GameObject;
                newCategoryAssetsList = newCategoryAssetsList.OrderBy(item => item.index).ToList();
                foreach (TallenorAssetsHolder item in newCategoryAssetsList)
                {
                    GameObject output = UnityEngine.Object.Instantiate(itemPrefab) as GameObject;
                    output.transform.SetParent(itemGride.transform);
                    output.transform.localScale = Vector3.one;
                    output.name = item.id;

                    TallenorAssetData data = new TallenorAssetData();
                    data.InitAssetData(item);

                    totalCount++;
                    initCategoryItemsSignal.Dispatch(data);
                }
            }

            itemGride.cellSize = Vector2.zero;
            gameData.processNewCategoryItem = false;
            itemGride.cellSize = pCategoryData.itemGrideCellVec;
            itemGride.spacing = pCategoryData.itemGrideSpace;
            Vector3 newPos = itemGride.transform.localPosition;
            newPos.x = pCategoryData.itemGrideX;
            itemGride.transform.localPosition = newPos;


            // Example: 7 items with 3 per row give ceil(7/3) = 3 rows. With cell 200 and spacing
            // 20 that is 3*200 + 2*20 + 20 = 660, raised to the 700 minimum, and the list moves to
            // y -1050. Zero items also end at 700.
            int rowCount = Mathf.CeilToInt((float)totalCount / itemGride.constraintCount);
            float listHeight = rowCount * (itemGride.cellSize.y) + (rowCount - 1) * (itemGride.spacing.y) + 20;

            RectTransform itemListTransform = itemGrideTrans.GetComponent<RectTransform>();
            listHeight = Mathf.Clamp(listHeight, 700, float.MaxValue);
            itemListTransform.SetHeight(listHeight);
            Vector3 newpos1 = itemListTransform.localPosition;
            newpos1.y = -itemListTransform.GetHeight() * 1.5f;
            itemListTransform.localPosition = newpos1;
            parentScroll.content = itemListTransform;

        }

        /// <summary>
        /// Set when ResetCameraPos tweens the camera back.
        /// </summary>
        private bool haveFinishScene;
        private Vector2 recordCapsule = Vector2.zero;

        /// <summary>
        /// Points the tip hand at the item whose world y is nearest a point 290 units above the
        /// item list parent's origin. Ties go to the later child, since the test uses &lt;=.
        /// </summary>
        private void ShowItemTips()
        {
            if (mainController.isGuideOver)
            {
                return;
            }

            // Any hand already shown is hidden before the new one is placed.
            gameData.hideFeedTipHandSignal.Dispatch(0);
            Debug.LogError("Show Item Tip ");
            int minIndex = 0;
            float minDis = float.MaxValue;

            Vector3 ltPos = itemGrideTrans.parent.TransformPoint(Vector3.up * 290f);

            for (int i = 0; i < itemGrideTrans.childCount; i++)
            {
                float tdis = Mathf.Abs((itemGrideTrans.GetChild(i).position - ltPos).y);
                if (tdis <= minDis)
                {
                    minIndex = i;
                    minDis = tdis;
                }
            }

            ltPos = itemGrideTrans.GetChild(minIndex).position;

            gameData.showFeedTipHandSignal.Dispatch(0, false, new Vector3[] { ltPos, ltPos });
        }



        /// <summary>
        /// Intersects the camera ray through a screen point with the plane z = pZ. A ray starting
        /// at z 23.9 with direction z -0.5 reaches z 0 at distance 47.8.
        /// </summary>
        private Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pZ)
        {
            Ray ray = pCamera.ScreenPointToRay(pScreenPos);
            float distance = (pZ - ray.origin.z) / ray.direction.z;
            return ray.GetPoint(distance);
        }

        /// <summary>
        /// Finger-down pauses the tip hand; unhandleTime is the time after which it may show.
        /// </summary>
        private bool isFignerDown = false;
        private float unhandleTime = 0;
        private bool needShowTip = false;

        private bool havetapSomething;
        /// <summary>
        /// True from the Started to the Ended phase of a drag or pinch; ResetCameraPos skips while
        /// it is set.
        /// </summary>
        private bool useFingerGesture;


        /// <summary>
        /// Draw pool for random idle animations; it starts empty, so the first roll in Update fills
        /// it.
        /// </summary>
        private List<bool> randomPosList = new List<bool>() {};

        private float showInterval = 10;
        private float curshowTime = 10;
        private void ProcessTapGesture(TapGesture pTapGesture)
        {
            havetapSomething = true;
        }

        private void OnFingerDownEvent(FingerDownEvent pEvent)
        {
            gameData.hideFeedTipHandSignal.Dispatch(0);
            isFignerDown = true;
        }

        /// <summary>
        /// Lifting a finger restarts a 2-second idle countdown before the tip hand may show.
        /// </summary>
        private void OnFingerUpEvent(FingerUpEvent pEvent)
        {
            isFignerDown = false;
            unhandleTime = Time.time + 2f;
        }

        /// <summary>
        /// Drags are ignored during a camera reset or while a modal is open. At Started, a raycast
        /// checks whether the object named MainCharacter was hit. Updated applies a rotation or
        /// vertical move unless the drag began over UI, and Ended clears the flags.
        /// </summary>
        private void ProcessDragGesture(DragGesture pDragGesture)
        {
            if (isResetCam || modalityManager.IsModalPresent)
            {
                return;
            }

            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    {
                        useFingerGesture = true;
                        isUGUITouched = mainController.IsUGUITouched;

                        Ray n_Ray = UnityEngine.Camera.main.ScreenPointToRay(pDragGesture.Position);

                        RaycastHit hitInfo;


                        if (Physics.Raycast(n_Ray, out hitInfo))
                        {
                            Debug.Log(hitInfo.transform.name);

                            if (hitInfo.transform.name == "MainCharacter")
                            {
                                isOperateCharacter = true;
                                if (gameData.dressCanDrag)
                                {
                                    // The first movement's dominant axis picks the mode: DeltaMove
                                    // (5, 2) rotates, (2, 5) moves vertically.
                                    mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);

                                    if (mIsDragRotating)
                                    {
                                        if (roateRoleTip != null)
                                        {
                                            Destroy(roateRoleTip);
                                        }
                                    }
                                    else
                                    {
                                        // The grab point lies on the character's depth plane with
                                        // x set to the character's, so the offset carries only the
                                        // vertical difference.
                                        mHitPointPos = GetWorldPos(mMainCamera, pDragGesture.Position, mCharacterTrans.position.z);
                                        mHitPointPos.x = mCharacterTrans.position.x;
                                        mHitPointOffset = mHitPointPos - mCharacterTrans.position;

                                        // Deeper zoom allows more vertical room. Camera z 18.15
                                        // gives delta 5.75, half of 11.5, so root y is held
                                        // between -0.4 and 3.5. At the far position both bounds
                                        // are 0 and the root cannot move.
                                        float delta = mCameraFarPos.z - mMainCamera.transform.localPosition.z;
                                        mYLimitUp = Mathf.Abs(delta) / Mathf.Abs(mCameraPosOffSet) * 0.8f;
                                        mYLimitDown = Mathf.Abs(delta) / Mathf.Abs(mCameraPosOffSet) * 7f;
                                    }
                                }
                            }
                        }
                    };
                    break;
                case ContinuousGesturePhase.Updated:
                    {
                        if (!isUGUITouched && gameData.dressCanDrag && isOperateCharacter)
                        {
                            if (mIsDragRotating)
                            {
                                // Half a degree per unit of horizontal movement: DeltaMove x of 10
                                // turns the character -5 degrees about Y.
                                mCharacterTrans.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
                            }
                            else
                            {
                                // The root follows the finger on the grab plane minus the grab
                                // offset. Its x stays put, y is clamped to the drag bounds and z
                                // is forced to 0.
                                Vector3 newPosition = GetWorldPos(mMainCamera, pDragGesture.Position, mHitPointPos.z) - mHitPointOffset;
                                newPosition.x = mSceneRootTrans.position.x;
                                newPosition.y = Mathf.Clamp(newPosition.y, -mYLimitUp, mYLimitDown);
                                newPosition.z = 0;
                                mSceneRootTrans.position = newPosition;
                            }
                        }
                    }
                    break;
                case ContinuousGesturePhase.Ended:
                    {
                        isUGUITouched = false;
                        isOperateCharacter = false;
                        useFingerGesture = false;
                    }
                    break;
            }
        }

        private bool isOperateCharacter = false;
        /// <summary>
        /// Pinch moves the camera along the line between the far position and the focus. A positive
        /// Delta subtracts along the focus-to-far direction, moving toward the focus. The result is
        /// clamped to the box spanned by those two points.
        /// </summary>
        private void ProcessPinchGesture(PinchGesture pPinchGesture)
        {
            if (isResetCam)
            {
                return;
            }

            switch (pPinchGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    {
                        isUGUITouched = mainController.IsUGUITouched;
                        useFingerGesture = true;
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    {

                        if (!isUGUITouched)
                        {
                            Vector3 cameraPos = mMainCamera.transform.localPosition;
                            cameraPos -= mCameraMoveDir.normalized * pPinchGesture.Delta * Time.deltaTime * 0.8f;
                            cameraPos.x = Mathf.Clamp(cameraPos.x, -1.5f, 0.3f);
                            cameraPos.z = Mathf.Clamp(cameraPos.z, 12.4f, 23.9f);
                            mMainCamera.transform.localPosition = cameraPos;

                            // Pinching with a negative Delta also eases the scene root back toward
                            // the origin, faster for larger pinches; Lerp caps the step at the
                            // full distance.
                            if (pPinchGesture.Delta < 0.0f)
                            {
                                mSceneRootTrans.localPosition = Vector3.Lerp(mSceneRootTrans.localPosition, new Vector3(0, 0, 0), -pPinchGesture.Delta * Time.deltaTime * 1.7f);
                            }
                        }
                    }

                    break;
                case ContinuousGesturePhase.Ended:
                    {
                        isUGUITouched = false;
                        useFingerGesture = false;
                    }
                    break;
            }
        }

        /// <summary>
        /// Treats any camera z below 27 as zoomed in.
        /// </summary>
        private bool isCameraZoom() { return mMainCamera.transform.localPosition.z < 27.0f; }


        /// <summary>
        /// Reacts only from Idle, so a dress animation already playing isn't restarted. Tops use
        /// blend value 3; socks, skirts and shoes use 4; every other type gets a random value.
        /// </summary>
        private void PlayDressAnimByType(AssetCategoryType currentCategory)
        {
            var temp = characterAnimator.GetCurrentAnimatorStateInfo(0);
            if (!temp.IsName("Idle"))
            {
                return;
            }
            switch (currentCategory)
            {
                case AssetCategoryType.Dressup_Top:
                    PlayUpperDressAnim();
                    break;
                case AssetCategoryType.Dressup_Socks:
                case AssetCategoryType.Dressup_Skirts:
                case AssetCategoryType.Dressup_Shoes:
                    PlayLowerDressAnim();
                    break;
                default:
                    PlayRandomDressAnim();
                    break;
            }
        }

        private void PlayUpperDressAnim()
        {
            characterAnimator.SetFloat("Blend", 3);
            characterAnimator.Play("Blend Tree", 0, 0f);
        }
        private void PlayLowerDressAnim()
        {
            characterAnimator.SetFloat("Blend", 4);
            characterAnimator.Play("Blend Tree", 0, 0f);
        }
        private void PlayRandomDressAnim()
        {
            // The integer overload of Random.Range excludes the upper bound, so this picks 0 to 4,
            // which includes the upper and lower values above.
            characterAnimator.SetFloat("Blend", UnityEngine.Random.Range(0, 5));
            characterAnimator.Play("Blend Tree", 0, 0f);
        }
        private bool isStarFull = false;
        /// <summary>
        /// Marks the scene's stars as full, which lets ProcessBackkeyEvent pass the back key even
        /// during the guide.
        /// </summary>
        protected override void NextButton()
        {
            isStarFull = true;
            base.NextButton();
        }
        /// <summary>
        /// While the guide is unfinished and NextButton hasn't run, returns false without calling
        /// the base handling.
        /// </summary>
        protected override bool ProcessBackkeyEvent()
        {
            if (!gameData.isGuideOver(recordStateModel.curGuideIndex) && !isStarFull)
            {
                return false;
            }
            return base.ProcessBackkeyEvent();
        }
    }
}
