/*
 * Slides a tutorial dialog panel in from x 1053 to 0, then pops its frame open with an elastic
 * scale, and reverses both on hide. ShowDialog cancels running tweens, sets the text and starts a
 * 1.4 second coroutine that invokes and clears OnShowDialogOver.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using strange.extensions.signal.impl;  
using UnityEngine.UI; 

public class MainSceneGuideDialogControl : GameView {

	private GameObject npcImage ;

	private GameObject DialogFrame;

	private Text dialogText;
	
	public System.Action OnShowDialogOver;

	protected override void OnRegister ()
	{
		initDialog ();
		base.OnRegister ();
	}

	private void initDialog(){
		npcImage = this.transform.FindChild ("npc").gameObject;
		DialogFrame = this.transform.FindChild ("dialoganchor").gameObject;
		dialogText = this.transform.FindChild ("dialoganchor/dialog_frame/dialog_text").GetComponent<Text> ();
		// Parks the panel off to the side at x 1053 until ShowDialog slides it in.
		Vector3 pos = this.transform.localPosition;
		pos.x = 1053f;
		this.transform.localPosition = pos;
	}
	
	public float ShowDialog(string key){
				LeanTween.cancel (DialogFrame);
				LeanTween.cancel (this.gameObject);
				DialogFrame.transform.localScale = Vector3.zero;
				dialogText.text = key;
				StartCoroutine(DialogAnim ());
				// Returns 1 whatever the animation length.
				return 1f;
	}
	
	private IEnumerator DialogAnim ()
	{
		LeanTween.moveLocalX (this.gameObject, 0.0f, 0.6f);
		yield return new WaitForSeconds (0.6f);
		LeanTween.scale (DialogFrame, Vector3.one, 0.8f).setEase (LeanTweenType.easeOutElastic);
		yield return new WaitForSeconds (0.8f);
		if (OnShowDialogOver != null) {
			OnShowDialogOver.Invoke();
			OnShowDialogOver = null;
		}
	}

	public void HideDialog(){
		LeanTween.cancel (DialogFrame);
		// The slide-out starts only once the frame has shrunk, after any remaining panel tween is
		// cancelled.
		LeanTween.scale (DialogFrame,Vector3.zero,0.3f).onComplete = () =>{
			LeanTween.cancel(this.gameObject);
			LeanTween.moveLocalX (this.gameObject, 1053.0f, 0.3f);
		};
	}
	
}
