/*
 * Runs a hair-salon mini-game in which the player takes the main character through a fixed
 * sequence of item steps. Start finds and hides two props, fills the per-step score tables and
 * starts InitCharacter. InitCharacter waits for the character's clothes to load, puts the hair
 * back to style 001 in its current colour and builds the colour, hair-style and headdress grids.
 * Signals and the S/W keys step currentIndex through SalonGameObjects in NextItem, which uses
 * processNextItem and IsMoving to keep transitions from overlapping. When an item is used,
 * ChangeChangeNextItem awards that step's stars once, plays a character animation and can move on.
 * When the scene ends, ResetHair holds the end until the chosen hair has been put back on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
namespace TabTale
{
    public class GameHairSalonSceneManager : GameSceneManagerBase
    {
        public Animation allItemAnima;
        public Animation nextItemAnima;
        public GameObject[] plates;
        public GameObject[] SalonGameObjects;
        /// <summary>
        /// Index of the current step in SalonGameObjects and plates. It is also cast to
        /// GameSalonItemId to read the three step tables. NextItem keeps it between 0 and
        /// SalonGameObjects.Length - 1.
        /// </summary>
        private int currentIndex;
        /// <summary>
        /// Highest step reached so far. A guide tip is shown only when a step beyond it is reached.
        /// </summary>
        private int haveShowIndex;
        /// <summary>
        /// True while NextItem is animating between steps. While it is set, the S/W keys and
        /// ChangeChangeNextItem's scoring and animation do nothing.
        /// </summary>
        public bool IsMoving;
        private Animator characterAnimator;
        public RuntimeAnimatorController targetAnimatorController;
        private Transform mSceneRootTrans;
        private Transform mCharacterTrans;
        private GameCharacterController characterController;
        private HairType hairType;
        /// <summary>
        /// Local position of the character root before it is moved to the origin for this scene;
        /// PlayEnd puts it back.
        /// </summary>
        private Vector3 initPos;
        private AnimatorStateInfo animatorInfo;
        /// <summary>
        /// Stars dispatched for each step on its first completion; each step gives 5.
        /// </summary>
        private Dictionary<GameSalonItemId, int> GameGenerateItemCount = new Dictionary<GameSalonItemId, int>();
        /// <summary>
        /// Score added for each step on its first completion. With all six steps worth 18, the
        /// total runs 18, 36 and so on up to 108.
        /// </summary>
        private Dictionary<GameSalonItemId, int> GameGenerateItemValue = new Dictionary<GameSalonItemId, int>();
        /// <summary>
        /// Marks which steps have already been scored, so a step that is used again scores nothing.
        /// </summary>
        private Dictionary<GameSalonItemId, bool> ItemCompleteState = new Dictionary<GameSalonItemId, bool>();
        /// <summary>
        /// Second key into gameData.HairTypeID when a new style is chosen; nothing in this class
        /// reassigns it.
        /// </summary>
        private AssetColorType hairColor = AssetColorType.Color_LightBrown;
        public Material[] materials;
        public Image[] needChangeColorItem;
        private Transform hairDecoTrans;
        private Transform glassesTrans;
        private Transform pomTrans;
        public ParticleSystem BigPar;
        public ParticleSystem SmallPar;
        public GameObject ProgressBar;
        /// <summary>
        /// Guard that drops a NextItem call made while another one is still running.
        /// </summary>
        private bool processNextItem;
        private AudioSource audioSource;
        /// <summary>
        /// Maps a full animator state name to a sound resource name under "Sounds/", used by
        /// PlayAnimAudio.
        /// </summary>
        private Dictionary<string, string> dicCharacterAnimAudio;
        /// <summary>
        /// Animator states are played by their full "Base Layer." path.
        /// </summary>
        private string IdleAniName = "Base Layer.Stand_look";
        private string Mirror01AniName = "Base Layer.Mirror_01";
        private string Mirror02AniName = "Base Layer.Mirror_02";
        private string SmileAniName = "Base Layer.Smile";
        private string WinAniName = "Base Layer.Win";
        /// <summary>
        /// Drop and hair props found by name in Start, hidden until needed and destroyed in
        /// OnUnRegister.
        /// </summary>
        private Transform dropObj;
        private Transform hairMoveObj;
        /// <summary>
        /// Content objects of the three item scroll lists and the item panel that NextItem slides
        /// in and out.
        /// </summary>
        [SerializeField]
        public GameObject mColorGrid;
        [SerializeField]
        public GameObject mHairTypeGrid;
        [SerializeField]
        public GameObject mHeadDressGrid;
        [SerializeField]
        public GameObject allItemGrid;
        /// <summary>
        /// Colour number parsed from the suffix of the worn hair id, after its last underscore.
        /// </summary>
        private int ColorIndex;
        /// <summary>
        /// Id of the hair the player has chosen. UnRegisterChangeHair requests it again at scene
        /// end, so later changes in ChangeHair and ChangeHairType carry over.
        /// </summary>
        private string hairId = string.Empty;
        private GameSceneID mCurSceneId = GameSceneID.HairSalon;
        private bool mIsDragRotating;
        /// <summary>
        /// Turned on once step 2 is completed; until then ProcessDragGesture ignores drags.
        /// </summary>
        private bool isCanDragCharacter;
        private Transform hairObj;
        private int crt_score;
        private GameObject headdress;
        /// <summary>
        /// Tells the PlayIdleAnima loop whether to keep going; it is checked after every wait so
        /// the loop stops even if a stop by name is missed.
        /// </summary>
        private bool isPlaingIdle;
        protected override void Start()
        {
            base.Start();
            // GameObject.Find returns only active objects, so both props are looked up before they
            // are hidden. InitCharacter later reads hairMoveObj.
            dropObj = GameObject.Find("salon@drop").transform;
            hairMoveObj = GameObject.Find("salon@hair").transform;
            dropObj.gameObject.SetActive(false);
            hairMoveObj.gameObject.SetActive(false);
            // The tables must be filled before any signal can reach ChangeChangeNextItem.
            InitData();
            StartCoroutine(InitCharacter());
            // Lets ResetHair delay the end of the scene until the hair is restored.
            gameData.endSceneSignal.AddListener(ResetHair);
            StartCoroutine(showGuideOnStart());
        }
        IEnumerator showGuideOnStart()
        {
            // Waits frame by frame until the scene transition has finished before showing the
            // first guide hand.
            while (!mainController.SceneTranstionFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            ShowGuideTip();
        }
        private IEnumerator InitCharacter()
        {
            // Creates the character and moves its root to the origin, keeping the old root
            // position in initPos for PlayEnd.
            characterController = dressController.CreateMainCharacter(true);
            mCharacterTrans = dressController.mCharacterTrans;
            mCharacterTrans.localPosition = Vector3.zero;
            mCharacterTrans.localEulerAngles = Vector3.zero;
            characterAnimator = mCharacterTrans.GetComponent<Animator>();
            characterAnimator.runtimeAnimatorController = targetAnimatorController;
            mSceneRootTrans = dressController.mCharacterRootTrans;
            initPos = mSceneRootTrans.localPosition;
            mSceneRootTrans.localPosition = new Vector3(0, 0, 0);
            // Dress-up data is only read once every clothing asset has loaded.
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            TallenorAssetData pData = characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);
            if (pData != null)
            {
                hairId = pData.targetAssetId;
                // The colour is the number after the last underscore; for example "hair_003_4"
                // gives a ColorIndex of 4. int.Parse throws if that suffix is not a number.
                ColorIndex = int.Parse(hairId.Substring(hairId.LastIndexOf("_") + 1));
                if (pData.targetColorType != hairColor)
                {
                }
            }
            // Hides the headdress, glasses and pom children while in the salon. If several
            // children match one name, the last one is kept. Glasses and pom are shown again in
            // OnUnRegister, and the headdress in UnRegisterChangeHair.
            foreach (Transform trans in mCharacterTrans)
            {
                if (trans.name.Contains("headdress"))
                {
                    hairDecoTrans = trans;
                    trans.gameObject.SetActive(false);
                }
                if (trans.name.Contains("glasses"))
                {
                    glassesTrans = trans;
                    trans.gameObject.SetActive(false);
                }
                if (trans.name.Contains("pom"))
                {
                    pomTrans = trans;
                    trans.gameObject.SetActive(false);
                }
            }
            string oldId = string.Empty;
            // Any style other than 001 is swapped for style 001 in the same colour. oldId stays
            // empty when the hair is already 001.
            if (!hairId.Contains("001"))
            {
                oldId = "hair_001_" + ColorIndex.ToString();
                characterController.RequestNewClothByDesign(oldId);
            }
            // hairId still holds the original id here, so hairType reflects the style the
            // character came in with.
            RestHairType();
            // Waits for the swapped hair to load before reading its material.
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            pData = characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);
            // Copies the first hair renderer's material onto the loose hair prop, so the prop
            // matches the character's hair colour.
            Material mat = pData.targetSMRs[0].material;
            foreach (Material material in hairMoveObj.GetComponentInChildren<SkinnedMeshRenderer>(true).materials)
            {
                material.CopyPropertiesFromMaterial(mat);
            }
            characterController.SaveHairRecord(oldId, hairId);
            // Reuses an existing AudioSource or adds one.
            audioSource = GetComponent<AudioSource>() == null ? gameObject.AddComponent<AudioSource>() : GetComponent<AudioSource>();
            audioSource.playOnAwake = false;
            audioSource.spread = 0;
            // Started by name so that StopCoroutine("PlayIdleAnima") in PlayEnd, PlayIdleAnim and
            // PlayCharacterAnimation can stop it.
            StartCoroutine("PlayIdleAnima");
            isPlaingIdle = true;
            initHairitem();
        }
        /// <summary>
        /// Builds the three item grids in the same way. For each data entry it loads the prefab,
        /// parents it and gives its view an index in list order before Init. An empty list adds
        /// nothing; a null list skips that grid and its setup.
        /// </summary>
        private void initHairitem()
        {
            List<SalonItemData> dataList = gameData.GetSalonItemDatas(SalonItemType.Color);
            gameData.usedSalonItems = new List<string>();
            if (dataList != null)
            {
                // A ColorIndex of 0 leaves the current colour selection unchanged.
                if (ColorIndex != 0)
                {
                    gameData.mCurColorSelectData = gameData.GetSalonItemdataByColorIndex(ColorIndex);
                }
                int onIndex = 0;
                foreach (SalonItemData data in dataList)
                {
                    GameObject prefabCopy = Resources.Load<GameObject>("SalonColorItem");
                    prefabCopy = GameObject.Instantiate(prefabCopy);
                    prefabCopy.transform.SetParent(mColorGrid.transform);
                    // SetParent keeps world scale by default, so the local scale is reset to 1 for
                    // the grid layout.
                    prefabCopy.transform.localScale = Vector3.one;
                    GameSalonItemView mIconView_1 = prefabCopy.GetComponentInChildren<GameSalonItemView>();
                    mIconView_1.Index = onIndex;
                    mIconView_1.Init(data);
                    onIndex++;
                }
                // Each grid is the content of its scroll view: set far below its range, the view
                // brings it back to the start of the list.
                mColorGrid.transform.localPosition = new Vector3(mColorGrid.transform.localPosition.x, -10000, mColorGrid.transform.localPosition.z);
            }
            dataList = gameData.GetSalonItemDatas(SalonItemType.HairType);
            if (dataList != null)
            {
                // The starting style selection is style 001, built here rather than taken from
                // dataList, matching the hair that InitCharacter put on.
                SalonItemData d = new SalonItemData();
                d.iconName = "girl_hair_001";
                d.prefabsName = string.Empty;
                d.Islock = false;
                d.modelName = "hair_001";
                d.type = SalonItemType.HairType;
                gameData.mCurHairTypeSelectdata = d;
                int onIndex = 0;
                foreach (SalonItemData data in dataList)
                {
                    GameObject prefabCopy = Resources.Load<GameObject>("SalonHairTypeItem");
                    prefabCopy = GameObject.Instantiate(prefabCopy);
                    prefabCopy.transform.SetParent(mHairTypeGrid.transform);
                    prefabCopy.transform.localScale = Vector3.one;
                    GameSalonItemView mIconView_1 = prefabCopy.GetComponentInChildren<GameSalonItemView>();
                    mIconView_1.Index = onIndex;
                    mIconView_1.Init(data);
                    onIndex++;
                }
                mHairTypeGrid.transform.localPosition = new Vector3(mHairTypeGrid.transform.localPosition.x, -10000, mHairTypeGrid.transform.localPosition.z);
            }
            dataList = gameData.GetSalonItemDatas(SalonItemType.HeadDress);
            if (dataList != null)
            {
                // Clears the headdress selection; ChangeHeadDress then removes any headdress from
                // the character.
                gameData.mCurHeadDressSelectdata = null;
                ChangeHeadDress();
                int onIndex = 0;
                foreach (SalonItemData data in dataList)
                {
                    GameObject prefabCopy = Resources.Load<GameObject>("SalonHeadDressItem");
                    prefabCopy = GameObject.Instantiate(prefabCopy);
                    prefabCopy.transform.SetParent(mHeadDressGrid.transform);
                    prefabCopy.transform.localScale = Vector3.one;
                    GameSalonItemView mIconView_1 = prefabCopy.GetComponentInChildren<GameSalonItemView>();
                    mIconView_1.Index = onIndex;
                    mIconView_1.Init(data);
                    onIndex++;
                }
                mHeadDressGrid.transform.localPosition = new Vector3(mHeadDressGrid.transform.localPosition.x, -10000, mHeadDressGrid.transform.localPosition.z);
            }
        }
        /// <summary>
        /// Maps the style number in hairId to a HairType, with the first match winning. For example
        /// "hair_005_2" gives Hair_05. Styles 007 and 008 both give Hair_07, and an id with no
        /// match leaves hairType unchanged.
        /// </summary>
        private void RestHairType()
        {
            if (hairId.Contains("001"))
            {
                hairType = HairType.Default;
            }
            else if (hairId.Contains("002"))
            {
                hairType = HairType.Hair_02;
            }
            else if (hairId.Contains("003"))
            {
                hairType = HairType.Hair_03;
            }
            else if (hairId.Contains("004"))
            {
                hairType = HairType.Hair_04;
            }
            else if (hairId.Contains("005"))
            {
                hairType = HairType.Hair_05;
            }
            else if (hairId.Contains("006"))
            {
                hairType = HairType.Hair_06;
            }
            else if (hairId.Contains("007"))
            {
                hairType = HairType.Hair_07;
            }
            else if (hairId.Contains("008"))
            {
                hairType = HairType.Hair_07;
            }
        }
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this runs only once per instance, from
        /// Start. Any currentIndex that is cast to GameSalonItemId must map to one of these six
        /// keys, or the lookups throw.
        /// </summary>
        private void InitData()
        {
            GameGenerateItemCount.Add(GameSalonItemId.Shampo, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Shower, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Drier, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Dye, 5);
            GameGenerateItemCount.Add(GameSalonItemId.Comb, 5);
            GameGenerateItemCount.Add(GameSalonItemId.HeadDress, 5);
            GameGenerateItemValue.Add(GameSalonItemId.Shampo, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Shower, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Drier, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Dye, 18);
            GameGenerateItemValue.Add(GameSalonItemId.Comb, 18);
            GameGenerateItemValue.Add(GameSalonItemId.HeadDress, 18);
            ItemCompleteState.Add(GameSalonItemId.Shampo, false);
            ItemCompleteState.Add(GameSalonItemId.Shower, false);
            ItemCompleteState.Add(GameSalonItemId.Drier, false);
            ItemCompleteState.Add(GameSalonItemId.Dye, false);
            ItemCompleteState.Add(GameSalonItemId.Comb, false);
            ItemCompleteState.Add(GameSalonItemId.HeadDress, false);
            dicCharacterAnimAudio = new Dictionary<string, string>();
            dicCharacterAnimAudio.Add("Base Layer.Win", "2.09");
        }
        protected override void OnRegister()
        {
            base.OnRegister();
            // Multi-touch is turned off for this scene and turned back on in PlayEnd.
            Input.multiTouchEnabled = false;
            gameData.SetSceneValue(GameSceneID.HairSalon, 0);
            soundManager.StopSoundLayer(SoundLayer.Music);
            soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, SoundLayer.Music, true);
            currentIndex = 0;
            crt_score = 0;
            isCanDragCharacter = false;
            // Each listener added here has a matching RemoveListener in OnUnRegister. Both the
            // next and previous item signals go to StartPreviousNext, which takes a signed step.
            loadLevelSignal.AddListener(ProcessLoadLevelEvent);
            TallenorSignals.HairSalonPlayItemAnimationSignal.AddListener(ChangeChangeNextItem);
            TallenorSignals.HairSalonPlayIdleAniSignal.AddListener(PlayIdleAnim);
            TallenorSignals.HairSalonChangeMaterialColorSignal.AddListener(SetMaterialColor);
            TallenorSignals.HairSalonChangeNextItemSignal.AddListener(StartPreviousNext);
            TallenorSignals.HairSalonChangePreviousItemSignal.AddListener(StartPreviousNext);
            TallenorSignals.HairSalonChangeHairTypeSignal.AddListener(ChangeHairType);
            gameData.SetHairState.AddListener(SetHairActive);
            TallenorSignals.HairSalonSelectItemSignal.AddListener(ChangeHair);
            TallenorSignals.HairSalonChangeHeadDressSignal.AddListener(ChangeHeadDress);
            TallenorSignals.GameGenerGiftSignal.AddListener(NextButton);
            TallenorSignals.DragGestureSignal.AddListener(ProcessDragGesture);
        }
        /// <summary>
        /// Rotates the character by horizontal drags. Rotation is armed only when a drag starts on
        /// the collider named "MainCharacter" and moves more sideways than up or down. It is
        /// ignored while a modal is open or before step 2 is done.
        /// </summary>
        private void ProcessDragGesture(DragGesture pDragGesture)
        {
            if (!isCanDragCharacter)
            {
                return;
            }
            if (this.modalityManager.IsModalPresent)
            {
                return;
            }
            switch (pDragGesture.Phase)
            {
                case ContinuousGesturePhase.Started:
                    this.mIsDragRotating = false;
                    Ray angleRay = Camera.main.ScreenPointToRay(pDragGesture.Position);
                    RaycastHit mRaycastHit;
                    if (Physics.Raycast(angleRay, out mRaycastHit))
                    {
                        UnityEngine.Debug.Log(mRaycastHit.transform.name);
                        if (mRaycastHit.transform.name == "MainCharacter")
                        {
                            this.mIsDragRotating = Mathf.Abs(pDragGesture.DeltaMove.x) > Mathf.Abs(pDragGesture.DeltaMove.y);
                        }
                    }
                    break;
                case ContinuousGesturePhase.Updated:
                    if (this.mIsDragRotating)
                    {
                        // Turns the character around Y by half the horizontal movement, in the
                        // opposite direction; for example, a 20-pixel drag to the right turns it
                        // -10 degrees.
                        this.mCharacterTrans.Rotate(0, -pDragGesture.DeltaMove.x * 0.5f, 0);
                    }
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// With false, finds every child whose name contains "hair", hides them all and keeps the
        /// last one; this happens only on the first call. With true, shows the kept child again. A
        /// false call after the hair has been found does nothing.
        /// </summary>
        private void SetHairActive(bool active)
        {
            if (hairObj != null && active)
            {
                hairObj.gameObject.SetActive(true);
            }
            else if (hairObj == null && !active)
            {
                foreach (Transform trans in mCharacterTrans)
                {
                    if (trans.name.Contains("hair"))
                    {
                        hairObj = trans;
                        trans.gameObject.SetActive(false);
                    }
                }
            }
        }
        private void ResetHair(GameSceneID sceneId)
        {
            // delayEndScene holds the scene end until UnRegisterChangeHair clears it.
            gameData.delayEndScene = true;
            SetHairActive(true);
            StartCoroutine("UnRegisterChangeHair");
        }
        private IEnumerator UnRegisterChangeHair()
        {
            // Puts the chosen hair back on, waits for it to load, then shows the headdress child
            // again.
            characterController.RequestNewClothByDesign(hairId);
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            if (hairDecoTrans != null)
            {
                hairDecoTrans.gameObject.SetActive(true);
                characterController.ChangeHair(false);
            }
            gameData.delayEndScene = false;
            // Removing the listener makes this reset run only once per scene.
            gameData.endSceneSignal.RemoveListener(ResetHair);
        }
        protected override void PlayEnd(GameSceneID pSceneId)
        {
            base.PlayEnd(pSceneId);
            mSceneRootTrans.localPosition = initPos;
            currentIndex = 0;
            // Stopping by name only affects coroutines started by name, which is how both of these
            // are started.
            StopCoroutine("PlayCharacterAnimation");
            StopCoroutine("PlayIdleAnima");
            characterAnimator.runtimeAnimatorController = null;
            this.targetAnimatorController = null;
            Input.multiTouchEnabled = true;
        }
        /// <summary>
        /// Shows the glasses and pom that were hidden in InitCharacter, destroys the salon props
        /// and removes every listener added in OnRegister.
        /// </summary>
        protected override void OnUnRegister()
        {
            gameData.endSceneSignal.RemoveListener(ResetHair);
            if (glassesTrans != null)
            {
                glassesTrans.gameObject.SetActive(true);
            }
            if (pomTrans != null)
            {
                pomTrans.gameObject.SetActive(true);
            }
            if (dropObj != null)
            {
                GameObject.Destroy(dropObj.gameObject);
            }
            if (hairMoveObj != null)
            {
                GameObject.Destroy(hairMoveObj.gameObject);
            }
            gameData.SetHairState.RemoveListener(SetHairActive);
            loadLevelSignal.RemoveListener(ProcessLoadLevelEvent);
            TallenorSignals.HairSalonChangeNextItemSignal.RemoveListener(StartPreviousNext);
            TallenorSignals.HairSalonChangePreviousItemSignal.RemoveListener(StartPreviousNext);
            TallenorSignals.HairSalonPlayItemAnimationSignal.RemoveListener(ChangeChangeNextItem);
            TallenorSignals.HairSalonPlayIdleAniSignal.RemoveListener(PlayIdleAnim);
            TallenorSignals.HairSalonChangeMaterialColorSignal.RemoveListener(SetMaterialColor);
            TallenorSignals.HairSalonChangeHairTypeSignal.RemoveListener(ChangeHairType);
            TallenorSignals.HairSalonSelectItemSignal.RemoveListener(ChangeHair);
            TallenorSignals.HairSalonChangeHeadDressSignal.RemoveListener(ChangeHeadDress);
            TallenorSignals.GameGenerGiftSignal.RemoveListener(NextButton);
            TallenorSignals.DragGestureSignal.RemoveListener(ProcessDragGesture);
            base.OnUnRegister();
        }
        private void Update()
        {
            // Keyboard shortcuts for the next (S) and previous (W) step.
            if (UnityEngine.Input.GetKeyDown(KeyCode.S) && !IsMoving)
            {
                StartCoroutine("NextItem", 1);
            }
            if (UnityEngine.Input.GetKeyDown(KeyCode.W) && !IsMoving)
            {
                StartCoroutine("NextItem", -1);
            }
        }
        /// <summary>
        /// Called when an item has been used. It always plays a particle effect. If no transition
        /// is running, it scores the step on its first use and plays a character reaction, which
        /// moves to the next step when isChangeItem is true.
        /// </summary>
        void ChangeChangeNextItem(bool isChangeItem)
        {
            PlayParicleEffect();
            if (!IsMoving)
            {
                if (!ItemCompleteState[(GameSalonItemId)currentIndex])
                {
                    // Completing step 2 allows the character to be rotated by dragging.
                    if (currentIndex == 2)
                    {
                        isCanDragCharacter = true;
                    }
                    ItemCompleteState[(GameSalonItemId)currentIndex] = true;
                    crt_score += GameGenerateItemValue[(GameSalonItemId)currentIndex];
                    TallenorSignals.GenerateStarSingal.Dispatch(GameGenerateItemCount[(GameSalonItemId)currentIndex], GameGenerateItemValue[(GameSalonItemId)currentIndex]);
                    // With six steps at 18 each, the total reaches 100 only on the sixth
                    // first-time completion (5×18=90, 6×18=108). The achievement call therefore
                    // happens once.
                    if (crt_score >= 100)
                    {
                        mainController.SetHairSalonAchievements(1);
                    }
                }
                StartCoroutine("PlayCharacterAnimation", isChangeItem);
            }
        }
        /// <summary>
        /// Uses the big particle effect for every step but the last and the small one for the last.
        /// Stopping before playing restarts an effect that is already running.
        /// </summary>
        void PlayParicleEffect()
        {
            if (currentIndex < SalonGameObjects.Length - 1)
            {
                soundManager.PlaySound(new List<string>() { "sound_mesh_particle_effect" }, SoundLayer.Main, false);
                BigPar.gameObject.SetActive(true);
                BigPar.GetComponent<ParticleSystem>().Stop();
                BigPar.GetComponent<ParticleSystem>().Play();
            }
            else
            {
                soundManager.PlaySound(new List<string>() { "sound_mesh_particle_effect" }, SoundLayer.Main, false);
                SmallPar.gameObject.SetActive(true);
                SmallPar.GetComponent<ParticleSystem>().Stop();
                SmallPar.GetComponent<ParticleSystem>().Play();
            }
        }
        void StartPreviousNext(int index)
        {
            StartCoroutine("NextItem", index);
        }
        /// <summary>
        /// Moves index steps (normally +1 or -1) through the item sequence. It hides the current
        /// item, changes currentIndex, shows the new item with its animation or panel slide, and
        /// shows a guide tip the first time a step is reached.
        /// </summary>
        IEnumerator NextItem(int index)
        {
            if (processNextItem)
            {
                yield break;
            }
            processNextItem = true;
            this.mainController.SetTouchEnable(false);
            // && binds tighter than ||, so this reads as "forward and not at the last step, or
            // back and not at the first". For example, with six items and currentIndex 5, a step
            // of +1 does nothing.
            if (index > 0 && currentIndex < SalonGameObjects.Length - 1 || index < 0 && currentIndex > 0)
            {
                // Leaving step 3 selects the Comb button.
                if (currentIndex == 3)
                {
                    TallenorSignals.HairSalonChangeButtonSelectSignal.Dispatch(GameSalonItemId.Comb);
                }
                
                IsMoving = true;
                // The item-down animation is played only when leaving a step other than 3, 4 or 5.
                if (currentIndex != 3 && currentIndex != 4 && currentIndex != 5)
                {
                    allItemAnima.clip = allItemAnima.GetClip("Salon_ItemDown");
                    allItemAnima.Play();
                    yield return new WaitForSeconds(allItemAnima.clip.length);
                }
                SalonGameObjects[currentIndex].SetActive(false);
                plates[currentIndex].SetActive(false);
                if (index > 0 && currentIndex == SalonGameObjects.Length - 1)
                {
                    currentIndex = SalonGameObjects.Length - 1;
                }
                else
                {
                    currentIndex = currentIndex + index;
                }                
                // Arriving at steps 3 to 5 slides the item panel out to 0, swaps the item and slides
                // the panel back in at -227.
                if (currentIndex == 3 || currentIndex == 4 || currentIndex == 5)
                {
                    LeanTween.moveLocalX(allItemGrid, 0, 0.15f);
                    yield return new WaitForSeconds(0.3f);
                    // On arrival at step 3 from step 2, if the next-item panel is right of x 400,
                    // the panel is closed and the camera, progress bar and both particle effects
                    // shift before the new item appears.
                    if (currentIndex - 1 == 2)
                    {
                        if (nextItemAnima.transform.localPosition.x > 400)
                        {
                            nextItemAnima.Play("Salon_Panel_Close");
                            LeanTween.moveX(Camera.main.gameObject, 0.1f, 0.5f);
                            LeanTween.moveLocalX(ProgressBar, -135, 0.5f);
                            BigPar.transform.localPosition = new Vector3(-127, BigPar.transform.localPosition.y, BigPar.transform.localPosition.z);
                            SmallPar.transform.localPosition = new Vector3(-127, SmallPar.transform.localPosition.y, SmallPar.transform.localPosition.z);
                            yield return new WaitForSeconds(0.5f);
                        }
                    }
                    SalonGameObjects[currentIndex].SetActive(true);
                    TallenorSignals.HairSalonChangeHairTypeColorSignal.Dispatch(gameData.mCurColorSelectData);
                    LeanTween.moveLocalX(allItemGrid, -227, 0.15f);
                }
                else
                {
                    SalonGameObjects[currentIndex].SetActive(true);
                    plates[currentIndex].SetActive(true);
                    allItemAnima.clip = allItemAnima.GetClip("Salon_ItemUp");
                    allItemAnima.Play();
                }
                // For steps 3 to 5 this waits the length of whichever clip allItemAnima last used.
                yield return new WaitForSeconds(allItemAnima.clip.length);
                IsMoving = false;
                // The guide tip is shown only on the first visit to a step.
                if (haveShowIndex < currentIndex)
                {
                    haveShowIndex = currentIndex;
                    ShowGuideTip();
                }
                this.mainController.SetTouchEnable(true);
            }
            processNextItem = false;
        }
        /// <summary>
        /// For steps 3 to 5 the guide hand points 4 units above the item. Other steps use
        /// gameData.mGuidePosData for the current index together with Vector3.zero, so
        /// mGuidePosData needs an entry for each of those indexes.
        /// </summary>
        void ShowGuideTip()
        {
            Vector3[] allow = null;
            if (currentIndex == 3 || currentIndex == 4 || currentIndex == 5)
            {
                allow = new Vector3[1] {SalonGameObjects[currentIndex].transform.position+Vector3.up*4f };
                gameData.showFeedTipHandSignal.Dispatch(1, false, allow);
            }
            else
            {
                allow = new Vector3[2] { gameData.mGuidePosData[currentIndex], Vector3.zero };
                gameData.showFeedTipHandSignal.Dispatch(1, true, allow);
            }
        }
        /// <summary>
        /// Plays the sound mapped to an animation state. It stops the audio instead when the music
        /// layer is muted, the state has no mapping or the clip does not load.
        /// </summary>
        void PlayAnimAudio(string name)
        {
            if (soundManager.IsLayerMuted(SoundLayer.Music))
            {
                audioSource.Stop();
                return;
            }
            string str = GetCharacterAnimAudio(name);
            if (string.IsNullOrEmpty(str))
            {
                audioSource.Stop();
                return;
            }
            AudioClip mClip = Resources.Load("Sounds/" + str, typeof(AudioClip)) as AudioClip;
            if (mClip == null)
            {
                audioSource.Stop();
                return;
            }
            audioSource.clip = mClip;
            audioSource.Play();
        }
        public string GetCharacterAnimAudio(string pTargetAnimName)
        {
            return dicCharacterAnimAudio.ContainsKey(pTargetAnimName) ? dicCharacterAnimAudio[pTargetAnimName] : string.Empty;
        }
        /// <summary>
        /// Saves the hair record once the newly requested hair has loaded.
        /// </summary>
        IEnumerator changeColor(string id)
        {
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            characterController.SaveHairRecord(id, hairId);
        }
        void ChangeHairType(HairType type)
        {
            // The style is looked up by type and hairColor, and worn in the selected colour, as a
            // tap on a style does; the dye kept in the record is put back on the new hair once it
            // is worn.
            string typeid = gameData.HairTypeID[type][hairColor].Substring(0, 8) + "_" + gameData.mCurColorSelectData.colorIndex;
            characterController.RequestNewClothByDesign(typeid);
            hairId = typeid;
            StartCoroutine(keepDye());
            if (type == HairType.Default)
            {
                return;
            }
            this.hairType = type;
            ChangeHeadDress();
        }
        /// <summary>
        /// Puts the recorded dye colour back on once the new hair has loaded.
        /// </summary>
        IEnumerator keepDye()
        {
            while (!characterController.IsAllClothReady)
            {
                yield return new WaitForEndOfFrame();
            }
            characterController.SetHairColorByString(recordStateModel.GirlHairColor);
        }
        /// <summary>
        /// Applies the selected style and colour and marks the style icon as used. Choosing style
        /// 001 keeps hairId's style and changes only its colour. For example, if hairId is
        /// "hair_004_2" and style 001 is picked in colour 3, "hair_001_3" is worn and hairId
        /// becomes "hair_004_3".
        /// </summary>
        void ChangeHair()
        {
            if (!gameData.usedSalonItems.Contains(gameData.mCurHairTypeSelectdata.iconName))
            {
                gameData.usedSalonItems.Add(gameData.mCurHairTypeSelectdata.iconName);
            }
            string oldId = string.Empty;
            oldId = gameData.mCurHairTypeSelectdata.modelName + "_" + gameData.mCurColorSelectData.colorIndex;
            characterController.RequestNewClothByDesign(oldId);
            if (!oldId.Contains("001"))
            {
                hairId = oldId;
            }
            else
            {
                hairId = hairId.Substring(0, 8) + "_" + gameData.mCurColorSelectData.colorIndex;
                StartCoroutine(changeColor(oldId));
            }
            ChangeHeadDress();
        }
        /// <summary>
        /// Puts on colour variant 1 of the selected headdress, or removes the headdress when
        /// nothing is selected.
        /// </summary>
        void ChangeHeadDress()
        {
            SalonItemData hdd = gameData.mCurHeadDressSelectdata;
            if (hdd != null)
            {
                string baseId = hdd.modelName + "_1";
                characterController.RequestNewClothByDesign(baseId);
            }
            else
            {
                characterController.RemoveDressupStatusRef(AssetCategoryType.HairSalon_HeadDress);
            }
        }
        /// <summary>
        /// True restarts the idle loop only if it is not already running. False plays the plain
        /// Idle state and stops the loop.
        /// </summary>
        void PlayIdleAnim(bool value)
        {
            if (value)
            {
                if (!isPlaingIdle)
                {
                    StartCoroutine("PlayIdleAnima");
                    isPlaingIdle = true;
                }
            }
            else
            {
                characterAnimator.Play("Base Layer.Idle");
                isPlaingIdle = false;
                StopCoroutine("PlayIdleAnima");
            }
        }
        private void PlayAni()
        {
            StartCoroutine("PlayIdleAnima");
        }
        /// <summary>
        /// Waits a random 2 to 5 seconds (the integer Range excludes 6) and plays the stand-look
        /// animation. It then waits 3 seconds and restarts itself through PlayAni, by name, so the
        /// loop can still be stopped by name.
        /// </summary>
        IEnumerator PlayIdleAnima()
        {
            int random = UnityEngine.Random.Range(2, 6);
            yield return new WaitForSeconds(random);
            if (!isPlaingIdle)
            {
                yield break;
            }
            characterAnimator.Play(IdleAniName);
            yield return new WaitForSeconds(3);
            if (!isPlaingIdle)
            {
                yield break;
            }
            PlayAni();
        }
        /// <summary>
        /// Stops the idle loop and plays a reaction. Steps 0 and 1 smile for 2 seconds and do not
        /// restart idle. Every later step restarts idle afterwards, and the condition below covers
        /// every index above 1.
        /// </summary>
        private IEnumerator PlayCharacterAnimation(bool isChangeItem)
        {
            isPlaingIdle = false;
            StopCoroutine("PlayIdleAnima");
            if (currentIndex <= 1)
            {
                characterAnimator.Play(SmileAniName, 0, 0);
                yield return new WaitForSeconds(2);
            }
            else if (currentIndex < SalonGameObjects.Length - 1 && currentIndex > 1 || currentIndex == SalonGameObjects.Length - 1)
            {
                // A reaction is played only from the Idle state. Range(1, 4) gives 1, 2 or 3, so
                // each of the three animations has a one-in-three chance; the waits match their
                // lengths.
                if (characterAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
                {
                    int random = UnityEngine.Random.Range(1, 4);
                    if (random == 1)
                    {
                        characterAnimator.Play(Mirror01AniName, 0, 0);
                        yield return new WaitForSeconds(3.3f);
                    }
                    else if (random == 2)
                    {
                        characterAnimator.Play(Mirror02AniName, 0, 0);
                        yield return new WaitForSeconds(3.6f);
                    }
                    else
                    {
                        characterAnimator.Play(WinAniName, 0, 0);
                        yield return new WaitForSeconds(5f);
                    }
                }
                PlayIdleAnim(true);
            }
            if (isChangeItem)
            {
                StartCoroutine("NextItem", 1);
            }
        }
        /// <summary>
        /// Makes SetMaterialColor apply the item colour only once per scene.
        /// </summary>
        private bool HaveChange;
        void SetMaterialColor()
        {
            if (HaveChange)
            {
                return;
            }
            HaveChange = true;
            SalonItemData data = gameData.mCurColorSelectData;
            // Plain colours set the "_Discolor" shader colour on each item image. Special colours
            // instead load a material resource named after the image's material plus "_" and the
            // colour index; for example "itemMat" with colour 3 loads "itemMat_3".
            if (!data.ChangeColorSpecial)
            {
                foreach (Image needChangeImage in needChangeColorItem)
                {
                    needChangeImage.material.SetColor("_Discolor", data.color);
                }
            }
            else
            {
                foreach (Image needChangeImage in needChangeColorItem)
                {
                    string tmpColor = needChangeImage.material.name + "_" + data.colorIndex;
                    // A material already renamed to that name is not loaded again.
                    if (!needChangeImage.material.name.Equals(tmpColor))
                    {
                        Material material = Instantiate(Resources.Load(tmpColor)) as Material;
                        material.name = tmpColor;
                        needChangeImage.material = material;
                    }
                }
            }
        }
        private void ProcessLoadLevelEvent(GameSceneID pSceneID)
        {
            if (!ItemCompleteState[GameSalonItemId.Comb])
            {
                return;
            }
        }
        /// <summary>
        /// Runs when GameGenerGiftSignal is dispatched and defers to the base class.
        /// </summary>
        protected override void NextButton()
        {
            base.NextButton();
        }
    }
}
