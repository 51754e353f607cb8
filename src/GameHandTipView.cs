/*
 * Puts a hand hint on one randomly chosen GameClinicSickItemView child when SprayHandTipSignal
 * carries true, and clears it from that same child when it carries false.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using TabTale;

/// <summary>
/// 手指提示生成器
/// </summary>
public class GameHandTipView : GameView
{
	public Transform handTip;
	GameClinicSickItemView[] tipList;
	/// <summary>
	/// Index of the child that received the hand, used to clear that item later.
	/// </summary>
	int index;


	[Inject]
	public SprayHandTipSignal SprayHandTipSignal { get; set; }

	protected override void OnRegister ()
	{
		base.OnRegister ();

		SprayHandTipSignal.AddListener (SetTipState);
	}

	protected override void OnUnRegister ()
	{
		SprayHandTipSignal.RemoveListener (SetTipState);
		base.OnUnRegister ();
	}

    void SetTipState(bool state)
    {
        if (state)
        {
            // Children are collected again on each true signal, so items added since the last time
            // are included.
            tipList = GetComponentsInChildren<GameClinicSickItemView>();
            if (tipList.Length > 0)
            {
                index = UnityEngine.Random.Range(0, tipList.Length);
                tipList[index].handTrans = handTip;
            }
        }
        else
        {
            if (tipList.Length > 0)
            {
                tipList[index].handTrans = null;
            }
        }

    }
	
}
