using UnityEngine;

// A full-screen mask that catches every touch while it is shown.
public class ScreenMaskControl : MonoBehaviour
{
	public bool IsMaskPresent
	{
		get { return gameObject.activeSelf; }
	}

	public void SetTouchEnable(bool enable)
	{
		gameObject.SetActive(!enable);
	}
}
