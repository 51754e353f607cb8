using System.Collections.Generic;

// One entry of the asset table, with the Resources paths of its parts.
public class TallenorAssetsHolder
{
    public string id;
    public AssetCategoryType categoryType;
    // The GameSceneID name of the scene that lists it.
    public string scene;
    public int index;
    // Locked until bought.
    public bool isLock;
    public bool useRvLock;
    public bool useRankLock;
    public int rankLevel;
    // The icon path names a Material rather than a texture.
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

// The assets of one category, in table order.
public class TallenorDressCategoryConfigHolder
{
    public AssetCategoryType categoryType;
    public List<TallenorAssetsHolder> assetsHolderList = new List<TallenorAssetsHolder>();
}
