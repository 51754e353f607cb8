using UnityEngine;

// A category tab of a dressing scene.
public class TallenorUICategoryData
{
    public string categoryName;
    public string categoryPrefabName;
    public string itemPrefabName;
    public AssetCategoryType[] assetCategoryTypes = new AssetCategoryType[0];
    public GameSceneID targetSceneId;
    public Vector3 cameraPos;
    public Vector3 characterPos;
    public Vector2 itemGrideCellVec;
    public Vector2 itemGrideSpace;
    public float itemGrideX;
}
