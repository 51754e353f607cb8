/*
 * Plays soundName once on Start, wrapped in a single-item list, on the chosen layer with the
 * chosen loop setting.
 */
using UnityEngine;
using System.Collections.Generic;
using TabTale;
public class GameSoundView : TabTale.GameView
{
	public string soundName;
	public bool loop;
	public SoundLayer soundLayer = SoundLayer.Main;
	[Inject]
	public SoundManager soundManager{get;set;}

	private void Start()
	{
		List<string> sounds = new List<string>();
		sounds.Add(soundName);
		soundManager.PlaySound(sounds, soundLayer, loop);
	}
}
