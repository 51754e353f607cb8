using UnityEngine.EventSystems;
using TabTale;

// A place on the town map: a click hands targetSceneId to the map scene (GetSceneId).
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
