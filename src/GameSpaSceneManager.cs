using System;
using System.Collections;
using UnityEngine;
using TabTale;

/// <summary>
/// Runs the spa on the main character's face. Once the scene is open (and bought) it lays the
/// blemishes and puts out the cleanser. A step button puts out that step's tools, the prefab
/// "Spa/" plus its category, after the tools on show have reacted to the change. A finger on the
/// nozzle moves it. A finished step gives stars the first time and presses the next step's button.
/// </summary>
public class GameSpaSceneManager : GameSceneManagerBase
{
    [Inject]
    public GameSpaSetupSignal spaSetupSignal { get; set; }

    [Inject]
    public GameMakeupController makeupController { get; set; }

    public Transform plateParent;

    private GameObject plate;
    private GameObject dragModel;
    private bool isSetUp;

    protected override void OnRegister()
    {
        base.OnRegister();
        gameData.SetSceneValue(GameSceneID.Spa, 0);
        TallenorSignals.SpaCategoryOverSignal.AddListener(ProcessCategoryOver);
        TallenorSignals.SpaCategoryButtonSelectByNameSignal.AddListener(SelectStepButton);
        TallenorSignals.DragGestureSignal.AddListener(ProcessDragGesture);
        TallenorSignals.GameGenerGiftSignal.AddListener(NextButton);
    }

    protected override void OnUnRegister()
    {
        TallenorSignals.SpaCategoryOverSignal.RemoveListener(ProcessCategoryOver);
        TallenorSignals.SpaCategoryButtonSelectByNameSignal.RemoveListener(SelectStepButton);
        TallenorSignals.DragGestureSignal.RemoveListener(ProcessDragGesture);
        TallenorSignals.GameGenerGiftSignal.RemoveListener(NextButton);
        base.OnUnRegister();
    }

    protected override void Start()
    {
        base.Start();
        StartCoroutine(InitCharacter());
    }

    private IEnumerator InitCharacter()
    {
        GameCharacterController character = dressController.CreateMainCharacter(true);
        dressController.mCurCharacterController = character;
        dressController.mCurCharacterTrans = dressController.mCharacterTrans;
        dressController.mCharacterRootTrans.localPosition = Vector3.zero;
        while (!character.IsAllClothReady)
        {
            yield return new WaitForEndOfFrame();
        }
        // Entered unpaid, the spa stays as it is under its lock: no blemish, no step.
        while (mainController.getCurSceneLock)
        {
            yield return new WaitForEndOfFrame();
        }
        makeupController.SetMakeupTarget(character.transform);
        spaSetupSignal.Dispatch(makeupController.MakeupTarget);
        isSetUp = true;
        SelectStep(AssetCategoryType.Spa_Cleanser);
    }

    protected override void OnButtonClickByName(string pName)
    {
        AssetCategoryType step;
        if (isSetUp && pName.StartsWith("Spa_") && Enum.TryParse(pName, out step))
        {
            SelectStep(step);
            return;
        }
        base.OnButtonClickByName(pName);
    }

    private void SelectStep(AssetCategoryType pStep)
    {
        TallenorSignals.SpaShowOrHidePlateSignal.Dispatch(true, pStep);
        if (plate != null)
        {
            Destroy(plate);
        }
        plate = Instantiate(Resources.Load<GameObject>("Spa/" + pStep), plateParent);
    }

    private void SelectStepButton(AssetCategoryType pStep)
    {
        TallenorSignals.tallenorUIButtonHandleNameSignal.Dispatch(pStep.ToString());
    }

    /// <summary>
    /// None only tells that a brush has covered the face, which the nozzle then rinses. Six steps
    /// of 18 fill the star bar.
    /// </summary>
    private void ProcessCategoryOver(AssetCategoryType pCategory)
    {
        if (pCategory == AssetCategoryType.None || gameData.listSpaOverCategory.Contains(pCategory))
        {
            return;
        }
        gameData.listSpaOverCategory.Add(pCategory);
        TallenorSignals.GenerateStarSingal.Dispatch(5, 18);
    }

    /// <summary>
    /// A drag that starts on the nozzle moves it with the finger; its end is sent with a negative z.
    /// </summary>
    private void ProcessDragGesture(DragGesture pDragGesture)
    {
        if (pDragGesture.Phase.Equals(ContinuousGesturePhase.Started))
        {
            dragModel = null;
            foreach (RaycastHit hit in Physics.RaycastAll(Camera.main.ScreenPointToRay(pDragGesture.Position)))
            {
                if (hit.transform.GetComponent<GameSpaNozzleItemView>() != null)
                {
                    dragModel = hit.transform.gameObject;
                }
            }
        }
        if (dragModel == null)
        {
            return;
        }
        Vector3 pos = pDragGesture.Position;
        bool isEnd = pDragGesture.Phase.Equals(ContinuousGesturePhase.Ended);
        if (isEnd)
        {
            pos.z = -1f;
        }
        TallenorSignals.SpaMoveModelByPosSignal.Dispatch(dragModel, pos);
        if (isEnd)
        {
            dragModel = null;
        }
    }
}
