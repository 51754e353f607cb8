using UnityEngine;

// What a new doll is told when it is made.
public class TallenorCharacterData
{
    public string targetPersonName;
    public int targetPersonIndex;
    public DressPersonType targetPersonType;
    public Transform targetBoneTrans;
}
