/*
 * Switches scenes behind a transition animation, or opens the store popup when the target is the
 * store. Execute records the previous and new scene in GameData, retains the command and starts
 * LoadNewSceneProcess on the main controller. That coroutine passes through an empty scene, may
 * show an interstitial ad, then loads the target. It ends in OnSceneLoadFinished, which dispatches
 * GameLoadLevelFinishedSignal and releases the command. A GameDelayLoadLevelSignal of true holds
 * the closing animation until false arrives.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.EventSystems;

using strange.extensions.command.impl;
using TabTale;
using TabTale.Publishing;


public class GameLoadLevelButtonCommand : Command
{
    [Inject]
    public GameData mData { get; set; }

    [Inject]
    public GameMainController mainCtrl { get; set; }

    [Inject]
    public GameSceneID targetSceneId { get; set; }

	[Inject]
	public GameDelayLoadLevelSignal delaySignal { get; set; }

	[Inject]
	public GameLoadLevelFinishedSignal fishedSignal { get; set; }

	[Inject]
	public RequestInterstitialSignal requestInterstitialSignal { get; set; }

	[Inject]
	public LocationClosedSignal interstitialAdResultSignal { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }
    [Inject]
    public ILocationManager locationManager { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    [Inject]
    public TallenorStoreService tallenorStoreService { get; set; }

    [Inject]
    public MusicManager musicManager { get; set; }

    private string targetSceneName;
	private bool mIsInterstitlaAdClosed;
    private string targetSceneTransitionResName = "UISceneTransition";
	private bool delayLoadLevel;
    private bool isNewSceneLoaded;
    private bool delayPlayEnd;

	public override void Execute()
    {
		Debug.LogWarning ("Scene ID = " + targetSceneId);
		if (targetSceneId == GameSceneID.Store) {
			GameMainController.Instance.ShowPopup ("NormalStorePrefab", TabTale.IModalMaskType.Masked);
		} else {
	        // A request that arrives while another transition runs is dropped; the flag is cleared
	        // at the start of the coroutine and set again at its end.
	        if (!mainCtrl.SceneTranstionFinished)
	            return;

	        // Keeps the command alive across the coroutine; Release in OnSceneLoadFinished
	        // balances it.
	        this.Retain();

	        delaySignal.AddListener(OnFinishedLoadSignalEvent);

	        // Set before the coroutine starts, so CanShowInsterstitial sees the scene being left
	        // as lastSceneId.
	        mData.lastSceneId = mData.CurSceneID;
	        mData.CurSceneID = targetSceneId;

	        targetSceneName = mData.GetSceneName(targetSceneId);

	        mainCtrl.StartCoroutine(LoadNewSceneProcess());
			recordStateModel.EnterSceneCountWithRankPopClose++;
		}
    }

    private IEnumerator LoadNewSceneProcess()
    {
        mainCtrl.SceneTranstionFinished = false;
		GameData.Instance.GameSceneIsSwitching = true;

        isNewSceneLoaded = false;
        GameObject pTransition = GameObject.Instantiate(Resources.Load(targetSceneTransitionResName, typeof(GameObject))) as GameObject;
        // The overlay must survive both scene switches below, and is destroyed only after its Out
        // animation.
        GameObject.DontDestroyOnLoad(pTransition);

        Animator LoadingAnimator = pTransition.GetComponent<Animator>();
        LoadingAnimator.Play("In", 0, 0);

        yield return new WaitForSeconds(1.5f);

        mData.endSceneSignal.Dispatch(targetSceneId);
        yield return new WaitForEndOfFrame();

        // Whatever keeps GameData.delayEndScene set holds the switch here; it is checked once per
        // frame.
        while (mData.delayEndScene)
        {
            yield return new WaitForEndOfFrame();
        }

        GameApplication.Instance.SceneManager.SceneLoaded += OnNewSceneLoaded;
        GameApplication.Instance.SceneManager.SwitchScene("Empty");//load blank scene then remove some resource don't need
        while (!isNewSceneLoaded)
        {
            yield return new WaitForEndOfFrame();
        }
        GameApplication.Instance.SceneManager.SceneLoaded -= OnNewSceneLoaded;

        soundManager.StopSoundLayer(SoundLayer.Main);
        yield return new WaitForEndOfFrame();

        if (CanShowInsterstitial)
        {
            mIsInterstitlaAdClosed = false;

            // Mute and music state are captured before everything is muted, so they can be put
            // back once the ad closes.
            bool pAudioMuteStatus = soundManager.IsLayerMuted(SoundLayer.Music);
            soundManager.MuteAllLayers();

            bool shouldResumeMusic = musicManager.MusicIsPlaying();
            if (shouldResumeMusic) { musicManager.MusicPause(); }

            interstitialAdResultSignal.AddListener(OnInterstitialAdResutl);
            locationManager.Show(ApplicationLocation.SceneTransitions);

            // Any LocationClosedSignal result from either ad location ends this wait, not only one
            // from SceneTransitions.
            while (mIsInterstitlaAdClosed == false)
                yield return new WaitForEndOfFrame();

            interstitialAdResultSignal.RemoveListener(OnInterstitialAdResutl);

            if (shouldResumeMusic) { musicManager.MusicPlay(); }

            if (pAudioMuteStatus == false)
                soundManager.UnMuteAllLayers(true);
            else
                soundManager.MuteAllLayers();

            soundManager.StopSoundLayer(SoundLayer.Main);
        }

        yield return new WaitForSeconds(1);

        // The empty-scene load above left this true, so it is reset before waiting on the target
        // scene.
        isNewSceneLoaded = false;
        GameApplication.Instance.SceneManager.SceneLoaded += OnNewSceneLoaded;
        GameApplication.Instance.SceneManager.SwitchScene(targetSceneName);

        while (!isNewSceneLoaded)
        {
            yield return new WaitForEndOfFrame();
        }
        GameApplication.Instance.SceneManager.SceneLoaded -= OnNewSceneLoaded;

        // Set through GameDelayLoadLevelSignal; while true the overlay stays up over the loaded
        // scene.
        while (delayLoadLevel)
        {
            yield return new WaitForEndOfFrame();
        }
		
        LoadingAnimator.Play("Out", 0, 0);

        yield return new WaitForSeconds(1);

        GameObject.Destroy(pTransition);
        yield return new WaitForEndOfFrame();

        // Runs after the old scene and the overlay are gone, so their assets are no longer
        // referenced.
        Resources.UnloadUnusedAssets();
        GC.Collect();

        yield return new WaitForEndOfFrame();
        OnSceneLoadFinished();
    }

    /// <summary>
    /// The gates run in order: the main controller's flag, a finished guide, no NoAds purchase and
    /// a ready ad location. Then the target scene decides. MainScene and Map show an ad except when
    /// leaving CoverPage, so CoverPage to Map gives false and Home to Map gives true.
    /// </summary>
    private bool CanShowInsterstitial
    {
        get
        {
            if (mainCtrl.shouldShowInsterstitial == false) return false;
            if (mData.isGuideOver(recordStateModel.curGuideIndex) == false) return false;
            if (tallenorStoreService.IsPurchasedByProductId(GameProductId.NoAds) == true) return false;
			if (!locationManager.IsReady(ApplicationLocation.SceneTransitions)) return false;

            //Intertitial at scene in
            switch(targetSceneId)
            {
                case GameSceneID.Home:
                case GameSceneID.Restaurant:
                case GameSceneID.SelectCrew:
                case GameSceneID.CoverPage:
                case GameSceneID.Dress:
                case GameSceneID.Photo:
                case GameSceneID.Show:
                case GameSceneID.Clinic:
                case GameSceneID.Spa:
                case GameSceneID.MakeUp:
                case GameSceneID.HairSalon:
                case GameSceneID.Gym:
                case GameSceneID.Dance:
                    return true;

                case GameSceneID.MainScene:
                case GameSceneID.Map:
                    if (mData.lastSceneId == GameSceneID.CoverPage)
                        return false;
                    else
                        return true;
                default:
                    return false;
            }
        }
    }

    private void OnInterstitialAdResutl(LocationResult pLocationResult)
    {
		if (pLocationResult.location == ApplicationLocation.Interstitial ||
			pLocationResult.location == ApplicationLocation.SceneTransitions)
			mIsInterstitlaAdClosed = true;
    }

    private void OnSceneLoadFinished()
    {
		if (EventSystem.current != null)
		{
			// Sets the drag threshold to half a centimetre in pixels: at 326 dpi, 0.5 × 326 / 2.54
			// ≈ 64.2, which casts to 64.
			EventSystem.current.pixelDragThreshold = (int) (0.5f * Screen.dpi / 2.54f);
		}

		delaySignal.RemoveListener (OnFinishedLoadSignalEvent);

		fishedSignal.Dispatch ();

        // Reopens Execute to new scene requests, and only after the finished signal has gone out.
        mainCtrl.SceneTranstionFinished = true;

		GameData.Instance.GameSceneIsSwitching = false;
		TallenorSignals.sceneLockMaskSignal.Dispatch(true);
        Release();
    }

	private void OnFinishedLoadSignalEvent(bool pResult)
    {
        // The last dispatched value wins; it is read only while LoadNewSceneProcess waits after
        // the target scene has loaded.
        delayLoadLevel = pResult;
    }

    private void OnNewSceneLoaded(string pSceneName)
    {
		Debug.LogWarning("New Scene Loaded! " + pSceneName);
        isNewSceneLoaded = true;
    }
}
