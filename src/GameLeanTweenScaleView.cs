/*
 * Scales this object's RectTransform with LeanTween while it is enabled, in the same way as the
 * alpha view. Each cycle resets to initScale and tweens to targetScale over time seconds, back
 * again when isPingPong is set, and restarts when isLoop is set. delay applies only before the
 * first cycle.
 */
using UnityEngine;
using System.Collections;

public class GameLeanTweenScaleView : MonoBehaviour 
{
	public Vector3 initScale;
	public Vector3 targetScale;
	public float time;
	public LeanTweenType mLeanTweenType;
	public bool isLoop;
	public float delay;
	public bool isPingPong;

	private bool isPlay;

	void OnEnable()
	{
		if (!isPlay) {
			isPlay=true;
			StartCoroutine("ChangeScale");
		}
	}

	void OnDisable()
	{
		isPlay = false;
		StopCoroutine("ChangeScale");

	}

	IEnumerator ChangeScale()
	{
		if(delay!=0)
		{
			yield return new WaitForSeconds(delay);
			delay = 0;
		}
		transform.localScale = initScale;

		LeanTween.scale(GetComponent<RectTransform>(),targetScale,time).setEase(mLeanTweenType);
		yield return new WaitForSeconds(time);
		if(isPingPong)
		{
			LeanTween.scale(GetComponent<RectTransform>(),initScale,time).setEase(mLeanTweenType);
			yield return new WaitForSeconds(time);
		}

		if(isLoop){
			StartCoroutine("ChangeScale");
		}
	}

}
