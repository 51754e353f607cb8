/*
 * Holds the running game's shared state in one lazily created object. Scenes read and write its
 * plain public fields, views dispatch and listen on its Signals, and its helpers look values up in
 * the tables of its other part. The constructor zeroes the five morph steps, records four
 * characters with their design outfit and that face, builds the face-id list and empties the dance
 * slots. Scene values, clinic states and ad-unlocked keys are private; their accessors return
 * zero, false or absent for keys never set.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using strange.extensions.signal.impl;
using TabTale;
using UnityEngine;
using UnityEngine.UI;

// The running game's shared state, signals and lookups over GameDataTables.cs.
public partial class GameData
{
    private static GameData instance;
    /// <summary>
    /// Created on the first read; every later read returns that same object.
    /// </summary>
    public static GameData Instance { get { return instance ?? (instance = new GameData()); } }

    #region state
    public bool AppIsNewInstalled;
    public bool GameSceneIsSwitching;
    // The session-start flow waits for a finished scene switch and is skipped on a fresh install.
    public bool ShouldShowSessionStart { get { return !GameSceneIsSwitching && !AppIsNewInstalled; } }

    public GameSceneID CurSceneID = GameSceneID.CoverPage;
    public GameSceneID lastSceneId = GameSceneID.None;
    public EnteySceneClickType ClickEnteySceneType;
    public int clickNumVbutton;
    public int curMapPopupStatus;
    public bool popupIsShow;
    public bool delayEndScene;
    public List<GameSceneID> sceneIdList = new List<GameSceneID>();
    public List<GameSceneID> CompleteSceneData = new List<GameSceneID>();
    public int lastStarCount;
    public bool isEnteredShow;
    public bool isFristFlowOpenVideo = true;
    public int giftTime = 24;
    public TallenorStoreType curTallenorStoreType;
    public GameProductId LimitShowSceneProductId;
    public bool isLimitShowScene;
    public int rankStoreLimitIndex;

    public GameCharacterTypes curRole = GameCharacterTypes.Ada;
    public string curCharacterName = string.Empty;
    public string characterNameKey = "CharacterName";
    public Dictionary<DesignFaceStep, int> DesignFaceDataDic = new Dictionary<DesignFaceStep, int>();
    public List<string> designFaceDataList = new List<string>();
    public string CurMasterProperty = string.Empty;
    public string CurDeputyProperty = string.Empty;

    public bool dressCanDrag = true;
    public bool processNewCategoryItem;
    public TallenorUICategoryData lastSceneUICategoryData;
    public List<string> MakeupToolsRecordNameList = new List<string>();
    public List<string> listMakupUsedItems = new List<string>();
    public bool isMakeupTipShow;

    public SalonItemData mCurColorSelectData;
    public SalonItemData mCurHairTypeSelectdata;
    public SalonItemData mCurHeadDressSelectdata;
    public List<string> usedSalonItems = new List<string>();

    public bool isSpaTipShow;
    public bool spaDropItemInUse;
    public List<Vector2> listPimeplePos = new List<Vector2>();
    public List<Vector2> listPimepleSwabPos = new List<Vector2>();
    public List<Vector2> listSpaNozzlePos = new List<Vector2>();
    public List<Vector2> listSpaPaintPos = new List<Vector2>();
    public List<Vector3> listSpaPutPos = new List<Vector3>();
    public List<Transform> listNoseStripTrans = new List<Transform>();
    public List<AssetCategoryType> listSpaOverCategory = new List<AssetCategoryType>();
    public List<AssetCategoryType> listSpaTipCategoryDatas = new List<AssetCategoryType>();

    public GYMGrade GymCrtGrade = GYMGrade.None;
    public int GYMCombooNum;
    public int GYMMaxCombooNum;
    public int GYMPerfectNum;
    public int GYMScoreNum;
    public bool isCanCreateGymBtn;

    public List<TallenorAssetData> listPhotoImageData = new List<TallenorAssetData>();
    public int PhotoStudioCenterImageIndex;
    public CoverIndex CurSelectCoverIndex = CoverIndex.None;
    public PhotoIndex CurSelectPhotoIndex = PhotoIndex.None;

    public DanceStep curDanceStep;
    public DanceAnimationType mDanceAnimaType;
    /// <summary>
    /// Sized to DanceSlotCount by ResetDanceData; -1 in a slot means that slot holds no move.
    /// </summary>
    public int[] designDanceDataArray;
    public bool[] designDanceAdvancedArray;
    public Transform[] danceListItemPosArray;
    public List<int> listAvailableDanceItem;
    public int curDanceListIndex;
    public int curDanceSkillIndex = -1;
    public bool designDanceIsFull;
    public bool designDanceCanPreview;
    public bool IsTeachStep;
    public bool IsDelayShowHandTip;
    /// <summary>
    /// NearestDanceSlot divides screen distances by this value; a value of zero or less counts as 1
    /// there.
    /// </summary>
    public float ScreenUIFactor;
    public string currMusicModelName = string.Empty;
    public bool havePickedSong;
    public MusicSongInfo pickedSongInfo;
    public List<string> listDesignStageData = new List<string>();
    public List<string> listRecordDesignStage = new List<string>();
    public List<string> listModelInFading = new List<string>();

    public bool GamePlayStarted;
    public bool canPlayDanceEffect = true;
    public bool processingCurDanceItems;
    public int selectEffectPackIndex;
    public int CombooNum;
    public int PerfectNum;
    public int DanceScore;
    public int EffectsScore;
    public int styleScore;
    public int fitnessScore;
    public int danceScore;
    public int fansNum;
    public int curTimeIndex;
    public bool showSceneFinished;
    public List<string> listRecordDanceEffect = new List<string>();
    public List<string> listUsedRvItems = new List<string>();
    public List<string> listUsedIapItems = new List<string>();
    public RecordVideoData curRecordVideoData = new RecordVideoData();
    public RecordVideoData curRandomVideoData;
    public int curRandomVideoIndex;
    public string curVideoName = string.Empty;
    public bool isPlayingRecord;
    public bool videoIsReady;
    public bool videoPopupIsShow;
    public bool delayPlayVideo;

    public bool isShowRankPar = true;
    public bool isRankDrop;
    public bool isRankPopPlayerIconClick;
    #endregion

    #region signals
    /// <summary>
    /// The signals live as long as this object, so a listener added to one stays subscribed until
    /// it is removed.
    /// </summary>
    public Signal<GameSceneID> endSceneSignal = new Signal<GameSceneID>();
    public Signal<GameSceneID> ChangeMainSceneIdSignal = new Signal<GameSceneID>();
    public Signal<bool> pauseGameSignal = new Signal<bool>();
    public Signal<bool> enableMeshRenderCloth = new Signal<bool>();
    public Signal changedClothSignal = new Signal();
    public Signal<string> playAnimSignal = new Signal<string>();
    public Signal CloseHatTip = new Signal();
    public Signal OpenBubbleAni = new Signal();
    public Signal HideBubbleSignal = new Signal();
    public Signal ReshowBubbleSignal = new Signal();
    public Signal<bool> SetHairState = new Signal<bool>();
    public Signal mGuideFinishSignal = new Signal();
    public Signal<int, bool, Vector3[]> showFeedTipHandSignal = new Signal<int, bool, Vector3[]>();
    public Signal<int> hideFeedTipHandSignal = new Signal<int>();
    public Signal<int> feedTipHandFinishedSignal = new Signal<int>();

    public Signal<DesignFaceStep, string, int> curDesignFaceItemSelectSignal = new Signal<DesignFaceStep, string, int>();
    public Signal<DesignFaceStep, string, int> ChangeSkinOtherSignal = new Signal<DesignFaceStep, string, int>();
    public Signal<string> curDanceButtonUIPressSignal = new Signal<string>();
    public Signal<Transform> setTargetMorphValueSignal = new Signal<Transform>();
    public Signal<Transform, DesignFaceStep, int> setTargetMorphValueByIndexSignal = new Signal<Transform, DesignFaceStep, int>();
    public Signal<Transform, AssetCategoryType> setTargetMorphValueByTypeSignal = new Signal<Transform, AssetCategoryType>();

    public Signal<int> mShowOtherCrewSignal = new Signal<int>();
    public Signal<int, mDragMoveType, int> mSelectCrewSignal = new Signal<int, mDragMoveType, int>();
    public Signal<int, Vector3> mSureSelectCrewSignal = new Signal<int, Vector3>();

    public Signal<DanceStep, string> curDanceCategorySelectSignal = new Signal<DanceStep, string>();
    public Signal<DanceStep, string> curDanceItemSelectSignal = new Signal<DanceStep, string>();
    public Signal<bool> designStageUIClickedSignal = new Signal<bool>();
    public Signal checkDesignStageOverSignal = new Signal();
    public Signal checkDesignDanceOverSignal = new Signal();
    public Signal<int> curDanceSkillSelectSignal = new Signal<int>();
    public Signal<int> curDanceShowAnimSignal = new Signal<int>();
    public Signal<int> curDanceListSelectSignal = new Signal<int>();
    public Signal<int> curDanceListSelectByIndexSignal = new Signal<int>();
    public Signal<DesignDanceEffectData> initDanceListItemDataSignal = new Signal<DesignDanceEffectData>();
    public Signal<DesignDanceEffectData> initOutOfDanceListItemDataSignal = new Signal<DesignDanceEffectData>();
    public Signal<int, Texture2D, int, bool> initDanceListItemSignal = new Signal<int, Texture2D, int, bool>();
    public Signal<int, Texture2D> setDanceItemListItemDataSignal = new Signal<int, Texture2D>();
    public Signal<bool> setDanceItemStateSignal = new Signal<bool>();
    public Signal<int> showSkillItemTipSignal = new Signal<int>();
    public Signal<Transform> showSkillItemTipByDisSignal = new Signal<Transform>();
    public Signal<DanceStep> showDanceStepTipSignal = new Signal<DanceStep>();
    public Signal<DanceStep> hideDanceStepTipSignal = new Signal<DanceStep>();
    public Signal openMusicListTimeSignal = new Signal();
    public Signal<bool> musicListHoldSignal = new Signal<bool>();

    public Signal<string> mShowSceneMiniGameClickSignal = new Signal<string>();
    public Signal mShowMissSignal = new Signal();
    public Signal mClickPerfectSignal = new Signal();
    public Signal CloseSelectPackSignal = new Signal();
    public Signal OnCloseSelectEffectSignal = new Signal();
    public Signal<int> showEffectRoseSingal = new Signal<int>();
    public Signal showEffectUISingal = new Signal();
    public Signal stopPlayDanceEffectSignal = new Signal();
    public Signal<bool> playEffectAudioSignal = new Signal<bool>();
    public Signal<bool> processRecordVideoSignal = new Signal<bool>();
    public Signal<string, bool> playRecordVideoSignal = new Signal<string, bool>();
    public Signal<RecordVideoData> showVideoPopupSignal = new Signal<RecordVideoData>();
    public Signal<RecordVideoData> playPopupVideoSignal = new Signal<RecordVideoData>();
    public Signal popupVideoPlayEndSignal = new Signal();
    public Signal refreshRankUISignal = new Signal();
    public Signal updateNewFlagUISignal = new Signal();
    #endregion

    private Dictionary<GameCharacterTypes, TallenorCharacterRecordData> characterDic = new Dictionary<GameCharacterTypes, TallenorCharacterRecordData>();
    private Dictionary<GameSceneID, float> sceneValueDic = new Dictionary<GameSceneID, float>();
    private List<string> rvButtonDatas = new List<string>();
    private Dictionary<GameClinicItemId, bool> clinicItemStates = new Dictionary<GameClinicItemId, bool>();

    public GameData()
    {
        // Only these five steps get entries, so Eyecolor and Eyebrow never reach the face records
        // or designFaceDataList.
        foreach (DesignFaceStep step in new[] { DesignFaceStep.Face, DesignFaceStep.Eye, DesignFaceStep.Nose, DesignFaceStep.Mouth, DesignFaceStep.Skin })
        {
            DesignFaceDataDic[step] = 0;
        }
        // Every playable character starts with its design outfit and the default face.
        foreach (GameCharacterTypes role in new[] { GameCharacterTypes.Ada, GameCharacterTypes.Bella, GameCharacterTypes.Kelly, GameCharacterTypes.Regina })
        {
            // Must follow the loop above, because each record's face list is built from
            // DesignFaceDataDic and so records index 0 for every step.
            AddCharacterRecord(role, GameDesignDressInfos(role).ToList());
        }
        // Starts designFaceDataList with the first item of each step, such as face_1.
        InitDesignFaceDataByRecord();
        // Gives the dance arrays their slot size; until this runs they are null.
        ResetDanceData();
    }

    #region character records
    public Dictionary<GameCharacterTypes, TallenorCharacterRecordData> GetCharacterDic { get { return characterDic; } }

    public void AddCharacterRecord(GameCharacterTypes pType, TallenorCharacterRecordData pData)
    {
        // Stores pData itself rather than a copy, stamping it with its type and overwriting any
        // earlier record of that type.
        pData.selfCharacterType = pType;
        characterDic[pType] = pData;
    }

    public void AddCharacterRecord(GameCharacterTypes pType, List<string> pDressList)
    {
        // Copies pDressList, so later changes to the caller's list do not reach the record. Each
        // face entry reads "Step,index", for example "Nose,3".
        var data = new TallenorCharacterRecordData { selfCharacterType = pType, dressList = new List<string>(pDressList) };
        foreach (var item in DesignFaceDataDic)
        {
            data.faceList.Add(item.Key + "," + item.Value);
        }
        characterDic[pType] = data;
    }

    public List<string> GetCharacterDressRecord(GameCharacterTypes pType)
    {
        // A recorded character returns its stored list, so edits to it change the record. An
        // unknown character gets a fresh copy of the design outfit, which is not stored.
        return characterDic.ContainsKey(pType) ? characterDic[pType].dressList : GameDesignDressInfos(pType).ToList();
    }

    public List<string> GetCharacterFaceRecord(GameCharacterTypes pType)
    {
        // Unknown characters get a new empty list, which is not stored.
        return characterDic.ContainsKey(pType) ? characterDic[pType].faceList : new List<string>();
    }

    public void AddDesignFaceData(DesignFaceStep pStep, int pIndex)
    {
        // Changes only the working face; records and designFaceDataList change only when
        // AddCharacterRecord or InitDesignFaceDataByRecord runs.
        DesignFaceDataDic[pStep] = pIndex;
    }

    public void InitDesignFaceDataByRecord()
    {
        designFaceDataList.Clear();
        foreach (var item in DesignFaceDataDic)
        {
            // Leaves out steps whose enum value is above Skin's. For an included step, index 0 of
            // Face adds face_1.
            if (item.Key <= DesignFaceStep.Skin)
            {
                designFaceDataList.Add(FaceDesign.FaceDesignData.ItemId(item.Key, item.Value));
            }
        }
    }

    public string[] GameDesignDressInfos(GameCharacterTypes pType)
    {
        // Returns the same designDress array whatever pType is, so every character shares one
        // outfit.
        return designDress;
    }

    public bool IsDefaultDress(string pAssetId)
    {
        return GameDesignDressInfos(curRole).Contains(pAssetId);
    }

    public Color GetColorByIndex(int pIndex)
    {
        // Clamps out-of-range indices to the first or last colour, so -3 gives skinColors[0] and a
        // large index gives the last colour.
        return skinColors[Mathf.Clamp(pIndex, 0, skinColors.Length - 1)];
    }
    #endregion

    #region scenes
    public string GetSceneName(GameSceneID pId)
    {
        // Scenes the extension table does not list load by their enum name.
        string name = pId.GetSceneName();
        // GetSceneName gives the text "null" for an id it does not know. Only None keeps that
        // text; every other such id falls back to its enum name.
        return name == "null" && pId != GameSceneID.None ? pId.ToString() : name;
    }

    public GameProductId GetProductIdBySceneId(GameSceneID pId)
    {
        // Only Photo, Clinic and Spa have their own product; every other scene, None included,
        // falls under FullVersion.
        switch (pId)
        {
            case GameSceneID.Photo: return GameProductId.Photo;
            case GameSceneID.Clinic: return GameProductId.Clinic;
            case GameSceneID.Spa: return GameProductId.Spa;
            default: return GameProductId.FullVersion;
        }
    }

    // Each finished scene once: the finished star, Next and the gift all record the same finish.
    public void AddCompleteScene(GameSceneID pId)
    {
        if (!CompleteSceneData.Contains(pId)) CompleteSceneData.Add(pId);
    }

    public void ClearAllHaveCompleteScene()
    {
        CompleteSceneData.Clear();
    }

    public float GetSceneValue(GameSceneID pId)
    {
        float value;
        // A scene that was never set reads as 0.
        return sceneValueDic.TryGetValue(pId, out value) ? value : 0f;
    }

    public void SetSceneValue(GameSceneID pId, float pValue)
    {
        sceneValueDic[pId] = pValue;
    }

    public void AddSceneValue(GameSceneID pId, float pValue)
    {
        // Starts from 0 for a new scene, so AddSceneValue(Clinic, 20) called twice gives 40.
        sceneValueDic[pId] = GetSceneValue(pId) + pValue;
    }

    public bool isGuideOver(int pGuideIndex)
    {
        // Guide indices run from 0 to GuideNum - 1, so any index at or past the count means the
        // guide is over.
        return pGuideIndex >= GuideNum;
    }

    public GuideInfo GetGuideInfoByIndex(int pIndex)
    {
        // An out-of-range index returns null instead of throwing.
        return pIndex >= 0 && pIndex < guideInfos.Length ? guideInfos[pIndex] : null;
    }

    public int GuideNum { get { return guideInfos.Length; } }
    #endregion

    #region ad-unlocked buttons
    public void AddRvGetButtonDatas(string pKey)
    {
        // Each key is kept once; ClearExistRvButtonData is the only way to forget it.
        if (!rvButtonDatas.Contains(pKey))
        {
            rvButtonDatas.Add(pKey);
        }
    }

    public bool GetExistRvButtonData(string pKey)
    {
        return rvButtonDatas.Contains(pKey);
    }

    public void ClearExistRvButtonData()
    {
        rvButtonDatas.Clear();
    }
    #endregion

    #region salon, clinic, spa, make-up
    public List<SalonItemData> GetSalonItemDatas(SalonItemType pType)
    {
        // Builds a new list on each call, in table order.
        return salonItems.Where(item => item.type == pType).ToList();
    }

    public SalonItemData GetSalonItemdataByColorIndex(int pColorIndex)
    {
        // Returns null when no colour item has that index; the same holds below for an unknown
        // head-dress model name.
        return salonItems.FirstOrDefault(item => item.type == SalonItemType.Color && item.colorIndex == pColorIndex);
    }

    public SalonItemData GetSalonHeadDressItemdataByModelName(string pModelName)
    {
        return salonItems.FirstOrDefault(item => item.type == SalonItemType.HeadDress && item.modelName == pModelName);
    }

    public bool GetClinicItemState(GameClinicItemId pId)
    {
        bool done;
        // A tool that was never set reads as not done.
        return clinicItemStates.TryGetValue(pId, out done) && done;
    }

    public void SetClinicItemState(GameClinicItemId pId, bool pDone)
    {
        clinicItemStates[pId] = pDone;
    }

    // The spa step after pType; None after the last one.
    public AssetCategoryType GetNextSpaCategoryName(AssetCategoryType pType)
    {
        // The pimple swab takes the pimple's place in the order, so both lead to the same next
        // step. A type missing from the order, or the last type, gives None.
        int index = System.Array.IndexOf(spaCategoryOrder, pType == AssetCategoryType.Spa_PimpleSwab ? AssetCategoryType.Spa_Pimple : pType);
        return index >= 0 && index < spaCategoryOrder.Length - 1 ? spaCategoryOrder[index + 1] : AssetCategoryType.None;
    }

    // Eye and lip make-up are framed closer, at their feature's height; the rest shows the face.
    public Vector3 GetCategoryTypeCamPos(AssetCategoryType pType)
    {
        // Eye categories raise the camera by 0.03 and lip categories lower it by 0.04; every other
        // category keeps makeupCameraPos.
        return makeupCameraPos + Vector3.up * FeatureHeight(pType);
    }

    public float GetCategoryTypeCamView(AssetCategoryType pType)
    {
        // Framed categories narrow the view to 70%, so a makeupCameraView of 30 becomes 21.
        return FeatureHeight(pType) == 0 ? makeupCameraView : makeupCameraView * 0.7f;
    }

    static float FeatureHeight(AssetCategoryType pType)
    {
        string name = pType.ToString();
        // Matches on the enum name's prefix, so any value whose name starts with Makeup_Eye or
        // Makeup_Lip is framed the same way.
        return name.StartsWith("Makeup_Eye") ? 0.03f : name.StartsWith("Makeup_Lip") ? -0.04f : 0f;
    }
    #endregion

    #region gym and show buttons
    public GYMDanceOneButtonClickData getDanceOneButtonData()
    {
        // The integer Random.Range excludes its upper bound, so any stored position can be picked,
        // each with the same chance.
        Vector2 pos = buttonPositions[Random.Range(0, buttonPositions.Length)];
        return new GYMDanceOneButtonClickData(pos.x, pos.y);
    }

    public GYMDanceTwoButtonClickData getDanceTwoButtonData()
    {
        int first = Random.Range(0, buttonPositions.Length);
        // Adding an offset of 1 to Length - 1 and wrapping gives a second position different from
        // the first: with 5 positions, first 3 and offset 4 give (3+4)%5 = 2. This holds when the
        // table has at least two positions.
        int second = (first + Random.Range(1, buttonPositions.Length)) % buttonPositions.Length;
        return new GYMDanceTwoButtonClickData(buttonPositions[first].x, buttonPositions[first].y, buttonPositions[second].x, buttonPositions[second].y);
    }

    public GYMDanceOneButtonClickData getGYMDanceOneButtonData()
    {
        // The gym and the show draw from the same position table.
        return getDanceOneButtonData();
    }

    public GYMDanceTwoButtonClickData getGYMDanceTwoButtonData()
    {
        return getDanceTwoButtonData();
    }
    #endregion

    #region dance
    public string GetAudioNameByAnimIndex(int pIndex)
    {
        // The number is 1-based and padded to three digits, so index 0 gives Sounds/dance_001.
        return "Sounds/dance_" + (pIndex + 1).ToString("000");
    }

    public string GetRandomEffect(int pLevel)
    {
        // Clamps the level into the table's range, then picks any effect of that level with equal
        // chance.
        string[] effects = effectLevels[Mathf.Clamp(pLevel, 0, effectLevels.Length - 1)];
        return effects[Random.Range(0, effects.Length)];
    }

    // An effect of a level the chosen effect pack holds.
    public string GetRandomEffectCurPack()
    {
        // Clamps the pack index, picks one of the pack's levels, then an effect of that level.
        int[] levels = effectPackLevels[Mathf.Clamp(selectEffectPackIndex, 0, effectPackLevels.Length - 1)];
        return GetRandomEffect(levels[Random.Range(0, levels.Length)]);
    }

    public void ResetDanceData()
    {
        // Every slot becomes -1. Slot positions and the unlocked list start empty, so slot lookups
        // find nothing until they are filled.
        designDanceDataArray = Enumerable.Repeat(-1, DanceSlotCount).ToArray();
        designDanceAdvancedArray = new bool[DanceSlotCount];
        danceListItemPosArray = new Transform[DanceSlotCount];
        listAvailableDanceItem = new List<int>();
        curDanceListIndex = 0;
        curDanceSkillIndex = -1;
        designDanceIsFull = false;
        designDanceCanPreview = false;
        mDanceAnimaType = DanceAnimationType.TypeA;
    }

    // A dropped move flies into the slot under it (a locked slot offers the store).
    public void CheckDanceListItemInitDis(Camera pUICamera, Transform pMoveTrans, Texture2D pTexture, int pAnimIndex, bool pIsAdvanced)
    {
        // Passing -1 skips no slot; a drop farther than DanceSlotReach from every slot is ignored.
        int slot = NearestDanceSlot(pUICamera, pMoveTrans.position, -1);
        if (slot >= 0)
        {
            SendMoveToSlot(pMoveTrans, slot, pTexture, pAnimIndex, pIsAdvanced);
        }
    }

    // A tapped move goes to the first free slot, else the first locked one, else the selected one.
    public void CheckDanceListItemInitDisByPress(Transform pMoveTrans, Texture2D pTexture, int pAnimIndex, bool pIsAdvanced)
    {
        // Takes the lowest unlocked slot still holding -1. DefaultIfEmpty(-1).Min() yields -1 when
        // every unlocked slot is filled; for example, unlocked {0, 2} with only slot 2 empty gives
        // 2.
        int slot = listAvailableDanceItem.Where(i => designDanceDataArray[i] < 0).DefaultIfEmpty(-1).Min();
        if (slot < 0)
        {
            // The fallback is the first positioned slot that is not unlocked; if there is none,
            // the currently selected slot is used.
            slot = Enumerable.Range(0, DanceSlotCount).Where(i => danceListItemPosArray[i] != null && !listAvailableDanceItem.Contains(i)).DefaultIfEmpty(curDanceListIndex).First();
        }
        SendMoveToSlot(pMoveTrans, slot, pTexture, pAnimIndex, pIsAdvanced);
    }

    // A filled slot dragged onto another unlocked slot swaps the two moves.
    public void CheckChangeDanceListItemData(Camera pUICamera, int pTargetIndex, Transform pTrans)
    {
        int other = NearestDanceSlot(pUICamera, pTrans.position, pTargetIndex);
        // Swaps only with an unlocked slot other than the dragged one; a drop that lands on no
        // slot changes nothing.
        if (other < 0 || !listAvailableDanceItem.Contains(other))
        {
            return;
        }
        // Reads both textures before the swap. An empty slot gives null, so dragging onto an empty
        // slot moves the move there and clears the source slot's image.
        Texture2D targetTexture = SlotTexture(pTargetIndex);
        Texture2D otherTexture = SlotTexture(other);
        int move = designDanceDataArray[pTargetIndex];
        designDanceDataArray[pTargetIndex] = designDanceDataArray[other];
        designDanceDataArray[other] = move;
        bool advanced = designDanceAdvancedArray[pTargetIndex];
        designDanceAdvancedArray[pTargetIndex] = designDanceAdvancedArray[other];
        designDanceAdvancedArray[other] = advanced;
        // The selection follows the dragged move to its new slot.
        curDanceListIndex = other;
        setDanceItemListItemDataSignal.Dispatch(pTargetIndex, otherTexture);
        setDanceItemListItemDataSignal.Dispatch(other, targetTexture);
    }

    private void SendMoveToSlot(Transform pMoveTrans, int pSlot, Texture2D pTexture, int pAnimIndex, bool pIsAdvanced)
    {
        // Drops out-of-range slots and slots without a position without any signal.
        if (pSlot < 0 || pSlot >= DanceSlotCount || danceListItemPosArray[pSlot] == null)
        {
            return;
        }
        var data = new DesignDanceEffectData { fromTrans = pMoveTrans, toTrans = danceListItemPosArray[pSlot], targetIndex = pSlot, targetImage = pTexture, targetAnimIndex = pAnimIndex, isAdvanced = pIsAdvanced };
        // Unlocked slots receive the move; a locked slot gets the same data through
        // initOutOfDanceListItemDataSignal instead.
        if (listAvailableDanceItem.Contains(pSlot))
        {
            initDanceListItemDataSignal.Dispatch(data);
        }
        else
        {
            initOutOfDanceListItemDataSignal.Dispatch(data);
        }
    }

    // The closest slot within reach, measured on screen in canvas units; -1 if none.
    private int NearestDanceSlot(Camera pUICamera, Vector3 pWorldPos, int pSkip)
    {
        // Falls back to 1 so the division below never divides by zero or flips sign.
        float factor = ScreenUIFactor > 0 ? ScreenUIFactor : 1f;
        // With no UI camera, world positions are compared directly and the factor is not applied.
        Vector2 from = pUICamera != null ? (Vector2)pUICamera.WorldToScreenPoint(pWorldPos) : (Vector2)pWorldPos;
        int best = -1;
        // Starting at DanceSlotReach means only slots within reach can win. Because of <=, a later
        // slot at the same distance replaces an earlier one.
        float bestDistance = DanceSlotReach;
        for (int i = 0; i < DanceSlotCount; i++)
        {
            if (i == pSkip || danceListItemPosArray[i] == null)
            {
                continue;
            }
            Vector3 slotPos = danceListItemPosArray[i].position;
            Vector2 to = pUICamera != null ? (Vector2)pUICamera.WorldToScreenPoint(slotPos) : (Vector2)slotPos;
            float distance = Vector2.Distance(from, to) / (pUICamera != null ? factor : 1f);
            if (distance <= bestDistance)
            {
                best = i;
                bestDistance = distance;
            }
        }
        return best;
    }

    private Texture2D SlotTexture(int pSlot)
    {
        Image image = danceListItemPosArray[pSlot] != null ? danceListItemPosArray[pSlot].GetComponent<Image>() : null;
        // Gives null when the slot holds no move, has no Image or has no sprite.
        return image != null && image.sprite != null && designDanceDataArray[pSlot] >= 0 ? image.sprite.texture : null;
    }
    #endregion

    #region rank
    public int getLevelCount()
    {
        // There is one level for each rival name.
        return GetRankPlayerNames.Length;
    }

    // Fans needed to pass rival n; past the fan table each rival has 2000 more.
    public int getLevelNum(int pLevel)
    {
        int id = Mathf.Min(pLevel, GetRankFansLevelsNum.Length - 1);
        // Levels inside the fan table return their entry. For a 3-entry table, level 5 uses entry
        // 2 plus (5 - 2) * 2000 = 6000 more.
        return GetRankFansLevelsNum[id] + (pLevel - id) * 2000;
    }

    public string getPlayerName(int pIndex)
    {
        // Clamps the index, so out-of-range indices give the first or the last name.
        return GetRankPlayerNames[Mathf.Clamp(pIndex, 0, GetRankPlayerNames.Length - 1)];
    }
    #endregion

    #region photos and covers
    // Cover-shoot photos are PNG files in the cache folder, one a photo slot.
    public string PhotoPath(PhotoIndex pIndex)
    {
        // Named by the enum's numeric value, so a value of 2 gives CoverShoot_Photo_2.png under
        // temporaryCachePath.
        return Path.Combine(Application.temporaryCachePath, "CoverShoot_Photo_" + (int)pIndex + ".png");
    }

    public Sprite getPhotoSprite(PhotoIndex pIndex)
    {
        string path = PhotoPath(pIndex);
        // With no file saved for that slot, callers get null.
        if (!File.Exists(path))
        {
            return null;
        }
        // LoadImage resizes the texture to the stored image, so the starting 2x2 size does not
        // matter.
        Texture2D texture = new Texture2D(2, 2);
        texture.LoadImage(File.ReadAllBytes(path));
        // The sprite covers the whole image, with its pivot in the centre.
        return Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.one * 0.5f);
    }

    public Sprite getCurPhotoSprite()
    {
        // With no photo chosen this looks up the file for PhotoIndex.None, which gives null unless
        // such a file exists.
        return getPhotoSprite(CurSelectPhotoIndex);
    }

    public string getCurPhotoPath()
    {
        return PhotoPath(CurSelectPhotoIndex);
    }

    public string getCurSelectCoverFlurryName()
    {
        // Removes every "_ID" from the cover's enum name, so the logged name is the bare cover
        // name.
        return CurSelectCoverIndex.ToString().Replace("_ID", string.Empty);
    }

    public void resetCoverPhotoAttribute()
    {
        CurSelectCoverIndex = CoverIndex.None;
        CurSelectPhotoIndex = PhotoIndex.None;
    }

    public string getTShowTpoesAniName(int pPoseNum)
    {
        // For example, pose 3 gives TPoes3.
        return "TPoes" + pPoseNum;
    }
    #endregion
}
