/*
 * Shows the reward popup after a scene is finished. OnRegister adds one star to the saved record,
 * counts the scene as completed and logs an analytics count. ProcessEffect then animates the star
 * flying from the main UI's star icon into the progress bar. For scenes with a skill, a skill icon
 * also flies to its profile meter, and the meter fills by an amount that shrinks as the skill
 * level grows. The popup closes and FinishedStarCompleteSignal fires either when that animation
 * ends or earlier when endSceneSignal arrives; whichever path runs stops the other.
 */
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// 完成游戏之后的icon获得展示界面
/// </summary>
public class GameFinishedStarView : GameView
{
    #region 成员属性
    /// <summary>
    /// 星星
    /// </summary>
    private GameObject starUI = null;
    /// <summary>
    /// 主相机
    /// </summary>
    private Camera uiCamera = null;
    /// <summary>
    /// 弹出框的UI相机
    /// </summary>
    private Camera popupUICamera = null;
    /// <summary>
    /// 飞行的星星UI
    /// </summary>
    public GameObject flyStarUI = null;
    /// <summary>
    /// 进度条
    /// </summary>
    public GameObject progressBarUI = null;
    /// <summary>
    /// 过去题库的父窗体
    /// </summary>
    public GameObject profileUI = null;
    /// <summary>
    /// 倒计时
    /// </summary>
    private float timeCount = 0.0f;
    /// <summary>
    /// 记录功能的缩放信息
    /// </summary>
    private Vector3 recordScale = Vector3.zero;
    /// <summary>
    /// 脸部icon
    /// </summary>
    public GameObject[] profileIcons = null;
    /// <summary>
    /// 飞行的时候每个icon上面的圆形背景,比如说Progress_Circle_BG
    /// </summary>
    public GameObject[] profileFillUIs = null;
    /// <summary>
    /// 飞行的装饰，当前地下绿色的圈圈状的消失的效果
    /// </summary>
    public ParticleSystem[] profileParticles = null;
    /// <summary>
    /// 飞行期间变化的icon
    /// </summary>
    public GameObject[] flyIconUIs = null;
    /// <summary>
    /// 当前场景对应的飞行的icon
    /// </summary>
    private GameObject flyIconUI = null;
    /// <summary>
    /// 每个脸部icon对应的等级
    /// </summary>
    public Text[] levelTexts = null;
    /// <summary>
    /// 特殊场景的改变颜色
    /// </summary>
    public Color changeColor;
    /// <summary>
    /// 防弹屏
    /// </summary>
    public GameObject shiledImage;
    /// <summary>
    /// 当前星星的数量
    /// </summary>
    private int mCurStarNum = 0;
    /// <summary>
    /// 协程
    /// </summary>
    private Coroutine effectCoro = null;
    #endregion


