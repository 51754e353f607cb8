/*
 * A UI button that dispatches its selfButtonId on GameCommonIdButtonSignal and plays the common
 * click sound when clicked, unless handleButtonClick is off. Its on or off look is set separately:
 * ChangeSwitchButtonStatusSignal carries a state and an id, and only the button with that id swaps
 * to the matching sprite. A click does not change isOn on its own.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TabTale;




public class GameSwitchCommonIdButtonView : GameUIButtonView
{

    [Inject]
    public GameCommonIdButtonSignal idButtonSignal { get; set; }

    [Inject]
    public SoundManager soundMangager { get; set; }

    [Inject]
    public ChangeSwitchButtonStatusSignal mChangeSwitchButtonStatusSignal { get; set; }

    public GameButtonID selfButtonId;

    public Sprite OnNormalImageSpr;
    public Sprite OffNormalImageSpr;

    private bool isOn = false;

    public bool handleButtonClick = true;
    protected override void OnRegister()
    {
        base.OnRegister();
        mChangeSwitchButtonStatusSignal.AddListener(changeButtonStatus);
    }

    protected override void OnUnRegister()
    {
        mChangeSwitchButtonStatusSignal.RemoveListener(changeButtonStatus);
        base.OnUnRegister();
    }


    void processButtonClick(PointerEventData eventData)
    {

    }


    public void OnButtonClick()
    {
        idButtonSignal.Dispatch(selfButtonId);
        soundMangager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main, false);
    }

    protected override void ProcessButtonClick(PointerEventData eventData)
    {
        if(handleButtonClick)
            OnButtonClick();
    }
    protected override void ProcessButtonPress(PointerEventData eventData, bool pressDown)
    {
        base.ProcessButtonPress(eventData, pressDown);
    }


    private void changeButtonStatus(bool pIsOn, GameButtonID pButtonId)
    {
        // Signals for other ids are ignored, so one signal type serves every switch button.
        if (pButtonId == selfButtonId)
        {
            isOn = pIsOn;
            if (isOn)
            {
                GetComponent<Image>().sprite = OnNormalImageSpr;
            }
            else
            {
                GetComponent<Image>().sprite = OffNormalImageSpr;
            }
        }
    }

}



/// <summary>
/// The signal carries the on state first and the target button id second.
/// </summary>
public class ChangeSwitchButtonStatusSignal : strange.extensions.signal.impl.Signal<bool , GameButtonID> { }
