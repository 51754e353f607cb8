/*
 * A button that selects one option within a design-face step and mirrors the selection state
 * shared across the step. A click dispatches ChangeSkinOtherSignal with targetStep, selfName and
 * targetMorphIndex. Every ChangeSkin subscribed to that signal handles it in OnButtonSelectedEvent
 * and shows its select effect only if the name is its own. With recordSelect set, the selection is
 * kept in gameData.designFaceDataList, and Init reads that list on registration to restore the
 * highlight. When isLocked is set, a click instead requests a rewarded ad or opens the mini store.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using UnityEngine.EventSystems;

public class ChangeSkin : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
	[SerializeField]
	private int targetMorphIndex;
	public GameObject selectEffectObj;

	[SerializeField]
	private bool enableUnSelect;
	private bool isSelect;
	public bool neverLocked = true;

	[SerializeField]
	private bool isLocked;
	private bool mIsRvReady;
	public GameObject lockEffectObj;
	public GameObject getFreeObj;
	public GameObject getFreeEffect;

	[SerializeField]
	private DesignFaceStep targetStep = DesignFaceStep.SkinOther;
	[SerializeField]
	private bool workUnderSelect;
	[SerializeField]
	private bool recordSelect;
	[SerializeField]
	private string selfName = string.Empty;

	[SerializeField]
	private bool useScale;

	public Vector3 toScale = Vector3.one * 1.1f;
	private Vector3 recordScale = Vector3.one;

	[Inject]
	public GameData gameData{ get; set; }
	[Inject]
	public SoundManager soundManager{ get; set;}
	[Inject]
	public RequestRewardedAdsSignal requestRvSignal{ get; set;}

	/// <summary>
	/// The overlays are hidden before Init, and the listener is added here so this button follows
	/// clicks on every other button of the same step.
	/// </summary>
	protected override void OnRegister()
	{
		base.OnRegister();
		this.gameData.ChangeSkinOtherSignal.AddListener(OnButtonSelectedEvent);
		if (this.lockEffectObj != null) {
			this.lockEffectObj.SetActive (false);
		}
		if (this.getFreeObj != null) {
			this.getFreeObj.SetActive (false);
		}
		Init ();
	}

	/// <summary>
	/// Removing the listener stops a torn-down button from reacting to later selection dispatches.
	/// </summary>
	protected override void OnUnRegister()
	{
		base.OnUnRegister();
		selectEffectObj = null;
		lockEffectObj = null;
		getFreeObj = null;
		this.getFreeEffect = null;
		this.gameData.ChangeSkinOtherSignal.RemoveListener(OnButtonSelectedEvent);
	}

	/// <summary>
	/// With recordSelect, the button starts selected if its name is already in designFaceDataList.
	/// Otherwise isSelect keeps its current value, which is false on first registration.
	/// </summary>
	private void Init(){
		if (this.recordSelect) {
			isSelect = gameData.designFaceDataList.Contains (selfName);
		}

		if(selectEffectObj!=null)
			selectEffectObj.SetActive(isSelect);
	}

	/// <summary>
	/// A click on the selected button does nothing unless workUnderSelect is set (it re-sends its
	/// own name) or enableUnSelect is set. In the enableUnSelect case it sends selfName +
	/// "unSelect": for "eyes" that is "eyesunSelect", which differs from "eyes", so this button
	/// deselects.
	/// </summary>
	public void OnPointerClick (PointerEventData eventData)
	{
		if (isLocked) {
			if (this.mIsRvReady) {
				this.requestRvSignal.Dispatch (new GameElementData (GameElementType.State, this.selfName));
			} else {
				GameMainController.Instance.ShowPopup ("MiniStorePrefab",IModalMaskType.Masked); 
			}
		} else {
			if(isSelect && !this.workUnderSelect){
				if(this.enableUnSelect){
					gameData.ChangeSkinOtherSignal.Dispatch(targetStep,selfName + "unSelect",targetMorphIndex);
				}
			}else{
				gameData.ChangeSkinOtherSignal.Dispatch(targetStep,selfName,targetMorphIndex);
			}
		}
	}

	/// <summary>
	/// The press signal carries selfName and is dispatched on every press, whether or not the
	/// button is locked.
	/// </summary>
	public void OnPointerDown (PointerEventData eventData)
	{
		if (this.useScale) {
			this.transform.localScale = this.toScale;
		}
		this.gameData.curDanceButtonUIPressSignal.Dispatch(this.selfName);
	}

	/// <summary>
	/// The scale returns to recordScale, which is Vector3.one, rather than to whatever scale the
	/// button had before the press.
	/// </summary>
	public void OnPointerUp (PointerEventData eventData)
	{
		if (this.useScale) {
			this.transform.localScale = this.recordScale;
		}
	}

	private void OnButtonSelectedEvent(DesignFaceStep pStep,string pTargetName,int pIndex)
	{
		// Dispatches for other steps and null or empty names are ignored. For the matching step,
		// only a button whose selfName equals the dispatched name becomes selected.
		if(pStep != this.targetStep || string.IsNullOrEmpty(pTargetName)){
			return;
		}

		isSelect = pTargetName == selfName;

		if(selectEffectObj!=null)
			selectEffectObj.SetActive(isSelect);

		if (!recordSelect) {
			return;
		}
		// The list stays in sync without duplicates: the name is removed on deselect only if
		// present, and added on select only if absent.
		if (!isSelect && gameData.designFaceDataList.Contains(selfName)) {
			gameData.designFaceDataList.Remove (selfName);
		} else if (isSelect && !gameData.designFaceDataList.Contains(selfName)) {
			gameData.designFaceDataList.Add (selfName);
		}
	}
}
