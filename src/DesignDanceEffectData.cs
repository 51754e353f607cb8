/*
 * Plain field record for a dance effect: two transforms, target index, image, animation index and
 * an advanced flag.
 */
using UnityEngine;

public class DesignDanceEffectData
{
	public Transform fromTrans;
	public Transform toTrans;
	public int targetIndex;
	public Texture2D targetImage;
	public int targetAnimIndex;
	public bool isAdvanced;
}
