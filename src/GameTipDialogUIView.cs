/*
 * Slides a tip dialog in from the left or right, shows the text, and destroys the whole object
 * afterwards. ShowTipDialogUI picks a panel, moves it off screen, sets and hides the text, slides
 * the panel in, and starts ShowTipDialog. The dialog stays until the timeCount deadline, 8 s,
 * passes, or until a tap, a back press or an empty-text call sets timeCount to 0. A hand hint
 * appears in the last 4 s, then the text shrinks, the panel slides out and the object is
 * destroyed. timeCount is the state shared by these handlers and the coroutine.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using System.Collections;
using UnityEngine.UI;
using TabTale;

/// <summary>
/// Tip游戏内容一致，弹出对话框。
/// </summary>
public class GameTipDialogUIView : GameView, IBackButtonListener
{
	public GameObject dialogUiParentLeft;
	public GameObject dialogUiParentRight;
	GameObject dialogUiParent;
    GameObject textUi;

	[Inject]
	public GameMainController mainController { get; set; }
    [Inject]
    public TabTale.BackButtonService backButtonService { get;  set;}
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }
	float hidePosX;
	/// <summary>
	/// Absolute Time.time deadline; setting it to 0 from any handler ends the display loop at its
	/// next check.
	/// </summary>
	float timeCount;
	protected override void OnRegister ()
	{
		base.OnRegister ();
		// Both panels start 1100 units off screen.
		dialogUiParentLeft.transform.localPosition = Vector3.left * 1100f;
		dialogUiParentRight.transform.localPosition = Vector3.right * 1100f;
		mainController.showOrHideTipDialogSignal.AddListener (ShowTipDialogUI);
		SubscribeToBackButtonEvent ();
	}

	protected override void OnUnRegister ()
	{
		mainController.showOrHideTipDialogSignal.RemoveListener (ShowTipDialogUI);
        UnSubscribeFromBackButtonEvent();
		base.OnUnRegister ();
	}


	///<summary>
	/// 显示文本提示
	/// pIndex为0时则默认为左边提示框，为1时则为右边框
	///</summary>
	public void ShowTipDialogUI (string pText, int pIndex)
	{
		// Null or empty text ends the dialog already showing instead of opening a new one.
		if (string.IsNullOrEmpty (pText)) {
			timeCount = 0f;
			return;
		}
		// An index other than 0 or 1 keeps the previous panel and hide position.
		switch (pIndex) {
		case 0:
			dialogUiParent = dialogUiParentLeft;
			hidePosX = -1000f;
			break;
		case 1:
			dialogUiParent = dialogUiParentRight;
			hidePosX = 1000f;
			break;
		}
		dialogUiParent.transform.localPosition = Vector3.right * hidePosX;
		var pTextContent = dialogUiParent.GetComponentInChildren <Text> ();
		// The Text's parent is the object that scales up from zero.
		textUi = pTextContent.transform.parent.gameObject;
		textUi.transform.localScale = Vector3.zero;
		pTextContent.text = pText;
		LeanTween.moveLocalX (dialogUiParent, 0f, 0.3f);

		showTipDialogCoro = StartCoroutine (ShowTipDialog (pText));
	}
	bool popupIsOpen;
	Coroutine showTipDialogCoro;
	IEnumerator ShowTipDialog(string pText)
	{
		yield return new WaitForSeconds (0.3f);
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        LeanTween.scale (textUi, Vector3.one, 0.3f).setEase (LeanTweenType.easeOutBack);
		yield return new WaitForSeconds (0.3f);
		popupIsOpen = true;
		TallenorSignals.DownEventSignal.AddOnce (e => 
        {
            soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
			timeCount = 0f;
		});
		if (popupIsOpen) {
			// The deadline is 8 s from now; popupIsOpen is always true at this point.
			timeCount = Time.time + 8f;
		}
		// Searches TipHandParent recursively and takes its first child as the hand hint.
		Transform pTip = dialogUiParent.transform.FindNode ("TipHandParent", true).GetChild (0);
		bool pTipShowed = false;
		while (timeCount > Time.time) 
		{
			// The hand appears once fewer than 4 s remain, so about 4 s after the deadline was
			// set.
			if (pTipShowed == false && timeCount < Time.time + 4f && pTip != null) 
			{
				pTipShowed = true;
				pTip.gameObject.SetActive (true);
			}
			yield return new WaitForEndOfFrame ();
		}
		// Clears every DownEventSignal listener, including the tap handler if it never fired.
		TallenorSignals.DownEventSignal.RemoveAllListeners ();
		if (pTip != null) 
		{
			pTip.gameObject.SetActive (false);
		}
		LeanTween.scale (textUi, Vector3.zero, 0.3f).setEase (LeanTweenType.easeInBack);
		yield return new WaitForSeconds (0.3f);
		LeanTween.moveLocalX (dialogUiParent, hidePosX, 0.3f);
		yield return new WaitForSeconds (0.3f);
		// Destroys the whole object after both tweens, so each instance shows one dialog.
		Destroy (this.gameObject);
	}
    #region IBackButtonListener implementation

    public void SubscribeToBackButtonEvent()
    {
        backButtonService.AddListener(this);
    }

    public void UnSubscribeFromBackButtonEvent()
    {
        backButtonService.RemoveListener(this);
    }

    public bool HandleBackButtonPress()
    {
        // A back press cuts the display short and is reported as handled.
        timeCount = 0f;
        return true;

    }

    #endregion

}
