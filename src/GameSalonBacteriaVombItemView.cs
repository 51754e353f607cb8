/*
 * A draggable tool adds progress while the pointer drags it over a target collider. When progress
 * reaches its cap, dragging stops, the collider is hidden, a material-color signal fires, the item
 * returns to its rest pose and the bacteria panel pops open. Bug views on that panel report each
 * kill through a count signal handled here; the kill target or the close signal scales the panel
 * down and deactivates it. Only the close signal turns dragging and the collider back on. isHide
 * keeps two hide coroutines from overlapping.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TabTale;

public class GameSalonBacteriaVombItemView : GameView,IPointerDownHandler,IPointerUpHandler,IDragHandler
{
	[Inject]
	public SoundManager soundManager{get;set;}

	[Inject]
	public GameData gameData{get;set;}

    public GameObject Trigger;
    public GameObject BacteriaPanel;
    public GameObject BacteriaPanelShield;

    public GameObject mCollider;

    private Vector3 initPosition;

    public float initScale = 1f;
    public float targetScale = 1.2f;

    private Camera UICamera;
    /// <summary>
    /// Kill total that hides the panel on its own; it is compared with == against dieCount, so a
    /// fifth kill does not trigger again.
    /// </summary>
    private int BacteriaCount = 4;
    private int dieCount;

    private bool isCanDrag = true;
    private float value;
    /// <summary>
    /// Progress cap. With speed 1 per second it takes about one second of drag time over the
    /// collider; at 60 fps that is about 60 hitting drag events.
    /// </summary>
    private int tempValue = 1;
    private float speed = 1f;

    private bool isHide;


    protected override void OnRegister()
    {
        base.OnRegister();

        isHide = false;

        TallenorSignals.HairSalonBacteriaCountAddSignal.AddListener(AddBacteriaCount);
        TallenorSignals.HairSalonCloseBactrtiaPanleSignal.AddListener(CloseBactrtiaPanle);

        // Rest pose captured once at registration; OnPointerUp and OnComplete restore the item to
        // it.
        initPosition = transform.localPosition;
        // Found by object name; OnDrag needs it to turn screen positions into world positions.
        UICamera = GameObject.Find("Camera_UI").GetComponent <Camera>();
    }

    protected override void OnUnRegister()
    {
        UICamera = null;

        TallenorSignals.HairSalonBacteriaCountAddSignal.RemoveListener(AddBacteriaCount);
        TallenorSignals.HairSalonCloseBactrtiaPanleSignal.RemoveListener(CloseBactrtiaPanle);
        base.OnUnRegister();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (isCanDrag)
        {
            TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(false);
            transform.localScale = new Vector3(targetScale,targetScale,transform.localScale.z);
            // Held tilt is -98 on z; release and completion put it back to -80.
            transform.localEulerAngles = new Vector3(0,-180,-98);
        }
        gameData.hideFeedTipHandSignal.Dispatch(1);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (isCanDrag)
        {
            transform.position = UICamera.ScreenToWorldPoint(eventData.position);

            RaycastHit hit;
            // The line is cast along z from -50 to 50 through the Trigger child's x and y, so the
            // hit depends on where Trigger sits on the item, not on the raw pointer position.
            var start = new Vector3(Trigger.transform.position.x, Trigger.transform.position.y, -50);
            var end = new Vector3(Trigger.transform.position.x, Trigger.transform.position.y, 50);

            Debug.DrawLine(start,end,Color.red);
            if (Physics.Linecast(start,end,out hit))
            {
                if(hit.transform != null)
                {
                    if(hit.transform.gameObject == mCollider)
                    {
                        // Starts the clip only when it is silent, so drag events arriving every
                        // frame do not restart it.
                        if(GetComponent<AudioSource>() != null && !GetComponent<AudioSource>().isPlaying)
                        {
                            PlaySoundEffect(true);
                        }
                        CombProgress();
                    }
                }
            }
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (isCanDrag)
        {
            PlaySoundEffect(false);
            TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(true);
            transform.localScale = new Vector3(initScale, initScale, transform.localScale.z);
            transform.localPosition = initPosition;
            transform.localEulerAngles = new Vector3(0,-180,-80);
        }
    }

    private void CombProgress()
    {
        // Progress grows only in frames where a drag event arrives and the line hits mCollider;
        // pausing over the collider without moving adds nothing.
        value += speed * Time.deltaTime;
        value = Mathf.Clamp(value, 0, tempValue);  

        // Exact equality works because Clamp returns tempValue itself once the sum passes it.
        if (value == tempValue)
        {
            OnComplete();
        }
    }

    private void OnComplete()
    {
        PlaySoundEffect(false);

        value = 0;
        // Clears the kill count so the panel that is about to open counts its four kills from
        // zero.
        dieCount = 0;
        isCanDrag = false;

        // Turns the target off so further drags find nothing to hit until CloseBactrtiaPanle
        // restores it.
        mCollider.SetActive(false);

        TallenorSignals.HairSalonChangeMaterialColorSignal.Dispatch();

        transform.localScale = new Vector3(initScale, initScale, transform.localScale.z);
        transform.localPosition = initPosition;
        transform.localEulerAngles = new Vector3(0,-180,-80);

        StartCoroutine("OpenPanel");
    }

    IEnumerator OpenPanel()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);      

        BacteriaPanel.SetActive(true);
        BacteriaPanelShield.SetActive(false);
        // Starts the panel at a tenth of its size and tweens it to full size over 0.5 s. The gray
        // overlay is enabled only after that wait.
        BacteriaPanel.transform.localScale = Vector3.one * 0.1f;
        LeanTween.scale(BacteriaPanel.GetComponent<RectTransform>(), Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
        yield return new WaitForSeconds(0.5f);
        BacteriaPanel.transform.Find(("gray")).GetComponent<Image>().enabled = true;
    }

    private void AddBacteriaCount()
    {
        dieCount ++;

        // The panel hides itself once every bug is killed. Dragging stays off until the close
        // signal arrives.
        if(dieCount == BacteriaCount)
        {
            StartCoroutine("DelayHidden");

            TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(true);
        }
    }

    private void CloseBactrtiaPanle()
    {
        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
   
        // Re-arms the tool and its target for another round, then hides the panel through the same
        // guarded coroutine.
        isCanDrag = true;     
        BacteriaPanelShield.SetActive(true);
        mCollider.SetActive(true);
        TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(true);
        StartCoroutine("DelayHidden");
    }

    IEnumerator DelayHidden()
    {
        // Kill completion and the close button can both start this; the flag lets only the first
        // run hide the panel.
        if(isHide)
        {
            yield break;
        }
        isHide = true;
        BacteriaPanel.transform.Find(("gray")).GetComponent<Image>().enabled = false;
        LeanTween.scale(BacteriaPanel.GetComponent<RectTransform>(), Vector3.one * 0.1f, 0.5f).setEase(LeanTweenType.easeInBack);
        yield return new WaitForSeconds(0.5f);     
        BacteriaPanel.SetActive(false);  
        isHide = false;
    }

    void OnEnable()
    {
        // Ties the target collider to this item's enabled state.
        mCollider.SetActive(true);
    }

    void OnDisable()
    {
        mCollider.SetActive(false);
    }

    private void PlaySoundEffect(bool pStart)
    {
        // The looping AudioSource depends on the Music layer's mute state, even though one-shot
        // sounds here use the Main layer.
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
