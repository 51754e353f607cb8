/*
 * Animates the fill amount of this object's Image when ClinicPlayAniSignal fires, moving it toward
 * ValueTo at speed units per second. The listener is attached in OnEnable and removed in
 * OnDisable, which also stops the running animation. An injector waits one second first. A
 * thermometer plays a sound unless this object is named termomete_03, which instead hides its
 * image.
 */
using UnityEngine;
using System.Collections;
using TabTale;

public class GameScaleView : GameView
{
    [Inject]
    public ClinicPlayAniSignal mClinicPlayAniSignal{get;set;}

    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

    private GameClinicItemId itemId;
    private UnityEngine.UI.Image mFillImage;
    public float ValueFrom;
    public float ValueTo;
    public float speed;

    /// <summary>
    /// Looks up the Image once and caches it on first use.
    /// </summary>
    private UnityEngine.UI.Image MFillImage
    {
        get
        {
            if (mFillImage == null)
            {
                mFillImage = this.gameObject.GetComponent<UnityEngine.UI.Image>();
            }
            return mFillImage;
        }
    }


    void StartPlaying(GameClinicItemId itemid)
    {
        itemId = itemid;
        // Each enabled instance starts its own animation for any item id.
        StartCoroutine("StartProcess");

    }

    void OnEnable()
    {
        GetComponent<UnityEngine.UI.Image>().enabled = true;
        mClinicPlayAniSignal .AddListener(StartPlaying);

    }
    void OnDisable()
    {
        StopCoroutine("StartProcess");
        mClinicPlayAniSignal.RemoveListener(StartPlaying);
    }
    IEnumerator StartProcess()
    {
        if (gameObject.name == "termomete_03")
        {
            GetComponent<UnityEngine.UI.Image>().enabled = false;
        }

        if (itemId == GameClinicItemId.Injector)
        {
            yield return new WaitForSeconds(1f);
        }
        if (itemId == GameClinicItemId.Termomete&&gameObject.name!= "termomete_03")
        {

            soundManager.PlaySound(CustomSoundMapping.Map.Thermometer, SoundLayer.Main,false);
        }

        // The direction comes from ValueFrom and ValueTo, but the fill starts from its current
        // amount. The clamp snaps it into the range on the first frame. For example, going from 1
        // to 0.2 at speed 0.4 takes 2 seconds.
        if (ValueFrom > ValueTo)
        {
            while (MFillImage.fillAmount > ValueTo)
            {
                MFillImage.fillAmount -= UnityEngine.Time.deltaTime * speed;
                MFillImage.fillAmount = Mathf.Clamp(MFillImage.fillAmount, ValueTo, ValueFrom);
                yield return new WaitForEndOfFrame();
            }
        }

        else
        {
            while (MFillImage.fillAmount < ValueTo)
            {
                MFillImage.fillAmount += UnityEngine.Time.deltaTime * speed;
                MFillImage.fillAmount = Mathf.Clamp(MFillImage.fillAmount, ValueFrom, ValueTo);
                yield return new WaitForEndOfFrame();
            }
        }
    }
}
