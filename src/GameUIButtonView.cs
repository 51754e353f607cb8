/*
 * Forwards pointer down, up and click to virtual hooks, each gated by a flag that the forbid-touch
 * signal sets. Press and release send the shrink and spring-back animation signals with this
 * button's transform. The click hook is empty, so subclasses override it. Each registered button
 * keeps its own flag, but all of them set it from the same dispatch.
 */
using UnityEngine.EventSystems;
using TabTale;

// Base of the UI buttons: a press animates, a click goes to the subclass, unless touch is forbidden.
public class GameUIButtonView : GameView, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	[Inject]
	public GameUITouchDownAnimationSignal touchDownAnimSignal { get; set; }

	[Inject]
	public GameUITouchUpAnimationSignal touchUpAnimSignal { get; set; }

	[Inject]
	public ForbidButtonUITouchSignal forbidTouchSignal { get; set; }

	public bool useAnimation = true;
	/// <summary>
	/// Starts false, so touches work until the first true dispatch after OnRegister.
	/// </summary>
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
		// With useAnimation off, neither animation signal is sent, but clicks still reach
		// ProcessButtonClick.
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
