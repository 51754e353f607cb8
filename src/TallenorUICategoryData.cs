using UnityEngine;

/// <summary>
/// A category tab of a dressing scene: its button and item prefabs, the asset categories it
/// lists, where camera and character go, and the item grid's layout.
/// </summary>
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
