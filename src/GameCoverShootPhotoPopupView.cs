/*
 * Runs a photo-pick popup with three PhotoView slots. Start calls popupViewAppear, which slides
 * the photos, the character and the speech bubble in and reveals the OK button. IsCanClick stays
 * false during that sequence, and PhotoView reads it to block selection. BtnSelectShotOKClick, or
 * Countdown reaching zero, runs showSelectShotEffects. That flies the unselected photos off,
 * spotlights the photo matching gameData.CurSelectPhotoIndex and shows the Save and Done buttons.
 * The save button comes back through the shared button signal to ProcessButtonClicks.
 * popupViewDisAppear shrinks the popup and then closes its AppModalView.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using UnityEngine.UI;
using TabTale;

public class GameCoverShootPhotoPopupView : GameView
{

	/// <summary>
	/// Starting value in seconds for Countdown.
	/// </summary>
	static int TimeCount = 30;

	[Inject]
	public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }


	public PhotoView mPhotoView1;

	public PhotoView mPhotoView2;

	public PhotoView mPhotoView3;

	public GameObject mCharacter;

	public GameObject mPeopleTalk;

	public GameObject mBtnOk;

	public GameObject mBtnSave;

	public GameObject mBtnDone;


	public Text mClockText;



	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public PhotoAlbumSaveImageSignal photoAlbumSaveImageSignal { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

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

	/// <summary>
	/// Read by PhotoView.PhotoClicked. It is false from the start of showAppear until its last
	/// step, and from the start of showSelectShotEffects onward, because nothing in this class sets
	/// it back to true.
	/// </summary>
	public bool IsCanClick = true;


	/// <summary>
	/// Counts down once per scaled-time second. With TimeCount 30 the label reads "00:30", then
	/// "00:29" through "00:00". The D2 format pads single digits, for example 5 becomes "00:05". At
	/// zero it runs the same reveal as the OK button.
	/// </summary>
	IEnumerator Countdown()
	{
		int time = TimeCount;
		mClockText.text = "00:" + time.ToString ();

		while (time > 0)
		{
			yield return new WaitForSeconds (1.0f);
			time--;
			mClockText.text = string.Format ("00:{0:D2}", ( time ));
		}

		if (time == 0) {
			StartCoroutine (showSelectShotEffects ());
		}


	}



	// Override this method to not have your View automatically registered to the Signal this method references.
	protected override void OnRegister()
	{
		base.OnRegister();
		// The signal carries every button ID, so ProcessButtonClicks filters by ID. OnUnRegister
		// removes the same delegate before calling base.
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

	/// <summary>
	/// Photo tweens start at 0, 0.2 and 0.4 s and each lasts 0.8 s. The 0.8 s wait lets all three
	/// settle by about 1.2 s. The character then rises, the bubble and OK button pop in at 1.4 s,
	/// and clicks are re-enabled at 1.6 s.
	/// </summary>
	IEnumerator showAppear()
	{
		IsCanClick = false;

		LeanTween.moveLocalY (mPhotoView1.gameObject, 50f, 0.8f).setEase (LeanTweenType.easeOutBack);

		yield return new WaitForSeconds (0.2f);

		LeanTween.moveLocalY (mPhotoView2.gameObject, 100f, 0.8f).setEase (LeanTweenType.easeOutBack);

		yield return new WaitForSeconds (0.2f);

		LeanTween.moveLocalY (mPhotoView3.gameObject, 50f, 0.8f).setEase (LeanTweenType.easeOutBack);


		yield return new WaitForSeconds (0.8f);

		LeanTween.moveLocalY (mCharacter, 95f, 0.2f);

		yield return new WaitForSeconds (0.2f);

		LeanTween.moveLocalX (mPeopleTalk, 40f, 0.2f);
		LeanTween.scale (mPeopleTalk, Vector3.one, 0.2f);
		mBtnOk.SetActive (true);
		mBtnOk.transform.localScale = Vector3.zero;
		LeanTween.scale(mBtnOk, Vector3.one, 0.2f);

		yield return new WaitForSeconds (0.2f);

		IsCanClick = true;

	}




	public void popupViewDisAppear()
	{
		StartCoroutine (showDisAppear ());
	}

	IEnumerator showDisAppear()
	{
		// The scale tween ignores time scale, but the 0.5 s wait that follows runs on scaled time
		// before the modal is closed.
		LeanTween.scale(gameObject, Vector3.zero, 0.5f).setIgnoreTimeScale(true);

		yield return new WaitForSeconds (0.5f);

		GetComponent<AppModalView> ().Close ();
	}





	public void BtnSelectShotOKClick()
	{
		// Halts a Countdown coroutine that was started by name, so the timer cannot trigger the
		// reveal a second time after the button does.
		StopCoroutine ("Countdown");
		StartCoroutine (showSelectShotEffects ());
	}


	IEnumerator showSelectShotEffects()
	{
		IsCanClick = false;

		LeanTween.moveLocalX (mPeopleTalk, -300f, 0.2f);
		LeanTween.scale (mPeopleTalk, Vector3.zero, 0.2f);

		mBtnOk.SetActive (false);

		// Each photo that is not the current selection flies up to y 768. Each one adds a 0.2 s
		// stagger, so with one of the three selected the total wait is 0.4 s.
		if(mPhotoView1.mPhotoIndex != gameData.CurSelectPhotoIndex)
		{
			LeanTween.moveLocalY (mPhotoView1.gameObject, 768f, 0.5f);
			yield return new WaitForSeconds (0.2f);
		}

		if(mPhotoView2.mPhotoIndex != gameData.CurSelectPhotoIndex)
		{
			LeanTween.moveLocalY (mPhotoView2.gameObject, 768f, 0.5f);
			yield return new WaitForSeconds (0.2f);
		}

		if(mPhotoView3.mPhotoIndex != gameData.CurSelectPhotoIndex)
		{
			LeanTween.moveLocalY (mPhotoView3.gameObject, 768f, 0.5f);
			yield return new WaitForSeconds (0.2f);
		}


		// Picks one of four localization keys at random for the bubble text.
		string[] tLan = new string[]{ "txt_message_9.1", "txt_message_9.2", "txt_message_9.3", "txt_message_9.4"};
		mPeopleTalk.GetComponentInChildren<Text>().text = GameLocalization.Get(tLan.GetRandomItem());

		LeanTween.moveLocalX (mPeopleTalk, 40f, 0.2f);
		LeanTween.scale (mPeopleTalk, Vector3.one, 0.2f);

		// Defaults to photo 1. If CurSelectPhotoIndex matches none of the three photos, no photo
		// is enlarged, but particles still play on photo 1.
		GameObject tObj = mPhotoView1.gameObject;
		if (gameData.CurSelectPhotoIndex == mPhotoView1.mPhotoIndex) {
			tObj = mPhotoView1.gameObject;
			LeanTween.moveLocal (mPhotoView1.gameObject, new Vector3 (0f, 80f, 0f), 0.5f);
			LeanTween.scale (mPhotoView1.gameObject, Vector3.one * 1.2f, 0.5f);
			LeanTween.rotateLocal (mPhotoView1.gameObject, new Vector3(0f, 0f, -5f), 0.5f);
		} else if (gameData.CurSelectPhotoIndex == mPhotoView2.mPhotoIndex) {
			tObj = mPhotoView2.gameObject;
			LeanTween.moveLocal (mPhotoView2.gameObject, new Vector3 (0f, 80f, 0f), 0.5f);
			LeanTween.scale (mPhotoView2.gameObject, Vector3.one * 1.2f, 0.5f);
			LeanTween.rotateLocal (mPhotoView2.gameObject, new Vector3(0f, 0f, -5f), 0.5f);
		} else if (gameData.CurSelectPhotoIndex == mPhotoView3.mPhotoIndex) {
			tObj = mPhotoView3.gameObject;
			LeanTween.moveLocal (mPhotoView3.gameObject, new Vector3 (0f, 80f, 0f), 0.5f);
			LeanTween.scale (mPhotoView3.gameObject, Vector3.one * 1.2f, 0.5f);
			LeanTween.rotateLocal (mPhotoView3.gameObject, new Vector3(0f, 0f, -5f), 0.5f);
		}

		yield return new WaitForSeconds (0.5f);
		// Runs after the 0.5 s enlarge, scale and tilt tween has finished.
		tObj.GetComponentInChildren<ParticleSystem> ().Play ();
		soundManager.PlaySound (CustomSoundMapping.Map.CoverShootSelectCover, SoundLayer.Main, false);

		mBtnSave.SetActive (true);
		mBtnSave.transform.localScale = Vector3.zero;
		LeanTween.scale(mBtnSave, Vector3.one, 0.2f);

		mBtnDone.SetActive (true);
		mBtnDone.transform.localScale = Vector3.zero;
		LeanTween.scale(mBtnDone, Vector3.one, 0.2f);
	}






	void ProcessButtonClicks(GameButtonID pTargetId)
	{
		switch (pTargetId)
		{

		// Sends the current photo's path to whoever handles album saving. Other button IDs are
		// ignored here.
		case GameButtonID.CoverShoot_SavePhoto:
			photoAlbumSaveImageSignal.Dispatch (gameData.getCurPhotoPath ());
			break;

		}
	}
}
