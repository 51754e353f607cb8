using UnityEngine;
using strange.extensions.signal.impl;

/// <summary>
/// Holds the FingerGestures handlers on the object that lives across scenes and passes each
/// recognised gesture on through TallenorSignals, none while EnableFingerGestureSignal last said false.
/// </summary>
public class TallenorGestureManager : MonoBehaviour
{
	private bool enableFingerGesture = true;

	void Awake()
	{
		TallenorSignals.EnableFingerGestureSignal.AddListener(EnableFingerGesture);
	}

	void OnDestroy()
	{
		TallenorSignals.EnableFingerGestureSignal.RemoveListener(EnableFingerGesture);
	}

	private void EnableFingerGesture(bool enable)
	{
		enableFingerGesture = enable;
	}

	private void Pass<T>(Signal<T> signal, T gesture)
	{
		if (enableFingerGesture)
		{
			signal.Dispatch(gesture);
		}
	}

	// FingerGestures' recognisers on this object send these.
	void OnTap(TapGesture gesture) { Pass(TallenorSignals.TapGestureSignal, gesture); }
	void OnDrag(DragGesture gesture) { Pass(TallenorSignals.DragGestureSignal, gesture); }
	void OnTwoFingerDrag(DragGesture gesture) { Pass(TallenorSignals.TwoFingerDragGestureSignal, gesture); }
	void OnPinch(PinchGesture gesture) { Pass(TallenorSignals.PinchGestureSignal, gesture); }
	void OnSwipe(SwipeGesture gesture) { Pass(TallenorSignals.SwipeGestureSignal, gesture); }
	void OnFingerDown(FingerDownEvent gesture) { Pass(TallenorSignals.DownEventSignal, gesture); }
	void OnFingerUp(FingerUpEvent gesture) { Pass(TallenorSignals.UpEventSignal, gesture); }
}
