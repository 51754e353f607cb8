using UnityEngine;

/// <summary>
/// 金色粒子
/// </summary>
public class GameGoldParticle : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
}
