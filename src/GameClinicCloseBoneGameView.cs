/*
 * Turns pointer input on this UI element into injected signals: press and release send this
 * transform for touch animations, and a click dispatches CloseBornGameSignal.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

public class GameClinicCloseBoneGameView	: GameView,IPointerClickHandler,IPointerDownHandler,IPointerUpHandler
{
	public void OnPointerDown(PointerEventData eventData)
	{
		downSignal.Dispatch (transform);
	}
	
	[Inject]
	public CloseBornGameSignal mCloseBornGameSignal{ get; set;	}


	[Inject]
	public GameUITouchDownAnimationSignal downSignal{ get; set;	}

	[Inject]
	public GameUITouchUpAnimationSignal upSignal{ get; set;	}


	public void OnPointerClick(PointerEventData eventData)
	{
		mCloseBornGameSignal.Dispatch ();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		upSignal.Dispatch (transform);
	}
}
