using UnityEngine;
using TabTale;
using strange.extensions.signal.impl;

/// <summary>
/// A sore spot on the patient that the clinic tool with the same id treats. It lights its tip
/// while such a tool is held, and holds the hand tip when one is given to it.
/// </summary>
public class GameClinicSickItemView : GameView
{
	[Inject]
	public ClinicTipSignal clinicTipSignal { get; set; }

	public GameClinicItemId itemId;
	public GameObject tipObj;

	Transform hand;
	/// <summary>
	/// Set, the hand moves onto this spot and shows; cleared, the hand it held hides.
	/// </summary>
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

/// <summary>
/// Whether the clinic tools may be dragged; false while the bone game is open.
/// </summary>
public class IsClinicCanDragSignal : Signal<bool>
{
}

/// <summary>
/// A clinic tool's id and whether the spots it treats show their tip.
/// </summary>
public class ClinicTipSignal : Signal<GameClinicItemId, bool>
{
}

public class PlaySparyAnimSingal : Signal
{
}
