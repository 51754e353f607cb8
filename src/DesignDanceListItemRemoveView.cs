/*
 * Remove button for one slot of the designed dance list. A click clears the slot at targetIndex
 * and asks for a completion check. Press and release play a sound and briefly scale the button to
 * 1.1.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;

public class DesignDanceListItemRemoveView : GameView,
    IPointerClickHandler, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler {

	[Inject]
	public GameData gameData { set; get;}

    [Inject]
    public SoundManager soundManager { set; get; }

    public int targetIndex;

    protected override void OnRegister ()
    {
        base.OnRegister();

    }

    protected override void OnUnRegister ()
    {
        base.OnUnRegister();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Null is sent as the slot's new data, and the completion check is dispatched after the
        // slot is cleared.
        gameData.setDanceItemListItemDataSignal.Dispatch(targetIndex, null);
        gameData.checkDesignDanceOverSignal.Dispatch();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
		soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
        transform.localScale = Vector3.one * 1.1f;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        transform.localScale = Vector3.one;
    }
}
