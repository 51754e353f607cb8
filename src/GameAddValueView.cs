/*
 * Animates a scene's progress bar toward the value stored in gameData, one queued increment at a
 * time. Each GoldMoveFinishSignal replays the star animation and appends its amount to ScoreList,
 * and only the first one starts the addStatuesValue coroutine. The coroutine adds each increment
 * to gameData at once, then fills the bar one unit per 0.03 s from the old value and clamps at
 * maxValue. After each increment it broadcasts the new value. When the scene reaches exactly 100
 * it requests the gift, counts the completion and fires GiftGoldMoveFinishSignal. The isAddValue
 * flag keeps a single coroutine draining the queue.
 */
using UnityEngine;
using System.Collections;
using strange.extensions.mediation.impl;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections.Generic;
using TabTale;

/// <summary>
/// 进度条管理
/// </summary>
public class GameAddValueView : GameView ,IDragHandler
{

    public Animation starAnima;//+50动画↑
    public Image BarImage;//进度条图片
    public GameSceneID sceneId;//场景ID
    /// <summary>
    /// True while addStatuesValue is draining ScoreList, so AddValue only queues and does not start
    /// a second coroutine.
    /// </summary>
    bool isAddValue;//是否正在附文本
    /// <summary>
    /// Cap for the scene value; fill amount is value / maxValue, so 50 gives a half-filled bar.
    /// </summary>
    int maxValue = 100;//最大值
    public Text scoreText;//文本框
    /// <summary>
    /// Holds boxed ints in arrival order; the coroutine always consumes index 0.
    /// </summary>
    private ArrayList ScoreList = new ArrayList();//需要增加的数值集合（当+100时增加比较数值）
    public GameObject Effect;//完成时 的烟花效果？
    [Inject]
    public GameData gameData { get; set; }
    [Inject]
	public GoldMoveFinishSignal mGoldMoveFinishSignal{ get; set;}
	[Inject]
	public GameRequestGiftSignal gameRequestGiftSignal { get; set; }

    [Inject]
    public GameRecordStateModel gameRecordStateModel { get; set; }

