using UnityEngine;

// Two linked rings of the show's tap game, joined by a flash bar; each is tapped on its own.
public class DanceSceneDoubleButton : DanceSceneButton
{
	public Transform mDanceButton1;
	public Transform mDanceButton2;
	public Transform mFlash;
	// The flash sprite's unscaled width.
	public float mFlashWidth = 479f;

	protected override Transform Ring(int i)
	{
		return i == 0 ? mDanceButton1 : mDanceButton2;
	}

	public void setButtonPosition(GYMDanceTwoButtonClickData pButtonData, bool canClick, Vector3 pScoreWorldPos)
	{
		Vector2 pos1 = new Vector2(pButtonData.Button1PosX, pButtonData.Button1PosY);
		Vector2 pos2 = new Vector2(pButtonData.Button2PosX, pButtonData.Button2PosY);
		mDanceButton1.localPosition = new Vector3(pos1.x, pos1.y, mDanceButton1.localPosition.z);
		mDanceButton2.localPosition = new Vector3(pos2.x, pos2.y, mDanceButton2.localPosition.z);
		Vector2 middle = (pos1 + pos2) / 2;
		mFlash.localPosition = new Vector3(middle.x, middle.y, mFlash.localPosition.z);
		mFlash.localEulerAngles = new Vector3(0, 0, Mathf.Atan2(pos2.y - pos1.y, pos2.x - pos1.x) * Mathf.Rad2Deg);
		mFlash.localScale = new Vector3((pos2 - pos1).magnitude / mFlashWidth, mFlash.localScale.y, mFlash.localScale.z);
		SetCanClick(canClick);
	}
}
