/*
 * When the clinic play-animation signal carries the Stethoscope id, plays the heartbeat sequence.
 * The stethoscope moves in, then a wave image fills three times with one heart popping in near the
 * end of each fill, and finally the stethoscope moves back. The signal listener is added on
 * register and removed on unregister, and unregister also stops the coroutine by name.
 */
using UnityEngine;
using TabTale;
using System.Collections;
using UnityEngine.UI;

public class GameClinicHeartBeatEffectView : GameView {
	[Inject]
	public ClinicPlayAniSignal mClinicPlayAniSignal { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    public GameObject heartBeatParentObj;
	public Image waveImg;
	public GameObject[] hearts;
	public float speed;

	protected override void OnRegister()
	{
		base.OnRegister();
        mClinicPlayAniSignal.AddListener(StartPlaying);
	}

	protected override void OnUnRegister()
	{
		// The string form matters because StopCoroutine(string) only stops coroutines that were
		// started with the string overload, as StartPlaying does.
		StopCoroutine("PlayToolEffect");
        mClinicPlayAniSignal.RemoveListener(StartPlaying);
		base.OnUnRegister();
	}

    void StartPlaying(GameClinicItemId itemID)
    {
        if (itemID == GameClinicItemId.Stethoscope)
        {
            StartCoroutine("PlayToolEffect");
        }
    }

	public IEnumerator PlayToolEffect()
	{
		heartBeatParentObj.GetComponentInChildren<Animation> ().Play ("ClinicStethoscopeAni");
		soundManager.PlaySound(CustomSoundMapping.Map.HeatFly, SoundLayer.Main, false);
		// Waits for the length of the Animation component's default clip, not the clip that was
		// played by name on the line above.
		yield return new WaitForSeconds (heartBeatParentObj.GetComponentInChildren<Animation> ().clip.length);
		int pHeartBeatingNum = 0;
		// Runs three beats, so hearts needs at least three entries.
		while (pHeartBeatingNum < 3) 
		{
            if (!soundManager.IsLayerMuted(SoundLayer.Music))
            {
                GetComponent<AudioSource>().Play();
            }
			// The fill grows by Time.deltaTime * speed each frame, so speed must be positive or
			// this loop never ends. For example, speed 2 at 60 fps adds about 0.033 per frame,
			// which is about 30 frames per beat.
			while (waveImg.fillAmount < 1) 
			{
				waveImg.fillAmount += Time.deltaTime * speed;
				if (waveImg.fillAmount >= 0.9f)
				{
					// Hearts must start at x scale 0. Once the tween has begun the scale is no
					// longer 0, so each heart is tweened only once even though this check runs on
					// every frame above 0.9.
					if (hearts[pHeartBeatingNum].transform.localScale.x == 0)
					{
						LeanTween.scale (hearts [pHeartBeatingNum], Vector3.one, 0.03f);
					}
				}
				yield return new WaitForEndOfFrame ();
			}
			waveImg.fillAmount = 0;
			pHeartBeatingNum++;
		}
		heartBeatParentObj.GetComponentInChildren<Animation> ().Play ("ClinicStethoscopeMoveBackAnim");
		soundManager.PlaySound(CustomSoundMapping.Map.HeatFly, SoundLayer.Main, false);
	}

    void PlaySoundEffect(bool pStart)
    {
        // Returns before touching the AudioSource when the Music layer is muted or no AudioSource
        // exists; otherwise pStart chooses between Play and Stop.
        if (soundManager.IsLayerMuted(SoundLayer.Music))
        {
            return;
        }

        if (GetComponent<AudioSource>() == null)
        {
            return;
        }

        if (pStart)
        {
            GetComponent<AudioSource>().Play();
        }
        else
        {
            GetComponent<AudioSource>().Stop();
        }
    }
}
