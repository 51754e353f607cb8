/*
 * Animator state behaviour that shows and hides the parent object of the animated phone. On
 * entering any state it puts the parent back at zero local position and rotation. While the
 * standby-in or standby-out state plays, it switches the parent's scale between zero and one at a
 * set point in the clip.
 */
using UnityEngine;
using System .Collections;

public class GameMainScenePhoneControl : StateMachineBehaviour
{
	override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// The comparison means the transform is written only when it has drifted from zero.
		if (animator.transform.parent.localPosition != Vector3.zero) {
			animator.transform.parent.localPosition = Vector3.zero;
		}
		if (animator.transform.parent.localEulerAngles != Vector3.zero) {
			animator.transform.parent.localEulerAngles = Vector3.zero;
		}
	}

	override public void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
	{
		// Checking the current scale makes each switch happen once per pass. For example, at
		// normalizedTime 0.25 in standby-in with scale zero, the parent becomes visible. Later
		// frames see scale one and change nothing.
		if (stateInfo.IsName("com_standby_in"))
		{
			if (stateInfo.normalizedTime > 0.2f && animator.transform.parent.localScale == Vector3.zero) {
				animator.transform.parent.localScale = Vector3.one;
			}
		}
		else if(stateInfo.IsName ("com_standby_out")) {
			if (stateInfo.normalizedTime > 0.5f && animator.transform.parent.localScale == Vector3.one) {
				animator.transform.parent.localScale = Vector3.zero;
			}
		}
	}
}
