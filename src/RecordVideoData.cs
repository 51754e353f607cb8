/*
 * Holds one recorded show: report-page details, preview counts, crew look, scene and animation
 * choices, effect data and the picked song. Every list starts empty except crewSkinIndex, which
 * starts with five zeros. DebugDatas writes the cloth count and the other lists to the warning
 * log.
 */
using System;
using System.Collections.Generic;
using TabTale;
using UnityEngine;

/// <summary>
/// Record video data.
/// </summary>
public class RecordVideoData
{
	// For Report Page
	public string showName = string.Empty;
	public int showTimesIndex = 0;
	public string avatarImage = "50head/head_1";
	public bool isMy = false;
	public int timeBaseFactor = 60;

	// Creative Preview features
	public int likesNum = 0;
	public int fansNum = 0;

	public string saveTime = string.Empty;

	public int crewIndex = 0;
	public List<string> allCloths = new List<string>();
	/// <summary>
	/// Stored as a comma-separated string of four numbers, "1,1,1,0" by default.
	/// </summary>
	public string hairColor = "1,1,1,0";
	public List<string> allMakeupTools = new List<string>();

	/// <summary>
	/// Starts with five entries, so indices 0 to 4 can be read before anything is assigned.
	/// </summary>
	public List<int> crewSkinIndex = new List<int>() { 0, 0, 0, 0, 0 };
	public List<int> rolesPosIndex = new List<int>();
	public List<string> sceneModels = new List<string>();
	public List<int> animOrderIndex = new List<int>();
	public List<string> danceEffectData = new List<string>();
	public string preViewTexturePath = string.Empty;
    public List<string> morphData = new List<string>();
    public List<int> cheerAudioList = new List<int>();

	public bool isNew = true;

	public MusicSongInfo pickedSongInfo = new MusicSongInfo();
	public bool isPickedSong = false;

	public RecordVideoData()
	{
	}

	public void DebugDatas()
	{
		Debug.LogWarning("allCloths " + allCloths.Count);
		Debug.LogWarning("sceneModels " + sceneModels);
		Debug.LogWarning("animOrderIndex " + animOrderIndex);
		Debug.LogWarning("danceEffectData " + danceEffectData);
	}
}
