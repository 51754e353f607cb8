/*
 * Forwards pointer down and up on this object as touch-animation signals that carry its transform.
 * Nothing is sent when touches or the animation are turned off.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;
using TabTale;

/// <summary>
/// 按钮下按以及放松的响应方法
/// </summary>
public class GameButtonTouchDownUpView : GameView, IPointerDownHandler, IPointerUpHandler
{
	[Inject]
	public GameUITouchDownAnimationSignal touchDownAnimSignal { get; set; }

	[Inject]
	public GameUITouchUpAnimationSignal touchUpAnimSignal { get; set; }
	[SerializeField]
	bool _useAnimation = true;
	[SerializeField]
	bool _allowTouch = true;

	public bool useAnimation {
		get {
			return _useAnimation;
		}
		set {
			_useAnimation = value;
		}
	}

	public bool allowTouch {
		get {
			return _allowTouch;
		}
		set {
			_allowTouch = value;
		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		// allowTouch gates both press and release; if it is turned off between them, the up signal
		// for a press already sent is skipped.
		if (!allowTouch) {
			return;
		}

		if (useAnimation) {
			//直接用动画指挥UIView处理
			touchDownAnimSignal.Dispatch (transform);
		}
	}

	public void OnPointerUp (PointerEventData eventData)
	{
		if (!allowTouch) {
			return;
		}
		if (useAnimation) {//直接用动画指挥UIView处理
			touchUpAnimSignal.Dispatch (transform);
		}
	}

}
