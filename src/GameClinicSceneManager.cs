using System;
using System.Collections;
using UnityEngine;
using TabTale;

/// <summary>
/// Runs the clinic. The five spots start untreated, and the tools stay put until the scene is open
/// (and bought); then the tray comes up and a hand points at a sore spot until a tool is taken. A
/// treated spot holds the tools while the tool works and the patient reacts, then sends them back
/// marked complete and gives stars. The finish panel and its checklist open once all five are done.
/// </summary>
public class GameClinicSceneManager : GameSceneManagerBase
{
    [Inject]
    public ClinicPlayAniSignal clinicPlayAniSignal { get; set; }

    [Inject]
    public IsClinicCanDragSignal isCanDragSignal { get; set; }

    [Inject]
    public PlayStandLoopSignal playStandLoopSignal { get; set; }

    [Inject]
    public SprayHandTipSignal sprayHandTipSignal { get; set; }

    [Inject]
    public ClinicItemUpDownStateSignal itemUpDownStateSignal { get; set; }

    public GameObject finishPanel;

    private GameClinicItemId[] items = { GameClinicItemId.Injector, GameClinicItemId.Termomete, GameClinicItemId.Stethoscope, GameClinicItemId.Pill, GameClinicItemId.Perspective };
    private bool isHandTipShown;

    protected override void OnRegister()
    {
        base.OnRegister();
        gameData.SetSceneValue(GameSceneID.Clinic, 0);
        clinicPlayAniSignal.AddListener(ProcessItemTreated);
        playStandLoopSignal.AddListener(HideHandTip);
        TallenorSignals.GameGenerGiftSignal.AddListener(NextButton);
    }

    protected override void OnUnRegister()
    {
        clinicPlayAniSignal.RemoveListener(ProcessItemTreated);
        playStandLoopSignal.RemoveListener(HideHandTip);
        TallenorSignals.GameGenerGiftSignal.RemoveListener(NextButton);
        base.OnUnRegister();
    }

    protected override void Start()
    {
        base.Start();
        foreach (GameClinicItemId id in items)
        {
            gameData.SetClinicItemState(id, false);
        }
        StartCoroutine(ShowItems());
    }

    private IEnumerator ShowItems()
    {
        isCanDragSignal.Dispatch(false);
        while (!mainController.SceneTranstionFinished || mainController.getCurSceneLock)
        {
            yield return new WaitForEndOfFrame();
        }
        isCanDragSignal.Dispatch(true);
        itemUpDownStateSignal.Dispatch(MoveType.Up);
        sprayHandTipSignal.Dispatch(true);
        isHandTipShown = true;
    }

    private void HideHandTip()
    {
        if (isHandTipShown)
        {
            isHandTipShown = false;
            sprayHandTipSignal.Dispatch(false);
        }
    }

    private void ProcessItemTreated(GameClinicItemId pId)
    {
        StartCoroutine(ItemTreated());
    }

    /// <summary>
    /// The injector, the longest, is back from the arm 2.8 s after it is treated; the patient reacts
    /// from 1 s to 2 s. Five spots of 20 fill the star bar.
    /// </summary>
    private IEnumerator ItemTreated()
    {
        isCanDragSignal.Dispatch(false);
        yield return new WaitForSeconds(3f);
        isCanDragSignal.Dispatch(true);
        TallenorSignals.GenerateStarSingal.Dispatch(5, 20);
        if (Array.TrueForAll(items, gameData.GetClinicItemState))
        {
            finishPanel.SetActive(true);
        }
    }
}
