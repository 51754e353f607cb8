using System.Collections.Generic;

/// <summary>
/// One entry of the asset table: what the asset is, where it is listed, how it is locked and the
/// Resources paths of its models, materials and images.
/// </summary>
public class TallenorAssetsHolder
{
    public string id;
    public AssetCategoryType categoryType;
    /// <summary>
    /// The GameSceneID name of the scene that lists it.
    /// </summary>
    public string scene;
    public int index;
    /// <summary>
    /// Locked until bought.
    /// </summary>
    public bool isLock;
    public bool useRvLock;
    public bool useRankLock;
    public int rankLevel;
    /// <summary>
    /// The icon path names a Material rather than a texture.
    /// </summary>
    public bool iconChangeColor;
    public List<string> tags = new List<string>();
    public List<TallenorModelHolder> modelHolderList = new List<TallenorModelHolder>();
    public List<TallenorMaterialHolder> materialHolderList = new List<TallenorMaterialHolder>();
    public List<TallenorImageHolder> imageHolderList = new List<TallenorImageHolder>();
}

public class TallenorModelHolder
{
    public string fbxPath;
    public List<TallenorMaterialHolder> materialHolderList = new List<TallenorMaterialHolder>();
}

public class TallenorMaterialHolder
{
    public string materialPath;
}

public class TallenorImageHolder
{
    public string imagePath;
}

/// <summary>
/// The assets of one category, in table order.
/// </summary>
public class TallenorDressCategoryConfigHolder
{
    public AssetCategoryType categoryType;
    public List<TallenorAssetsHolder> assetsHolderList = new List<TallenorAssetsHolder>();
}
