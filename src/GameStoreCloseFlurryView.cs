/*
 * On click, sends an analytics event through pluginManager with eventName and the name and value
 * arrays paired by index. needSceneId is passed along as given.
 */
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;

public class GameStoreCloseFlurryView :GameView, IPointerClickHandler
{
	[Inject]
	public GamePluginManager pluginManager{ get; set;}

	[Inject]
	public GameData gameData{get;set;}

	public bool needSceneId;

	public string eventName;
	public string[] parameterNams;
	public string[] parameterValues;

	protected override void OnRegister()
	{
		base.OnRegister();
	}
	protected override void OnUnRegister()
	{
		base.OnUnRegister();
	}
	public void OnPointerClick(PointerEventData eventData)
	{
		SendFlurryData ();
	}
	public void SendFlurryData()
	{
		// A length mismatch logs an error and sends nothing.
		if (parameterNams.Length != parameterValues.Length)
		{
			Debug.LogError(transform.name + " Flurry Parameter Count Error !");
			return;
		}
		pluginManager.CommonButtonClickRecord (eventName,parameterNams,parameterValues,needSceneId);
	}
}
