/*
 * Clicking this view, or receiving a ClinicItemUpDownStateSignal with its own MoveType, snaps
 * target to initPosition and tweens it locally to targetPosition. Pressing plays the common click
 * sound. The signal listener is attached from OnRegister until OnUnRegister.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

public class GameLeanTweenPositionView : GameView,IPointerClickHandler,IPointerDownHandler
{
	public Vector3 initPosition;
	public Vector3 targetPosition;
	public GameObject target; 
	public float time;
	public LeanTweenType mLeanTweenType;
	public MoveType type;

	[Inject]
	public ClinicItemUpDownStateSignal mClinicItemUpDownStateSignal{get;set;}
	[Inject]
	public TabTale.SoundManager soundManager{get;set;}

	protected override void OnRegister ()
	{
		base.OnRegister ();
		mClinicItemUpDownStateSignal.AddListener(MoveItem);
	}

	protected override void OnUnRegister ()
	{
		mClinicItemUpDownStateSignal.RemoveListener(MoveItem);
		base.OnUnRegister ();
	}

	private void MoveItem(MoveType mMoveType)
	{
		if(mMoveType == type)
		{
			// Only the y axis is compared. With targetPosition.y 1000 and a current y of 950 the
			// gap is 50, so the item counts as already there and is not moved again.
			if(Mathf.Abs(target.transform.localPosition.y - targetPosition.y) <= 100) return;
			target.transform.localPosition = initPosition;
			LeanTween.moveLocal(target.gameObject,targetPosition,time).setEase(mLeanTweenType);

		}
	}

	public void OnPointerDown (PointerEventData eventData)
	{
		soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, TabTale.SoundLayer.Main, false);
	}
	public void OnPointerClick (PointerEventData eventData)
	{
		MoveItem(type);
	}
}

public class ClinicItemUpDownStateSignal : strange.extensions.signal.impl.Signal<MoveType>
{
}
