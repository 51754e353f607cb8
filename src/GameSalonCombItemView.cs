/*
 * A hair-style item in the salon tray. It is either locked behind a rewarded video or a purchase,
 * or can be dragged onto the character to apply a style. When locked, a tap shows a watch
 * confirmation, a drag start requests the ad directly, and without a ready ad either one opens the
 * mini store. RewardResultEvent records the reward and dispatches a refresh signal that re-runs
 * InitLoackStatus on each enabled item. When unlocked, a drag shows targetGameObject following the
 * pointer. Each hitting drag event adds progress kept as text in valueText, and at the cap the
 * hair-type and completion signals fire.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TabTale;

public class GameSalonCombItemView : GameView,IPointerClickHandler,IBeginDragHandler,IDragHandler,IEndDragHandler
{
	[Inject]
	public SoundManager soundManager{get;set;}

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public TabTale.InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public TabTale.Publishing.IRewardedAds rewardedAds { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    [Inject]
    public TabTale.RewardedAdResultSignal rewardAdResultSignal { get; set; }

    [Inject]
    public TabTale.RequestRewardedAdsSignal requestRvSignal { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    public GameObject targetGameObject;
    /// <summary>
    /// Product whose purchase unlocks this item; it defaults to AllItems.
    /// </summary>
    public GameProductId targetProductId = GameProductId.AllItems;
    public Text valueText;
    public Text CombIsCompleteValue;
    public float targetScale = 1.1f;

	private Vector3 initPosition;
	private Camera UICamera;

    public GameObject mCollider;
    public GameObject CompleteCollier;

    public HairType hairType;

    public GameObject selfObj;

    private bool isCanDrag = true;

    /// <summary>
    /// Progress cap; speed 2 per second reaches it after about one second of hitting drag events.
    /// </summary>
    private int lastValue = 2;
    private float speed = 2f;
    private float value;

    private bool isHorsetailComplete;
    private bool isChapletComplete;

    private bool isComplete;

    /// <summary>
    /// When true the lock checks are skipped and the item is always usable.
    /// </summary>
    public bool isNeverLock = true;
    public int index;
    private bool mIsUnlocked = false;
    private bool mIsRvReady;
    public GameObject getFreeEffect;

    public GameObject mLockedObj;
    public GameObject mGetFreeObj;

    void OnEnable()
    {
        value = 0;

        mLockedObj.SetActive(false);
        mGetFreeObj.SetActive(false);

        InitLoackStatus();
        mCollider.SetActive(true);
        CompleteCollier.SetActive(false);

        // The listener lives only while the item is enabled, so only visible items react to
        // refreshes.
        TallenorSignals.refreshButtonRvSignal.AddListener(InitLoackStatus);
    }

    void OnDisable()
    {
        CompleteCollier.SetActive(false);
        mCollider.SetActive(false);
        TallenorSignals.refreshButtonRvSignal.RemoveListener(InitLoackStatus);
    }

	protected override void OnRegister()
	{
        base.OnRegister();
		initPosition = targetGameObject.transform.localPosition;
		UICamera = GameObject.Find("Camera_UI").GetComponent <Camera>();
	}

	protected override void OnUnRegister()
	{        
		UICamera = null;
        base.OnUnRegister();
	}

    private void InitLoackStatus()
    {
        if (isNeverLock)
        {
            mIsUnlocked = true;
            return;
        }
        // Unlocked if a rewarded result was stored under this hair type's name or the product was
        // bought.
        if (gameData.GetExistRvButtonData(hairType.ToString()) || TallenorStoreService.Instance.IsPurchasedByProductId(targetProductId))
        {
            mIsUnlocked = true;
        }
        else
        {
            mIsUnlocked = false;
        }

        if (!mIsUnlocked)
        {
            // Snapshot of ad readiness. It decides which overlay shows and whether a tap offers
            // the ad or opens the store.
            mIsRvReady = pluginManager.RvIsReady;
            // Availability is recorded under a key built from index; for example, index 3 gives
            // "HairStyle_3".
            pluginManager.ButtonRvAvailableRecord(GameSceneID.HairSalon, "HairStyle_" + index.ToString(),mIsRvReady);
            mLockedObj.SetActive(!mIsRvReady);
            mGetFreeObj.SetActive(mIsRvReady);
        }
        else
        {
            
            mLockedObj.SetActive(false);
            mGetFreeObj.SetActive(false);
            return;
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (mIsUnlocked)
            return;

        if (mIsRvReady)
        {
            // In debug mode the result is applied at once. Otherwise the handler subscribes before
            // the request is dispatched, so the result signal reaches RewardResultEvent.
            StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
            {
                if (isDebugMode)
                {
                    pluginManager.ButtonRvClickedRecord(GameSceneID.HairSalon, "HairStyle_" + index.ToString());
                    RewardResultEvent(success, new TabTale.GameElementData(TabTale.GameElementType.State, hairType.ToString(), 0));
                }
                else
                {
                pluginManager.ButtonRvClickedRecord(GameSceneID.HairSalon, "HairStyle_" + index.ToString());
                rewardAdResultSignal.AddListener(RewardResultEvent);
                requestRvSignal.Dispatch(new TabTale.GameElementData(TabTale.GameElementType.State, hairType.ToString(), 0));
                }
            },TallenorSettings.Instance.isRvTestMode));
        }
        else
        {
            GameMainController.Instance.ShowPopup("MiniStorePrefab", TabTale.IModalMaskType.Masked);
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if(!mIsUnlocked)
        {
            // On a locked item, a drag start skips the confirmation popup and requests the ad
            // directly.
            if (mIsRvReady)
            {
                pluginManager.ButtonRvClickedRecord(GameSceneID.HairSalon, "HairStyle_" + index.ToString());
                rewardAdResultSignal.AddListener(RewardResultEvent);
                requestRvSignal.Dispatch(new TabTale.GameElementData(TabTale.GameElementType.State, hairType.ToString(), 0));
                return;
            }
            else
            {
                GameMainController.Instance.ShowPopup("MiniStorePrefab", TabTale.IModalMaskType.Masked);
            }
            // Without an ad, this hides the dragged copy, shows the icon and enlarges it;
            // OnEndDrag puts the scale back to 1.
            targetGameObject.transform.localPosition = initPosition;
            selfObj.GetComponent<Image>().enabled = true;
            targetGameObject.SetActive(false);

            selfObj.transform.localScale = Vector3.one * targetScale;
            return;
        }
        if (isCanDrag)
        {
            SetColliderBox();
            // Text equal to "2" means a finished application, so progress restarts from zero. Any
            // other text keeps the partial progress and only clears the completion flag.
            if (valueText.text == lastValue.ToString())
            {
                ResetValue();
            } else if (valueText.text != lastValue.ToString())
            {
                isComplete = false;//clear complete flag
            }          
            TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(false);

            // Swaps the tray icon for the dragged copy.
            selfObj.GetComponent<Image>().enabled = false;
            targetGameObject.SetActive(true);
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        // Locked items never move, even though OnBeginDrag may have run.
        if (!mIsUnlocked)
        {
            return;
        }
        if (isCanDrag)
        {
            targetGameObject.transform.position = UICamera.ScreenToWorldPoint(eventData.position);

            RaycastHit hit;
            var start = new Vector3(targetGameObject.transform.position.x, targetGameObject.transform.position.y, -50);
            var end = new Vector3(targetGameObject.transform.position.x, targetGameObject.transform.position.y, 50);

            Debug.DrawLine(start,end,Color.red);
            if (Physics.Linecast(start,end,out hit))
            {
                if(hit.transform != null)
                {
                    // Either collider counts; SetColliderBox decides which one is active for this
                    // drag.
                    if (hit.transform.gameObject == mCollider || hit.transform.gameObject == CompleteCollier)
                    {
                        DyeProgress();
                        // Sound and particles follow only while the dragged copy is visible; audio
                        // starts only when it is silent.
                        if(targetGameObject.activeSelf && GetComponent<AudioSource>() != null && !GetComponent<AudioSource>().isPlaying)
                        {
                            PlaySoundEffect(true);
                        }
                        if(targetGameObject.activeSelf)
                        {
                            targetGameObject.GetComponentInChildren<ParticleSystem>().Play();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// If the character has a child whose name contains "hairsalon_hair_item_002", CompleteCollier
    /// becomes the target instead of mCollider. Without a MainCharacter object both colliders stay
    /// as they are.
    /// </summary>
    void SetColliderBox()
    {
        if (GameObject.Find("MainCharacter") == null)
            return;

        bool hasTwinTails = false;   
        foreach (Transform child in GameObject.Find("MainCharacter").transform) 
        {
            if (child.name.Contains("hairsalon_hair_item_002"))
            {
                hasTwinTails = true;
                break;
            }
        }
        if (hasTwinTails)
        {
            mCollider.SetActive(false);
            CompleteCollier.SetActive(true);
        }
        else
        {
            mCollider.SetActive(true);
            CompleteCollier.SetActive(false);
        }
    }

    void ItemComplete()
    {
        // Completion effects run only while the tray (this item's parent) is active.
        if(transform.parent.gameObject.activeSelf)
        {
            targetGameObject.transform.localPosition = initPosition;
            selfObj.GetComponent<Image>().enabled = true;
            targetGameObject.SetActive(false);
            PlaySoundEffect(false);
            TallenorSignals.HairSalonChangeNextItemSignal.Dispatch(1);

            // Looked up by name; the particle plays and its sound follows the Music mute state.
            if(GameObject.Find("NextSceneButton") != null)
            {
                GameObject.Find("NextSceneButton").GetComponentInChildren<ParticleSystem>().Play();
                if(!soundManager.IsLayerMuted(SoundLayer.Music))
                {
                    GameObject.Find("NextSceneButton").GetComponentInChildren<AudioSource>().Play();
                }
            }
        }
    }
    
    void ResetValue()
    {
        value = 0;
        isComplete = false;
        isHorsetailComplete = false;
        isChapletComplete = false;
        isComplete = false;
        valueText.text = value.ToString();
    }

    void DyeProgress()
    {
        // Progress is read back from the text on every step, so valueText holds the real value
        // between drags. float.Parse throws if the text is not numeric.
        value = float.Parse(valueText.text);

        // Once complete, further drags add nothing until OnBeginDrag resets the value.
        if (isComplete)
        {
            return;
        }

        value += speed * Time.deltaTime;
        // At 60 fps each hitting event adds about 0.033. Clamp then returns exactly 2, whose text
        // "2" matches the check in OnBeginDrag.
        value = Mathf.Clamp(value, 0, lastValue);    

        valueText.text = value.ToString();


        if (value == lastValue && !isComplete)
        {
            isComplete = true;     

            TallenorSignals.HairSalonChangeHairTypeSignal.Dispatch(hairType);
            TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(false);
            
            // The text is used as a completion marker for the comb step.
            CombIsCompleteValue.text = "1";
            ItemComplete();
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!mIsUnlocked)
        {
            // Undoes the enlarged icon left by a locked drag start.
            selfObj.transform.localScale = Vector3.one;
            return;
        }
        if (isCanDrag)
        {
            PlaySoundEffect(false);
            // Idle animation resumes only if this drag did not finish the style.
            if(!isComplete)
            {
                TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(true);
            }
            targetGameObject.transform.localPosition = initPosition;
            selfObj.GetComponent<Image>().enabled = true;
            targetGameObject.SetActive(false);
        }
    }

    private void PlaySoundEffect(bool pStart)
    {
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

    void RewardResultEvent(bool pResult, TabTale.GameElementData pData)
    {
        // Each listening item receives every result, so this handler acts only on results keyed to
        // its own hair type.
        if (pData.key != hairType.ToString())
            return;

        if (pResult)
        {
            if(getFreeEffect != null)
            {
                // Celebration effect parented to the item and sized in local units.
                GameObject clone = GameObject.Instantiate(getFreeEffect) as GameObject;
                clone.transform.SetParent(transform);
                clone.transform.localPosition = Vector3.zero;
                clone.transform.localEulerAngles = Vector3.zero;
                clone.transform.localScale = new Vector3(160, 130, 1);
            }           
            gameData.AddRvGetButtonDatas(hairType.ToString());
        }
        // Every enabled item re-checks its lock state. This handler then unsubscribes so it runs
        // once per request.
        TallenorSignals.refreshButtonRvSignal.Dispatch();
        rewardAdResultSignal.RemoveListener(RewardResultEvent);
    }
}
