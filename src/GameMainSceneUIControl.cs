using System.Collections;
using UnityEngine;

// The main scene's UI: the activity menu, the parts hidden in the tutorial and the finger tip.
public class GameMainSceneUIControl : MonoBehaviour
{
	public GameObject[] tutorialHideObjs;
	public RectTransform activityMenu;
	public Vector3 menuShowPos;
	public Vector3 menuHidePos;
	public RectTransform fingerTip;

	public void HideUIInTutorial()
	{
		foreach (GameObject go in tutorialHideObjs)
		{
			go.SetActive(false);
		}
	}

	// With pTap the finger keeps tapping until it is hidden.
	public void ShowFingerTip(Vector2 pPos, bool pTap = false)
	{
		LeanTween.cancel(fingerTip.gameObject);
		fingerTip.gameObject.SetActive(true);
		fingerTip.localPosition = pPos;
		fingerTip.localScale = Vector3.one;
		if (pTap)
		{
			LeanTween.scale(fingerTip.gameObject, Vector3.one * 0.8f, 0.4f).setLoopPingPong();
		}
	}

	public void HideFingetTip()
	{
		LeanTween.cancel(fingerTip.gameObject);
		fingerTip.gameObject.SetActive(false);
	}

	public IEnumerator CharacterShow(float pTime, System.Action pFinished)
	{
		activityMenu.gameObject.SetActive(true);
		LeanTween.moveLocal(activityMenu.gameObject, menuShowPos, pTime);
		yield return new WaitForSeconds(pTime);
		pFinished();
	}

	public IEnumerator CharacterHide(float pTime, System.Action pFinished)
	{
		LeanTween.moveLocal(activityMenu.gameObject, menuHidePos, pTime);
		yield return new WaitForSeconds(pTime);
		activityMenu.gameObject.SetActive(false);
		pFinished();
	}
}
