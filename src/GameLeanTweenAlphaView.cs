/*
 * Fades this object's UI Image alpha with LeanTween in repeating cycles while the object is
 * enabled. Each ChangeAlpha cycle sets alpha to initAlpha and keeps the colour. It tweens to
 * targetAlpha over time seconds, tweens back when IsPingPang is set, and restarts itself by name
 * when isLoop is set.
 */
using UnityEngine;
using System.Collections;

public class GameLeanTweenAlphaView : MonoBehaviour 
{
	public float initAlpha;
	public float targetAlpha;
	public float time;
	public LeanTweenType mLeanTweenType;
	public float delay;

	private bool isPlay;

	public bool IsPingPang = false;
	public bool isLoop = true;
	
	void OnEnable()
	{
		// isPlay stops a second enable from stacking another coroutine, and OnDisable clears it
		// again.
		if (!isPlay) {
			isPlay =true;
			StartCoroutine("ChangeAlpha");
		}
	}
	
	
	void OnDisable()
	{
		isPlay = false;
		StopCoroutine("ChangeAlpha");
		
	}
	
	IEnumerator ChangeAlpha()
	{
		// delay is zeroed after its first wait, so only the first cycle ever waits.
		if(delay!=0)
		{
			yield return new WaitForSeconds(delay);
			delay = 0;
		}
		GetComponent<UnityEngine.UI.Image>().color = new Color(GetComponent<UnityEngine.UI.Image>().color.r,GetComponent<UnityEngine.UI.Image>().color.g,GetComponent<UnityEngine.UI.Image>().color.b,initAlpha);
		
		LeanTween.alpha(GetComponent<RectTransform>(),targetAlpha,time).setEase(mLeanTweenType);
		yield return new WaitForSeconds(time);
		if(IsPingPang)
		{
			LeanTween.alpha(GetComponent<RectTransform>(),initAlpha,time).setEase(mLeanTweenType);
			yield return new WaitForSeconds(time);
		}
		if(isLoop){
			StartCoroutine("ChangeAlpha");
		}
	}
}
