/*
 * A signal with an int payload: a collected gold coin dispatches its value here.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class GoldMoveFinishSignal : Signal<int>
{
}
