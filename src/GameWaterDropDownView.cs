/*
 * Emits falling water drops once its index is dispatched on HairSalonSetWaterActiveSignal. After
 * 0.5 seconds a loop spawns a Water prefab at a random x around this object, 10 units below it,
 * and tweens it down to y -150 over 0.5 seconds. It then destroys the drop, waits 1 to 4 whole
 * seconds, and repeats for as long as the "salon@drop" object found at registration exists.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Collections;

public class GameWaterDropDownView : GameView {

	public int index;

	public Vector2 RangeX;

	public GameObject targetObj;

	string perfabName = "UIPrefabs/Water";

	GameObject dropObj;

	protected override void OnRegister ()
	{
		base.OnRegister ();
		dropObj=GameObject.Find("salon@drop");
		TallenorSignals.HairSalonSetWaterActiveSignal.AddListener (SetActive);
	}

	protected override void OnUnRegister ()
	{
		
		TallenorSignals.HairSalonSetWaterActiveSignal.RemoveListener (SetActive);
		base.OnUnRegister ();
	}

	/// <summary>
	/// Each matching dispatch starts one more drop loop.
	/// </summary>
	void SetActive(int i){
		if (index == i) {
			
			StartCoroutine ("ToStart");

		}
	}

	IEnumerator ToStart(){
		yield return new WaitForSeconds (0.5f);
		StartCoroutine ("GenerateWater");
	}

	IEnumerator GenerateWater(){//Random generation of drops

		GameObject water = (GameObject)UnityEngine.Object.Instantiate (Resources.Load (perfabName, typeof(GameObject))) as GameObject;
		water.transform.SetParent (this.transform.parent);
		water.transform.localScale = Vector3.one;
		// With localPosition.x 100 and RangeX (-20, 20), the drop's x falls between 80 and 120.
		water.transform.localPosition =new Vector3(UnityEngine.Random.Range(this.transform.localPosition.x+RangeX.x,this.transform.localPosition.x+RangeX.y),
			this.transform.localPosition.y-10,0);
		LeanTween.moveLocal (water,new Vector3(water.transform.localPosition.x,-150,0), 0.5f);

		yield return new WaitForSeconds (0.5f);
		UnityEngine.Object.Destroy (water);

		// The integer overload excludes the upper bound, so the wait is 1, 2, 3 or 4 seconds.
		int time=UnityEngine.Random.Range(1,5);
		yield return new WaitForSeconds (time);
		// A destroyed object compares equal to null in the engine, so destroying "salon@drop" ends
		// the loop.
		if (dropObj == null) {
			yield break;
		}
		StartCoroutine("GenerateWater");
	}
}
