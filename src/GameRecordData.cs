/*
 * Holds the saved game progress record as a flat set of public fields with starting values,
 * exposed through IStateData under the state name "GameRecordState". Counters, flags, timestamps,
 * level progress and achievement lists sit side by side with four typed key-value dictionaries
 * keyed by string. Clone builds a new record from a subset of these fields, and every other field
 * in the copy keeps its declared starting value.
 */
using System;
using System.Collections.Generic;
using TabTale;
using TabTale.Plugins;
using UnityEngine;

public class GameRecordData : IStateData
{
    public string appVersion = "0.0.0";
    public int totalTime;
    public int totalSessionNum;
    public int totalPurchaseNum;
    public int currentStar;
    public int maxStar = 1;
    public int showTimes = 1;
    public int rankValue = -1;
    public int fansValue;
    public int lastRank = -1;
    public bool isFirstFlow = true;
    /// <summary>
    /// Set to DateTime.Now when the object is constructed, as dailyTime is, so a fresh record
    /// carries its creation time until a saved value replaces it.
    /// </summary>
    public DateTime CloseAppTime = DateTime.Now;
    public int RankPopShowLevel = 20;
    public bool firstRateUsByDance;

    public int EnterSceneCountWithRankPopClose = 0;
    public int permissionRequestFlag = 0;
    public string finishedPhotoGestureTips = string.Empty;
    public DateTime dailyTime = DateTime.Now;
    public bool dailyInvitationShoed = true;
    /// <summary>
    /// The colour is kept as a comma-separated string of four numbers, so code that reads it must
    /// parse it back.
    /// </summary>
    public string girlHairColor = "0.388,0.207,0.0313,1";

    //record show num
    public int showCompleteTimes = 0;
    public int showVideoTotalNum = 0;
    public int showTeachStep = 1;
    public int restaurantSceneTimes = 1;
    public int ropeJumpSceneTimes = 1;
    public int SpineSceneTimes = 1;
    public int balanceSceneTimes = 1;

    //first flow
    public bool needShowTrainsceneGuide = false;
    public int guideIndex = 0;
    public bool firstRestaurantClickNextButton = true;
    public bool firstPhotoNextButton = true;
    public List<string> firstEnterScenes = new List<string>();

    public string haveUseEffectPack = string.Empty;

    public int characterRecordIndex = -1;
    public List<string> characterRecordList = new List<string>();
    /// <summary>
    /// Typed stores for values that have no dedicated field; each dictionary starts empty, so a key
    /// that was never written is absent rather than defaulted.
    /// </summary>
    public Dictionary<string,string> stringKeyValueDic = new Dictionary<string, string>();
    public Dictionary<string, int> intKeyValueDic = new Dictionary<string, int>();
    public Dictionary<string, float> floatKeyValueDic = new Dictionary<string, float>();
    public Dictionary<string, bool> boolKeyValueDic = new Dictionary<string, bool>();

    public List<string> showRecordList = new List<string>();
    // scene > starNum
    public Dictionary<string, int> enterSceneStarNumDic = new Dictionary<string, int>{};
    public List<string> rankVideoList = new List<string>();
    public string playerRankVideo = string.Empty;
    public int crewGroupIndex = 10;
    /// <summary>
    /// Starts with two entries, both 0, so indexes 0 and 1 can be read before anything is stored.
    /// </summary>
    public List<int> crewSkinColorIndex = new List<int> { 0, 0 };

    //achivement
    public int durationTime;
    public List<GameSceneID> recordListOfAnim = new List<GameSceneID>();
    public List<string> dressupAchievementsList = new List<string>();
    public List<string> makeupAchievementsList = new List<string>();
    public List<int> danceMovesAchievementsList = new List<int>();
    public List<int> crewsAchievementsList = new List<int>();
    public Dictionary<string, int> SceneCompletCount = new Dictionary<string, int>();

    /// <summary>
    /// Each level starts at 1 with its own starting progress fraction: 0.4 for style, 0.3 for
    /// fitness and 0.15 for dance.
    /// </summary>
    public int styleLevel = 1;
    public float styleProgress = 0.4f;

    public int fitnessLevel = 1;
    public float fitnessProgress = 0.3f;

    public int danceLevel = 1;
    public float danceProgress = 0.15f;
    public List<int> designDanceStepDataList = new List<int>();
    
    public string GetStateName()
    {
        return "GameRecordState";
    }

    /// <summary>
    /// Identifies the record by appVersion alone, so two records with the same version print
    /// identically; ToLogString returns the same text.
    /// </summary>
    public override string ToString()
    {
        return ("GameRecordState: id=" + appVersion).ToString();
    }

    public string ToLogString()
    {
        return ("GameRecordState: id=" + appVersion).ToString();
    }

    /// <summary>
    /// Value fields are copied, but the list and dictionary fields set here are assigned by
    /// reference, so the clone and the source share characterRecordList and the string, int and
    /// bool dictionaries, and a change through one shows in the other. Fields not named here, such
    /// as totalPurchaseNum, floatKeyValueDic or the level and progress fields, take their declared
    /// starting values in the copy.
    /// </summary>
    public IStateData Clone()
    {
        return new GameRecordData
        {
            appVersion = appVersion,
            totalTime = totalTime,
            totalSessionNum = totalSessionNum,
            firstRateUsByDance = firstRateUsByDance,
            currentStar = currentStar,
            maxStar = maxStar,
            showTimes = showTimes,
            rankValue = rankValue,
            fansValue = fansValue,
            lastRank = lastRank,
            isFirstFlow = isFirstFlow,
            CloseAppTime = CloseAppTime,
            RankPopShowLevel = RankPopShowLevel,
            EnterSceneCountWithRankPopClose = EnterSceneCountWithRankPopClose,
            finishedPhotoGestureTips = finishedPhotoGestureTips,
            dailyTime = dailyTime,
            dailyInvitationShoed = dailyInvitationShoed,
            characterRecordList = characterRecordList,
            stringKeyValueDic = stringKeyValueDic,
            intKeyValueDic = intKeyValueDic,
            boolKeyValueDic = boolKeyValueDic,
            durationTime = durationTime,
        };
    }
}
