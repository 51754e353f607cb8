/*
 * While this object is enabled, plays its Animation and the injection sound one second after every
 * ClinicPlayAniSignal, whatever the item id. The listener is tied to OnEnable and OnDisable, and
 * disabling also stops a pending delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;

public class GameClinicPlayTargetAnimation : GameView {

    [Inject]
    public ClinicPlayAniSignal mClinicPlayAniSignal { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    void PlayingAnimaion(GameClinicItemId itemid)
    {
        StartCoroutine("DelayPlay");
    }

    IEnumerator DelayPlay()
    {
        yield return new WaitForSeconds(1f);

		soundManager.PlaySound(CustomSoundMapping.Map.Injection, SoundLayer.Main, false);
        GetComponent<Animation>().Play();
    }

	void OnEnable()
    {
        mClinicPlayAniSignal.AddListener(PlayingAnimaion);
    }

	void OnDisable()
    {
		StopCoroutine("DelayPlay");
        mClinicPlayAniSignal.RemoveListener(PlayingAnimaion);
    }
}
