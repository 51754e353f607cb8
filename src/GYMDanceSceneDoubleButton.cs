/*
 * Runs a paired rhythm button: two tappable targets joined by a flash bar, each scored on its own.
 * setButtonPosition places both targets, stretches and turns the flash between them, and sets
 * whether they can be tapped. Each press goes through Button1Down or Button2Down into
 * onButtonPress, which scores from the pressed target's background scale and starts
 * showClickEffects. That coroutine shows the rating, sends trail and burst particles toward the
 * score position and, after a second, moves the target from its pressed flag to its done flag.
 * onButtonShowEnd scores any untouched target as a miss.
 */
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class GYMDanceSceneDoubleButton : GameView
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

    private bool isClicked = false;
    private bool mIsCanClick = false;
    /// <summary>
    /// Score of the most recent press. Both targets share it, so a second press overwrites it.
    /// </summary>
    private int mOnceScore = 0;

    /// <summary>
    /// Index 0 in these arrays belongs to the first target and index 1 to the second, so each array
    /// needs both entries.
    /// </summary>
    public GameObject[] mScorePerfect;
    public GameObject[] mScoreGood;
    public GameObject[] mScoreCool;
    public GameObject[] mScoreMiss;
    public ParticleSystem[] mTralling;
    public ParticleSystem[] mBoom;
    private Vector3 mScoreWorldPos;

    /// <summary>
    /// Local width of the flash at x scale 1. The flash's x scale is set to the distance between
    /// the targets divided by this width.
    /// </summary>
    private float mFlashWidth = 479.0f;
    public GameObject mButton1Obj;
    public GameObject mButton2Obj;
    public Sprite mNotCanClickSpr;
    [SerializeField]
    private GameObject mDanceButton1;
    [SerializeField]
    private GameObject mDanceButton2;
    /// <summary>
    /// Target of the latest press. showClickEffects and showTrailingBoom read it before their first
    /// yield, so each press uses its own target even if the other target is pressed later.
    /// </summary>
    private GameObject mCurClickButton;
    [SerializeField]
    private GameObject mFlash;
    /// <summary>
    /// Background child of the pressed target; its x scale gives the score.
    /// </summary>
    private GameObject mBtnScoreObj;

    /// <summary>
    /// Pressed flags, set when a target is pressed and cleared when its effects finish a second
    /// later.
    /// </summary>
    private bool isButton1Clicked;
    private bool isButton2Clicked;
    /// <summary>
    /// Done flags. When both are set the object is destroyed.
    /// </summary>
    private bool button1Clicked = false;
    private bool button2Clicked = false;
    /// <summary>
    /// Set when the show ends after both targets are handled. From then on neither target accepts a
    /// press.
    /// </summary>
    private bool mDanceEffectOver;

    private Animation CircleAnim;
    public void SetAnimSpeed(float speed)
    {
        CircleAnim = this.gameObject.GetComponent<Animation>();
        // Sets the speed of the double-button effect clip. The Animation component is fetched on
        // each call.
        CircleAnim["GYMDance_DoubleButtonEffect"].speed = speed;
    }

    public void Init()
    {
        EventTriggerListener.Get(mButton1Obj).onDown = Button1Down;
        EventTriggerListener.Get(mButton2Obj).onDown = Button2Down;
    }

    /// <summary>
    /// Positions take x and y from the data and keep each target's own z. This must run before any
    /// press, because mIsCanClick starts false.
    /// </summary>
    public void setButtonPosition(GYMDanceTwoButtonClickData pButtonData, bool canClick, Vector3 pScoreWorldPos)
    {
        Vector3 tPos1 = new Vector3(pButtonData.Button1PosX, pButtonData.Button1PosY, mDanceButton1.transform.localPosition.z);
        mDanceButton1.transform.localPosition = tPos1;
        Vector3 tPos2 = new Vector3(pButtonData.Button2PosX, pButtonData.Button2PosY, mDanceButton2.transform.localPosition.z);
        mDanceButton2.transform.localPosition = tPos2;

        mScoreWorldPos = pScoreWorldPos;

        Vector2 tVec1 = new Vector2(mDanceButton1.transform.localPosition.x, mDanceButton1.transform.localPosition.y);
        Vector2 tVec2 = new Vector2(mDanceButton2.transform.localPosition.x, mDanceButton2.transform.localPosition.y);
        // Straight-line distance between the two targets in local units. For targets at (0,0) and
        // (300,400) it is 500.
        float tDistance = Mathf.Sqrt(Mathf.Abs(tVec1.x - tVec2.x) * Mathf.Abs(tVec1.x - tVec2.x) + Mathf.Abs(tVec1.y - tVec2.y) * Mathf.Abs(tVec1.y - tVec2.y));
        float tAngle;
        // A zero x difference would divide by zero, so a vertical pair gets 90 degrees directly.
        if (tVec2.x - tVec1.x == 0)
        {
            tAngle = 90;
        }
        else
        {
            // Converts the arctangent from radians to degrees. For (0,0) and (300,400),
            // atan(400/300) gives about 53.13 degrees.
            tAngle = 57.29578f * Mathf.Atan((tVec2.y - tVec1.y) / (tVec2.x - tVec1.x));
        }
        // The flash sits at the midpoint, which is (150,200) in the example above.
        mFlash.transform.localPosition = new Vector3((tVec1.x + tVec2.x) / 2, (tVec1.y + tVec2.y) / 2, mFlash.transform.localPosition.z);
        // Rotate turns the flash by this angle relative to its current rotation; it does not set
        // an absolute angle.
        mFlash.transform.transform.Rotate(new Vector3(0, 0, tAngle));
        // With a distance of 500 the x scale becomes 500 / 479, about 1.04, so the bar spans both
        // targets.
        mFlash.transform.localScale = new Vector3(tDistance / mFlashWidth, mFlash.transform.localScale.y, mFlash.transform.localScale.z);

        mIsCanClick = canClick;
        if (!mIsCanClick)
        {
            // Targets that can't be tapped stop catching raycasts and show the disabled sprite.
            // For them, onButtonShowEnd sends two zero scores and no miss signals.
            mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButton1Obj.GetComponent<Image>().sprite = mNotCanClickSpr;

            mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
            mButton2Obj.GetComponent<Image>().sprite = mNotCanClickSpr;
        }

    }

    private void onButtonShowEnd()
    {
        if (!mIsCanClick)
        {
            mOnceScore = 0;
            TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);
            // One zero score is sent per target.
            TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);
            Destroy(gameObject);
        }
        else
        {
            // A target counts as handled if its pressed or done flag is set. If neither target is
            // handled, both score zero, all images and the flash hide, and each miss effect plays.
            if (!(isButton1Clicked || button1Clicked) && !(isButton2Clicked || button2Clicked))
            {
                isButton1Clicked = true;
                isButton2Clicked = true;
                mOnceScore = 0;
                TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);
                TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);

                mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
                mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;

                Image[] tSprites = transform.GetComponentsInChildren<Image>();
                foreach (Image tSprite in tSprites)
                {
                    tSprite.enabled = false;
                }
                mFlash.SetActive(false);
                foreach (GameObject tTral in mScoreMiss)
                {
                    tTral.SetActive(true);
                    tTral.GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
                    // Fires once per element of mScoreMiss, so with two entries a full miss counts
                    // as two misses in GYMJumpGame.
                    TallenorSignals.GymMissSignal.Dispatch();
                }
                StartCoroutine(showMissEffect());
            }
            else if ((isButton1Clicked || button1Clicked) && !(isButton2Clicked || button2Clicked))
            {
                // Only the first target was handled, so only the second is scored zero and hidden.
                // The first target keeps its own effects.
                isButton2Clicked = true;
                mOnceScore = 0;
                TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);

                mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;

                Image[] tSprites = mDanceButton2.transform.GetComponentsInChildren<Image>();
                foreach (Image tSprite in tSprites)
                {
                    tSprite.enabled = false;
                }
                mFlash.SetActive(false);
                mScoreMiss[1].SetActive(true);
                mScoreMiss[1].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
                TallenorSignals.GymMissSignal.Dispatch();
                StartCoroutine(showMissEffect());
            }
            else if (!(isButton1Clicked || button1Clicked) && (isButton2Clicked || button2Clicked))
            {
                // Mirror case: only the second target was handled, so the first target takes the
                // miss.
                isButton1Clicked = true;
                mOnceScore = 0;
                TallenorSignals.GymShowSendScoreSignal.Dispatch(mOnceScore);

                mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;

                Image[] tSprites = mDanceButton1.transform.GetComponentsInChildren<Image>();
                foreach (Image tSprite in tSprites)
                {
                    tSprite.enabled = false;
                }
                mFlash.SetActive(false);
                mScoreMiss[0].SetActive(true);
                mScoreMiss[0].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
                TallenorSignals.GymMissSignal.Dispatch();
                StartCoroutine(showMissEffect());
            }
            else
            {
                // Both targets are handled, so no miss is scored and this flag blocks further
                // presses. showClickEffects destroys the object once both done flags are set.
                mDanceEffectOver = true;
            }
        }
    }

    IEnumerator showMissEffect()
    {
        // Destroying the object here also ends any click coroutine still running on it.
        yield return new WaitForSeconds(1.0f);
        Destroy(gameObject);
    }

    private void Button1Down(GameObject pObj)
    {
        if (!mIsCanClick)
        {
            return;
        }
        // A target that is already done, already pressed, or past the end of the show ignores the
        // press.
        if (button1Clicked)
        {
            return;
        }
        if (isButton1Clicked)
        {
            return;
        }
        if (mDanceEffectOver)
        {
            return;
        }
        // Blocks raycasts first, so repeated presses on the same target are dropped.
        mButton1Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
        isButton1Clicked = true;
        mCurClickButton = mDanceButton1;
        // The scoring child is looked up by this exact name under the pressed target.
        mBtnScoreObj = mDanceButton1.transform.FindChild("Image - Button - BG").gameObject;
        onButtonPress(pObj.transform.position);
    }

    private void Button2Down(GameObject pObj)
    {
        if (!mIsCanClick)
        {
            return;
        }
        if (button2Clicked)
        {
            return;
        }
        if (isButton2Clicked)
        {
            return;
        }
        if (mDanceEffectOver)
        {
            return;
        }
        mButton2Obj.GetComponent<CanvasGroup>().blocksRaycasts = false;
        isButton2Clicked = true;
        mCurClickButton = mDanceButton2;
        mBtnScoreObj = mDanceButton2.transform.FindChild("Image - Button - BG").gameObject;
        onButtonPress(pObj.transform.position);
    }


    private void onButtonPress(Vector3 pos)
    {
        soundManager.PlaySound(CustomSoundMapping.Map.GymButtonClick, SoundLayer.Main, false);
        // Same bands as the single button, with lower values: 1 or more gives 40, 0.7 up to 1
        // gives 45, 0.3 up to 0.7 gives 50, 0.2 up to 0.3 gives 45, 0 up to 0.2 gives 40, and
        // negative gives 0. Here exactly 0.3 falls in the top band. For example, scale 0.25 gives
        // 45.
        if (mBtnScoreObj.transform.localScale.x >= 1)
        {
            mOnceScore = 40;
        }
        else if (mBtnScoreObj.transform.localScale.x >= 0.7f)
        {
            mOnceScore = 45;
        }
        else if (mBtnScoreObj.transform.localScale.x >= 0.3f)
        {
            mOnceScore = 50;
        }
        else if (mBtnScoreObj.transform.localScale.x >= 0.2f)
        {
            mOnceScore = 45;
        }
        else if (mBtnScoreObj.transform.localScale.x >= 0)
        {
            mOnceScore = 40;
        }
        else
        {
            mOnceScore = 0;
        }
        StartCoroutine(showClickEffects(mOnceScore));
        // Dispatched at once. The matching GymShowSendScoreSignal follows 0.5 s later from
        // showTrailingBoom.
        TallenorSignals.GymClickButtonSignal.Dispatch(mOnceScore, pos);

    }

    IEnumerator showClickEffects(int pScore)
    {
        // Only the pressed target's images hide; the other target stays visible for its own press.
        // The flash hides on the first press.
        Image[] tSprites = mCurClickButton.transform.GetComponentsInChildren<Image>();
        foreach (Image tSprite in tSprites)
        {
            tSprite.enabled = false;
        }
        mFlash.SetActive(false);
        // mOnceScore is read before the first yield, so it matches this press. A score of 50 shows
        // the perfect effect.
        if (mOnceScore == 50)
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScorePerfect[0].SetActive(true);
                mScorePerfect[0].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
                TallenorSignals.GymClickPerfectSignal.Dispatch();
            }
            else
            {
                mScorePerfect[1].SetActive(true);
                mScorePerfect[1].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
                TallenorSignals.GymClickPerfectSignal.Dispatch();
            }
        }
        else if (mOnceScore == 45)
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreCool[0].SetActive(true);
                mScoreCool[0].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
            }
            else
            {
                mScoreCool[1].SetActive(true);
                mScoreCool[1].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
            }
        }
        else if (mOnceScore == 40)
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreGood[0].SetActive(true);
                mScoreGood[0].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
            }
            else
            {
                mScoreGood[1].SetActive(true);
                mScoreGood[1].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
            }
        }
        else if (mOnceScore == 0)
        {
            if (mCurClickButton == mDanceButton1)
            {
                mScoreMiss[0].SetActive(true);
                mScoreMiss[0].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
            }
            else
            {
                mScoreMiss[1].SetActive(true);
                mScoreMiss[1].GetComponent<Animation>().Play("GYMDance_UI_Cool_Effect");
            }
        }
        ParticleSystem[] tParticles = mCurClickButton.transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem tParticle in tParticles)
        {
            // The trail and burst particles of both targets are skipped here, because
            // showTrailingBoom plays them.
            if (tParticle != mTralling[0] && tParticle != mBoom[0] && tParticle != mTralling[1] && tParticle != mBoom[1])
            {
                tParticle.Play();
            }
        }
        StartCoroutine(showTrailingBoom(pScore));
        yield return new WaitForSeconds(1.0f);
        // By now mCurClickButton may point to the other target if that one was pressed during the
        // wait. If both pressed flags are set, the target that isn't current, which is the earlier
        // press, is moved to done. Example: target 1 is pressed at 0 s and target 2 at 0.3 s. At 1
        // s the current target is 2, so target 1 becomes done; at 1.3 s only target 2 is still
        // pressed, so the else branch moves it.
        if (isButton1Clicked && isButton2Clicked)
        {
            if (mCurClickButton == mDanceButton1)
            {
                isButton2Clicked = false;
                button2Clicked = true;
            }
            else
            {
                isButton1Clicked = false;
                button1Clicked = true;
            }
        }
        else
        {
            if (mCurClickButton == mDanceButton1)
            {
                isButton1Clicked = false;
                button1Clicked = true;
            }
            else
            {
                isButton2Clicked = false;
                button2Clicked = true;
            }
        }
        // The object is destroyed only when both targets are done.
        if (button1Clicked && button2Clicked)
        {
            Destroy(gameObject);
        }
    }

    //拖尾动画和爆炸特效
    IEnumerator showTrailingBoom(int pScore)
    {
        // The branch is chosen before the first yield, so a later press cannot redirect these
        // particles.
        if (mCurClickButton == mDanceButton1)
        {
            // tralling
            mTralling[0].Play(); LeanTween.move(mTralling[0].gameObject, mScoreWorldPos, 0.5f);
            LeanTween.move(mBoom[0].gameObject, mScoreWorldPos, 0.5f);
            yield return new WaitForSeconds(0.5f);
            mTralling[0].Stop();

            mBoom[0].Play();
            TallenorSignals.GymShowSendScoreSignal.Dispatch(pScore);
        }
        else
        {
            // tralling
            mTralling[1].Play();
            LeanTween.move(mTralling[1].gameObject, mScoreWorldPos, 0.5f);

            LeanTween.move(mBoom[1].gameObject, mScoreWorldPos, 0.5f);

            yield return new WaitForSeconds(0.5f);
            mTralling[1].Stop();
            mBoom[1].Play();
            TallenorSignals.GymShowSendScoreSignal.Dispatch(pScore);
        }
    }
}
