/*
 * Strange signal that delivers a GameButtonID value to each listener on Dispatch.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class GameCommonIdButtonSignal : Signal<GameButtonID>
{
}
