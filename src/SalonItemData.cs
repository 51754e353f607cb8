/*
 * Plain data record for one salon item: type, icon and prefab names, lock flags, a rank level that
 * defaults to -1, color data, head position and per-key headdress positions, which start null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SalonItemData 
{
    public SalonItemType type;
    public string iconName;
    public string prefabsName;
    public bool Islock;
    public bool useRvLock; 
    public bool useRankLock;
    public int rankLevel = -1;
    public Color color;
    public int colorIndex;
    public Vector3 headPos = Vector3.zero;
    public string modelName;
    public string subIconName;
    public bool ChangeColorSpecial;
    public Dictionary<string, List<Vector3>> headdressPos;
}
