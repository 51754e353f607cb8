/*
 * Debug view with an injected controller and sound manager. Its click handler is empty, and
 * OnSceneLoadFinished logs the location and status as a warning.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using TabTale;
using UnityEngine.EventSystems;

public class TestDebugView : GameView
{
	[Inject]
	public GameMainController gameMainController { get; set; }
    [Inject]
    public TabTale.SoundManager soundManager { get ; set;}
	protected override void OnRegister ()
	{
		base.OnRegister ();
	}

	public void OnClick (BaseEventData pPara)
	{

	}

    void OnSceneLoadFinished(TabTale.ApplicationLocation pLocation, object pStatus)
    {
        Debug.LogWarning(pLocation + " === " + pStatus);
    }

}
