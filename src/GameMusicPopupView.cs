/*
 * Builds the popup's song list and tracks which song is chosen. On Start it hides both notices. If
 * NoInternet or NoAppleMusic is set, it shows the matching notice, greys out the service button
 * and logs an offline event. Otherwise it logs an online event and runs a coroutine that fetches
 * the store country code, then adds one grid item per song offered in that country. A tapped item
 * registers itself through PrepareSongItem. When the injected prepared-to-play signal reports
 * success, that item is marked selected and the close button turns into an OK button, once per
 * popup.
 */
using System.Collections.Generic;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameMusicPopupView : GameView
{
	[SerializeField] GameObject m_SongItemPrefab;

	[SerializeField] GridLayoutGroup m_SongGrid;
	/// <summary>
	/// Count of items added so far. The grid's height is set to this many cell heights, which fits
	/// a single column of cells.
	/// </summary>
	int m_SongCount;

	[SerializeField] GameView m_AppleMusicButton;
	[SerializeField] Sprite m_AppleMusicGraySprite;

	[SerializeField] GameObject m_NoInternetGo;
	[SerializeField] GameObject m_NoAppleMusicGo;
	bool m_NoInternet;
	bool m_NoAppleMusic;

	/// <summary>
	/// The item last passed to PrepareSongItem. It is only marked selected after playback is
	/// reported ready.
	/// </summary>
	GameMusicSongItem m_CurrSongItem;

	[SerializeField] GameObject closeButtonGo;
	[SerializeField] Sprite closeButtonOkSprite;
	[SerializeField] GameObject closeButtonOkEffect;
	
	/// <summary>
	/// Guards SwitchCloseButtonToOK so the shrink, sprite swap and effect run at most once per
	/// popup.
	/// </summary>
	bool buttonIsOK = false;

	[SerializeField] string m_DefaultSongDataAssetPath = "songs/apple_music_default_song_list";

	protected override void Start()
	{
		base.Start();

	    // Both calls read ListIsAvailable once, so NoInternet and NoAppleMusic must be set before
	    // Start runs to have any effect.
	    InitStatus();
		InitCountrySongList();
	}

	protected override void AddListeners ()
	{
	    base.AddListeners();

		songIsPreparedToPlaySignal.AddListener(OnSongIsPreparedToPlay);

	}

	protected override void RemoveListeners ()
	{
		songIsPreparedToPlaySignal.RemoveListener(OnSongIsPreparedToPlay);

	    base.RemoveListeners();
	}

	void InitSongList()
	{
        // With no list loaded yet, the bundled text asset is used. If that asset is missing,
        // nothing is loaded here.
        if (!GameMusicData.Instance.HasSongList)
        {
            TextAsset defaultSongDataAsset = Resources.Load<TextAsset>(m_DefaultSongDataAssetPath);
            if (defaultSongDataAsset != null)
            {
                GameMusicData.Instance.InitSongList(defaultSongDataAsset.text);
            }
        }

        string countryCode = GameMusicData.Instance.CountryCode;

        List<GameMusicSongData> songDataList = GameMusicData.Instance.SongList;
        foreach (GameMusicSongData songData in songDataList)
        {
	        // Songs not offered in the current country code are skipped, so the item count can be
	        // lower than the list length.
	        if (!songData.isAvaliableInCountry(countryCode))
	        {
		        continue;
	        }
		
            AddSongItem(songData);
        }
	}

	void AddSongItem(GameMusicSongData songData)
	{
		RectTransform gridRectTransform = (RectTransform)m_SongGrid.transform;
		GameObject songItemGo = Instantiate(m_SongItemPrefab);
		
		GameMusicSongItem songItem = songItemGo.GetComponent<GameMusicSongItem>();
		songItem.SongData = songData;
		songItem.ParentPopupView = this;
		// Passing false keeps the prefab's local layout values instead of its world position, so
		// the grid lays it out.
		songItem.transform.SetParent(gridRectTransform, false);

		m_SongCount += 1;
		// Example: with a cell height of 200, adding the third item makes the grid 600 tall.
		gridRectTransform.SetHeight(m_SongGrid.cellSize.y*m_SongCount);
	}

    [Inject]
    public NetworkCheck networkCheck { get; set; }

    [Inject]
    public MusicManager musicManager { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    public bool NoInternet
    {
        get { return m_NoInternet; }
        set { m_NoInternet = value; }
    }

    public bool NoAppleMusic
    {
        get { return m_NoAppleMusic; }
        set { m_NoAppleMusic = value; }
    }
    public bool ListIsAvailable
    {
        get
        {
            // True only when both flags are false.
            return (!(NoInternet || NoAppleMusic));
        }
    }

    void InitStatus()
    {
        m_NoInternetGo.SetActive(false);
        m_NoAppleMusicGo.SetActive(false);

        if (!ListIsAvailable)
        {
            if (NoInternet)
            {
                m_NoInternetGo.SetActive(true);
            }
            else
            {
                m_NoAppleMusicGo.SetActive(true);
            }

            DisableAppleMusicButton();

		    if(!GameMainController.Instance.isGuideOver)
			    pluginManager.LogEvent("First_Time_Flow_UM_Song_list_offline");
		    else
		    {
			    string sceneName = (GameData.Instance.CurSceneID == GameSceneID.Show) ? "Stage_design" : "Dance_design";
			    pluginManager.LogEvent("UM_Song_list_offline", "Scene", sceneName);
		    }
        }
	    else
	    {
			if(!GameMainController.Instance.isGuideOver)
				pluginManager.LogEvent("First_Time_Flow_UM_Song_list_online");
			else
			{
				string sceneName = (GameData.Instance.CurSceneID == GameSceneID.Show) ? "Stage_design" : "Dance_design";
				pluginManager.LogEvent("UM_Song_list_online", "Scene", sceneName);
			}
	    }
    }
    /// <summary>
    /// Turns off the button component and swaps the Image on the same object to the grey sprite,
    /// resized to that sprite's native size.
    /// </summary>
    void DisableAppleMusicButton()
    {
        m_AppleMusicButton.enabled = false;
        Image spriteImage = m_AppleMusicButton.GetComponent<Image>();
	    spriteImage.sprite = m_AppleMusicGraySprite;
		spriteImage.SetNativeSize();
    }

    void InitCountrySongList()
    {
        if (!ListIsAvailable)
        {
            return;
        }

        // The result check accepts any non-empty string, and the setter only overwrites the stored
        // code with a non-empty value. The final callback builds the list only on success, so a
        // failed query leaves the grid empty.
        StartCoroutine(GameMusicData.Instance.CheckMusicStatus<string>(
                GameMusicStatusFlags.AppleMusicCountryCode,
                musicManager.MusicGetTheCountryCode,
                (string result) => string.IsNullOrEmpty(result) == false,
                "US",
                string.Empty,
                (string code) =>
                {
	                if (!string.IsNullOrEmpty(code))
	                {
		                GameMusicData.Instance.CountryCode = code;
	                }
                },

                (bool success) =>
                {
                    if (success)
                    {
                        InitSongList();
                        // A song's tap previews it only for a subscriber.
                        StartCoroutine(GameMusicData.Instance.CheckMusicStatus<bool>(GameMusicStatusFlags.AppleMusicSubscription,
                            musicManager.MusicCheckAppleMusicSubscription, (bool subscribed) => subscribed, false, false,
                            (bool subscribed) => { }, (bool subscribed) => { }));
                    }
                }
             )
        );
    }

	/// <summary>
	/// Deselecting the previous item also resets its play icon, through IsSelected setting
	/// IsPlaying. The new item is only remembered here; it is selected in OnSongIsPreparedToPlay.
	/// </summary>
	public void PrepareSongItem(GameMusicSongItem songItem)
	{
		if (m_CurrSongItem != null)
		{
			m_CurrSongItem.IsSelected = false;
		}

		m_CurrSongItem = songItem;
	}

	void SelectCurrSongItem()
	{
		if (m_CurrSongItem != null)
		{
			m_CurrSongItem.IsSelected = true;
		}
	}

	[Inject]
	public MusicSongIsPreparedToPlaySignal songIsPreparedToPlaySignal{ get; set; }

	/// <summary>
	/// A failed preparation leaves the pending item unselected and the close button unchanged.
	/// </summary>
	void OnSongIsPreparedToPlay(bool success)
	{
		if (success)
		{
			SelectCurrSongItem();
			SwitchCloseButtonToOK();
			
		}
	}

	void SwitchCloseButtonToOK() {
		
		if (buttonIsOK)
			return;
		
		buttonIsOK = true;
		// Any running tween on the button is cancelled first so it can't fight the shrink.
		LeanTween.cancel(closeButtonGo);
		// Shrinks to zero over 0.3 s. Only when hidden does it swap the sprite and spawn the
		// effect at the button's position, then it springs back to full size over 1 s with an
		// elastic ease.
		LeanTween.scale(closeButtonGo, Vector3.zero, 0.3f).onComplete = () => {
			Image img = closeButtonGo.GetComponentInChildren<Image>();
			img.sprite = closeButtonOkSprite;

			GameObject effect = Instantiate(closeButtonOkEffect);
			effect.layer = closeButtonGo.layer;
			effect.transform.localScale = Vector3.one;
			effect.transform.position = closeButtonGo.transform.position;
			
			LeanTween.scale(closeButtonGo, Vector3.one, 1.0f).setEase(LeanTweenType.easeOutElastic);
		};
	}
}
