using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The dress entry button of the main scene: it greys out once the guide sends the player on to
/// the dance scene instead.
/// </summary>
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
