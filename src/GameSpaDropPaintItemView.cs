/*
 * Runs a single-use spa strip: the player drags it onto the face, a progress bar fills for about
 * four seconds, and then the strip blinks until it is dragged off. Each instance adds its
 * transform to the shared listNoseStripTrans, and at placement every other registered strip's
 * parent is shrunk to zero. The playT, isTouchBegin, startShowEffect and stopShowEffect flags gate
 * the pointer handlers, so a press, drag or release is ignored while the bar fills and acts
 * differently once the strip is placed. A one-time tooltip per category is shown on register and
 * recorded in GameData on the first drop, so it is not shown again.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using Debug = UnityEngine.Debug;

public class GameSpaDropPaintItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public AssetCategoryType targetCategoryType;
	/// <summary>
	/// Local position the strip tweens to on release; where the pointer lets go plays no part.
	/// </summary>
	public Vector3 targetPutPos = Vector3.zero;
	public GameObject[] hideObjs;

    private Vector3 recordScale;
    private Vector3 recordPos;

	public Vector3 toolPosOffSet;
	public Vector3 toolRayPos;

	public Vector3 changeScale = Vector3.one;
	public Vector3 changeAngle;
    private Vector3 recordEurAngle;


    private Image dragParentImage;
	private Transform recordParentTrans;

	private Image selfImage;
	/// <summary>
	/// Fill image whose GameObject is active only while its value is above zero.
	/// </summary>
	public Image processBarImage;
	bool isCategoryFinished;


    #region === Extern Call Paramater===
    [Inject]
    public GamePlayerDressController dressController { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
    public SpaCleanMainPaintSignal cleanMainPaintSignal { get; set; }

	[Inject]
    public SoundManager soundManager {get; set;}
    #endregion

    Camera uiCamera;
	Animator animator;
	/// <summary>
	/// Looks up the character Animator on first use and caches it.
	/// </summary>
	private Animator MC {
		get {
			if (animator == null) {
				animator = dressController.mCurCharacterTrans.GetComponent<Animator> ();
			}

			return animator;
		}

		set {
			animator = value;
		}
	}

    /// <summary>
    /// True from drop until one second after the bar fills; every pointer handler returns early
    /// while it is set.
    /// </summary>
    bool playT;
    bool isTouchBegin;



    /// <summary>
    /// Set one frame after the drop; after that a press no longer lifts the strip and a drag takes
    /// it off.
    /// </summary>
    bool startShowEffect;
    bool stopShowEffect;

	/// <summary>
	/// Reads 0 whenever the bar's GameObject is inactive, which SetProcessBarValue(0) causes.
	/// </summary>
	float GetProcessBarValue{
		get {
			return processBarImage.gameObject.activeSelf ? processBarImage.fillAmount : 0F;
		}
	}
    #region === Init===
    protected override void OnRegister()
    {
        base.OnRegister();

        recordScale = transform.localScale;
        recordPos = transform.localPosition;
		recordEurAngle = transform.localEulerAngles;
        recordParentTrans = transform.parent;

        InitPutToolsData();
		InitTipData ();

		dragParentImage = GameObject.Find("Spa_ToolsDragParent").GetComponent<Image>();
		// Blinks the first child's Image, not the Image on this object.
		selfImage = transform.GetChild (0).GetComponent<Image> ();

		TallenorSignals.SpaShowOrHidePlateSignal.AddListener(ShowOrHideSpaPlateEvent);

        SetProcessBarValue(0F);
        playT = false;
    }

    protected override void OnUnRegister()
    {
        dragParentImage = null;
        recordParentTrans = null;

		TallenorSignals.SpaShowOrHidePlateSignal.RemoveListener(ShowOrHideSpaPlateEvent);

        gameData.listNoseStripTrans.Remove(transform);

		HideTipData ();

        base.OnUnRegister();
    }

	void Start()
	{
        uiCamera = GetComponentInParent<Camera>();
	}

    void Update()
    {
        if (playT)
        {
			// Adds deltaTime/4 per frame, so filling from 0.01 to 1 takes about 3.96 seconds.
			if (GetProcessBarValue <= 1F)
            {
				float coverPersent = GetProcessBarValue + Time.deltaTime / 4F; 
                coverPersent = Mathf.Clamp(coverPersent, 0F, 1F);

                SetProcessBarValue(coverPersent);
            }

			if (GetProcessBarValue>= 1F)
			{
				processBarImage.enabled = false;

				processBarImage.transform.FindChild("ProcessBar").GetComponent<Image>().enabled = false;

				// Runs on every frame from the bar filling until wait clears playT one second
				// later.
				StartCoroutine(wait ());
			}
        }
    }

    /// <summary>
    /// Makes the strip clickable again one second after the bar fills and ends the filling state.
    /// </summary>
    IEnumerator wait(){
        yield return new WaitForSeconds(1F);
        transform.GetComponent<Image>().raycastTarget = true;
        playT = false;
    }
    #endregion

    #region === Ngui Event Function===

    public void OnPointerDown(PointerEventData eventData)
	{

        if (playT)
        {
            return;
        }

        // Set even when the early return below fires, so once the strip is placed a drag can still
        // move it.
        isTouchBegin = true;

		soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main);

        if (startShowEffect)
        {
            return;
        }

        SetDragToolParent(true);

		// This class inverts the flag: true deactivates the helper objects.
		HideTargetObjs(true);
        ChangeTransform(true, eventData.position);

        GetComponent<CanvasGroup>().blocksRaycasts = false;

        this.dressController.mCurCharacterController.MakeCharacterFaceToCamera();

        // Restarts CloseEyes only if layer 0 is not already in that state, so the eyes do not
        // close again.
        if (!MC.GetCurrentAnimatorStateInfo(0).IsName("CloseEyes"))
        {
            MC.Play("CloseEyes",0,0);
        }
    }

	public void OnPointerUp(PointerEventData eventData)
	{

        if (startShowEffect)
        {
            
            return;
        }

        if (playT)
        {
            return;
        }

        if (!isTouchBegin)
        {
            return;
        }
        isTouchBegin = false;
        // Records the category as having shown its tip and hides it; later registrations skip the
        // tip.
        FinishedTip();
        SetDragToolParent(false);

        // The clean-main-paint signal fires only after the 0.2-second tween ends.
        LeanTween.moveLocal(gameObject,targetPutPos,0.2F).setOnComplete(ProcessCleanMainMaskPaint);

        gameData.spaDropItemInUse = true;

        // A value above zero turns the bar on and lets Update begin filling; 0 would leave it
        // hidden.
        SetProcessBarValue(0.01F);
        playT = true;

        transform.GetComponent<Image>().raycastTarget = false;
        StartCoroutine(ProcessSpecialTools());
    }

    IEnumerator ProcessSpecialTools()
    {
        // Shrinks the parents of the other registered strips so only this one stays on screen.
        foreach (Transform pTrans in gameData.listNoseStripTrans)
        {
            if (transform != pTrans)
            {
                pTrans.parent.localScale = Vector3.zero;
            }
        }

		soundManager.PlaySound(CustomSoundMapping.Map.PimpleSwab, SoundLayer.Main);

        yield return new WaitForEndOfFrame();

        // Waits one frame, then turns raycast blocking back on; it was switched off at press time.
        GetComponent<CanvasGroup>().blocksRaycasts = true;

        startShowEffect = true;

        // The first blink comes 4 seconds after the drop, about when the bar is full, then
        // alternates every 0.5 seconds until a drag sets stopShowEffect.
        float timeDuration = Time.time + 4F;
        bool colorStatus = false;
        while (startShowEffect && !stopShowEffect)
        {
            if (timeDuration < Time.time)
            {
                timeDuration = Time.time + 0.5F;

                Color pColor = selfImage.color;
                pColor.a = colorStatus ? 255 : 0;
                selfImage.color = pColor;
                colorStatus = !colorStatus;
            }
            yield return new  WaitForEndOfFrame();
        }

        // Leaves the image fully visible whatever phase the blink stopped in.
        selfImage.color = Color.white;
    }
    
    void ProcessCleanMainMaskPaint()
    {
		cleanMainPaintSignal.Dispatch (targetCategoryType, true);
    }

    public void OnBeginDrag(PointerEventData eventData)
	{
        if (playT)
        {
            return;
        }

        if (startShowEffect)
		{
            stopShowEffect = true;

			soundManager.PlaySound(CustomSoundMapping.Map.Nosestripdown, SoundLayer.Main);

			// Fires the category-over signal only once per instance, even if the strip is dragged
			// again.
			if (!isCategoryFinished)
            {
                isCategoryFinished = true;

                TallenorSignals.SpaCategoryOverSignal.Dispatch(this.targetCategoryType);
            }
		}
    }

    public void OnDrag(PointerEventData eventData)
	{
        if (playT)
        {
            return;
        }

        if (!isTouchBegin)
        {
            return;
        }

        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
        transform.position = transform.TransformPoint(toolPosOffSet);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
        if (playT)
        {
            return;
        }

        if (!isTouchBegin)
        {
            return;
        }

		// Removing a placed strip hides its parent, frees the in-use flag, opens the eyes if
		// closed and may jump to the next category.
		if (startShowEffect)
		{
			gameData.spaDropItemInUse = false;
            transform.parent.localScale = Vector3.zero;

			if (MC.GetCurrentAnimatorStateInfo (0).IsName("CloseEyes"))
			{
				MC.Play ("OpenEyes", 0, 0);
			}

            ProcessCategoryOver();
		}
	}
    #endregion

    #region === Private Function===
    /// <summary>
    /// Inits the position of the put tools data.
    /// </summary>
    void InitPutToolsData()
	{
        // Adds this transform to the shared list that ProcessSpecialTools walks.
        gameData.listNoseStripTrans.Add(transform);
	}

    /// <summary>
    /// Any plate change hides the strip, whatever category is passed.
    /// </summary>
    void ShowOrHideSpaPlateEvent(bool pIsShow,AssetCategoryType pCategoryType)
    {
    	gameData.spaDropItemInUse = false;
        transform.localScale = Vector3.zero;
    }

    void HideTargetObjs(bool pStatus)
    {
        for (int i = 0; i < hideObjs.Length; i++)
        {
            hideObjs[i].SetActive(!pStatus);
        }
    }

    void SetDragToolParent(bool pStatus)
    {
        dragParentImage.enabled = pStatus;

        Transform targetParentTrans = pStatus ? dragParentImage.transform : recordParentTrans;
        transform.SetParent(targetParentTrans);
    }

    void SetProcessBarValue(float pValue)
    {
		processBarImage.gameObject.SetActive (pValue > 0F);

        processBarImage.fillAmount = pValue;
    }

    void ChangeTransform(bool pStatus,Vector3 pPos)
    {
        transform.localScale = pStatus ? changeScale : recordScale;
        transform.localEulerAngles = pStatus ? changeAngle : recordEurAngle;

        if (pStatus)
        {
            transform.position = uiCamera.ScreenToWorldPoint(pPos);
            transform.position = transform.TransformPoint(toolPosOffSet);
        }
        else
        {
            transform.localPosition = recordPos;
        }
    }

    void ProcessCategoryOver()
	{
		// Moves on only for categories listed in listSpaOverCategory.
		if (!gameData.listSpaOverCategory.Contains (this.targetCategoryType))
		{
			return;
		}

		TallenorSignals.SpaCategoryButtonSelectByNameSignal.Dispatch(gameData.GetNextSpaCategoryName(this.targetCategoryType));
	}

	/// <summary>
	/// Inits the tip data.
	/// </summary>
	void InitTipData()
	{
		// Shows the tip only if this category has not yet been recorded as seen.
		if (!gameData.listSpaTipCategoryDatas.Contains (this.targetCategoryType))
		{
			TallenorSignals.ShowOrHideToolTipSignal.Dispatch(this.targetCategoryType,true);
		}
	}

	/// <summary>
	/// Hides the tip data.
	/// </summary>
	void HideTipData()
	{
		TallenorSignals.ShowOrHideToolTipSignal.Dispatch(this.targetCategoryType,false);
	}

	/// <summary>
	/// Finisheds the tip.
	/// </summary>
	void FinishedTip()
	{
		if (!gameData.listSpaTipCategoryDatas.Contains(this.targetCategoryType))
		{
			gameData.listSpaTipCategoryDatas.Add(this.targetCategoryType);

			HideTipData();
		}
	}

    #endregion

}
