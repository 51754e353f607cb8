/*
 * Keeps a lock badge pinned over a point in the 3D scene and shows the badge while its crew group
 * is locked. Init must run first. It takes the camera from this object or a parent, subscribes
 * RefreshState to the store popup's close signal and refreshes once. OnDestroy removes that
 * subscription. Each LateUpdate maps flowTransform through the main camera to the screen, then
 * back through the UI camera, and keeps the badge's own depth.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

// A crew group's lock badge, kept over its ground; a click on a locked one opens the store.
public class CrewGroundControl : MonoBehaviour, IPointerClickHandler
{
	public Transform flowTransform;
	public string crewName;
	public int crewIndex;
	public bool isNeverLock;
	public System.Action refeshStateCallBack;
	public GameObject lockObj;
	Camera mUICamera;

	public bool IsUnLocked
	{
		// A group set as never-lock is open regardless of purchases; every other group opens only
		// with the AllItems product.
		get { return isNeverLock || TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.AllItems); }
	}

	public void Init()
	{
		mUICamera = GetComponentInParent<Camera>();
		TallenorSignals.StorePopupCloseSignal.AddListener(RefreshState);
		RefreshState();
	}

	void OnDestroy()
	{
		TallenorSignals.StorePopupCloseSignal.RemoveListener(RefreshState);
	}

	void RefreshState()
	{
		if (lockObj != null)
		{
			lockObj.SetActive(!IsUnLocked);
		}
		// Runs after the badge update, so the owner redraws on each refresh, including every store
		// close.
		if (refeshStateCallBack != null)
		{
			refeshStateCallBack();
		}
	}

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!IsUnLocked)
		{
			GameMainController.Instance.ShowPopup("MiniStorePrefab", IModalMaskType.Masked);
		}
	}

	void LateUpdate()
	{
		// Stays still until Init has found a UI camera, and also while there is no main camera or
		// target.
		if (flowTransform == null || mUICamera == null || Camera.main == null)
		{
			return;
		}
		Vector3 screenPos = Camera.main.WorldToScreenPoint(flowTransform.position);
		Vector3 pos = mUICamera.ScreenToWorldPoint(screenPos);
		pos.z = transform.position.z;
		transform.position = pos;
	}
}
