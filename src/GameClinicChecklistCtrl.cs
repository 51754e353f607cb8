/*
 * Shows or hides each inspector-assigned checklist Transform once at Start, using the state
 * GameData reports for its clinic item id.
 */
using System.Collections.Generic;
using UnityEngine;
using TabTale;

[System.Serializable]
public class ClinicCheckListMaping : SerializableMapping<GameClinicItemId, Transform>
{
}

public class GameClinicChecklistCtrl : GameView
{
    [Inject]
    public GameData gameData { get; set; }

    [SerializeField]
    private List<ClinicCheckListMaping> m_CheckListItem;

    private void Start()
    {
        foreach (ClinicCheckListMaping map in m_CheckListItem)
        {
            bool state = gameData.GetClinicItemState(map.Key);
            // A true state activates the item's object and false hides it.
            map.Value.gameObject.SetActive(state);
        }
    }
}
