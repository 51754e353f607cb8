/*
 * A draggable restaurant item. It is unlocked when isNeverLock is set, when its rewarded-video
 * grant is recorded in GameData, or when targetProductId is purchased. Locked items show a locked
 * or get-free overlay, and a click opens the rewarded-video confirm popup or the mini store. A
 * successful reward records the grant and refreshes every item through refreshButtonRvSignal.
 * Unlocked items follow the pointer while dragged. On touching an object whose name contains
 * "collider" they hide, snap back and dispatch RestaurantPlayAniSignal with itemId.
 */
using System;
using UnityEngine;
using TabTale;
using TabTale.Publishing;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GameRestaurantDragItemView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public GameRestaurantItemId itemId;
    public GameObject mLockedObj;
    public GameObject mGetFreeObj;
    private Vector3 initPosition;
    public Vector2 rangeVec = new Vector2(-440, -300);
    public float targetScale = 1.2f;
    private bool mIsUnlocked = false;
    private Camera UICamera;
    public GameObject shiledObj;
    private bool IsCanDrag = true;
    public bool isNeverLock = true;
    public GameProductId targetProductId = GameProductId.AllItems;

    public GameObject getFreeEffect;

    private bool mIsRvReady = false;

    [Inject]
    public RestaurantPlayAniSignal mRestaurantPlayAniSignal { get; set; }

    [Inject]
    public IsRestaurantCanDragSignal mIsCanDragSignal { get; set; }

    [Inject]
    public RestaurantTipSignal mRestaurantTipSignal { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public InventoryStateModel inventoryStateModel { get; set; }

    [Inject]
    public IRewardedAds rewardedAds { get; set; }
	[Inject]
    public GamePluginManager pluginManager{get;set;}
	
	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal { get; set; }
	
	[Inject]
	public RequestRewardedAdsSignal requestRvSignal{get;set;}

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();
        mIsCanDragSignal.AddListener(SetIsCanDrag);

        // The position at registration is where OnPointerUp and a successful drop return the item.
        initPosition = transform.localPosition;
        mLockedObj.SetActive(false);
        mGetFreeObj.SetActive(false);
        // OnDrag converts pointer positions with this camera, so an object named Camera_UI must
        // exist at registration.
        UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
        // Re-evaluates the lock whenever any item reports a reward, including this one from
        // RewardResultEvent.
        TallenorSignals.refreshButtonRvSignal.AddListener(InitLoackStatus);
        InitLoackStatus();
    }

    protected override void OnUnRegister()
    {
        mIsCanDragSignal.RemoveListener(SetIsCanDrag);
        UICamera = null;
        TallenorSignals.refreshButtonRvSignal.RemoveListener(InitLoackStatus);
        base.OnUnRegister();
    }

    private void SetIsCanDrag(bool isCanDrag)
    {
        IsCanDrag = isCanDrag;
        // A drop hides the Image, and re-enabling drag shows it again.
        if (IsCanDrag && !GetComponent<Image>().enabled)
        {
            GetComponent<Image>().enabled = true;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (IsCanDrag)
        {
            // The press scale-up happens even for locked items; only unlocked items raise the
            // shield and the tip.
            transform.localScale = Vector3.one * targetScale;
            if (!mIsUnlocked) return;
            // The shield image catches UI raycasts while the item is held. OnPointerUp releases it
            // whatever IsCanDrag is.
            shiledObj.GetComponent<Image>().raycastTarget = true;
            mRestaurantTipSignal.Dispatch(itemId, true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (IsCanDrag)
        {
            transform.localScale = Vector3.one;
            transform.localPosition = initPosition;
            mRestaurantTipSignal.Dispatch(itemId, false);
        }
        shiledObj.GetComponent<Image>().raycastTarget = false;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (mIsUnlocked == false)
        {

            if (mIsRvReady)
            {
                // In debug mode the popup's result is granted directly. Otherwise the result comes
                // through RewardedAdResultSignal. That listener is added before the request goes
                // out and removed in RewardResultEvent.
                StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((bool isDebugMode, bool success) =>
	            {
                	if(isDebugMode)
                	{
                		pluginManager.ButtonRvClickedRecord(gameData.CurSceneID, itemId.ToString());
                    	RewardResultEvent(success, new GameElementData(GameElementType.State, itemId.ToString(), 0));
                	}
                	else
                	{
                		pluginManager.ButtonRvClickedRecord(gameData.CurSceneID, itemId.ToString());
                    	rewardAdResultSignal.AddListener(RewardResultEvent);
                    	requestRvSignal.Dispatch(new GameElementData(GameElementType.State, itemId.ToString(), 0));
                	}
	                return;
	            }, TallenorSettings.Instance.isRvTestMode, ""));
            }
            else
            {
                GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
            }
        }
    }

    private void InitLoackStatus()
    {
        if (isNeverLock)
        {
            mIsUnlocked = true;
            return;
        }
        // Example: a locked item with no recorded grant and no purchase shows the get-free overlay
        // when a video is ready, and the locked overlay otherwise.
        if (gameData.GetExistRvButtonData(itemId.ToString()) || TallenorStoreService.Instance.IsPurchasedByProductId(targetProductId))
        {
            mIsUnlocked = true;
        }
        else
        {
            mIsUnlocked = false;
        }
        if (!mIsUnlocked)
        {
            mIsRvReady = pluginManager.RvIsReady;
            
            pluginManager.ButtonRvAvailableRecord(gameData.CurSceneID, itemId.ToString(), mIsRvReady);

            mLockedObj.SetActive(!mIsRvReady);
            mGetFreeObj.SetActive(mIsRvReady);
        }
        else
        {
            mLockedObj.SetActive(false);
            mGetFreeObj.SetActive(false);
        }
    }
    
    public void OnDrag(PointerEventData eventData)
    {
        if (mIsUnlocked == false) return;
        if (IsCanDrag)
        {
            // The hit test is a line from z -50 to z 50 at the item's x and y. Only 3D colliders
            // whose object name contains "collider", in any letter case, count as a drop target.
            transform.position = UICamera.ScreenToWorldPoint(eventData.position);
            RaycastHit outRaycastHit;
            Vector3 DrawPos = new Vector3(transform.position.x,transform.position.y,-50.0f);
            Vector3 DrawPosTarget = new Vector3(transform.position.x,transform.position.y,50.0f);
            Debug.DrawLine(DrawPos, DrawPosTarget, Color.red);
            
            if (Physics.Linecast(DrawPos, DrawPosTarget, out outRaycastHit) && outRaycastHit.transform != null &&
                outRaycastHit.transform.gameObject.name.ToLower().Contains("collider"))
            {
                GetComponent<Image>().enabled = false;
                // OnPointerUp resets scale, position and tip, so the hidden item is back home for
                // the next drag.
                OnPointerUp(eventData);
                mRestaurantPlayAniSignal.Dispatch(itemId);
            }
        }
    }
    
     private void RewardResultEvent(bool pResult, GameElementData pData)
	{
		// Results for other items are ignored and keep this listener attached. Any result for this
		// item, success or not, refreshes lock states and detaches it.
		if (pData.key != itemId.ToString()) return;
		
        if (pResult == true)
        {
	        if (getFreeEffect != null)
	        {
		        GameObject effect = GameObject.Instantiate(getFreeEffect);
		        effect.transform.SetParent(transform);
		        effect.transform.localPosition = Vector3.zero;
		        effect.transform.localEulerAngles = Vector3.zero;
		        effect.transform.localScale = new Vector3(160, 130, 1);
	        }
            gameData.AddRvGetButtonDatas(itemId.ToString());
        }

        TallenorSignals.refreshButtonRvSignal.Dispatch();
		rewardAdResultSignal.RemoveListener(RewardResultEvent);
	}
}
