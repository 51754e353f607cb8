/*
 * Runs one tappable rhythm button in the gym dance scene. SetButtonPosition places the button and
 * decides whether it can be tapped. A tap reads the current scale of the background child to pick
 * a score, dispatches that score with GymClickButtonSignal and shows the matching rating effect.
 * It also sends trail and burst particles toward the score position, after which
 * GymShowSendScoreSignal is dispatched. If the show ends with no tap, onButtonShowEnd scores zero,
 * fires the miss signal and destroys the object after the miss effect.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GYMDanceSceneButton : GameView
{
    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    protected override void Start()
    {
        base.Start();
        Init();
    }

    protected override void OnRegister()
    {
        base.OnRegister();
    }
    protected override void OnUnRegister()
    {
        base.OnUnRegister();
    }

    /// <summary>
    /// Set once a tap or a miss has been handled, so ButtonDown and onButtonShowEnd score the
    /// button at most once.
    /// </summary>
    private bool isClicked = false;
    private bool mIsCanClick = false;
    private int mOnceScore = 0;

    public GameObject mScorePerfect;
    public GameObject mScoreGood;
    public GameObject mScoreCool;
    public GameObject mScoreMiss;

    public GameObject mButtonObj;
    public Sprite mNotCanClickSpr;

    public ParticleSystem mTralling;
    public ParticleSystem mBoom;
    /// <summary>
    /// World position that the trail and burst particles fly to after a tap.
    /// </summary>
    private Vector3 mScoreWorldPos;

    private Animation CircleAnim;

    public void Init()
    {
        // Start calls this, so taps are only received after Start has run.
        EventTriggerListener.Get(mButtonObj).onDown = ButtonDown;
    }

    public void SetAnimSpeed(float speed)
    {
        CircleAnim = this.gameObject.GetComponent<Animation>();
        // Sets the playback speed of the button's effect clip. The Animation component is fetched
        // again on each call.
        CircleAnim["GYMDance_ButtonEffect"].speed = speed;
    }

    /// <summary>
    /// Only x and y come from the data; z keeps the current local z. This must run before any tap,
    /// because it sets mIsCanClick, which starts false and otherwise makes ButtonDown ignore taps.
    /// </summary>
    public void SetButtonPosition(GYMDanceOneButtonClickData pButtonData, bool canClick, Vector3 pScoreWorldPos)
    {
        Vector3 tion = new Vector3(pButtonData.ButtonPosX, pButtonData.ButtonPosY, transform.localPosition.z);
        transform.localPosition = tion;

        mScoreWorldPos = pScoreWorldPos;
        mIsCanClick = canClick;
        if (!mIsCanClick)
        {
            // A button that can't be tapped stops catching raycasts and shows the disabled sprite.
            // For such a button, onButtonShowEnd sends a zero score without a miss signal.
            mButtonObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButtonObj.GetComponent<Image>().sprite = mNotCanClickSpr;
        }
    }

    private void onButtonShowEnd()
    {
        if (!mIsCanClick)
        {
            mOnceScore = 0;
            TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);
            Destroy(gameObject);
        }
        else
        {
            if (!isClicked)
            {
                isClicked = true;
                mOnceScore = 0;
                TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);
                mButtonObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                StartCoroutine(ShowMissEffect());
                TallenorSignals.GymMissSignal.Dispatch();

            }
        }
    }

    IEnumerator ShowMissEffect()
    {
        Image[] tSprites = transform.GetComponentsInChildren<Image>();
        foreach (Image tSprite in tSprites)
        {
            tSprite.enabled = false;
        }
        mScoreMiss.SetActive(true);
        mScoreMiss.GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
        yield return new WaitForSeconds(1.0f);
        Destroy(gameObject);
    }

    private void ButtonDown(GameObject pObj)
    {
        if (!mIsCanClick)
        {
            return;
        }
        if (pObj != mButtonObj)
        {
            return;
        }
        if (isClicked)
        {
            return;
        }

        soundManager.PlaySound(CustomSoundMapping.Map.GymButtonClick, SoundLayer.Main, false);
        // Blocks raycasts at once, so a second press cannot score the button again.
        mButtonObj.GetComponent<CanvasGroup>().blocksRaycasts = false;
        GameObject tButtonBG = transform.FindChild("Image - Button - BG").gameObject;
        RectTransform tTransRect = tButtonBG.GetComponent<RectTransform>();

        // Scores by the background's x scale: 1 or more gives 60, 0.7 up to 1 gives 70, above 0.3
        // gives 80, 0.2 up to 0.3 gives 70, 0 up to 0.2 gives 60, and negative gives 0. For
        // example, a tap at scale 0.5 gives 80, which ShowClickEffects shows as perfect.
        if (tTransRect.localScale.x >= 1)
        {
            mOnceScore = 60;
        }
        else
        {
            if (tTransRect.localScale.x >= 0.7f)
            {
                mOnceScore = 70;
            }
            else
            {
                if (tTransRect.localScale.x > 0.3f)
                {
                    mOnceScore = 80;
                }
                else
                {
                    if (tTransRect.localScale.x >= 0.2f)
                    {
                        mOnceScore = 70;
                    }
                    else
                    {
                        if (tTransRect.localScale.x >= 0)
                        {
                            mOnceScore = 60;
                        }
                        else
                        {
                            mOnceScore = 0;
                        }
                    }
                }
            }
        }
        StartCoroutine(ShowClickEffects());
        // The score is dispatched at once with the tap position. GymShowSendScoreSignal for the
        // same score follows 0.5 s later from showTrailingBoom.
        TallenorSignals.GymClickButtonSignal.Dispatch(mOnceScore, pObj.transform.position);
    }

    IEnumerator ShowClickEffects()
    {
        isClicked = true;
        Image[] tSprites = transform.GetComponentsInChildren<Image>();
        foreach (Image tSprite in tSprites)
        {
            tSprite.enabled = false;
        }

        if (mOnceScore == 80)
        {
            mScorePerfect.SetActive(true);
            mScorePerfect.GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
            TallenorSignals.GymClickPerfectSignal.Dispatch();
        }
        else if (mOnceScore == 70)
        {
            mScoreCool.SetActive(true);
            mScoreCool.GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
        }
        else if (mOnceScore == 60)
        {
            mScoreGood.SetActive(true);
            mScoreGood.GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
        }
        else
        {
            mScoreMiss.SetActive(true);
            mScoreMiss.GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
        }

        ParticleSystem[] tParticles = GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem tParticle in tParticles)
        {
            // The trail and burst particles are skipped here, because showTrailingBoom plays them
            // after moving them.
            if (tParticle != mTralling && tParticle != mBoom)
            {
                tParticle.Play();
            }
        }
        StartCoroutine(showTrailingBoom());
        // The one-second wait outlasts the 0.5 s in showTrailingBoom, so the score signal is sent
        // before the object is destroyed.
        yield return new WaitForSeconds(1.0f);
        isClicked = false;
        Destroy(gameObject);
    }

    //拖尾动画和爆炸特效
    IEnumerator showTrailingBoom()
    {
        // tralling 
        mTralling.Play();
        LeanTween.move(mTralling.gameObject, mScoreWorldPos, 0.5f);

        LeanTween.move(mBoom.gameObject, mScoreWorldPos, 0.5f);
        yield return new WaitForSeconds(0.5f);
        mTralling.Stop();

        mBoom.Play();
        TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);
    }
}
