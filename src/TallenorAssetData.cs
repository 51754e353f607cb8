using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// An asset as a character wears it or a view shows it, with what was made for it in the scene.
public class TallenorAssetData
{
    public TallenorAssetsHolder AssetsHolder;
    public string targetAssetId;
    public AssetCategoryType targetCategoryType;
    public AssetColorType targetColorType;
    public int targetIndex;
    // Locked until bought, as the holder says.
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

    // Destroys the objects and material copies made for this asset.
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

    // CleanModelsAsset, and the asset is forgotten.
    public void CleanAll()
    {
        CleanModelsAsset();
        AssetsHolder = null;
        targetAssetId = null;
        targetIconPaths = new string[1];
    }
}
