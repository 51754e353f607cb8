/*
 * Runs a popup of effect-pack items. Start resets the selected pack index to 0 and drops the items
 * in from y = 1000 in a staggered order, with touch off until they land. On the first opening it
 * then shows a guide tip and saves a key so the tip does not return. ClosePopup runs once: it
 * flies the other items away, slides the chosen one to centre with an effect, grows and fades it,
 * then closes the modal, destroys the popup and dispatches OnCloseSelectEffectSignal. LevelScene
 * goes back to the main scene once the guide is over.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TabTale;
using UnityEngine.UI;
using TabTale.Plugins;

public class SelectEffectPopupView  :  GameView {
    [SerializeField]
    private GameObject[] items;
    [SerializeField]
    private GameObject grayPanel;
    [SerializeField]
    private GameObject mainPanel;
    [SerializeField]
    private GameObject getFreeEffect;
    /// <summary>
    /// Makes ClosePopup run its animation only once, even if the signal and a direct call both
    /// arrive.
    /// </summary>
    private bool isClose = false;

    [SerializeField]
    private GameObject backButton;

    [Inject]
    public ProcessDanceStepSignal danceStepSignal{ get;set;}

	[Inject]
	public GameMainController mainControl { get; set; }
	[Inject]
	public GameData gameData { get; set; }
	[Inject]
	public GameLoadLevelSignal loadLevelSignal { get; set; }
    [Inject]
	public GameRecordStateModel recordstateModel { get; set; }
    [Inject]
    public GamePluginManager pluginManager{ get; set;}
    protected override void OnRegister(){
		gameData.CloseSelectPackSignal.AddListener (ClosePopup);

		base.OnRegister ();
        // The back button is hidden during the guide, and LevelScene refuses to leave then too.
        if (!mainControl.GuideOver) {
            backButton.transform.localScale = Vector3.zero;
        }
	}
	protected override void OnUnRegister(){
		gameData.CloseSelectPackSignal.RemoveListener (ClosePopup);
		base.OnUnRegister();
	}



	void Start(){

		// Reset to 0, so a close without a choice uses the first item.
		gameData.selectEffectPackIndex = 0;
				
		StartCoroutine (ShowApperaAnim ());
	}
	IEnumerator ShowApperaAnim(){
		mainControl.SetTouchEnable (false);
		if (grayPanel != null) {
			grayPanel.SetActive (true);
		}
		if (mainPanel != null) {
			mainPanel.SetActive (true);
		}
		foreach (GameObject item in items) {
			item.transform.localPosition = new Vector3 (item.transform.localPosition.x, 1000f,item.transform.localPosition.z);
		}
		int tempIndex = 0;
		foreach (GameObject item in items) {
			// Item k starts after 0.1·k s and lands at 0.6 + 0.1·k s.
			LeanTween.moveLocalY(item, 0, 0.6f).setDelay (tempIndex * 0.1f).setEase (LeanTweenType.easeOutBack);
			tempIndex++;
		}

		// For n items this waits 0.6 + 0.1·n s, longer than the last landing. E.g. 4 items wait
		// 1.0 s, and the last lands at 0.9 s.
		yield return new WaitForSeconds (0.6f + tempIndex * 0.1f);

		mainControl.SetTouchEnable (true);

		OnShow ();
	}

	public void LevelScene(){
		if (!mainControl.GuideOver) {
			return;
		}
		gameData.ClickEnteySceneType = EnteySceneClickType.From_Other;
		loadLevelSignal.Dispatch (GameSceneID.MainScene);
		GetComponent<AppModalView> ().Close ();
		GameObject.Destroy (gameObject);
	}

	protected virtual void OnShow(){
        Debug.LogError ("!recordstateModel.HasKey(PlayerKey.SelectEffect_Guide):"+!recordstateModel.HasKey ("SelectEffect_Guide"));

        if (!recordstateModel.HasKey ("SelectEffect_Guide"))
        {
            mainControl.ShowTipDialogUI (GameLocalization.Get ("txt_tutorial_19_1_Kim"), 1);
            recordstateModel.SetData ("SelectEffect_Guide", true);
        }
	}

    public void ClosePopup()
    {
        if (isClose)
            return;
        isClose = true;
        StartCoroutine(closeAnim());
    }

    IEnumerator closeAnim(){
        // selectEffectPackIndex must be a valid index into items.
        GameObject selectGameobject = items [gameData.selectEffectPackIndex];
        mainControl.SetTouchEnable (false);
        for (int i = 0; i < items.Length; i++) {
            if (i != gameData.selectEffectPackIndex)
                LeanTween.moveLocalY(items[i], 1000, 0.6f).setDelay (i * 0.1f).setEase (LeanTweenType.easeInBack);
        }

        yield return new WaitForSeconds (0.6f + items.Length * 0.1f);

        // Slides to centre at 500 units per second, e.g. x = -250 takes 0.5 s. At x = 0 the time
        // is zero.
        float time = Mathf.Abs(selectGameobject.transform.localPosition.x / 500);
        LeanTween.moveLocalX (selectGameobject, 0, time);
        if (getFreeEffect != null) {
            GameObject pEffect = GameObject.Instantiate (getFreeEffect) as GameObject;
            pEffect.transform.SetParent (selectGameobject.transform);
            pEffect.transform.localPosition = Vector3.zero;
            pEffect.transform.localEulerAngles = Vector3.zero;
			pEffect.transform.localScale = new Vector3(160f, 130f, 1);
        }
        yield return new WaitForSeconds (time + 0.5f);
        // Grows to 1.3 over 1 s while fading out from 0.5 s to 1 s. The 1.1 s wait covers both.
        LeanTween.scale (selectGameobject, Vector3.one * 1.3f, 1);
        LeanTween.alpha (selectGameobject.GetComponent<RectTransform> (), 0, 0.5f).setDelay (0.5f);

        yield return new WaitForSeconds (1.1f);
        mainControl.SetTouchEnable (true);

		yield return new WaitForEndOfFrame ();


		GetComponent<AppModalView> ().Close ();

        // Destroy takes effect at the end of the frame, so OnClosePopup below still runs.
        GameObject.Destroy (gameObject);

		OnClosePopup();

    }
	protected void OnClosePopup()
	{
		gameData.OnCloseSelectEffectSignal.Dispatch ();
	}
}
