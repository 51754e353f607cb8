/*
 * Drifts this object slowly around its current position after a camera reset has placed it.
 * cameraReset runs on CameraResetSignal. It snaps the local position and angles to a preset pair
 * and turns CanShowCameraAni on. The setter then restarts the looping showCameraAni coroutine, and
 * turning the flag off or unregistering stops it.
 */
using UnityEngine;
using System.Collections;
using TabTale;

public class CoverShootCameraAni : GameView
{	
	/// <summary>
	/// Serialized backing field; writing it directly bypasses the setter, so no coroutine starts or
	/// stops.
	/// </summary>
	public bool mCanShowCameraAni = false;
	public Vector3[] mCameraPos;
	public Vector3[] mCameraAngel;

	[Inject]
	public CameraResetSignal cameraResetSignal { get; set; }

	protected override void Awake()
	{
		base.Awake();	
	}

	protected override void Start()
	{
		base.Start();	
	}
	
	public bool CanShowCameraAni 
	{
		get
		{
			return mCanShowCameraAni;
		}
		set
		{
			mCanShowCameraAni = value;
			if(mCanShowCameraAni)
			{
				// Stopping before starting keeps a single drift loop running even when true is set
				// twice in a row.
				StopCoroutine("showCameraAni");
				StartCoroutine("showCameraAni");
			}
			else
			{
				StopCoroutine("showCameraAni");
			}
		}
	}
	
	private IEnumerator showCameraAni()
	{
		// Six 5-second steps each tween toward the current position plus or minus 0.005 per axis.
		// The offsets sum to zero on X, Y and Z, so each 30-second cycle aims back at its start.
		// The flag is rechecked only between cycles.
		while (CanShowCameraAni) 
		{
			LeanTween.moveX(this.gameObject, transform.position.x + 0.005f, 5);
			LeanTween.moveZ(this.gameObject, transform.position.z + 0.005f, 5);
			yield return new WaitForSeconds(5);

			LeanTween.moveX(this.gameObject, transform.position.x - 0.005f, 5);
			LeanTween.moveY (this.gameObject, transform.position.y + 0.005f, 5);
			LeanTween.moveZ(this.gameObject, transform.position.z - 0.005f, 5);
			yield return new WaitForSeconds(5);

			LeanTween.moveX(this.gameObject, transform.position.x - 0.005f, 5);
			LeanTween.moveY (this.gameObject, transform.position.y - 0.005f, 5);
			LeanTween.moveZ(this.gameObject, transform.position.z - 0.005f, 5);
			yield return new WaitForSeconds(5);

			LeanTween.moveX(this.gameObject, transform.position.x + 0.005f, 5);
			LeanTween.moveY (this.gameObject, transform.position.y - 0.005f, 5);
			LeanTween.moveZ(this.gameObject, transform.position.z + 0.005f, 5);
			yield return new WaitForSeconds(5);

			LeanTween.moveX(this.gameObject, transform.position.x + 0.005f, 5);
			LeanTween.moveY (this.gameObject, transform.position.y + 0.005f, 5);
			LeanTween.moveZ(this.gameObject, transform.position.z + 0.005f, 5);
			yield return new WaitForSeconds(5);

			LeanTween.moveX(this.gameObject, transform.position.x - 0.005f, 5);
			LeanTween.moveZ(this.gameObject, transform.position.z - 0.005f, 5);
			yield return new WaitForSeconds(5);
		}
	}
	protected override void OnRegister()
	{
		base.OnRegister();
		cameraResetSignal.AddListener (cameraReset);
	}
	
	protected override void OnUnRegister()
	{
		cameraResetSignal.RemoveListener (cameraReset);	
		StopCoroutine ("showCameraAni");
		base.OnUnRegister();
	}

	private void cameraReset(int pTimer)
	{
		// pTimer indexes both preset arrays, so it must be below the length of each.
		this.transform.localPosition = mCameraPos[pTimer];
		this.transform.localEulerAngles = mCameraAngel[pTimer];
		CanShowCameraAni = true;
	}

}
