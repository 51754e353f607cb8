/*
 * Runs the X-ray tool (Perspective) and the bone-splicing minigame it opens. Starting a drag shows
 * the machine and, while the item is not done, turns on one random fracture marker and collider. A
 * line cast through Trriger that hits a matching sick item opens a bone panel, with the index
 * chosen from digits in the hit object's name. openBoneGame blocks dragging through
 * IsClinicCanDragSignal, plays the scan animation with three beeps, and grows the panel. Piece
 * views dispatch BornValueAddSignal and addCount tallies them. Reaching SickCount,
 * CloseBornGameSignal, or the back button leads to DelayCloseBoneGame, which re-enables dragging
 * and shrinks the panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;
using strange.extensions.signal.impl;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;


public class GameClinicMeachinView : GameView,IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler, 
									 IPointerUpHandler, IBackButtonListener
{
    public GameClinicItemId itemId;
    public GameObject selfObj;
	public GameObject mLockedObj;
	public GameObject mCompleteObj;
	public GameObject mGetFreeObj;

    public GameObject TargetGameObject;
    public GameObject Trriger;

    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public ClinicPlayAniSignal mClinicPlayAniSignal { get; set; }
    [Inject]
    public IsClinicCanDragSignal mIsCanDragSignal { get; set; }
    [Inject]
    public BornValueAddSignal mBornValueAddSignal { get; set; }
    [Inject]
    public PlayStandLoopSignal mPlayStandLoopSignal { get; set; }
    [Inject]
    public StopPlayStandLoopSignal mStopPlayStandLoopSignal { get; set; }
    [Inject]
    public CloseBornGameSignal mCloseBornGameSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public IBackButtonService backButtonService { get; set; }

    private Vector3 initPosition;

    private Camera UICamera;

    /// <summary>
    /// Count of BornValueAddSignal received since the last close; DelayCloseBoneGame resets it to
    /// 0.
    /// </summary>
    private int cureSickCount;

    /// <summary>
    /// duanlie, bones and boneColliders are used with the same index, so duanlie and bones must be
    /// at least as long as boneColliders.
    /// </summary>
    public GameObject[] duanlie;
    public GameObject[] bones;
	[SerializeField]
	private GameObject m_BoneMask;
	public GameObject[] boneColliders;

    public GameObject shiledObj;
	public GameObject maskObj;
	private Vector3 mBgOriginPos;
	private bool IsCanDrag = true;
	private Vector3 lastPosition = Vector3.zero;
	/// <summary>
	/// Number of placed pieces needed to finish the minigame.
	/// </summary>
	public int SickCount = 5;
    // Pointer
    // 鼠标按下
    public void OnPointerDown(PointerEventData eventData)
	{
		shiledObj.GetComponent<Image>().raycastTarget = true;
		soundManager.PlaySound(CustomSoundMapping.Map.CategoryItemButtonClick, SoundLayer.Main, false);
	}
    // 鼠标抬起
	public void OnPointerUp(PointerEventData eventData)
	{
		shiledObj.GetComponent<Image>().raycastTarget = false;
	}

	protected override void OnRegister()
	{
		base.OnRegister();
		mIsCanDragSignal.AddListener(SetIsCanDrag);
		initPosition = TargetGameObject.transform.localPosition;
		mLockedObj.SetActive(false);
		mGetFreeObj.SetActive(false);
		UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
        mBornValueAddSignal.AddListener(addCount);
        mCloseBornGameSignal.AddListener(CloseBoneGame);
		// Centers the mask on its parent and records its world position. OnDrag writes this
		// position back on every drag event so the mask stays fixed in world space.
		maskObj.transform.localPosition = Vector3.zero;
		mBgOriginPos = maskObj.transform.position;
		TargetGameObject.SetActive(false);
		SubscribeToBackButtonEvent();
	}

	protected override void OnUnRegister()
	{
		mIsCanDragSignal.RemoveListener(SetIsCanDrag);
		mBornValueAddSignal.RemoveListener(addCount);
        mCloseBornGameSignal.RemoveListener(CloseBoneGame);
		UnSubscribeFromBackButtonEvent();
		UICamera = null;
		base.OnUnRegister();
	}

	void SetIsCanDrag(bool isCanDrag)
	{
		IsCanDrag = isCanDrag;
		StartCoroutine("MoveBack");
	}

	IEnumerator MoveBack()
	{
        
		if (IsCanDrag && !selfObj.GetComponent<Image>().enabled)
		{
			LeanTween.moveLocal(TargetGameObject, initPosition, 0.5f);
			yield return new WaitForSeconds(0.5f);
			TargetGameObject.transform.localPosition = initPosition;
			TargetGameObject.SetActive(false);
			selfObj.GetComponent<Image>().enabled = true;
		}
	}

    public void OnBeginDrag(PointerEventData eventData)
    {
		if (IsCanDrag)
		{
            mPlayStandLoopSignal.Dispatch();

            selfObj.GetComponent<Image>().enabled = false;
			TargetGameObject.SetActive(true);
			if (soundManager.IsLayerMuted(SoundLayer.Music) && TargetGameObject.GetComponentInChildren<AudioSource>() != null)
			{
				TargetGameObject.GetComponentInChildren<AudioSource>().mute = true;
			}
			// The same "5.06" sound is stopped in OnEndDrag and at the start of openBoneGame.
			soundManager.PlaySound(new List<string>{"5.06"}, SoundLayer.Main, true);

			if(false == gameData.GetClinicItemState(itemId))
			{
				// The integer Random.Range excludes its upper bound, so index falls in
				// 0..Length-1. An empty boneColliders array fails here.
				int index = Random.Range(0, boneColliders.Length);
				boneColliders[index].SetActive(true);
				duanlie[index].gameObject.SetActive(true);
			}
		}
    }

    public void OnEndDrag(PointerEventData eventData)
    {
		if (IsCanDrag)
		{
			TargetGameObject.transform.localPosition = initPosition;
			soundManager.StopSound(new List<string>{"5.06"}, SoundLayer.Main);
			TargetGameObject.SetActive(false);
			selfObj.GetComponent<Image>().enabled = true;
            mStopPlayStandLoopSignal.Dispatch();
			// Turns off every collider and fracture marker, not just the one chosen at drag start.
			for (int i = 0; i < boneColliders.Length; i++)
			{
				boneColliders[i].SetActive(false);
				duanlie[i].gameObject.SetActive(false);
			}
		}
    }

    public void OnDrag(PointerEventData eventData)
    {
		if (IsCanDrag)
		{
			TargetGameObject.transform.position = UICamera.ScreenToWorldPoint(eventData.position); //交互位置跟随
			// A fixed offset applied in local space after the target is placed at the pointer's
			// world point.
			TargetGameObject.transform.localPosition -= new Vector3(70,-70,0);
			maskObj.transform.position = mBgOriginPos;
			if(false == gameData.GetClinicItemState(itemId))
			{
				RaycastHit hit;
				Vector3 mRayStartPos = new Vector3(Trriger.transform.position.x, Trriger.transform.position.y, -20);
				Vector3 mRayEndPos = new Vector3(Trriger.transform.position.x, Trriger.transform.position.y, 20);
				
				Debug.DrawLine (mRayStartPos, mRayEndPos, Color.red);
				
				// Linecast reports only the first collider hit between z -20 and +20.
				if (Physics.Linecast(mRayStartPos, mRayEndPos, out hit) && hit.transform != null)
				{
					if (hit.transform.GetComponent<GameClinicSickItemView>() != null && hit.transform.GetComponent<GameClinicSickItemView>().itemId == itemId)
					{
						// The digit checks are independent. A name such as "sick10" would start
						// the coroutine for both index 0 and index 1.
						if(hit.transform.name.Contains("0"))
							StartCoroutine(openBoneGame(hit.transform.GetComponent<GameClinicSickItemView>(),0));
						if(hit.transform.name.Contains("1"))
							StartCoroutine(openBoneGame(hit.transform.GetComponent<GameClinicSickItemView>(),1));
						if(hit.transform.name.Contains("2"))
							StartCoroutine(openBoneGame(hit.transform.GetComponent<GameClinicSickItemView>(),2));

					}
				}
			}


		}
    }

    private IEnumerator openBoneGame(GameClinicSickItemView SickItemData,int index)
    {
	
		soundManager.StopSound(new List<string>{"5.06"}, SoundLayer.Main);
		// The panel opens only for the Perspective tool hitting a sick item with the same id.
		if (itemId == SickItemData.itemId && itemId == GameClinicItemId.Perspective)
        {
			
			// StartCoroutine runs the coroutine up to its first yield right away, so IsCanDrag is
			// false before this drag event returns. Later OnDrag and OnEndDrag calls then do
			// nothing, which is why this coroutine resets the target itself below.
			mIsCanDragSignal.Dispatch(false);
			TargetGameObject.GetComponent<Animation>()["ClinicMeachinAnim"].speed = 1.3f;
			TargetGameObject.GetComponent<Animation>().Play();

			// With the animation at 1.3x speed, the three beeps land at 0.13 s, 0.38 s and 0.62 s,
			// and the target is put away at 0.75 s.
			yield return new WaitForSeconds(0.13f);
			soundManager.PlaySound(CustomSoundMapping.Map.XMeachinWaining, SoundLayer.Main, false);
			yield return new WaitForSeconds(0.25f);
			soundManager.PlaySound(CustomSoundMapping.Map.XMeachinWaining, SoundLayer.Main, false);
			yield return new WaitForSeconds(0.24f);
			soundManager.PlaySound(CustomSoundMapping.Map.XMeachinWaining, SoundLayer.Main, false);
			yield return new WaitForSeconds(0.13f);
			TargetGameObject.transform.localPosition = initPosition;
			TargetGameObject.SetActive(false);
			selfObj.GetComponent<Image> ().enabled = true;
			if (GameObject.Find("Panel_Category") != null)
            {
                GameObject.Find("Panel_Category").GetComponent<ScrollRect>().enabled = false;
            }

            bones[index].SetActive (true);
		    m_BoneMask.SetActive(true);
		    // The panel starts at 0.1 scale and grows to 1 over 0.5 s with easeOutBack.
		    bones [index].transform.localScale = Vector3.one * 0.1f;
		    LeanTween.scale (bones [index].GetComponent<RectTransform> (), Vector3.one, 0.5f).setEase (LeanTweenType.easeOutBack);
			soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main, false);
		    yield return new WaitForSeconds (0.5f);
		}
    }

    private void addCount()
    {
		cureSickCount++;
	
        // For example, with SickCount 5 the fifth placed piece closes the game after 0.5 s, but
        // only if some bone panel is active.
        if (cureSickCount >= SickCount)
		{
			foreach (GameObject eachBone in bones) 
			{
				if(eachBone.activeSelf)
				{
					StartCoroutine("DelayCloseBoneGame",0.5f);
                    gameData.SetClinicItemState(itemId, true);
					break;
				}
			}
          
        }
    }

    private void CloseBoneGame()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
        StartCoroutine("DelayCloseBoneGame",0);     
    }

    private IEnumerator DelayCloseBoneGame(float time)
    {
        yield return new WaitForSeconds(time);       
        mIsCanDragSignal.Dispatch(true);
        mStopPlayStandLoopSignal.Dispatch();
        // Completion is shown only when the count was reached; an early close by button just
        // resets the count.
        if(cureSickCount >= SickCount)
        {
            mClinicPlayAniSignal.Dispatch(itemId);
            mCompleteObj.SetActive(true);
        }
        cureSickCount = 0;
        shiledObj.GetComponent<Image>().raycastTarget = false;
        // Only the first active panel is shrunk over 0.5 s and deactivated; the shared bone mask
        // is hidden after the loop.
        for (int i = 0; i < bones.Length; i++)
        {
            if (bones[i].activeSelf)
            {
				duanlie[i].gameObject.SetActive(false);
				boneColliders[i].SetActive(false);
                LeanTween.scale(bones[i].GetComponent<RectTransform>(), Vector3.one * 0.1f, 0.5f).setEase(LeanTweenType.easeInBack);
                yield return new WaitForSeconds(0.5f);
                bones[i].SetActive(false);
                break;
            }
        }
		m_BoneMask.SetActive(false);
    }

	public void SubscribeToBackButtonEvent()
	{
		backButtonService.AddListener (this);
	}

	public void UnSubscribeFromBackButtonEvent()
	{
		backButtonService.RemoveListener (this);
	}

	public bool HandleBackButtonPress ()
	{
		// Returns true only when a bone panel is open; in that case the press is used to close the
		// game.
		bool isOn = false;
		for (int i = 0; i < bones.Length; i++)
		{
			if (bones[i].activeSelf)
			{
				isOn = true;
				break;
			}
		}
		if (isOn)
		{
			CloseBoneGame();
		}
		return isOn;
	}
}

/// <summary>
/// Payload-free signals for the patient's stand loop and for closing the bone game.
/// </summary>
public class PlayStandLoopSignal : Signal{};
public class StopPlayStandLoopSignal : Signal{};
public class CloseBornGameSignal : Signal{};
