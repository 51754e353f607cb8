/*
 * A tappable bug on the bacteria panel that loops an animation while enabled. The first tap plays
 * a sound, swaps in the dead sprite, spawns a star particle under the target, signals one kill and
 * fades the target out. OnEnable restores the sprite, the opaque color and the click flag, and
 * destroys any leftover particle, so the bug is ready again each time the panel reopens.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;


public class GameSalonBugAniView : GameView,IPointerClickHandler
{
	[Inject]
	public SoundManager soundManager{get;set;}

    public Sprite targetSpr;
    public Animation anim;

    private Sprite initSpr;

    private bool IsCanClick;
    public GameObject target;
    private GameObject dieEffect;

    protected override void OnRegister()
    {
        // Remembers the living sprite so OnEnable can undo the dead-sprite swap.
        initSpr = target.GetComponent<Image>().sprite;
        base.OnRegister();
    }

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }

    void OnEnable()
    {
        IsCanClick = true;
        target.GetComponent<Image>().sprite = initSpr;
        target.GetComponent<Image>().color = Color.white;
        // Plays the animation at 70% speed.
        anim[anim.clip.name].speed = 0.7f;
        anim.Play();

        if(dieEffect != null)
        {
            Destroy(dieEffect);
            dieEffect = null;
        }
    }

    void OnDisable()
    {
        anim.Stop();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (! IsCanClick)
        {
            return;
        }

		// The sound is chosen by the digits in the dead sprite's name. The checks are not
		// exclusive, so a name holding several of these digits plays each matching sound.
		if(targetSpr.name.Contains("1"))
		{
			soundManager.PlaySound(CustomSoundMapping.Map.Bacteria01,SoundLayer.Main);
		}
		if(targetSpr.name.Contains("2"))
		{
			soundManager.PlaySound(CustomSoundMapping.Map.Bacteria02,SoundLayer.Main);
		}
		if(targetSpr.name.Contains("3"))
		{
			soundManager.PlaySound(CustomSoundMapping.Map.Bacteria03,SoundLayer.Main);
		}
		if(targetSpr.name.Contains("4"))
		{
			soundManager.PlaySound(CustomSoundMapping.Map.Bacteria04,SoundLayer.Main);
		}
			
        // Clearing the flag makes each bug count as one kill until it is enabled again.
        IsCanClick = false;
        anim.Stop();
        target.GetComponent<Image>().sprite = targetSpr;

        StartCoroutine("FadeOut");

        TallenorSignals.HairSalonBacteriaCountAddSignal.Dispatch();

        dieEffect= Resources.Load<GameObject>("Particle_nail_star_001");
        dieEffect = GameObject.Instantiate(dieEffect) as GameObject;
        dieEffect.transform.SetParent(target.transform);
    }

    /// <summary>
    /// Shows the dead sprite with its particle for 0.5 s, destroys the particle, and tweens the
    /// target's alpha to 0 over 0.5 s.
    /// </summary>
    IEnumerator FadeOut()
    {
        yield return new WaitForSeconds(0.5f);
        LeanTween.color(target.GetComponent<RectTransform>(), new Color(1,1,1,0), 0.5f);
        if(dieEffect != null)
        {
            Destroy(dieEffect);
            dieEffect = null;
        }
    }
}
