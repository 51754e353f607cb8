/*
 * Drives a spray nozzle that washes the face model: while the nozzle is dragged it paints into the
 * model's makeup canvas in erase mode, fades in a water overlay material and sprays particles.
 * Other objects move it by dispatching SpaMoveModelByPosSignal with a screen position; a negative
 * z ends the spray. Hits are checked against six fixed UV points, and once none remain the
 * category is reported finished; releasing then triggers a random character animation and selects
 * the next category. A plate signal shows the nozzle only for the cleanser and mask categories,
 * and each time resets the target points and water alpha.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using Debug = UnityEngine.Debug;

public class GameSpaNozzleItemView : GameView
{
    #region === Extern Call Paramater===
    [Inject]
    public GameMakeupController makeupController { get; set; }

    [Inject]
    public GamePlayerDressController dressController { get; set; }

    [Inject]
    public GameData gameData { get; set; }

	[Inject]
	public SpaCleanMainPaintSignal cleanMainPaintSignal { get; set; }

	[Inject]
    public SoundManager soundManager {get; set;}
    #endregion

	Camera mainCamera;

	public ParticleSystem waterParticle;

	AssetCategoryType curCategoryType;

    public Transform rayPos;
    public Vector3  shootPos;
    public Texture2D brushMask;
    public Texture2D eraseMask;
    /// <summary>
    /// Canvas masks used in erase mode, one for cleanser and one for mask; eraseMask is the brush
    /// shape.
    /// </summary>
    public Texture2D cleanserEraseCanvasMask;
    public Texture2D maskEraseCanvasMask;

    /// <summary>
    /// waterMat is the instantiated copy appended to the face renderer; paintWaterMat is the loaded
    /// source.
    /// </summary>
    Material paintWaterMat;
    Material waterMat;
    bool isCategoryFinished;


    void Update()
    {
        // Editor aid: draws the spray ray from shootPos in the Scene view for 0.2 seconds each
        // frame.
        Debug.DrawRay(shootPos, Camera.main.ScreenPointToRay(shootPos).direction, Color.green, 0.2F);

    }
    #region === Init===
    protected override void OnRegister()
    {
        base.OnRegister();

		// Starts at hidePos until a plate signal for cleanser or mask moves it to showPos.
		transform.localPosition = hidePos;

		TallenorSignals.SpaShowOrHidePlateSignal.AddListener(ShowOrHidePlateEvent);
		TallenorSignals.SpaMoveModelByPosSignal.AddListener(MovePosEvent);

		mainCamera = Camera.main;

		if (waterParticle == null)
		{
			waterParticle = GetComponentInChildren<ParticleSystem>();
		}

		waterParticle.playOnAwake = false;
		waterParticle.Stop ();

        InitPaintData();
    }

    protected override void OnUnRegister()
    {

		TallenorSignals.SpaMoveModelByPosSignal.RemoveListener(MovePosEvent);
		TallenorSignals.SpaShowOrHidePlateSignal.RemoveListener(ShowOrHidePlateEvent);

        CleanPaintData();
		brushMask = null;
		eraseMask = null;
		cleanserEraseCanvasMask = null;
		maskEraseCanvasMask = null;

		paintWaterMat = null;
		waterMat = null;

        base.OnUnRegister();
    }

    /// <summary>
    /// Inits the paint data.
    /// </summary>
    void InitPaintData()
    {
        // Does nothing until the face target exists; MovePosEvent calls it again when spraying
        // starts.
        if (makeupController.SpaTargetTrans == null)
		{
		    return;
		}

        // initWaterMat makes the water material append at most once per instance.
        if (initWaterMat)
        {
            return;
        }
        initWaterMat = true;

        // The material path depends on the current role.
        string path = gameData.curRole == GameCharacterTypes.Bella ? "Spa/spa_water_002" : "Spa/spa_water_001";
        paintWaterMat = Resources.Load(path, typeof(Material)) as Material;
        waterMat = Object.Instantiate(paintWaterMat);

        Material[] mats = makeupController.SpaTargetTrans.GetComponent<Renderer>().materials;
        // Copies the renderer's materials into an array one slot longer and puts the water copy
        // last, so it draws as an extra pass over the face.
        Material[] newMats = new Material[mats.Length + 1];

        for (int i = 0; i < mats.Length; i++)
        {
            newMats[i] = mats[i];
        }
        newMats[mats.Length] = waterMat;
        makeupController.SpaTargetTrans.GetComponent<Renderer>().materials = newMats;

        // Starts the overlay transparent; AddWaterColorAlpha fades it in while spraying hits the
        // face.
        Color pColor = waterMat.color;
        pColor.a = 0;
        waterMat.color = pColor;
    }

    bool initWaterMat;
    void AddWaterColorAlpha(bool pAdd = true)
    {
        if (waterMat == null)
        {
            return;
        }

        Color pColor = waterMat.color;
        // Adds 0.5 alpha per second of hits, so the overlay goes from 0 to fully opaque in 2
        // seconds; pAdd false sets it back to 0.
        pColor.a += Time.deltaTime * 0.5F;
		pColor.a = Mathf.Clamp(pColor.a, 0, 1);

        if (!pAdd)
        {
            pColor.a = 0;
        }

        waterMat.color = pColor;
    }

    /// <summary>
    /// Inits the erase data.
    /// </summary>
    void InitEraseData()
    {
        makeupController.mSpaKit.IsEraseMode = true;

        // Each category selects its own step type, canvas layer and erase mask. Any other category
        // keeps the kit's previous settings and only replaces the brush.
        switch (this.curCategoryType)
		{
		    case AssetCategoryType.Spa_Cleanser:
				makeupController.mSpaKit.CurrentStepType = MakeupStepType.FacePainting;
				makeupController.mSpaKit.SetCurrentCanvasLayer(7);
				makeupController.mSpaKit.CurrentPaintMask = new TallenorMakeupMask(cleanserEraseCanvasMask);
				makeupController.mSpaKit.CurrentPattern = new TallenorMakeupPattern(cleanserEraseCanvasMask, TallenorMakeupPattern.FillMode.CanvasArea);
                break;
		    case AssetCategoryType.Spa_Mask:
				makeupController.mSpaKit.CurrentStepType = MakeupStepType.EyeShadow;
				makeupController.mSpaKit.SetCurrentCanvasLayer(3);
				makeupController.mSpaKit.CurrentPaintMask = new TallenorMakeupMask(maskEraseCanvasMask);
				makeupController.mSpaKit.CurrentPattern = new TallenorMakeupPattern(maskEraseCanvasMask, TallenorMakeupPattern.FillMode.CanvasArea);
                break;
		}

        makeupController.mSpaKit.CurrentBrush = new TallenorMakeupBrush(eraseMask);
        makeupController.mSpaKit.CurrentBrush.Size = 150;
    }

    /// <summary>
    /// Cleans the paint data.
    /// </summary>
    void CleanPaintData()
    {
		makeupController.ResetSpa();
		makeupController.ClearMakupDataAssets();
    }

	void InitPaintOverPosData()
	{
		isCategoryFinished = false;

		// Six UV points on the face texture, with the same values in both lists. listSpaNozzlePos
		// loses one point each time a hit lands near it.
		gameData.listSpaPaintPos = new List<Vector2>(){new Vector2(0.4492F,0.584F),
													   new Vector2(0.7402F,0.584F),

													   new Vector2(0.5566F,0.4375F),

													   new Vector2(0.3809F,0.3047F),
													   new Vector2(0.7363F,0.3145F),

													   new Vector2(0.5488F,0.1836F),
													 };

        gameData.listSpaNozzlePos = new List<Vector2>(){new Vector2(0.4492F,0.584F),
													   new Vector2(0.7402F,0.584F),

													   new Vector2(0.5566F,0.4375F),

													   new Vector2(0.3809F,0.3047F),
													   new Vector2(0.7363F,0.3145F),

													   new Vector2(0.5488F,0.1836F),
													 };
	}
    #endregion

    #region === Event Function===

    void MovePosEvent(GameObject pObj,Vector3 pScreenPos)
	{
		if (pObj != gameObject)
		{
		    return;
		}

		// A negative z means the drag has ended: the nozzle returns to showPos, spray and sound
		// stop, drop items get status false, and the category may finish.
		if (pScreenPos.z < 0F)
		{
			transform.localPosition = showPos;

			waterParticle.Stop ();

            PlaySoundEffect(false);

			TallenorSignals.SpaNozzleStatusSignal.Dispatch(false);

			this.dressController.mCurCharacterController.characterAnimator.Play ("OpenEyes", 0, 0);

            ProcessCategoryOver();

            return;
		}


		// The first move of a drag starts the spray. Status true makes drop items reset, and
		// lastPoint is cleared so the next hit is not skipped.
		if (!waterParticle.isPlaying)
		{
            this.dressController.mCurCharacterController.MakeCharacterFaceToCamera();

			waterParticle.Play ();
            PlaySoundEffect(true);

			TallenorSignals.SpaNozzleStatusSignal.Dispatch(true);
			this.dressController.mCurCharacterController.characterAnimator.Play ("CloseEyes", 0);

            InitPaintData();
            InitEraseData();

            lastPoint = Vector3.zero;
        }

        // The spray point is shifted 50 pixels up and 120 left of the pointer: (500, 300, z)
        // becomes (380, 350, z).
        Vector3 pPropPoint = pScreenPos + Vector3.up * 50F + Vector3.left * 120F; 
        shootPos = pPropPoint;
        ProcessMakeupUpdate(pPropPoint);

        // z is used as the distance from the camera, so the nozzle sits offSet units in front of
        // mainCamera.
        pScreenPos.z = offSet;
        transform.position = mainCamera.ScreenToWorldPoint(pScreenPos);
	}

    float durationTime;
    Vector3 lastPoint = Vector3.zero;
    void ProcessMakeupUpdate(Vector3 pPropPoint)
    {
        // Returns early while durationTime is later than Time.time.
        if (durationTime > Time.time)
        {
            return;
        }

        // Skips moves shorter than 2 pixels (squared distance under 4) from the last painted
        // point.
        if (Vector3.SqrMagnitude(pPropPoint - lastPoint) < 4)
        {
            return;
        }
        lastPoint = pPropPoint;

        Ray ray = Camera.main.ScreenPointToRay(pPropPoint);

		MeshCollider pCollider = makeupController.SpaTargetTrans.GetComponent<MeshCollider> ();

        RaycastHit raycastHit;

		// Raycasts only against the face's MeshCollider, up to 5 units. A hit paints at its
		// texture UV; a miss ends the current stroke.
		if (pCollider.Raycast(ray, out raycastHit, 5))
        {
			makeupController.mSpaKit.Paint(raycastHit.textureCoord);

            AddWaterColorAlpha();

			CheckHitOverPos(raycastHit.textureCoord);
        }
        else
        {
			makeupController.mSpaKit.PaintEnd();
        }
    }

	void CheckHitOverPos(Vector2 pTargetPos)
	{

        if (gameData.listSpaPaintPos.Count > 0)
		{
			InitPaintOverPosData();
			return;
		}

		// An empty nozzle list finishes the category once: it signals completion, sets up erase
		// data again and resets the step type.
		if (gameData.listSpaNozzlePos.Count == 0)
		{
            if (!isCategoryFinished)
            {
                isCategoryFinished = true;
                TallenorSignals.SpaCategoryOverSignal.Dispatch(this.curCategoryType);

                InitEraseData();

                makeupController.ResetCurrentStepType();
            }
		    return;
		}

		for (int i = 0; i < gameData.listSpaNozzlePos.Count; i++)
		{
            // A hit removes at most one point lying within 0.09 UV of it (squared distance under
            // 0.0081). Example: point (0.4492, 0.584) and hit (0.50, 0.60) give about 0.0028, so
            // the point is removed.
            if (Vector2.SqrMagnitude(gameData.listSpaNozzlePos[i] - pTargetPos) < 0.0009F * 9)
			{
                gameData.listSpaNozzlePos.RemoveAt(i);

                Debug.LogWarning("nozz num " + gameData.listSpaNozzlePos.Count);
                break;
			}
		}
	}

	void ProcessCategoryOver()
	{
		// Acts only if the category is listed as over and this nozzle has already finished it.
		if (!gameData.listSpaOverCategory.Contains (this.curCategoryType)  || !isCategoryFinished)
		{
			return;
		}

        AddWaterColorAlpha(false);

        // Random.Range with ints excludes the maximum, so Blend is a whole number from 0 to 6.
        this.dressController.mCurCharacterController.characterAnimator.SetFloat("Blend", UnityEngine.Random.Range(0,7));
        this.dressController.mCurCharacterController.characterAnimator.Play("Blend Tree", 0, 0);

        TallenorSignals.SpaCategoryButtonSelectByNameSignal.Dispatch(gameData.GetNextSpaCategoryName(this.curCategoryType));
    }

	void PlaySoundEffect(bool pStart)
	{
		// Checks the Music layer, not Main, before playing the spray loop; without an AudioSource
		// on the particle nothing plays.
		if (soundManager.IsLayerMuted(SoundLayer.Music))
		{
		    return;
		}

		if (waterParticle.GetComponent<AudioSource>() == null)
		{
			return;
		}

		if (pStart)
		{
		    waterParticle.GetComponent<AudioSource>().Play();
		}
		else
		{
		    waterParticle.GetComponent<AudioSource>().Stop();
		}
	}
    #endregion

	#region === ShowOrHidePlate Function===

	/// <summary>
	/// Depth in front of the main camera at which the nozzle follows the pointer.
	/// </summary>
	public float offSet = 0.011f;
	Vector3 showPos = new Vector3(0.111F,0.994F,-0.1141F);
	Vector3 hidePos = new Vector3(10,10,10);

	void ShowOrHidePlateEvent(bool pShow,AssetCategoryType pCategoryType)
	{
        // Only cleanser and mask show the nozzle and enable its collider; every other category
        // moves it to hidePos.
        bool isMaskOrCleanser = pCategoryType == AssetCategoryType.Spa_Cleanser || pCategoryType == AssetCategoryType.Spa_Mask;

		Vector3 targetPos = isMaskOrCleanser ? showPos : hidePos;
	    GetComponent<Collider>().enabled = isMaskOrCleanser;

		LeanTween.moveLocal(gameObject, targetPos, 0.2F);

        // Uses the previous curCategoryType, because it is only updated further down.
        if (!gameData.listSpaOverCategory.Contains (this.curCategoryType))
		{
			cleanMainPaintSignal.Dispatch (this.curCategoryType, false);
		}

		if (!isMaskOrCleanser)
		{
		    return;
		}

		// Sets the new category and resets the target points and water alpha only for cleanser or
		// mask.
		this.curCategoryType = pCategoryType;

		InitPaintOverPosData();

        AddWaterColorAlpha(false);
	}
    #endregion
}
