/*
 * Darkens or hides a map object depending on whether the store reports gameProductId as purchased,
 * and undoes that after OnPurchase. In Start, a true getSceneHasLocked makes ThreeDim objects dim
 * their child materials, keeping the originals in mMatColor, and deactivates other objects.
 * ResetGo later restores them when the flag has turned false.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using strange.extensions.context.impl;
using TabTale;

public class MapSceneLockView : GameView
{

	[Inject] 
	public InventoryStateModel inventoryStateModel { get; set; }

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public GameMainController mainController{ get; set; }


	public LockGameObjectType  lockType;
	public GameProductId gameProductId;


	/// <summary>
	/// Maps each material instance touched by InitThreeDimRenderer to the original values of the
	/// color properties it changed. ResetThreeDimRenderer needs this map to restore them.
	/// </summary>
	Dictionary<Material, Dictionary <string ,Color>> mMatColor;

	/// <summary>
	/// Divisor for darkening. For example, a _Color of (0.8, 0.6, 0.4, 1) becomes (0.4, 0.3, 0.2,
	/// 1).
	/// </summary>
	private float _ColorScale = 2.0f;

	// Override this method to execute code in the View Start event.
	protected override void Start()
	{
		base.Start();

		mMatColor = new Dictionary<Material, Dictionary<string, Color>> ();

		if (getSceneHasLocked) {
			if (lockType == LockGameObjectType.ThreeDim) {
				InitThreeDimRenderer ();
			} else {
				transform.gameObject.SetActive (false);
			}
		}
	}

	// Override this method to not have your View automatically registered to the Signal this method references.
	protected override void OnRegister()
	{
		base.OnRegister();
	}

	// Override this method to not have your View automatically unregistered from the Signal your References reference.
	protected override void OnUnRegister()
	{
		base.OnUnRegister();
	}


	public void OnPurchase(ItemConfigData purchasedItem)
	{
		// Runs on the controller rather than on this object, because a UI-type object deactivated
		// in Start cannot start coroutines itself.
		mainController.StartCoroutine (ResetGo());
	}

	IEnumerator ResetGo()
	{
		// Waits to the end of the frame before reading the purchase state again.
		yield return new WaitForEndOfFrame ();
		if (!getSceneHasLocked) {
			if (lockType == LockGameObjectType.ThreeDim) {
				ResetThreeDimRenderer ();
			} else if(lockType == LockGameObjectType.UI){
				transform.gameObject.SetActive (true);
			}
		}
	}


	/// <summary>
	/// True exactly when the store service reports the product as purchased.
	/// </summary>
	private bool getSceneHasLocked
	{
		get
		{
			return TallenorStoreService.Instance.IsPurchasedByProductId (gameProductId);
		}
	}






	private void InitThreeDimRenderer()
	{
		MeshRenderer[] tArrMeshRenderer = transform.GetComponentsInChildren<MeshRenderer> ();
		for (int i = 0; i < tArrMeshRenderer.Length; i++) {
			Material[] tArrMat= tArrMeshRenderer [i].materials; 
			for (int j = 0; j < tArrMat.Length; j++) {
				Dictionary<string, Color> tDicMatColor = new Dictionary<string,Color>();

				if (tArrMat[j].HasProperty ("_Color")) {
					Color tColor = tArrMat [j].GetColor ("_Color");
					tDicMatColor.Add ("_Color", tColor);
					tColor = new Color (tColor.r / _ColorScale, tColor.g / _ColorScale, tColor.b / _ColorScale, tColor.a);
					tArrMat [j].SetColor ("_Color", tColor);
				}

				if (tArrMat[j].HasProperty ("_TintColor")) {
					Color tColor = tArrMat [j].GetColor ("_TintColor");
					tDicMatColor.Add ("_TintColor", tColor);
					// For _TintColor the alpha is halved too. Spec and reflect colors are set to
					// black instead, with their originals saved the same way.
					tColor = new Color (tColor.r / _ColorScale, tColor.g / _ColorScale, tColor.b / _ColorScale, tColor.a / _ColorScale);
					tArrMat [j].SetColor ("_TintColor", tColor);
				}

				if (tArrMat[j].HasProperty ("_SpecColor")) {
					tDicMatColor.Add ("_SpecColor", tArrMat [j].GetColor ("_SpecColor"));
					tArrMat [j].SetColor ("_SpecColor", Color.black);
				}

				if (tArrMat[j].HasProperty ("_ReflectColor")) {
					tDicMatColor.Add ("_ReflectColor", tArrMat [j].GetColor ("_ReflectColor"));
					tArrMat [j].SetColor ("_ReflectColor", Color.black);
				}

				//存入字段
				if (tDicMatColor.Count > 0) {
					mMatColor.Add (tArrMat [j], tDicMatColor);
				}



				tDicMatColor = null;
			}
		}
	}



	/// <summary>
	/// Restores only materials whose instances are keys in mMatColor. The HasProperty check skips
	/// any saved property the material no longer has.
	/// </summary>
	private void ResetThreeDimRenderer()
	{
		MeshRenderer[] tArrMeshRenderer = transform.GetComponentsInChildren<MeshRenderer> ();
		for (int i = 0; i < tArrMeshRenderer.Length; i++) {
			Material[] tArrMat= tArrMeshRenderer [i].materials; 
			for (int j = 0; j < tArrMat.Length; j++) {
				if (mMatColor.ContainsKey (tArrMat [j])) {
					foreach (KeyValuePair<string, Color> tPair in mMatColor[tArrMat [j]]) {
						if (tArrMat [j].HasProperty (tPair.Key)) {
							tArrMat [j].SetColor (tPair.Key, tPair.Value);
						}
					}
				}
			}
		}
	}

}
