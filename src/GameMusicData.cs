using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TabTale;

// The songs offered for the dances, the player's country and what the music checks found.
public class GameMusicData
{
	static GameMusicData instance;
	public static GameMusicData Instance
	{
		get { return instance ?? (instance = new GameMusicData()); }
	}

	public string CountryCode = "US";
	public List<GameMusicSongData> SongList = new List<GameMusicSongData>();
	GameMusicStatusFlags statusFlags;

	public bool HasSongList
	{
		get { return SongList.Count > 0; }
	}

	public void InitSongList(string pJson)
	{
		SongList = string.IsNullOrEmpty(pJson) ? new List<GameMusicSongData>() : JsonMapper.ToObject<List<GameMusicSongData>>(pJson);
	}

	public bool ContainAuthorizationStatusFlag(GameMusicStatusFlags pFlag)
	{
		return (statusFlags & pFlag) == pFlag;
	}

	// Asks the plugin next frame; a valid answer (or pFallback) sets pFlag, else pFailed is handed on.
	public IEnumerator CheckMusicStatus<T>(GameMusicStatusFlags pFlag, Func<T> pRequest, Func<T, bool> pIsValid, T pFallback, T pFailed, Action<T> pResult, Action<bool> pFinished)
	{
		yield return null;
		T answer = pRequest();
		if (!pIsValid(answer))
		{
			answer = pFallback;
		}
		bool success = pIsValid(answer);
		statusFlags = success ? statusFlags | pFlag : statusFlags & ~pFlag;
		pResult(success ? answer : pFailed);
		pFinished(success);
	}
}

// One song of the list; countryIds holds its catalogue id in each country that offers it.
public class GameMusicSongData
{
	public string trackName = string.Empty;
	public string artist = string.Empty;
	public string artwork = string.Empty;
	public Dictionary<string, string> countryIds = new Dictionary<string, string>();

	public bool isAvaliableInCountry(string pCountryCode)
	{
		return pCountryCode != null && countryIds.ContainsKey(pCountryCode);
	}

	// The song as the music plugin plays it in that country; null where it is not offered.
	public MusicSongInfo ToSongInfo(string pCountryCode)
	{
		if (!isAvaliableInCountry(pCountryCode))
		{
			return null;
		}
		MusicSongInfo info = new MusicSongInfo();
		info.songId = countryIds[pCountryCode];
		info.title = trackName;
		info.artist = artist;
		info.IsSongFromAppleMusic = true;
		return info;
	}
}
