/*
 * Close button for the bacteria panel. A click or a back-button press dispatches the close-panel
 * signal, and press and release dispatch touch animation signals when useAnimation is set. It
 * joins the back-button service on registration and leaves it on unregistration.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

public class GameSalonCloseBugPanelView : GameView,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler, IBackButtonListener
{
	[Inject]
	public GameUITouchDownAnimationSignal touchDownAnimSignal{ get; set;}
	
	[Inject]
	public GameUITouchUpAnimationSignal  touchUpAnimSignal{ get; set;}
	
	[SerializeField]
	private bool _useAnimation = true;
	/// <summary>
	/// Serialized backing field, so the Inspector value is the starting state.
	/// </summary>
	public bool useAnimation
	{
		get{ return _useAnimation;}
		set{ _useAnimation = value;}
	}


    [Inject]
    public IBackButtonService backButtonService { get; set; }


    public void OnPointerClick(PointerEventData eventData)
    {
        TallenorSignals.HairSalonCloseBactrtiaPanleSignal.Dispatch();

    }

	public void OnPointerDown(PointerEventData eventData)
	{
		if (useAnimation)
		{
			touchDownAnimSignal.Dispatch(transform);
		}
	}
	
	public void OnPointerUp(PointerEventData eventData)
	{
		if (useAnimation)
		{
			touchUpAnimSignal.Dispatch(transform);
		}
	}

    public void SubscribeToBackButtonEvent()
    {
        backButtonService.AddListener(this);
    }

    protected override void OnRegister()
    {
        base.OnRegister();

        SubscribeToBackButtonEvent();
    }

    protected override void OnUnRegister()
    {
        UnSubscribeFromBackButtonEvent();
        base.OnUnRegister();
    }

    public void UnSubscribeFromBackButtonEvent()
    {
        backButtonService.RemoveListener(this);
    }

    public bool HandleBackButtonPress()
    {
        // The back press counts only while the parent object is active; otherwise it returns false
        // and leaves the press unhandled.
        if ((transform.parent.gameObject.activeSelf == false))
            return false;

        TallenorSignals.HairSalonCloseBactrtiaPanleSignal.Dispatch();
        return true;
    }
}
