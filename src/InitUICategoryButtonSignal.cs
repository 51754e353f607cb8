/*
 * Strange signal that delivers TallenorUICategoryData to its listeners on Dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class InitUICategoryButtonSignal : Signal<TallenorUICategoryData>
{

}
