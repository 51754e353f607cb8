/*
 * A Strange signal with no payload; it carries only the event itself.
 */
using UnityEngine;
using strange.extensions.signal.impl;

public class GoldFlyToTargetSingnal: Signal 
{
}