    [Inject]
    public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set;}

	[Inject]
	public GamePluginManager pluginManager { get; set;}
    [Inject]
    public GameMainController mainController { get; set; }
    [Inject]
    public ProgressBarScoreSignal progressbarScore { get; set; }
	protected override void OnRegister ()
	{
		base.OnRegister ();
		// Text starts at 0/100 until the first increment; the bar fill is not reset here.
		if(scoreText != null)
		scoreText.text = "0/100";
		mGoldMoveFinishSignal.AddListener (AddValue);
	}

    /// <summary>
    /// 释放 引用
    /// </summary>
	protected override void OnUnRegister ()
	{
		// Removing the listener before nulling the fields below stops AddValue from running
		// against them.
		mGoldMoveFinishSignal.RemoveListener (AddValue);
		starAnima = null;
		BarImage = null;
		scoreText = null;
		Effect = null;
		base.OnUnRegister ();
	}



	/// <summary>
	/// 进度条拖动事件
	/// </summary>
	public void OnDrag (PointerEventData eventData)
	{


	}

	/// <summary>
	/// 进度条添加数值
	/// </summary>
	/// <param name="value">Value.</param>
	void AddValue (int value)
	{
		// Stopping before Play restarts the animation and its particles from the beginning when
		// increments arrive close together.
		if (starAnima.isPlaying)
		{
			starAnima.Stop ();
			if (starAnima.GetComponentInChildren<ParticleSystem> () != null)
			{
				starAnima.GetComponentInChildren<ParticleSystem> ().Stop ();
			}
		}
		starAnima.Play ();
		if (starAnima.GetComponentInChildren<ParticleSystem> () != null)
		{
			starAnima.GetComponentInChildren<ParticleSystem> ().Play ();
		}
        
        ScoreList.Add(value);
        if (!isAddValue)
        {
            StartCoroutine("addStatuesValue");
        }
	}


	/// <summary>
	/// 加载进度条
	/// </summary>
	IEnumerator addStatuesValue ()
	{
        isAddValue = true;
        // How much of the current increment has been animated so far; it is reset to 0 after each
        // item.
        float value = 0; 
		while (ScoreList.Count > 0)
		{
			int temp = (int)ScoreList [0];
            ScoreList.RemoveAt(0);
            // Already at the cap: snap the text and stored value to the max and end the coroutine
            // without processing the rest of the queue.
            if (gameData.GetSceneValue(sceneId) >= maxValue)
			{
                scoreText.text = maxValue.ToString() + "/" + maxValue.ToString();
                gameData.SetSceneValue(sceneId, maxValue);
                yield break;
			}
            
            // Animation starts from the value before the add, while gameData is updated at once,
            // so the stored value runs ahead of the visual bar.
            float tempImageValue = gameData.GetSceneValue(sceneId);
            gameData.AddSceneValue(sceneId, temp);

			// One unit per step; for example, +30 from 60 takes 30 steps of 0.03 s, about 0.9 s,
			// and ends at 90/100.
			float averageValue = (1.0f );
            // Also stops at maxValue, so +30 from 80 animates only up to 100.
            while (value < temp && tempImageValue < maxValue)
			{
				value += averageValue;
				tempImageValue += averageValue;
                BarImage.fillAmount = (float)tempImageValue / (float)maxValue;
                if (scoreText != null)
                {
                    scoreText.text = ((int)tempImageValue).ToString() + "/" + maxValue.ToString();
                }
				yield return new WaitForSeconds (0.03f);
			}

            // Snap the text and fill to the stored value so the bar matches gameData even when the
            // loop stopped early at the cap.
            scoreText.text = gameData.GetSceneValue(sceneId).ToString() + "/" + maxValue.ToString();
            value = 0f;
            BarImage.fillAmount = (float)gameData.GetSceneValue(sceneId) / (float)maxValue;
            
            // Clamp an overshoot such as 90 + 30 = 120 back to maxValue before reporting.
            if (gameData.GetSceneValue(sceneId) >= maxValue)
			{
                gameData.SetSceneValue(sceneId, maxValue); 

                scoreText.text = maxValue.ToString() + "/" + maxValue.ToString();
                if (Effect != null)
				{
					Effect.SetActive (true);
					StartCoroutine ("CloseEffect");
				}
			}
            // Listeners receive the clamped value after every processed increment, not only on
            // completion.
            progressbarScore.Dispatch((int)gameData.GetSceneValue(sceneId));

            if (sceneId == GameSceneID.Dress && !gameData.isGuideOver(gameRecordStateModel.curGuideIndex))
            {
                pluginManager.LogEvent("First_Time_Flow_DU_Progress", "Progress", gameData.GetSceneValue(sceneId).ToString());
            }

            // Completion actions run only when the stored value equals exactly 100 after clamping;
            // this compares against a literal 100, not maxValue.
            if (gameData.GetSceneValue(sceneId).Equals(100f))
            {
                if (sceneId == GameSceneID.Gym)
                {
                    mainController.SetGymAchievements(1);
                }

                gameRequestGiftSignal.Dispatch(sceneId);
                gameRecordStateModel.AddSceneComplteCount(sceneId);
                giftGoldMoveFinishSignal.Dispatch();

                if (sceneId == GameSceneID.Dress && !gameData.isGuideOver(gameRecordStateModel.curGuideIndex))
                {
                    pluginManager.LogEvent("First_Time_Flow_DU_Completed");
                }

                if (gameData.isGuideOver(gameRecordStateModel.curGuideIndex))
                {
                    pluginManager.LogEvent("Scene_Completed_After_1st_Time_Flow", "scene", pluginManager.GetFlurryStringBySceneId(sceneId));
                }
            }

			// Wait one frame between queued increments.
			yield return new WaitForEndOfFrame ();
		}

		// Reached only after the queue is empty; the next AddValue then starts a fresh coroutine.
		isAddValue = false;
	}

    /// <summary>
    /// 关闭特效
    /// </summary>
    IEnumerator CloseEffect ()
	{
        // The burst effect stays visible for 2 s.
        yield return new WaitForSeconds(2f);
		Effect.SetActive (false);
	}
}
