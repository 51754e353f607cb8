using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameTheatreSceneManager : MonoBehaviour
{
	public Animation charaterAnimation;
    /// <summary>
    /// Suffixes for clips named "dance_002" and so on. The loop below runs GetClipCount times, so
    /// this array needs at least that many entries.
    /// </summary>
    public String[] sequence = {"02", "07", "10", "11", "12"};
	void Update()
	{
		// GetKeyDown fires only on the frame the key is pressed, so holding the key starts a
		// single coroutine.
		if(Input.GetKeyDown("a"))
		{
            StartCoroutine(PlayCharaterAnimation());
    	}
	}
    
    IEnumerator PlayCharaterAnimation()
    {
        // Plays the clips one after another at 1.1x speed, polling every frame until each one
        // stops.
        for(int i = 0; i < charaterAnimation.GetClipCount(); ++i){
            charaterAnimation.clip = charaterAnimation.GetClip("dance_0" + sequence[i]);
            charaterAnimation.Play();
            charaterAnimation["dance_0" + sequence[i]].speed = 1.1f;
            while(charaterAnimation.isPlaying){
                yield return new WaitForEndOfFrame();     
            }

        }
    }


}
