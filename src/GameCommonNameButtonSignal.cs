/*
 * Strange signal that delivers a single string value to its listeners on Dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class GameCommonNameButtonSignal : Signal<string>
{
}
