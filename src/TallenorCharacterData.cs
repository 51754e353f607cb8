using UnityEngine;

/// <summary>
/// What a new doll is told when it is made: its name, index, person type and root transform.
/// </summary>
public class TallenorCharacterData
{
    public string targetPersonName;
    public int targetPersonIndex;
    public DressPersonType targetPersonType;
    public Transform targetBoneTrans;
}
