using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using TabTale;

/// <summary>
/// The songs offered for the player's dances, as the list of a JSON array of GameMusicSongData,
/// the player's country and what the music checks found.
/// </summary>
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

	/// <summary>
	/// Asks the music plugin (pRequest) on the next frame; an answer that is not valid is
	/// replaced by pFallback. A valid one sets pFlag and is handed on, else pFlag is cleared and
	/// pFailed is handed on; pFinished learns which.
	/// </summary>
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

/// <summary>
/// One song of the list; countryIds holds its catalogue id in each country that offers it.
/// </summary>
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

	/// <summary>
	/// The song as the music plugin plays it in that country; null where it is not offered.
	/// </summary>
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
