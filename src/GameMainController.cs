/*
 * Acts as a single shared scene controller that restores saved player state at startup and offers
 * services to the rest of the game. OnRegister copies persisted values from the record model into
 * the in-memory game data: role, character records, face morphs, name and star limit. It then
 * writes the character list back in normalised form. Start seeds a simulated leaderboard of
 * generated rival entries, stored as JSON strings in the record's RankVideoList, and then advances
 * it according to how long the app was closed; regaining focus advances it again. The remaining
 * members are UI and sound helpers, achievement counters reported at fixed thresholds, and rank or
 * league lookups derived from the same leaderboard list.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;

using TabTale;

using LitJson;

using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;



using System.Linq;
using UnityEngine.EventSystems;
using strange.extensions.signal.impl;

public class GameMainController : GameView 
{

	/// <summary>
	/// Backs SetTouchEnable and GetTouchEnable; touch counts as enabled while this mask reports no
	/// mask present.
	/// </summary>
	[SerializeField] ScreenMaskControl m_ScreenMask;

	Transform canvasDialogTrans;
	[SerializeField] public GameObject dialogParentCanvas;
	/// <summary>
	/// Guards StartActivityIndicator and StopActivityIndicator so the platform indicator is started
	/// and stopped at most once per pair of calls.
	/// </summary>
	bool mIndicatorIsShowing = false;
	string indicatorText = string.Empty;
	/// <summary>
	/// Set by ShowShieldMask(true) and destroyed and cleared by ShowShieldMask(false).
	/// </summary>
	GameObject shieldMaskObj;
	bool isRegisterLocalNotification = false;

	/// <summary>
	/// Last tip dialog instantiated by ShowTipDialogUI; TipDialogIsShow uses Unity's overloaded
	/// null check, so it turns false once that object is destroyed.
	/// </summary>
	GameObject tipDialogUI;
	/// <summary>
	/// Carries the tip text and a corner index; HideTipDialogUI dispatches an empty string with
	/// index 0.
	/// </summary>
	public Signal<string, int> showOrHideTipDialogSignal = new Signal<string, int>();

	[Inject] public GameRecordStateModel gameRecord { get; set; }

	[Inject] public GameData gameData { get; set; }

	[Inject] public GameLoadLevelSignal loadLevelSignal { get; set; }

	[Inject] public IModalityManager modalityManager { get; set; }

	[Inject] public IRateUsService rateUsService { get; set; }

	[Inject] public SoundManager soundManager { get; set; }

	/// <summary>
	/// Holds the first controller to register; later ones remove themselves in OnRegister.
	/// </summary>
	private static GameMainController instance = null;
	public static GameMainController Instance { get { return instance; } }
    protected override void OnRegister()
    {
        base.OnRegister();

		// A second instance destroys only this component, not its GameObject, and returns before
		// any listener is added or data is loaded.
		if (instance != null)
		{
			Destroy(this);
			return;
		}
		instance = this;

		gameData.AppIsNewInstalled = gameRecord.AppIsNewInstalled;

		Debug.LogWarning ("Is App New Installed ? " + gameData.AppIsNewInstalled + " Current Version : " + gameRecord.AppVersion);

		// Fresh installs start with interstitials suppressed; the coroutine below re-enables them
		// after 180 seconds of game time.
		shouldShowInsterstitial = !gameData.AppIsNewInstalled;

		if(gameData.AppIsNewInstalled)
		{
			StartCoroutine (LimitInsterstitialShow ());
		}


		TallenorSignals.sceneLockMaskSignal.AddListener (onShowLockMaskEvent);

		//Init Character Data by gameRecord
        if (gameRecord.GetCharacterRecordIndex < 0)
        {
			// A negative stored index means no role was ever saved, so the current default role is
			// written to the record; otherwise the saved index is cast back to the role enum.
			this.gameRecord.GetCharacterRecordIndex = (int)gameData.curRole;
        }
        else
        {
			this.gameData.curRole = (GameCharacterTypes)gameRecord.GetCharacterRecordIndex;
        }

		var _characterRecordDataList = this.gameRecord.GetCharacterRecordDataList;
		for (int i = 0; i < _characterRecordDataList.Count; i++)
		{
			// Each saved entry is a JSON string. Only entries whose type already exists in
			// GetCharacterDic are applied, so records for unknown types are skipped.
			var _CharacterRecordData = JsonMapper.ToObject<TallenorCharacterRecordData>(_characterRecordDataList[i]);
			if (gameData.GetCharacterDic.Keys.Contains(_CharacterRecordData.selfCharacterType))
			{
				gameData.AddCharacterRecord(_CharacterRecordData.selfCharacterType, _CharacterRecordData);
			}
		}

		// Parses the current role's saved face entries into a step-to-value map before pushing
		// each pair into game data; InitDesignFaceDataByRecord must run after all pairs are added.
		var _morphDataMap = GetRecordDesignFaceData(gameData.GetCharacterFaceRecord(gameData.curRole));
		foreach (var item in _morphDataMap.Keys)
		{
			gameData.AddDesignFaceData(item, _morphDataMap[item]);
		}
		gameData.InitDesignFaceDataByRecord();

		// Re-serialises every character in GetCharacterDic and overwrites the saved list, so
		// skipped entries also disappear from storage.
		var _list = new List<string>();
		foreach (var item in gameData.GetCharacterDic)
		{
			_list.Add(item.Value.ToJsonString());
		}
		this.gameRecord.GetCharacterRecordDataList = _list;


		//init user role name
		if (this.gameRecord.HasKey(gameData.characterNameKey))
		{
			gameData.curCharacterName = gameRecord.GetString(gameData.characterNameKey);
		}
		else
		{
			// With no saved name a default is used and saved immediately, so the next launch takes
			// the branch above.
			gameData.curCharacterName = "Mia";
			this.gameRecord.SetData(gameData.characterNameKey, gameData.curCharacterName);
		}

		//init scene info data
		AllowUiTouch = true;
		SceneTranstionFinished = true;

        // Completion count 0 or 1 gives a star cap of 2; from the second completion on (count 2 or
        // more) the cap is 3.
        switch (gameRecord.ShowCompleteTimes)
        {
            case 0:
                gameRecord.maxStar = 2;
                break;
            case 1:
                gameRecord.maxStar = 2;
                break;
            default:
                gameRecord.maxStar = 3;
                break;
        }

    }

	/// <summary>
	/// Order matters: the leaderboard is seeded before it is refreshed, and the refresh itself
	/// returns early until rankValue is non-negative and at least five shows are complete.
	/// </summary>
	protected override void Start()
	{
		base.Start();
		AddBehavior ();
		InitRankPlayerVideoDatas();
		RefreshRankRecordVideos();
	}

	protected override void OnUnRegister()
	{
		// Removes the listener OnRegister added for the lock-mask signal.
		TallenorSignals.sceneLockMaskSignal.RemoveListener (onShowLockMaskEvent);
		base.OnUnRegister();
	}

	void OnApplicationFocus(bool focus)
	{

		// Each time focus returns, stale rewarded-video data is cleared and the leaderboard
		// advances by the time since CloseAppTime.
		if (focus)
		{
			ClearExistRvDatas();
			RefreshRankRecordVideos();
		}
		else
		{
			
		}
	}

	void ClearExistRvDatas()
	{
		// Only whole minutes count: 5 minutes 59 seconds truncates to 5 and clears nothing, while
		// 6 minutes clears the button data and signals the buttons to refresh.
		TimeSpan isElapseTime = DateTime.Now - gameRecord.CloseAppTime;

		int closeMinutes = (int)isElapseTime.TotalMinutes;

		if (closeMinutes >  5)
		{
			gameData.ClearExistRvButtonData ();
			TallenorSignals.refreshButtonRvSignal.Dispatch ();

			if (closeMinutes > 60)
			{

			}

		}
	}

	/// <summary>
	/// Entries look like "Eye,3": the text before the comma is parsed as a DesignFaceStep name or
	/// number, the text after it as an int. Empty entries, or entries with an empty first part, are
	/// skipped. A repeated step keeps the last value.
	/// </summary>
	Dictionary<DesignFaceStep, int> GetRecordDesignFaceData (List<string> pFaceDataList)
	{
		var _dic = new Dictionary<DesignFaceStep, int>();
		for (int i = 0; i < pFaceDataList.Count; i++)
		{
			if(string.IsNullOrEmpty(pFaceDataList[i]))
			{
				continue;
			}
			var _datas = pFaceDataList[i].Split(new char[]{','});

			if(string.IsNullOrEmpty(_datas[0]))
			{
				continue;
			}

			var _type = (DesignFaceStep)(int)Enum.Parse(typeof(DesignFaceStep), _datas[0]);

			if(_dic.ContainsKey(_type))
			{
				_dic.Remove(_type);
			}
			// An entry with no comma throws IndexOutOfRangeException here, and a non-numeric value
			// throws FormatException; Enum.Parse above throws on an unknown step name.
			var _value = int.Parse(_datas[1]);
			_dic.Add(_type, _value);
		}

		return _dic;
	}

	public bool AllowUiTouch { get; set; }

	public bool SceneTranstionFinished { get; set; }

	public bool isCanDrag { get; set; }

	/// <summary>
	/// A call while the indicator is already showing is ignored, so the stored text is not
	/// replaced. The text is only kept in a field; the Handheld indicator itself is started with
	/// the small Android style.
	/// </summary>
	public void StartActivityIndicator(string pIndicatorText)
	{
		if (mIndicatorIsShowing)
		{
			return;
		}
		mIndicatorIsShowing = true;
		indicatorText = pIndicatorText;
		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Small);
		Handheld.StartActivityIndicator();

	}
	public void StopActivityIndicator()
	{
		if (!mIndicatorIsShowing)
		{
			return;
		}
		mIndicatorIsShowing = false;
		indicatorText = string.Empty;
		Handheld.StopActivityIndicator();
	}

	/// <summary>
	/// Passing true loads the shield prefab under the DialogCanvas child of this object's parent
	/// and starts the activity indicator. Passing false destroys the tracked mask, if any, and
	/// stops the indicator.
	/// </summary>
	public void ShowShieldMask(bool enableMask)
	{
		if (enableMask)
		{
			// FindChild searches only the direct children of the parent transform.
			canvasDialogTrans = this.transform.parent.FindChild("DialogCanvas");
			shieldMaskObj = Instantiate(Resources.Load("UIPrefabs/Shield_Mask", typeof(GameObject))) as GameObject;
			shieldMaskObj.transform.SetParent(canvasDialogTrans);
			shieldMaskObj.transform.localScale = Vector3.one;
			StartActivityIndicator(string.Empty);
		}
		else
		{
			if (shieldMaskObj != null)
			{
				Destroy(shieldMaskObj);
				shieldMaskObj = null;
			}
			StopActivityIndicator ();
		}
	}

	public bool IsUGUITouched
	{
		get
		{
			if (EventSystem.current == null)
			{
				return false;
			}

			// On iOS and Android the first touch's finger id is passed. Input.GetTouch(0) throws
			// when no touch is active, so on those platforms this should be read only during a
			// touch.
			if (Application.platform == RuntimePlatform.IPhonePlayer ||
			    Application.platform == RuntimePlatform.Android)
			{
				return EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId);
			}

			return EventSystem.current.IsPointerOverGameObject();
		}
	}

	IEnumerator TestCoro()
	{
		Debug.LogWarning("GameMainController - > 000");
		yield return new WaitForSeconds(10f);
		Debug.LogWarning("GameMainController - > 111");
	}


	public bool shouldShowInsterstitial { get; set; }

	/// <summary>
	/// Polls once per frame until the deadline. Time.time is scaled time, so the 180 seconds
	/// stretch while Time.timeScale is reduced and stop while it is zero.
	/// </summary>
	IEnumerator LimitInsterstitialShow()
	{
		float pLimitTime = Time.time + 180;


		while(pLimitTime > Time.time)
		{
			yield return new WaitForEndOfFrame();
		}

		shouldShowInsterstitial = true;
	}

	public bool GuideOver 
	{ 
		get
		{
			// Delegates to game data with the record's current guide index; isGuideOver below is
			// an alias.
			return gameData.isGuideOver (gameRecord.curGuideIndex);
		}
		
	}
	
	public bool isGuideOver
	{
		get
		{
			return GuideOver;
		}
		
	}

	private void DisableRateUsLimit()
	{
		isRegisterLocalNotification = false;
	}
	public bool ShowRateUs()
	{
		// Casts to the concrete RateUsService to read NeverShow; an injected service of another
		// type throws InvalidCastException.
		var rateUsServiceUnity = (RateUsService )rateUsService; 
		if (rateUsServiceUnity.NeverShow)
		{
			return false;
		}

		// Returns true only when the rate-us modal was actually queued, which needs the show scene
		// to be finished.
		if (gameData.showSceneFinished)
		{
			modalityManager.Add(new AppModalHandle("RateUsPrefab", IModalMaskType.NonMasked), true, false);
			return true;
		}
		else
		{
			return false;
		}
	}


	//Daily Gift Data
	public bool isDailyFinish
	{
		get
		{
			// True once nextDailyTime has been reached, because the remaining span is then zero or
			// negative.
			if (dailyRemaining.TotalSeconds > 0) return false;

			return true;
		}
	}
	
	public TimeSpan dailyRemaining
	{
		get
		{
			return gameRecord.nextDailyTime - DateTime.Now;
		}
	}
	public void SetNextDailyTime()
	{
		// Schedules the next gift giftTime hours from now and resets the invitation flag, so the
		// invitation can show again for the new cycle.
		gameRecord.nextDailyTime = DateTime.Now.AddHours(gameData.giftTime);
		gameRecord.dailyInvitationShowed = false;
	}

	public int curRankLevel
	{
		get 
		{ 
			// A negative rankValue counts as 99; other values are clamped to 1..99, then split
			// into bands of 20. For example, 0 gives 1, 45 gives 3, 99 gives 5 and -1 gives 5.
			int _RankValue = gameRecord.rankValue < 0 ? 99 : Mathf.Clamp(gameRecord.rankValue, 1, 99);

			int _pLeagueLevel = _RankValue / 20 + 1;

			return _pLeagueLevel;
		}
	}

	public int lastRank 
	{
		get;
		set;
	}

	public bool ShowRankUnlockPopup()
	{
		// Band 5 never shows the popup.
		if(curRankLevel > 4)
		{
			return false;
		}

		// The first call stores the current band and uses 5 as the previous one. Later calls
		// continue only when the stored band is greater than the current one. For example, stored
		// 4 and now 3 gives lastRank 4 and stores 3.
		if(!gameRecord.HasKey("RankUnlockKey"))
		{
			lastRank = 5;
			gameRecord.SetData("RankUnlockKey", curRankLevel);
		}else{
			if(gameRecord.GetInt("RankUnlockKey") <= curRankLevel)
			{
				return false;
			}		

			lastRank = gameRecord.GetInt("RankUnlockKey");
			gameRecord.SetData("RankUnlockKey", curRankLevel);
		}

		// The band is saved before the prefab load, so a missing prefab still uses up this
		// transition. The instance is created without a parent.
		var _prefab = Resources.Load<GameObject>("UIPrefabs/RankUpUnlockPrefab");

		if (_prefab == null)
		{
			return false;
		}

		Instantiate<GameObject>(_prefab);

		return true;
	}

	//---------------------------dressup-----------------
	public void SetDressupAchievements(string pDressId)
	{
		// Each id counts once; a repeated id returns before anything is recorded or reported.
		if(gameRecord.dressupAchievementsList.Contains(pDressId))
		{
			return;
		}

		gameRecord.dressupAchievementsList.Add(pDressId);
		// The in-place Add does not go through the property setter; this self-assignment does.
		gameRecord.dressupAchievementsList = gameRecord.dressupAchievementsList;



		string _pAchievementName =  string.Empty;
		// Tiers fire only when the count equals 10, 50 or 150 exactly. Ids are only ever added
		// here, so each tier is reached once.
		switch(gameRecord.dressupAchievementsList.Count)
		{
		case 10:
			_pAchievementName = "achievement_fashionista_i";
			break;

		case 50:
			_pAchievementName = "achievement_fashionista_ii";
			break;

		case 150:
			_pAchievementName = "achievement_fashionista_iii";
			break;


		}

		if(!string.IsNullOrEmpty(_pAchievementName))
		{
			// Each tier is logged as an analytics event and reported to the achievement service at
			// 100 percent progress.
			GamePluginManager.Instance.LogEvent("Achievement_" + _pAchievementName + "_Reached");
			TallenorGcGpgsService.Instance.SetAchievementProgressByName(_pAchievementName, 100);
			Debug.LogError("Achievement " + _pAchievementName);
		}
	}

//makeup
	public void SetMakeupAchievements(string pMakeupId)
	{
		// Same pattern as dress-up, with makeup ids and tiers at 10, 30 and 80.
		if(gameRecord.makeupAchievementsList.Contains(pMakeupId))
		{
			return;
		}
		gameRecord.makeupAchievementsList.Add(pMakeupId);
		gameRecord.makeupAchievementsList = gameRecord.makeupAchievementsList;

		string _pAchievementName =  string.Empty;
		switch(gameRecord.makeupAchievementsList.Count)
		{
		case 10:
			_pAchievementName = "achievement_makeovermagician_i";
			break;

		case 30:
			_pAchievementName = "achievement_makeovermagician_ii";
			break;

		case 80:
			_pAchievementName = "achievement_makeovermagician_iii";
			break;
		}
		
		if(!string.IsNullOrEmpty(_pAchievementName))
		{
			GamePluginManager.Instance.LogEvent("Achievement_" + _pAchievementName + "_Reached");
			TallenorGcGpgsService.Instance.SetAchievementProgressByName(_pAchievementName, 100);
			Debug.LogError("Achievement " + _pAchievementName);
		}
	}


	/// <summary>
	/// Same pattern with dance move indices and tiers at 3, 8 and 14.
	/// </summary>
	public void SetDanceMovesAchievements(int pIndex)
	{
		if(gameRecord.danceMovesAchievementsList.Contains(pIndex))
		{
			return;
		}
		
		gameRecord.danceMovesAchievementsList.Add(pIndex);
		gameRecord.danceMovesAchievementsList = gameRecord.danceMovesAchievementsList;
		
		string _pAchievementName =  string.Empty;
		switch(gameRecord.danceMovesAchievementsList.Count)
		{
		case 3:
			_pAchievementName = "achievement_choreographystar_i";
			break;
		
		case 8:
			_pAchievementName = "achievement_choreographystar_ii";
			break;
		
		case 14:
			_pAchievementName = "achievement_choreographystar_iii";
			break;
		}
		
		if(!string.IsNullOrEmpty(_pAchievementName))
		{
			GamePluginManager.Instance.LogEvent("Achievement_" + _pAchievementName + "_Reached");
			TallenorGcGpgsService.Instance.SetAchievementProgressByName(_pAchievementName, 100);
			Debug.LogError("Achievement " + _pAchievementName);
		}
	}

	/// <summary>
	/// Adds pNum to a counter saved under its own key, clamping the result at zero from below.
	/// Tiers match exactly 2, 5 and 20, so a step that jumps over a value misses that tier: going
	/// from 4 to 6 with pNum 2 never reports tier 5.
	/// </summary>
	public void SetGymAchievements(int pNum)
	{
		string _gymdata = "GymAchievements";
		
		if(!gameRecord.HasKey(_gymdata))
		{
			gameRecord.SetData(_gymdata, 0);
		}
		
		int _num = Mathf.Clamp(gameRecord.GetInt(_gymdata) + pNum, 0, int.MaxValue);
		gameRecord.SetData(_gymdata, _num);
		
		string _pAchievementName =  string.Empty;
		switch(_num)
		{
		case 2:
			_pAchievementName = "achievement_fitnessfreak_i";
			break;
		
		case 5:
			_pAchievementName = "achievement_fitnessfreak_ii";
			break;
		
		case 20:
			_pAchievementName = "achievement_fitnessfreak_iii";
			break;
		}
		
		if(!string.IsNullOrEmpty(_pAchievementName))
		{
			GamePluginManager.Instance.LogEvent("Achievement_" + _pAchievementName + "_Reached");
			TallenorGcGpgsService.Instance.SetAchievementProgressByName(_pAchievementName, 100);
			Debug.LogError("Achievement " + _pAchievementName);
		}
	}

	/// <summary>
	/// Same counter pattern as the gym method, with tiers at exactly 2, 8 and 16.
	/// </summary>
	public void SetHairSalonAchievements(int pNum)
	{
		string _hairsalondata = "HairSalonAchievements";
		
		if(!gameRecord.HasKey(_hairsalondata))
		{
			gameRecord.SetData(_hairsalondata, 0);
		}
		
		int _num = Mathf.Clamp(gameRecord.GetInt(_hairsalondata) + pNum, 0, int.MaxValue);		
		gameRecord.SetData(_hairsalondata, _num);

		
		string _pAchievementName =  string.Empty;
		switch(_num)
		{
		case 2:
			_pAchievementName = "achievement_hair_master_i";
			break;
		
		case 8:
			_pAchievementName = "achievement_hair_master_ii";
			break;

		case 16:
			_pAchievementName = "achievement_hair_master_iii";
			break;
		}
		
		if(!string.IsNullOrEmpty(_pAchievementName))
		{
			GamePluginManager.Instance.LogEvent("Achievement_" + _pAchievementName + "_Reached");
			TallenorGcGpgsService.Instance.SetAchievementProgressByName(_pAchievementName, 100);
			Debug.LogError("Achievement " + _pAchievementName);
		}
	}

	public void SetCrewsAchievements(int pIndex)
	{
	}

	public void SetLeagueAchievements()
	{
		if(gameRecord.rankValue < 0)
		{
			return;
		}

		// Unlike curRankLevel there is no clamp: rankValue 45 gives band 3. Bands 1, 3 and 4 each
		// have one achievement, guarded by a saved key so it is reported only once; other bands
		// report nothing.
		int _pLeagueLevel = gameRecord.rankValue / 20 + 1;
		switch(_pLeagueLevel)
		{
			case 4:
			if(!gameRecord.HasKey("LeagueAchievements_4"))
			{	
				gameRecord.SetData("LeagueAchievements_4", 0);
				TallenorGcGpgsService.Instance.SetAchievementProgressByName("achievement_risingstar", 100);
				GamePluginManager.Instance.LogEvent("Achievement_achievement_risingstar_Reached");
				Debug.LogError("Achievement achievement_risingstar");
			}
			break;
			
			case 3:
			if(!gameRecord.HasKey("LeagueAchievements_3"))
			{	
				gameRecord.SetData("LeagueAchievements_3", 0);
				TallenorGcGpgsService.Instance.SetAchievementProgressByName("achievement_shooting_star", 100);
				GamePluginManager.Instance.LogEvent("Achievement_achievement_shooting_star_Reached"); 
				Debug.LogError("Achievement achievement_shooting_star");
			}
			break;
			
			case 1:
			if(!gameRecord.HasKey("LeagueAchievements_1"))
			{	
				gameRecord.SetData("LeagueAchievements_1", 0);
				TallenorGcGpgsService.Instance.SetAchievementProgressByName("achievement_super_star", 100);
				GamePluginManager.Instance.LogEvent("Achievement_achievement_super_star_Reached"); 
				Debug.LogError("Achievement achievement_super_star");
			}
			break;
		}
	}
//-----rank player Data----//
	void InitRankPlayerVideoDatas()
	{
		// Seeds the list only when it is empty, with one generated entry per rank player name.
		if(gameRecord.RankVideoList.Count < 1)
		{
			int _i = 1;

			for (int i = 0; i < gameData.GetRankPlayerNames.Length; i++) 
			{
				var _recordVdieoData = CreateRandomVideoData();
				_recordVdieoData.showName = gameData.GetRankPlayerNames[i];
				// Index i uses table entry i while the table is long enough; past its end, the
				// last entry is used plus 5 per extra step. With three entries, i = 5 gives
				// value[2] + 3 * 5. Fan counts follow the same rule in steps of 2000. Both tables
				// must be non-empty.
				int _id = gameData.GetRankShowsNum.Length > i ? i : gameData.GetRankShowsNum.Length - 1;
				int _num = gameData.GetRankShowsNum[_id] + (i - _id) * 5;

				_recordVdieoData.showTimesIndex =  _num;

				_id = gameData.GetRankFansLevelsNum.Length > i ? i : gameData.GetRankFansLevelsNum.Length - 1;

				_num = gameData.GetRankFansLevelsNum[_id] + (i - _id) * 2000;
				_recordVdieoData.fansNum = _num;

				// Avatars cycle through head_1 to head_50 and then start again at head_1.
				_recordVdieoData.avatarImage = "50head/head_" + _i.ToString();
				_i ++;
				if(_i == 51)
				{
					_i = 1;
				}
				var _json = JsonMapper.ToJson(_recordVdieoData);
				gameRecord.RankVideoList.Add(_json);
			}
			gameRecord.RankVideoList = gameRecord.RankVideoList;
		}
	}

	public int GetRankPlayerCount { get { return gameRecord.RankVideoList.Count; } }


	public RecordVideoData GetRecordVideoDataByIndex(int pIndex)
	{
		var _json = GetRecordVideoStringByIndex(pIndex);

		// An empty string, returned for an out-of-range index, yields a default-constructed entry
		// instead of a parse.
		var _dataObj = string.IsNullOrEmpty(_json) ? new RecordVideoData() : JsonMapper.ToObject<RecordVideoData>(_json);


		return _dataObj;
	}

	public string GetRecordVideoStringByIndex(int pIndex)
	{
		// Only the upper bound is checked; pIndex must be non-negative.
		var _dataObj = gameRecord.RankVideoList.Count > pIndex ? gameRecord.RankVideoList[pIndex] : string.Empty;

		return _dataObj;
	}

	/// <summary>
	/// Deserialises entries in order until the first name match and returns that entry's raw JSON,
	/// or an empty string when nothing matches.
	/// </summary>
	public string GetRecordVideoDataByShowName(string pName)
	{
		var _data = string.Empty;

		for (int i = 0; i < gameRecord.RankVideoList.Count; i++) 
		{
			string temp = gameRecord.RankVideoList[i];
			RecordVideoData tempData = JsonMapper.ToObject<RecordVideoData>(temp);

			if(tempData.showName == pName)
			{
				_data = temp;
				break;
			}
		}
		return _data;
	}

	public void RefreshRankDataByLeagueThree()
	{
		List<RecordVideoData> _allList = new List<RecordVideoData> ();

		
		for (int i = 0; i < GetRankPlayerCount; i++)
		{
			var _recordVData = GetRecordVideoDataByIndex(i);

			_allList.Add(_recordVData);
		}
		// After sorting by fans, highest first, position 71 is set to 20 above position 70. The
		// saved list therefore has that pair out of order, and it needs at least 72 entries.
		_allList = _allList.OrderByDescending (item => item.fansNum).ToList ();		
	
		_allList[71].fansNum = _allList[70].fansNum + 20;
		
		List<string> _result = new List<string>();
		for (int i = 0; i < _allList.Count; i++)
		{		
			_result.Add(JsonMapper.ToJson(_allList[i]));
		}
		gameRecord.RankVideoList = _result;
	}

	public void RefreshRankDataByLeagueFour()
	{
		List<RecordVideoData> _allList = new List<RecordVideoData> ();

		
		for (int i = 0; i < GetRankPlayerCount; i++)
		{
			var _recordVData = GetRecordVideoDataByIndex(i);

			_allList.Add(_recordVData);
		}
		_allList = _allList.OrderByDescending (item => item.fansNum).ToList ();		

		// Picks two different positions from 72 to 99 (the int Range excludes 100) and sets their
		// fans just above the player's: fansValue 1000 gives 1012 and 1051. This needs at least
		// 100 entries.
		int _mLastIndex = -1;
		for (int i = 0; i < 2; i++)
		{
			int _curIndex = UnityEngine.Random.Range(72,100);
			while(_curIndex == _mLastIndex)
			{
				_curIndex = UnityEngine.Random.Range(72,100);
			}
			_mLastIndex = _curIndex;

			_allList[_mLastIndex].fansNum = gameRecord.fansValue + 12 + 27*i;
		}

		List<string> _result = new List<string>();
		for (int i = 0; i < _allList.Count; i++)
		{		
			_result.Add(JsonMapper.ToJson(_allList[i]));
		}
		gameRecord.RankVideoList = _result;
	}
	
	public void RefreshRankRecordVideos()
	{
		// Nothing moves until the player has a rank and at least five completed shows.
		if(gameRecord.rankValue < 0)
		{
			return;
		}
		if(gameRecord.ShowCompleteTimes < 5)
		{
			return;
		}

		TimeSpan isElapseTime = DateTime.Now - gameRecord.CloseAppTime;

		float _closeHours = (float)isElapseTime.TotalHours;

		// About 0.7 entries change per hour closed, capped at 15: 10 hours gives 7, 30 hours gives
		// 15, and a negative span gives 0.
		int _count = Mathf.RoundToInt(Mathf.Clamp(_closeHours * 0.7f, 0, 15));


		List<int> _tempList = new List<int>();
		List<RecordVideoData> _allList = new List<RecordVideoData> ();

	

		
		for (int i = 0; i < GetRankPlayerCount; i++)
		{
			var _recordVData = GetRecordVideoDataByIndex(i);
			
			_allList.Add(_recordVData);
		}

		// The player's own entry is inserted only to find their sorted position; it is removed
		// again before saving.
		RecordVideoData _myData = new RecordVideoData ();
		_myData.fansNum = gameRecord.fansValue;
		_allList.Add (_myData);

		_allList = _allList.OrderByDescending (item => item.fansNum).ToList ();		
		int _myRankIndex = _allList.IndexOf (_myData);

		// Draws _count distinct positions, which can include the player's. The retry loop relies
		// on _count not exceeding the list size.
		for (int i = 0; i < _count; i++)
		{
			int _pIndex = UnityEngine.Random.Range(0, _allList.Count) ;

			while(_tempList.Contains(_pIndex))
			{
				_pIndex = UnityEngine.Random.Range(0, _allList.Count) ;
			}

			 _tempList.Add (_pIndex);
		}

		for (int i = 0; i < _tempList.Count; i++) 
		{
			int _nRankIndex = _tempList[i];
			if(_nRankIndex == _myRankIndex)
			{
				continue;
			}

			// Within the first 24 hours only rivals already above the player's fan count gain;
			// after that any drawn rival can gain.
			if(_closeHours < 24 && _allList[_nRankIndex].fansNum <= gameRecord.fansValue)
			{
				continue;
			}

			// Gains shrink with league position in the sorted list: position 45 is league 3, with
			// a cap of 600, giving 100..599. League 1 gets up to 899 and league 5 up to 449.
			int _leagueIndex = _nRankIndex / 20 + 1;
			int _addNum = 900 - 150 * (_leagueIndex - 1);
			int _randomNum = UnityEngine.Random.Range(100, _addNum);

			_allList[_nRankIndex].fansNum += _randomNum;

			string _showName = _allList[_nRankIndex].showName;
			int _index = _allList[_nRankIndex].showTimesIndex;
			int _num = _allList[_nRankIndex].fansNum;
			string _avatar = _allList[_nRankIndex].avatarImage;
			// The rival gets a freshly generated look but keeps its name, show count, new fan
			// total and avatar, and is flagged isNew.
			_allList[_nRankIndex] = CreateRandomVideoData();
			_allList[_nRankIndex].showName = _showName; 
			_allList[_nRankIndex].showTimesIndex = _index; 
			_allList[_nRankIndex].fansNum = _num;
			_allList[_nRankIndex].isNew = true;
			_allList[_nRankIndex].avatarImage = _avatar; 
		}
		// The list is not re-sorted after the draws, so the index found before them still points
		// at the player's entry.
		_allList.RemoveAt (_myRankIndex); 
		
		List<string> _result = new List<string>();
		for (int i = 0; i < _allList.Count; i++)
		{		
			_result.Add(JsonMapper.ToJson(_allList[i]));
		}
		gameRecord.RankVideoList = _result;
	}

	public RecordVideoData CreateRandomVideoData()
	{
		RecordVideoData _recordVideoData = new RecordVideoData ();	
		
		// Depends on the dress controller singleton for random outfits; empty makeup ids are
		// dropped.
		var _allClothIds = GamePlayerDressController.Instance.RandomCharacterDress (true);
		for (int j = 0; j < _allClothIds.Count; j++)
		{										
			_recordVideoData.allCloths.Add (_allClothIds[j]);
		}
		var _allMakeup = GamePlayerDressController.Instance.RandomCharacterMakep (false);
		for (int j = 0; j < _allMakeup.Count; j++) 
		{
			if(string.IsNullOrEmpty(_allMakeup[j]))
			{
				continue;
			}

			_recordVideoData.allMakeupTools.Add (_allMakeup[j]);
		}

		var _sceneModels = new string[]{"dance_scene_stage_0", "dance_background_0", "Light_scene_0"};
		_recordVideoData.sceneModels.Add ("stage_001_box");
		for (int j = 0; j < _sceneModels.Length; j++) 
		{
			// Each scene model gets a suffix from 1 to 4, because the int Range excludes 5; for
			// example dance_scene_stage_03.
			_recordVideoData.sceneModels.Add (_sceneModels[j] + UnityEngine.Random.Range(1, 5));
		}
		_recordVideoData.sceneModels.Add ("opera_stage_music_0" + UnityEngine.Random.Range(1, 5));

		int[] _indexA = new int[7]{0,1,2,3,4,5,6}; 
		int[] _indexB = new int[7]{7,8,9,10,11,12,13};

		// Four animation slots: with a random value above 0.7 (about 30 percent) an index from
		// 0..6 is taken, otherwise one from 7..13.
		for (int j = 0; j < 4; j++) 
		{
			int a = _indexA[UnityEngine.Random.Range(0, _indexA.Length)];
			int b = _indexB[UnityEngine.Random.Range(0, _indexB.Length)];
			int inda = UnityEngine.Random.value > 0.7f ? a : b;
			_recordVideoData.animOrderIndex.Add( inda );
		}

		var _charFireData = new string[]{"Particle_firework_01", "Particle_fire_01", "Particle_star_01"};


		// Builds "time,name" timeline entries. Each name has a 20 percent chance at the current
		// time, and the time then advances by 2..14 per name plus one per outer step. The inner
		// loop does not recheck the bound, so times can end up past it.
		for (int i = 10; i < 60; i++) //firework
		{
			for (int j = 0; j < _charFireData.Length; j++) 
			{
				if(UnityEngine.Random.value < 0.2f)
				{
					_recordVideoData.danceEffectData.Add(i.ToString() + "," + _charFireData[j]);
				}
				i += UnityEngine.Random.Range(2, 15);
			}
		}

		var _charLightData = new string[]{"Light_Effect_1", "Light_Effect_2", "Light_Effect_3"};
		for (int i = 2; i < 60; i++) //light effect
		{
			for (int j = 0; j < _charLightData.Length; j++) 
			{
				if(UnityEngine.Random.value < 0.2f)
				{
					_recordVideoData.danceEffectData.Add(i.ToString() + "," + _charLightData[j]);
				}
				i += UnityEngine.Random.Range(2, 15);
			}
		}

		var _charEffectData = new string[]{"Character_Effect_1", "Character_Effect_2", "Character_Effect_3"};
		for (int i = 10; i < 50; i++) //character Effect
		{
			for (int j = 0; j < _charEffectData.Length; j++) 
			{
				if(UnityEngine.Random.value < 0.2f)
				{
					_recordVideoData.danceEffectData.Add(i.ToString() + "," + _charEffectData[j]);
				}
				i += UnityEngine.Random.Range(2, 15);
			}
		}

		var _viewerEffectData = new string[]{"Viewer_Effect_1", "Viewer_Effect_2"};
		for (int i = 10; i < 80; i++) //viewer Effect
		{
			for (int j = 0; j < _viewerEffectData.Length; j++) 
			{
				if(UnityEngine.Random.value < 0.2f)
				{
					_recordVideoData.danceEffectData.Add(i.ToString() + "," + _viewerEffectData[j]);
				}
				i += UnityEngine.Random.Range(2, 15);
			}
		}

		// About 30 percent of steps skip ahead by 10..20. Otherwise the time is recorded and skips
		// ahead by 70..89, so for example 0 is recorded and the next check is near 76.
		for (int i = 0; i < 80; i++) 
		{
			if(UnityEngine.Random.value > 0.7)
			{
				i += UnityEngine.Random.Range(10, 21);
			}
			else
			{
				_recordVideoData.cheerAudioList.Add(i);
				i += UnityEngine.Random.Range(70, 90);
			}
		}
		
		var _morphIndex = new DesignFaceStep[]{DesignFaceStep.Eye, DesignFaceStep.Face, DesignFaceStep.Mouth, DesignFaceStep.Nose, DesignFaceStep.Skin};
		
		for (int j = 0; j < _morphIndex.Length; j++) 
		{
			// Each morph entry uses the same "Step,value" form that GetRecordDesignFaceData
			// parses, with values 0..5.
			_recordVideoData.morphData.Add (_morphIndex [j] + "," + UnityEngine.Random.Range (0, 6));
		}
		

		_recordVideoData.rolesPosIndex = new List<int>(){ 0, 1, 2 };
		
		// The int Range excludes its upper bound, so with two or more crew groups the index stays
		// below Count - 1 and the coloured branch runs. Shorter lists fall to all-zero skins.
		_recordVideoData.crewIndex = UnityEngine.Random.Range (0, gameData.crewGroupsList.Count - 1);
		
		if(_recordVideoData.crewIndex < gameData.crewGroupsList.Count - 1)
		{
			var _crewType = gameData.crewGroupsList[_recordVideoData.crewIndex];
			
			_recordVideoData.crewSkinIndex = new List<int>()
			{
				_crewType[0].colorIndex, 
				_crewType[1].colorIndex, 
				_crewType[2].colorIndex, 
				_crewType[3].colorIndex, 
				_crewType[4].colorIndex 
			};
		}
		else{
			_recordVideoData.crewSkinIndex = new List<int>()
			{
				0, 
				0, 
				0, 
				0, 
				0 
			};
		}

		return _recordVideoData;
	}

	public int GetCurrentRankLevel()
	{
		int _rankId = 99;
		
		List<RankList> _ranklist = new List<RankList>();

		Dictionary<int, RankList> _dic = new Dictionary<int, RankList>();
		
		// Stored entries are added in reverse order and the player last, using ShowVideoTotalNum.
		// OrderByDescending is stable, so on equal fans the player sorts below the rivals. The
		// result is the player's zero-based position.
		for (int k = GetRankPlayerCount - 1; k >= 0; k--) 
		{
			RecordVideoData _recordVideoData = GetRecordVideoDataByIndex(k);
			
			_ranklist.Add (new RankList (_recordVideoData.showName, _recordVideoData.showTimesIndex, _recordVideoData.fansNum, false, k));
		}
		_ranklist.Add (new RankList (gameData.curCharacterName, gameRecord.ShowVideoTotalNum, gameRecord.fansValue, true, 0));
		_ranklist = _ranklist.OrderByDescending (s => s.playerFans).ToList ();
		for (int i = 0; i < _ranklist.Count; i++) 
		{
			if(_ranklist[i].isMy)
			{
				_rankId = i;
				_dic.Add(Mathf.Clamp(i, 1, 99), _ranklist[i]);
				break;
			}
		}
		
		return _rankId;
	}

	public int GetCurrentRealRankLevel()
	{
		int _realRanking = GetCurrentRankLevel();
		_realRanking = Mathf.Clamp(_realRanking, 0, 99);
		// The position is clamped to 99, then split into 20 per league: position 45 is rank 6 in
		// league 3, and position 0 is rank 1 in league 1.
		_realRanking = _realRanking % 20 + 1;
		return _realRanking;
	}
	public int GetCurrentLeageLevel()
	{
		int _realRanking = GetCurrentRankLevel();
		_realRanking = Mathf.Clamp(_realRanking, 0, 99);
		_realRanking = _realRanking / 20 + 1;
		return _realRanking;
	}

	public bool TipDialogIsShow
	{
		get
		{
			return tipDialogUI != null;
		}
	}


	public void ShowTipDialogUI(string pText, int pCornorIndex)
	{
		GameObject _tdgUIObj = Resources.Load<GameObject>("UIPrefabs/GameTipDialogPrefab");

		if (_tdgUIObj == null)
		{
			return;
		}

		// The dialog is parented to dialogParentCanvas with zero offsets and unit scale before the
		// signal sends it the text and corner.
		tipDialogUI = GameObject.Instantiate<GameObject>(_tdgUIObj);
		tipDialogUI.transform.SetParent(dialogParentCanvas.transform);
		tipDialogUI.transform.localScale = Vector3.one;
		tipDialogUI.GetComponent <RectTransform > ().offsetMin = Vector2.zero;
		tipDialogUI.GetComponent <RectTransform > ().offsetMax = Vector2.zero;
		showOrHideTipDialogSignal.Dispatch(pText, pCornorIndex);

	}

	public void HideTipDialogUI()
	{
		// Only dispatches empty text; it does not destroy the dialog or clear tipDialogUI.
		showOrHideTipDialogSignal.Dispatch(string.Empty, 0);
	}

	private void AddBehavior()
	{
		GameObject behaviorInfores = new GameObject("BehaviorInfo");
		behaviorInfores.transform.parent = transform;
		behaviorInfores.AddComponent<CCBehavior>();
	}

	public bool getCurSceneLock
	{
		get
		{
			bool _isLock = false;

			// Photo, Clinic and Spa are locked until their store product is purchased; every other
			// scene is unlocked. getSceneLockById applies the same rule to a given id.
			switch(gameData.CurSceneID)
			{
				case GameSceneID.Photo:
				case GameSceneID.Clinic:
				case GameSceneID.Spa:
					var productId = gameData.GetProductIdBySceneId(gameData.CurSceneID);
					_isLock = !(TallenorStoreService.Instance.IsPurchasedByProductId(productId));
				break;

				default:
				_isLock = false;
				break;
			}

			return _isLock;
		}
	}

	public bool getSceneLockById(GameSceneID pSceneId)
	{
		switch(pSceneId)
		{
			case GameSceneID.Photo:
			case GameSceneID.Clinic:
			case GameSceneID.Spa:
			var productId = gameData.GetProductIdBySceneId(pSceneId);
			return !(TallenorStoreService.Instance.IsPurchasedByProductId(productId));

			default:
			return false;
		}
	}


	public void SetTouchEnable(bool enable)
	{
		m_ScreenMask.SetTouchEnable(enable);
	}

	public bool GetTouchEnable()
	{
		return !m_ScreenMask.IsMaskPresent;
	}

	private bool openMiniStore = false;
	private void onShowLockMaskEvent(bool pAutoOpenStore)
	{
		if (openMiniStore)
		{
			return;
		}

		// The flag is set before the coroutine starts and cleared at end of frame, so repeated
		// signals within one frame queue at most one lock popup.
		openMiniStore = true;

		StartCoroutine(ShowMiniStore(pAutoOpenStore));
	}

	IEnumerator ShowMiniStore(bool pAutoToStore)
	{
		if (getCurSceneLock)
		{
			// The lock mask is queued only while the current scene is locked; with auto-open
			// requested it also dispatches 1 on the mini-store signal.
			modalityManager.Add(new AppModalHandle("SceneLockMaskPerfab", IModalMaskType.NonMasked), true, false);

			if (pAutoToStore)
			{
				TallenorSignals.sceneLockAutoToMiniStore.Dispatch(1);
			}
		}

		yield return new WaitForEndOfFrame();

		openMiniStore = false;
	}


	public void ShowPopup(string name, IModalMaskType type = IModalMaskType.Masked)
	{
		// Both store prefabs force NonMasked whatever type is passed and set the store type first;
		// any other name uses the given type.
		switch(name)
		{
		case "NormalStorePrefab":
			gameData.curTallenorStoreType = TallenorStoreType.Normal;
			type = IModalMaskType.NonMasked;
			break;
		case "MiniStorePrefab":
			type = IModalMaskType.NonMasked;
			gameData.curTallenorStoreType = TallenorStoreType.Mini;
			break;
		}

		Debug.LogFormat ("name : " + name + "   IsModalPresent :" + modalityManager.IsModalPresent);

		modalityManager.Add(new AppModalHandle(name, type), true, false);
	}

	AudioSource selfAudio;

	public AudioSource audioSource
	{
		get
		{
			// Adds an AudioSource on first use, with playOnAwake off so it stays silent until
			// PlaySound.
			if (selfAudio == null)
			{
				selfAudio = gameObject.AddComponent<AudioSource>();
				selfAudio.playOnAwake = false;
			}
			return selfAudio;
		}
	}


	public void PlaySound(string pSound, bool pIsLoop = false)
    {
		// When the music layer is muted the call returns without touching the clip, loop flag or
		// playback.
		if (soundManager.IsLayerMuted(SoundLayer.Music))
        {
            return;
        }

		audioSource.clip = Resources.Load<AudioClip>(pSound);
		audioSource.loop = pIsLoop;
		audioSource.Play();
    }

	public void StopSound()
	{
		// Unlike PlaySound and PauseSound, stopping ignores the mute state.
		audioSource.Stop();
	}

	public void PauseSound(bool pPause)
	{
		if (soundManager.IsLayerMuted(SoundLayer.Music))
		{
			return;
		}

		if(pPause)
		{
			audioSource.Pause();
		}
		else
		{
			audioSource.UnPause();
		}
	}

}
