/*
 * Runs a balance minigame on the injected character animator, counting misses reported by
 * GymMissSignal while play is active. After three misses, Update waits for the animator to reach
 * "gym_balance_ing", plays the drop sequence and restarts play. TerminateGame ends play with the
 * win animation. The animator must be assigned before LaunchGame, and TerminateGame clears it
 * again.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using strange.extensions.signal.impl;

/// <summary>
/// 平衡游戏是按照ui上拖拽
/// </summary>
public class GYMBalanceGame : GameView
{
	#region judge flag
	/// <summary>
	/// Set by the third miss and cleared only when EndGame restarts play, so Update keeps checking
	/// it until the animator reaches the balancing state.
	/// </summary>
	protected bool willShowFail = false;
	protected int missCount = 0;
	#endregion

	#region public field
	[HideInInspector]
	public Animator charaterAnimator = null;
	#endregion

	#region Injection service
	[Inject]
	public GamePlayerDressController dressController { get; set; }
	
	[Inject]
	public GameData gameData { get; set; }
	
	[Inject]
	public SoundManager soundManager { get; set; }
	#endregion

	#region game state
	bool isGaming = false;
	Coroutine endGameRoutine = null;
	#endregion

	#region strange method
	protected override void OnRegister()
	{
		base.OnRegister();
	}
	
	protected override void OnUnRegister()
	{
		base.OnUnRegister();
		TallenorSignals.GymMissSignal.RemoveListener(OnMissHandler);
	}
	#endregion

	#region exposure method
	public void LaunchGame()
	{
		StartCoroutine(OnBuildGame());
		// The listener is removed only in OnUnRegister.
		TallenorSignals.GymMissSignal.AddListener(OnMissHandler);
	}

	public void TerminateGame()
	{
		StartCoroutine(OverGame());
	}
	#endregion

	#region internal method
	private IEnumerator OnBuildGame()
	{
		yield return new WaitForEndOfFrame();

		//开始动画
		charaterAnimator.Play("gym_balance_start");

		StartCoroutine(StartGame());
	}

	IEnumerator StartGame()
	{
		missCount = 0;
		isGaming = true;
		// Turns on the game data flag that allows gym buttons to be created; EndGame and OverGame
		// turn it off.
		gameData.isCanCreateGymBtn = true;
		yield return new WaitForEndOfFrame();
	}
	
	IEnumerator EndGame()
	{
		// Clearing this before the first yield stops Update from starting a second EndGame on the
		// next frame, even while the animator is still balancing.
		isGaming = false;
		gameData.isCanCreateGymBtn = false;

		charaterAnimator.Play("gym_balance_drop");
		yield return new WaitForSeconds(2.1f);
		soundManager.PlaySound(CustomSoundMapping.Map.GymPlayDrop, SoundLayer.Main);
		//过一段时间才掉落
		yield return new WaitForSeconds(0.5f + 0.8f + 0.567f + 0.6f);

		//重新开始
		missCount = 0;
		willShowFail = false;
		StartCoroutine(StartGame());
	}
	
	IEnumerator OverGame()
	{
		// A pending EndGame is stopped through its stored handle so it cannot restart play.
		StopCoroutine(StartGame());
		if (endGameRoutine != null) StopCoroutine(endGameRoutine);
		gameData.isCanCreateGymBtn = false;
		isGaming = false;
		charaterAnimator.Play("gym_balance_win");
		
		yield return new WaitForEndOfFrame();
		
		charaterAnimator = null;
	}
	#endregion


	#region  MissHandler

	void OnMissHandler()
	{
		// Misses that arrive during the drop or after the win are ignored.
		if (!isGaming)
		{
			return;
		}

		missCount ++;

		if (missCount >= 3)
		{
			//如果拖拽次数已经达到3次的话 将允许显示掉落动画
			willShowFail = true;
		}
	}

	#endregion

	void Update()
	{
		if (isGaming && willShowFail)
		{
			if (charaterAnimator.GetCurrentAnimatorStateInfo(0).IsName("gym_balance_ing"))
			{
				// The handle is kept so OverGame can stop a drop in progress.
				endGameRoutine = StartCoroutine(EndGame());
			}
		}
	}
}
