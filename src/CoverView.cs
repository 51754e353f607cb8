/*
 * Shows one selectable cover tile. Its Image takes the selected sprite when mCoverIndex equals
 * GameData.CurSelectCoverIndex and the normal sprite otherwise. This is checked at Start and again
 * on every SelectCoverChangeSignal. A click stores this tile's index as the current selection.
 */
using UnityEngine;
using TabTale;
using UnityEngine.UI;

public class SelectCoverChangeSignal : strange.extensions.signal.impl.Signal<CoverIndex>{}

public class CoverView : GameView
{
	public Sprite mBGSpr_Normal;
	public Sprite mBGSpr_Select;

	public CoverIndex mCoverIndex;

	[Inject]
	public GameData mData { get; set; }

	[Inject]
	public SelectCoverChangeSignal mSelectCoverChangeSingnal { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	[Inject]
	public GamePluginManager pluginManager { get; set; }

	public GameCoverShootCoverPopupView mPopupView;

	protected override void Awake()
	{
		base.Awake();	
	}

	protected override void Start()
	{
		base.Start();	

		if (mCoverIndex == mData.CurSelectCoverIndex) {
			gameObject.GetComponent<Image> ().sprite = mBGSpr_Select;
		} else {
			gameObject.GetComponent<Image> ().sprite = mBGSpr_Normal;
		}
	}

	protected override void OnRegister()
	{
		base.OnRegister();
		mSelectCoverChangeSingnal.AddListener (selectCoverChange);
	}
	
	protected override void OnUnRegister()
	{
		mSelectCoverChangeSingnal.RemoveListener (selectCoverChange);
		base.OnUnRegister();
	}

	private void selectCoverChange(CoverIndex pSelectCoverIndex)
	{
		if (mCoverIndex == pSelectCoverIndex) {
			gameObject.GetComponent<Image> ().sprite = mBGSpr_Select;
		} else {
			gameObject.GetComponent<Image> ().sprite = mBGSpr_Normal;
		}
	}
	
	public void CoverClicked()
	{
		// Clicks are dropped while the popup is animating in or waiting to close, the times it
		// clears IsCanClick.
		if (!mPopupView.IsCanClick) {
			return;
		}
		mData.CurSelectCoverIndex = mCoverIndex;
		// Plays the first particle system found on this object or its children, then logs the
		// selection's analytics name.
		GetComponentInChildren<ParticleSystem> ().Play ();
		soundManager.PlaySound(CustomSoundMapping.Map.CoverShootSelectCover, SoundLayer.Main, false);
		pluginManager.LogEvent ("Cover_Shoot_Selection", "Selected", mData.getCurSelectCoverFlurryName());
	}

}
