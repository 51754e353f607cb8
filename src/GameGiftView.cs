/*
 * Shows a gift box that opens once, either from a tap, from a back press, or automatically. On
 * register it hooks the back button and the end-scene signal and fires GiftGoldMoveFinishSignal.
 * Start finds the gift parts, disables the star's gold movement, and after 0.7 s plays the
 * lighting animation and begins accepting opens. OpenGift runs at most once, guarded by
 * isFirstClick. It enables the star's movement, plays the open animation and sound, and turns on
 * the particles 0.5 s later. An end-scene event closes the enclosing modal.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using UnityEngine.EventSystems;
using TabTale;

public class GameGiftView : GameView, IPointerClickHandler, IBackButtonListener
{
    private GameObject star;
    private GameObject top;
    private GameObject bg;
    private GameObject lighting;
    Animation mAnimation;
    /// <summary>
    /// False until the idle animation starts and false again after opening, so taps before 0.7 s
    /// and repeat opens are ignored.
    /// </summary>
    bool isFirstClick;
    public GameObject starPar;

    [Inject]
    public GiftGoldMoveFinishSignal  giftGoldMoveFinishSignal { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public IBackButtonService backButtonService { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    protected override void OnRegister()
    {
        base.OnRegister();
        SubscribeToBackButtonEvent();
        gameData.endSceneSignal.AddListener(onEndSceneSignalEvent);
        giftGoldMoveFinishSignal.Dispatch();
    }

    protected override void OnUnRegister()
    {
        gameData.endSceneSignal.RemoveListener(onEndSceneSignalEvent);
        UnSubscribeFromBackButtonEvent();
        Resources.UnloadUnusedAssets();
        base.OnUnRegister();
    }

    void Start()
    {
        top = this.transform.FindChild("Gift_Top").gameObject;
        // Star, background and lighting are found across the whole scene by name, not under this
        // transform.
        star = GameObject.Find("Gift_Star");
        bg = GameObject.Find("Gift_Bg");
        lighting = GameObject.Find("GiftLighting");
        lighting.SetActive(false);
        // The star's gold movement stays off until the gift opens.
        star.GetComponent<GameGoldMoveView>().enabled = false;
        mAnimation = GetComponent<Animation>();
        StartCoroutine(PlayIdleAnim());
    }

    void onEndSceneSignalEvent(GameSceneID pSceneID)
    {
        if (GetComponentInParent<AppModalView>() != null)
        {
            GetComponentInParent<AppModalView>().Close();
        }
        // Removes itself after the first end-scene event.
        gameData.endSceneSignal.RemoveListener(onEndSceneSignalEvent);
    }

    IEnumerator PlayIdleAnim()
    {
        yield return new WaitForSeconds(0.7f);
        isFirstClick = true;
        lighting.SetActive(true);
        mAnimation.Play("GiftLightingAnim");
        yield return new WaitForSeconds(3f);
        // Opens automatically about 3.7 s after Start if the player has not tapped.
        OpenGift();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        Debug.Log("pointer");
        OnButtonClicked();
    }

    public void OnButtonClicked()
    {
        if (isFirstClick)
            OpenGift();
    }

    void OpenGift()
    {
        if (!isFirstClick)
        {
            return;
        }
        isFirstClick = false;
        mAnimation.Stop();
        star.GetComponent<GameGoldMoveView>().enabled = true;
        mAnimation.Play("GiftOpenAnimation");
        StartCoroutine("PlayParticle");
        soundManager.PlaySound(CustomSoundMapping.Map.OpenGift, SoundLayer.Main);
    }

    IEnumerator PlayParticle()
    {
        yield return new WaitForSeconds(0.5f);
        starPar.SetActive(true);
    }

    #region IBackButtonListener implementation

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
        OnButtonClicked();
        // Every back press is reported as handled; it opens the gift if possible and otherwise
        // does nothing.
        return true;
    }

    #endregion
}
