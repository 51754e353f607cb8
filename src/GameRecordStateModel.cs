/*
 * Wraps the saved GameRecordData that the base StateModel keeps in _data. Properties read fields
 * directly and write through Set or SetData, and each write calls Save right after the change.
 * Four string-keyed dictionaries act as a general store. Per-scene counters and the set of entered
 * scenes are keyed by the scene id's enum name. List getters return the stored list itself, so
 * items added through them are saved only by a later save; AddShowRecordData saves at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using TabTale;
using UnityEngine;

// The saved player record; every change (or list property assignment) is saved at once.
public class GameRecordStateModel : StateModel<GameRecordData>
{
    // True on the run that finds no saved record.
    public bool AppIsNewInstalled { get; private set; }

    public GameRecordStateModel()
    {
        // The check runs before any save in this constructor, so a run that writes the first file
        // still counts as a new install.
        AppIsNewInstalled = !File.Exists(FilePath);
        // Only a version change writes the file here; an unchanged version loads without saving.
        if (_data.appVersion != Application.version)
        {
            _data.appVersion = Application.version;
            Save();
        }
    }

    /// <summary>
    /// Taking the field by ref lets each property assign and save in one line.
    /// </summary>
    private void Set<T>(ref T pField, T pValue)
    {
        pField = pValue;
        Save();
    }

    #region key-value store
    public bool HasKey(string pKey)
    {
        // A key counts if any typed dictionary holds it, and the same key may sit in several of
        // them with different values.
        return _data.intKeyValueDic.ContainsKey(pKey) || _data.boolKeyValueDic.ContainsKey(pKey)
            || _data.stringKeyValueDic.ContainsKey(pKey) || _data.floatKeyValueDic.ContainsKey(pKey);
    }

    public int GetInt(string pKey)
    {
        int value;
        // A missing key reads as 0, false or an empty string. A stored 0 and an absent key look
        // the same, so HasKey tells them apart.
        return _data.intKeyValueDic.TryGetValue(pKey, out value) ? value : 0;
    }

    public bool GetBool(string pKey)
    {
        bool value;
        return _data.boolKeyValueDic.TryGetValue(pKey, out value) && value;
    }

    public string GetString(string pKey)
    {
        string value;
        return _data.stringKeyValueDic.TryGetValue(pKey, out value) ? value : string.Empty;
    }

    public void SetData(string pKey, int pValue)
    {
        // Indexer assignment adds a new key or overwrites an existing one, so repeated sets never
        // throw.
        _data.intKeyValueDic[pKey] = pValue;
        Save();
    }

    public void SetData(string pKey, bool pValue)
    {
        _data.boolKeyValueDic[pKey] = pValue;
        Save();
    }

    public void SetData(string pKey, string pValue)
    {
        _data.stringKeyValueDic[pKey] = pValue;
        Save();
    }
    #endregion

    #region progress
    public string AppVersion { get { return _data.appVersion; } }
    public int currentStar { get { return _data.currentStar; } set { Set(ref _data.currentStar, value); } }
    public int maxStar { get { return _data.maxStar; } set { Set(ref _data.maxStar, value); } }
    public int showTimes { get { return _data.showTimes; } set { Set(ref _data.showTimes, value); } }
    public int rankValue { get { return _data.rankValue; } set { Set(ref _data.rankValue, value); } }
    public int lastRank { get { return _data.lastRank; } set { Set(ref _data.lastRank, value); } }
    public int fansValue { get { return _data.fansValue; } set { Set(ref _data.fansValue, value); } }
    public int RankPopShowLevel { get { return _data.RankPopShowLevel; } set { Set(ref _data.RankPopShowLevel, value); } }
    public int EnterSceneCountWithRankPopClose { get { return _data.EnterSceneCountWithRankPopClose; } set { Set(ref _data.EnterSceneCountWithRankPopClose, value); } }
    // Rank decay values; the record has no fields of their own, so they live in the int store.
    public int RankStar { get { return GetInt("RankStar"); } set { SetData("RankStar", value); } }
    public int Ranking { get { return GetInt("Ranking"); } set { SetData("Ranking", value); } }
    public bool isFirstFlow { get { return _data.isFirstFlow; } set { Set(ref _data.isFirstFlow, value); } }
    /// <summary>
    /// The property name differs from the record field behind it, guideIndex.
    /// </summary>
    public int curGuideIndex { get { return _data.guideIndex; } set { Set(ref _data.guideIndex, value); } }
    public bool FirstRestaurantClickNextButton { get { return _data.firstRestaurantClickNextButton; } set { Set(ref _data.firstRestaurantClickNextButton, value); } }
    public bool FirstPhotoNextButton { get { return _data.firstPhotoNextButton; } set { Set(ref _data.firstPhotoNextButton, value); } }
    public int restaurantSceneTimes { get { return _data.restaurantSceneTimes; } set { Set(ref _data.restaurantSceneTimes, value); } }
    public int ShowCompleteTimes { get { return _data.showCompleteTimes; } set { Set(ref _data.showCompleteTimes, value); } }
    public int ShowVideoTotalNum { get { return _data.showVideoTotalNum; } set { Set(ref _data.showVideoTotalNum, value); } }
    public int ShowTeachStep { get { return _data.showTeachStep; } set { Set(ref _data.showTeachStep, value); } }
    public string HaveUseEffectPack { get { return _data.haveUseEffectPack; } set { Set(ref _data.haveUseEffectPack, value); } }
    public string GirlHairColor { get { return _data.girlHairColor; } set { Set(ref _data.girlHairColor, value); } }
    public int PermissionRequestFlag { get { return _data.permissionRequestFlag; } set { Set(ref _data.permissionRequestFlag, value); } }
    #endregion

    #region time and sessions
    public int totalTime { get { return _data.totalTime; } set { Set(ref _data.totalTime, value); } }
    public int totalSessionNum { get { return _data.totalSessionNum; } set { Set(ref _data.totalSessionNum, value); } }
    public int totalPurchaseNum { get { return _data.totalPurchaseNum; } set { Set(ref _data.totalPurchaseNum, value); } }
    /// <summary>
    /// Assigning a DateTime here saves it at once, like every other setter.
    /// </summary>
    public DateTime CloseAppTime { get { return _data.CloseAppTime; } set { Set(ref _data.CloseAppTime, value); } }
    public DateTime nextDailyTime { get { return _data.dailyTime; } set { Set(ref _data.dailyTime, value); } }
    public bool dailyInvitationShowed { get { return _data.dailyInvitationShoed; } set { Set(ref _data.dailyInvitationShoed, value); } }
    #endregion

    #region skills and achievements
    public int styleLevel { get { return _data.styleLevel; } set { Set(ref _data.styleLevel, value); } }
    public float styleProgress { get { return _data.styleProgress; } set { Set(ref _data.styleProgress, value); } }
    public int fitnessLevel { get { return _data.fitnessLevel; } set { Set(ref _data.fitnessLevel, value); } }
    public float fitnessProgress { get { return _data.fitnessProgress; } set { Set(ref _data.fitnessProgress, value); } }
    public int danceLevel { get { return _data.danceLevel; } set { Set(ref _data.danceLevel, value); } }
    public float danceProgress { get { return _data.danceProgress; } set { Set(ref _data.danceProgress, value); } }
    /// <summary>
    /// Assigning a list saves that list object. Later changes made through the getter are not saved
    /// until something calls Save.
    /// </summary>
    public List<string> dressupAchievementsList { get { return _data.dressupAchievementsList; } set { Set(ref _data.dressupAchievementsList, value); } }
    public List<string> makeupAchievementsList { get { return _data.makeupAchievementsList; } set { Set(ref _data.makeupAchievementsList, value); } }
    public List<int> danceMovesAchievementsList { get { return _data.danceMovesAchievementsList; } set { Set(ref _data.danceMovesAchievementsList, value); } }
    public List<int> designDanceStepDataList { get { return _data.designDanceStepDataList; } set { Set(ref _data.designDanceStepDataList, value); } }
    #endregion

    #region characters, crews, shows
    public int GetCharacterRecordIndex { get { return _data.characterRecordIndex; } set { Set(ref _data.characterRecordIndex, value); } }
    public List<string> GetCharacterRecordDataList { get { return _data.characterRecordList; } set { Set(ref _data.characterRecordList, value); } }
    public int curCrewGroupIndex { get { return _data.crewGroupIndex; } set { Set(ref _data.crewGroupIndex, value); } }
    public List<int> curCrewSkinColorIndex { get { return _data.crewSkinColorIndex; } set { Set(ref _data.crewSkinColorIndex, value); } }
    public List<string> ShowRecordList { get { return _data.showRecordList; } set { Set(ref _data.showRecordList, value); } }
    public List<string> RankVideoList { get { return _data.rankVideoList; } set { Set(ref _data.rankVideoList, value); } }
    public string PlayerRankVideo { get { return _data.playerRankVideo; } set { Set(ref _data.playerRankVideo, value); } }

    public void AddShowRecordData(string pRecordJson)
    {
        // Appends and saves in one step, unlike adding through ShowRecordList.
        _data.showRecordList.Add(pRecordJson);
        Save();
    }
    #endregion

    #region scenes
    public void AddEnterSceneStarNum(GameSceneID pId)
    {
        // A missing entry reads as 0, so the first call stores 1. Counts are keyed by the enum
        // name, so a renamed scene id starts again from 0.
        _data.enterSceneStarNumDic[pId.ToString()] = GetEnterSceneStarNum(pId) + 1;
        Save();
    }

    public int GetEnterSceneStarNum(GameSceneID pId)
    {
        int value;
        return _data.enterSceneStarNumDic.TryGetValue(pId.ToString(), out value) ? value : 0;
    }

    public void ClearEnterSceneStarNums()
    {
        // Resets the counts of every scene at once.
        _data.enterSceneStarNumDic.Clear();
        Save();
    }

    public void AddSceneComplteCount(GameSceneID pId)
    {
        // Same pattern as the star counter: a missing entry reads as 0, so the first call stores
        // 1.
        _data.SceneCompletCount[pId.ToString()] = GetSceneComplteCount(pId) + 1;
        Save();
    }

    public int GetSceneComplteCount(GameSceneID pId)
    {
        int value;
        return _data.SceneCompletCount.TryGetValue(pId.ToString(), out value) ? value : 0;
    }

    // A scene counts as first entered until it is marked entered.
    public bool firstEnterScene(GameSceneID pId)
    {
        return !_data.firstEnterScenes.Contains(pId.ToString());
    }

    public void SetFirstEnteredScene(GameSceneID pId, bool pIsFirst)
    {
        // Removing first means the name is never stored twice. Passing true therefore makes a
        // scene count as first entered again.
        _data.firstEnterScenes.Remove(pId.ToString());
        if (!pIsFirst)
        {
            _data.firstEnterScenes.Add(pId.ToString());
        }
        Save();
    }

    // Names of the photo gesture tips already used, joined by '_'.
    public string GetFinishedPhotoGestureTips()
    {
        return _data.finishedPhotoGestureTips;
    }

    public void SetFinishedPhotoGestureTips(string pTipName)
    {
        // Each call appends '_' and the name with no duplicate check. For example, a stored "a"
        // plus "b" gives "a_b", and adding "b" again gives "a_b_b".
        Set(ref _data.finishedPhotoGestureTips, _data.finishedPhotoGestureTips + "_" + pTipName);
    }
    #endregion
}
