/*
 * A level-entry object that needs a MeshCollider: LoadLevel plays the click sound and dispatches
 * bulidSceneId through GameLoadLevelSignal.
 */
using UnityEngine;
using TabTale;

[RequireComponent (typeof(MeshCollider))]
public class GameLoadLevelModelView : GameView
{
	public GameSceneID bulidSceneId;

	[Inject]
	public GameLoadLevelSignal loadLevelSignal{get;set;}
	[Inject]
	public TabTale.SoundManager soundManager{get;set;}

	public void LoadLevel()
	{
		soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, TabTale.SoundLayer.Main, false);
		loadLevelSignal.Dispatch((this.bulidSceneId));
	}
}
