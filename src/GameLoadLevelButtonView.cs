/*
 * Plays the shared click sound on the main layer, then dispatches loadLevelSignal with
 * targetSceneId; both injected properties must be set before the first click.
 */
using UnityEngine.EventSystems;
using TabTale;

// A UI button that loads targetSceneId when clicked.
public class GameLoadLevelButtonView : GameView, IPointerClickHandler
{
	public GameSceneID targetSceneId;

	[Inject]
	public GameLoadLevelSignal loadLevelSignal { get; set; }

	[Inject]
	public SoundManager soundManager { get; set; }

	public void OnPointerClick(PointerEventData eventData)
	{
		soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
		loadLevelSignal.Dispatch(targetSceneId);
	}
}
