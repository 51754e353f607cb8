/*
 * Plays this object's AudioSource when it is enabled and stops it when it is disabled. Both steps
 * are skipped while the sound manager's Music layer is muted or when no AudioSource exists.
 */
using System;
using strange.extensions.mediation.impl;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class GamePlayParticleSoundView : TabTale.GameView
{
	[Inject]
	public TabTale.SoundManager soundManager{get;set;}

	void OnEnable()
	{
		PlaySoundEffect(true);
	}

	void OnDisable()
	{
		PlaySoundEffect(false);
	}

	private void PlaySoundEffect(bool pStart)
	{
			if (soundManager.IsLayerMuted(TabTale.SoundLayer.Music)) return;
		
		if (GetComponent<AudioSource>() == null) return;
		if (pStart)
		{
			GetComponent<AudioSource>().Play();
		}
		else
		{
			GetComponent<AudioSource>().Stop();
		}
	}
}
