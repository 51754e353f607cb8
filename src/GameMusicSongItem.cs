/*
 * Shows one song in the popup list and handles taps on it. Assigning SongData fills the title and
 * artist and loads artwork from Resources by the artwork field's file name. A tap on an unselected
 * item starts playback for a subscriber: it registers with the parent popup, loops and plays the
 * song, stores the pick in the game data and dispatches a selection signal. For a non-subscriber
 * it logs an event and opens an external URL instead. Taps on a selected item toggle play and
 * pause.
 */
using System.Collections;
using System.IO;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameMusicSongItem :  GameView, IPointerClickHandler
{
    GameMusicSongData m_SongData;

    [SerializeField] Text m_SongTitle;
    [SerializeField] Text m_SongArtist;
    [SerializeField] RawImage m_SongArtwork;

	[SerializeField] GameObject m_SelectGo;

    WWW m_ArtworkWWW;

	bool m_IsPlaying;
	[SerializeField] Image m_PlayStatusImage;
	[SerializeField] Sprite m_PlayStatusSprite;
	[SerializeField] Sprite m_PauseStatusSprite;

    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        // An item counts as selected only after the popup reports the song ready, so a tap during
        // preparation calls PreparePlay again.
        if (!IsSelected)
        {
            PreparePlay();
        }
        else
        {
	        if (IsPlaying)
	        {
		        IsPlaying = false;
		        musicManager.MusicPause();
	        }
	        else
	        {
		        IsPlaying = true;
		        musicManager.MusicPlay();
	        }
        }
    }

    [Inject]
    public MusicManager musicManager { get; set; }

    public GameMusicSongData SongData
    {
        get
        {
            return m_SongData;
        }

        set
        {
            m_SongData = value;
            // Assigning null clears the field but leaves the previous labels and artwork shown.
            if (m_SongData != null)
            {
                InitBySongData();
            }
        }
    }

    void InitBySongData()
    {
        m_SongTitle.text = SongData.trackName;
        m_SongArtist.text = SongData.artist;

        StartCoroutine(LoadArtwork());
    }

    IEnumerator LoadArtwork()
    {
		// Example: an artwork value of img/cover.png loads songs/cover; the directory and
		// extension are dropped. If no texture is found, the prefab's texture stays.
		var artworkPath = Path.GetFileNameWithoutExtension(m_SongData.artwork);
		var artworkTexture = Resources.Load<Texture2D>("songs/" + artworkPath);

        if (artworkTexture != null)
        {
	        m_SongArtwork.texture = artworkTexture;
        }
	    
	    // The load above is synchronous; this yield only gives the coroutine a body that yields.
	    yield return null;
    }

    public GameMusicPopupView ParentPopupView { get; set; }

    public bool IsSelected
    {
        get
        {
            // Selection lives in the highlight object's active flag, so the prefab's initial state
            // decides whether a new item starts selected.
            return m_SelectGo.activeSelf;
        }

        set
        {
            m_SelectGo.SetActive(value);

            // Selecting shows the pause icon and deselecting shows the play icon, in step with the
            // popup's readiness handling.
            IsPlaying = value;
        }
    }

	public bool IsPlaying
	{
		get
		{
			return m_IsPlaying;
		}
		set
		{
			m_IsPlaying = value;
			// The icon shows the next action: pause while playing, play while stopped.
			m_PlayStatusImage.sprite = m_IsPlaying ? m_PauseStatusSprite : m_PlayStatusSprite;
		}
	}

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    void PreparePlay()
    {
        // If the song has no info for the current country, the tap does nothing and logs nothing.
        MusicSongInfo songInfo = m_SongData.ToSongInfo(GameMusicData.Instance.CountryCode);
        if (songInfo == null)
        {
            return;
        }

        // Subscription is read from the stored status flags rather than queried at tap time.
        if (GameMusicData.Instance.ContainAuthorizationStatusFlag(GameMusicStatusFlags.AppleMusicSubscription))
        {
            ParentPopupView.PrepareSongItem(this);

	        if(!GameMainController.Instance.isGuideOver)
		        pluginManager.LogEvent("First_Time_Flow_UM_Clicked_Song_Subscriber");
	        else
	        {
		        string sceneName = (GameData.Instance.CurSceneID == GameSceneID.Show) ? "Stage_design" : "Dance_design";
		        pluginManager.LogEvent("UM_Clicked_Song_Subscriber", "Scene", sceneName);
	        }
	        
	        // Readiness is not reported by this call; the popup learns of it through its signal.
	        musicManager.MusicSetLoop(true);
            musicManager.MusicPlayBySongInfo(songInfo);

            gameData.havePickedSong = true;
            gameData.pickedSongInfo = songInfo;
            
            gameData.curDanceItemSelectSignal.Dispatch(DanceStep.DesignStage, "opera_stage_music_unSelect");
        }
        else
        {
	        if(!GameMainController.Instance.isGuideOver)
		        pluginManager.LogEvent("First_Time_Flow_UM_Clicked_Song_NonSubscriber");
	        else
	        {
		        string sceneName = (GameData.Instance.CurSceneID == GameSceneID.Show) ? "Stage_design" : "Dance_design";
		        pluginManager.LogEvent("UM_Clicked_Song_NonSubscriber", "Scene", sceneName);
	        }

            Application.OpenURL("music://");
        }
    }
}
