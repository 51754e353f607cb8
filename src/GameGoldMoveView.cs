/*
 * Drives one spawned coin from its idle animation to collection. Update runs a timed sequence of
 * entry animation, then particles and periodic shaking, then an automatic flight. FlyToTarget
 * stops that sequence and tweens the coin toward the object named statesIcon; a click, a drag
 * across the coin or the timeout can call it. When the tween ends, the coin's value is dispatched
 * on GoldFlyToScoreBarFinishSignal and the whole spawned prefab is destroyed. isPlaingAni and the
 * Image's raycastTarget together keep a coin from starting its flight twice.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using strange.extensions.context.api;
using System.Collections.Generic;
using TabTale;

public class GameGoldMoveView : TabTale.GameView, IPointerClickHandler,IDragHandler,IEndDragHandler
{
	[SerializeField]
	private Sprite[] iconSprites;

	public bool isLeft ;

	private float destoryTime = 4;

	public int value ;

	public ParticleSystem starPar;

	public bool isPlaingAni;

	private Camera uiCamera;

	/// <summary>
	/// 0 while the timed sequence in PlayTargetAnimation runs; FlyToTarget sets it to 1, which
	/// stops the sequence.
	/// </summary>
	private int curStatusIndex;

	private bool isPlayDownAudio;

	private float timeRecord;

	private bool playShakePos;

	private int playAnimStepIndex;

	private float shakePosTimeRecord;

	[Inject]
	public GameData mGameData { get; set; }

	[Inject]
	public SoundManager soundManager{get;set;}

	protected override void OnRegister ()
	{
		base.OnRegister ();
		uiCamera = GameObject.Find ("Camera_UI").GetComponent<Camera> ();
		SetIcon ();
	}

	protected override void OnUnRegister ()
	{
		base.OnUnRegister ();
	}

	private void SetIcon()
	{
		// Scenes without a case keep the prefab's sprite, and a null entry leaves it unchanged
		// too.
		switch(mGameData.CurSceneID)
		{
		case GameSceneID.Dress:
			if(iconSprites[0] != null)
			{
				GetComponent<Image>().sprite = iconSprites[0];
			}
			break;
		case GameSceneID.HairSalon:
			if(iconSprites[1] != null)
			{
				GetComponent<Image>().sprite = iconSprites[1];
			}
			break;
		case GameSceneID.Clinic:
			if(iconSprites[2] != null)
			{
				GetComponent<Image>().sprite = iconSprites[2];
			}
			break;
		case GameSceneID.Spa:
			if(iconSprites[3] != null)
			{
				GetComponent<Image>().sprite = iconSprites[3];
			}
			break;
		case GameSceneID.MakeUp:
			if(iconSprites[4] != null)
			{
				GetComponent<Image>().sprite = iconSprites[4];
			}
			break;
		}
		GetComponent<Image> ().SetNativeSize ();
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		FlyToTarget ();
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Blocks dress dragging while a swipe collects coins; OnEndDrag and GoldDestorySelf turn
		// it back on.
		mGameData.dressCanDrag = false;
        //if UI is too much eventData's gameobject can't find anything
        List<GameGoldMoveView> ojs = GoldGetComponents<GameGoldMoveView>(uiCamera, eventData.position);
        // Every coin under the pointer that is not already flying is collected, so one swipe can
        // gather several.
        foreach (GameGoldMoveView item in ojs)
        {
            if(!item.isPlaingAni)
            {
                item.FlyToTarget();
            }
        }
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		mGameData.dressCanDrag = true;
	}

	private void Update()
	{
		if (!isPlayDownAudio) {
			// Plays the landing sound once, when the coin comes within 10 units of local y = 120;
			// FlyToTarget also sets the flag, so the sound cannot play after collection.
			if (Mathf.Abs (transform.localPosition.y - 120f) < 10f) {
				isPlayDownAudio = true;
				soundManager.PlaySound(CustomSoundMapping.Map.GoldDown,SoundLayer.Main,false);
			}
		}
		switch(curStatusIndex)
		{
		case 0:
			// timeRecord starts at 0, so step 0 runs on the first frame; each step then sets the
			// time at which the next one fires.
			if(timeRecord < Time.time)
			{
				PlayTargetAnimation();
			}
			break;
		case 1:

			break;
		}
		PlayShakePosition ();
	}

	private void PlayTargetAnimation()
	{
		switch(playAnimStepIndex) 
		{
		case 0:
			// Step 0 plays GoldMove and waits 2.7 s; step 1 starts particles and shaking and waits
			// destoryTime (4 s); step 2 flies the coin away by itself; step 3 has no case, which
			// ends the sequence.
			timeRecord = Time.time + 2.7f;
			GetComponent<Animation> ().Play ("GoldMove");
			playAnimStepIndex = 1;
			break;
		case 1:
			starPar.Play();
			playShakePos = true;
			playAnimStepIndex = 2;
			timeRecord = Time.time + destoryTime;
			// The int overload of Random.Range excludes its maximum, so each wait between shakes
			// is 2 or 3 whole seconds.
			shakePosTimeRecord = Time.time + UnityEngine.Random.Range(2,4);
			break;
		case 2:
			FlyToTarget();
			playAnimStepIndex = 3;
			break;
		}
	}

	private void PlayShakePosition()
	{
		if(playShakePos && shakePosTimeRecord < Time.time)
		{
			shakePosTimeRecord = Time.time + UnityEngine.Random.Range(2,4);
			GetComponent<Animation> ().Play ("GoldPunch");
		}
	}

	public void FlyToTarget()
	{
		curStatusIndex = 1;
		isPlayDownAudio = true;
		playShakePos = false;
		GetComponent<Animation> ().Stop ();
		// A coin already in flight has raycastTarget off and isPlaingAni set, so repeated clicks
		// or drags return here.
		if (!GetComponent<Image> ().raycastTarget || isPlaingAni) {
			return;
		}
		StartToTarget ();
	}

	private void StartToTarget()
	{
		GetComponent<Image> ().raycastTarget = false;
		isPlaingAni = true;
		if (GameObject.Find ("statesIcon") != null) {
			// Temporary object under the same parent, placed at the world position of statesIcon,
			// so its localPosition gives the target in the coin's own coordinate space.
			GameObject go = new GameObject ();
			go.transform.parent = transform.parent;
			go.transform.position = GameObject.Find ("statesIcon").transform.position;
			Vector3[] vectors = new Vector3[4];
			vectors[0] = transform.localPosition;
			vectors[3] = go.transform.localPosition;
			// Both middle control points sit at the midpoint, so the four-point path runs in a
			// straight line over 0.8 s.
			vectors[1] = new Vector3((transform.localPosition.x + go.transform.localPosition.x)/2,(transform.localPosition.y + go.transform.localPosition.y)/2,0);
			vectors[2] = vectors[1];
			Hashtable hashtable = new Hashtable ();
			hashtable.Add ("path", vectors);

			LeanTween.moveLocal (transform.gameObject, vectors, 0.8f).setOnComplete (GoldDestorySelf);
		}
	}

	private void GoldDestorySelf()
	{
		mGameData.dressCanDrag = true;
		TallenorSignals.GoldFlyToScoreBarFinishSignal.Dispatch (value);
		soundManager.PlaySound (CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
		// Destroys the parent, which is the spawned prefab root whose Gold child carries this
		// component.
		Destroy (transform.parent.gameObject);
	}

	/// <summary>
	/// Pop's main: from screen -> scene colliders get components
	/// </summary>
	/// <param name="camera">game main camera</param>
	/// <param name="ScreenPos">raycast.hitpoit</param> 
	/// <typeparam name="T">what component?</typeparam>
	public static List<T> GoldGetComponents<T>(Camera camera, Vector3 ScreenPos) where T : MonoBehaviour
	{
		// Casts up to 1000 units through all 3D colliders under the screen point and returns the T
		// found on or below each hit, in hit order; hits without a T are skipped.
		Ray ray = camera.ScreenPointToRay(ScreenPos);
		RaycastHit[] hits1 = Physics.RaycastAll(ray, 1000f);
		List<RaycastHit> hits = new List<RaycastHit>(hits1);
		List<T> ojs = new List<T>();
		foreach (var hit in hits)
		{
			T oj = hit.transform.GetComponentInChildren<T>();
			if (oj != null)
			{
				ojs.Add(oj);
			}
		}
		return ojs;
	}
}
