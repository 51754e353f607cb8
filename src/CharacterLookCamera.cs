using UnityEngine;

public class CharacterLookCamera : MonoBehaviour {
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
        // Turns this object toward the main camera every frame.
        this.transform.LookAt(UnityEngine.Camera.main.transform.localPosition);
	}
}
