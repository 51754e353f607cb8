/*
 * Category button for one dance step that swaps its background and content sprites to show whether
 * it is the selected category. A click sends a selection request on
 * gameData.curDanceCategorySelectSignal. Every category view listening on that signal compares the
 * sent name with its own and shows either its select sprites or the sprites it captured at
 * registration. TallenorSignals.uiCategorySelectSignal puts every listening view back to its
 * unselected look. OnRegister must run before any signal arrives, because it captures the sprites
 * that deselection restores.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;
using TabTale.Plugins;

public class DanceUICategoryView : GameView
    , IPointerClickHandler, IEventSystemHandler, IPointerDownHandler, IPointerUpHandler {

	[Inject]
	public GameData gameData { set; get;}

    [Inject]
    public SoundManager soundManager { set; get; }

    [SerializeField]
    private DanceStep targetDanceStep;
    [Inject]
    public TallenorUICategoryData selfCategoryData { set; get; }
    [SerializeField]
    private string selfName = string.Empty;
    [Inject]
    public GamePlayerDressController dressController { set; get; }

    //button base image
    private Sprite recordSprite;
    public Sprite selectSprite;
    private Image targetImage;
    private bool isSelect = false;

    //content image
    public Image contentImage;
    private Sprite contentSprite;
    public Sprite contentSelectSprite;
    public bool enableClick = true;

    protected override void OnRegister()
    {
        base.OnRegister ();

        gameData.curDanceCategorySelectSignal.AddListener(OnButtonSelectedEvent);
        TallenorSignals.uiCategorySelectSignal.AddListener(CategoryButtonSelectEvent);

        targetImage = this.GetComponent<Image>();
        // The sprite set in the editor becomes the unselected look; deselection restores it, so it
        // must be captured before the selection handler first swaps it.
        recordSprite = targetImage.sprite;

        if (contentImage != null)
        {
            contentSprite = contentImage.sprite;
        }
    }

    protected override void OnUnRegister()
    {
        gameData.curDanceCategorySelectSignal.RemoveListener(OnButtonSelectedEvent);
        TallenorSignals.uiCategorySelectSignal.RemoveListener(CategoryButtonSelectEvent);

        base.OnUnRegister ();

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        // The press is reported before the enableClick check, so disabled buttons still announce
        // presses; only the click sound is suppressed.
        gameData.curDanceButtonUIPressSignal.Dispatch(selfName);

        if (!enableClick)
        {
            return;
        }

        soundManager.PlaySound(CustomSoundMapping.Map.CategoryButtonClick, SoundLayer.Main);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!enableClick)
        {
            return;
        }

        // Clicking the already selected category does nothing, so it is not selected a second
        // time.
        if (isSelect)
        {
            return;
        }

        gameData.designStageUIClickedSignal.Dispatch(true);
        gameData.curDanceCategorySelectSignal.Dispatch(targetDanceStep, selfName);
    }

	private void OnButtonSelectedEvent(DanceStep pStep, string pTargetName)
	{
        // Selections for other steps are ignored, so choosing a category in another step never
        // clears this button.
        if (pStep != targetDanceStep || string.IsNullOrEmpty(pTargetName))
        {
            return;
        }

        // With selfName "A" and pTargetName "B", isSelect becomes false and the recorded sprites
        // come back; only the button whose name matches shows selectSprite.
        isSelect = pTargetName == selfName;

        targetImage.sprite = isSelect ? selectSprite : recordSprite;
        if (contentImage != null)
        {
            contentImage.sprite = isSelect ? contentSelectSprite : contentSprite;
        }

        if (isSelect && targetDanceStep == DanceStep.PlayDance)
        {
            gameData.IsTeachStep = false;
        }
    }
    private void CategoryButtonSelectEvent(TallenorUICategoryData pTargetData)
    {
        // Resets unconditionally; the category data passed in is not inspected.
        isSelect = false;
        targetImage.sprite = recordSprite;
        if (contentImage != null)
        {
            contentImage.sprite = contentSprite;
        }
    }
}
