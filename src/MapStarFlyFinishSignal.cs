/*
 * A payload-free signal that GameMapStarMove dispatches after the star's flight and pulse finish.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class MapStarFlyFinishSignal : Signal  
{
}
