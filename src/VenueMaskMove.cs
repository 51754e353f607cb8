using UnityEngine;

/// <summary>
/// The curtain over a new venue model: it slides by moveOffset and goes, showing the venue. The
/// replays and the stage designer remove it to show the venue at once.
/// </summary>
public class VenueMaskMove : MonoBehaviour
{
	public Vector3 moveOffset = new Vector3(0, 10, 0);
	public float moveTime = 1f;

	void Start()
	{
		LeanTween.moveLocal(gameObject, transform.localPosition + moveOffset, moveTime).setOnComplete(() => Destroy(gameObject));
	}
}