    #region 服务注入
    [Inject]
    public SoundManager soundManager { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public GamePluginManager pluginManager { get; set; }

    [Inject]
    public GameMainController mainController { get; set; }
    #endregion

    #region UnityScript Methods


    protected override void OnRegister()
    {
        base.OnRegister();
        // Every fly icon is parked 1000 units up, so icons that no branch moves stay out of view.
        for (int i = 0; i < flyIconUIs.Length; i++)
        {
            flyIconUIs[i].transform.localPosition = Vector3.up * 1000;
        }
        //添加监听
        gameData.endSceneSignal.AddListener(onEndSceneEvent);

        shiledImage.SetActive(false);
        // When the UltimateDance product is owned, the saved count is set to the maximum, so the
        // bar always shows full.
        if (TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.UltimateDance))
        {
            recordStateModel.currentStar = recordStateModel.maxStar;
        }

        // The completion counter is only bumped for unlocked gameplay scenes (not the main, show
        // or cover scenes), once the guide is over, when the star count has reached a maximum of
        // at least 3 and UltimateDance is not owned. The stored total is incremented and logged
        // with the new value.
        if (!mainController.getSceneLockById(gameData.CurSceneID) && gameData.CurSceneID != GameSceneID.MainScene && gameData.CurSceneID != GameSceneID.Show && gameData.CurSceneID != GameSceneID.CoverPage && mainController.isGuideOver && recordStateModel.currentStar >= recordStateModel.maxStar && recordStateModel.maxStar >= 3 && !TallenorStoreService.Instance.IsPurchasedByProductId(GameProductId.UltimateDance))
        {
            Debug.LogError("ss\t2");
            int tSetNum = recordStateModel.GetInt("Scenes_completed_after_3stars_reached");
            tSetNum += 1;
            recordStateModel.SetData("Scenes_completed_after_3stars_reached", tSetNum);
            pluginManager.LogEvent("Scenes_completed_after_3stars_reached", "Count", tSetNum.ToString());
        }
        //获得当前星星个数
        mCurStarNum = recordStateModel.currentStar;
        Debug.LogError("mCurStarNum : " + mCurStarNum);
        //场景改变
        recordStateModel.currentStar += 1;
        // The saved count goes up without a cap here; ProcessEffect clamps the displayed count to
        // maxStar.
        recordStateModel.AddEnterSceneStarNum(gameData.CurSceneID);
        recordStateModel.AddSceneComplteCount(gameData.CurSceneID);
        gameData.AddCompleteScene(gameData.CurSceneID);

        // Earning the first star moves the guide from step 0 to step 1; later steps are left
        // alone.
        if (recordStateModel.curGuideIndex == 0 && recordStateModel.currentStar >= 1)
        {
            recordStateModel.curGuideIndex = 1;
        }
    }
    protected override void OnUnRegister()
    {
        //移除监听
        gameData.endSceneSignal.RemoveListener(onEndSceneEvent);

        base.OnUnRegister();
    }
    /// <summary>
    /// 结束游戏的时候执行的事件
    /// </summary>
    /// <param name="pSceneId"></param>
    private void onEndSceneEvent(GameSceneID pSceneId)
    {
        // The listener removes itself, so a second endSceneSignal does nothing here.
        gameData.endSceneSignal.RemoveListener(onEndSceneEvent);
        if (null != effectCoro)
        {
            StopCoroutine(effectCoro);
        }
        // Ends the popup the same way ProcessEffect does when it finishes.
        gameObject.GetComponent<AppModalView>().Close();
        TallenorSignals.FinishedStarCompleteSignal.Dispatch();
    }
    // Use this for initialization
    void Start()
    {
        //实例化当前键盘中的游戏的星星
        starUI = GameObject.Find("statesIcon");
        //获取相机
        uiCamera = starUI.GetComponentInParent<Camera>();
        //记录场景
        recordScale = starUI.transform.localScale;
        //获取弹出框相机
        popupUICamera = this.GetComponentInParent<Camera>();
        //开始生成星星的效果
        ShowStarEffect();
    }
    /// <summary>
    /// 生成星星的效果
    /// </summary>
    private void ShowStarEffect()
    {
        effectCoro = StartCoroutine(ProcessEffect());
    }
    /// <summary>
    /// 效果创建完成
    /// </summary>
    /// <returns></returns>
    private IEnumerator ProcessEffect()
    {
        //皮肤信息 过去等级和进度
        profileFillUIs[0].GetComponent<Image>().fillAmount = recordStateModel.styleProgress;
        levelTexts[0].text = "LV." + recordStateModel.styleLevel;
        //健康的信息 过去等级和进度
        profileFillUIs[1].GetComponent<Image>().fillAmount = recordStateModel.fitnessProgress;
        levelTexts[1].text = "LV." + recordStateModel.fitnessLevel;
        //跳舞的信息 过去等级和进度
        profileFillUIs[2].GetComponent<Image>().fillAmount = recordStateModel.danceProgress;
        levelTexts[2].text = "LV." + recordStateModel.danceLevel;
        //得到进度条的坐标信息
        Vector3 pOldPos = progressBarUI.transform.localPosition;
        // The bar is moved off to the left and slides in after the star has landed.
        pOldPos.x = -110;
        progressBarUI.transform.localPosition = pOldPos;
        //创建属性
        GameObject pFillUI = null;
        GameObject pEndPosUI = null;
        int pCurIndex = -1;
        Text pLevelText = null;
        float pFromValue = 0;
        float pToValue = 1;
        int pCurLevel = 1;
        bool pFlyStar = true;
        // Set to false only for scenes without a skill; it gates the icon flight and the one-time
        // skill tip.
        bool pFlyIcon = true;
        // Scenes not listed keep pCurIndex -1 and null targets, so every meter is tinted grey, and
        // fly the star with no icon.
        switch (gameData.CurSceneID)
        {
            case GameSceneID.Nail:
            case GameSceneID.Spa:
            case GameSceneID.MakeUp:
            case GameSceneID.HairSalon:
            case GameSceneID.Dress:
                //初始化皮肤相关的信息
                pEndPosUI = profileIcons[0];
                //皮肤下边变化的icon
                flyIconUI = flyIconUIs[0];
                //脸部图片右边的椭圆跳动消失
                pFillUI = profileFillUIs[0];
                //等级
                pLevelText = levelTexts[0];
                //当前的下标
                pCurIndex = 0;
                //当前等级
                pCurLevel = recordStateModel.styleLevel;
                //过去的的光谱大小
                pFromValue = recordStateModel.styleProgress;
                //获得后光谱的大小
                pToValue = pFromValue + Mathf.Clamp((0.5f - 0.05f * (recordStateModel.styleLevel - 1) * 1f), 0.15f, float.MaxValue);
                //设置等级
                recordStateModel.styleProgress = pToValue % 1;
                recordStateModel.styleLevel += Mathf.FloorToInt(pToValue);
                // Logs the new level, and the progress rounded to a percentage.
                pluginManager.LogEvent("Skills_Progress", "Style", "Level_" + recordStateModel.styleLevel + "_Skill_" + Mathf.RoundToInt(recordStateModel.styleProgress * 100));
                break;
            case GameSceneID.Clinic:
                pEndPosUI = profileIcons[1];
                flyIconUI = flyIconUIs[1];
                pFillUI = profileFillUIs[1];
                pLevelText = levelTexts[1];
                pCurIndex = 1;
                pCurLevel = recordStateModel.fitnessLevel;
                pFromValue = recordStateModel.fitnessProgress;
                pToValue = pFromValue + Mathf.Clamp((0.5f - 0.05f * (recordStateModel.fitnessLevel - 1) * 1f), 0.15f, float.MaxValue);
                recordStateModel.fitnessProgress = pToValue % 1;
                recordStateModel.fitnessLevel += Mathf.FloorToInt(pToValue);
                pluginManager.LogEvent("Skills_Progress", "Fitness", "Level_" + recordStateModel.fitnessLevel + "_Skill_" + Mathf.RoundToInt(recordStateModel.fitnessProgress * 100));
                break;
            case GameSceneID.Gym:
                pEndPosUI = profileIcons[1];
                flyIconUI = flyIconUIs[1];
                pFillUI = profileFillUIs[1];
                pLevelText = levelTexts[1];
                pCurIndex = 1;
                pCurLevel = recordStateModel.fitnessLevel;
                pFromValue = recordStateModel.fitnessProgress;
                //用于判定GYM难度系数
                float pDiffFactor = gameData.GymCrtGrade == GYMGrade.Hard ? 1.75f : (gameData.GymCrtGrade == GYMGrade.Normal ? 1.50f : 1f);
                // The difficulty factor scales the gain after the 0.15 floor. At level 1 on Hard
                // the gain is 0.5 × 1.75 = 0.875. With stored progress below 1, one finish adds at
                // most one level.
                pToValue = pFromValue + Mathf.Clamp((0.5f - 0.05f * (recordStateModel.fitnessLevel - 1)), 0.15f, float.MaxValue) * pDiffFactor;
                recordStateModel.fitnessProgress = pToValue % 1;
                recordStateModel.fitnessLevel += Mathf.FloorToInt(pToValue);
                pluginManager.LogEvent("Skills_Progress", "Fitness", "Level_" + recordStateModel.fitnessLevel + "_Skill_" + Mathf.RoundToInt(recordStateModel.fitnessProgress * 100));
                break;
            case GameSceneID.Dance:
                pEndPosUI = profileIcons[2];
                flyIconUI = flyIconUIs[2];
                pFillUI = profileFillUIs[2];
                pLevelText = levelTexts[2];
                pCurIndex = 2;
                pCurLevel = recordStateModel.danceLevel;
                pFromValue = recordStateModel.danceProgress;
                pToValue = pFromValue + Mathf.Clamp((0.5f - 0.05f * (recordStateModel.danceLevel - 1) * 1f), 0.15f, float.MaxValue);
                recordStateModel.danceProgress = pToValue % 1;
                recordStateModel.danceLevel += Mathf.FloorToInt(pToValue);
                pluginManager.LogEvent("Skills_Progress", "Dance", "Level_" + recordStateModel.danceLevel + "_Skill_" + Mathf.RoundToInt(recordStateModel.danceProgress * 100));
                break;
            default:
                pFlyIcon = false;
                break;
        }
        //当前场景的UI设置
        for (int i = 0; i < 3; i++)
        {
            // Each meter other than the current scene's is tinted with changeColor: its
            // background, fill, icon image and level text. With pCurIndex at -1, all three meters
            // are tinted.
            if (pCurIndex != i)
            {
                Image pChildImage = profileFillUIs[i].transform.parent.GetComponent<Image>();
                pChildImage.color = changeColor;
                pChildImage = profileFillUIs[i].GetComponent<Image>();
                pChildImage.color = changeColor;
                pChildImage = profileIcons[i].GetComponentInChildren<Image>();
                pChildImage.color = changeColor;

                levelTexts[i].color = changeColor;
            }
        }
        //创建一些必须的东西
        if (pFlyStar)
        {
            pOldPos = profileUI.transform.localPosition;
            // The profile panel starts off screen and slides to x 0 after the star reaches the
            // bar.
            pOldPos.x = -400;
            profileUI.transform.localPosition = pOldPos;
            // With UltimateDance or a full bar, the clamp keeps the count from passing maxStar.
            mCurStarNum = Mathf.Clamp(mCurStarNum, 0, recordStateModel.maxStar);
            ProgressBarControl pBarContrl = progressBarUI.GetComponent<ProgressBarControl>();
            pBarContrl.updateStatus(mCurStarNum, recordStateModel.maxStar);

            starUI.transform.localScale = recordScale;

            // 获得开始的位置
            Vector3 pStartPos = uiCamera.WorldToScreenPoint(starUI.transform.position);
            pStartPos = popupUICamera.ScreenToWorldPoint(pStartPos);


            flyStarUI.transform.position = pStartPos;
            if (pFlyIcon)
            {
                flyIconUI.transform.position = pStartPos;
            }

            //星星飞行的时候闪烁的点
            Transform pShineParticleTrans = flyStarUI.transform.FindChild("Particle System - Star");
            // The sparkle child is optional; if it is missing, its effect and its sound are
            // skipped.
            var pShineParticle = pShineParticleTrans == null ? null : pShineParticleTrans.GetComponent<ParticleSystem>();
            if (pShineParticle != null)
            {
                pShineParticle.Play();
                soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
            }
            //关闭星星飞行过程的圈圈动画
            Transform pLightTrans = flyStarUI.transform.FindChild("GiftLighting");
            // The glow starts invisible and grows to full size 0.1 seconds into the fall.
            pLightTrans.localScale = Vector3.zero;
            //关闭皮肤icon飞行过程中的小圈圈动画
            Transform pIconLightTrans = pFlyIcon ? flyIconUI.transform.FindChild("GiftLighting") : null;
            //得到方向
            float pDir = flyStarUI.transform.localPosition.x > -100 ? 1 : -1;

            float pFallTime = 1f;
            if (pFlyIcon)
            {
                pIconLightTrans.localScale = Vector3.zero;
                //icon 先落下
                LeanTween.moveLocalY(flyIconUI, -28, pFallTime).setEase(LeanTweenType.easeOutBounce);
                LeanTween.moveLocalX(flyIconUI, 100, pFallTime);
            }

            //星星按方向旋转
            LeanTween.rotateAroundLocal(flyStarUI.transform.FindChild("Image_Star").GetComponent<RectTransform>(), Vector3.forward, 144 * pDir, pFallTime);
            // The star bounces down to local (-30, 0) over one second. onStarFallUpdate plays the
            // landing sound on each update while the star is at or below y 5.
            LeanTween.moveLocalY(flyStarUI, 0, pFallTime).setEase(LeanTweenType.easeOutBounce).setOnUpdate(onStarFallUpdate);
            LeanTween.moveLocalX(flyStarUI, -30, pFallTime);
            //缩放到一定的程度
            LeanTween.scale(flyStarUI, Vector3.one * 1.5f, pFallTime * 0.66f);
            //添加落地闪亮的效果

            float pShowLightTime = 0.1f;
            yield return new WaitForSeconds(pShowLightTime);
            LeanTween.scale(pLightTrans.gameObject, Vector3.one, 0.3f);
            if (pFlyIcon)
            {
                LeanTween.scale(pIconLightTrans.gameObject, Vector3.one, 0.3f);
            }
            // Waits 1 − 0.1 − 0.2 = 0.7 seconds, so the bar starts sliding in 0.2 seconds before
            // the fall ends.
            yield return new WaitForSeconds(pFallTime - pShowLightTime - 0.2f);

            //进度条出现
            LeanTween.moveLocalX(progressBarUI, 126.7324f, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.35f);
            if (pShineParticle != null)
            {
                pShineParticle.Play();
            }
            yield return new WaitForSeconds(0.01f);
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main, false);
            float pFlyTime = 0.65f;

            LeanTween.scale(pLightTrans.gameObject, Vector3.zero, pFlyTime * 0.8f);
            LeanTween.rotateAroundLocal(flyStarUI.transform.FindChild("Image_Star").GetComponent<RectTransform>(), Vector3.forward, 144, pFlyTime);
            //缩放到0.5
            LeanTween.scale(flyStarUI, Vector3.one * 0.5f, pFlyTime);
            //得到终点
            Vector3 pFirstPos = flyStarUI.transform.position;
            // The target is the bar's "star" child. Its world position is read only after the bar
            // has finished sliding in.
            Vector3 pEndPos = progressBarUI.transform.FindChild("star").position;
            //得到角度的offset
            float pFactor = (pEndPos.y - pFirstPos.y) / (pEndPos.x - pFirstPos.x);
            List<Vector3> pPath = new List<Vector3>();
            pPath.Add(pFirstPos);
            // The first and last points are each added twice, because LeanTween's spline uses its
            // end points as control points and runs between the second and the second-last.
            pPath.Add(pFirstPos);
            //得到角度的变化
            float pX = pFirstPos.x + (pEndPos.x - pFirstPos.x) * 0.33f;
            // Both middle points are pushed against the vertical direction of travel, by 40% and
            // then 30% of it, so the path dips before rising. From (0,0) to (3,2) the middle
            // points are (0.99,-0.8) and (1.98,-0.6).
            float pY = pFirstPos.y - (pEndPos.y - pFirstPos.y) * 0.40f;
            Vector3 pTempPos = new Vector3(pX, pY, pFirstPos.z);
            pPath.Add(pTempPos);

            pX = pFirstPos.x + (pEndPos.x - pFirstPos.x) * 0.66f;
            pY = pFirstPos.y - (pEndPos.y - pFirstPos.y) * 0.30f;
            pTempPos = new Vector3(pX, pY, pFirstPos.z);

            pPath.Add(pTempPos);
            pPath.Add(pEndPos);
            pPath.Add(pEndPos);
            LeanTween.moveSpline(flyStarUI, pPath.ToArray(), pFlyTime);
            yield return new WaitForSeconds(pFlyTime);
            flyStarUI.SetActive(false);
            // The star is hidden, and the bar gains one star capped at maxStar. From 2 of 3 the
            // bar shows 3; from a full bar it stays full.
            mCurStarNum = Mathf.Clamp(mCurStarNum + 1, 0, recordStateModel.maxStar);
            pBarContrl = progressBarUI.GetComponent<ProgressBarControl>();
            pBarContrl.updateStatus(mCurStarNum, recordStateModel.maxStar);

            //添加移动到terminaor的那个闪烁光
            ParticleSystem pParticle = progressBarUI.GetComponentInChildren<ParticleSystem>();
            pParticle.Play();
            //添加终点的那个发亮的东西
            Animation pBarStarAnim = progressBarUI.GetComponentInChildren<Animation>();
            pBarStarAnim.Play();
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
            yield return new WaitForSeconds(0.3f);
            LeanTween.moveLocalX(profileUI, 0, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.35f);
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main, false);
            // pEndPosUI is only set for scenes with a skill, so for other scenes the icon flight
            // and the landing burst are skipped.
            if (pEndPosUI != null)
            {
                profileParticles[0].transform.position = flyIconUI.transform.position;
                profileParticles[0].Play();
                LeanTween.move(profileParticles[0].gameObject, pEndPosUI.transform.position, pFlyTime);
                // The icon's glow shrinks to nothing in 80% of the flight time.
                LeanTween.scale(pIconLightTrans.gameObject, Vector3.zero, pFlyTime * 0.8f);
                LeanTween.move(flyIconUI, pEndPosUI.transform.position, pFlyTime);
                LeanTween.scale(flyIconUI, Vector3.one * 0.55f, pFlyTime);
            }
            yield return new WaitForSeconds(pFlyTime);
            if (pFlyIcon)
            {
                flyIconUI.SetActive(false);
            }
            // Stopped even when it was never played.
            profileParticles[0].Stop();
            if (pEndPosUI != null)
            {
                profileParticles[1].transform.position = pEndPosUI.transform.position;
                profileParticles[1].Play();
                Animation pAnim = pEndPosUI.GetComponent<Animation>();
                if (pAnim != null)
                {
                    pAnim.Play();
                }
                soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
            }
            yield return new WaitForSeconds(0.4f);
            if (pFillUI != null)
            {
                Image pFillImage = pFillUI.GetComponent<Image>();
                // Tweens from the old progress to the unwrapped new value over 0.6 seconds. The
                // fill shows only the fraction, and the text adds the whole part to the old level.
                // From 0.8 to 1.2 at level 3, the value 1.05 shows a fill of 0.05 and the text
                // "LV.4".
                LeanTween.value(gameObject, pFromValue, pToValue, 0.6f).setOnUpdate((float f) =>
                {
                    pFillImage.fillAmount = f % 1;
                    // pCurLevel was read before the switch raised the saved level, so the text
                    // counts up from the old level.
                    int o = pCurLevel + Mathf.FloorToInt(f);
                    if (pLevelText != null)
                    {
                        pLevelText.text = "LV." + o;
                    }
                });
                yield return new WaitForSeconds(0.7f);
            }
            //技能提示对话框，只显示一次
            if (pFlyIcon && gameData.isGuideOver(recordStateModel.curGuideIndex) && !recordStateModel.HasKey("SkillTipDialogKey"))
            {
                recordStateModel.SetData("SkillTipDialogKey", 1);
                // The pointer hand is placed to the right of the meter that just filled.
                Vector3 pWorldPos = pFillUI.transform.TransformPoint(pFillUI.transform.localPosition + Vector3.right * 50);
                gameData.showFeedTipHandSignal.Dispatch(100, false, new Vector3[] { pWorldPos, pWorldPos });

                TallenorStoryDialogDataModel tCaptain = TallenorStoryDialogDB.CaptainData(StoryPerfabType.Right, new string[] { "txt_tutorial_17_1_Kim" });
                // The popup waits for the dialog coroutine to finish before hiding the hand and
                // sliding out.
                yield return StartCoroutine(TallenorStoryDialogManager.Instance.ShowDialog(tCaptain, null));

                gameData.hideFeedTipHandSignal.Dispatch(100);
            }
            // The profile panel and the bar slide back to their off-screen positions before the
            // popup closes.
            LeanTween.moveLocalX(profileUI, -400, 0.3f).setEase(LeanTweenType.easeInBack);
            LeanTween.moveLocalX(progressBarUI, -110, 0.3f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.3f);
        }
        else if (!pFlyStar && pFlyIcon)
        {
            pOldPos = profileUI.transform.localPosition;
            pOldPos.x = -400;
            profileUI.transform.localPosition = pOldPos;
            starUI.transform.localScale = Vector3.zero;
            Vector3 pStartPos = uiCamera.WorldToScreenPoint(starUI.transform.position);
            pStartPos = popupUICamera.ScreenToWorldPoint(pStartPos);
            flyStarUI.SetActive(false);
            flyIconUI.transform.position = pStartPos;
            Transform pIconLightTrans = flyIconUI.transform.FindChild("GiftLighting");
            pIconLightTrans.localScale = Vector3.zero;
            float pFallTime = 1f;
            LeanTween.moveLocalY(flyIconUI, -28, pFallTime).setEase(LeanTweenType.easeOutBounce).setOnUpdate(onIconFallUpdate);
            LeanTween.moveLocalX(flyIconUI, 100, pFallTime);
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
            float pShowLightTime = 0.1f;
            yield return new WaitForSeconds(pShowLightTime);
            LeanTween.scale(pIconLightTrans.gameObject, Vector3.one, 0.3f);

            yield return new WaitForSeconds(pFallTime - pShowLightTime - 0.2f + 0.01f);

            float pFlyTime = 0.65f;
            LeanTween.moveLocalX(profileUI, 0, 0.3f).setEase(LeanTweenType.easeOutBack);
            yield return new WaitForSeconds(0.35f);
            soundManager.PlaySound(CustomSoundMapping.Map.GoldFly, SoundLayer.Main, false);
            if (pEndPosUI != null)
            {
                profileParticles[0].transform.position = flyIconUI.transform.position;
                profileParticles[0].Play();
                LeanTween.move(profileParticles[0].gameObject, pEndPosUI.transform.position, pFlyTime);
                LeanTween.scale(pIconLightTrans.gameObject, Vector3.zero, pFlyTime * 0.8f);
                LeanTween.move(flyIconUI, pEndPosUI.transform.position, pFlyTime);
                LeanTween.scale(flyIconUI, Vector3.one * 0.55f, pFlyTime);
            }
            yield return new WaitForSeconds(pFlyTime);
            flyIconUI.SetActive(false);
            profileParticles[0].Stop();
            if (pEndPosUI != null)
            {
                profileParticles[1].transform.position = pEndPosUI.transform.position;
                profileParticles[1].Play();
                Animation pAnim = pEndPosUI.GetComponent<Animation>();
                if (pAnim != null)
                {
                    pAnim.Play();
                }
                soundManager.PlaySound(CustomSoundMapping.Map.GoldFlyToTarget, SoundLayer.Main, false);
            }
            
            yield return new WaitForSeconds(0.4f);
            if (pFillUI != null)
            {
                Image pFillImage = pFillUI.GetComponent<Image>();
                LeanTween.value(gameObject, pFromValue, pToValue, 0.6f).setOnUpdate((float f) =>
                {
                    pFillImage.fillAmount = f % 1;
                    int o = pCurLevel + Mathf.FloorToInt(f);
                    if (pLevelText != null)
                    {
                        pLevelText.text = "LV." + o;
                    }
                });
                yield return new WaitForSeconds(0.7f);
            }
            LeanTween.moveLocalX(profileUI, -400, 0.3f).setEase(LeanTweenType.easeInBack);
            yield return new WaitForSeconds(0.3f);
        }
        //播放气泡动作
        gameData.OpenBubbleAni.Dispatch();
        gameObject.GetComponent<AppModalView>().Close();
        TallenorSignals.FinishedStarCompleteSignal.Dispatch();
    }
    /// <summary>
    /// 设置删除星星的碰撞
    /// </summary>
    private void onStarClicked()
    {
        Button pButton = flyStarUI.GetComponent<Button>();
        if (pButton != null)
        {
            Destroy(pButton);
        }
        timeCount = 0;
    }
    /// <summary>
    /// 开始的时候执行的代码
    /// </summary>
    /// <param name="pValue"></param>
    private void onStarFallUpdate(float pValue)
    {
        // Above y 5 nothing plays; once the star is at or below that height, the landing sound
        // plays on every tween update.
        if (flyStarUI.transform.localPosition.y > 5)
        {
            return;
        }
        soundManager.PlaySound(CustomSoundMapping.Map.GoldDown, SoundLayer.Main, false);
    }
    /// <summary>
    /// icon开始飞行时候执行的代码
    /// </summary>
    /// <param name="pValue"></param>
    private void onIconFallUpdate(float pValue)
    {
        if (flyIconUI.transform.localPosition.y > 5)
        {
            return;
        }
        soundManager.PlaySound(CustomSoundMapping.Map.GoldDown, SoundLayer.Main, false);
    }



    #endregion
}
