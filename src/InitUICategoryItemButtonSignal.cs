/*
 * Strange signal that delivers TallenorAssetData to its listeners on Dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class InitUICategoryItemButtonSignal : Signal<TallenorAssetData>
{

}
