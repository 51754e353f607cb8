/*
 * Each late frame, this slides the UI object sideways to line up with the followed world
 * transform. Its child arrow pulses in scale in an endless loop.
 */
using UnityEngine;

public class ArrowAnimControl : MonoBehaviour {

	private Transform _flowTransfrom;
	public Camera mUICamera;
	public Camera mModelCamera;

	private GameObject ArrowImage;

	public Transform FlowTransform {
		get{ return _flowTransfrom; }
		set{ _flowTransfrom = value; }
	}
	
	void LateUpdate ()
	{
		if(FlowTransform == null)
			return;
		UpdateProgerssBarPos ();
	}

	private void UpdateProgerssBarPos(){
		// Projects the target through the model camera to screen space, then back through the UI
		// camera. Only x is copied, so y and z stay as they are.
		Vector3 tmpVec3 = mModelCamera.WorldToScreenPoint (FlowTransform.position);
		Vector3 tmpVec31 = mUICamera.ScreenToWorldPoint (tmpVec3);
		Vector3 tmpVec = this.transform.position;
		tmpVec.x = tmpVec31.x;
		this.transform.position = tmpVec;
	}
	
	void Start () {
		ArrowImage = transform.FindChild ("arrow").gameObject;
		if (ArrowImage != null) {
						LeanTween.scale(ArrowImage,Vector3.one *1.2f,0.8f).setLoopPingPong();
				}
	}
	
}
