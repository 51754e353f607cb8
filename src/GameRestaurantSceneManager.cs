/*
 * Runs the restaurant scene, where a signalled food id makes the dressed character play that
 * food's eating or drinking animation, along with the item's prop animation, an optional fork clip
 * and a sound. When that animation ends, the item is marked done and stars are requested. A random
 * "look" idle coroutine runs between feedings. Feeding, gift requests and unregistering stop it,
 * and the end of a feeding restarts it. isPlaying blocks overlapping feedings, and
 * IsRestaurantCanDragSignal tells listeners when dragging is allowed. The coroutines share the
 * animator, the animatorInfo field and the bool flags, so their order of SetBool calls decides
 * which animator state is entered. Update plays a sound tied to each animator clip as that clip
 * starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices.ComTypes;
using UnityEngine;
using UnityEngine.UI;
using TabTale;
using strange.extensions.signal.impl;

/// <summary>
/// 是否能拖拽到食物上的信号
/// </summary>
public class IsRestaurantCanDragSignal : Signal<bool>
{
}


/// <summary>
/// Scene view that turns feeding signals into character animations, audio and star rewards, and
/// keeps the idle animation running between them.
/// </summary>
public class GameRestaurantSceneManager : GameView
{
    /// <summary>
    /// Supplies the character, its root transform and the cloth-ready state used by InitCharacter.
    /// </summary>
    [Inject]
    public GamePlayerDressController dressController { get; set; }

    /// <summary>
    /// Carries the food id that starts PlayAni.
    /// </summary>
    [Inject]
    public RestaurantPlayAniSignal mRestaurantPlayAniSignal { get; set; }

    /// <summary>
    /// Sent false when a feeding starts and true once its animation has finished.
    /// </summary>
    [Inject]
    public IsRestaurantCanDragSignal mIsCanDragSignal { get; set; }

    /// <summary>
    /// One animation per food, reached by (int)itemid - 1. Ids are therefore 1-based, and the array
    /// needs an entry for each of them.
    /// </summary>
    public Animation[] itemAnims;
    /// <summary>
    /// Plays the named cake or salad fork clip during those two feedings.
    /// </summary>
    public Animation forkAnims;
    // 是否能接受新事件
    private bool isPlaying = false;
    //目前已拥有的食物
    private int itemCompleteCount = 0;

    #region 数据部分
    private string cake_frok_AnimaName = "prop_cake_chazi";
    private string salad_frok_AnimaName = "prop_salad_chazi";
    private string starPerfabName = "UIPrefabs/Gold";

    //生成星星的物品id和需要的数量
    private Dictionary<GameRestaurantItemId, int> GameGenerateItemCount = new Dictionary<GameRestaurantItemId, int>();
    private Dictionary<GameRestaurantItemId, int> GameGenerateItemValue = new Dictionary<GameRestaurantItemId, int>();
    //记录道具成功吃完饮用
    public Dictionary<GameRestaurantItemId, bool> ItemCompleteState = new Dictionary<GameRestaurantItemId, bool>();
    private int restaurantValue = 0;
    private GameSceneID mCurSceneId = GameSceneID.Restaurant;

    /// <summary>
    /// Star amounts picked in PlayAniFinish by the restaurant completion count: 1 gives 35, 2 gives
    /// 25, 3 gives 20, and any other count gives 18.
    /// </summary>
    private int[] starVale = new int[] { 35, 25, 20, 18 };
    private int maxValue = 100;
    /// <summary>
    /// Animator bool that enters the idle look state.
    /// </summary>
    private string lookStateName = "IsLook";
    /// <summary>
    /// Full-path state name, matched with AnimatorStateInfo.IsName.
    /// </summary>
    private string lookAnimName = "Base Layer.look";
    /// <summary>
    /// Animator bool that keeps the character in its play pose. It is cleared while looking or
    /// after a feeding, and set again afterwards.
    /// </summary>
    private string playAnimStateName = "IsPlayAni";
    /// <summary>
    /// Shared by PlayCharaterAni, PlayIdleAnima, StopAni and StopPlayIdleAnima, so it holds
    /// whichever state one of them sampled last.
    /// </summary>
    private AnimatorStateInfo animatorInfo;

    /// <summary>
    /// Food id to full-path animator state name, used to detect when the eating animation is
    /// entered and left.
    /// </summary>
    private Dictionary<GameRestaurantItemId, string> mCharacterRestaurantAniNames;
    /// <summary>
    /// Food id to the animator bool that triggers that food's animation.
    /// </summary>
    private Dictionary<GameRestaurantItemId, string> mCharacterRestaurantStateNames;
    private Animator charaterAnimator;
    /// <summary>
    /// Assigned to the character's animator in InitCharacter and cleared in OnUnRegister.
    /// </summary>
    public RuntimeAnimatorController targetAnimatorController;
    private Transform mSceneRootTrans;
    private Transform mCharacterTrans;
    private GameCharacterController characterController;



    #endregion
    

    [Inject]
    public GameData gameData { get; set; }
    [Inject]
    public GameRecordStateModel gameRecord { get; set; }
    

    [Inject]
    public GiftGoldMoveFinishSignal giftGoldMoveFinishSignal { get; set; }
    [Inject]
    public TabTale.SoundManager soundManager { get; set; }
    [Inject]
    public GamePluginManager pluginManager { get; set; }
    [Inject]
    public GameMainController gameMainController { get; set; }

    [Inject]
    public GameRequestGiftSignal gameRequestGiftSignal { get; set; }

    public GameObject NextButton;                                                                      //下一个场景的按钮

    public GameObject BubbleObj;                                                                              //云泡的物品
    public Sprite photoSprite;
    private AudioSource audioSource;
    private Dictionary<string, string> dicCharacterAnimAudio;
    private string mCurAnimName = string.Empty;

    /// <summary>
    /// InitData runs first because Update reads dicCharacterAnimAudio.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        InitData();
        // StartCoroutine runs InitCharacter up to its first yield right away, so charaterAnimator
        // is set before the first Update calls PlayAnimAudio.
        StartCoroutine(InitCharacter());
    }

    /// <summary>
    /// Creates the main character, attaches the restaurant animator controller and zeroes its
    /// placement. It then waits until every cloth piece reports ready.
    /// </summary>
    private IEnumerator InitCharacter()
    {
        characterController = dressController.CreateMainCharacter(true);
        mCharacterTrans = dressController.mCharacterTrans;
        mCharacterTrans.localPosition = Vector3.zero;
        charaterAnimator = mCharacterTrans.GetComponent<Animator>();
        charaterAnimator.runtimeAnimatorController = targetAnimatorController;
        mSceneRootTrans = dressController.mCharacterRootTrans;
        mSceneRootTrans.position = Vector3.zero;

        // Polled once per frame. The transforms are zeroed again afterwards, so the character ends
        // at the origin with no rotation once loading finishes.
        while (!characterController.IsAllClothReady)
        {
            yield return new WaitForEndOfFrame();
        }
        mSceneRootTrans.position = Vector3.zero;
        mSceneRootTrans.localEulerAngles = Vector3.zero;
        mCharacterTrans.localPosition = Vector3.zero;
        mCharacterTrans.localEulerAngles = Vector3.zero;

    }

    /// <summary>
    /// Starts the scene music, the idle loop and the signal listeners.
    /// </summary>
    protected override void OnRegister()
    {
        base.OnRegister();
        soundManager.StopSoundLayer(TabTale.SoundLayer.Music);
        soundManager.PlaySound(CustomSoundMapping.Map.RoomBgMusic, TabTale.SoundLayer.Music, true);

        //进来之后播放响应的待机动画
        isPlaingIdle = true;
        // Started by name, because Unity's StopCoroutine(string) only stops coroutines started
        // with the string overload, and that is how PlayCharaterAni, OnUnRegister and
        // StopPlayIdleAnima stop it.
        StartCoroutine("PlayIdleAnima");
        mRestaurantPlayAniSignal.AddListener(PlayAni);

        giftGoldMoveFinishSignal.AddListener(SceneTimesAdd);

        gameRequestGiftSignal.AddListener(StopPlayIdleAnima);

        // While the first-time flag is set, both the next button and the bubble send the player to
        // the Photo scene, and the bubble shows photoSprite. ChangeNextSceneId clears the flag.
        if (gameRecord.FirstRestaurantClickNextButton)
        {
            NextButton.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Photo;
            BubbleObj.GetComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.Photo;
            BubbleObj.transform.Find("BubbleImage").GetComponent<Image>().sprite = photoSprite;

        }

        // Reuses an existing AudioSource or adds one. A spread of 0 keeps the sound from spreading
        // across speakers.
        audioSource = GetComponent<AudioSource>() == null ? gameObject.AddComponent<AudioSource>() : GetComponent<AudioSource>();
        audioSource.playOnAwake = false;
        audioSource.spread = 0;

    }

    /// <summary>
    /// Called every frame. It starts a clip-linked sound only when the current clip of layer 0 is
    /// at its very start.
    /// </summary>
    private void PlayAnimAudio()
    {
        if (audioSource == null)
        {
            return;
        }
        // If the main layer is muted while a sound is playing, that sound is stopped.
        if (soundManager.IsLayerMuted(SoundLayer.Main) && audioSource.isPlaying)
        {
            audioSource.Stop();
            return;
        }

        var animClipStates = charaterAnimator.GetCurrentAnimatorClipInfo(0);
        if (animClipStates.Length == 0)
        {
            return;
        }

        AnimatorStateInfo animStateInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
        // A normalizedTime of 0.001 is one thousandth of the clip. For a looping clip the value
        // keeps growing past 1, so a loop restart does not trigger the sound again, and only a
        // fresh state entry does.
        if (animStateInfo.normalizedTime > 0.001f)
        {
            return;
        }

        mCurAnimName = animClipStates[0].clip.name;
        // Clip names missing from dicCharacterAnimAudio give an empty string, and that stops the
        // audio.
        var audioName = GetCharacterAnimAudio(mCurAnimName);
        if (string.IsNullOrEmpty(audioName))
        {
            audioSource.Stop();
            return;
        }
        // Loads the sound from Resources/Sounds by its mapped name. If it cannot be loaded,
        // playback stops.
        var clip = Resources.Load("Sounds/" + audioName, typeof(AudioClip)) as AudioClip;
        if (clip == null)
        {
            audioSource.Stop();
            return;
        }

        audioSource.clip = clip;
        audioSource.Play();

    }


    void Update()
    {
        PlayAnimAudio();
    }

    /// <summary>
    /// Returns the sound name mapped to an animation clip name, or an empty string for unknown
    /// names.
    /// </summary>
    public string GetCharacterAnimAudio(string pTargetAnimName)
    {
        return dicCharacterAnimAudio.ContainsKey(pTargetAnimName) ? dicCharacterAnimAudio[pTargetAnimName] : string.Empty;
    }

    /// <summary>
    /// Clears the first-time flag, so later registrations no longer point the next button and
    /// bubble at Photo.
    /// </summary>
    public void ChangeNextSceneId()
    {
        if (gameRecord.FirstRestaurantClickNextButton)
        {
            gameRecord.FirstRestaurantClickNextButton = false;
        }
    }

    /// <summary>
    /// Stops the idle loop and listeners, resets the restaurant scene value to 0 and detaches the
    /// animator controller.
    /// </summary>
    protected override void OnUnRegister()
    {
        gameRequestGiftSignal.RemoveListener(StopPlayIdleAnima);
        giftGoldMoveFinishSignal.RemoveListener(SceneTimesAdd);

        //退出播放待机
        isPlaingIdle = false;
        StopCoroutine("PlayIdleAnima");
        mRestaurantPlayAniSignal.RemoveListener(PlayAni);

        // Clears the value that PlayIdleAnima compares with 100.
        gameData.SetSceneValue(GameSceneID.Restaurant, 0);
        mSceneRootTrans.localPosition = Vector3.zero;
        charaterAnimator.runtimeAnimatorController = null;
        targetAnimatorController = null;


        base.OnUnRegister();
    }

    /// <summary>
    /// 初始化部分数据放在start函数
    /// </summary>
    private void InitData()
    {
        // Dictionary.Add throws on a duplicate key, so InitData must run only once per instance.
        // Start guarantees that. Every food passes a count of 5 to GenerateStarSingal.
        GameGenerateItemCount.Add(GameRestaurantItemId.Hamburg, 5);
        GameGenerateItemCount.Add(GameRestaurantItemId.Cake, 5);
        GameGenerateItemCount.Add(GameRestaurantItemId.Salad, 5);
        GameGenerateItemCount.Add(GameRestaurantItemId.Juice, 5);
        GameGenerateItemCount.Add(GameRestaurantItemId.coffee, 5);

        GameGenerateItemValue.Add(GameRestaurantItemId.Hamburg, 50);
        GameGenerateItemValue.Add(GameRestaurantItemId.Cake, 50);
        GameGenerateItemValue.Add(GameRestaurantItemId.Salad, 50);
        GameGenerateItemValue.Add(GameRestaurantItemId.Juice, 50);
        GameGenerateItemValue.Add(GameRestaurantItemId.coffee, 50);

        // The names carry the "Base Layer." prefix because IsName is matched against the full
        // path.
        mCharacterRestaurantAniNames = new Dictionary<GameRestaurantItemId, string>();
        mCharacterRestaurantAniNames.Add(GameRestaurantItemId.Hamburg, "Base Layer.EatHamburger");
        mCharacterRestaurantAniNames.Add(GameRestaurantItemId.Cake, "Base Layer.EatCake");
        mCharacterRestaurantAniNames.Add(GameRestaurantItemId.Salad, "Base Layer.EatSalad");
        mCharacterRestaurantAniNames.Add(GameRestaurantItemId.Juice, "Base Layer.DrinkJuice");
        mCharacterRestaurantAniNames.Add(GameRestaurantItemId.coffee, "Base Layer.DrinkCoffee");

        mCharacterRestaurantStateNames = new Dictionary<GameRestaurantItemId, string>();
        mCharacterRestaurantStateNames.Add(GameRestaurantItemId.Hamburg, "IsEatHamburger");
        mCharacterRestaurantStateNames.Add(GameRestaurantItemId.Cake, "IsEatCake");
        mCharacterRestaurantStateNames.Add(GameRestaurantItemId.Salad, "IsEatSalad");
        mCharacterRestaurantStateNames.Add(GameRestaurantItemId.Juice, "IsDrinkJuice");
        mCharacterRestaurantStateNames.Add(GameRestaurantItemId.coffee, "IsDrinkCoffee");

        // Five entries. Their count is the number of feedings after which the Win animation plays.
        ItemCompleteState.Add(GameRestaurantItemId.Hamburg, false);
        ItemCompleteState.Add(GameRestaurantItemId.Cake, false);
        ItemCompleteState.Add(GameRestaurantItemId.Salad, false);
        ItemCompleteState.Add(GameRestaurantItemId.Juice, false);
        ItemCompleteState.Add(GameRestaurantItemId.coffee, false);


        //声音打包表
        dicCharacterAnimAudio = new Dictionary<string, string>();
        // Keys are animation clip names and values are sound resource names loaded from
        // Resources/Sounds.
        dicCharacterAnimAudio.Add("restaurant_dengdaishiwu", "2.28");
        dicCharacterAnimAudio.Add("restaurant_cake", "2.24");
        dicCharacterAnimAudio.Add("restaurant_hamburger", "2.25");
        dicCharacterAnimAudio.Add("restaurant_salad", "2.26");
        dicCharacterAnimAudio.Add("restaurant_heguozhi", "2.23");
        dicCharacterAnimAudio.Add("restaurant_coffee", "2.22");
        dicCharacterAnimAudio.Add("restaurant_chibaohezu", "2.27");
    }

    /// <summary>
    /// 通信播放动画函数
    /// </summary>
    /// <param name="itemid"></param>
    public void PlayAni(GameRestaurantItemId itemid)
    {
        // 不能重复接受事件
        if (isPlaying)
        {
            // Any request that arrives during a feeding is dropped. PlayAniFinish clears the flag.
            return;
        }

        isPlaying = true;
        // Dragging stays off until PlayAniFinish sends true.
        mIsCanDragSignal.Dispatch(false);

        // Stopping first ensures that a post-feeding wait or Win wait from the previous call
        // cannot run on beside the new one.
        StopCoroutine("PlayCharaterAni");
        StartCoroutine("PlayCharaterAni", itemid);
    }

    private IEnumerator PlayCharaterAni(GameRestaurantItemId itemid)
    {
        //每次播放新动画之前，都重置win动画状态
        if (charaterAnimator.GetBool("IsWin"))
        {
            // A leftover IsWin would pull the animator into the Win state instead of the new
            // food's animation.
            charaterAnimator.SetBool("IsWin", false);
        }

        // Stops the idle loop so the look state cannot compete with the eating animation.
        isPlaingIdle = false;
        StopCoroutine("PlayIdleAnima");

        // Indexing throws KeyNotFoundException for any id outside the five foods set up in
        // InitData.
        string stateName = mCharacterRestaurantStateNames[itemid];
        string animatorInfoName = mCharacterRestaurantAniNames[itemid];
        // Counts every feeding, including a repeat of the same food, and is compared with
        // ItemCompleteState.Count, which is 5. The count rises when the feeding starts, which also
        // stops any new idle loop once it reaches 5.
        itemCompleteCount++;
        charaterAnimator.SetBool(lookStateName, false);
        charaterAnimator.SetBool(playAnimStateName, true);
        charaterAnimator.SetBool(stateName, true);
        // With the 1-based index, an id of 1 plays itemAnims[0].
        itemAnims[(int)itemid - 1].Play();

        // Each food has its own eating sound. Cake and salad also play a fork clip.
        switch (itemid)
        {
            case GameRestaurantItemId.coffee:
                soundManager.PlaySound(CustomSoundMapping.Map.EatCoffee, SoundLayer.Main,false);
                break;
            case GameRestaurantItemId.Cake:
                forkAnims.Play(cake_frok_AnimaName);
                soundManager.PlaySound(CustomSoundMapping.Map.EatCake, SoundLayer.Main,false);
                break;
            case GameRestaurantItemId.Hamburg:
                soundManager.PlaySound(CustomSoundMapping.Map.EatHamburg, SoundLayer.Main,false);
                break;
            case GameRestaurantItemId.Juice:
                soundManager.PlaySound(CustomSoundMapping.Map.EatJuice, SoundLayer.Main,false);
                break;
            case GameRestaurantItemId.Salad:
                forkAnims.Play(salad_frok_AnimaName);
                soundManager.PlaySound(CustomSoundMapping.Map.EatSalad, SoundLayer.Main,false);
                break;




        }
        animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
        // Waits frame by frame until the animator reaches the food's state.
        while (!animatorInfo.IsName(animatorInfoName))
        {
            animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForEndOfFrame();
        }
        // The trigger bools are cleared once the state is entered, so the animation does not start
        // again when it leaves.
        charaterAnimator.SetBool(stateName, false);
        charaterAnimator.SetBool(playAnimStateName, false);
        // Waits until the eating state is left, which is the point where the feeding counts as
        // finished.
        while (animatorInfo.IsName(animatorInfoName))
        {
            animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForEndOfFrame();
        }
        PlayAniFinish(itemid);

        // Before all five feedings, it waits one frame plus the length of the state that followed,
        // then returns the animator to the play pose.
        if (itemCompleteCount != ItemCompleteState.Count)
        {
            yield return new WaitForEndOfFrame();
            yield return new WaitForSeconds(animatorInfo.length);
            if (!charaterAnimator.GetBool(playAnimStateName))
            {
                charaterAnimator.SetBool(playAnimStateName, true);
            }
        }
        else if (itemCompleteCount == ItemCompleteState.Count)
        {
            // After the fifth feeding, IsWin is held until the "Win" state is entered and for one
            // length of it, then released.
            charaterAnimator.SetBool("IsWin", true);
            while (!animatorInfo.IsName("Win"))
            {
                animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(animatorInfo.length);
            charaterAnimator.SetBool("IsWin", false);
        }
        // Restarts the idle loop after either branch. PlayIdleAnima ends at once when the count is
        // 5 or more.
        isPlaingIdle = true;
        StartCoroutine("PlayIdleAnima");
    }

    /// <summary>
    /// 播放动画之后的处理
    /// </summary>
    /// <param name="itemid"></param>
    private void PlayAniFinish(GameRestaurantItemId itemid)
    {

        // This runs before the post-feeding waits. Because isPlaying and dragging are released
        // here, a new PlayAni can start during those waits, and its StopCoroutine cuts them short.
        ItemCompleteState[itemid] = true;
        isPlaying = false;

        mIsCanDragSignal.Dispatch(true);
        int starNumber = 0;
        // Example: a completion count of 2 gives starVale[1] = 25. A count of 0, 4 or more falls
        // to the default of 18.
        switch (gameRecord.GetSceneComplteCount(GameSceneID.Restaurant))
        {
            case 1:

                starNumber = starVale[0];
                break;
            case 2:

                starNumber = starVale[1];
                break;
            case 3:

                starNumber = starVale[2];
                break;
            default:

                starNumber = starVale[3];
                break;
        }
        // Sends the food's count from GameGenerateItemCount, which is 5 for every food, and the
        // star amount chosen above.
        TallenorSignals.GenerateStarSingal.Dispatch(GameGenerateItemCount[itemid], starNumber);
    }
    

    #region 随机待机动画
    /// <summary>
    /// Checked after every wait in PlayIdleAnima, so clearing it ends a loop at its next resume
    /// even where no coroutine was stopped.
    /// </summary>
    private bool isPlaingIdle;

    /// <summary>
    /// One idle cycle: wait 4 to 8 seconds, enter the look state, wait its length, return to play,
    /// then start again. Each wait is followed by checks, because a feeding or a scene value of 100
    /// or more may have arrived in the meantime.
    /// </summary>
    private IEnumerator PlayIdleAnima()
    {
        if (itemCompleteCount >= 5 || gameData.GetSceneValue(GameSceneID.Restaurant) >= 100)
        {
            yield break;
        }

        // Random.Range with int arguments excludes the maximum, so the delay is 4 to 8 whole
        // seconds.
        int random = UnityEngine.Random.Range(4, 9);
        yield return new WaitForSeconds(random);

        if (!isPlaingIdle)
        {
            yield break;
        }
        if (itemCompleteCount >= 5 || gameData.GetSceneValue(GameSceneID.Restaurant) >= 100)
        {
            yield break;
        }

        charaterAnimator.SetBool(playAnimStateName, false);

        charaterAnimator.SetBool(lookStateName, true);
        animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
        // The loop also ends if idling is switched off while it waits to enter the look state.
        while (!animatorInfo.IsName(lookAnimName) && isPlaingIdle)
        {
            animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForEndOfFrame();
        }

        // Cleared once the look state is entered, so the look plays only once.
        charaterAnimator.SetBool(lookStateName, false);

        if (!isPlaingIdle)
        {
            yield break;
        }
        if (itemCompleteCount >= 5 || gameData.GetSceneValue(GameSceneID.Restaurant) >= 100)
        {
            yield break;
        }

        // Waits one length of the look state before returning to the play pose.
        yield return new WaitForSeconds(animatorInfo.length);
        if (!isPlaingIdle)
        {
            yield break;
        }
        if (itemCompleteCount >= 5 || gameData.GetSceneValue(GameSceneID.Restaurant) >= 100)
        {
            yield break;
        }
        //回到Play状态
        charaterAnimator.SetBool(playAnimStateName, true);
        // Restarted by name so that StopCoroutine("PlayIdleAnima") can still stop the next cycle.
        StartCoroutine("PlayIdleAnima");
    }
    #endregion

    /// <summary>
    /// Counts each finished gift-gold move in gameRecord.restaurantSceneTimes.
    /// </summary>
    private void SceneTimesAdd()
    {
        gameRecord.restaurantSceneTimes++;
    }

    /// <summary>
    /// 开始购买习惯，就没有待机动画了。相应的回到正常动画
    /// </summary>
    /// <param name="id"></param>
    private void StopPlayIdleAnima(GameSceneID id)
    {
        // Uses animatorInfo as last sampled by a coroutine, not a fresh read. Setting IsPlayAni
        // moves the character out of the look state. isPlaingIdle is left as it is.
        StopCoroutine("PlayIdleAnima");
        if (animatorInfo.IsName(lookAnimName))
        {
            charaterAnimator.SetBool(playAnimStateName, true);
        }
        StartCoroutine("StopAni");

    }

    /// <summary>
    /// Polls until the look state is left, then clears IsPlayAni.
    /// </summary>
    private IEnumerator StopAni()
    {
        while (animatorInfo.IsName(lookAnimName))
        {
            animatorInfo = charaterAnimator.GetCurrentAnimatorStateInfo(0);
            yield return new WaitForEndOfFrame();
        }
        charaterAnimator.SetBool(playAnimStateName, false);
    }
}
