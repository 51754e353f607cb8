/*
 * Drives a hint bubble and a "next" button for a scene. When OpenBubbleAni fires, the next button
 * pops in elastically and then pulses, and a guide marker may be placed beside it. A bubble show
 * then starts unless one is already running. For the object named BubbleBg, PrepareToClose pulses
 * the bubble for about 10 s, hides it, and calls CloseBubbleTip, which waits 20 s and starts
 * another show, so the bubble keeps cycling. Any other bubble scales in once and stays up.
 * HideBubble and reshowBubble stop or restart the cycle through the shared isShowAnim flag and the
 * prepareRoutine handle.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using TabTale;

/// <summary>
/// 气泡显示
/// </summary>
public class GameBubbleView : GameView
{
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }
    public GameObject next;
    public GameObject bubbleTip;
    public GameObject bubbleShowTip;
    /// <summary>
    /// Handle to the running PrepareToClose, so CloseBubble can stop it before scheduling the next
    /// show.
    /// </summary>
    Coroutine prepareRoutine;
    /// <summary>
    /// Set when a show starts and cleared only by HideBubble; it keeps FirstAppearTips and
    /// reshowBubble from starting a second show.
    /// </summary>
    bool isShowAnim; 

    [Inject]
    public CloseBubbleTipSignal closeBubbleTipSignal { get; set; }
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GameMainController mainController { get; set; }
    protected override void OnRegister()
    {
        closeBubbleTipSignal.AddListener(CloseBubbleTip);
        gameData.OpenBubbleAni.AddListener(FirstAppearTips);
        gameData.HideBubbleSignal.AddListener(HideBubble);
        gameData.ReshowBubbleSignal.AddListener(reshowBubble);
    }

    protected override void OnUnRegister()
    {
        gameData.OpenBubbleAni.RemoveListener(FirstAppearTips);
        closeBubbleTipSignal.RemoveListener(CloseBubbleTip);
        gameData.HideBubbleSignal.RemoveListener(HideBubble);
        gameData.ReshowBubbleSignal.RemoveListener(reshowBubble);
        next = null;
        bubbleTip = null;
        bubbleShowTip = null;
        base.OnUnRegister();
    }

    void Start()
    {
        // Both objects start hidden and appear only when OpenBubbleAni fires.
        if (next != null)
        {
            next.SetActive(false);
        }
        if (bubbleTip != null)
        {
            bubbleTip.SetActive(false);
        }
        //如果是第一次进入show场景。则替换气泡为引导。
        if (recordStateModel.firstEnterScene(GameSceneID.Show) && bubbleShowTip != null)
        {
            // On the first entry to the Show scene, the guide object replaces the bubble for every
            // later show in this view.
            bubbleTip = bubbleShowTip;
        }
    }

    void FirstAppearTips ()
    {
        // Without a bubble, neither the next button nor the bubble is shown.
        if (bubbleTip == null)
        {
            return;
        }
        if (next != null)
        {
            soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
            next.SetActive(true);
            next.transform.localScale = Vector3.zero;
            // Pops in from zero scale with an elastic ease over 1 s, then hands over to the
            // looping pulse.
            LeanTween.scale(next, Vector3.one * 1f, 1f).setEase(LeanTweenType.easeOutElastic).setOnComplete(PingpongAnim);
        }
        if (!this.isShowAnim)
        {
            prepareRoutine = StartCoroutine(PrepareToClose());
        }
    }

    void PingpongAnim()
    {
        // Endless pingpong between the current scale and 1.1x.
        LeanTween.scale(next, Vector3.one * 1.1f, 1f).setLoopPingPong();
        // While the guide is not over, a nextguide prefab from Resources is placed under the
        // button's parent, offset by (60, -56) at 0.8x scale.
        if (!gameData.isGuideOver(recordStateModel.curGuideIndex))
        {
            var tG = Resources.Load<GameObject>("nextguide");
            tG = Instantiate(tG);
            tG.transform.SetParent(next.transform.parent);
            tG.transform.localScale = Vector3.one * 0.8f;
            tG.transform.localPosition = next.transform.localPosition + new Vector3(60, -56, 0);
        }
    }

    void ShowGuide ()
    {
    }

    void CloseBubbleTip ()
    {
        StartCoroutine(CloseBubble());
    }

    IEnumerator PrepareToClose ()
    {
        isShowAnim = true;
        soundManager.PlaySound(CustomSoundMapping.Map.OpenBubble, SoundLayer.Main);
        // A bubble not named BubbleBg scales in once, turns on its gray image after 0.5 s and
        // stays up; the timed loop below applies only to BubbleBg.
        if (bubbleTip.name != "BubbleBg")
        {
            bubbleTip.SetActive(true);
            bubbleTip.transform.localScale = Vector3.one * 0.1f;
            LeanTween.scale(bubbleTip.GetComponent<RectTransform>(), Vector3.one, 0.5f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.5f);
            bubbleTip.transform.Find("gray").GetComponent<Image>().enabled = true;
            yield break;
        }
        bubbleTip.SetActive(true);
        StopCoroutine(CloseBubble());
        bubbleTip.transform.localScale = Vector3.zero;
        LeanTween.scale(bubbleTip, Vector3.one * 0.8f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        // 17 repeats of a 0.6 s pingpong between 0.8x and 0.9x, about 10.2 s, which roughly
        // matches the 10 s wait that follows.
        LeanTween.scale(bubbleTip, Vector3.one * 0.9f, 0.6f).setRepeat(17).setLoopPingPong();
        yield return new WaitForSeconds(10f);
        LeanTween.scale(bubbleTip, Vector3.zero, 0.5f);
        bubbleTip.SetActive(false);
        // Schedules the next show, so the BubbleBg cycle repeats: about 10.5 s shown, then 20 s
        // hidden.
        CloseBubbleTip();
    }

    IEnumerator CloseBubble ()
    {
        // Stopping the pending show first means a close request in the middle of an animation
        // restarts the 20 s countdown.
        if (prepareRoutine != null)
        {
            StopCoroutine(prepareRoutine);
        }
        yield return new WaitForSeconds(20f);
        prepareRoutine = StartCoroutine(PrepareToClose());
    }

    /// <summary>
    /// 重新显示提示框
    /// </summary>
    void reshowBubble()
    {
        // Only starts a show when none is active, the same guard FirstAppearTips uses.
        if (!this.isShowAnim)
        {
            prepareRoutine = StartCoroutine(PrepareToClose());
        }
    }

    void HideBubble()
    {
        if (isShowAnim)
        {
            // StopAllCoroutines also ends any pending CloseBubble wait, so the cycle does not
            // resume until a new show is triggered; only the bubble's tweens are cancelled, and
            // the next button keeps pulsing.
            StopAllCoroutines();
            bubbleTip.SetActive(false);
            isShowAnim = false;
            LeanTween.cancel(bubbleTip);
        }
    }
}
