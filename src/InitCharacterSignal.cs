/*
 * Strange signal that delivers TallenorCharacterData to its listeners on Dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class InitCharacterSignal : Signal<TallenorCharacterData>
{

}
