using UnityEngine.EventSystems;
using TabTale;

// A button that sends its name (or buttonName) through GameCommonNameButtonSignal.
public class TallenorNameButtonView : GameView, IPointerClickHandler
{
    public string buttonName = string.Empty;

    [Inject]
    public GameCommonNameButtonSignal nameButtonSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!enabled)
        {
            return;
        }
        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
        nameButtonSignal.Dispatch(string.IsNullOrEmpty(buttonName) ? name : buttonName);
    }
}
