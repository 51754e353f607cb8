/*
 * Runs one popup whose content and animation depend on targetDanceStep, chosen in InitUIs and
 * Start. Start shows star progress, Finished flies a screen capture into the top-left corner,
 * ViewVideo shows a random stage preview cropped to fill its frame, and DesignStage slides in a
 * tutorial dialog. ShowFinalScore counts up three scores in turn while ProcessCups reveals cups,
 * then shows the effect buttons and a hand hint that repeats through the feed-tip signals. Button
 * presses arrive by name through a signal that OnRegister subscribes to and OnUnRegister removes,
 * and closing always goes through AppModalView.Close.
 */
using UnityEngine;
using TabTale;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ShowFinalUIPopupViw : GameView {
    public GameObject effectParent;
    public GameObject grayBg;
    public DanceStep targetDanceStep;

    public GameObject videoCaptureImage;
    public GameObject videoCaptureFlyImage;
    public GameObject topLeftParent;
    public ParticleSystem flashParticle;
    public GameObject closeButton;
    public GameObject[] yellowStars;
    public GameObject scoreTextParent;
    private int totalScore;
    private int fansNum;
    public GameObject[] effectButtons;
    public GameObject particleParent;
    public GameObject homeButton;

    public Sprite[] cupSprites;
    public Sprite[] cupSpriteBgs;
    public Sprite fullScoreShineSprite;

    public GameObject judgeDialogUI;
    public GameObject judgeBgShield;
    public GameObject bottomLeftAnchor;
    public GameObject storeUIParent;
    public Text needStarText;
    public Image percentFillImage;

    public RawImage previewVideoImage;
    public GameObject tipShieldParent;
    public GameObject tipHandEffect;
    public Text votingFansText;

    public GameObject designStageTipUI;
    public GameObject dialogUIParent;
    private bool canClose;
    private Text totalScoreText;
    private Text fansScoreText;
    private float totalTempScore;
    private int styleScore;
    private int fitnessScore;
    private int danceScore;
    private float timeCount;
    private Image lookScoreImage;
    private Image shapeScoreImage;
    private Image danceScoreImage;
    private Transform tipTargetTrans;
    private Coroutine showTipCoro;
    private bool handledTool;
    /// <summary>
    /// Seconds ShowTipAfterUnhandleTime waits before it shows the hand hint again.
    /// </summary>
    public float unhandleTime = 3f;
    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public SoundManager soundManager { get; set; }
    [Inject]
    public GamePlayerDressController dressController { get; set; }
    [Inject]
    public GameMainController mainController { get; set; }
    /// <summary>
    /// Subscribes to named UI button presses, which ProcessNameButtonClicks routes by name until
    /// OnUnRegister removes the listener.
    /// </summary>
    protected override void OnRegister () {
        base.OnRegister();
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(ProcessNameButtonClicks);
    }
    /// <summary>
    /// Drops scene references and the shared random video data. It also detaches both signal
    /// listeners and stops the pending hint coroutine, so no callback can reach this view after
    /// teardown.
    /// </summary>
    protected override void OnUnRegister () {
        videoCaptureImage = null;
        videoCaptureFlyImage = null;

        topLeftParent = null;
        flashParticle = null;
        for (int i = 0; i < yellowStars.Length; i++) {
            yellowStars[i] = null;
        }
        yellowStars = null;
        scoreTextParent = null;
        this.gameData.curRandomVideoData = null;

        TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(ProcessNameButtonClicks);
        this.gameData.feedTipHandFinishedSignal.RemoveListener(this.onHandTipFinishedEvent);
        if (this.showTipCoro != null) {
            this.StopCoroutine(this.showTipCoro);
        }
        base.OnUnRegister();
    }

    /// <summary>
    /// Denominators for the score bars and the "x / 100" labels. A score of 50 fills its bar to
    /// 0.5.
    /// </summary>
    private int maxStyleScore = 100;
    private int maxFitnessScore = 100;
    private int maxDanceScore = 100;

    /// <summary>
    /// Cup indices whose reveal has already played. It keeps a second run of ProcessCups from
    /// replaying the same cup.
    /// </summary>
    private List<int> finishedCupEffectList = new List<int>();
    void Start () {
        this.InitUIs();
        // Runs after InitUIs has laid out the chosen step, and adds the entry animations.
        switch (targetDanceStep) {
            case DanceStep.ShowFinalScore:
                for (int i = 0; i < yellowStars.Length; i++) {
                    yellowStars[i].transform.localScale = Vector3.zero;
                }

                // When the full version is owned, the store UI is shrunk to zero here. The scale
                // captured below is then zero, so its tween keeps it hidden.
                if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.FullVersion)) {
                    storeUIParent.transform.localScale = Vector3.zero;
                    storeUIParent.transform.localPosition = Vector3.zero;
                } else {

                }
                Transform tRightPointTrans = storeUIParent.transform.FindChild("RightPoint");
                // Places the effect parent horizontally halfway between the store's RightPoint and
                // the bottom-left anchor. For x values of 2 and -4 it lands at -1, and its y and z
                // are kept.
                Vector3 pTargetEffectPos = (tRightPointTrans.transform.position + this.bottomLeftAnchor.transform.position) * 0.5f;
                Vector3 pEffectParentPos = this.effectParent.transform.position;
                pEffectParentPos.x = pTargetEffectPos.x;
                effectParent.transform.position = pEffectParentPos;
                Vector3 pTempStoreScale = storeUIParent.transform.localScale;
                storeUIParent.transform.localScale = Vector3.zero;
                LeanTween.scale(storeUIParent, pTempStoreScale, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
                pTempStoreScale = this.effectParent.transform.localScale;
                this.effectParent.transform.localScale = Vector3.zero;
                LeanTween.scale(this.effectParent, pTempStoreScale, 0.5f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeOutBack);
                break;
            case DanceStep.DesignStage:
                Text pDialogText = this.dialogUIParent.GetComponentInChildren<Text>();
                pDialogText.text = GameLocalization.Get("txt_tutorial_18_1_Kim");
                // The dialog starts hidden and is scaled in only after the tip panel finishes
                // sliding, through OnDesignStagePopupShowed.
                this.dialogUIParent.transform.localScale = Vector3.zero; 
                LeanTween.moveLocalX(this.designStageTipUI, -168f, 0.6f).setIgnoreTimeScale(true).setOnComplete(OnDesignStagePopupShowed);
                break;
        }
    }

    /// <summary>
    /// Hides the full-score particle group whenever the view is disabled, so it does not stay
    /// visible on later screens.
    /// </summary>
    void OnDisable () {
        if (this.particleParent != null) {
            this.particleParent.SetActive(false);
        }
    }

    /// <summary>
    /// Only the final score step has an exit animation. The modal closes when the effect parent
    /// finishes shrinking, and the store UI shrinks alongside it over the same 0.3 seconds.
    /// </summary>
    public void DisappearPopupView () {
        switch (targetDanceStep) {
            case DanceStep.ShowFinalScore:
                this.timeCount = 0;
                LeanTween.scale(this.effectParent, Vector3.zero, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack).setOnComplete(this.GetComponent<AppModalView>().Close);
                LeanTween.scale(this.storeUIParent, Vector3.zero, 0.3f).setIgnoreTimeScale(true).setEase(LeanTweenType.easeInBack);
                break;
        }
    }

    #region UI EFFECT PROCESSES

    private void ProcessStarPercentValue (float pPercent) {
    }
    #endregion

    #region BUSINESS PROCESS

    void InitUIs () {
        switch (targetDanceStep) {
            case DanceStep.Start:
                // Shows stars as "current/max" and fills the bar by the same ratio, so 3 of 12
                // stars gives a fill of 0.25.
                this.needStarText.text = this.recordStateModel.currentStar.ToString() + "/" + this.recordStateModel.maxStar;
                this.percentFillImage.fillAmount = (float)this.recordStateModel.currentStar / (float)this.recordStateModel.maxStar;
                break;
            case DanceStep.Finished:
                base.StartCoroutine(this.StartProcessCaptureUI());
                break;
            case DanceStep.ShowFinalScore:
                // The judge panel starts hidden: its shield is off, it sits at local x 1200 and
                // its text parent is scaled to zero.
                this.judgeBgShield.SetActive(false);
                Vector3 pPanelPos = this.judgeDialogUI.transform.localPosition;
                pPanelPos.x = 1200f;
                this.judgeDialogUI.transform.localPosition = pPanelPos;
                this.judgeDialogUI.transform.FindChild("TextParent").localScale = Vector3.zero;
                
                // A negative rank counts as 99. The cup art index is rank/20 clamped to 0–4, so 45
                // gives 2, 99 gives 4 and 150 gives 4. cupSprites and cupSpriteBgs need five
                // entries.
                int pRankValue = recordStateModel.rankValue >= 0 ? recordStateModel.rankValue : 99;
                int pNeedNewTabIndex = Mathf.Clamp(pRankValue / 20, 0, 4);
                UnityEngine.Debug.LogError("pRankValue:" + pRankValue);
                UnityEngine.Debug.LogError("pNeedNewTabIndex:" + pNeedNewTabIndex);
                for (int i = 0; i < this.yellowStars.Length; i++) {
                    this.yellowStars[i].GetComponent<Image>().sprite = this.cupSprites[pNeedNewTabIndex];
                    this.yellowStars[i].GetComponent<Image>().SetNativeSize();
                    this.yellowStars[i].transform.parent.GetComponent<Image>().sprite = this.cupSpriteBgs[pNeedNewTabIndex];
                    this.yellowStars[i].transform.parent.GetComponent<Image>().SetNativeSize();
                }

                // Listens for the end of the hand hint so it can be shown again after an idle
                // delay, see onHandTipFinishedEvent.
                this.gameData.feedTipHandFinishedSignal.AddListener(this.onHandTipFinishedEvent);
                effectButtons[1].transform.localPosition = Vector3.down * 90000f;

                Vector3 pTempButLocalPos = effectButtons[0].transform.localPosition;
                pTempButLocalPos.x = 0;
                effectButtons[0].transform.localPosition = pTempButLocalPos;

                // The home button stays hidden for the first two shows, that is while showTimes is
                // 2 or less.
                if (this.recordStateModel.showTimes <= 2) {
                    homeButton.transform.localScale = Vector3.zero;
                }
                
                this.fansScoreText = this.scoreTextParent.transform.FindNode("Total_FansScore", true).GetComponent<Text>();
                this.totalScoreText = this.scoreTextParent.transform.FindNode("Total_Score", true).GetComponent<Text>();
                this.totalScoreText.text = "+" + this.totalScore.ToString();
                this.fansScoreText.text = this.fansNum.ToString();
                
                // Scores are copied from gameData here, and the total is their sum.
                // StartProcessSingleSocres animates them from these fields.
                this.styleScore = gameData.styleScore;
                this.fitnessScore = gameData.fitnessScore;
                this.danceScore = gameData.danceScore;
                this.totalScore = gameData.styleScore + gameData.fitnessScore + gameData.danceScore;
                this.fansNum = gameData.fansNum;
                base.StartCoroutine(this.StartProcessSingleSocres());

                break;
            case DanceStep.ViewVideo:
                // Random.Range with ints excludes the upper bound, so the vote count is 2000–5900
                // and the video index is 1–5. A texture named stage_background_1 to _5 must exist
                // under Resources.
                this.votingFansText.text = UnityEngine.Random.Range(2000, 5901).ToString();
                this.gameData.curRandomVideoIndex = UnityEngine.Random.Range(1, 6);
                Texture pTargetTexture = Resources.Load("stage_background_" + this.gameData.curRandomVideoIndex.ToString(), typeof(Texture)) as Texture;
                previewVideoImage.texture = pTargetTexture;
                RectTransform pRect = previewVideoImage.GetComponent<RectTransform>();
                // Crops the texture through uvRect so it fills the frame without stretching. A
                // 1000x2000 texture in a 500x500 frame is relatively taller, so the scaled height
                // is 1000, uv height is 0.5 and y is 0.25, which centres the visible band.
                bool pBaseWeightOrHeight = (float)pTargetTexture.height / (float)pTargetTexture.width > pRect.GetHeight() / pRect.GetWidth();
                Rect pRealRect = previewVideoImage.GetComponent<RawImage>().uvRect;
                if (pBaseWeightOrHeight) {
                    float pRealHeight = pRect.GetWidth() / pTargetTexture.width * pTargetTexture.height;
                    pRealRect.height = pRect.GetHeight() / pRealHeight;
                    pRealRect.y = Mathf.Abs(1f - pRealRect.height) / 2f;
                } else {
                    float pRealWight = pRect.GetHeight() / pTargetTexture.height * pTargetTexture.width;
                    pRealRect.width = pRect.GetWidth() / pRealWight;
                    pRealRect.x = Mathf.Abs(1f - pRealRect.width) / 2f;
                }
                previewVideoImage.GetComponent<RawImage>().uvRect = pRealRect;
                this.EnableTeachTip(true);
                break;
        }
    }

    /// <summary>
    /// Plays the capture sequence. Both images share the captured texture and the same crop, then
    /// the flying copy shrinks toward the top-left parent.
    /// </summary>
    private IEnumerator StartProcessCaptureUI () {
        string pTexturePath = pluginManager.GetTexturePersistentDataPath(gameData.curRecordVideoData.preViewTexturePath);
        UnityEngine.Debug.LogWarning("preViewTexturePath " + pTexturePath);
        string pHeaderPath = Application.platform == RuntimePlatform.Android ? "file://" : "file://";
        pTexturePath = pHeaderPath + pTexturePath;
        Texture2D pPreViewTexture = pluginManager.TempScreenCaptureTexture;
        
        videoCaptureImage.GetComponent<RawImage>().texture = pPreViewTexture;
        videoCaptureFlyImage.GetComponent<RawImage>().texture = pPreViewTexture;
        RectTransform pRect = videoCaptureImage.GetComponent<RectTransform>();
        // Uses the same fill-crop rule as the ViewVideo preview: it shrinks the uv height or width
        // on the texture's relatively larger side and centres the visible part.
        bool pBaseWeightOrHeight = (float)pPreViewTexture.height / (float)pPreViewTexture.width > pRect.GetHeight() / pRect.GetWidth();
        Rect pRealRect = videoCaptureImage.GetComponent<RawImage>().uvRect;
        if (pBaseWeightOrHeight) {
            float pRealHeight = pRect.GetWidth() / pPreViewTexture.width * pPreViewTexture.height;
            pRealRect.height = pRect.GetHeight() / pRealHeight;
            pRealRect.y = Mathf.Abs(1f - pRealRect.height) / 2f;
        } else {
            float pRealWight = pRect.GetHeight() / pPreViewTexture.height * pPreViewTexture.width;
            pRealRect.width = pRect.GetWidth() / pRealWight;
            pRealRect.x = Mathf.Abs(1f - pRealRect.width) / 2f;
        }
        videoCaptureImage.GetComponent<RawImage>().uvRect = pRealRect;
        videoCaptureFlyImage.GetComponent<RawImage>().uvRect = pRealRect;
        // Timeline: 2.5 s wait, then the flash, and 0.2 s later the shutter sound. The sound plays
        // only if the flash particle exists. After 0.3 s more the image flies for 0.5 s.
        yield return new WaitForSeconds(2.5f);
        if (this.flashParticle != null) {
            this.flashParticle.Play();
            yield return new WaitForSeconds(0.2f);
            soundManager.PlaySound(CustomSoundMapping.Map.CommonScreenShot, SoundLayer.Main);
        }
        yield return new WaitForSeconds(0.3f);
        LeanTween.move(this.videoCaptureFlyImage, this.topLeftParent.transform.position, 0.5f);
        LeanTween.scale(this.videoCaptureFlyImage, Vector3.zero, 0.5f);
        yield return new WaitForSeconds(0.5f);
        Animation pAnim = this.topLeftParent.GetComponent<Animation>();
        if (pAnim != null) {
            // Plays the top-left animation at double speed, then shows the close button. The close
            // button is enabled even when the Animation component is missing.
            pAnim["GoldScaleChange"].speed = 2;
            pAnim.Play();
        }
        this.closeButton.SetActive(true);
        yield return new WaitForSeconds(0.1f);
        // Reports "ViewVideoClose" through the handle-name signal 0.1 s after the close button
        // appears.
        TallenorSignals.tallenorUIButtonHandleNameSignal.Dispatch("ViewVideoClose");
    }

    private IEnumerator ShowEffectButtons () {
        yield return new WaitForSeconds(1f);
    }

    /// <summary>
    /// Animates the score screen. It keeps the judge shield on while the bars fill one after
    /// another, then shows the buttons, the first hint and, on the fourth completion, the judge
    /// story.
    /// </summary>
    private IEnumerator StartProcessSingleSocres () {
        judgeBgShield.SetActive(true);
        for (int i = 0; i < this.effectButtons.Length; i++) {
            this.effectButtons[i].transform.localScale = Vector3.zero;
        }
        this.lookScoreImage = this.scoreTextParent.transform.FindNode("Look_Score", true).GetComponent<Image>();
        this.shapeScoreImage = this.scoreTextParent.transform.FindNode("Shape_Score", true).GetComponent<Image>();
        this.danceScoreImage = this.scoreTextParent.transform.FindNode("Dance_Score", true).GetComponent<Image>();
        this.lookScoreImage.fillAmount = 0f;
        this.lookScoreImage.GetComponentInChildren<Text>().text = "0" + " / " + this.maxStyleScore.ToString();
        this.shapeScoreImage.fillAmount = 0f;
        this.shapeScoreImage.GetComponentInChildren<Text>().text = "0" + " / " + this.maxFitnessScore.ToString();
        this.danceScoreImage.fillAmount = 0f;
        this.danceScoreImage.GetComponentInChildren<Text>().text = "0" + " / " + this.maxDanceScore.ToString();
        // The cups start 0.3 s in and run in parallel with the bars, which is why ProcessCups is a
        // separate coroutine.
        yield return new WaitForSeconds(0.3f);
        this.totalTempScore = 0;
        base.StartCoroutine(this.ProcessCups());
        // The fan count tweens over one second per nonzero score, matching the one-second waits
        // below. With scores 80, 0 and 60 it runs for 2 s, and with all zero it finishes at once.
        int pTotalTime = 0;
        if (this.styleScore > 0) {
            pTotalTime ++;
        }
        if (this.fitnessScore > 0) {
            pTotalTime ++;
        }
        if (this.danceScore > 0) {
            pTotalTime ++;
        }
        LeanTween.value(gameObject, 0f, (float)this.fansNum, (float)pTotalTime).setOnUpdate(this.onAddFans);
        LeanTween.value(gameObject, 0f, (float)this.styleScore, 1f).setOnUpdate(this.ProcessAddLookScore);
        if (this.styleScore > 0) {
            soundManager.PlaySound(CustomSoundMapping.Map.ShowScoreEffect, SoundLayer.Main);
            yield return new WaitForSeconds(1f);
        }
        // totalTempScore holds the sum of the bars already finished. AddTotalScore adds the
        // running tween value to it, so the total label counts on from the previous bars.
        this.totalTempScore += this.styleScore;
        LeanTween.value(gameObject, 0f, (float)this.fitnessScore, 1f).setOnUpdate(this.ProcessAddShapeScore);
        if (this.fitnessScore > 0) {
            soundManager.PlaySound(CustomSoundMapping.Map.ShowScoreEffect, SoundLayer.Main);
            yield return new WaitForSeconds(1f);
        }
        this.totalTempScore += this.fitnessScore;
        LeanTween.value(gameObject, 0f, (float)this.danceScore, 1f).setOnUpdate(this.ProcessAddDanceScore);
        if (this.danceScore > 0) {
            soundManager.PlaySound(CustomSoundMapping.Map.ShowScoreEffect, SoundLayer.Main);
            yield return new WaitForSeconds(1f);
        }
        // Passes the three scores and their sum to the plugin manager once every bar tween has
        // started and its wait has passed.
        pluginManager.ShowMainSceneScore(this.styleScore, this.fitnessScore, this.danceScore, this.styleScore + this.fitnessScore + this.danceScore);
        soundManager.PlaySound(CustomSoundMapping.Map.BubbleClick, SoundLayer.Main);
        for (int i = 0; i < this.effectButtons.Length; i++) {
            LeanTween.scale(this.effectButtons[i], Vector3.one, 0.7f).setEase(LeanTweenType.easeOutElastic);
        }
        yield return new WaitForSeconds(0.7f);
        // The later hint points at the first button, since the second one is kept off screen.
        this.tipTargetTrans = this.effectButtons[0].transform;
        // Hint index 10 is the one onHandTipFinishedEvent listens for. Both points are the first
        // button, so the hand stays on it.
        gameData.showFeedTipHandSignal.Dispatch(10, false, new Vector3[] {effectButtons[0].transform.position, effectButtons[0].transform.position});
        // On the fourth completion the shield stays up until the judge story dialog finishes.
        if (this.recordStateModel.ShowCompleteTimes == 4) {
            yield return StartCoroutine(Story4());
            judgeBgShield.SetActive(false);
        } else {
            judgeBgShield.SetActive(false);
        }
        yield break;
    }

    /// <summary>
    /// Tween callback for the style bar. The label is clamped to the real score so rounding never
    /// shows more than was earned. A bar that reaches full turns on the alpha and scale effect
    /// components beside it.
    /// </summary>
    private void ProcessAddLookScore (float pScore) {
        this.lookScoreImage.fillAmount = Mathf.Clamp(pScore / this.maxStyleScore, 0f, 1f);
        this.lookScoreImage.GetComponentInChildren<Text>().text = Mathf.Clamp((int)pScore,0,this.styleScore).ToString() + " / " + this.maxStyleScore.ToString();
        if (this.lookScoreImage.fillAmount >= 1) {
            GameLeanTweenAlphaView[] pAlphaViews = this.lookScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenAlphaView>();
            for (int i = 0; i < pAlphaViews.Length; i++) {
                pAlphaViews[i].GetComponent<Image>().enabled = true;
                pAlphaViews[i].enabled = true;
            }
            GameLeanTweenScaleView[] pScaleViews = this.lookScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenScaleView>();
            for (int i = 0; i < pScaleViews.Length; i++) {
                pScaleViews[i].GetComponent<Image>().enabled = true;
                pScaleViews[i].enabled = true;
            }
        }
        AddTotalScore(pScore);
    }

    /// <summary>
    /// Same as ProcessAddLookScore, applied to the fitness bar.
    /// </summary>
    private void ProcessAddShapeScore (float pScore) {
        this.shapeScoreImage.fillAmount = Mathf.Clamp(pScore / this.maxFitnessScore, 0f, 1f);
        this.shapeScoreImage.GetComponentInChildren<Text>().text = Mathf.Clamp((int)pScore,0,this.fitnessScore).ToString() + " / " + this.maxFitnessScore.ToString();
        if (this.shapeScoreImage.fillAmount >= 1) {
            GameLeanTweenAlphaView[] pAlphaViews = this.shapeScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenAlphaView>();
            for (int i = 0; i < pAlphaViews.Length; i++) {
                pAlphaViews[i].GetComponent<Image>().enabled = true;
                pAlphaViews[i].enabled = true;
            }
            GameLeanTweenScaleView[] pScaleViews = this.shapeScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenScaleView>();
            for (int i = 0; i < pScaleViews.Length; i++) {
                pScaleViews[i].GetComponent<Image>().enabled = true;
                pScaleViews[i].enabled = true;
            }
        }
        AddTotalScore(pScore);
    }

    /// <summary>
    /// Same as ProcessAddLookScore, applied to the dance bar.
    /// </summary>
    private void ProcessAddDanceScore (float pScore) {
        this.danceScoreImage.fillAmount = Mathf.Clamp(pScore / this.maxDanceScore, 0f, 1f);
        this.danceScoreImage.GetComponentInChildren<Text>().text = Mathf.Clamp((int)pScore,0,this.danceScore).ToString() + " / " + this.maxDanceScore.ToString();

        if (this.danceScoreImage.fillAmount >= 1) {
            GameLeanTweenAlphaView[] pAlphaViews = this.danceScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenAlphaView>();
            for (int i = 0; i < pAlphaViews.Length; i++) {
                pAlphaViews[i].GetComponent<Image>().enabled = true;
                pAlphaViews[i].enabled = true;
            }
            GameLeanTweenScaleView[] pScaleViews = this.danceScoreImage.transform.parent.GetComponentsInChildren<GameLeanTweenScaleView>();
            for (int i = 0; i < pScaleViews.Length; i++) {
                pScaleViews[i].GetComponent<Image>().enabled = true;
                pScaleViews[i].enabled = true;
            }
        }
        AddTotalScore(pScore);
    }

    /// <summary>
    /// Picks the cup count from the total, so 250 gives 3, 200 gives 2, 121 gives 1 and 120 or less
    /// gives 0. ShowCompleteTimes 1 to 5 then replaces that count with a fixed value.
    /// </summary>
    private IEnumerator ProcessCups () {
        int pCupsNum = 0;
        if (this.totalScore > 241) {
            pCupsNum = 3;
        } else if (this.totalScore > 121) {
            pCupsNum = 2;
        } else if (this.totalScore > 120) {
            pCupsNum = 1;
        }
        switch (recordStateModel.ShowCompleteTimes) {
            case 1:
                pCupsNum = 2;
                break;
            case 2:
                pCupsNum = 3;
                break;
            case 3:
                pCupsNum = 2;
                break;
            case 4:
                pCupsNum = 1;
                break;
            case 5:
                pCupsNum = 3;
                break;
        }
        yield return new WaitForSeconds(0.8f);
        for (int i = 0; i < pCupsNum; i++) {
            // Each cup index is revealed once.
            if (this.finishedCupEffectList.Contains(i)) {
                continue;
            } else {
                this.finishedCupEffectList.Add(i);
            }
            // Each cup pops from zero with its particle and sound. The next cup waits 0.8 s, and
            // yellowStars needs at least as many entries as the cup count.
            this.yellowStars[i].transform.localScale = Vector3.zero;
            this.yellowStars[i].transform.parent.GetComponentInChildren<ParticleSystem>().Play();
            soundManager.PlaySound(CustomSoundMapping.Map.ShowStarEffect, SoundLayer.Main);
            LeanTween.scale(this.yellowStars[i], Vector3.one, .8f).setEase(LeanTweenType.easeOutElastic);
            yield return new WaitForSeconds(0.8f);
        } 
        // Three cups add an extra sound and the particle group that OnDisable hides again.
        if (pCupsNum == 3) {
            soundManager.PlaySound(new List<string>{"9.99"}, SoundLayer.Main);
            particleParent.GetComponent<ParticleSystem>().Play(true);
        }
    }

    /// <summary>
    /// Total label = finished bars + current tween value, clamped to the final total. With bars of
    /// 80 and 60, a dance tween value of 30 shows 170.
    /// </summary>
    private void AddTotalScore (float pScore) {
        float pTempScore = Mathf.Clamp(this.totalTempScore + pScore, 0f, this.totalScore);
        this.totalScoreText.text = ((int)pTempScore).ToString();
    }

    private void onAddFans (float pFans) {
        this.fansScoreText.text = "+" + ((int)pFans).ToString();
    }

    /// <summary>
    /// Runs after the tip panel finishes sliding in. It scales the dialog in and allows closing
    /// only when that finishes.
    /// </summary>
    private void OnDesignStagePopupShowed () {
        soundManager.PlaySound(CustomSoundMapping.Map.OpenNextButton, SoundLayer.Main);
        LeanTween.scale(this.dialogUIParent, Vector3.one, 0.3f).setOnComplete(this.onDialogUIParentShow);
    }

    private void onDialogUIParentShow () {
        this.canClose = true;
    }

    /// <summary>
    /// Routes named button presses from the shared signal. Names this view does not handle are
    /// ignored.
    /// </summary>
    private void ProcessNameButtonClicks (string pName) {
        switch (pName) {
            case "VotingPlayButton":
                this.EnableTeachTip(false);
                this.previewVideoImage.transform.parent.localScale = Vector3.zero;
                break;
            case "VotingClosePopup":
                this.GetComponent<AppModalView>().Close();
                // Reports that voting finished after the modal is closed, using the same signal
                // this view listens on.
                TallenorSignals.tallenorUIButtonNameSignal.Dispatch("VotingFinishedToScore");
                break;
            case "DesignStagePopupClose":
                // Closing is ignored until the dialog has fully appeared.
                if (this.canClose) {
                    base.StartCoroutine(this.CloseDesignStagePopup());
                }
                break;
            case "ShowConfirmOk":
                this.DisappearPopupView();
                break;
            case "FinalScoreSpecialOffer":
                break;
        }
    }


    /// <summary>
    /// Set by the first close so repeated presses don't start the exit animation twice.
    /// </summary>
    private bool isClose;
    private IEnumerator CloseDesignStagePopup () {
        if (this.isClose) {
            yield break;
        }
        this.isClose = true;
        LeanTween.scale(this.dialogUIParent, Vector3.zero, 0.3f);
        yield return new WaitForSeconds(0.3f);
        // After the dialog has shrunk, the tip panel slides to local x 980 and the modal closes
        // when that move completes.
        LeanTween.moveLocalX(this.designStageTipUI, 980f, 0.3f).setOnComplete(this.GetComponent<AppModalView>().Close);
 
    }


    /// <summary>
    /// The shield and hand appear only when enabling and ShowVideoTotalNum is exactly 1. Every
    /// other case hides both.
    /// </summary>
    private void EnableTeachTip (bool pEnable) {
        if (this.recordStateModel.ShowVideoTotalNum != 1 || !pEnable) {
            this.tipShieldParent.transform.localScale = Vector3.zero;
            this.tipHandEffect.SetActive(false);
            return;
        }
        this.tipShieldParent.transform.localScale = Vector3.one;
        this.tipHandEffect.SetActive(true);
    }

    
    /// <summary>
    /// Each time hint 10 finishes, this schedules one more showing of it after unhandleTime. The
    /// coroutine is kept so OnUnRegister can stop it.
    /// </summary>
    private void onHandTipFinishedEvent (int pIndex) {
        if (pIndex != 10) {
            return;
        }
        this.showTipCoro = StartCoroutine( this.ShowTipAfterUnhandleTime());
    }

    /// <summary>
    /// Polls every frame until unhandleTime has passed, then dispatches the hint once toward
    /// tipTargetTrans. Setting handledTool ends the loop.
    /// </summary>
    private IEnumerator ShowTipAfterUnhandleTime () {
        float pTimeCount = Time.time + unhandleTime;
        this.handledTool = false;
        bool pWork = false;
        while (!this.handledTool) {
            if (pTimeCount < Time.time && !pWork) {
                this.gameData.showFeedTipHandSignal.Dispatch(10, false, new Vector3[] {this.tipTargetTrans.position, this.tipTargetTrans.position});
                this.handledTool = true;
                pWork = true;
            }
            yield return new WaitForEndOfFrame();
        }
    }

    #endregion

    private static Dictionary<string, int> bmi;

    /// <summary>
    /// Shows the judge's single story line with buttons and tip enabled, and finishes only when the
    /// dialog manager's coroutine does.
    /// </summary>
    private IEnumerator Story4 () {
        TallenorStoryDialogDataModel tJudge = TallenorStoryDialogDB.JudgeData(StoryPerfabType.Right, new string[] {
            "txt_story_4_1_Judge",
        });
        tJudge.buttonEnable = true;
        tJudge.tipEnable = true;
        yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(tJudge, null));
    }
}
