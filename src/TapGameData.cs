/*
 * Holds tap-game timing values; the only constructor sets all three, replacing the field defaults.
 */
using UnityEngine;

/// <summary>
/// Tap game data.
/// </summary>
public class TapGameData
{
	public float animTime = 3.0f;
	public float apperaInterval = 0.2f;
	public int doubleBtnRate = 1;

	public TapGameData (float animtime, float interval, int rate)
	{
		this.animTime = animtime;
		this.apperaInterval = interval;
		this.doubleBtnRate = rate;
	}
}
