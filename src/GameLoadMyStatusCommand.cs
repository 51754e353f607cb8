/*
 * Opens the status popup chosen by MyStatusType. Rank and Video open only when
 * GameData.popupIsShow is false, and they set it. Rank is instantiated straight from Resources,
 * while Video goes through the modality manager unmasked. Any other type does nothing.
 */
using TabTale;
using strange.extensions.command.impl;
using UnityEngine;


public class GameLoadMyStatusCommand : Command
{
	[Inject]
	public MyStatusType myStatusType { get; set;}
	[Inject]
	public IModalityManager modalityManager { get; set;}
	[Inject]
	public GameData gameData{ get; set; }

	private string rankPrefabName = "UIPrefabs/RankBackground";
	private string viderPrefabName = "UIPrefabs/VideoBackground";
	private string starnotEnoughPrefabsName = "UIPrefabs/StarNotEnoughTip";

	public override void Execute()
	{
		switch (myStatusType) {
		case MyStatusType.Rank:
			if (!gameData.popupIsShow) {
				gameData.popupIsShow = true;
				GameObject lPrefab = Resources.Load<GameObject> (rankPrefabName);
				// When the prefab is not found, nothing is created, yet popupIsShow stays true.
				if (lPrefab != null)
				{
					lPrefab = GameObject.Instantiate(lPrefab);
				}
			}
			break;
		case MyStatusType.Video:
			Debug.LogError ("MyStatusType.Video");
			if (!gameData.popupIsShow) {
				gameData.popupIsShow = true;
				modalityManager.Add (new AppModalHandle(viderPrefabName, TabTale.IModalMaskType.NonMasked), true, false);
			}
			break;
		case MyStatusType.StarNotEnough:
			// Ignores popupIsShow and sets the store type before the tip opens.
			gameData.curTallenorStoreType = TallenorStoreType.NotFullStarStore;
			modalityManager.Add (new AppModalHandle(starnotEnoughPrefabsName), true, false);
			break;
		}
	}


}
