using UnityEngine;
using TabTale;

// The dance music: the player's picked song, else the stage music model's AudioSource.
public class GameMusicControl : GameView
{
	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public MusicManager musicManager { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public GameMainController mainController { get; set; }

	bool pickedSongStopped;

	// The plugin that plays the device's songs runs on iOS only.
	public bool MusicPluginIsAvailable
	{
		get { return Application.platform == RuntimePlatform.IPhonePlayer; }
	}

	bool PickedSongAvailable
	{
		get { return gameData.havePickedSong && gameData.pickedSongInfo != null; }
	}

	AudioSource StageMusic
	{
		get
		{
			GameObject model = string.IsNullOrEmpty(gameData.currMusicModelName) ? null : GameObject.Find(gameData.currMusicModelName);
			return model == null ? null : model.GetComponentInChildren<AudioSource>();
		}
	}

	// Plays the music the dance was recorded with.
	public void PlayRecordMusic()
	{
		if (PickedSongAvailable && !soundManager.IsLayerMuted(SoundLayer.Music))
		{
			musicManager.MusicSetLoop(true);
			musicManager.MusicPlayBySongInfo(gameData.pickedSongInfo);
			pickedSongStopped = false;
			return;
		}
		PlayAnimBgMusic();
	}

	public void PlayAnimBgMusic()
	{
		if (soundManager.IsLayerMuted(SoundLayer.Music))
		{
			return;
		}
		if (PickedSongAvailable)
		{
			musicManager.MusicPlay();
			pickedSongStopped = false;
			return;
		}
		AudioSource music = StageMusic;
		if (music != null)
		{
			music.volume = 1;
			music.time = 0;
			music.Play();
		}
	}

	// Pauses the Main layer's sounds too; a stopped picked song is not restarted by unpausing.
	public void PauseAnimBgMusic(bool pPause)
	{
		if (pPause)
		{
			soundManager.PauseSoundLayer(SoundLayer.Main);
		}
		else
		{
			soundManager.UnPauseSoundLayer(SoundLayer.Main);
		}
		if (soundManager.IsLayerMuted(SoundLayer.Music))
		{
			return;
		}
		if (PickedSongAvailable)
		{
			if (pPause)
			{
				musicManager.MusicPause();
			}
			else if (!pickedSongStopped)
			{
				musicManager.MusicPlay();
			}
			return;
		}
		AudioSource music = StageMusic;
		if (music == null)
		{
			return;
		}
		if (pPause)
		{
			music.Pause();
		}
		else
		{
			music.Play();
		}
	}

	// Without pAtOnce the stage music fades out over one second; a picked song stops at once.
	public void StopAnimBgMusic(bool pAtOnce)
	{
		mainController.StopSound();
		if (soundManager.IsLayerMuted(SoundLayer.Music))
		{
			return;
		}
		if (PickedSongAvailable)
		{
			musicManager.MusicStop();
			pickedSongStopped = true;
		}
		else if (pAtOnce)
		{
			ChangeAudioVolume(0);
		}
		else
		{
			LeanTween.value(gameObject, 1f, 0, 1f).setOnUpdate(ChangeAudioVolume);
		}
	}

	// Sets the stage music's volume; at 0 it stops.
	public void ChangeAudioVolume(float pVolume)
	{
		AudioSource music = StageMusic;
		if (music == null)
		{
			return;
		}
		music.volume = pVolume;
		if (pVolume == 0)
		{
			music.Stop();
		}
	}
}
