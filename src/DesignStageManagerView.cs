/*
 * Drives the stage-design panel: it slides the panel in or out as the dance step changes, loads
 * the item-list prefab for a chosen category, and steers the hint hands. OnRegister subscribes to
 * the step, category-select, stage-over and UI-click signals, then calls
 * ProcessDanceStepEvent(None) so the panel starts hidden; OnUnRegister removes them again.
 * Entering DesignStage auto-selects the music list, which CreateItemsPrefab loads in place of the
 * previous list and may point a tip hand at. Clicks clear showCategoryTip and showItemTip in turn;
 * once both are clear, the next button pulses and a tip points at it, either at once or, after two
 * or more completed shows, after 4 idle seconds tracked by finger down and up gestures.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using System.Collections;
using System.Collections.Generic;
using strange.extensions.signal.impl;
using TabTale;

/// <summary>
/// Design stage manager view.
/// </summary>
public class DesignStageManagerView : GameView
{
	/// <summary>
	/// The target user interface parent.
	/// </summary>
	public GameObject targetUIParent;

	/// <summary>
	/// True only while the current step is DesignStage; it is set at the top of
	/// ProcessDanceStepEvent.
	/// </summary>
	private bool isSelfStep = false; //检测是否是当前step状态

	/// <summary>
	/// The list instance made by CreateItemsPrefab. It stays null until the first load and is
	/// destroyed and replaced on each new category.
	/// </summary>
	private GameObject targetItemsParent = null; //动态加载对应类目下的所有子类

	public GameObject targetHomeButton;
	public GameObject targetNextButton;
	public GameObject particleEffect;

	// Music stuff
	public GameMusicControl m_MusicControl;
	/// <summary>
	/// Makes PlayRecordMusic run only once per view lifetime, the first time a music list is
	/// loaded.
	/// </summary>
	bool m_LastMusicLoaded = false;

	/// <summary>
	/// The panel moves between these two local positions; by default the hidden one is 400 units to
	/// the right of the shown one.
	/// </summary>
	public Vector3 showPos = Vector3.zero;//打开UI位置
	public Vector3 hidePos = Vector3.right * 400;//关闭UI位置
    
	#region Injections
	[Inject]
	public ProcessDanceStepSignal danceStepSignal {get; set;}

	[Inject]
	public GameData gameData {get; set;}

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }
	#endregion

    /// <summary>
    /// Record key. Once it exists in recordStateModel, CreateItemsPrefab shows no item tip. It is
    /// written with value 0 on entering DesignDance after the guide is over.
    /// </summary>
    private string showStageButtonTipKey = "showStageButtonTip";
    private bool isProcessingFlurry = false;

    public Transform categoryUIParent;
    /// <summary>
    /// showCategoryTip and showItemTip start true and are cleared by clicks in onUIClickedEvent.
    /// showStep turns true once both are clear and the next-button tip has been triggered.
    /// </summary>
    private bool showCategoryTip = true;
    private bool showItemTip = true;
    private bool showStep = false;
    /// <summary>
    /// Holds the running 4-second tip timer so it can be stopped before another one starts.
    /// </summary>
    private Coroutine showTipCoro;

    protected override void OnRegister()
	{
		base.OnRegister();

		// Falls back to this object as the panel to slide.
		if(targetUIParent == null) targetUIParent = gameObject;
		danceStepSignal.AddListener(ProcessDanceStepEvent);

        gameData.curDanceCategorySelectSignal.AddListener(ProcessCategorySelectEvent);
		gameData.checkDesignStageOverSignal.AddListener(ProcessDesignStageOverEvent);
        gameData.designStageUIClickedSignal.AddListener(onUIClickedEvent);

		// Start hidden. Calling the step handler with None also places the home button and stops
		// gesture listening.
		targetUIParent.transform.localPosition = hidePos;
		ProcessDanceStepEvent (DanceStep.None);
		// Fresh shared list. DesignStageModelView adds a category name to it while an old model
		// fades out and removes the name a second later.
		gameData.listModelInFading = new List<string>();
    }

    protected override void OnUnRegister()
	{
		danceStepSignal.RemoveListener(ProcessDanceStepEvent);
        gameData.curDanceCategorySelectSignal.RemoveListener(ProcessCategorySelectEvent);
		gameData.checkDesignStageOverSignal.RemoveListener(ProcessDesignStageOverEvent);
        gameData.designStageUIClickedSignal.RemoveListener(onUIClickedEvent);
        // Removing the gesture listeners here is harmless when they were never added.
        TallenorSignals.DownEventSignal.RemoveListener(onDownGestureEvent);
        TallenorSignals.UpEventSignal.RemoveListener(onUpGestureEvent);

        base.OnUnRegister();
	}

	private void ProcessDanceStepEvent(DanceStep pStep)
	{
		// Any step other than DesignStage hides the panel.
		isSelfStep = (pStep == DanceStep.DesignStage);
		Vector3 pos = isSelfStep ? showPos : hidePos;
		targetUIParent.transform.localPosition = pos;

        // Entering DesignDance closes the popup and re-arms the item tip. Once the guide is over,
        // it also writes the tip key so later visits show no item tip.
        if (pStep == DanceStep.DesignDance)
        {
            TallenorSignals.tallenorUIButtonNameSignal.Dispatch("DesignStagePopupClose");
            showItemTip = true;
            if (gameData.isGuideOver(recordStateModel.curGuideIndex)
                && !recordStateModel.HasKey(showStageButtonTipKey))
            {
                recordStateModel.SetData(showStageButtonTipKey, 0);
            }
        }

		if (isSelfStep)
		{
            // While the panel is shown, the home button sits at x = 60.
            targetHomeButton.transform.localPosition = new Vector3(60, targetHomeButton.transform.localPosition.y, targetHomeButton.transform.localPosition.z);
            // Gesture handlers are removed before being added, so re-entering the step never
            // registers them twice. This happens only after the next-button tip stage was reached
            // and with two or more completed shows.
            if (showStep && recordStateModel.ShowCompleteTimes >= 2)
            {
                TallenorSignals.DownEventSignal.RemoveListener(onDownGestureEvent);
                TallenorSignals.UpEventSignal.RemoveListener(onUpGestureEvent);
                TallenorSignals.DownEventSignal.AddListener(onDownGestureEvent);
                TallenorSignals.UpEventSignal.AddListener(onUpGestureEvent);
            }
            // Auto-selects the music items list; this class's own ProcessCategorySelectEvent
            // receives the dispatch and loads it.
            gameData.curDanceCategorySelectSignal.Dispatch(DanceStep.DesignStage, "UIPrefabs/Show_Items_Musics");

            // The flag pairs each scene-duration start call with exactly one end call in the else
            // branch.
            if (!isProcessingFlurry)
            {
                pluginManager.ShowSceneStartDurationFlurry("Main_Scene_stage_design");
                isProcessingFlurry = true;
            }
		}
		else
		{
            // Leaving the step stops the idle tip timer, hides tip hand 0, and drops the gesture
            // listeners.
            HideVButtonTip();
            TallenorSignals.DownEventSignal.RemoveListener(onDownGestureEvent);
            TallenorSignals.UpEventSignal.RemoveListener(onUpGestureEvent);

            gameData.hideFeedTipHandSignal.Dispatch(1);
            gameData.hideFeedTipHandSignal.Dispatch(2);

            // Example: PlayDance, DesignDance or Start put the home button at x = -60; any other
            // hidden step, such as None, puts it at 60.
            float offsetX = pStep == DanceStep.PlayDance 
                || pStep == DanceStep.DesignDance 
                || pStep == DanceStep.Start
                ? -60 : 60;
            targetHomeButton.transform.localPosition = new Vector3(offsetX, targetHomeButton.transform.localPosition.y, targetHomeButton.transform.localPosition.z);

            if (isProcessingFlurry)
            {
                pluginManager.ShowSceneEndDurationFlurry("Main_Scene_stage_design");
                isProcessingFlurry = false;
            }
		}
	}

	private void ProcessDesignStageOverEvent()
	{
        // The next button is collapsed to scale 0, then tweened with an elastic ease to 0.9 over 1
        // s, after which PingpongAnim loops it. A particle is spawned at the button on the same
        // layer. Cancelling first keeps a repeated call from stacking tweens.
        targetNextButton.transform.localScale = Vector3.zero;
        GameObject particle = GameObject.Instantiate(particleEffect) as GameObject;
        particle.layer = targetNextButton.layer;
        particle.transform.localScale = Vector3.one;
        particle.transform.position = targetNextButton.transform.position;

        LeanTween.cancel(targetNextButton);
        LeanTween.scale(targetNextButton, Vector3.one * 0.9f, 1).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
	}

    private void PingpongAnim()
    {
        // Loops the scale between the current 0.9 and 1.0, one second each way, until cancelled.
        LeanTween.scale(targetNextButton, Vector3.one * 1.0f, 1).setLoopPingPong();
    }

    private void ProcessCategorySelectEvent(DanceStep pStep, string pName)
    {
        // Only the DesignStage step is handled, and empty names are ignored.
        if (pStep != DanceStep.DesignStage || string.IsNullOrEmpty(pName)) return;
        gameData.hideFeedTipHandSignal.Dispatch(1);
        StartCoroutine(CreateItemsPrefab(pName));
    }

    /// <summary>
    /// If a list already exists and has slid out (x &lt; 0, such as -209), it is first moved back
    /// to x = 80 over 0.2 s before being destroyed. The new prefab is loaded from Resources, placed
    /// as the first sibling at x = 80 and slid to -209 over 0.2 s.
    /// </summary>
    IEnumerator CreateItemsPrefab(string pName)
    {
        if (targetItemsParent != null)
        {
            gameData.hideFeedTipHandSignal.Dispatch(1);
            gameData.hideFeedTipHandSignal.Dispatch(2);

            if (targetItemsParent.transform.localPosition.x < 0)
            {
                LeanTween.moveLocalX(targetItemsParent, 80, 0.2f);
                yield return new WaitForSeconds(0.2f);
            }

            Destroy(targetItemsParent);
        }

        GameObject pResPrefab = Resources.Load(pName, typeof(GameObject)) as GameObject;
        // A missing resource ends the coroutine with no log; the error below is written only if
        // Instantiate returns null.
        if (pResPrefab == null) yield break;

        targetItemsParent = Instantiate(pResPrefab) as GameObject;

        if (targetItemsParent == null)
        {
            Debug.LogError("Prefab is not exit ! path : " + pName);
            yield break;
        }
        else
        {
            targetItemsParent.transform.SetParent(transform);
            targetItemsParent.transform.SetAsFirstSibling();
            targetItemsParent.transform.localPosition = Vector3.right * 80;
            targetItemsParent.transform.localScale = Vector3.one;

            LeanTween.moveLocalX(targetItemsParent, -209, 0.2f);
        }

        // Unity names instances after their prefab with "(Clone)" appended, so Contains still
        // matches the prefab name.
        if (targetItemsParent.name.Contains("Items_Musics"))
        {
            // When the music plugin is unavailable, the upload button is hidden and the grid is
            // shortened by one cell height. For example, a cell height of 150 makes the grid 150
            // shorter. Re-enabling the grid forces a re-layout.
            if (!m_MusicControl.MusicPluginIsAvailable)
            {
                // Fallback when no valid mp3 content is available
                var gridLayoutGroup = targetItemsParent.GetComponentInChildren<GridLayoutGroup>(true); // allow inactive components
                var gridRectTransform = (RectTransform)gridLayoutGroup.transform;

                gridRectTransform.SetHeight(gridRectTransform.GetHeight() - gridLayoutGroup.cellSize.y); // crop space of hidden 'upload music' button
                var musicButtonTrans = gridRectTransform.Find("Image_MusicPlugin");
                musicButtonTrans.gameObject.SetActive(false);

                gridLayoutGroup.enabled = true; // force re-layout
            }
            else
            {
                // The impression event name depends on whether the guide is over.
                if (!GameMainController.Instance.isGuideOver)
                {
                    pluginManager.LogEvent("First_Time_Flow_UM_Upload_Music_Button_Impression");
                }
                else
                {
                    pluginManager.LogEvent("UM_Upload_Music_Button_Impression");
                }
            }

            if (!m_LastMusicLoaded)
            {
                m_MusicControl.PlayRecordMusic();
                m_LastMusicLoaded = true;
            }
        }

        // Tips appear only while the tip key is absent and the item tip is armed. The 0.4 s wait
        // outlasts the 0.2 s slide-in, so the hand points at final positions.
        if (!recordStateModel.HasKey(showStageButtonTipKey) && showItemTip)
        {
            yield return new WaitForSeconds(0.4f);

            var isTipItem = true;
            // For the music list, while the category tip is still pending, hand 2 points at
            // category child 1 instead of an item. Otherwise hand 1 points at a fixed child of the
            // list.
            if (targetItemsParent.name.Contains("Items_Musics") && showCategoryTip)
            {
                gameData.showFeedTipHandSignal.Dispatch(2, false, new Vector3[] { categoryUIParent.GetChild(1).position, categoryUIParent.GetChild(1).position });
                isTipItem = false;
            }

            if (isTipItem)
            {
                Transform pTrans = targetItemsParent.name.Contains("Items_Musics") ? targetItemsParent.transform.FindChild("ScrollRectParent").GetChild(0).GetChild(3) : targetItemsParent.transform.GetChild(0).GetChild(4);
                gameData.showFeedTipHandSignal.Dispatch(1, false, new Vector3[] { pTrans.position, pTrans.position });
            }
        }
    }

    /// <summary>
    /// A category click clears the category tip and hides hand 2. An item click hides hand 1, but
    /// clears the item tip only if the category tip is already cleared. With two or more completed
    /// shows, an item click clears all three flags.
    /// </summary>
    private void onUIClickedEvent(bool pIsCategoryUI)
    {
        TallenorSignals.tallenorUIButtonNameSignal.Dispatch("DesignStagePopupClose");
        Debug.LogError("pIsCategoryUI:" + pIsCategoryUI);
        if (pIsCategoryUI)
        {
            showCategoryTip = false;
            gameData.hideFeedTipHandSignal.Dispatch(2);
        }
        else
        {
            gameData.hideFeedTipHandSignal.Dispatch(1);
            if (!showCategoryTip) showItemTip = false;
            if (recordStateModel.ShowCompleteTimes >= 2)
            {
                showCategoryTip = false;
                showItemTip = false;
                showStep = false;
            }
        }

        // Stops any pending timer so timers never pile up.
        if (showTipCoro != null) StopCoroutine(showTipCoro);

        // Runs once both tips are clear; setting showStep makes it run only once until showStep is
        // cleared again. With fewer than two completed shows, the hand points at the next button
        // at once. Otherwise the gesture listeners and the 4-second idle timer take over. The
        // stage-over dispatch then starts the pulse in ProcessDesignStageOverEvent, and child 1 of
        // the next button is hidden.
        if (!showCategoryTip && !showItemTip && !showStep)
        {
            showStep = true;
            if (recordStateModel.ShowCompleteTimes < 2)
            {
                gameData.showFeedTipHandSignal.Dispatch(0, false, new Vector3[] { targetNextButton.transform.position, targetNextButton.transform.position });
            }
            else
            {
                TallenorSignals.DownEventSignal.AddListener(onDownGestureEvent);
                TallenorSignals.UpEventSignal.AddListener(onUpGestureEvent);
                showTipCoro = StartCoroutine(ShowTipAfterUnhandleTime());
            }
            gameData.checkDesignStageOverSignal.Dispatch();
            Transform pFinger = targetNextButton.transform.GetChild(1);
            if (pFinger != null) pFinger.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows hand 0 on the next button after 4 seconds unless the timer is stopped first.
    /// </summary>
    IEnumerator ShowTipAfterUnhandleTime()
    {
        yield return new WaitForSeconds(4);

        gameData.showFeedTipHandSignal.Dispatch(0, false, new Vector3[] { targetNextButton.transform.position, targetNextButton.transform.position });
    }

    /// <summary>
    /// A finger down cancels the countdown and hides the hand; a finger up restarts the 4-second
    /// countdown.
    /// </summary>
    private void onDownGestureEvent(FingerDownEvent pEvent)
    {
        HideVButtonTip();
    }

    private void onUpGestureEvent(FingerUpEvent pEvent)
    {
        showTipCoro = StartCoroutine(ShowTipAfterUnhandleTime());
    }

    private void HideVButtonTip()
    {
        if (showTipCoro != null) StopCoroutine(showTipCoro);
        gameData.hideFeedTipHandSignal.Dispatch(0);
    }
}
