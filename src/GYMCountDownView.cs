/*
 * Plays a four-step countdown on a UI Image each time its object is enabled, then hides itself.
 * Each step swaps in a sprite from countDownSprites, resizes the Image to fit it, plays the
 * countdown sound and tweens the scale up to 2 and back to 1. After the fourth step the object
 * deactivates.
 */
using TabTale;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class GYMCountDownView : GameView
{
    [Inject]
    public SoundManager soundManager { get; set; }

    public Sprite[] countDownSprites;

    /// <summary>
    /// Total length of the countdown in seconds. GYMJumpGame waits exactly this long after
    /// activating the object.
    /// </summary>
    public float totalTime = 3.2f;

    void OnEnable()
    {
        // Runs on every activation, so re-enabling the object restarts the sequence from the first
        // sprite.
        StartCoroutine("StartCountDown");
    }

    IEnumerator StartCountDown()
    {

        // Four steps of two tweens each make eight segments. With 3.2 each segment is 0.4 s and
        // each sprite shows for 0.8 s.
        float time = totalTime / 8;

        transform.localScale = Vector3.one;
        // Sprites are shown in index order 2, 1, 0, then 3, so the array needs at least four
        // entries.
        GetComponent<Image>().sprite = countDownSprites[2];
        GetComponent<Image>().SetNativeSize();
        LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * 2f, time);
        soundManager.PlaySound(CustomSoundMapping.Map.CountDown, SoundLayer.Main, false);
        yield return new WaitForSeconds(time);
        LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * 1f, time);
        yield return new WaitForSeconds(time);
        GetComponent<Image>().sprite = countDownSprites[1];
        GetComponent<Image>().SetNativeSize();
        LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * 2f, time);
        soundManager.PlaySound(CustomSoundMapping.Map.CountDown, SoundLayer.Main, false);
        yield return new WaitForSeconds(time);
        LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * 1f, time);
        yield return new WaitForSeconds(time);
        GetComponent<Image>().sprite = countDownSprites[0];
        GetComponent<Image>().SetNativeSize();
        LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * 2f, time);
        soundManager.PlaySound(CustomSoundMapping.Map.CountDown, SoundLayer.Main, false);
        yield return new WaitForSeconds(time);
        LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * 1f, time);
        yield return new WaitForSeconds(time);

        GetComponent<Image>().sprite = countDownSprites[3];
        GetComponent<Image>().SetNativeSize();
        LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * 2f, time);
        soundManager.PlaySound(CustomSoundMapping.Map.CountDown, SoundLayer.Main, false);
        yield return new WaitForSeconds(time);
        LeanTween.scale(GetComponent<RectTransform>(), Vector3.one * 1f, time);
        yield return new WaitForSeconds(time);
        // Deactivating ends the countdown, and the next OnEnable starts it again.
        gameObject.SetActive(false);
    }
}
