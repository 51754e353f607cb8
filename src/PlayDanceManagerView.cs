/*
 * Runs the dance-play panel. Each dance-step signal slides the pause button in or out and starts
 * or ends a "MainScene_play" duration event. ProcessShowUIEvent slides the panel to showPos, then
 * after 0.2 s dispatches a category selection for a fixed items prefab path. On a selection,
 * CreateItemsPrefab slides out and destroys the old items list, loads the new prefab from
 * Resources, puts it under this transform and slides it in. StartShowTipEffect then shows a hand
 * hint over the first item until the teach step ends or 4.7 s pass.
 * gameData.processingCurDanceItems is true while the list is being swapped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using TabTale;

public class PlayDanceManagerView  :  GameView {
	public GameObject targetUIParent;
	private bool isSelfStep = false;
	[Inject]
	public ProcessDanceStepSignal danceStepSignal{ get;set;}


    public UnityEngine.Vector3 showPos = Vector3.zero;
    /// <summary>
    /// The panel starts 400 units to the right; OnRegister moves it there.
    /// </summary>
    public UnityEngine.Vector3 hidePos = Vector3.right * 400f;
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
	public GameRecordStateModel recordStateModel { get; set; }
	[Inject]
	public GamePluginManager pluginManager { get; set; }

	protected override void OnRegister(){
		base.OnRegister ();
		if (targetUIParent == null)
			targetUIParent = gameObject;

		secondTipObj.SetActive (false);
		danceStepSignal.AddListener (ProcessDanceStepEvent);
		targetUIParent.transform.localPosition = hidePos;

		// Runs once with None so the pause button and the analytics flag start out of the play
		// state.
		ProcessDanceStepEvent (DanceStep.None);
        // Hides the pause button with zero scale until the current guide index is finished.
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex)) {
            pauseButtonObj.transform.localScale = Vector3.zero;
        }

    }

    protected override void OnUnRegister(){
		danceStepSignal.RemoveListener (ProcessDanceStepEvent);
		base.OnUnRegister();
	}


	private GameObject targetItemsParent;

	public GameObject pauseButtonObj;

	public GameObject secondTipObj;
	public GameObject handParent;

	/// <summary>
	/// Pairs the analytics calls: a start is sent once on entering PlayDance, and an end only if a
	/// start was sent.
	/// </summary>
	private bool isProcessingFlurry = false;
	void ProcessDanceStepEvent(DanceStep pStep){
		isSelfStep = pStep == DanceStep.PlayDance;
		// In PlayDance the pause button slides to x = 50, otherwise to -60, over 0.2 s.
		float  target = isSelfStep ? 50 : -60;
		LeanTween.moveLocalX (pauseButtonObj, target, 0.2f);

		if (isSelfStep) {
			if (!isProcessingFlurry) {
				pluginManager.ShowSceneStartDurationFlurry ("MainScene_play", false);
				isProcessingFlurry = true;
			}
		} else {
			if (isProcessingFlurry) {
				pluginManager.ShowSceneEndDurationFlurry ("MainScene_play", false);
				isProcessingFlurry = false;
			}
		}
	}

	void ProcessShowUIEvent(){
        LeanTween.moveLocal(targetUIParent, showPos, 0.2f);

        StartCoroutine (StartProcessForFisrtTime());
	}

    IEnumerator StartProcessForFisrtTime(){
		yield return new WaitForSeconds (0.2f);
		// The 0.2 s wait matches the panel's slide-in time.
		gameData.curDanceCategorySelectSignal.Dispatch (DanceStep.PlayDance, "UIPrefabs/Show_Items_Particles");
	}
	void ProcessCategorySelectEvent (DanceStep pStep, string pName){

		if (pStep != DanceStep.PlayDance || string.IsNullOrEmpty (pName))
			return;
		StartCoroutine (CreateItemsPrefab (pName));
	}

	IEnumerator CreateItemsPrefab(string pName){

		gameData.processingCurDanceItems = true;

		//显示/展开 切换列表动画
		if (targetItemsParent != null){
			//当前收起的
			if (targetItemsParent.transform.localPosition.x < 0) {
				LeanTween.moveLocalX (targetItemsParent, 80f, 0.2f);
				yield return new WaitForSeconds (0.2f);
			}
			Destroy (targetItemsParent);
		}

		// If the prefab is not found, the coroutine ends and processingCurDanceItems stays true.
		GameObject pResPrefab = Resources.Load(pName, typeof(GameObject)) as GameObject;
		if(pResPrefab==null)
			yield break;

		targetItemsParent = Instantiate(pResPrefab) as GameObject;
		if (targetItemsParent == null) {
			Debug.LogError ("Prefab is not exit ! path : " + pName);
			yield break;
		}
		targetItemsParent.transform.SetParent(transform);
		//放在在特殊的item的下面 
		if (targetItemsParent.transform.GetSiblingIndex () >= 3) {
			targetItemsParent.transform.SetSiblingIndex (targetItemsParent.transform.GetSiblingIndex () - 3);
		}

		// The list starts at x = 80 and slides to -185 over 0.2 s.
		targetItemsParent.transform.localPosition = Vector3.right * 80f;
		targetItemsParent.transform.localScale = Vector3.one;

		LeanTween.moveLocalX (targetItemsParent, -185, 0.2f);
		gameData.processingCurDanceItems = false;

		StartCoroutine (StartShowTipEffect ());
	}

	IEnumerator StartShowTipEffect(){
		yield return new WaitForSeconds (0.3f);

		secondTipObj.SetActive (true);
		// The hand is placed on the list's first grandchild, so the list needs a child that has a
		// child.
		handParent.transform.position = targetItemsParent.transform.GetChild (0).GetChild (0).position;
		handParent.SetActive (true);
		gameData.IsTeachStep = true;

		// Checked every frame: the hint ends when something clears IsTeachStep or after 4.7 s.
		float pTime = Time.time + 4.7f;
		while (gameData.IsTeachStep && pTime > Time.time) {
			yield return new WaitForEndOfFrame ();
		}

		gameData.IsTeachStep = false;

		secondTipObj.SetActive (false);
		handParent.SetActive (false);
	}
}
