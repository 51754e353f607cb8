/*
 * Handles one draggable bone piece in the splicing minigame. On enable it resets its scale and
 * position and finds the UI camera. Pointer down enlarges the piece, and dragging moves it under
 * the pointer while a ray is cast from the UI camera through the pointer. A hit on targetTrans
 * spawns the star particle from Resources at the target, locks the piece at tarPos, dispatches
 * BornValueAddSignal for the machine view to count, and plays a sound chosen by the target's name.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

using System.Collections.Generic;

public class GameClinicPieceDragItemView : GameView,IPointerDownHandler, 
									 IPointerUpHandler, IDragHandler
{
    public float intScale;
    public float targetScale;
    public int index;
    public Vector3 startPos;
    public Vector3 tarPos;

	public Transform targetTrans;

	private Camera UICamera;

    [Inject]
    public BornValueAddSignal mBornValueAddSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    /// <summary>
    /// Becomes false once the piece is placed. OnEnable sets it back to true, so reopening a bone
    /// panel resets its pieces.
    /// </summary>
    private bool isCanDrag = true;
	private string mParName = "Particle_star_SpliceBone";
	private void OnEnable()
	{
		if (UICamera == null)
		{
			UICamera = GameObject.Find("Camera_UI").GetComponent<Camera>();
		}
		isCanDrag = true;
        transform.localScale = new Vector3(intScale, intScale , 1);
        transform.localPosition = startPos;
	}

    public void OnPointerDown(PointerEventData eventData)
    {
		if (isCanDrag)
		{
			transform.localScale = new Vector3(targetScale, targetScale,1);
			soundManager.PlaySound(new List<string>{"1.01"}, SoundLayer.Main, false);
		}
    }

    public void OnDrag(PointerEventData eventData)
    {
		if (isCanDrag)
		{
			transform.position = UICamera.ScreenToWorldPoint(eventData.position); //交互位置跟随
			Ray ray = UICamera.ScreenPointToRay(eventData.position);
			RaycastHit[] hits;
			// RaycastAll with no layer mask and a 1000-unit range; the hits come in no particular
			// order.
			hits = Physics.RaycastAll(ray, 1000);

			List<RaycastHit> hitList = new List<RaycastHit>(hits);
			
			foreach (RaycastHit hit in hitList)
			{
				if(hit.transform != null && hit.transform == targetTrans)
				{
					GameObject effect = Instantiate(Resources.Load(mParName, typeof(GameObject))) as GameObject;
					effect.transform.SetParent(targetTrans.parent);
					effect.transform.localPosition = targetTrans.localPosition;
					effect.transform.localScale = Vector3.one;
					isCanDrag = false;
					transform.localPosition = tarPos;

                    mBornValueAddSignal.Dispatch();
					// Name digits are checked independently; "3", "4" and "5" all play Bone03.
					if(targetTrans.name.Contains("1"))
					{
						soundManager.PlaySound(CustomSoundMapping.Map.Bone01, SoundLayer.Main, false);
					}
					if(targetTrans.name.Contains("2"))
					{
						soundManager.PlaySound(CustomSoundMapping.Map.Bone02, SoundLayer.Main, false);
					}
					if(targetTrans.name.Contains("3"))
					{
						soundManager.PlaySound(CustomSoundMapping.Map.Bone03, SoundLayer.Main, false);
					}
					if(targetTrans.name.Contains("4"))
					{
						soundManager.PlaySound(CustomSoundMapping.Map.Bone03, SoundLayer.Main, false);
					}
					if(targetTrans.name.Contains("5"))
					{
						soundManager.PlaySound(CustomSoundMapping.Map.Bone03, SoundLayer.Main, false);
					}
					soundManager.PlaySound(CustomSoundMapping.Map.SingleComplete, SoundLayer.Main, false);
				}
			}	
		}
    }

    public void OnPointerUp(PointerEventData eventData)
    {
		// A placed piece ignores pointer up, so it stays at tarPos instead of snapping back to
		// startPos.
		if (isCanDrag)
		{
			transform.localScale = new Vector3(intScale, intScale,1);
			transform.localPosition = startPos;
		}
    }
}
public class BornValueAddSignal : strange.extensions.signal.impl.Signal { };
