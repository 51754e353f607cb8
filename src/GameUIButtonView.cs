using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

/// <summary>
/// Base of the UI buttons: a press plays the touch animation, a click goes to the button kind.
/// While button touches are forbidden, it ignores them.
/// </summary>
public class GameUIButtonView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	[Inject]
	public GameUITouchDownAnimationSignal touchDownAnimSignal { get; set; }

	[Inject]
	public GameUITouchUpAnimationSignal touchUpAnimSignal { get; set; }

	[Inject]
	public ForbidButtonUITouchSignal forbidTouchSignal { get; set; }

	public bool useAnimation = true;
	bool touchForbidden;

	protected override void OnRegister()
	{
		base.OnRegister();
		forbidTouchSignal.AddListener(ForbidTouch);
	}

	protected override void OnUnRegister()
	{
		forbidTouchSignal.RemoveListener(ForbidTouch);
		base.OnUnRegister();
	}

	void ForbidTouch(bool pForbid)
	{
		touchForbidden = pForbid;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (!touchForbidden)
		{
			ProcessButtonPress(eventData, true);
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (!touchForbidden)
		{
			ProcessButtonPress(eventData, false);
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!touchForbidden)
		{
			ProcessButtonClick(eventData);
		}
	}

	protected virtual void ProcessButtonPress(PointerEventData eventData, bool pressDown)
	{
		if (!useAnimation)
		{
			return;
		}
		if (pressDown)
		{
			touchDownAnimSignal.Dispatch(transform);
		}
		else
		{
			touchUpAnimSignal.Dispatch(transform);
		}
	}

	protected virtual void ProcessButtonClick(PointerEventData eventData)
	{
	}
}
