using UnityEngine;

// The skin colour bar under a crew member: the mark of the chosen colour (0..2) is shown.
public class SkinColorBarControl : MonoBehaviour
{
	public GameObject[] selectMarks;

	public void SetColorType(int pColorIndex)
	{
		for (int i = 0; i < selectMarks.Length; i++)
		{
			selectMarks[i].SetActive(i == pColorIndex);
		}
	}
}
