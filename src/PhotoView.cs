/*
 * Shows one photo slot and keeps its look in step with GameData's selected photo. Start and
 * selectPhotoChange apply the same rule: the selected slot gets the select background, and when
 * IsCanSacle is set it is scaled to 1.1 and moved under mSelectPhotoPanel; other slots get the
 * normal background, 0.9 scale and mNormalPhotoPanel. PhotoClicked writes CurSelectPhotoIndex, but
 * only while the linked popup allows clicks. photoSpriteChange shows a newly supplied picture with
 * a fly-in effect.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using UnityEngine.UI;
using TabTale;

public class PhotoView : GameView
{

	[Inject]
	public GameData mData { get; set; }

	[Inject]
	public SelectPhotoChangeSignal mSelectPhotoChangeSingnal{ get; set; }

	[Inject]
	public PhotoSpriteChangeSingnal mPhotoSpriteChangeSingnal{ get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	public Sprite mBGSpr_Normal;

	public Sprite mBGSpr_Select;


	public PhotoIndex mPhotoIndex;

	public Image mPhotoContent;

	/// <summary>
	/// When false, selection changes only swap the background sprite, leaving scale and parent
	/// unchanged.
	/// </summary>
	public bool IsCanSacle =false;

	public Transform mNormalPhotoPanel;
	public Transform mSelectPhotoPanel;

	private int mInitIndex;

	// Override this method to execute code in the View Awake event.
	protected override void Awake()
	{
		base.Awake();
	}

	// Override this method to execute code in the View Start event.
	protected override void Start()
	{
		base.Start();

		mInitIndex = transform.GetSiblingIndex ();

		if (mPhotoIndex == mData.CurSelectPhotoIndex) {
			gameObject.GetComponent<Image> ().sprite = mBGSpr_Select;
			if (IsCanSacle) {
				LeanTween.scale (gameObject, Vector3.one * 1.1f, 0.2f);
				transform.parent = mSelectPhotoPanel;
			}
		} else {
			gameObject.GetComponent<Image> ().sprite = mBGSpr_Normal;
			if (IsCanSacle) {
				LeanTween.scale (gameObject, Vector3.one * 0.9f, 0.2f);
				transform.parent = mNormalPhotoPanel;
			}
		}

		// Without a stored sprite the content image is hidden, so empty slots show only their
		// background.
		if (mData.getPhotoSprite (mPhotoIndex) != null) {
			mPhotoContent.gameObject.SetActive (true);
			mPhotoContent.sprite = mData.getPhotoSprite (mPhotoIndex);
		} else {
			mPhotoContent.sprite = null;
			mPhotoContent.gameObject.SetActive (false);
		}
	}

	// Override this method to not have your View automatically registered to the Signal this method references.
	protected override void OnRegister()
	{
		base.OnRegister();
		mSelectPhotoChangeSingnal.AddListener (selectPhotoChange);
		mPhotoSpriteChangeSingnal.AddListener (photoSpriteChange);
	}

	// Override this method to not have your View automatically unregistered from the Signal your References reference.
	protected override void OnUnRegister()
	{
		mSelectPhotoChangeSingnal.RemoveListener (selectPhotoChange);
		mPhotoSpriteChangeSingnal.RemoveListener (photoSpriteChange);
		base.OnUnRegister();
	}

	void selectPhotoChange(PhotoIndex pSelectPhotoIndex)
	{
		if (mPhotoIndex == pSelectPhotoIndex) {
			gameObject.GetComponent<Image> ().sprite = mBGSpr_Select;
			if (IsCanSacle) {
				LeanTween.scale (gameObject, Vector3.one * 1.1f, 0.2f);
				transform.parent = mSelectPhotoPanel;
			}
		} else {
			gameObject.GetComponent<Image> ().sprite = mBGSpr_Normal;
			if (IsCanSacle) {
				LeanTween.scale (gameObject, Vector3.one * 0.9f, 0.2f);
				transform.parent = mNormalPhotoPanel;
			}
		}
	}

	public GameCoverShootPhotoPopupView mPopupView;
	public Camera UICamera;
	public void PhotoClicked()
	{
		// Slots without a popup reference ignore clicks, and so do slots whose popup is still
		// animating, meaning IsCanClick is false.
		if (mPopupView == null)
		{return;}

		if (!mPopupView.IsCanClick) {
			return;
		}

		mData.CurSelectPhotoIndex = mPhotoIndex;
	}




	/// <summary>
	/// The signal reaches every PhotoView, so only the slot whose index matches reacts.
	/// </summary>
	void photoSpriteChange(PhotoIndex pPhotoIndex, Sprite tSpr)
	{
		if (pPhotoIndex == mPhotoIndex) {

			Debug.LogWarning (gameObject.name);

			mPhotoContent.gameObject.SetActive (true);
			mPhotoContent.sprite = tSpr;


			StartCoroutine (showEffect ());

		}
	}


	/// <summary>
	/// Starts the picture at screen center at 3x scale, pulses it to 4x and back over 0.6 s, then
	/// sends it home to scale 1 in 0.5 s. During that return it makes two 0.25 s Z rotations, to
	/// 180 and then 360. The particles and sound fire once it has landed.
	/// </summary>
	IEnumerator showEffect()
	{
		Vector3 tCurPos = mPhotoContent.transform.position;
		// Needs UICamera assigned to turn the screen center into a world position.
		Vector3 tPos = UICamera.ScreenToWorldPoint (new Vector2 (Screen.width/2, Screen.height/2));
		mPhotoContent.transform.position = tPos;
		mPhotoContent.transform.localScale = Vector3.one * 3f;

		LeanTween.scale (mPhotoContent.gameObject, Vector3.one * 4f, 0.3f);

		yield return new WaitForSeconds (0.3f);

		LeanTween.scale (mPhotoContent.gameObject, Vector3.one * 3f, 0.3f);

		yield return new WaitForSeconds (0.3f);

		LeanTween.move (mPhotoContent.gameObject, tCurPos, 0.5f);
		LeanTween.scale (mPhotoContent.gameObject, Vector3.one, 0.5f);
		LeanTween.rotateZ (mPhotoContent.gameObject, 180f, 0.25f);

		yield return new WaitForSeconds (0.25f);

		LeanTween.rotateZ (mPhotoContent.gameObject, 360f, 0.25f);

		yield return new WaitForSeconds (0.25f);

		GetComponentInChildren<ParticleSystem> ().Play ();
		soundManager.PlaySound (CustomSoundMapping.Map.CoverShootSelectCover, SoundLayer.Main, false);
	}
}
