/*
 * Runs the dance-save sequence. SaveDance opens the saving popup, and Update animates dots in
 * savingTxt while FlyDanceStep flies each unlocked step item into a target one after another.
 * After the last item, the saved image shows and the saving popup closes. A star modal then opens,
 * and when it closes the saved popup appears. That popup hides itself after about four seconds, or
 * earlier on HideSavedPopup or the back button, and then danceSaveFinishSignal is dispatched.
 * m_Status records the current stage and decides which steps are allowed to act.
 */
using UnityEngine;
using System.Collections;
using TabTale;
using UnityEngine.UI;
using System.Collections.Generic;
using strange.extensions.mediation.impl;

public class DesignDanceSaveView : GameView ,IBackButtonListener
{
    /// <summary>
    /// Stage of the save sequence; Update, HideSavedPopup and HandleBackButtonPress each branch on
    /// it.
    /// </summary>
    enum Status
    {
        Non,
        ShowSaving,
        ShowSkill,
        ShowSaved,
    }

    Status m_Status;

    [SerializeField]
    private TallenorUIPopupView m_SavingPopup;
    [SerializeField]
    private Transform m_SavingImage;
    [SerializeField]
    private float m_SavingSpriteSwitchTime = 0.5f;
    /// <summary>
    /// Dot step from 0 to 3, plus the seconds elapsed since the last step.
    /// </summary>
    private int m_SavingCurrSpriteIndex;
    private float m_SavingCurrSpriteTime;
    [SerializeField]
    private Transform m_StepItemTargetTrans;
    [SerializeField]
    private Transform m_SavedImage;
    [SerializeField]
    private float m_StepItemFlyTime = 0.5f;
    [SerializeField]
    private GameObject m_FlashGo;
    [SerializeField]
    private TallenorUIPopupView m_SavedPopup;

    [SerializeField]
    private UnityEngine.UI.Text savingTxt;

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public DanceSaveFinishSignal danceSaveFinishSignal{ get; set; }

    protected override void AddListeners ()
    {
        base.AddListeners ();
        // Ties the back-button subscription to the view's listener lifecycle; RemoveListeners
        // undoes it before the base call.
        SubscribeToBackButtonEvent();
    }

    protected override void RemoveListeners ()
    {
        UnSubscribeFromBackButtonEvent();
        base.RemoveListeners ();
    }

    void Update()
    {
        // Only the ShowSaving stage animates; every other stage leaves the text as it is.
        switch (m_Status)
        {
        case Status.ShowSaving:
            m_SavingCurrSpriteTime += Time.deltaTime;
            if (m_SavingCurrSpriteTime >= m_SavingSpriteSwitchTime)
            {
                // The index cycles 0,1,2,3,0, so with a 0.5 s switch time the text reads "", ".",
                // "..", "..." and resets every two seconds.
                SwitchSavingSprite((m_SavingCurrSpriteIndex + 1) % 4);
            }
            break;
        }
    }

    public void SaveDance ()
    {
        m_Status = Status.ShowSaving;
        m_SavingPopup.gameObject.SetActive (true);
        // Clears the text and resets the timer before the fly coroutine starts.
        SwitchSavingSprite(0);

        StartCoroutine(FlyDanceStep());
    }

    void SaveFinish()
    {
        m_Status = Status.Non;
        // Status goes back to Non before dispatching, so any later hide call or back press is
        // ignored.
        danceSaveFinishSignal.Dispatch ();
    }

    void SwitchSavingSprite(int index)
    {
        m_SavingCurrSpriteIndex = index;
        if (index == 0) {
            savingTxt.text = string.Empty;
        } else {
            savingTxt.text += ".";
        }
        m_SavingCurrSpriteTime = 0;
    }


    void DanceSaved ()
    {
        m_SavingImage.gameObject.SetActive (false);
        m_SavedImage.gameObject.SetActive (true);

        // Slides the flash object to local x 212 over 0.5 s.
        LeanTween.moveLocalX (m_FlashGo, 212, 0.5f);
    }

    IEnumerator FlyDanceStep()
    {
        Transform[] stepItemTranses = gameData.danceListItemPosArray;
        for (int i = 0; i < stepItemTranses.Length; ++i)
        {
            GameObject itemGo = stepItemTranses[i].gameObject;
            DesignDanceListItemView item = itemGo.GetComponent<DesignDanceListItemView> ();
            // Items without a DesignDanceListItemView, and locked items, are skipped and stay in
            // place.
            if (item == null || item.IsLocked)
                continue;
            item.deleteButton.SetActive (false);
            item.tipEffectObj.SetActive (false);

            // Each item is reparented and then tweened toward this view's position; the wait makes
            // items fly one at a time, so five items take 5 × m_StepItemFlyTime.
            itemGo.transform.SetParent (m_StepItemTargetTrans);
            LeanTween.move (itemGo, transform.position, m_StepItemFlyTime).setEase (LeanTweenType.easeInOutQuad);
            LeanTween.scale (itemGo, Vector3.one * 0.5f, m_StepItemFlyTime);
            yield return new WaitForSeconds (m_StepItemFlyTime);

			itemGo.SetActive(false);
        }
        DanceSaved ();

        yield return new WaitForSeconds (2);
        // Leaving ShowSaving stops the dot animation; the skill modal opens 0.5 s after the popup
        // starts disappearing.
        m_Status = Status.ShowSkill;
        m_SavingPopup.DisappearPopupView ();

        yield return new WaitForSeconds (0.5f);

        ShowSkillPopup();
    }

    void ShowSavedPopup()
    {
        // Entering ShowSaved is what lets HideSavedPopup and the back button take effect.
        m_Status = Status.ShowSaved;
        m_SavedPopup.gameObject.SetActive (true);

        StartCoroutine (AutoHideSavedPopup ());
    }

    public void HideSavedPopup()
    {
        // A second call, such as the auto-hide after a manual hide, does nothing because
        // SaveFinish already set Non.
        if (m_Status != Status.ShowSaved)
            return;

        SaveFinish ();
    }

    private IEnumerator AutoHideSavedPopup()
    {
        yield return new WaitForEndOfFrame ();
        yield return new WaitForSeconds (4);

        HideSavedPopup ();
    }

    // skill popup

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public GameRequestGiftSignal gameRequestGiftSignal { get; set; }

    private void ShowSkillPopup ()
    {
        // The modal's CloseCompleteEvent drives the next stage of the sequence.
        m_SkillPopupHandle = modalityManager.Add (new AppModalHandle ("UIPrefabs/FinishedStarPrefab", IModalMaskType.NonMasked), true, false);
        m_SkillPopupHandle.CloseCompleteEvent += onSkillPopupClose;
    }

    private void onSkillPopupClose (IModalHandle pHandle)
    {
        // Clearing the handle makes sure ShowSavedPopup runs only once for each opened modal.
        if (m_SkillPopupHandle != null) {
            m_SkillPopupHandle.CloseCompleteEvent -= onSkillPopupClose;
            m_SkillPopupHandle = null;

            ShowSavedPopup ();
        }
    }

    private IModalHandle m_SkillPopupHandle;

    [Inject]
    public IBackButtonService backButtonService{ get; set; }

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
        // Consumes the back press only while the saved popup is shown; returning false lets other
        // listeners handle it.
        if (m_Status == Status.ShowSaved)
        {
            HideSavedPopup();
            return true;
        }
        return false;
    }
}
