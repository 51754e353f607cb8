using UnityEngine;
using TabTale;
using strange.extensions.signal.impl;

// A sore spot the clinic tool of the same id treats; it lights its tip while that tool is held.
public class GameClinicSickItemView : GameView
{
	[Inject]
	public ClinicTipSignal clinicTipSignal { get; set; }

	public GameClinicItemId itemId;
	public GameObject tipObj;

	Transform hand;
	// Set, the hand moves onto this spot and shows; cleared, the hand it held hides.
	public Transform handTrans
	{
		get { return hand; }
		set
		{
			if (hand != null)
			{
				hand.gameObject.SetActive(false);
			}
			hand = value;
			if (hand != null)
			{
				hand.position = transform.position;
				hand.gameObject.SetActive(true);
			}
		}
	}

	protected override void OnRegister()
	{
		base.OnRegister();
		clinicTipSignal.AddListener(ShowTip);
	}

	protected override void OnUnRegister()
	{
		clinicTipSignal.RemoveListener(ShowTip);
		base.OnUnRegister();
	}

	void ShowTip(GameClinicItemId pItemId, bool pShow)
	{
		if (pItemId == itemId && tipObj != null)
		{
			tipObj.SetActive(pShow);
		}
	}
}

// Whether the clinic tools may be dragged; false while the bone game is open.
public class IsClinicCanDragSignal : Signal<bool>
{
}

// A clinic tool's id and whether the spots it treats show their tip.
public class ClinicTipSignal : Signal<GameClinicItemId, bool>
{
}

public class PlaySparyAnimSingal : Signal
{
}
