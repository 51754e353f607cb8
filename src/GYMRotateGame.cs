/*
 * Drives the rotate stage on the character animator shared by the scene. LaunchGame plays the
 * start clip and opens button spawning, and misses from the shared miss signal are counted. After
 * three misses, Update waits for the start clip to reach the end of a loop, then plays a drop,
 * pauses and restarts the round. TerminateGame cancels a pending drop, closes spawning and plays
 * the win clip. The gameData.isCanCreateGymBtn flag it toggles is what the scene's spawn loop
 * checks before creating buttons.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.UI;

public class GYMRotateGame : GameView {

	[Inject]
	public GamePlayerDressController dressController { get; set; }

	[Inject]
	public GameData gameData { get; set;}

	[Inject]
	public SoundManager soundManager { get; set;}

	protected bool willShowFail;
	protected int missCount;

	[HideInInspector]
	public Animator charaterAnimator;

	private bool isGaming;

	private Coroutine endGameRoutine;


	protected override void OnRegister() {
		base.OnRegister ();
		TallenorSignals.GymMissSignal.AddListener(OnMissHandler);
	}

	protected override void OnUnRegister() {
		base.OnUnRegister ();
		TallenorSignals.GymMissSignal.RemoveListener(OnMissHandler);
	}

	public void LaunchGame() {
		StartCoroutine(OnBuildGame());
	}

	public void TerminateGame() {
		StartCoroutine(OverGame());
	}
		
	IEnumerator OnBuildGame() {
		yield return new WaitForEndOfFrame();
		charaterAnimator.Play("gym_rotate_start");
		StartCoroutine(StartGame());
	}

	IEnumerator StartGame() {
		missCount = 0;
		isGaming = true;
		gameData.isCanCreateGymBtn = true;
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// isGaming is cleared before the first yield, so Update cannot start a second EndGame on the
	/// following frame.
	/// </summary>
	IEnumerator EndGame() {
		isGaming = false;
		gameData.isCanCreateGymBtn = false;
		charaterAnimator.Play("gym_rotate_drop");
		yield return new WaitForSeconds(1.1f);
		soundManager.PlaySound(CustomSoundMapping.Map.GymPlayDrop, SoundLayer.Main, false);
		yield return new WaitForSeconds(2.23f);
		missCount = 0;
		willShowFail = false;
		StartCoroutine(StartGame());
	}

	IEnumerator OverGame() {
		StopCoroutine(StartGame());
		if(endGameRoutine != null) {
			StopCoroutine(endGameRoutine);
			endGameRoutine = null;
		}
		gameData.isCanCreateGymBtn = false;
		isGaming = false;
		charaterAnimator.Play("gym_rotate_win");
		yield return new WaitForEndOfFrame();
		charaterAnimator = null;
	}

	void OnMissHandler() {
		if(!isGaming) return;
		missCount += 1;
		// The third miss in a round arms the fail, and missCount goes back to 0 only when a round
		// starts again.
		if(missCount >= 3) willShowFail = true;
	}

	void Update () {
		if(isGaming && willShowFail) {
			AnimatorStateInfo stateinfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
			Debug.LogError(Mathf.Repeat(stateinfo.normalizedTime, 1.0f));
			if(stateinfo.IsName("gym_rotate_start") && Mathf.Repeat(stateinfo.normalizedTime, 1.0f) > 0.98f) {
				endGameRoutine = StartCoroutine(EndGame());
			}
		}

	}

}
