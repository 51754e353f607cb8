using UnityEngine;
using strange.extensions.command.impl;

// A pressed button shrinks a little.
public class GameUITouchDownAnimationCommand : Command
{
	[Inject]
	public Transform buttonTrans { get; set; }

	public override void Execute()
	{
		LeanTween.cancel(buttonTrans.gameObject);
		LeanTween.scale(buttonTrans.gameObject, Vector3.one * 0.9f, 0.1f);
	}
}

// A released button springs back to its size.
public class GameUITouchUpAnimationCommand : Command
{
	[Inject]
	public Transform buttonTrans { get; set; }

	public override void Execute()
	{
		LeanTween.cancel(buttonTrans.gameObject);
		LeanTween.scale(buttonTrans.gameObject, Vector3.one, 0.2f).setEase(LeanTweenType.easeOutBack);
	}
}
