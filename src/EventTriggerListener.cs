/*
 * Relays pointer-down events on an object to one settable delegate. Get reuses the object's
 * listener or adds one, so assigning onDown again replaces the earlier handler instead of stacking
 * handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

// Hands an object's pointer presses to onDown.
public class EventTriggerListener : MonoBehaviour, IPointerDownHandler
{
	public delegate void VoidDelegate(GameObject go);
	public VoidDelegate onDown;

	public static EventTriggerListener Get(GameObject go)
	{
		EventTriggerListener listener = go.GetComponent<EventTriggerListener>();
		if (listener == null)
		{
			listener = go.AddComponent<EventTriggerListener>();
		}
		return listener;
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		if (onDown != null)
		{
			onDown(gameObject);
		}
	}
}
