using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// An asset as one character wears it or one view shows it: its holder's id, category and index,
/// plus the objects, renderers and materials made for it in the scene.
/// </summary>
public class TallenorAssetData
{
    public TallenorAssetsHolder AssetsHolder;
    public string targetAssetId;
    public AssetCategoryType targetCategoryType;
    public AssetColorType targetColorType;
    public int targetIndex;
    /// <summary>
    /// Locked until bought, as the holder says.
    /// </summary>
    public bool lockDefault;
    public string[] targetIconPaths = new string[1];
    public string targetCharacterName;
    public bool showEffect;

    public List<GameObject> targetGameObjs = new List<GameObject>();
    public List<SkinnedMeshRenderer> targetSMRs = new List<SkinnedMeshRenderer>();
    public List<Material> targetMats = new List<Material>();

    public void InitAssetData(TallenorAssetsHolder pHolder)
    {
        AssetsHolder = pHolder;
        targetAssetId = pHolder.id;
        targetCategoryType = pHolder.categoryType;
        targetIndex = pHolder.index;
        lockDefault = pHolder.isLock;
        targetIconPaths = pHolder.imageHolderList.Select(item => item.imagePath).ToArray();
    }

    /// <summary>
    /// Destroys the objects and material copies made for this asset.
    /// </summary>
    public void CleanModelsAsset()
    {
        foreach (GameObject tObj in targetGameObjs)
        {
            if (tObj != null) Object.Destroy(tObj);
        }
        foreach (Material tMat in targetMats)
        {
            if (tMat != null) Object.Destroy(tMat);
        }
        targetGameObjs.Clear();
        targetSMRs.Clear();
        targetMats.Clear();
    }

    /// <summary>
    /// CleanModelsAsset, and the asset is forgotten.
    /// </summary>
    public void CleanAll()
    {
        CleanModelsAsset();
        AssetsHolder = null;
        targetAssetId = null;
        targetIconPaths = new string[1];
    }
}
