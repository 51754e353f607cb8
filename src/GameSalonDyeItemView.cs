/*
 * Runs a draggable hair-dye item. It counts as unlocked when isNeverLock is set, when a
 * rewarded-button record exists for its colour, or when its product is bought. A locked item opens
 * a rewarded ad or the store instead of dragging. While an unlocked item is dragged over one of
 * the hair colliders, each frame moves the "_Discolor" colour of the hair materials toward the
 * target colour, and a progress bar tracks the channel with the largest distance. Reaching the
 * target or ending the drag saves the colour, sends the animation and material signals, and may
 * set IsChangeValue to "1". That blocks the item until OnEnable resets it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Globalization;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Publishing;

public class GameSalonDyeItemView : GameView, IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{

    GameCharacterController characterController;
    Vector3 initPosition;
    Camera UICamera;

    /// <summary>
    /// Only one of this collider and CompleteCollier is active at a time; SetColliderBox chooses
    /// between them. Drag colouring reacts only when the line hits one of the two.
    /// </summary>
    public GameObject mCollider;
    public GameObject CompleteCollier;
    public AssetColorType hairColor;

    private bool mIsUnlocked = false;

    private bool mIsRvReady = false;

    public GameObject getFreeEffect;

    public GameObject mLockedObj;
    public GameObject mGetFreeObj;

    public GameObject progressBarImg;

    /// <summary>
    /// Read with int.Parse, so it must hold an integer string. 0 lets a completed colour return the
    /// item to its slot.
    /// </summary>
    public Text CombIsCompleteValue;
    /// <summary>
    /// Works as a gate: "0" allows clicks and drags, and "1" makes every handler return early until
    /// OnEnable writes "0" again.
    /// </summary>
    public Text IsChangeValue;


    /// <summary>
    /// Taken from the hair material when a drag begins and compared at the end, to tell whether the
    /// colour changed at all.
    /// </summary>
    public Color initColor;



    Material currentMaterial;


	/// <summary>
	/// initScale is used at rest and targetScale while dragging. Only x and y change, and z is
	/// kept.
	/// </summary>
	public float initScale = 1.0f;
	public float targetScale = 1.2f;
	/// <summary>
	/// Which channel drives the progress bar: 1 for red, 2 for green, 3 for blue.
	/// </summary>
	private int index;

	public bool isNeverLock = true;

    private bool isCanDrag = true;

	public GameProductId targetProductId = GameProductId.AllItems;


    [Inject]
    public GamePlayerDressController dressController { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public IRewardedAds rewardedAds { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public RewardedAdResultSignal rewardAdResultSignal { get; set; }
    [Inject]
    public RequestRewardedAdsSignal requestRvSignal { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    /// <summary>
    /// Resets the per-show state. The refresh listener added here is removed in OnDisable, so lock
    /// refreshes reach only enabled items.
    /// </summary>
    void OnEnable()
    {
        isCanDrag = true;
        mCollider.SetActive(true);
        CompleteCollier.SetActive(false);
        mLockedObj.SetActive(false);
        mGetFreeObj.SetActive(false);
        progressBarImg.SetActive(false);
        InitLoackStatus();
        TallenorSignals.refreshButtonRvSignal.AddListener(InitLoackStatus);
        IsChangeValue.text = "0";
        isCanPlayPar = true;
        maxValue = 0;
    }

    void OnDisable()
    {
        TallenorSignals.refreshButtonRvSignal.RemoveListener(InitLoackStatus);
        mCollider.SetActive(false);
        CompleteCollier.SetActive(false);
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        characterController = dressController.GetCharacterControllerByName("MainCharacter");

        initPosition = this.transform.localPosition;
        UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
       
      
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
			
		// The colour's name is the key both for the rewarded-button record and for the reward
		// result checked in RewardResultEvent.
		if (gameData.GetExistRvButtonData(hairColor.ToString())||TallenorStoreService.Instance.IsPurchasedByProductId(targetProductId))
		{
			mIsUnlocked = true;
		}
		else
		{
			mIsUnlocked = false;
		}

		if (!mIsUnlocked)
		{
			// Ad readiness chooses the overlay: the locked icon when no ad is ready, the get-free
			// icon when one is. Availability is also recorded under "HairDye_" plus the colour.
			mIsRvReady = pluginManager.RvIsReady;
			pluginManager.ButtonRvAvailableRecord(GameSceneID.HairSalon, "HairDye_" + hairColor.ToString(),mIsRvReady);
			mLockedObj.SetActive(!mIsRvReady);
			mGetFreeObj.SetActive(mIsRvReady);
		}
		else
		{
			mLockedObj.SetActive(false);
			mGetFreeObj.SetActive(false);
		}
	}

    public void OnPointerClick(PointerEventData eventData)
    {
        // Clicks do nothing once IsChangeValue has left "0", and they do nothing on unlocked
        // items.
        if (int.Parse(IsChangeValue.text)!=0)
        {
            return;
        }

        if (!mIsUnlocked)
        {
            if (mIsRvReady)
            {
				// Asks for confirmation first. In debug mode the callback's success value is
				// applied directly. Otherwise RewardResultEvent is subscribed before the ad is
				// requested, so the result is not missed.
				StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
				{
					if (isDebugMode)
					{
						pluginManager.ButtonRvClickedRecord(GameSceneID.HairSalon, "HairDye_" + hairColor.ToString());
						RewardResultEvent(success, new GameElementData(GameElementType.State, hairColor.ToString()));
					}
					else
					{
						pluginManager.ButtonRvClickedRecord(GameSceneID.HairSalon, "HairDye_" + hairColor.ToString());
						rewardAdResultSignal.AddListener(RewardResultEvent);
						requestRvSignal.Dispatch(new GameElementData(GameElementType.State, hairColor.ToString()));
					}

				}, TallenorSettings.Instance.isRvTestMode));
            }
            else
            {
                GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
            }
        }
    }

    /// <summary>
    /// Dragging a locked item requests the ad straight away, with no confirmation popup, and
    /// returns without starting a drag.
    /// </summary>
    public void OnBeginDrag(PointerEventData eventData)
    {
        if (!mIsUnlocked)
        {
            if (mIsRvReady)
            {
                pluginManager.ButtonRvClickedRecord(GameSceneID.HairSalon, "HairDye_" + hairColor.ToString());
                rewardAdResultSignal.AddListener(RewardResultEvent);
                requestRvSignal.Dispatch(new GameElementData(GameElementType.State, hairColor.ToString()));
            }
            else
            {
                GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
            }
            return;
        }
        if (int.Parse(IsChangeValue.text) != 0)
        {
            return;
        }
        if (isCanDrag)
        {
            SetColliderBox();
            // The first target material's colour becomes the baseline that OnEndDrag compares
            // against.
            TallenorAssetData currAssetData = characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);
            initColor = currAssetData.targetMats[0].GetColor("_Discolor");
            currentColor = initColor;
            TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(false);
            // The dragged item is enlarged and tilted 30 degrees. OnEndDrag and a completed colour
            // undo this.
            transform.localScale = new Vector3(targetScale, targetScale, transform.localScale.z);
            transform.localEulerAngles = new Vector3(0, 0, 30);
            

        }
        
    }

    /// <summary>
    /// 切换材质球或是模型后，碰撞盒老是有问题。
    /// 加个判断，如果是头发切换状态下，使用CompleteCollider
    /// </summary>
    
    void SetColliderBox()
    {
        // Without a "MainCharacter" object, the colliders keep whatever state they already had.
        if(GameObject.Find("MainCharacter")==null){
            return;
        }
        bool isSeted = false;
        foreach (Transform item in GameObject.Find("MainCharacter").transform)
        {
            // If any direct child's name contains this string, CompleteCollier is used instead of
            // mCollider.
            if(item.name.Contains("hairsalon_hair_item_002")==true){
                isSeted = true;
                break;
            }
        }

        if(isSeted){
            mCollider.SetActive(false);
            CompleteCollier.SetActive(true);    
        }else{
            mCollider.SetActive(true);
            CompleteCollier.SetActive(false);
        }

    }
    
    
    public void OnDrag(PointerEventData eventData)
    {
        if (!mIsUnlocked)
        {
            return;
        }

        if (int.Parse(IsChangeValue.text) != 0)
        {
            return;
        }
        if (isCanDrag)
        {
            transform.position = UICamera.ScreenToWorldPoint(eventData.position);
            //1.如果脱离了初始状态，停止这个状态
            if (transform.localScale.x != targetScale)
            {
                
                transform.localScale = new Vector3(targetScale, targetScale, transform.localScale.z);
                transform.localEulerAngles = new Vector3(0, 0, 30);
                
            }
            
            // The line runs from z -50 to z 50 through the item's x and y. Linecast reports only
            // the first hit, so another collider in front stops the colouring.
            Vector3 newPos = new Vector3(transform.position.x, transform.position.y, -50f);
            Vector3 newPos2 = new Vector3(transform.position.x,transform.position.y,50f);
            RaycastHit hit;
            Debug.DrawLine(newPos, newPos2, Color.red);
            if (Physics.Linecast(newPos, newPos2, out hit))
            {
                if ((hit.transform != null && hit.transform.gameObject == mCollider) || hit.transform.gameObject == CompleteCollier)
                {   
                    // Starts the looping sound only when it is not already playing, so each frame
                    // does not restart it.
                    if (GetComponent<AudioSource>() != null)
                    {
                        if (!GetComponent<AudioSource>().isPlaying)
                        {
                            PlaySoundEffect(true);
                        }
                    }

                    MoveToTargetColor();
                }
            
            }

        }

    }

	Color pTargetColor = new Color(0, 0, 0, 0);
    private void MoveToTargetColor()
    {
        progressBarImg.SetActive(true);
        pTargetColor = dressController.GetTargetColorByColorType(hairColor);
        TallenorAssetData currAssetData = this.characterController.GetDressupStatusRef(AssetCategoryType.HairSalon_Hair);
        currentMaterial = currAssetData.targetMats[0];

        currentColor = currentMaterial.GetColor("_Discolor");


        // Already at the target: nothing changes, and the progress bar stays shown.
        if (currentColor == pTargetColor)
        {
            return;
        }

        // Each channel steps by speed times deltaTime and snaps to the target within 0.02. The
        // three-argument constructor sets alpha to 1.
        currentColor = new Color(ChangeColor(currentColor.r, pTargetColor.r), ChangeColor(currentColor.g, pTargetColor.g), ChangeColor(currentColor.b, pTargetColor.b));

        // maxValue is 0 only on the first colouring step of a drag. The channel with the largest
        // remaining distance is chosen, and ties go to the later channel because of <=. Example:
        // after one step the colour is (0.8, 0.5, 0.2) and the target is (0.2, 0.4, 0.6). Red is
        // 0.6 away, so index is 1, maxValue is 0.6 and initValue is 0.8. When red reaches 0.5, the
        // fill is 0.3 / 0.6 = 0.5.
        if (maxValue == 0)
        {
            maxValue = Mathf.Abs(currentColor.r - pTargetColor.r);
            initValue = currentColor.r;
            index = 1;
            if (maxValue <= Mathf.Abs(currentColor.g - pTargetColor.g))
            {
                maxValue = Mathf.Abs(currentColor.g - pTargetColor.g);
                initValue = currentColor.g;
                index = 2;
            }
            if (maxValue <= Mathf.Abs(currentColor.b - pTargetColor.b))
            {
                maxValue = Mathf.Abs(currentColor.b - pTargetColor.b);
                initValue = currentColor.b;
                index = 3;
            }
        }
        if (index == 1)
        {
            progressBarImg.GetComponent<Image>().fillAmount = Mathf.Abs(currentColor.r - initValue) / maxValue;
        }
        if (index == 2)
        {
            progressBarImg.GetComponent<Image>().fillAmount = Mathf.Abs(currentColor.g - initValue) / maxValue;
        }
        if (index == 3)
        {
            progressBarImg.GetComponent<Image>().fillAmount = Mathf.Abs(currentColor.b - initValue) / maxValue;
        }
        // Every target material gets the same colour, so the whole hair changes together.
        foreach (var item in currAssetData.targetMats)
        {
            item.SetColor("_Discolor", currentColor);
        }

        if (currentColor == pTargetColor)
        {
            // Cleared so that OnEndDrag does not save the colour or send the signals a second
            // time.
            isCanPlayPar = false;
            // With 0 here the item is also sent back to its slot. The first completion ever sets
            // IsChangeValue to "1", which locks this item until it is enabled again.
            if (int.Parse(CombIsCompleteValue.text) == 0)
            {
                // Stored as comma-separated r,g,b,a in the invariant culture, so decimals always
                // use '.' whatever the device locale.
                recordStateModel.GirlHairColor = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", currentColor.r, currentColor.g, currentColor.b, currentColor.a);
                progressBarImg.SetActive(false);
                // "First_Use_Comb" is kept in the record model, so the true animation argument is
                // sent only on the first completion.
                if (!recordStateModel.GetBool("First_Use_Comb"))
                {
                    IsChangeValue.text = "1";
                    TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(true);
                    recordStateModel.SetData("First_Use_Comb", true);

                }
                else
                {
                    TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(false);
                }

                TallenorSignals.HairSalonChangeMaterialColorSignal.Dispatch();
                PlaySoundEffect(false);
                transform.localScale = new Vector3(initScale, initScale, transform.localScale.z);
                transform.localPosition = initPosition;
                transform.localEulerAngles = new Vector3(0, 0, 0);
            }
            else
            {                
                // Same saving and signals as above, but the item stays in the player's hand.
                recordStateModel.GirlHairColor = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", currentColor.r, currentColor.g, currentColor.b, currentColor.a);
                progressBarImg.SetActive(false);
                if (!recordStateModel.GetBool("First_Use_Comb"))
                {                
                    TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(true);
                    recordStateModel.SetData("First_Use_Comb", true);
                }
                else
                {
                    TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(false);
                }


                TallenorSignals.HairSalonChangeMaterialColorSignal.Dispatch();
                PlaySoundEffect(false);
            }

        }
        

    }
    IEnumerator SetDrag()
    {
        yield return new WaitForSeconds(0.5f);
        isCanDrag = true;
    }

    /// <summary>
    /// Change per second for each channel. At 0.5, a full 0 to 1 change takes about two seconds of
    /// hovering over the hair.
    /// </summary>
    float speed = 0.5f;
    private Color currentColor = Color.white;
    private float maxValue;
    private float initValue;
    /// <summary>
    /// Example: origin 0.61, target 0.6 and a 0.016 s frame give 0.61 - 0.008 = 0.602. That is
    /// within 0.02, so 0.6 is returned. Equal values are returned unchanged.
    /// </summary>
    private float ChangeColor(float origin, float target)
    {
        if (origin > target)
        {
            origin -= Time.deltaTime * speed;
        }
        else if (origin < target)
        {
            origin += Time.deltaTime * speed;
        }
        if (Mathf.Abs(origin - target) < 0.02f)
        {
            return target;
        }
        return origin;
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (!mIsUnlocked)
        {
            return;
        }

        if (int.Parse(IsChangeValue.text) != 0)
        {
            return;
        }
        if (isCanDrag)
        {
            // An unchanged colour means nothing is saved. The else branch then sets isCanPlayPar
            // back to true for the next drag.
            if (initColor == currentColor)
            {
                isCanPlayPar = false;
            }
            // Ending a drag partway through still keeps the partial colour as the saved hair
            // colour.
            if (isCanPlayPar)
            {
                recordStateModel.GirlHairColor = string.Format(CultureInfo.InvariantCulture, "{0},{1},{2},{3}", currentColor.r, currentColor.g, currentColor.b, currentColor.a);
                
                if (!recordStateModel.GetBool("First_Use_Comb"))
                {
                    // Unlike the completion path, this path does not move the item back based on
                    // CombIsCompleteValue; the reset below always runs.
                    if (int.Parse(CombIsCompleteValue.text) == 0)
                    {
                        IsChangeValue.text = "1";
                    }
                    
                    TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(true);
                    recordStateModel.SetData("First_Use_Comb", true);
                }
                else
                {
                    TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(false);
                }


                TallenorSignals.HairSalonChangeMaterialColorSignal.Dispatch();
                PlaySoundEffect(false);
            }
            else
            {
                isCanPlayPar = true;
                PlaySoundEffect(false);
            }
            // Cleared so the next drag picks its progress channel again from its own first step.
            maxValue = 0;
            progressBarImg.SetActive(false);

            transform.localScale = new Vector3(initScale, initScale, transform.localScale.z);
            transform.localPosition = initPosition;
            transform.localEulerAngles = new Vector3(0, 0, 0);
        }
		
    }
    bool isCanPlayPar = true;

    private void PlaySoundEffect(bool pStart)
    {
        // When music is muted, the loop is neither started nor stopped.
        if (soundManager.IsLayerMuted(SoundLayer.Music)) return;
        if(GetComponent<AudioSource>() == null)
            return;
        if (pStart)
        {
            GetComponent<AudioSource>().Play();
        }
        else
        {
            GetComponent<AudioSource>().Stop();
        }
    }

	/// <summary>
	/// Ignores results for other colours and stays subscribed for them. A matching result always
	/// refreshes the lock state and unsubscribes, whether the reward succeeded or not.
	/// </summary>
	void RewardResultEvent(bool pResult, GameElementData pData)
	{
		if (pData.key != hairColor.ToString())
		{
			return;
		}

		if (pResult)
		{
			if(getFreeEffect != null)
            {
                // The effect is placed under the item's parent, at the item's local position, with
                // a fixed scale.
                GameObject goEffect = GameObject.Instantiate(getFreeEffect);
                goEffect.transform.SetParent(transform.parent);
                goEffect.transform.localPosition = transform.localPosition;
				goEffect.transform.localEulerAngles = Vector3.zero;
				goEffect.transform.localScale = new Vector3(160, 130, 1);
			}
			// Recording the colour lets InitLoackStatus treat the item as unlocked from now on.
			gameData.AddRvGetButtonDatas(hairColor.ToString());
		}
		// Every enabled dye item listens to this signal, so all of them recheck their lock state.
		TallenorSignals.refreshButtonRvSignal.Dispatch();
		rewardAdResultSignal.RemoveListener(RewardResultEvent);
	}
}
