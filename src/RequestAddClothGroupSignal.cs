/*
 * Strange signal that delivers a string and a GameDressGroup together to its listeners.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class RequestAddClothGroupSignal : Signal<string, GameDressGroup>
{
}
