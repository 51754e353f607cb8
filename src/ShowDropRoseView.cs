/*
 * While the rose signal carries 1, spawns a random rose prefab every 0.1 to 0.5 s and sends each
 * one along a random spline from near this object to a point in front of it. Any other value stops
 * spawning. The object's box colliders are on only while the signal is 1. Each path's points are
 * kept in recordVecs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using TabTale;

public class ShowDropRoseView  :  GameView{
	public GameObject[] rosePrefabs;
	private bool isEffectShow = false;

	//测试用的
	private List<List<Vector3>> recordVecs = null;
	public float factor = 100f;

	[Inject]
	public GameData gameData { get; set; }

	protected override void OnRegister(){
		base.OnRegister ();
		gameData.showEffectRoseSingal.AddListener (ShowRoseEffectEvent);
		recordVecs = new List<List<Vector3>> ();
	}

	protected override void OnUnRegister ()
    {
		gameData.showEffectRoseSingal.RemoveListener (ShowRoseEffectEvent);
		base.OnUnRegister ();
	}

	private void ShowRoseEffectEvent(int pShow){
		// Ignores the signal while the grandparent is inactive, so the colliders and the flag keep
		// their state.
		if (!transform.parent.parent.gameObject.activeSelf)
			return;
		foreach (BoxCollider pBox in GetComponents<BoxCollider>()) {
			pBox.enabled = pShow == 1;
		}
		if (pShow == 1) {
            // Each value of 1 starts another loop. One other value stops all of them, since they
            // share isEffectShow.
            StartCoroutine(StartPlayRoseEffect());
        }else
            isEffectShow = false;
    }
    IEnumerator StartPlayRoseEffect(){
		isEffectShow = true;
		float pTime = 0f;
		while (isEffectShow) {
			//间隔时间
			if (pTime < Time.time) {
				// pTime starts at 0, so the first rose spawns at once, then every 0.1 to 0.5 s.
				pTime = Time.time + UnityEngine.Random.Range (0.1f, 0.5f);
				CreateRose ();
			}

			yield return new WaitForEndOfFrame ();
		}
    }

	void CreateRose(){
		if (rosePrefabs == null || rosePrefabs.Length < 1)
			return;
		GameObject pPrefab = rosePrefabs [UnityEngine.Random.Range (0, rosePrefabs.Length)];
		if (pPrefab == null)
			return;
        GameObject pObj = Instantiate (pPrefab) as GameObject;
		pObj.transform.SetParent (transform);
		pObj.transform.localPosition = Vector3.right * UnityEngine.Random.Range (-1f, 1f);
        // Faces a point on the world up axis at height 1 to 1.8, then adds a random 0 to 180
        // degree turn.
        pObj.transform.LookAt (Vector3.up * UnityEngine.Random.Range (1f, 1.8f));
        pObj.transform.localEulerAngles += Vector3.up * UnityEngine.Random.Range (0, 180f);

        Vector3 pStart = new Vector3 (UnityEngine.Random.Range (-1f, 1f), UnityEngine.Random.Range (0.2f, 1f), UnityEngine.Random.Range (-0.2f, 0f));
		Vector3 pEnd = new Vector3 (UnityEngine.Random.Range (-1.5f, 1.5f), 0, UnityEngine.Random.Range (-4f, -7f));
		List<Vector3> pPositions = new List<Vector3> ();
		pPositions.Add (pStart);
		float pHeightV3 = UnityEngine.Random.Range (1.5f, 2.2f);
        // Both middle points share a random height of 1.5 to 2.2. Their x scales the start-to-end
        // difference, and their z scales the sum by 0.3 and 0.7. E.g. start z -0.1 and end z -5
        // give -1.53 and -3.57.
        pPositions.Add (new Vector3 ((pStart.x - pEnd.x) * 0.7f, pHeightV3, (pStart.z + pEnd.z) * 0.3f));
        pPositions.Add (new Vector3 ((pStart.x - pEnd.x) * 0.3f, pHeightV3, (pStart.z + pEnd.z) * 0.7f));
        pPositions.Add (pEnd);
        pPositions.Add(pEnd);

        if (pPositions.Count < 4)
            return;

		// Every path is added here, so the list grows with each rose until the next registration
		// creates a new one.
		recordVecs.Add (pPositions);

		// Each rose takes a random 1 to 2 s to travel its path.
		LeanTween.moveSplineLocal (pObj, pPositions.ToArray(), UnityEngine.Random.Range (1f, 2f));
	}
}
