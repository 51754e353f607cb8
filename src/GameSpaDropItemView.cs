/*
 * Lets the player drag a spa tool and drop it onto one of two fixed slots stored in shared
 * GameData. Pressing lifts the tool onto a drag layer, hides its helper objects and enlarges it;
 * releasing puts it back under its own parent and snaps it to the free slot nearest on x. The slot
 * list is owned by GameData, so each placement removes a slot for every mask item that reads it. A
 * nozzle-status or plate signal later returns the tool to its recorded pose, or hides it once no
 * slots are left.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using Debug = UnityEngine.Debug;

public class GameSpaDropItemView : GameView, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	public AssetCategoryType targetCategoryType;
	public GameObject[] hideObjs;

    /// <summary>
    /// Pose captured in OnRegister; ChangeTransform(false, …) and the nozzle reset restore these
    /// values.
    /// </summary>
    private Vector3 recordScale;
    private Vector3 recordPos;

	/// <summary>
	/// Offset in the tool's own local space, applied with TransformPoint after the tool is placed
	/// at the pointer, so it scales and rotates with the tool.
	/// </summary>
	public Vector3 toolPosOffSet;
	public Vector3 toolRayPos;

	/// <summary>
	/// Scale while dragging, further multiplied by 0.8 in ChangeTransform.
	/// </summary>
	public Vector3 changeScale = Vector3.one;
	public Vector3 changeAngle;
    private Vector3 recordEurAngle;


    private Image dragParentImage;
	private Transform recordParentTrans;


    #region === Extern Call Paramater===
    [Inject]
    public GamePlayerDressController dressController { get; set; }

	[Inject]
	public GameData gameData { get; set; }

    [Inject]
    public SoundManager soundManager {get; set;}
    #endregion

    Camera uiCamera;

    #region === Init===
    protected override void OnRegister()
    {
        base.OnRegister();

        recordScale = transform.localScale;
        recordPos = transform.localPosition;
		recordEurAngle = transform.localEulerAngles;
        recordParentTrans = transform.parent;

        InitPutToolsData();

		// Shared drag layer found by name; its Image is only enabled while a tool is held.
		dragParentImage = GameObject.Find("Spa_ToolsDragParent").GetComponent<Image>();

		TallenorSignals.SpaNozzleStatusSignal.AddListener(SpaNozzleStatusEvent);
		TallenorSignals.SpaShowOrHidePlateSignal.AddListener(ShowOrHideSpaPlateEvent);
    }

    protected override void OnUnRegister()
    {
        dragParentImage = null;
        recordParentTrans = null;

		TallenorSignals.SpaNozzleStatusSignal.RemoveListener(SpaNozzleStatusEvent);
		TallenorSignals.SpaShowOrHidePlateSignal.RemoveListener(ShowOrHideSpaPlateEvent);

        // Removal from the shared list does nothing if this transform was never added.
        gameData.listNoseStripTrans.Remove(transform);

        base.OnUnRegister();
    }

	void Start()
	{
        // Taken from the parent canvas hierarchy in Start, so it is set before any pointer event
        // needs it.
        uiCamera = GetComponentInParent<Camera>();
	}
    #endregion

    #region === Ngui Event Function===

    public void OnPointerDown(PointerEventData eventData)
	{
        soundManager.PlaySound(CustomSoundMapping.Map.Cucumber, SoundLayer.Main);

        SetDragToolParent(true);

		HideTargetObjs(false);
        ChangeTransform(true, eventData.position);

        // Stops the dragged tool from catching raycasts so targets beneath it still receive
        // pointer events.
        GetComponent<CanvasGroup>().blocksRaycasts = false;

        this.dressController.mCurCharacterController.MakeCharacterFaceToCamera();
    }

	public void OnPointerUp(PointerEventData eventData)
	{
        SetDragToolParent(false);

		HideTargetObjs(true);

		ProsscessPutTools();
    }

	public void OnBeginDrag(PointerEventData eventData)
	{
		switch (this.targetCategoryType)
		{
		    case AssetCategoryType.Spa_Mask:
				dressController.mCurCharacterController.characterAnimator.Play("CloseEyes", 0);
                break;
		}
    }

	public void OnDrag(PointerEventData eventData)
	{
        // Places the tool at the pointer on the UI camera's plane, then moves it by toolPosOffSet
        // measured in its own rotated and scaled space.
        transform.position = uiCamera.ScreenToWorldPoint(eventData.position);
		transform.position = transform.TransformPoint(toolPosOffSet);
	}

	public void OnEndDrag(PointerEventData eventData)
	{
	
	    }
    #endregion

    #region === Private Function===
    /// <summary>
    /// Inits the position of the put tools data.
    /// </summary>
    void InitPutToolsData()
	{
		// Only the mask category has slots; it replaces the shared list with a new two-slot list
		// each time it runs.
		switch (this.targetCategoryType)
		{
		    case AssetCategoryType.Spa_Mask:
				gameData.listSpaPutPos = new List<Vector3>();
				gameData.listSpaPutPos.Add(new Vector3(-190F, 335F, 0F));
				gameData.listSpaPutPos.Add(new Vector3(-385F, 335F, 0F));
                break;
		}
	}

	/// <summary>
	/// Prosses the put tools.
	/// </summary>
	void ProsscessPutTools()
	{
		Vector3 targetPos = Vector3.zero;

		// Only the x distance counts. If the tool ends at local x = -250, -190 is 60 away and -385
		// is 135 away, so -190 is chosen.
		float recordLen;
		float curLen;

		switch (this.targetCategoryType)
		{
		    case AssetCategoryType.Spa_Mask:
                recordLen = 1000F;
				// If the list is empty, targetPos stays Vector3.zero, the Remove call finds
				// nothing and the tool tweens to the local origin.
				foreach (Vector3 pPos in gameData.listSpaPutPos)
				{
					curLen = Mathf.Abs(pPos.x - transform.localPosition.x);
					if (curLen < recordLen)
					{
						targetPos = pPos;
						recordLen = curLen;
					}
				}

                // The chosen slot is removed so the next placement goes to the other one.
                gameData.listSpaPutPos.Remove(targetPos);

				LeanTween.moveLocal(gameObject, targetPos, 0.2F);

				gameData.spaDropItemInUse = true;

				this.dressController.mCurCharacterController.characterAnimator.Play("CloseEyes", 0);
                break;
		}

    }

    /// <summary>
    /// true clears the in-use flag. For the mask, any slot left restores the two slots and the
    /// tool's pose and makes it clickable again; with none left the tool shrinks to zero scale.
    /// </summary>
    void SpaNozzleStatusEvent(bool pStatus)
    {
        if (pStatus)
		{
			gameData.spaDropItemInUse = false;

			switch (this.targetCategoryType)
			{
			    case AssetCategoryType.Spa_Mask:
					if (gameData.listSpaPutPos.Count > 0)
					{
						InitPutToolsData();
                        ChangeTransform(false, recordPos);
                        GetComponent<CanvasGroup>().blocksRaycasts = true;
                    }
					else
					{
						transform.localScale = Vector3.zero;
					}
                    break;
			}
        }
    }

    private void ShowOrHideSpaPlateEvent(bool pIsShow, AssetCategoryType pCategoryType)
    {
        // Ignores both arguments and treats any plate change like the nozzle switching on, then
        // replays OpenEyes from its first frame.
        SpaNozzleStatusEvent(true);
		this.dressController.mCurCharacterController.characterAnimator.Play("OpenEyes", 0,0);
    }

    /// <summary>
    /// true shows and false hides the helper objects, so they are hidden for the whole press.
    /// </summary>
    void HideTargetObjs(bool pStatus)
	{
		for (int i = 0; i < hideObjs.Length; i++)
		{
            hideObjs[i].SetActive(pStatus);
        }
    }

    void SetDragToolParent(bool pStatus)
    {
        dragParentImage.enabled = pStatus;

        // SetParent keeps the world position, so OnPointerUp reads localPosition in the original
        // parent's space.
        Transform targetParentTrans = pStatus ? dragParentImage.transform : recordParentTrans;
        transform.SetParent(targetParentTrans);
    }

    void ChangeTransform(bool pStatus,Vector3 pPos)
    {
        transform.localScale = pStatus ? changeScale * 0.8F : recordScale;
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

    #endregion

}
