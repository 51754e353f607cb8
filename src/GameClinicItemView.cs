/*
 * Handles a draggable clinic tool slot. Pointer down sends the stand-loop and tip signals, and a
 * shield image is set to catch raycasts while the pointer is held. Dragging hides the slot image
 * and moves a separate target object under the pointer. While GameData says the item is not done,
 * a ray along z through the trigger looks for a GameClinicSickItemView with the same itemId. A hit
 * marks the item done and runs OnDragFinish, which dispatches ClinicPlayAniSignal and plays a
 * per-item tween. IsClinicCanDragSignal toggles dragging and starts MoveBack, which returns the
 * target and shows the complete marker.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;
using strange.extensions.signal.impl;
using System.Collections;
using UnityEngine.UI;

/*
    道具物品点击
*/
public class GameClinicItemView : GameView, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, 
								IPointerUpHandler
{
	public Vector2 rangeVec = new Vector2(-440f, -300f);

    public GameClinicItemId itemId;

	public GameObject mLockedObj;
	public GameObject mGetFreeObj;
	public GameObject mCompleteObj;

    public GameObject selfGameObject;
    public GameObject TargetGameObject;
    public Sprite TargetSprite;
    public GameObject trigger;

    public Vector3 offset;

    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public ClinicPlayAniSignal mClinicPlayAniSignal { get; set; }

    [Inject]
    public IsClinicCanDragSignal mIsCanDragSignal { get; set; }

    [Inject]
    public PlayStandLoopSignal mPlayStandLoopSignal { get; set; }
    [Inject]
    public StopPlayStandLoopSignal mStopPlayStandLoopSignal { get; set; }
    //点击触发道具提示
    [Inject]
    public ClinicTipSignal mClinicTipSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

	/// <summary>
	/// Local position of the target object captured in OnRegister. Both OnEndDrag and MoveBack
	/// return the target to this position.
	/// </summary>
	private Vector3 initPosition;
	private bool mIsUnlocked;
	/// <summary>
	/// Set only through IsClinicCanDragSignal. It gates the tip/loop signals and all drag handling,
	/// but not the shield or click sound.
	/// </summary>
	private bool IsCanDrag = true;
    private Camera UICamera;
	public GameObject shiledObj;
    private Vector3 mRayStartPos;
    private Vector3 mRayEndPos;
    private GameClinicSickItemView mGameClinicSickItemView;
    private RaycastHit[] mRays;

    // Pointer
    // 鼠标按下
    public void OnPointerDown(PointerEventData eventData)
	{
		if (IsCanDrag)
		{
            mPlayStandLoopSignal.Dispatch();
            mClinicTipSignal.Dispatch(itemId, true);
		}
		shiledObj.GetComponent<Image>().raycastTarget = true;
		soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
	}
    // 鼠标抬起
	public void OnPointerUp(PointerEventData eventData)
	{
		if (IsCanDrag)
		{
            mClinicTipSignal.Dispatch(itemId, false);
            mStopPlayStandLoopSignal.Dispatch();
		}
		shiledObj.GetComponent<Image>().raycastTarget = false;
	}
    //开始拖动
    public void OnBeginDrag(PointerEventData eventData)
    {
		if (IsCanDrag)
		{
			selfGameObject.GetComponent<Image>().enabled = false;
			TargetGameObject.SetActive(true);
		}
    }
    //拖动
    public void OnDrag(PointerEventData eventData)
    {
		if (IsCanDrag)
		{
			TargetGameObject.transform.position = UICamera.ScreenToWorldPoint(eventData.position); //交互位置跟随
			TargetGameObject.transform.localPosition -= offset;
			// The hit test runs only until the item is marked done; after that, drags just move
			// the target around.
			if(false == gameData.GetClinicItemState(itemId))
			{
				// The ray runs from z -50 toward z +50 through the trigger's x and y. The
				// direction (0,0,100) with length 100 covers exactly that segment.
				mRayStartPos = new Vector3(trigger.transform.position.x, trigger.transform.position.y, -50);
				mRayEndPos = new Vector3(trigger.transform.position.x, trigger.transform.position.y, 50);
				mRays = Physics.RaycastAll(mRayStartPos, mRayEndPos - mRayStartPos, 100);
				foreach (RaycastHit iRay in mRays)
				{
					mGameClinicSickItemView = iRay.transform.GetComponent<GameClinicSickItemView>();
					// The first matching hit wins, and break stops the loop so the item is
					// completed only once per event.
					if (mGameClinicSickItemView != null && mGameClinicSickItemView.itemId == itemId)
					{
                        mClinicTipSignal.Dispatch(itemId, false);
                        gameData.SetClinicItemState(itemId, true);
						if (TargetSprite != null)
						{
							selfGameObject.GetComponent<Image>().sprite = TargetSprite;
						}
                        // OnEndDrag still runs when the pointer is released; if IsCanDrag is still
                        // true then, it snaps the target back to initPosition and hides it.
                        OnDragFinish();
						break;
					}
				}
			}
		}
    }
    //结束拖动
    public void OnEndDrag(PointerEventData eventData)
    {
		if (IsCanDrag)
		{
			TargetGameObject.transform.localPosition = initPosition;
			TargetGameObject.SetActive(false);
			selfGameObject.GetComponent<Image>().enabled = true;
		}
    }

    void OnDragFinish()
    {
		shiledObj.GetComponent<Image>().raycastTarget = false;
		// Listeners receive the item id; for example, the heartbeat view reacts only to
		// Stethoscope.
		mClinicPlayAniSignal.Dispatch(itemId);
		switch (itemId)
		{
		case GameClinicItemId.Injector:
			// Injector: snaps to (125,20) and dips to (110,10) over 0.5 s, then hides the needle
			// child. After a 2 s delay it returns to (125,20) over 0.3 s and shows the needle
			// again.
			TargetGameObject.transform.localPosition = new Vector2(125, 20);
			LeanTween.moveLocal(TargetGameObject, new Vector3(110, 10, 0), 0.5f).setEase(LeanTweenType.easeInBounce).onComplete = ()=>{
				Transform tSyringeNeedle = TargetGameObject.transform.Find("injector_04");
				if (tSyringeNeedle != null)
				{
					tSyringeNeedle.gameObject.SetActive(false);
				}
				LeanTween.moveLocal(TargetGameObject, new Vector3(125, 20, 0), 0.3f).setDelay(2).onComplete = ()=>{
					if (tSyringeNeedle != null)
					{
						tSyringeNeedle.gameObject.SetActive(true);
					}
				};
			};
			break;
		case GameClinicItemId.Termomete:
			// Thermometer: after 0.3 s it rises from y 51 to 57 over 0.3 s, waits 2.2 s, and drops
			// back. It then activates the head child, which is looked up before the tweens start.
			TargetGameObject.transform.localPosition = new Vector3(-30, 51, 0);
			Transform tThermometerHead = TargetGameObject.transform.Find("termomete_03");
			LeanTween.moveLocal(TargetGameObject, new Vector3(-30, 57, 0), 0.3f).setDelay(0.3f).onComplete = ()=>{
				LeanTween.moveLocal(TargetGameObject, new Vector3(-30, 51, 0), 0.3f).setDelay(2.2f).onComplete = ()=>{
					if (tThermometerHead != null)
					{
						tThermometerHead.gameObject.SetActive(true);
					}
				};
			};
			break;
		case GameClinicItemId.Pill:
			TargetGameObject.SetActive(false);
			// The slot image is made transparent instead of disabled, so it stays enabled but is
			// invisible.
			selfGameObject.GetComponent<Image>().color = Color.clear;
			break;
		case GameClinicItemId.IceBag:
			TargetGameObject.SetActive(false);
			break;
		}
    }

	protected override void OnRegister()
	{
		base.OnRegister();
		mIsCanDragSignal.AddListener(SetIsCanDrag);
		// Captured before any drag happens, so every return lands on the position set in the
		// scene.
		initPosition = TargetGameObject.transform.localPosition;
		mLockedObj.SetActive(false);
		mGetFreeObj.SetActive(false);
		// The UI camera is looked up by object name; OnDrag needs it to convert screen positions.
		UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
	}

	protected override void OnUnRegister()
	{
		mIsCanDragSignal.RemoveListener(SetIsCanDrag);
		UICamera = null;
		base.OnUnRegister();
	}

	void SetIsCanDrag(bool isCanDrag)
	{
		IsCanDrag = isCanDrag;
		// MoveBack starts for both values of the flag, but each of its branches acts only while
		// IsCanDrag is true.
		StartCoroutine("MoveBack");
	}

	IEnumerator MoveBack()
	{
		// Pill completion applies only to the object named "item" whose item is done and whose
		// complete marker is still off. Destroy takes effect at the end of the frame, so the
		// shield line below still runs.
		if (IsCanDrag && itemId == GameClinicItemId.Pill && gameData.GetClinicItemState(itemId) && !mCompleteObj.activeSelf && gameObject.name == "item")
		{
			soundManager.PlaySound(CustomSoundMapping.Map.EffectComplete, SoundLayer.Main, false);
			mCompleteObj.SetActive(true);
			IsCanDrag = false;
			Destroy(gameObject);
			shiledObj.GetComponent<Image>().raycastTarget = false;
		}
		// A disabled slot image means the target is still out. The target tweens back over 0.3 s
		// and is then set exactly to initPosition in case the tween has not finished, hidden, and
		// the slot image restored.
		if (IsCanDrag && !selfGameObject.GetComponent<Image>().enabled)
		{
			LeanTween.moveLocal(TargetGameObject, initPosition, 0.3f);
			yield return new WaitForSeconds(0.3f);
			TargetGameObject.transform.localPosition = initPosition;
			TargetGameObject.SetActive(false);
			selfGameObject.GetComponent<Image>().enabled = true;
			// The complete marker and its sound fire once, guarded by the marker's own active
			// state.
			if (gameData.GetClinicItemState(itemId) && !mCompleteObj.activeSelf)
			{
				soundManager.PlaySound(CustomSoundMapping.Map.EffectComplete, SoundLayer.Main, false);
				mCompleteObj.SetActive(true);
			}
		}
	}
}

/// <summary>
/// Carries the id of the tool that has just been applied.
/// </summary>
public class ClinicPlayAniSignal : Signal<GameClinicItemId>{};
