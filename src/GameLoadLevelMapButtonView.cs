using UnityEngine;
using UnityEngine.EventSystems;
using TabTale;

/// <summary>
/// A place on the town map: while touch is allowed, a click hands targetSceneId to the map scene
/// above it (GetSceneId), which zooms to the place and loads its scene.
/// </summary>
public class GameLoadLevelMapButtonView : GameView, IPointerClickHandler
{
	public GameSceneID targetSceneId;
	public bool allowTouch = true;

	[Inject]
	public SoundManager soundManager { get; set; }

	public void OnPointerClick(PointerEventData eventData)
	{
		if (!allowTouch)
		{
			return;
		}
		soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
		SendMessageUpwards("GetSceneId", targetSceneId);
	}
}
