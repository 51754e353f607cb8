/*
 * Drives the character in the gym jump game alongside the rhythm buttons. LaunchGame shows the
 * countdown, waits its length, starts the jump animation and opens button creation through
 * gameData.isCanCreateGymBtn. Each GymMissSignal counts a miss. From the third miss on, Update
 * waits for the jumping loop to near its end, then EndGame plays a drop, pauses and restarts with
 * the misses cleared. TerminateGame stops any drop in progress and plays the win animation.
 */
using System.Collections;
using TabTale;
using UnityEngine;

public class GYMJumpGame : GameView
{
    [HideInInspector]
    public Animator charaterAnimator;

    [Inject]
    public GamePlayerDressController dressController { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }


    private bool isGaming;
    protected bool willShowFail;

    protected int missCount;

    private Coroutine endGameRoutine;

    protected override void OnRegister()
    {
        base.OnRegister();
        TallenorSignals.GymMissSignal.AddListener(OnMissHandler);
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
        TallenorSignals.GymMissSignal.RemoveListener(OnMissHandler);
    }

    public void LaunchGame()
    {
        missCount = 0;
        StartCoroutine(OnBuildGame());
    }

    public void TerminateGame()
    {
        StartCoroutine(OverGame());
    }

    public GameObject countDown;

    IEnumerator OnBuildGame()
    {
        countDown.SetActive(true);
        GYMCountDownView v = countDown.GetComponent<GYMCountDownView>();
        // Waits the countdown's own totalTime, so the jump starts as the countdown hides itself.
        yield return new WaitForSeconds(v.totalTime);

        charaterAnimator.Play("gym_jump_start");

        StartCoroutine(StartGame());
    }

    IEnumerator StartGame()
    {
        isGaming = true;
        gameData.isCanCreateGymBtn = true;
        yield return new WaitForEndOfFrame();
    }

    IEnumerator EndGame()
    {
        // Clearing isGaming at once keeps Update from starting EndGame again on the following
        // frames.
        isGaming = false;

        gameData.isCanCreateGymBtn = false;
        charaterAnimator.Play("gym_jump_drop");
        // The drop sound plays 1.1 s into the drop, then play resumes 2.1 s later.
        yield return new WaitForSeconds(1.1f);
        soundManager.PlaySound(CustomSoundMapping.Map.GymPlayDrop, SoundLayer.Main, false);
        yield return new WaitForSeconds(2.1f);

        missCount = 0;
        willShowFail = false;

        StartCoroutine(StartGame());
    }

    IEnumerator OverGame()
    {
        StopCoroutine(StartGame());
        if (endGameRoutine != null)
        {
            StopCoroutine(endGameRoutine);
            endGameRoutine = null;
        }
        gameData.isCanCreateGymBtn = false;
        isGaming = false;
        charaterAnimator.Play("gym_jump_win");
        yield return new WaitForEndOfFrame();
        charaterAnimator = null;
    }

    void OnMissHandler()
    {
        missCount++;
        // The third miss sets the fail flag. Later misses keep it set until EndGame clears the
        // count.
        if (missCount >= 3)
        {
            willShowFail = true;
        }
    }

    void Update()
    {
        if (isGaming && willShowFail)
        {
            AnimatorStateInfo state = charaterAnimator.GetCurrentAnimatorStateInfo(0);

            // Waits until the jumping loop is in its last 2%, so the drop starts at a loop
            // boundary. Repeat keeps only the fraction of normalizedTime, which grows past 1 in
            // looped playback.
            if (state.IsName("gym_jump_ing") && Mathf.Repeat(state.normalizedTime, 1.0f) > 0.98f)
            {
                endGameRoutine = StartCoroutine(EndGame());
            }
        }
    }
}
