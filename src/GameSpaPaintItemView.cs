/*
 * Drives one draggable spa tool in the UI. Pressing lifts it under a drag parent, hides the listed
 * objects and sets up a paint kit for its category; dragging moves it with the pointer and
 * raycasts a point on the tool against the face mesh to paint, erase or pop pimples at texture
 * coordinates; releasing restores its transform. Progress is kept as lists of texture-coordinate
 * checkpoints on the shared GameData: each nearby hit removes one, and an emptied list dispatches
 * signals that mark the category over. At drag end a finished category plays a reaction and
 * selects the next category.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

public class GameSpaPaintItemView : TabTale.GameView,IPointerDownHandler,IPointerUpHandler,IBeginDragHandler,IDragHandler,IEndDragHandler
{  
	[Inject]
    public GamePlayerDressController dressController{ get; set; }
    [Inject]
    public GameMakeupController makeupController{ get; set; }
    [Inject]
    public TallenorMakeupPaintKit makeupPaintKit{ get; set; }
    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public SpaCleanMainPaintSignal cleanMainPaintSignal { get; set; }

    [Inject]
    public TabTale.SoundManager soundManager { get; set; }

    /// <summary>
    /// Selects the branch taken in nearly every handler below, so one component serves every spa
    /// tool type.
    /// </summary>
    public AssetCategoryType targetCategoryType ;
    /// <summary>
    /// Deactivated while the tool is held and reactivated on release.
    /// </summary>
    public GameObject[] hideObjs;

    /// <summary>
    /// These three values are captured at registration and written back on release, so the tool
    /// returns to its slot however it was moved.
    /// </summary>
    private Vector3 recordScale;
    private Vector3 recordPos;
    /// <summary>
    /// Local-space offset applied after placing the tool at the pointer, so the tool sits away from
    /// the finger.
    /// </summary>
    public Vector3 toolPosOffSet;
    /// <summary>
    /// Local point on the tool that is projected back to screen space as the paint ray's origin, so
    /// the tool's working end paints rather than the pointer position.
    /// </summary>
    public Vector3 toolRayPos;
    private Vector3 recordEurAngle;
    public Vector3 changeAngle;
    public Vector3 changeScale = Vector3.one;

    private Image dragParentImage;
    private Transform recordParentTrans;

	private CapsuleCollider capsuleCollider;

	public Texture2D brushMask;
  	public Texture2D eraseMask;
	public Texture2D canvasMask;

	/// <summary>
	/// Set once a category's checkpoints are all cleared; ProcessCategoryOver needs it, and it
	/// stops Pouch/Concealer from dispatching the over signal twice.
	/// </summary>
	private bool isCategoryFinished =false;

    private ParticleSystem singleEffectParticle;
    private Camera uiCamera;

    /// <summary>
    /// Indices removed from the pimple position lists during a drag; the next drag start hides the
    /// matching tip images and then clears this list.
    /// </summary>
    private List<int > listRemovePimple;

	//Master Initiations
  	protected override void OnRegister ()
    {
      base.OnRegister();
      recordScale = transform.localScale;
      recordPos = transform.localPosition;
	  recordEurAngle = transform.localEulerAngles;
	  // The original parent is kept because SetDragToolParent moves the tool under the drag parent
	  // while held.
	  recordParentTrans = transform.parent;

	  TallenorSignals.SpaShowOrHidePlateSignal.AddListener (ShowOrHideSpaPlateEvent);
      // Checkpoint lists and pimple resources must exist before any drag, since OnDrag reads them.
      InitPaintOverPosData();
      InitTipData();
    }

	protected override void OnUnRegister ()
	{
		TallenorSignals.SpaShowOrHidePlateSignal.RemoveListener (ShowOrHideSpaPlateEvent);
		HideTipData ();
		// Resets the spa kits so paint from this tool does not outlive the view.
		CleanPaintData ();
		capsuleCollider = null;
		brushMask = null;
		eraseMask= null;
		canvasMask =null;
		base.OnUnRegister ();
	}

	void Start()
	{
		dragParentImage = GameObject.Find ("Spa_ToolsDragParent").GetComponent<Image>();
		// The character's capsule collider is disabled while dragging, presumably so it does not
		// catch the face mesh raycasts.
		capsuleCollider = dressController.mCurCharacterController.GetComponent<CapsuleCollider>();
		uiCamera = GetComponentInParent<Camera> ();
	}

	//Drag responses and data execution
	public void OnPointerDown(PointerEventData eventData)
	{
        soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, TabTale.SoundLayer.Main, false);

        SetDragToolParent(true);
		HideTargetObjs (true);
		// Snaps the tool to the press point right away instead of waiting for the first drag
		// event.
		ChangeTransform(true,eventData.position);
		// Stops the held tool from blocking UI raycasts under the pointer.
		GetComponent<CanvasGroup>().blocksRaycasts = false;
		capsuleCollider.enabled = false;
		dressController.mCurCharacterController.MakeCharacterFaceToCamera ();

        // Both kits are set up on every press; each init returns early for categories it does not
        // handle, so only one kit ends up configured.
        InitMainMakeupKitData();
        InitPaintData ();
        PlayLoopAudio(true);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        SetDragToolParent(false);
        HideTargetObjs (false);
		capsuleCollider.enabled = true;
		GetComponent<CanvasGroup>().blocksRaycasts = true;
		// recordPos is passed only to fill the parameter; the false branch restores localPosition
		// and ignores it.
		ChangeTransform(false,recordPos);
		HideTipData ();
        PlayLoopAudio(false);
        PlayAudioEffect(false);
    }

	public void OnBeginDrag (PointerEventData eventData)
	{ 
		if (targetCategoryType == AssetCategoryType.Spa_Pimple) {
			// The pimple tool is rotated only once dragging starts, not on press.
			GetComponent<RectTransform> ().localRotation = Quaternion.Euler (changeAngle);
		} 
		dressController.mCurCharacterController.characterAnimator.Play("CloseEyes",0);
		InitPimpleTip ();
	}

	public void OnDrag (PointerEventData eventData)
	{
		// Place at the pointer first, then shift by the local offset, which depends on the
		// rotation and scale just set.
		transform.position = uiCamera.ScreenToWorldPoint (eventData.position);
		transform.position = transform.TransformPoint (toolPosOffSet);
		// Worked case: with toolRayPos (0,0,0) the ray starts at the tool's pivot; a non-zero
		// value moves the ray origin to that local point on the tool.
		Vector3 rayPos =uiCamera.WorldToScreenPoint (transform.TransformPoint (toolRayPos));
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Cleanser:
		case AssetCategoryType.Spa_Mask:
			  ProcessPaintMaskUpdate (rayPos);
			break;
		case AssetCategoryType.Spa_Pimple:
		case AssetCategoryType.Spa_PimpleSwab:
			  ProcessCleanPimplePaint (rayPos);
			  break;
		case AssetCategoryType.Spa_Pouch:
		case AssetCategoryType.Spa_Concealer:
			  ProcessCleanMainMaskPaint (rayPos);
			  break;
		}
	}

	public void OnEndDrag (PointerEventData eventData)
	{
		// While a drop item is in use the drag-end reactions are skipped entirely, including
		// reopening the eyes.
		if (gameData.spaDropItemInUse)
			return;

		dressController.mCurCharacterController.characterAnimator.Play ("OpenEyes", 0, 0);

		bool checkNeedOver = true;
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Cleanser:
		case AssetCategoryType.Spa_Mask:
			// Cleanser and Mask finish through CheckHitOverPos signals during the drag, so they
			// skip the end-of-drag category check.
			checkNeedOver = false;
			break;
		case AssetCategoryType.Spa_Pimple:
			GetComponent<RectTransform> ().rotation = Quaternion.Euler (recordEurAngle);
			break;
		case AssetCategoryType.Spa_Concealer:
            GetComponentInChildren<ParticleSystem>().Stop();
            break;
		}

		if (checkNeedOver) {
			ProcessCategoryOver ();
		}
	}

	//Detailed Process Handling

	#region 
	/// <summary>
	/// Input向量 处理
	/// </summary>
	private void ProcessPaintMaskUpdate(Vector3 pPaintPos)
	{
		// The ray uses the main camera even though rayPos came from the UI camera, so both cameras
		// must share screen space.
		Ray ray = Camera.main.ScreenPointToRay (pPaintPos);

		MeshCollider meshCollider =makeupController.SpaTargetTrans.GetComponent<MeshCollider>();
		RaycastHit hit;

		if (meshCollider.Raycast (ray, out hit, Mathf.Infinity)) 
		{ 
			// The spa kit paints in normal mode for Cleanser and Mask; when the ray leaves the
			// mesh, PaintEnd ends the stroke.
			makeupController.mSpaKit.Paint (hit.textureCoord);
			CheckHitOverPos(hit.textureCoord);
            PlayAudioEffect(true);
        } else
        {
			makeupController.mSpaKit.PaintEnd ();
            PlayAudioEffect(false);
        }
	}
	private void ProcessCleanPimplePaint(Vector3 pPaintPos)
	{
		Ray ray = Camera.main.ScreenPointToRay (pPaintPos);

		MeshCollider meshCollider =makeupController.SpaTargetTrans.GetComponent<MeshCollider>();
		RaycastHit hit;

		if (meshCollider.Raycast (ray, out hit, Mathf.Infinity)) 
		{ 
			Vector2 texturePos = hit.textureCoord;
			if (targetCategoryType == AssetCategoryType.Spa_Pimple) {
				for (int i = 0; i < gameData.listPimeplePos.Count; i++) {
					// A squared distance under 0.0002 means the hit must fall within about 0.014
					// UV units of a pimple, e.g. (0.50,0.50) against (0.51,0.50) gives 0.0001 and
					// counts.
					if (Vector2.SqrMagnitude (gameData.listPimeplePos [i] - texturePos) < 0.0002f) {
						makeupPaintKit.Paint (gameData.listPimeplePos [i]);
						makeupPaintKit.PaintEnd ();
						// Removing the matched entry means each pimple is popped once; the break
						// stops the loop so indices stay valid after the removal.
						gameData.listPimeplePos.RemoveAt (i);
						listRemovePimple.Add (i);

						// Screen position z is the distance from the UI camera used by
						// ScreenToWorldPoint, placing the particle 3.2 units in front of it.
						pPaintPos.z = 3.2f;
						singleEffectParticle.transform.position = uiCamera.ScreenToWorldPoint (pPaintPos);
						singleEffectParticle.Play ();

                            soundManager.PlaySound(CustomSoundMapping.Map.PimpleNeedle, TabTale.SoundLayer.Main, false);

                            dressController.mCurCharacterController.characterAnimator.Play("face_pain", 0, 0);
						CheckHitOverPos (texturePos);
						FinishedTip ();
						break;
					}
				}
			} else {
				// Same flow as the pimple branch, but against the swab's own list and with the
				// swab sound.
				for (int i = 0; i < gameData.listPimepleSwabPos.Count; i++) {
					if (Vector2.SqrMagnitude (gameData.listPimepleSwabPos [i] - texturePos) < 0.0002f) {
						makeupPaintKit.Paint (gameData.listPimepleSwabPos [i]);
						makeupPaintKit.PaintEnd ();
						gameData.listPimepleSwabPos.RemoveAt (i);
						listRemovePimple.Add (i);

						pPaintPos.z = 3.2f;
						singleEffectParticle.transform.position = uiCamera.ScreenToWorldPoint (pPaintPos);
						singleEffectParticle.Play ();

                            soundManager.PlaySound(CustomSoundMapping.Map.PimpleSwab, TabTale.SoundLayer.Main, false);

                            dressController.mCurCharacterController.characterAnimator.Play("face_pain", 0, 0);
						CheckHitOverPos (texturePos);
						FinishedTip ();
						break;
					}
				}
			}
		} 
	}


	private void ProcessCleanMainMaskPaint(Vector3 pPaintPos)
	{
		Ray ray = Camera.main.ScreenPointToRay (pPaintPos);

		MeshCollider meshCollider = makeupController.SpaTargetTrans.GetComponent<MeshCollider>();
		RaycastHit hit;

		if (meshCollider.Raycast (ray, out hit, Mathf.Infinity)) { 

			// Here the main makeup kit is in erase mode, set by InitMainMakeupKitData, so strokes
			// remove paint from the chosen layer.
			makeupPaintKit.Paint (hit.textureCoord);
			CheckHitOverPos (hit.textureCoord);
			FinishedTip ();
            PlayAudioEffect(true);
            // Only the Concealer starts its child particle effect; leaving the mesh stops any
            // child effect for either tool.
            if (targetCategoryType == AssetCategoryType.Spa_Concealer && !GetComponentInChildren<ParticleSystem>().isPlaying)
            {
                GetComponentInChildren<ParticleSystem>().Play();
            }
        } else {
			makeupPaintKit.PaintEnd ();
            PlayAudioEffect(false);
            if (GetComponentInChildren<ParticleSystem>() != null)
            {
                GetComponentInChildren<ParticleSystem>().Stop();
            }
        }
	}
	#endregion

	/// <summary>
	/// Fills fixed texture-coordinate checkpoints that the Pouch and Concealer strokes must pass
	/// near; each new list replaces the one on GameData.
	/// </summary>
	private void InitPaintOverPosData()
	{
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Pouch:
			gameData.listSpaPaintPos = new List<Vector2> ();
			gameData.listSpaPaintPos.Add (new Vector2 (0.3281f, 0.375f));
			gameData.listSpaPaintPos.Add (new Vector2 (0.4023f, 0.375f));
			gameData.listSpaPaintPos.Add (new Vector2 (0.7109f, 0.3789f));
			gameData.listSpaPaintPos.Add (new Vector2 (0.7871f, 0.375f));
			break;
		case AssetCategoryType.Spa_Concealer:
			gameData.listSpaPaintPos = new List<Vector2> ();
			gameData.listSpaPaintPos.Add (new Vector2 (0.3555f, 0.3047f));
			gameData.listSpaPaintPos.Add (new Vector2 (0.4082f, 0.3477f));
			gameData.listSpaPaintPos.Add (new Vector2 (0.7441f, 0.3262f));
			gameData.listSpaPaintPos.Add (new Vector2 (0.7813f, 0.3066f));
			break;
		case AssetCategoryType.Spa_Pimple:
			// Pimple tools find a particle system among the parent's children, which may be a
			// sibling of this tool rather than its own child.
			singleEffectParticle = transform.parent.GetComponentInChildren<ParticleSystem>();
			if (gameData.curRole == GameCharacterTypes.Bella) {
				// For Bella the serialized canvasMask is replaced with a loaded texture; other
				// roles keep the Inspector value.
				canvasMask =  Resources.Load ("Spa/pimple_003", typeof(Texture)) as Texture2D; 
			} 
			listRemovePimple = new List<int> ();
			break;
		case AssetCategoryType.Spa_PimpleSwab:
			singleEffectParticle = transform.parent.GetComponentInChildren<ParticleSystem>();
			if (gameData.curRole == GameCharacterTypes.Bella) {
				canvasMask =  Resources.Load ("Spa/pimple_004", typeof(Texture)) as Texture2D; 
			} 
			listRemovePimple = new List<int> ();
			break;
		}
	}

    /// <summary>
    /// Removes the first checkpoint close to the hit and, once a list is empty, dispatches
    /// completion signals; the radius differs by category.
    /// </summary>
    private void CheckHitOverPos(Vector2 pTargetPos)
    {
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Cleanser:
		case AssetCategoryType.Spa_Mask:
			for (int i = 0; i < gameData.listSpaPaintPos.Count; i++) {
				// 0.0036 is a squared radius of 0.06 UV units; completion dispatches
				// SpaCategoryOverSignal with None rather than the category.
				if (Vector2.SqrMagnitude (gameData.listSpaPaintPos [i] - pTargetPos) < 0.0036f) {
					gameData.listSpaPaintPos.RemoveAt (i);
					if (gameData.listSpaPaintPos.Count == 0) {
							cleanMainPaintSignal.Dispatch (targetCategoryType, true);
						TallenorSignals.SpaCategoryOverSignal.Dispatch (AssetCategoryType.None);
					}
					Debug.LogWarning (targetCategoryType + " num " + gameData.listSpaPaintPos.Count);
					break;
				}
			}
			break;
		case AssetCategoryType.Spa_Pouch:
		case AssetCategoryType.Spa_Concealer:
			for (int i = 0; i < gameData.listSpaPaintPos.Count; i++) {
				// 0.004 is a squared radius of about 0.063 UV units.
				if (Vector2.SqrMagnitude (gameData.listSpaPaintPos [i] - pTargetPos) < 0.004f) {
					gameData.listSpaPaintPos.RemoveAt (i);
					Debug.LogWarning (targetCategoryType + " num " + gameData.listSpaPaintPos.Count);
					if (gameData.listSpaPaintPos.Count == 0) {
						// Guards the over signal so it fires once, while the clean-paint signal is
						// still dispatched each time the empty condition is reached.
						if (!isCategoryFinished) {
							 isCategoryFinished = true;
							TallenorSignals.SpaCategoryOverSignal.Dispatch (targetCategoryType);
						}
						Debug.Log ("Concealer out");
   							cleanMainPaintSignal.Dispatch (targetCategoryType, true);
					}
					break;
				}
			}
			break;
		case AssetCategoryType.Spa_Pimple:
		case AssetCategoryType.Spa_PimpleSwab:
			// Both pimple lists must be empty, so neither pimple tool finishes until the other
			// tool's points are gone too.
			if (gameData.listPimeplePos.Count == 0 && gameData.listPimepleSwabPos.Count == 0 && 
				!gameData.listSpaOverCategory.Contains(targetCategoryType)) {
					TallenorSignals.SpaCategoryOverSignal.Dispatch(targetCategoryType);
				isCategoryFinished = true;
			}
			break;
		}
    }


	private void HideTargetObjs(bool pStatus)
	{
		for (int i = 0; i < hideObjs.Length; i++) {
			// true hides the objects, false shows them again.
			hideObjs [i].SetActive (!pStatus);
		}
	}
	private void SetDragToolParent(bool pStatus)
	{
		dragParentImage.enabled = pStatus;
		// The drag parent's image is shown only while a tool is held.
		Transform temTrans = pStatus ? dragParentImage.transform : recordParentTrans;
		transform.SetParent (temTrans);
	}

    #region Signal Response
    private void ShowOrHideSpaPlateEvent(bool pIsShow,AssetCategoryType pCategoryType)
	{
        // Any show/hide of the spa plate resets the spa kits, whatever the arguments.
        CleanPaintData();
	}

    #endregion

    #region Local Functions
    private void ChangeTransform(bool pStatus,Vector3 pPos)
	{
		// true applies the held scale and angle and places the tool at the screen point; false
		// restores all recorded values.
		transform.localScale = pStatus ? changeScale : recordScale;
		transform.localEulerAngles = pStatus ? changeAngle : recordEurAngle;

		if (pStatus) {
			transform.position = uiCamera.ScreenToWorldPoint (pPos);
			transform.position = transform.TransformPoint (toolPosOffSet);
		} else {
			transform.localPosition = recordPos;
		}
	}

  	private void ProcessCategoryOver()
	{
		// Both conditions are needed: the category must already be listed as over on GameData and
		// this view must have set its own finished flag.
		if (!gameData.listSpaOverCategory.Contains (targetCategoryType) || !isCategoryFinished)
			return;

		// Integer Random.Range excludes the max, so blend is 0 to 6; pimple tools always use 4.
		int blend = Random.Range (0, 7);
		if (targetCategoryType == AssetCategoryType.Spa_Pimple || targetCategoryType == AssetCategoryType.Spa_PimpleSwab) {
			blend = 4;
		}
			dressController.mCurCharacterController.characterAnimator.SetFloat("Blend", blend );
			dressController.mCurCharacterController.characterAnimator.Play("Blend Tree", 0 ,0);
		// Moves the player on to the category GameData lists after this one.
		TallenorSignals.SpaCategoryButtonSelectByNameSignal.Dispatch (gameData.GetNextSpaCategoryName (targetCategoryType));
	}

    private void InitMainMakeupKitData()
    {
		// Without a target mesh the kit is left untouched, and the drag raycasts would have
		// nothing to hit.
		if (makeupController.SpaTargetTrans == null)
			return;

		bool waving = true;

		makeupPaintKit = makeupController.mMainMakeupKit;
		// Erase mode means these tools remove paint from their layer rather than add it.
		makeupPaintKit.IsEraseMode = true;
		float size = 32f;

		TallenorMakeupPattern.FillMode fillMode = TallenorMakeupPattern.FillMode.BrushArea;
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Pimple:
			makeupPaintKit.SetCurrentCanvasLayer (1);
			break;
		case AssetCategoryType.Spa_PimpleSwab:
			makeupPaintKit.SetCurrentCanvasLayer (101);
			break;
		case AssetCategoryType.Spa_Pouch:
			makeupPaintKit.SetCurrentCanvasLayer (5);
			// Pouch and Concealer fill from the whole canvas mask, and Concealer uses a 64 brush
			// instead of 32.
			fillMode = TallenorMakeupPattern.FillMode.CanvasArea;
			break;
		case AssetCategoryType.Spa_Concealer:
			makeupPaintKit.SetCurrentCanvasLayer (6);
			fillMode = TallenorMakeupPattern.FillMode.CanvasArea;
			size = 64f;
			break;
		default:
			waving = false;
			break;
		}

		// Categories outside the switch keep whatever brush and mask the kit already had.
		if (!waving)
			return;

		makeupPaintKit.CurrentBrush = new TallenorMakeupBrush (brushMask);
		makeupPaintKit.CurrentPaintMask = new TallenorMakeupMask (canvasMask);
		makeupPaintKit.CurrentPattern = new TallenorMakeupPattern (canvasMask, fillMode);
		makeupPaintKit.CurrentBrush.Size = size;
	}

	private void InitPaintData()
	{
		bool waving = false;
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Cleanser:
			makeupController.mSpaKit.CurrentStepType = MakeupStepType.FacePainting;
			makeupController.mSpaKit.SetCurrentCanvasLayer (7);
			waving = true;
			break;
		case AssetCategoryType.Spa_Mask:
			makeupController.mSpaKit.CurrentStepType = MakeupStepType.EyeShadow;
			makeupController.mSpaKit.SetCurrentCanvasLayer (3);
			waving = true;
			break;
		}

		if (!waving)
			return;
		
		makeupController.mSpaKit.IsEraseMode = false;
        makeupController.mSpaKit.CurrentBrush = new TallenorMakeupBrush(brushMask);
        // Integer division takes half the mask width rounded up, e.g. a 63-pixel mask gives 32 and
        // a 64-pixel mask gives 32.
        makeupController.mSpaKit.CurrentBrush.Size = (brushMask.width + 1) / 2;;
		makeupController.mSpaKit.CurrentPaintMask = new TallenorMakeupMask (canvasMask);
		makeupController.mSpaKit.CurrentPattern = new TallenorMakeupPattern (canvasMask, TallenorMakeupPattern.FillMode.CanvasArea);
	}

	private void CleanPaintData()
	{
		makeupController.ResetSpa ();
		makeupController.ClearMakupDataAssets();
	}

	/// <summary>
	/// 生成点刺和棉签要去除的点
	/// </summary>
	private void InitPimpleTip()
	{
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Pimple:
		case AssetCategoryType.Spa_PimpleSwab:
			// Tip images are shown and trimmed only until the category is marked in
			// listSpaTipCategoryDatas.
			if (!gameData.listSpaTipCategoryDatas.Contains(targetCategoryType)) {
				TallenorSignals.ShowOrHideToolTipSignal.Dispatch (targetCategoryType, true);
				GameObject tipPimplesParent = GameObject.Find ("Tip_Pimples");
				if (tipPimplesParent != null) {
						// Collects the tip images in hierarchy order; removed pimple indices are
						// mapped onto this order.
						List<GameObject> listTipPimples = tipPimplesParent.GetComponentsInChildren<Image> ().Select (item => item.gameObject).ToList ();
					foreach (int removeIndex in listRemovePimple) {
						listTipPimples [removeIndex].SetActive (false);
						listTipPimples.RemoveAt (removeIndex);
					}
					listRemovePimple.Clear ();
				}
			}
			break;
		}
	}
	/// <summary>
	/// 初始化箭头指向
	/// </summary>
	private void InitTipData()
	{
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Pouch:
		case AssetCategoryType.Spa_Concealer:
			// Pouch and Concealer show their tip at registration, not on press, and only until
			// FinishedTip marks them.
			if (!gameData.listSpaTipCategoryDatas.Contains (targetCategoryType)) {
				TallenorSignals.ShowOrHideToolTipSignal.Dispatch  (targetCategoryType,true);
				gameData.isSpaTipShow = true;
				dressController.mCurCharacterController.characterAnimator.Play("Idle",0,0);
			}
			break;
		}
	}

	private void HideTipData()
	{
		gameData.isSpaTipShow = false;
		// Dispatched on every release and unregister, even if no tip was shown.
		TallenorSignals.ShowOrHideToolTipSignal.Dispatch (targetCategoryType, false);
	}

	private void FinishedTip()
	{
		switch (targetCategoryType) {
		case AssetCategoryType.Spa_Pouch:
		case AssetCategoryType.Spa_Concealer:
			// Pouch and Concealer are marked done on the first successful hit.
			if (!gameData.listSpaTipCategoryDatas.Contains (targetCategoryType)) {
				gameData.listSpaTipCategoryDatas.Add (targetCategoryType);
				HideTipData ();
			}
			break;
		case AssetCategoryType.Spa_Pimple:
			// Each pimple hit hides the tip, but the category is recorded as done only when its
			// list is empty, so the next drag start shows the tip again.
			if (!gameData.listSpaTipCategoryDatas.Contains (targetCategoryType)) {
				if (gameData.listPimeplePos.Count == 0) {
					gameData.listSpaTipCategoryDatas.Add (targetCategoryType);
				}
				HideTipData ();
			}
			break;
		case AssetCategoryType.Spa_PimpleSwab:
			if (!gameData.listSpaTipCategoryDatas.Contains (targetCategoryType)) {
				if (gameData.listPimepleSwabPos.Count == 0) {
					gameData.listSpaTipCategoryDatas.Add (targetCategoryType);
				}
				HideTipData ();
			}
			break;
		}
	}

    private void PlayLoopAudio(bool pStart)
    {
        // When the main layer is muted the tool's AudioSource is neither started nor stopped.
        if (soundManager.IsLayerMuted(TabTale.SoundLayer.Main))
            return;

        switch (targetCategoryType)
        {
            // Only the Pouch has a sound that loops for the whole press.
            case AssetCategoryType.Spa_Pouch:
                if(pStart)
                { GetComponent<AudioSource>().Play(); }
                else
                { GetComponent<AudioSource>().Stop(); }
                break;
        }
    }

    private void PlayAudioEffect(bool pStart)
    {
        if (soundManager.IsLayerMuted(TabTale.SoundLayer.Main))
            return;

        if (GetComponent<AudioSource>() == null)
            return;

        switch (targetCategoryType)
        {
            case AssetCategoryType.Spa_Cleanser:
            case AssetCategoryType.Spa_Mask:
            case AssetCategoryType.Spa_Concealer:
                // Starting only when not already playing keeps per-frame drag calls from
                // restarting the clip.
                if (pStart && !GetComponent<AudioSource>().isPlaying)
                {
                    GetComponent<AudioSource>().Play();
                }
                else if (!pStart)
                {
                    GetComponent<AudioSource>().Stop();
                }
                break;
        }
    }

    #endregion
}
