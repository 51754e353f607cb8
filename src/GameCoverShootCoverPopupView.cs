/*
 * Runs the cover-selection popup. Start plays an intro that raises the three cover backgrounds,
 * then the character and speech bubble. selectCoverShoot closes the modal and dispatches
 * CoverShootSelectCoverSignal. IsCanClick is false during both, and CoverView reads it to ignore
 * clicks.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using TabTale;
using strange.extensions.signal.impl;

public class CoverShootSelectCoverSignal : Signal{}

public class GameCoverShootCoverPopupView : GameView
{
	public GameObject mCoverBG1;
	public GameObject mCoverBG2;
	public GameObject mCoverBG3;
	public GameObject mCharacter;
	public GameObject mTalk;

	/// <summary>
	/// Public so CoverView can read it; cleared for the 1.6 seconds of the intro
	/// (0.2+0.2+0.8+0.2+0.2) and the 1-second close delay.
	/// </summary>
	public bool IsCanClick = true;

	[Inject]
	public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }
	
	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public CoverShootSelectCoverSignal coverShootSelectCoverSignal { get; set; }

	protected override void Awake()
	{
		base.Awake();
	}
	
	protected override void Start()
	{
		base.Start();
		popupViewAppear ();
	}
	
	protected override void OnRegister()
	{
		base.OnRegister();
		commonIdButtonSignal.AddListener (ProcessButtonClicks);
	}
	
	protected override void OnUnRegister()
	{
		commonIdButtonSignal.RemoveListener (ProcessButtonClicks);
		base.OnUnRegister();
	}

	private void popupViewAppear()
	{
		StartCoroutine (showAppear ());
	}

	private IEnumerator showAppear()
	{
		IsCanClick = false;
		// Backgrounds start 0.2 seconds apart in the order 1, 3, 2; the 0.8-second wait lets the
		// last one's 0.8-second tween finish before the character moves.
		LeanTween.moveLocalY(mCoverBG1,50f,0.8f).setEase(LeanTweenType.easeOutBack);
		yield return new WaitForSeconds(0.2f);
		LeanTween.moveLocalY(mCoverBG3,50f,0.8f).setEase(LeanTweenType.easeOutBack);
		yield return new WaitForSeconds(0.2f);
		LeanTween.moveLocalY(mCoverBG2,50f,0.8f).setEase(LeanTweenType.easeOutBack);
		yield return new WaitForSeconds(0.8f);
		LeanTween.moveLocalY(mCharacter,95f,0.2f);
		yield return new WaitForSeconds(0.2f);
		LeanTween.moveLocalX(mTalk,40f,0.2f);
		LeanTween.scale(mTalk, Vector3.one, 0.2f);
		yield return new WaitForSeconds(0.2f);
		IsCanClick = true;
	}

	public void popupViewDisAppear()
	{
		StartCoroutine (showDisAppear());
	}
	
	private IEnumerator showDisAppear()
	{
		// Shrinks the whole popup to nothing before the AppModalView on this object closes it.
		LeanTween.scale(this.gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true);
		yield return new WaitForSeconds(0.5f);
		GetComponent<AppModalView>().Close();
	}

	public void selectCoverShoot()
	{
		StartCoroutine (ShowEffectClosePopup());
	}

	private IEnumerator ShowEffectClosePopup()
	{
		IsCanClick = false;
		yield return new WaitForSeconds(1.0f);
		GetComponent<AppModalView>().Close();
		coverShootSelectCoverSignal.Dispatch ();
		IsCanClick = true;
	}

	private void ProcessButtonClicks(GameButtonID pTargetId)
	{
	}

}
