using System.Linq;
using UnityEngine;
using strange.extensions.context.impl;
using TabTale;

/// <summary>
/// Text label on the map showing the current dress code as the two properties joined by " &amp; ".
/// </summary>
public class MapDressCodeView : GameView
{

    #region Variables

    [Inject]
    public GameData gameData { get; set; }

	[Inject]
	public DressCodesChangeSignal dressCodesChangeSignal{ get; set; }
    #endregion

    // Override this method to execute code in the View Awake event.
    protected override void Awake()
    {
        base.Awake();
    }

    // Override this method to execute code in the View Start event.
    protected override void Start()
    {
        base.Start();

		// Sets the label on start, since the signal only fires on later changes.
		changeDressCode ();
    }

    // Override this method to not have your View automatically registered to the Signal this method references.
    protected override void OnRegister()
    {
        base.OnRegister();
		dressCodesChangeSignal.AddListener (changeDressCode);

    }

    // Override this method to not have your View automatically unregistered from the Signal your References reference.
    protected override void OnUnRegister()
    {
		dressCodesChangeSignal.RemoveListener (changeDressCode);
        base.OnUnRegister();
    }




    #region Logic
	void changeDressCode()
    {
		// Requires a TextMesh on the same object.
		GetComponent<TextMesh> ().text = gameData.CurMasterProperty + " & " + gameData.CurDeputyProperty;
    }

    #endregion
}
