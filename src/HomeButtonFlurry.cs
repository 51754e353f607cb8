/*
 * Logs an analytics event on each click of this element, but only once the guide at
 * recordStateModel.curGuideIndex counts as over in GameData; earlier clicks log nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Publishing;

public class HomeButtonFlurry : GameView,IPointerClickHandler
{

	[Inject]
	public GameData gameData { get; set; }

	[Inject]
	public GameRecordStateModel recordStateModel { get; set; }

	[Inject]
	public GamePluginManager  pluginManager { get; set; }


	public void OnPointerClick (PointerEventData eventData)
	{
		SendFlurryData ();
	}

	public void SendFlurryData()
	{
		if (gameData.isGuideOver (recordStateModel.curGuideIndex)) {
			pluginManager.LogEvent("Scene_Home_Button_Clicked_After_1st_Time_Flow");
		}
	}
}
