/*
 * On Start the popup moves any reparentUis under its scale parent, announces itself as open by ID
 * and by name, shows the gray background and scales in from zero. DisappearPopupView, when
 * handleDisappear allows it, hides the background, sends the hide signals and scales out. Only
 * when that tween completes does ClosePopup announce the popup closed, invoke events and destroy
 * the root. It then either destroys this object or closes it through an attached AppModalView.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TabTale;

/// <summary>
/// Popup that scales in on Start and out on close, and reports both through TallenorSignals.
/// </summary>
public class TallenorUIPopupView : MonoBehaviour
{

	public TallenorUIPopupId popupId;
	public GameObject uiScaleParent;
	public GameObject grayBgObj;
	public GameObject[] reparentUis;
	public UnityEvent events;
	public string popupName = string.Empty;
	public GameObject popupRoot;
	public bool handleDisappear = true;
	public bool ignoreTimeScale = true;

	private void Awake()
	{
		if (uiScaleParent == null) {
			// Falls back to this object, so the scale tweens and destruction have a target when
			// nothing is assigned.
			uiScaleParent = gameObject;
		}
		if (popupRoot == null) {
			popupRoot = gameObject;
		}
	}

	// Lifecycle

	private void Start()
	{
		if (reparentUis != null) {
			for (int i = 0; i < reparentUis.Length; i++) {
				// These are moved under the scale parent so they grow and shrink with the popup.
				reparentUis[i].transform.SetParent(uiScaleParent.transform);
			}
		}

		TallenorSignals.tallenorPopupOpenByIdSignal.Dispatch(popupId, true);
		TallenorSignals.tallenorPopupOpenByNameSignal.Dispatch(popupName, true);

		AppearSelfView();
	}
		
	private void OnDestroy()
	{
		// Each destroyed popup triggers an unload of unused assets.
		Resources.UnloadUnusedAssets();
	}

	// Self method

	public void DisappearPopupView()
	{
		if (handleDisappear) {
			DisappearSelfView();
		}
	}

	private void AppearSelfView()
	{
		if (grayBgObj != null) {
			grayBgObj.SetActive(true);	
		}
		if (uiScaleParent != null) {
			uiScaleParent.transform.localScale = Vector3.zero;
			// ignoreTimeScale lets the tween play even when Time.timeScale is zero.
			LeanTween.scale(uiScaleParent, Vector3.one, 0.3f).setIgnoreTimeScale(ignoreTimeScale).setEase(LeanTweenType.easeOutBack);	
		}
	}

	private void DisappearSelfView()
	{
		if (grayBgObj != null) {
			grayBgObj.SetActive(false);	
		}
		if (uiScaleParent != null) {
			TallenorSignals.tallenorPopupHideByNameSignal.Dispatch(popupName);
			TallenorSignals.tallenorPopupHideByIdSignal.Dispatch(popupId);
			LeanTween.scale(uiScaleParent, Vector3.zero, 0.3f).setIgnoreTimeScale(ignoreTimeScale).setEase(LeanTweenType.easeInBack).setOnComplete(ClosePopup);	
		}
	}

	private void ClosePopup()
	{
		TallenorSignals.tallenorPopupOpenByIdSignal.Dispatch(popupId, false);
		TallenorSignals.tallenorPopupOpenByNameSignal.Dispatch(popupName, false);
		if (events != null) {
			events.Invoke();
		}
		Destroy(popupRoot);

		// When an AppModalView is present, the modal's own Close handles this object instead of
		// Destroy.
		if(GetComponent<TabTale.AppModalView>() == null)
			Destroy(this.gameObject);
		else
		{
			GetComponent<TabTale.AppModalView> ().Close ();
		}

	}


}
