using UnityEngine;
using UnityEngine.UI;

// The main scene's dress entry button; it greys out while the guide points to the dance.
public class SceneEnterBtnControl : MonoBehaviour
{
	public bool delayShowDance;
	public Image[] buttonImages;
	public Color guideOnColor = Color.gray;

	public void UpdateButtonColor()
	{
		foreach (Image image in buttonImages)
		{
			image.color = delayShowDance ? guideOnColor : Color.white;
		}
	}
}
