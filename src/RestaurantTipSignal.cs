/*
 * Signal carrying a restaurant item and a flag; true starts that item's tip, false stops it.
 */
using System;

using UnityEngine;

using strange.extensions.signal.impl;

public class RestaurantTipSignal : Signal<GameRestaurantItemId,Boolean>
{
}
