/*
 * Sets up the cover shoot scene and runs its two steps: choosing a cover, then taking photos.
 * OnRegister starts the background music, subscribes the handlers, resets the camera and builds
 * the main character at the origin, facing the camera, with this view's animator controller. When
 * the level-loaded signal fires, the cover selection popup opens and a coroutine starts looping
 * random poses on the character. When the cover-selected signal fires, the photo popup opens and
 * the main camera's photo coroutine runs. OnUnRegister removes the same five listeners, and both
 * registration steps clear the cover photo attributes in gameData.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TabTale;
using System;

public class GameCoverShootSceneManager : GameView
{
    Camera mMainCamera;
    Transform mCharacterTrans;
	 Transform mSceneRootTrans;



    [Inject]
    public GamePlayerDressController dressController { get; set; }

    [Inject]
    public GameMainController gameMainController { get; set; }

    [Inject]
    public GameCommonIdButtonSignal commonIdButtonSignal { get; set; }

    [Inject]
    public CoverShootSelectCoverSignal coverShootSelectCoverSignal { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public GameLoadLevelFinishedSignal gameLoadLevelFinishedSignal { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public CameraResetSignal cameraResetSignal { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

	/// <summary>
	/// Assigned to the character's Animator in OnRegister, replacing any controller it already had;
	/// its states must match the names that gameData returns for pose numbers 1 to 4.
	/// </summary>
	public RuntimeAnimatorController mCharacterAnimatorController;
	private Animator mAnimator;
	/// <summary>
	/// Refreshed every frame by showTPosAnis while it waits for the requested pose state to become
	/// current.
	/// </summary>
	private AnimatorStateInfo animatorInfo;
	bool isOperateCharacter;
	bool isUGUITouched;

    Vector3 mHitPointPos;
    Vector3 mHitPointOffset;

    List<string> textureIdList;

    protected override void Awake()
    {
        base.Awake();
    }

    protected override void Start()
    {
        base.Start();
    }


    /// <summary>
    /// Runs on the level-loaded signal. The pose loop it starts never ends by itself; Unity stops
    /// it only when this behaviour is destroyed or its object is deactivated.
    /// </summary>
    void loadLevelFinished()
    {
        modalityManager.Add(new AppModalHandle("UIPrefabs/CoverShoot_SelectCover_Prefab"), true);

        StartCoroutine(showTPosAnis());
    }



    protected override void OnRegister()
    {
        base.OnRegister();

        // The music layer is stopped first so the map music replaces whatever was playing on that
        // layer.
        soundManager.StopSoundLayer(SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.MapBgMusic, SoundLayer.Music, true);

        commonIdButtonSignal.AddListener(ProcessButtonClicks);
        TallenorSignals.DragGestureSignal.AddListener(ProcessDragGesture);
        TallenorSignals.PinchGestureSignal.AddListener(ProcessPinchGesture);

        gameLoadLevelFinishedSignal.AddListener(loadLevelFinished);

        coverShootSelectCoverSignal.AddListener(SelectCoverFinished);

       


        // Cached here because the character is turned toward this camera below, and the photo step
        // later looks up its CoverShootCameraPhotoView.
        mMainCamera = Camera.main;

        cameraResetSignal.Dispatch(0);

        // The returned controller is not used; the transforms read next come from the dress
        // controller's fields once the character exists.
        GameCharacterController tCharacterController = dressController.CreateMainCharacter();
        mCharacterTrans = dressController.mCharacterTrans;
		mSceneRootTrans = dressController.mCharacterRootTrans;

        // Root and character are both put at local origin with no rotation, and the character at
        // unit scale, before the character is turned toward the camera.
        dressController.mCharacterRootTrans.localPosition = Vector3.zero;
        dressController.mCharacterRootTrans.localEulerAngles = Vector3.zero;

        mCharacterTrans.localPosition = new Vector3(0, 0, 0);
        mCharacterTrans.localEulerAngles = Vector3.zero;
        mCharacterTrans.localScale = Vector3.one;

        dressController.mCurCharacterController.MakeCharacterFaceToCamera(mMainCamera.transform);

        // Reuses an existing Animator or adds one, so mAnimator is never null when the pose loop
        // drives it.
        mAnimator = mCharacterTrans.gameObject.GetComponent<Animator>();
        if (mAnimator == null)
        {
            mAnimator = mCharacterTrans.gameObject.AddComponent<Animator>();
        }
        mAnimator.runtimeAnimatorController =mCharacterAnimatorController;

        gameData.resetCoverPhotoAttribute();
    }

    /// <summary>
    /// Waits one frame at a time for as long as the store reports the current scene's product id as
    /// purchased. It then reports the scene duration under CoverShoot.
    /// </summary>
    IEnumerator waitSceneUnlock()
    {
        while (TallenorStoreService.Instance.IsPurchasedByProductId(gameData.GetProductIdBySceneId(gameData.CurSceneID)))
        {
            yield return new WaitForEndOfFrame();
        }

        pluginManager.ChangeCurSceneDurationFlurry(GameSceneID.CoverShoot);
    }



    

    protected override void OnUnRegister()
    {
        TallenorSignals.PinchGestureSignal.RemoveListener(ProcessPinchGesture);
        TallenorSignals.DragGestureSignal.RemoveListener(ProcessDragGesture);
        gameLoadLevelFinishedSignal.RemoveListener(loadLevelFinished);

        commonIdButtonSignal.RemoveListener(ProcessButtonClicks);

        coverShootSelectCoverSignal.RemoveListener(SelectCoverFinished);

        // Clears the cover photo attributes on leaving, just as OnRegister does on entry.
        gameData.resetCoverPhotoAttribute();

        base.OnUnRegister();

    }

    /// <summary>
    /// Handler for the cover-selected signal, the second step after the cover popup opened on level
    /// load.
    /// </summary>
    private void SelectCoverFinished()
    {
        // The shoot: the photo popup opens and the camera's photos fly into it as they are taken.
        modalityManager.Add(new AppModalHandle("UIPrefabs/CoverShoot_SelectPhoto_Prefab"));
        // Needs a CoverShootCameraPhotoView on the main camera; GetComponent returns null without
        // one and the call throws.
        StartCoroutine(mMainCamera.GetComponent<CoverShootCameraPhotoView>().TakePhotos());
    }


    void ProcessButtonClicks(GameButtonID pTargetId)
    {
    }

    /// <summary>
    /// Loops forever: it sets a random pose, plays it once, returns to 0 and waits 2 seconds.
    /// Random.Range(0, 4) returns 0 to 3, so the pose is 1 to 4; a roll of 2 sets TPose to 3.
    /// </summary>
    IEnumerator showTPosAnis()
    {
        int mTPosNum = 0;
        while (true)
        {
            mTPosNum = UnityEngine.Random.Range(0, 4) + 1;
            string tAniName = gameData.getTShowTpoesAniName(mTPosNum);
            mAnimator.SetInteger("TPose", mTPosNum);
            animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
            // Setting the parameter does not switch state at once, so the loop polls layer 0 each
            // frame until the state named for this pose is current.
            while (!animatorInfo.IsName(tAniName))
            {
                animatorInfo = mAnimator.GetCurrentAnimatorStateInfo(0);
                yield return new WaitForEndOfFrame();
            }
            // Waits one full length of the pose state, measured when it became current, then sets
            // TPose to 0, which is outside the 1 to 4 range used for poses.
            yield return new WaitForSeconds(animatorInfo.length);
            mTPosNum = 0;
            mAnimator.SetInteger("TPose", mTPosNum);
            yield return new WaitForSeconds(2);
        }
    }

    void ProcessDragGesture(DragGesture gesture)
    {
    }

    void ProcessPinchGesture(PinchGesture gesture)
    {
    }
    /// <summary>
    /// ScreenToWorldPoint reads pScreenPos.z as the distance from the camera, so a z of 0 gives the
    /// camera's own position with a perspective camera.
    /// </summary>
    Vector3 GetScreenToWorldPos(Camera pTargetCamera, Vector3 pScreenPos)
    {
        return pTargetCamera.ScreenToWorldPoint(pScreenPos);
    }

    /// <summary>
    /// screen to world point
    /// </summary>
    /// <param name="pCamera"></param>
    /// <param name="pScreenPos"></param>
    /// <param name="pZ">world Z coordinate of the plane the point is projected onto</param>
    /// <returns>world position</returns>
    private Vector3 GetWorldPos(Camera pCamera, Vector2 pScreenPos, float pZ)
    {
        Ray tRay = pCamera.ScreenPointToRay(pScreenPos);
        // Finds where the ray meets the plane z = pZ. For example, with the origin at z -10, pZ 0
        // and direction z 0.5, the distance is 10, the factor is 20, and GetPoint returns a point
        // at z 0. A ray parallel to the plane has direction z 0, so the factor is infinite.
        float tSubCamPosZ = pZ - tRay.origin.z;
        float tFactor = tSubCamPosZ / tRay.direction.z;
        return tRay.GetPoint(tFactor);
    }

}
