/*
 * A drag-to-lather tool that follows the pointer through the UI camera. When its Trigger passes
 * over a foam placeholder, the tool hides the placeholder and spawns an animated foam prefab in
 * its place under the "Foam" object. formArr tracks the objects under "Foam" plus each spawned
 * foam. Once formArr's count reaches foamsTrans.Length - 5, dragging stops for good: the tool
 * snaps home, the hair and drop objects are enabled, and every sibling tool is disabled. Scene
 * objects are looked up by name at registration and at drag start.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using UnityEngine.EventSystems;
using System.Collections;

public class GameSalonShampooItemView : GameView,IBeginDragHandler,IDragHandler,IEndDragHandler {

	public GameObject Trigger;
	public GameObject FoamParent;
	public Sprite[] sprites;
	/// <summary>
	/// initScale is the scale at rest, and targetScale is used while dragging.
	/// </summary>
	public float initScale=1f;

	public float targetScale=1.2f;
	Camera UICamera;
	private string formPerfabName = "UIPrefabs/little_foam";
	Transform[] foamsTrans;
	Vector3 initPosition;
	GameObject dropObj;
	GameObject hairObj;
	/// <summary>
	/// Limits the shampoo sound to once per 1.17 seconds. It is reset to 0 at drag start so the
	/// first lather of each drag plays at once.
	/// </summary>
	float timeLimit;
	[Inject]
	public SoundManager soundManager{get;set;}
	[Inject]
	public GameData gameData{get;set;}
	bool isCanDrag=true;

	ArrayList formArr=new ArrayList();

	/// <summary>
	/// The maximum gap on each axis, in world units, between the trigger and a placeholder for it
	/// to lather.
	/// </summary>
	float DisTance=0.35f;

	/// <summary>
	/// initPosition is kept so a drag end can snap back. GetComponentsInChildren includes
	/// FoamParent's own Transform as well as every descendant.
	/// </summary>
	protected override void OnRegister ()
	{
		base.OnRegister ();
		initPosition =this.transform.localPosition ;
		UICamera=GameObject.Find("Camera_UI").GetComponent<Camera>();
		hairObj=GameObject.Find("salon@hair");
		dropObj=GameObject.Find("salon@drop");
		foamsTrans=FoamParent.GetComponentsInChildren<Transform>();
	}

	protected override void OnUnRegister ()
	{
		UICamera = null;
		base.OnUnRegister ();
	}

	/// <summary>
	/// When formArr's size no longer matches the number of transforms under "Foam", including
	/// "Foam" itself, the list is rebuilt from that hierarchy. The tool is then enlarged and tilted
	/// 30 degrees.
	/// </summary>
	public void OnBeginDrag (PointerEventData eventData)
	{
		timeLimit=0;
		if(isCanDrag){
			if(formArr.Count!=GameObject.Find("Foam").GetComponentsInChildren<Transform>().Length){
				formArr.Clear();
				foreach(Transform t in GameObject.Find("Foam").GetComponentsInChildren<Transform>()){
					formArr.Add(t.gameObject);
				}
			}
			TallenorSignals.HairSalonPlayIdleAniSignal.Dispatch(false);
			this.transform.localScale=new Vector3(targetScale,targetScale,this.transform.localScale.z);
			this.transform.localEulerAngles=new Vector3(0f, 0f, 30f);
		}
		gameData.hideFeedTipHandSignal.Dispatch(1);
	}

	/// <summary>
	/// ScreenToWorldPoint maps the pointer's screen position into the UI camera's world space, and
	/// that world point is where the tool is placed.
	/// </summary>
	public void OnDrag (PointerEventData eventData)
	{
		if(isCanDrag){
			this.transform.position=UICamera.ScreenToWorldPoint(eventData.position);
			CheckFoamOpen();
			
		}
	}

	/// <summary>
	/// Once lathering completes, isCanDrag is false, so this reset is skipped; completion already
	/// did the reset itself.
	/// </summary>
	public void OnEndDrag (PointerEventData eventData)
	{
		if(isCanDrag){
			
			this.transform.localScale=new Vector3(initScale,initScale,this.transform.localScale.z);
			this.transform.localPosition=initPosition;
			this.transform.localEulerAngles=new Vector3(0f, 0f, 0f);
		}
		
	}

	/// <summary>
	/// A placeholder qualifies if it is within DisTance on both axes, its Image is enabled, and its
	/// alpha is below 0.01. Disabling its Image marks it used, so it never spawns twice. The
	/// spawned foam takes the placeholder's name and position, gets a random sprite, draws last,
	/// and fades to opaque white over 0.5 seconds.
	/// </summary>
	void CheckFoamOpen(){
		foreach(Transform obj in foamsTrans){
			if(Mathf.Abs(obj.position.x-Trigger.transform.position.x)<DisTance){
				if(Mathf.Abs(obj.position.y-Trigger.transform.position.y)<DisTance){
					if(obj.GetComponent<Image>().enabled==true){
					if(obj.GetComponent<Image>().color.a<0.01f){
						obj.GetComponent<Image>().enabled=false;
						GameObject obj1 = (GameObject)UnityEngine.Object.Instantiate (Resources.Load (formPerfabName, typeof(GameObject))) as GameObject;
						obj1.transform.SetParent(GameObject.Find("Foam").transform);
						obj1.transform.localPosition=obj.localPosition;
						obj1.GetComponent<Animation>().Play("Salon_Foam_Tobig");
						int spriteIndex=UnityEngine.Random.Range(0,sprites.Length);
						obj1.GetComponent<Image>().sprite=sprites[spriteIndex];
						obj1.GetComponent<Image>().SetNativeSize();
						obj1.name=obj.name;
						obj1.transform.SetAsLastSibling();
						formArr.Add(obj1);
						LeanTween.color(obj1.GetComponent<RectTransform>(), new Color(1,1,1,1), 0.5f);
						if(timeLimit<Time.time){
							soundManager.PlaySound(CustomSoundMapping.Map.SalonShampo,SoundLayer.Main);
							timeLimit=Time.time+1.17f;
						}

						// With 30 transforms under FoamParent, lathering completes once formArr
						// holds 25 entries.
						if(formArr.Count>=foamsTrans.Length-5){
							isCanDrag=false;
							this.transform.localScale=new Vector3(initScale,initScale,this.transform.localScale.z);
							
							
							this.transform.localPosition=initPosition;
							this.transform.localEulerAngles=new Vector3(0f, 0f, 0f);
							TallenorSignals.HairSalonPlayItemAnimationSignal.Dispatch(true);
							gameData.SetHairState.Dispatch(false);
							dropObj.SetActive(true);
							hairObj.SetActive(true);
							
							// Every sibling under the parent is expected to carry both
							// GameButtonTouchDownUpView and GameSalonShampooItemView.
							foreach(Transform child in this.transform.parent){
								child.GetComponent<GameButtonTouchDownUpView>().allowTouch=false;
								child.GetComponent<GameSalonShampooItemView>().enabled=false;
							}
							
							
						}
					}
				}
				}
			}
		}
		// Foam within 0.25 of the trigger plays its scale animation when idle, so existing foam
		// reacts as the tool passes.
		if(formArr.Count>0){
			foreach(GameObject obj in formArr){
				if(Mathf.Abs(obj.transform.position.x-Trigger.transform.position.x)<0.25f){
					if(Mathf.Abs(obj.transform.position.y-Trigger.transform.position.y)<0.25f){
						if(!obj.GetComponent<Animation>().isPlaying){
							obj.GetComponent<Animation>().Play("Salon_Foam_ScaleChange");
						}
					}
				}
			}
		}
		

	}
	

}
