/*
 * Holds the positions of two dance buttons as four floats, all fixed by the constructor, since the
 * private setters keep them read-only from outside.
 */
using UnityEngine;

public class GYMDanceTwoButtonClickData{

	public GYMDanceTwoButtonClickData(float pButton1PosX, float pButton1PosY, 
	                                     float pButton2PosX, float pButton2PosY){
		Button1PosX = pButton1PosX;
		
		Button1PosY = pButton1PosY;
		
		Button2PosX = pButton2PosX;
		
		Button2PosY = pButton2PosY;
	}
	
	public float Button1PosX {get; private set;}
	
	public float Button1PosY {get; private set;}
	
	public float Button2PosX {get; private set;}
	
	public float Button2PosY {get; private set;}
	
}
