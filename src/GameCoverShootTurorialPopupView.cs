using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using UnityEngine.UI;
using TabTale;

/// <summary>
/// Tutorial popup that slides in the character and its speech bubble and can be dismissed with a
/// shrink.
/// </summary>
public class GameCoverShootTurorialPopupView : GameView
{
    
	[Inject]
	public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }

	public GameObject mCharacter;
	public GameObject mTalk;

	[Inject]
	public GameData gameData { get; set; }


	// Override this method to execute code in the View Awake event.
	protected override void Awake()
	{
		base.Awake();
	}

	// Override this method to execute code in the View Start event.
	protected override void Start()
	{
		base.Start();

		popupViewAppear();
	}






	// Override this method to not have your View automatically registered to the Signal this method references.
	protected override void OnRegister()
	{
		base.OnRegister();
		commonIdButtonSignal.AddListener(ProcessButtonClicks);
	}

	// Override this method to not have your View automatically unregistered from the Signal your References reference.
	protected override void OnUnRegister()
	{
		commonIdButtonSignal.RemoveListener(ProcessButtonClicks);
		base.OnUnRegister();
	}



	void popupViewAppear()
	{
		StartCoroutine (showAppear ());
	}

	public void popupViewDisAppear()
	{
		StartCoroutine (showDisAppear ());
	}

	/// <summary>
	/// Same character and bubble entry as the photo popup, without blocking clicks.
	/// </summary>
	IEnumerator showAppear()
	{
		LeanTween.moveLocalY (mCharacter, 95f, 0.2f);

		yield return new WaitForSeconds (0.2f);

		LeanTween.moveLocalX (mTalk, 40f, 0.2f);
		LeanTween.scale (mTalk, Vector3.one, 0.2f);

		yield return new WaitForSeconds (0.2f);
	}

	IEnumerator showDisAppear()
	{
		// Ignores time scale so the shrink runs even while paused; the modal closes only after it
		// ends.
		LeanTween.scale(gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true);

		yield return new WaitForSecondsRealtime (0.5f);

		GetComponent<AppModalView> ().Close ();
	}





	/// <summary>
	/// Registered so the popup listens on the shared button signal; no button IDs are handled yet.
	/// </summary>
	void ProcessButtonClicks(GameButtonID pTargetId)
	{
	}
}
