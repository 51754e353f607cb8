/*
 * Holds one dance button's two position coordinates, fixed when the object is constructed.
 */
using UnityEngine;

public class GYMDanceOneButtonClickData {

	public GYMDanceOneButtonClickData(float pButtonPosX, float pButtonPosY) {
		ButtonPosX = pButtonPosX;
		ButtonPosY = pButtonPosY;
	}
	
	public float ButtonPosX {get; private set;}
	
	public float ButtonPosY {get; private set;}
}
