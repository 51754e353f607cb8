/*
 * Blinks this object's Image: shown for showTime seconds, then hidden for showIntervalTime,
 * looping while CanShowGuide is true. Start destroys the object if it has no Image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NextGuideControl : MonoBehaviour {

	[SerializeField]
	private float showTime;
	[SerializeField]
	private float showIntervalTime;
	[SerializeField]
	private bool CanShowGuide = false;
	
    private Image mainImage;

    // Use this for initialization
    void Start () {
	    if( null == mainImage )
        {
            mainImage = GetComponent<Image>();
        }
        if (null == mainImage)
        {
            Destroy(gameObject);
        }
		else
		{
			StartCoroutine (ShowGuide ());
			// The loop only checks this flag after both waits, so setting it just after the
			// coroutine starts keeps the blinking going.
			CanShowGuide = true;
		}
	}

	IEnumerator ShowGuide()
	{
		do {
			mainImage.enabled = true;
			yield return new WaitForSeconds(showTime);
			mainImage.enabled = false;
			yield return new WaitForSeconds(showIntervalTime);
		} while(CanShowGuide);
	}

}
