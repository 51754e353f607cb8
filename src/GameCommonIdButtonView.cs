/*
 * A button that, when clicked, broadcasts its configured GameButtonID and plays the common click
 * sound. When handleEvents is set, it also invokes the UnityEvent assigned in the inspector.
 */
using UnityEngine;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using UnityEngine.Events;
using TabTale;
using UnityEngine.EventSystems;

/// <summary>
/// 通用按钮View
/// </summary>
public class GameCommonIdButtonView : GameUIButtonView
{
    public GameButtonID selfButtonId = GameButtonID.None;
    public bool handleEvents = false;
    public UnityEvent targetEvent;
    public bool handleButtonClick = true;

    [Inject]
    public GameCommonIdButtonSignal idButtonSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();
   
	}

    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }

    void processButtonClick (PointerEventData eventData) {

	}
    protected override void ProcessButtonClick(PointerEventData eventData)
    {
        // With handleButtonClick off, the base click path does nothing here; OnButtonClick can
        // still be called directly, for example from another UnityEvent.
        if (handleButtonClick)
        {
            OnButtonClick();
        }
    }

    protected override void ProcessButtonPress(PointerEventData eventData, bool pressDown)
    {
        base.ProcessButtonPress(eventData, pressDown);
    }

    public void OnButtonClick()
    {
        // The signal fires even for the default GameButtonID.None.
        idButtonSignal.Dispatch(selfButtonId);
        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);

        if (handleEvents)
        {
            targetEvent.Invoke();
        }
    }
}
