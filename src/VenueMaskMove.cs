using UnityEngine;

// The curtain over a new venue model: it slides away and goes.
public class VenueMaskMove : MonoBehaviour
{
	public Vector3 moveOffset = new Vector3(0, 10, 0);
	public float moveTime = 1f;

	void Start()
	{
		LeanTween.moveLocal(gameObject, transform.localPosition + moveOffset, moveTime).setOnComplete(() => Destroy(gameObject));
	}
}
