/*
 * Creates and tracks dressable characters, recolours the current dress item, caches downloaded
 * asset bundles and builds random outfit and makeup id lists. The first instance to register
 * becomes the static Instance, and later ones destroy themselves. The bundle dictionary is static
 * as well, while the download lists and the character dictionary belong to the instance. A
 * character is made from a Resources prefab, given a trigger capsule and a
 * GameCharacterController, announced through InitCharacterSignal and stored by name; a new
 * character under an existing name replaces the old one. The UI category signal records which
 * category later colour changes apply to, and ChangeColorSignal recolours that category's asset on
 * the current character.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Linq;

using TabTale;

public class GamePlayerDressController : GameView
{

    [Inject]
    public InitCharacterSignal
        initCharacterSignal { get; set; }

    [Inject]
    public RequestAddClothGroupSignal
        requestClothSignal { get; set; }

    [Inject]
    public ChangeColorSignal
        changeColorSignal { get; set; }

    /// <summary>
    /// Instantiate by InstantiateBySkinnedAniPrefab
    /// </summary>
    public GameObject
        skinnedParticleEffectPrefab;

    [Inject]
    public GameData
        gameData { get; set; }

    /// <summary>
    /// Returns the static value set in OnRegister; it stays null until some instance has
    /// registered.
    /// </summary>
    public static GamePlayerDressController Instance {
        get{ return dressController; }
    }
    
    string mDollPrefabName = "basic/player";
    string mBoyPrefabName = "boy_doll";

    /// <summary>
    /// Set once the main character exists, so CreateMainCharacter builds it at most once per
    /// instance.
    /// </summary>
    bool mIsUpdatedCharacterDress = false;
    public List<string> changedCategory;
     public List<string> changedDress;

    /// <summary>
    /// Characters by name; AddCharacterController keeps at most one per name.
    /// </summary>
    Dictionary<string, GameCharacterController> dicCharacters;

    protected override void OnRegister ()
    {
        base.OnRegister ();
        // A second controller removes only this component and returns before touching shared
        // state, so the first controller's listeners and lists stay in use.
        if (null != dressController) {
            Destroy (this);
            return;
        }
        dressController = this;
        changedCategory = new List<string> ();
        changedDress = new List<string> ();
        Debug.Log ("shuliangshuliang" + changedDress.Count);
        // The bundle cache is static, so it is created only once and kept across controllers.
        if (dicAssetBundleRefs == null) {
            dicAssetBundleRefs = new Dictionary<string, AssetBundleRef> ();
        }
        listDownloadTask = new List<string> ();
        listDownloadId = new List<string> ();

        dicCharacters = new Dictionary<string, GameCharacterController> ();

        TallenorSignals.uiCategorySelectSignal.AddListener (OnDressupItemsCreateEvent);
        changeColorSignal.AddListener (OnChangeSkinnedMRColor);
    }

    protected override void OnUnRegister ()
    {
        TallenorSignals.uiCategorySelectSignal.RemoveListener (OnDressupItemsCreateEvent);
        changeColorSignal.RemoveListener (OnChangeSkinnedMRColor);
        base.OnUnRegister ();
    }

    public string currentCategory = "Dressup_Leotards";

    public GameCharacterController CreateMainCharacter (bool pLoadBasicDress = true)
    {
        // Later calls return the existing controller and ignore pLoadBasicDress.
        if (mIsUpdatedCharacterDress) {
            return mCharacterController;
        }
        mIsUpdatedCharacterDress = true;
        mCharacterController = CreateNewCharaterTrans ("MainCharacter", DressPersonType.tallenor);
        
        // Adds the morph controller when the prefab lacks one, so design-step signals can reach
        // the main character.
        GameMorphController tempController = mCharacterController.GetComponent<GameMorphController> ();
        if (tempController == null) {
            tempController = mCharacterController.gameObject.AddComponent<GameMorphController> ();
        }
        
        mCharacterTrans = mCharacterController.transform;
        mCharacterRootTrans = mCharacterTrans.parent;
        // The generated parent is kept across scene loads, and the character goes with it.
        GameObject.DontDestroyOnLoad (mCharacterRootTrans.gameObject);

        if (pLoadBasicDress) {
            // Basic clothing is requested under the same name the character was registered with.
            requestClothSignal.Dispatch ("MainCharacter", GameDressGroup.Basic);
        }

        return mCharacterController;
    }

    // only for dress different persons

    #region Multiple Transforms

    public GameCharacterController CreateNewCharaterTrans (string pCharacterName, DressPersonType pPersonType = DressPersonType.tallenor, int pIndex = 0)
    {
        // Instantiate Target prefab
        string tempPrefabName = (pPersonType == DressPersonType.boy) ? mBoyPrefabName : mDollPrefabName;
        // The boy type loads mBoyPrefabName and every other type loads the doll prefab. The
        // instance is then wrapped under a new parent named after the character, for example
        // MainCharacter_Parent.
        GameObject tempObj = GameObject.Instantiate (Resources.Load (tempPrefabName, typeof(GameObject))) as GameObject;

        Transform tempTrans = tempObj.transform;

        if (tempTrans == null) {
            Debug.LogError ("Target Bone is NULL !!");
        }

        Transform tempParent = new GameObject ("SceneRootTrans").transform;
        tempParent.name = pCharacterName + "_Parent";

        tempTrans.SetParent (tempParent);

        CapsuleCollider tempCollider = tempTrans.GetComponent<CapsuleCollider> ();
        if (tempCollider == null) {
            tempCollider = tempTrans.gameObject.AddComponent<CapsuleCollider> ();
        }
        // Trigger capsule of height 1.2 centred 0.6 up, so it spans 0 to 1.2 along its axis. Any
        // values on an existing collider are overwritten.
        tempCollider.isTrigger = true;
        tempCollider.center = Vector3.up * 0.6f;
        tempCollider.radius = 0.2f;
        tempCollider.height = 1.2f;

        GameCharacterController tempController = tempTrans.GetComponent<GameCharacterController> ();
        if (tempController == null) {
            tempController = tempTrans.gameObject.AddComponent<GameCharacterController> ();
        }

        // The init data names the bone transform, so listeners such as the shadow controller can
        // compare it with their own transform.
        TallenorCharacterData tempCharacterData = new TallenorCharacterData ();
        tempCharacterData.targetPersonName = pCharacterName;
        tempCharacterData.targetPersonIndex = pIndex;
        tempCharacterData.targetPersonType = pPersonType;
        tempCharacterData.targetBoneTrans = tempTrans;

        initCharacterSignal.Dispatch (tempCharacterData);

        // The new character becomes current both here and, through AddCharacterController, in
        // mCurCharacterController.
        mCurCharacterTrans = tempTrans;

        AddCharacterController (pCharacterName, tempController);

        return tempController;
    }

    // the same bones as the Main Character

    public Transform mCharacterTrans { get; set; }

    public GameCharacterController mCharacterController { get; set; }

    public Transform mCharacterRootTrans { get; set; }
        
    // current dressing character trans
    public Transform mCurCharacterTrans { get; set; }

    public GameCharacterController mCurCharacterController { get; set; }

    public Transform mCharacterTransPlayParticles { get; set; }

    public void ShowOrHideCharacters (bool pStatus)
    {
        foreach (GameCharacterController value in dicCharacters.Values) {
            value.ShowOrHideCharacter (pStatus);
        }
    }

    void AddCharacterController (string pName, GameCharacterController pController)
    {
        // Replacing a name destroys the old character's GameObject first, so Add never meets a
        // duplicate key.
        RemoveCharacterController (pName);
        dicCharacters.Add (pName, pController);
        mCurCharacterController = pController;
    }

    public void RemoveCharacterController (string pName)
    {
        if (dicCharacters.ContainsKey (pName)) {
            Debug.LogWarning ("Target name [ " + pName + " ] exist ! Replace it !");

            GameCharacterController tempCharacterController = dicCharacters [pName];
            // Releases the character's dress references before its object is destroyed.
            tempCharacterController.ClearDressupStatusRef ();

            if (tempCharacterController != null) {
                GameObject.Destroy (tempCharacterController.gameObject);
            }
            // assure delete ref
            dicCharacters.Remove (pName);

            return;
        }
        Debug.LogWarning ("Target name is not exist !");
    }

    public GameCharacterController GetCharacterControllerByName (string pName = "MainCharacter")
    {
        if (dicCharacters.ContainsKey (pName)) {
            return dicCharacters [pName];
        }
        // An unknown name creates a new tallenor character at index 0, which also becomes the
        // current character.
        return CreateNewCharaterTrans (pName);
    }

    /// <summary>
    /// Makes the character face to camera.
    /// </summary>
    /// <param name="pTargetCameraTrans">P target camera trans.</param>
    /// <param name="pTargetTrans">P target trans.</param>
    public void MakeCharacterFaceToCamera (Transform pTargetCameraTrans = null, Transform pTargetTrans = null)
    {
    }
    #endregion

    #region SaveAndLoad Dressup
    public void SaveMainCharacterClothRecord ()
    {
        // Does nothing until CreateMainCharacter has run.
        if (mCharacterController == null) {
            return;
        }
        mCharacterController.SaveClothRecord ();
    }

    
    #endregion

    #region UI Signal Operation

    // current Category ID
    AssetCategoryType mCurCategoryType;
    AssetCategoryType mCurDressupCategoryType;

    /// <summary>
    /// When select Category, select default dressup item as well
    /// </summary>
    /// <param name="pTargetData">P target data.</param>
    void OnDressupItemsCreateEvent (TallenorUICategoryData pTargetData)
    {
        // Both fields take the first type in the data; an empty assetCategoryTypes array throws.
        mCurCategoryType = pTargetData.assetCategoryTypes [0];
        // default
        mCurDressupCategoryType = pTargetData.assetCategoryTypes [0];
    }

    void OnChangeSkinnedMRColor (Color pTargetColor)
    {
        if (mCurCharacterController == null) {
            return;
        }
        // Recolours only the current character's asset in the most recently selected category.
        TallenorAssetData tempTargetData = mCurCharacterController.GetDressupStatusRef (mCurDressupCategoryType);
        ChangeTargetMRColor (tempTargetData, pTargetColor);
    }

    void ChangeTargetMRColor (TallenorAssetData pTargetAssetData, Color pTargetColor)
    {
        if (pTargetAssetData == null) {
            return;
        }
        List<SkinnedMeshRenderer> tempSMRs = pTargetAssetData.targetSMRs;
        foreach (SkinnedMeshRenderer smr in tempSMRs) {
            foreach (Material material in smr.materials) {
                // A material with a _Discolor property gets the colour there; any other material
                // has _Color set instead.
                if (material.HasProperty ("_Discolor")) {
                    material.SetColor ("_Discolor", pTargetColor);
                } else {
                    material.SetColor ("_Color", pTargetColor);
                }
            }
        }
    }

    public Color GetTargetColorByColorType (AssetColorType pTargetColorType)
    {
        // The named colours are fully opaque. Default keeps white but with alpha 0, and any other
        // type gives Color.clear.
        Color tempTargetColor = Color.white;

        switch (pTargetColorType) {
            case AssetColorType.Color_Blue:
                tempTargetColor = new Color (0f, 0.29803921568627450980392156862745f, 1f, 1.0f);
          
                break;
            
            case AssetColorType.Color_Red:
                tempTargetColor = new Color (1f, 0f, 0f, 1.0f);
                break;
            
            case AssetColorType.Color_Green:
                tempTargetColor = new Color (0f, 1f, 0.12941176470588235294117647058824f, 1.0f);
                break;
            
            case AssetColorType.Color_Purple:
                tempTargetColor = new Color (0.52941176470588235294117647058824f, 0f, 1f, 1.0f);
                break;

            case AssetColorType.Color_Yellow:
                tempTargetColor = new Color (1f, 0.89019607843137254901960784313725f, 0f, 1.0f);
                break;
            
            case AssetColorType.Color_Mauve:
                tempTargetColor = new Color (1f, 0f, 0.97254901960784313725490196078431f, 1.0f);
                break;

            case AssetColorType.Color_Cyan:
                tempTargetColor = new Color (0f, 0.95686274509803921568627450980392f, 1f, 1.0f);
                break;
            
            case AssetColorType.Color_Lime:
                tempTargetColor = new Color (0.654902f, 1f, 0f, 1.0f);
                break;

            case AssetColorType.Color_Brown:
                tempTargetColor = new Color (0.58823529411764705882352941176471f, 0.19607843137254901960784313725490f, 0f, 1.0f);
                break;
            
            case AssetColorType.Color_LightBrown:
                tempTargetColor = new Color (0.38823529411764705882352941176471f, 0.20784313725490196078431372549020f, 0.031372549019607843137254901960784f, 1.0f);
                break;

            case AssetColorType.Default:
                tempTargetColor.a = 0f;
                break;
            default:
                tempTargetColor = Color.clear;
                break;
        }

        return tempTargetColor;
    }
    #endregion

    #region AssetBundle

    public string assetBundlePath {
        get {
            string _uriPrefix = (Application.platform == RuntimePlatform.Android) ? "" : "file://";
            string platformflag = "/assetbundles_android";
            return _uriPrefix + Application.streamingAssetsPath + platformflag + "/models/";
        }
    }

    /// <summary>
    /// One cache entry: the loaded bundle plus the url and version it was fetched with.
    /// </summary>
    class AssetBundleRef
    {
        public AssetBundle assetBundle;
        public int version;
        public string url;

        public AssetBundleRef (string pUrl, int pVersion)
        {
            url = pUrl;
            version = pVersion;
        }
    }

    static GamePlayerDressController dressController = null;
    /// <summary>
    /// Shared by all instances and keyed by url followed by version; for example, url models/a with
    /// version 3 gives models/a3.
    /// </summary>
    static Dictionary<string, AssetBundleRef> dicAssetBundleRefs;

    // avoid repeated downloads
    List<string> listDownloadTask;
    /// <summary>
    /// listDownloadTask holds the keys of downloads in progress, and listDownloadId holds the ids
    /// callers passed in.
    /// </summary>
    List<string> listDownloadId;

    public AssetBundle GetAssetBundle (string targetUrl, int targetVersion)
    {
        // Returns null for a bundle that has not finished downloading or has been unloaded.
        string keyName = targetUrl + targetVersion.ToString ();
        if (dicAssetBundleRefs.ContainsKey (keyName)) {
            return dicAssetBundleRefs [keyName].assetBundle;
        }
        return null;
    }

    public bool AllDownloadTaskFinished {
        get {
            // True when no download key is pending.
            return listDownloadTask.Count == 0;
        }
    }

    public List<string> GetListDownloadIds {
        get {
            // Returns the live list, not a copy.
            return listDownloadId;
        }
    }

    public IEnumerator DownloadAssetBundle (string pId, string pUrl, int pVersion)
    {
        string keyName = pUrl + pVersion.ToString ();
        // A caller whose key is already being fetched polls at each frame end until the first
        // caller removes the key, then goes on to the cache check. The first caller for a key
        // records both the key and the id.
        if (listDownloadTask.Contains (keyName)) {
            yield return new WaitForEndOfFrame ();
            while (listDownloadTask.Contains(keyName)) {
                yield return new WaitForEndOfFrame ();
            }
        } else {
            listDownloadTask.Add (keyName);
            listDownloadId.Add (pId);
        }

        // A bundle that is already cached ends the coroutine without fetching again.
        if (dicAssetBundleRefs.ContainsKey (keyName)) {
            yield break;
        }

        // Unity's cache is checked for this version before downloading, and the WWW is disposed
        // when the block ends.
        using(WWW www = WWW.LoadFromCacheOrDownload (pUrl, pVersion)) {
            yield return www;
            // A failed download is not cached; its task and id are cleared so a later request can
            // try again.
            if (www.error != null) {
                Debug.LogError ("WWW download : " + www.error + "[" + www.url + "]");
                listDownloadTask.Remove (keyName);
                listDownloadId.Remove (pId);
                yield break;
            }

            AssetBundleRef abRef = new AssetBundleRef (pUrl, pVersion);
            abRef.assetBundle = www.assetBundle;
            dicAssetBundleRefs.Add (keyName, abRef);
            // The key is cleared as soon as the bundle is cached, which releases waiting callers;
            // the id is cleared only one frame later.
            listDownloadTask.Remove (keyName);

            yield return new WaitForEndOfFrame ();
            listDownloadId.Remove (pId);
        }
    }
    /// <summary>
    /// Unload the specified pUrl and pVersion.
    /// </summary>
    /// <param name="pUrl">P URL.</param>
    /// <param name="pVersion">P version.</param>
    /// <param name="allObjects">If set to <c>true</c> all objects.</param>
    public void Unload (string pUrl, int pVersion, bool allObjects = false)
    {
        string keyName = pUrl + pVersion.ToString ();
        if (dicAssetBundleRefs.ContainsKey (keyName)) {
            AssetBundleRef abRef = dicAssetBundleRefs [keyName];
            // Unload(false) frees the bundle but keeps assets already loaded from it; true also
            // destroys those assets.
            abRef.assetBundle.Unload (allObjects);
            abRef.assetBundle = null;
            dicAssetBundleRefs.Remove (keyName);
        }
    }

    public IEnumerator UnloadByCoro (string pUrl, int pVersion, bool allObjects = false)
    {
        // Same as Unload, but delayed to the end of the current frame.
        yield return new WaitForEndOfFrame ();
        string keyName = pUrl + pVersion.ToString ();
        if (dicAssetBundleRefs.ContainsKey (keyName)) {
            AssetBundleRef abRef = dicAssetBundleRefs [keyName];
            abRef.assetBundle.Unload (allObjects);
            abRef.assetBundle = null;
            dicAssetBundleRefs.Remove (keyName);
        }
    }
    #endregion

    #region Random Dress Process
    /// <summary>
    /// Picks one id from each of six fixed categories, plus socks, pompoms and wristband, each with
    /// chance one half. It then appends three fixed base ids, giving 9 to 12 ids.
    /// </summary>
    public List<string> RandomCharacterDress (bool pIncludeLocked = false)
    {

        List<string> tempDressIdList = new List<string> ();

        List<AssetCategoryType> tempCategoryStatus = new List<AssetCategoryType> ();

        tempCategoryStatus.Add (AssetCategoryType.Dressup_Shoes);
        tempCategoryStatus.Add (AssetCategoryType.HairSalon_Hair);
        tempCategoryStatus.Add (AssetCategoryType.Makeup_Eyebrow);
        tempCategoryStatus.Add (AssetCategoryType.Makeup_Eyecolor);
        tempCategoryStatus.Add (AssetCategoryType.Dressup_Top);
        tempCategoryStatus.Add (AssetCategoryType.Dressup_Skirts);
        // optional
        if (UnityEngine.Random.value > 0.5f) {
            tempCategoryStatus.Add (AssetCategoryType.Dressup_Socks);
        }
        if (UnityEngine.Random.value > 0.5f) {
            tempCategoryStatus.Add (AssetCategoryType.Dressup_Pompoms);
        }
        if (UnityEngine.Random.value > 0.5f) {
            tempCategoryStatus.Add (AssetCategoryType.Dressup_WristBand);
        }

        for (int ii = 0; ii < tempCategoryStatus.Count; ii++) {
            List<string> tempDressArrOri = TallenorAssetsManager.instance.GetTargetCategoryHolder (tempCategoryStatus [ii]).assetsHolderList.Select (item => item.id).ToList ();
            List<string> tempDressArr = new List<string> (tempDressArrOri);
            // Locked items are dropped unless pIncludeLocked is set or the all-items product is
            // purchased.
            if (!pIncludeLocked && !TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.AllItems)) {
                tempDressArr = tempDressArrOri.Where (item => !TallenorAssetsManager.instance.GetTallenorAssetsHolderById (item).isLock).ToList ();
            }

            // Exclude
            if (tempCategoryStatus [ii] == AssetCategoryType.HairSalon_Hair) {
                // RemoveAt shifts the remaining items down, so jj steps back to check the item
                // that moved into that slot.
                for (int jj = 0; jj < tempDressArr.Count; jj++) {
                    if (tempDressArr [jj].Contains ("hair_011") || tempDressArr [jj].Contains ("hair_001")) {
                        tempDressArr.RemoveAt (jj);
                        jj--;
                    }
                }
            }

            string tempDressId = tempDressArr.GetRandomItem ();
            tempDressIdList.Add (tempDressId);
        }

        tempDressIdList.Add ("head_001");
        tempDressIdList.Add ("body_001");
        tempDressIdList.Add ("eyelash_002");
        return tempDressIdList;
    }

    /// <summary>
    /// Each of four makeup categories is included with chance one half. The lip slot is filled half
    /// the time, split evenly between lipgloss and lipstick, so each is chosen a quarter of the
    /// time. The list can be empty.
    /// </summary>
    public List<string> RandomCharacterMakep (bool pIncludeLocked = false)
    {
        List<string> tempDressIdList = new List<string> ();

        List<AssetCategoryType> tempCategoryStatus = new List<AssetCategoryType> ();

        if (UnityEngine.Random.value > 0.5f) {
            tempCategoryStatus.Add (AssetCategoryType.Makeup_Eyeline);
        }
        if (UnityEngine.Random.value > 0.5f) {
            tempCategoryStatus.Add (AssetCategoryType.Makeup_EyeShadow);
        }
        if (UnityEngine.Random.value > 0.5f) {
            tempCategoryStatus.Add (AssetCategoryType.Makeup_Cheek);
        }
        if (UnityEngine.Random.value > 0.5f) {
            tempCategoryStatus.Add (AssetCategoryType.Makeup_Painting);
        }
        if (UnityEngine.Random.value > 0.5f) {
            if (UnityEngine.Random.value > 0.5f) {
                tempCategoryStatus.Add (AssetCategoryType.Makeup_Lipgloss);
            } else {
                tempCategoryStatus.Add (AssetCategoryType.Makeup_Lipstick);
            }
        }

        for (int ii = 0; ii < tempCategoryStatus.Count; ii++) {
            List<string> tempDressArrOri = TallenorAssetsManager.instance.GetTargetCategoryHolder (tempCategoryStatus [ii]).assetsHolderList.Select (item => item.id).ToList ();
            List<string> tempDressArr = new List<string> (tempDressArrOri);
            if (!pIncludeLocked && !TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.AllItems)) {
                tempDressArr = tempDressArrOri.Where (item => !TallenorAssetsManager.instance.GetTallenorAssetsHolderById (item).isLock).ToList ();
            }

            string tempDressId = tempDressArr.GetRandomItem ();
            tempDressIdList.Add (tempDressId);
        }

        return tempDressIdList;
    }
    #endregion
}
