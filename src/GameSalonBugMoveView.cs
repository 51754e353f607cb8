/*
 * A bug that patrols horizontally between two x bounds while cycling through sprite frames. A tap
 * stops both loops, shows the dead sprite, spawns a star particle, fades the target out and
 * dispatches the kill signal. OnEnable resets the visuals and restarts both loops. OnDisable stops
 * them by name, so they must be started with the same string names.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;

public class GameSalonBugMoveView : GameView, IPointerClickHandler,IPointerDownHandler
{
	[Inject]
	public SoundManager soundManager{get;set;}

    /// <summary>
    /// range.x is the lower and range.y the upper bound of the target's local x.
    /// </summary>
    public Vector2 range;
    public Sprite targetSpr;
    public Sprite[] sptires;
    /// <summary>
    /// Local units moved per second. For example, 120 at 60 fps moves about 2 units per frame.
    /// </summary>
    public int Speed;

    private bool moveLeft;
    public GameObject target;

    private Sprite initSpr;

    private bool IsCanClick;

    private GameObject dieEffect;

    protected override void OnRegister()
    {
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
        target.GetComponent<Image>().color = Color.white;
        target.GetComponent<Image>().sprite = initSpr;

        StartCoroutine("BugMove");
        StartCoroutine("BugChangeSprite");

        if(dieEffect != null)
        {
            Destroy(dieEffect);
            dieEffect = null;
        }
    }

    void OnDisable()
    {
        StopCoroutine("BugMove");
        StopCoroutine("BugChangeSprite");
        StopCoroutine("FadeOut");
    }

    /// <summary>
    /// Each run takes one step, waits for the end of the frame, then starts a new run. The motion
    /// is a chain of coroutines, and stopping by name ends the chain. When moveLeft is true, x
    /// grows toward range.y; otherwise it shrinks toward range.x.
    /// </summary>
    IEnumerator BugMove()
    {
        if (moveLeft)
        {
            if (target.transform.localPosition.x < range.y)
            {
                target.transform.localPosition = new Vector3(target.transform.localPosition.x + Time.deltaTime * Speed, target.transform.localPosition.y, target.transform.localPosition.z);
                // The direction flips on the step that reaches or passes a bound, so the target
                // can overshoot a bound by at most one step.
                if (target.transform.localPosition.x >= range.y)
                {
                    moveLeft = false;
                }
            }
        }
        else
        {
            if (target.transform.localPosition.x > range.x)
            {
                target.transform.localPosition = new Vector3(target.transform.localPosition.x - Time.deltaTime * Speed, target.transform.localPosition.y, target.transform.localPosition.z);
                if (target.transform.localPosition.x <= range.x)
                {
                    moveLeft = true;
                }
            }

        }
        yield return new WaitForEndOfFrame();
        StartCoroutine("BugMove");
    }

    /// <summary>
    /// Shows each frame for 0.15 s, so four frames make a 0.6 s cycle before the coroutine restarts
    /// itself. With no frames it ends at once and the sprite stays as it is.
    /// </summary>
    IEnumerator BugChangeSprite()
    {
        if (sptires == null || sptires.Length == 0)
        {
            yield break;
        }

        for (int i = 0; i < sptires.Length; i++)
        {
            target.GetComponent<Image>().sprite = sptires[i];
            yield return new WaitForSeconds(0.15f);
        }
        StartCoroutine("BugChangeSprite");
    }

    /// <summary>
    /// Only the bug whose dead sprite name contains "3" makes a sound on press, and it does so even
    /// after it has been killed.
    /// </summary>
    public void OnPointerDown(PointerEventData eventData)
    {
        if(targetSpr.name.Contains("3"))
        {
		    soundManager.PlaySound(CustomSoundMapping.Map.Bacteria03,SoundLayer.Main);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!IsCanClick)
        {
            return;
        }


        // The flag blocks repeat counting. Both loops stop so the dead sprite is not moved or
        // replaced during the fade.
        IsCanClick = false;
        StopCoroutine("BugMove");
        StopCoroutine("BugChangeSprite");

        target.GetComponent<Image>().sprite = targetSpr;

        StartCoroutine("FadeOut");

        TallenorSignals.HairSalonBacteriaCountAddSignal.Dispatch();

        dieEffect= Resources.Load<GameObject>("Particle_nail_star_001");
        dieEffect = GameObject.Instantiate(dieEffect) as GameObject;
        dieEffect.transform.SetParent(target.transform);
    }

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
