/*
 * Base view for UI pieces dragged by pointer. It tracks where a touch is in its press-drag cycle
 * and keeps the latest PointerEventData, so the cycle can be ended from code. OnPointerDown turns
 * off the image's raycast target, so while the piece is held, raycasts pass through it to what
 * lies underneath. OnPointerUp turns the raycast target back on and re-enables the EventSystem.
 * Subclasses override the virtual handlers, call StopButtonWork to cut a gesture short, and call
 * ShowFinishedEffect to play the completion feedback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;


public class TallenorUIDragView : GameView , IEventSystemHandler, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	protected enum ButtonStatus {None, Press, DragStart, Drag};
	protected EventSystem curEventSystem;
	protected PointerEventData curPointEventData;
	protected ButtonStatus buttonStatus = ButtonStatus.None;
	protected Camera uiCamera;
	protected Camera mainCamera;
	[SerializeField]
	protected Transform moveParent;
	protected Transform recordParent;
	[SerializeField]
	protected GameObject finishedImage;
	[SerializeField]
	protected GameObject finishedParticle;
	[SerializeField]
	protected bool isFinished;
	[SerializeField]
	protected Transform shiedlTrans;
	[SerializeField]
	protected bool randomBool;
	[SerializeField]
	protected bool justOne;
	[SerializeField]
	protected bool onlyOne;
	protected List<bool> randomArray;
	protected List<bool> randomArrayOld;

	[SerializeField]
	protected Vector3 toScale = Vector3.one;
	protected Vector3 recordScale = Vector3.one;

	[SerializeField]
	protected Vector3 toAngle = Vector3.zero;
	protected Vector3 recordAngle = Vector3.zero;

	[SerializeField]
	protected Vector3 offsetPos = Vector3.zero;
	[SerializeField]
	protected Vector3 rayPos = Vector3.zero;

	[SerializeField]
	protected float checkLimitLenght = 0.5f;


	[Inject]
	public SoundManager soundManager { get; set; }

	protected override void OnRegister()
	{
		randomArray = new List<bool>{ true, true, true, true, false };
		randomArrayOld = new List<bool>{ true, true, true, true, false };
		base.OnRegister();
		curEventSystem = EventSystem.current;
		// This is the nearest Camera on this object or a parent, which is not necessarily the main
		// camera.
		uiCamera = GetComponentInParent<Camera>();
		mainCamera = Camera.main;
		if(finishedImage != null) {
			// Hidden at zero scale until ShowFinishedEffect tweens it up to one.
			finishedImage.transform.localScale = Vector3.zero;
		}
	}

	protected override void OnUnRegister()
	{
		base.OnUnRegister();
	}

	public virtual void OnPointerDown(PointerEventData eventData)
	{
		buttonStatus = ButtonStatus.Press;
		GetComponent<Image>().raycastTarget = false;
		curPointEventData = eventData;
		// Every new press clears onlyOne, whatever the inspector value was.
		onlyOne = false;
	}

	public virtual void OnPointerUp(PointerEventData eventData)
	{
		buttonStatus = ButtonStatus.None;
		curEventSystem.enabled = true;
		GetComponent<Image>().raycastTarget = true;
		curPointEventData = eventData;
	}

	public virtual void OnBeginDrag(PointerEventData eventData)
	{
		buttonStatus = ButtonStatus.DragStart;
		curPointEventData = eventData;
	}

	public virtual void OnDrag(PointerEventData eventData)
	{
		buttonStatus = ButtonStatus.Drag;
		curPointEventData = eventData;
	}

	public virtual void OnEndDrag(PointerEventData eventData)
	{
		buttonStatus = ButtonStatus.None;
		curPointEventData = eventData;
	}

	protected Vector3 GetWorldPos(Vector3 pScreenPos)
	{
		return Vector3.zero;
	}

	protected void StopButtonWork()
	{
		// Disabling the EventSystem stops further pointer events for the current touch. The
		// OnPointerUp calls below enable it again, so it stays disabled only when no gesture was
		// active (status None).
		curEventSystem.enabled = false;
		switch (buttonStatus)
		{
		case ButtonStatus.DragStart:
		case ButtonStatus.Drag:
			// An active drag is closed as end-drag followed by pointer-up, using the last event
			// data seen. Because the handlers are virtual, subclass overrides run here too.
			OnEndDrag(curPointEventData);
			OnPointerUp(curPointEventData);
			break;
		case ButtonStatus.Press:
			OnPointerUp(curPointEventData);
			break;
		}
	}

	protected void ShowFinishedEffect()
	{
		if(finishedParticle != null) {
			soundManager.PlaySound(new List<string>{ "1.20" },SoundLayer.Main);
			GameObject tempObject = GameObject.Instantiate(finishedParticle) as GameObject;
			tempObject.transform.SetParent(this.transform.parent);
			tempObject.transform.localPosition = Vector3.zero;
			// The particle sits at its new parent's origin, scaled 100 on x and y, on this
			// object's layer.
			tempObject.transform.localScale = new Vector3(100, 100, 1);
			tempObject.layer = this.gameObject.layer;
		}
		if(finishedImage != null) {
			// easeOutBack overshoots past one before settling.
			LeanTween.scale(finishedImage, Vector3.one, 0.4f).setEase(LeanTweenType.easeOutBack);
		}
	}
}
