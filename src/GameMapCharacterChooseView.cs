/*
 * Sets this object's Image to the head sprite whose roleType matches the current role in GameData.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
[System.Serializable]
public class RoleHeadData
{
	public GameCharacterTypes roleType;
	public Sprite sprite;
}
public class GameMapCharacterChooseView : TabTale.GameView
{
	public RoleHeadData[] roleDatas;
	private Image roleImage;
	[Inject]
	public GameData gameData{get;set;}

	protected override void Start ()
	{
		base.Start ();
		roleImage = transform.GetComponent<Image>();
		if(roleImage != null)
		{
			// The loop does not stop at a match, so the last matching entry wins. With no match
			// the sprite is left unchanged.
			for (int i = 0; i < roleDatas.Length; i++) {
				if(roleDatas[i].roleType == gameData.curRole)
				{
					roleImage.overrideSprite = roleDatas[i].sprite;
				}
			}
		}
	}

}
