/*
 * Shows a random face by picking one of the first three sprites when the object starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTShowRandomFace : MonoBehaviour {
    public Sprite[] sprites; 
	void Start () {
	    // The integer Random.Range excludes its upper bound, so the index is 0, 1 or 2, and
	    // sprites needs at least three entries.
	    int tSpriteIndex = Random.Range(0,3);
        GetComponent<Image>().sprite = sprites[tSpriteIndex];
	}
}
