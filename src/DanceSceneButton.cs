/*
 * Runs one or more timed rings of the tap game. Start sizes the tapped flags to mButtonObjs and
 * sends each button's pointer-down to ButtonDown. A tap scores perfect or hit from the ring
 * background's scale, plays the matching effect and dispatches GameData signals. onButtonShowEnd
 * scores every untapped ring a miss. The object destroys itself one second after its last tap or
 * after the show ends. Subclasses override Ring so that each button reads its own ring.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TabTale;

// A timed ring of the show's tap game: perfect while the shrinking ring is at 0.3..0.7, a miss if never tapped.
public class DanceSceneButton : GameView
{
	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	public GameObject[] mButtonObjs;
	public GameObject[] mScorePerfect;
	public GameObject[] mScoreHit;
	public GameObject[] mScoreMiss;

	protected bool[] tapped;
	protected bool mIsCanClick;

	protected override void Start()
	{
		base.Start();
		tapped = new bool[mButtonObjs.Length];
		foreach (GameObject button in mButtonObjs)
		{
			EventTriggerListener.Get(button).onDown = ButtonDown;
		}
	}

	public void SetAnimSpeed(float speed)
	{
		Animation anim = GetComponent<Animation>();
		anim[anim.clip.name].speed = speed;
	}

	public void SetButtonPosition(GYMDanceOneButtonClickData pButtonData, bool canClick, Vector3 pScoreWorldPos)
	{
		transform.localPosition = new Vector3(pButtonData.ButtonPosX, pButtonData.ButtonPosY, transform.localPosition.z);
		SetCanClick(canClick);
	}

	protected void SetCanClick(bool canClick)
	{
		mIsCanClick = canClick;
		foreach (GameObject button in mButtonObjs)
		{
			button.GetComponent<CanvasGroup>().blocksRaycasts = canClick;
		}
	}

	void ButtonDown(GameObject pObj)
	{
		int i = System.Array.IndexOf(mButtonObjs, pObj);
		// Ignores taps while clicking is off, on objects that are not buttons, and repeat taps on
		// the same button.
		if (!mIsCanClick || i < 0 || tapped[i])
		{
			return;
		}
		tapped[i] = true;
		pObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
		soundManager.PlaySound(CustomSoundMapping.Map.GymButtonClick, SoundLayer.Main, false);
		float ring = Ring(i).Find("Image - Button - BG").localScale.x;
		// The bounds are exclusive: a scale of 0.5 is perfect, while 0.3, 0.7 or 0.9 counts only
		// as a hit.
		bool perfect = ring > 0.3f && ring < 0.7f;
		ShowEffect(perfect ? mScorePerfect[i] : mScoreHit[i], Ring(i));
		ShowEffectButtonView effectButton = GetComponent<ShowEffectButtonView>();
		gameData.mShowSceneMiniGameClickSignal.Dispatch(effectButton == null ? string.Empty : effectButton.effectName);
		if (perfect)
		{
			gameData.mClickPerfectSignal.Dispatch();
		}
		// IndexOf finds no false only once every button has been tapped.
		if (System.Array.IndexOf(tapped, false) < 0)
		{
			StartCoroutine(DestroyLater());
		}
	}

	// Animation event at the end of the show.
	void onButtonShowEnd()
	{
		for (int i = 0; i < tapped.Length; i++)
		{
			// Misses count only while clicking is enabled; a ring shown as unclickable ends with
			// no effect and no miss signal.
			if (mIsCanClick && !tapped[i])
			{
				tapped[i] = true;
				ShowEffect(mScoreMiss[i], Ring(i));
				gameData.mShowMissSignal.Dispatch();
			}
		}
		StartCoroutine(DestroyLater());
	}

	// The ring of the i-th button, which holds its shrinking "Image - Button - BG".
	protected virtual Transform Ring(int i)
	{
		// The base class has a single ring, this object itself.
		return transform;
	}

	void ShowEffect(GameObject pEffect, Transform pRing)
	{
		// Hides every image of the ring before the score effect plays over it.
		foreach (Image image in pRing.GetComponentsInChildren<Image>())
		{
			image.enabled = false;
		}
		pEffect.SetActive(true);
		pEffect.GetComponent<Animation>().Play();
	}

	IEnumerator DestroyLater()
	{
		yield return new WaitForSeconds(1f);
		Destroy(gameObject);
	}
}
