/*
 * A drag-to-rinse tool: pressing hides its own image and shows TargetGameObject, which then
 * follows the pointer while dragged. Each foam animation under FoamParent that the Trigger passes
 * over, while not playing and fully opaque, fades out and is counted. When the count equals the
 * number of foam animations, water drops 1, 3, 4, 6 and 7 are started through
 * HairSalonSetWaterActiveSignal, dragging is disabled, and the tool returns. CheckRebound turns a
 * particle effect on while the trigger is near the center object.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using UnityEngine.EventSystems;

public class GameSalonShowerItemView : GameView,IPointerDownHandler,IPointerUpHandler,IDragHandler {

	public GameObject TargetGameObject;
	public GameObject Trigger;
	public GameObject FoamParent;
	public ParticleSystem rebound;

	Camera UICamera;

	Vector3 initPosition;
	public GameObject center;
	Animation[] foamsAnim;
	[Inject]
	public SoundManager soundManager{get;set;}
	[Inject]
	public GameData gameData{get;set;}
	/// <summary>
	/// Counts cleared foams; each foam is counted only once because its alpha is set to 0.98 before
	/// the fade.
	/// </summary>
	int count;
	bool isCanDrag=true;

	protected override void OnRegister ()
	{
		base.OnRegister ();
		initPosition =TargetGameObject.transform.localPosition ;
		UICamera=GameObject.Find("Camera_UI").GetComponent<Camera>();
		foamsAnim=FoamParent.GetComponentsInChildren <Animation>();
	}

	protected override void OnUnRegister ()
	{
		UICamera = null;
		base.OnUnRegister ();
	}

	
	public void OnPointerDown (PointerEventData eventData)
	{
		if(isCanDrag){
			TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(false);
			this.GetComponent<Image>().enabled=false;
			TargetGameObject.SetActive(true);
			// The shower's audio follows the music layer's mute state.
			if (soundManager.IsLayerMuted (SoundLayer.Music) && TargetGameObject.GetComponentInChildren<AudioSource>() != null) {
				TargetGameObject.GetComponentInChildren<AudioSource> ().mute = true;
			}
		}
		gameData.hideFeedTipHandSignal.Dispatch(1);

	}

	public void OnDrag (PointerEventData eventData)
	{
		if(isCanDrag){
			TargetGameObject.transform.position=UICamera.ScreenToWorldPoint(eventData.position);
			CheckFoamOpen();
			CheckRebound();
		}
	}

	/// <summary>
	/// After rinsing completes this is skipped, since the completion step already reset the tool.
	/// </summary>
	public void OnPointerUp (PointerEventData eventData)
	{
		if(isCanDrag){
			TargetGameObject.transform.localPosition=initPosition;
			TargetGameObject.SetActive(false);
			this.GetComponent<Image>().enabled=true;
		}
	}



	/// <summary>
	/// The hit area is asymmetric: within 0.8 horizontally and 0.4 vertically of the trigger.
	/// </summary>
	void CheckFoamOpen(){
		foreach(Animation anim in foamsAnim){
			if(Mathf.Abs(anim.transform.position.x-Trigger.transform.position.x)<0.8f){
				if(Mathf.Abs(anim.transform.position.y-Trigger.transform.position.y)<0.4f){
					if(anim.isPlaying==false){
						if(anim.GetComponent<Image>().color.a==1){
							// Dropping alpha to 0.98 right away makes the alpha == 1 test fail on
							// later frames, so a fading foam is not counted again.
							anim. GetComponent<Image>().color=new Color(1,1,1,0.98f);
							LeanTween.color(anim.gameObject.GetComponent<RectTransform>(), new Color(1,1,1,0), 0.5f);
							
							count++;
							if(count==foamsAnim.Length){
								// Each value starts the GameWaterDropDownView whose index equals
								// it.
								TallenorSignals.HairSalonSetWaterActiveSignal.Dispatch(1);
								TallenorSignals.HairSalonSetWaterActiveSignal.Dispatch(3);
								TallenorSignals.HairSalonSetWaterActiveSignal.Dispatch(4);
								TallenorSignals.HairSalonSetWaterActiveSignal.Dispatch(6);
								TallenorSignals.HairSalonSetWaterActiveSignal.Dispatch(7);
								isCanDrag=false;
								TargetGameObject.transform.localPosition=initPosition;
								TargetGameObject.SetActive(false);
								
								this.GetComponent<Image>().enabled=true;
								TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(true);
							}
						}
					}
				}
			}
		}
		
	}

	void CheckRebound(){
		// The trigger is converted into center's local space and counts as inside when within 150
		// on x and 200 on y.
		Vector3 localPos = center.transform.InverseTransformPoint(Trigger.transform.position);
		bool isRebond = false;
		if(Mathf.Abs(localPos.x)<150 && Mathf.Abs(localPos.y)<200 ){
			isRebond = true;
		}

		PlayRebound(isRebond);
	}

	/// <summary>
	/// Play and Stop are called only when the state changes, so the effect is not restarted every
	/// drag frame.
	/// </summary>
	void PlayRebound(bool isPlay){
		if (isPlay) {
			if (!rebound.isPlaying) {
				rebound.Play ();
			}
		}
		if (!isPlay) {
			if (rebound.isPlaying) {
				rebound.Stop ();
			}
		}
	}

}
