/*
 * A signal carrying a GameRestaurantItemId, dispatched when a dragged item reaches a collider.
 */
using UnityEngine;

public class RestaurantPlayAniSignal : strange.extensions.signal.impl.Signal<GameRestaurantItemId>
{
}
