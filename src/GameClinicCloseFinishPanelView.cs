/*
 * Closes the finish panel and sends the game back to the main scene when this object is clicked or
 * the back button is pressed. Registering the view subscribes it to the back-button service, and
 * unregistering removes it. Both inputs run OnButtonClick, which hides the panel if it is shown,
 * checks purchase state when a popup name is set, and then dispatches the level load.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using TabTale;

public class GameClinicCloseFinishPanelView : GameView, IPointerClickHandler, IBackButtonListener
{
    public GameObject mFinishPabel;
    public string popUpName = string.Empty;
    public string eventName = string.Empty;
    public string[] paraName;
    public string[] valueName;
    public GameSceneID	sceneId;

    [Inject]
    public GamePluginManager pluginMgr { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GameMainController mainController { get; set; }

    [Inject]
    public IBackButtonService backButtonService { get; set; }

    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }

    protected override void OnRegister()
    {
        base.OnRegister();
        SubscribeToBackButtonEvent();
    }

    protected override void OnUnRegister()
    {
        UnSubscribeFromBackButtonEvent();
        base.OnUnRegister();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        OnButtonClick();
    }

    public void OnButtonClick()
    {
        // The null check lets the panel field stay unassigned in the inspector.
        if (mFinishPabel != null && mFinishPabel.activeSelf)
        {
            mFinishPabel.SetActive(false);
        }

        if (popUpName != string.Empty)
        {
            string	productState = string.Empty;

            // Looks up the product tied to the current scene and asks the store whether it was
            // bought.
            if(TallenorStoreService.Instance.IsPurchasedByProductId(gameData.GetProductIdBySceneId(gameData.CurSceneID)))
            {
                productState = "locked";
            }
            else
            {
                productState = "unlocked";
            }
        }

        loadLevelSignal.Dispatch(GameSceneID.MainScene);
    }
    public void SubscribeToBackButtonEvent()
    {
        backButtonService.AddListener(this);
    }

    public void UnSubscribeFromBackButtonEvent()
    {
        backButtonService.RemoveListener(this);
    }

    public bool HandleBackButtonPress()
    {
        OnButtonClick();
        return true;
    }
}
