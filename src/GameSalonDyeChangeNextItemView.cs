/*
 * Handles the tool tabs of the salon (Dye, Comb, HeadDress). Every button listens to one shared
 * selection signal. Clicking an unselected button dispatches the next or previous signal with its
 * distance from the current selection, then broadcasts its own id. Every button then updates its
 * highlight and selectIndex. Pointer down and up only play the press animation and the click
 * sound.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TabTale;

public class GameSalonDyeChangeNextItemView : GameView, IPointerClickHandler, IPointerDownHandler, IPointerUpHandler
{
    public bool isSelect;
    public GameSalonItemId itemID;

    public Image iconImage;
    public Image bjImage;


    public Sprite initImageSpr;
    public Sprite targetImageSpr;

    /// <summary>
    /// This button's place in the tab order, compared against selectIndex (Dye 1, Comb 2, HeadDress
    /// 3).
    /// </summary>
    public int index;
    public Sprite initBgSpr;
    public Sprite targetBgSpr;

    public GameHairSalonSceneManager sceneManager;
    [SerializeField]
    bool _useAnimation = true;

    /// <summary>
    /// Starts at 1 (Dye). Each instance keeps its own copy, and the selection signal updates it.
    /// </summary>
    private int selectIndex = 1;

    // Use this for initialization
    void Start()
    {
        // Selects Dye as the starting tool, through the same signal a click uses.
        TallenorSignals.HairSalonChangeButtonSelectSignal.Dispatch(GameSalonItemId.Dye);
    }

    [Inject]
    public GameUITouchDownAnimationSignal touchDownAnimSignal { get; set; }
    [Inject]
    public GameUITouchUpAnimationSignal touchUpAnimSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    public bool useAnimation
    {
        get { return _useAnimation; }
        set { _useAnimation = value; }
    }

    protected override void OnRegister()
    {
        base.OnRegister();
        TallenorSignals.HairSalonChangeButtonSelectSignal.AddListener(ChangeButtonSelectState);
    }

    protected override void OnUnRegister()
    {
        TallenorSignals.HairSalonChangeButtonSelectSignal.RemoveListener(ChangeButtonSelectState);
        base.OnUnRegister();
    }


    public void OnPointerClick(PointerEventData eventData)
    {
        if (sceneManager.IsMoving)
        {
            return;
        }
        if (isSelect)
        {
            return;
        }
     
        if (itemID == GameSalonItemId.Dye)            
        {
            // Clicking the Dye tab also asks the hair material colour to update before the move
            // signal is sent.
            TallenorSignals.HairSalonChangeMaterialColorSignal.Dispatch();
        }
        // Example: index 3 while Comb (2) is selected gives 1, so the next signal gets 1. Index 1
        // while HeadDress (3) is selected gives -2, and the previous signal gets -2. A difference
        // of 0 also goes to the previous signal.
        int temp = index - selectIndex;
        if (temp > 0)
        {
            TallenorSignals.HairSalonChangeNextItemSignal.Dispatch(temp);
        }
        else
        {
            TallenorSignals.HairSalonChangePreviousItemSignal.Dispatch(temp);
        }
        // Broadcast after the move, so every button, this one included, updates its state through
        // ChangeButtonSelectState.
        TallenorSignals.HairSalonChangeButtonSelectSignal.Dispatch(itemID);

    }

    void ChangeButtonSelectState(GameSalonItemId id)
    {
        // Any other id leaves selectIndex unchanged but still clears every button's highlight,
        // because none of them matches.
        if (id == GameSalonItemId.Dye)
        {
            selectIndex = 1;
        }
        else if (id == GameSalonItemId.Comb)
        {
            selectIndex = 2;
        }
        else if (id == GameSalonItemId.HeadDress)
        {
            selectIndex = 3;
        }

        if (itemID == id)
        {
            isSelect = true;
            iconImage.sprite = targetImageSpr;
            bjImage.sprite = targetBgSpr;
        }
        else
        {
            isSelect = false;
            iconImage.sprite = initImageSpr;
            bjImage.sprite = initBgSpr;
        }
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (useAnimation) { touchDownAnimSignal.Dispatch(this.transform); }
        // The click sound plays on every press, even on the selected tab or while the scene is
        // moving.
        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, SoundLayer.Main);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (useAnimation) { touchUpAnimSignal.Dispatch(this.transform); }
    }
}
