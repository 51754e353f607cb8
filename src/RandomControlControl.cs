using UnityEngine;

// While allowed, a character standing idle strikes one of its poses every 5 to 15 seconds.
public class RandomControlControl : MonoBehaviour
{
	public Animator mAnimator;
	public bool CanRandomAnim;
	public int poseCount = 2;

	float nextPoseTime;

	void Start()
	{
		nextPoseTime = Time.time + Random.Range(5f, 15f);
	}

	void Update()
	{
		if (!CanRandomAnim || mAnimator == null || Time.time < nextPoseTime)
		{
			return;
		}
		if (mAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
		{
			ShowPose();
		}
	}

	// "Blend" picks the pose of the "Pose" state.
	public void ShowPose()
	{
		nextPoseTime = Time.time + Random.Range(5f, 15f);
		if (mAnimator == null)
		{
			return;
		}
		mAnimator.SetFloat("Blend", Random.Range(0, poseCount));
		mAnimator.SetTrigger("Pose");
	}
}
