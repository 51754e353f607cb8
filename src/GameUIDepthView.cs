/*
 * Sets a drawing order once in Start. For UI, this object gets its own Canvas with overrideSorting
 * set, so it is drawn at order regardless of the parent canvas.
 */
using UnityEngine;

public class GameUIDepthView : MonoBehaviour {

	public int order;
	public bool isUI = true;

	// Use this for initialization
	void Start () {
		if (isUI) {
			Canvas tCanvas = GetComponent<Canvas>();
			if(tCanvas == null)
				tCanvas = gameObject.AddComponent<Canvas>();
			tCanvas.overrideSorting = true;
			tCanvas.sortingOrder = order;
		}
		else
		{
			// Otherwise every active child Renderer gets this order. Renderers added after Start
			// keep their own order.
			Renderer[] tRendererArr = GetComponentsInChildren<Renderer>();
			foreach(Renderer tRenderer in tRendererArr)
				tRenderer.sortingOrder = order;
		}
	}
}
