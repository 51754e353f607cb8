/*
 * On register the button captures its resting scale and sprite and subscribes to the handle
 * signals, plus the back-button service if asked. It then keeps itself disabled until
 * ResumeButtonClick runs after disableButtonTime, and it can also schedule an automatic click.
 * Pointer down and up swap between toScale and the captured scale and pause or resume tweens on
 * the children. A pointer click plays the sound and then funnels into OnButtonClicked. Every click
 * path ends in OnButtonClicked, whether pointer, auto, back key or a matching handle signal; it
 * toggles the sprite, fires the UnityEvent and reports the click.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using TabTale;

/// <summary>
/// Button with click sound, press scaling, optional sprite toggle and back-key handling; clicks are
/// reported through TallenorSignals.
/// </summary>
public class TallenorUIButtonView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IBackButtonListener
{
	[SerializeField]
	private bool handleBackButton = false;

	public bool enableButton = true;
	public bool handleClick = true;
	public bool handleScale = true;
	public bool handleEvents = false;
	public UnityEvent targetEvent;

	public bool handleButtonSignal = true;
	public string selfButtonName = "NoName";
	public TallenorUIButtonId selfButtonId = TallenorUIButtonId.None;

	public bool handleImage = false;
	public Sprite toSprite;
	public bool isOn = false;
	private Sprite recordSprite;
	private Image selfImage;

	public bool enableSound = true;
	public string soundName = "1.01";
	public float disableButtonTime = 0.0f;
	public bool autoWorkClick = false;
	public float autoWorkTime = 5.0f;

	private Vector3 fromScale = Vector3.one;
	public Vector3 toScale = Vector3.one * 1.1f;

	[Inject]
	public IBackButtonService backButtonService { get; set;}

	[Inject]
	public SoundManager soundManager { get; set; }

	// Lifecycle

	protected override void OnRegister ()
	{
		base.OnRegister();
		// The scale is captured here rather than assumed to be one, so a press and release returns
		// the button to whatever scale it was placed at.
		fromScale = gameObject.transform.localScale;
		selfImage = GetComponent<Image>();
		// The sprite present at registration becomes the off state that SetSpriteStatus falls back
		// to.
		recordSprite = selfImage == null ? null : selfImage.sprite;
		SetSpriteStatus(isOn);
		TallenorSignals.tallenorUIButtonHandleNameSignal.AddListener(HandleUIButtonNameEvent);
		TallenorSignals.tallenorUIButtonHandleIdSignal.AddListener(HandleUIButtonIdEvent);
		if (handleBackButton) {
			SubscribeToBackButtonEvent();
		}
		// Presses, clicks and auto clicks are all ignored until the scheduled ResumeButtonClick
		// sets this back to true. Even with disableButtonTime 0, the button stays off until that
		// invoke has run.
		enableButton = false;
		Invoke("ResumeButtonClick", disableButtonTime);
		if (autoWorkClick) {
			// If autoWorkTime is shorter than disableButtonTime, the auto click finds the button
			// disabled and has no effect.
			Invoke("AutoButtonClick", autoWorkTime);
		}
	}

	protected override void OnUnRegister ()
	{
		if (autoWorkClick) { 
			// Clears every pending invoke on this component, including an auto click that has not
			// yet fired.
			CancelInvoke();
		}
		TallenorSignals.tallenorUIButtonHandleNameSignal.RemoveListener(HandleUIButtonNameEvent);
		TallenorSignals.tallenorUIButtonHandleIdSignal.RemoveListener(HandleUIButtonIdEvent);
		if(handleBackButton) {
			UnSubscribeFromBackButtonEvent();
			
		}
		base.OnUnRegister();
	}

	// Self method

	private void ResumeButtonClick()
	{
		enableButton = true;
	}

	private void AutoButtonClick()
	{
		if (handleClick) {
			// Auto clicks skip the click sound, which only OnPointerClick plays.
			OnButtonClicked();
		}
	}

	public void SetSpriteStatus(bool pStatus)
	{
		if (selfImage == null) {
			return;
		}
		// When pStatus is true and no toSprite is assigned, the image is left with no sprite.
		Sprite pToSprite = pStatus ? toSprite : recordSprite;
		selfImage.sprite = pToSprite;
	}

	// Interface API

	public void OnPointerClick(PointerEventData eventData) {
		
		if(enableButton == false)
			return;

		if (enableSound && string.IsNullOrEmpty(soundName) == false) {
			soundManager.PlaySound(new System.Collections.Generic.List<string>(){soundName},SoundLayer.Main);
		}
		if (handleClick) {
			// A manual click cancels the pending auto click, so the auto click cannot fire
			// afterwards.
			CancelInvoke();
			OnButtonClicked();
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		
		if(enableButton == false)
			return;
		
		if (handleClick && handleScale) {
			transform.localScale = toScale;
		}	
		// icon idle animation pause
		for(int i = 0; i < transform.childCount; i++)
		{
			// Child tweens freeze while the pointer is held and resume in OnPointerUp.
			LeanTween.pause(transform.GetChild(i).gameObject);
		}
	}

	public void OnPointerUp(PointerEventData eventData) {
		
		if(enableButton == false)
			return;
		
		if (handleClick && handleScale) {
			transform.localScale = fromScale;
		}

		// icon idle animation resume
		for(int i = 0; i < transform.childCount; i++)
		{
			LeanTween.resume(transform.GetChild(i).gameObject);
		}
	}

	public void OnButtonClicked()
	{
		if (enableButton == false) {
			return;
		}
		if (handleImage) {
			// With handleImage, each click flips isOn, so the image alternates between toSprite
			// and the original sprite.
			isOn = !isOn;
			SetSpriteStatus(isOn);
		}
		if (handleEvents) {
			targetEvent.Invoke();
		}
		if (handleButtonSignal) {
			// Both the name and the ID are dispatched on every click, so listeners can key on
			// either.
			TallenorSignals.tallenorUIButtonNameSignal.Dispatch(selfButtonName);
			TallenorSignals.tallenorUIButtonIdSignal.Dispatch(selfButtonId);
		}
	}

	private void HandleUIButtonNameEvent(string pTargetButtonName)
	{
		if (string.IsNullOrEmpty(pTargetButtonName) || handleButtonSignal == false) {
			return;
		}
		if (selfButtonName == pTargetButtonName) {
			OnButtonClicked();
		}
	}

	private void HandleUIButtonIdEvent(TallenorUIButtonId pTargetButtonId)
	{
		if (handleButtonSignal == false) {
			return;
		}
		// Every button with a matching ID clicks. Dispatching None therefore clicks all buttons
		// left at None that still handle signals.
		if (selfButtonId == pTargetButtonId) {
			OnButtonClicked();
		}
	}

	#region IBackButtonListener implementation

	public void SubscribeToBackButtonEvent()
	{
		backButtonService.AddListener(this);
	}

	public void UnSubscribeFromBackButtonEvent()
	{
		backButtonService.RemoveListener(this);
	}

	public bool HandleBackButtonPress()
	{
		OnButtonClicked();
		// Returning true marks the back press as handled by this button.
		return true;
	}

	#endregion
}
