/*
 * Gates a button behind an unlock. The button is always open when isNeverLock is set; otherwise it
 * opens when a rewarded-ad unlock for id is stored or targetProductId has been purchased. A locked
 * button shows either a lock or a "get free" overlay, depending on whether a rewarded ad is ready.
 * Clicking it opens the watch-ad confirmation or the mini store. A reward result for this id is
 * stored, and refreshButtonRvSignal is broadcast so every lock view re-evaluates its state.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;
using TabTale.Publishing;
using TabTale;
/// <summary>
/// 按钮锁住状态View
/// </summary>
public class GameButtonLockView : GameView, IPointerClickHandler {
	/// <summary>
	/// 资源ID
	/// </summary>
	[SerializeField] string id;
	/// <summary>
	/// 资源用途，是否永久解锁有权限使用
	/// </summary>
	public bool isNeverLock = true;
	/// <summary>
	/// 特效
	/// </summary>
	public GameObject getFreeEffect;
	/// <summary>
	/// 锁住、获取RV的对应物体
	/// </summary>
	public GameObject mLockedObj, mGetFreeObj;
	/// <summary>
	/// 数据存储器
	/// </summary>
	[Inject]
	public GameData gameData{ get; set;}

	[Inject]
	public RewardedAdResultSignal rewardAdResultSignal { get;  set; }
    [Inject]
    public RequestRewardedAdsSignal requestRvSignal { get; set; }
	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }
	[Inject]
	public GamePluginManager pluginManager { get; set; }
    [Inject]
    public IRewardedAds rewardedAds { get; set; }
	protected override void OnRegister () {
		base.OnRegister ();
		TallenorSignals.refreshButtonRvSignal.AddListener (InitLoackStatus);
		// Evaluated once on register and again whenever any lock view broadcasts a refresh.
		InitLoackStatus ();
	}

	protected override void OnUnRegister () {
		TallenorSignals.refreshButtonRvSignal.RemoveListener (InitLoackStatus);
		base.OnUnRegister ();
	}
	/// <summary>
	/// Cached by InitLoackStatus; OnPointerClick reads them without checking again.
	/// </summary>
	bool mIsUnlocked = false, mIsRvReady = false;

	/// <summary>
	/// Owning this product also unlocks the button, in addition to a stored rewarded-ad unlock for
	/// id.
	/// </summary>
	public GameProductId targetProductId = GameProductId.AllItems;
	public void OnPointerClick (PointerEventData eventData) {
		// Clicks on an unlocked button do nothing here.
		if (!mIsUnlocked) {
			if (mIsRvReady) {
                StartCoroutine(pluginManager.ShowWatchRvConfirmPopup((isDebugMode, success) =>
                {
                    // In debug mode, the popup's result is applied directly and no ad is
                    // requested.
                    if (isDebugMode)
                    {
                        RewardResultEvent(success, new GameElementData(GameElementType.State, id));
                        gameData.CloseHatTip.Dispatch();
                    }
                    else {
						// Added on each click and removed in RewardResultEvent once a result for
						// this id arrives.
						rewardAdResultSignal.AddListener (RewardResultEvent);
						requestRvSignal.Dispatch (new GameElementData (GameElementType.State, id));
                        gameData.CloseHatTip.Dispatch();
					}
                }, TallenorSettings.Instance.isRvTestMode,string.Empty));
			}else{
                // No ad is ready, so the store popup is offered instead.
                GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
                gameData.CloseHatTip.Dispatch();
			}
		}
	}

	void InitLoackStatus () {
		//检查是否永久解锁，是则直接解锁
		if (isNeverLock) {
			// Early return leaves both overlay objects in their serialized state.
			mIsUnlocked = true;
			return;
		}
		//通过获取RV奖励解锁
		if (gameData.GetExistRvButtonData (id) || TallenorStoreService.Instance.IsPurchasedByProductId(targetProductId))
			mIsUnlocked = true;
		else
			mIsUnlocked = false;

		if (!mIsUnlocked) {
			mIsRvReady = pluginManager.RvIsReady;
			// While the button is locked, exactly one overlay is on: the free badge if an ad is
			// ready, otherwise the lock.
			mLockedObj.SetActive (!mIsRvReady);
			mGetFreeObj.SetActive (mIsRvReady);
		} else {
			mLockedObj.SetActive (false);
			mGetFreeObj.SetActive (false);
		}
	}

	void RewardResultEvent (bool pResult, GameElementData pData) {
        // Results for other buttons' ids are ignored and keep this listener attached.
        if (pData.key != id)
        {
            return;
        }
        if (pResult) {
			if (getFreeEffect != null) {
				var obj = Instantiate (getFreeEffect) as GameObject;
				obj.transform.SetParent (transform);
				obj.transform.localPosition = Vector3.zero;
				obj.transform.localEulerAngles= Vector3.zero;
				obj.transform.localScale = new Vector3 (160f, 130f, 1f);
			}
			// Storing the id makes the GetExistRvButtonData check pass on every later evaluation.
			gameData.AddRvGetButtonDatas (id);
		}
		// The refresh is broadcast after failures too, so overlays reflect the current ad
		// readiness.
		TallenorSignals.refreshButtonRvSignal.Dispatch ();
		rewardAdResultSignal.RemoveListener (RewardResultEvent);
	}
}
