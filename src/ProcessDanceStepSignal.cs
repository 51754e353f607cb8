/*
 * Strange signal that delivers a DanceStep value to its listeners on Dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class ProcessDanceStepSignal : Signal<DanceStep>
{
}
