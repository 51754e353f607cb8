using UnityEngine;
using UnityEngine.UI;

// The star bar: filled by the share of stars won, with a mark lit for each.
public class ProgressBarControl : MonoBehaviour
{
	public Image fillImage;
	public GameObject[] starMarks;

	public void updateStatus(int pCurStar, int pMaxStar)
	{
		fillImage.fillAmount = pMaxStar > 0 ? Mathf.Clamp01((float)pCurStar / pMaxStar) : 0;
		for (int i = 0; i < starMarks.Length; i++)
		{
			starMarks[i].SetActive(i < pCurStar);
		}
	}
}
