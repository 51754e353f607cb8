/*
 * Shows one row of a ranking list and handles taps on the row, its video icon, its avatar and its
 * player name. OnRegister wires these taps, adding Button components where they are missing, and
 * caches the avatar Image. initInfo captures the default background once; setMyRank styles the
 * player's own row, SetVideoData fills another entry from the controller, and ResetRankBG restores
 * the plain look. A video tap stores the chosen name in shared GameData, dispatches the popup
 * signal, counts watches in the record state model and logs an analytics event. Button-name
 * signals then link the row to video playback and to the edit-name modal.
 */
using System.Collections.Generic;
using strange.extensions.mediation.impl;
using strange.extensions.command.impl;
using strange.extensions.injector.api;
using TabTale;
using UnityEngine.UI;
using UnityEngine.Events;
using LitJson;
using UnityEngine;

public class RankItemView : GameView {

    [SerializeField]
    private Color32 m_MyRankItemSelectColor = new Color32(244, 79, 21, 255);
    /// <summary>
    /// Replaced in AddListeners by the Text colors, so ResetRankBG can restore them after setMyRank
    /// recolors the texts.
    /// </summary>
    private Color32 recordNameColor = Color.white, recordFansColor = Color.white;
    public Text mPlayerName, mPlayerFans, mPlayerShows;
    public GameObject videoButton;
    public Sprite mMyRankItemBG;
    private Sprite mDefaultItemBG;
    [Inject]
    public GamePluginManager pluginManager { get; set; }

    [Inject]
    public GameData gameData { get; set; }

    [Inject]
    public GameRecordStateModel recordStateModel { get; set; }

    [Inject]
    public GameLoadLevelSignal loadLevelSignal { get; set; }

    [Inject]
    public GameMainController mainController { get; set; }

    [Inject]
    public IModalityManager modalityManager { get; set; }

    [Inject]
    public SoundManager soundManager { get; set; }

    public string selfName = string.Empty;
    private string curCharacterNameString = string.Empty;

    /// <summary>
    /// Guards initInfo so the default background is captured only on the first call.
    /// </summary>
    private bool isinit;
    /// <summary>
    /// Selects own-row behavior: avatar and name taps act only when true, and the new-video badge
    /// is always hidden.
    /// </summary>
    public bool isMy = false;
    public int fansNum = 0;
    /// <summary>
    /// Used only to build the league and position strings for the analytics event.
    /// </summary>
    public int rankValue = 0;

    /// <summary>
    /// Reads the current Text colors, so mPlayerName and mPlayerFans must already be assigned when
    /// listeners are added.
    /// </summary>
    protected override void AddListeners() {

        base.AddListeners();
        TallenorSignals.TallenorCharacterNameChangeSingal.AddListener(CharacterNameChangeEvent);
        recordNameColor = mPlayerName.color;
        recordFansColor = mPlayerFans.color;
        
    }

    protected override void RemoveListeners() {

        TallenorSignals.TallenorCharacterNameChangeSingal.RemoveListener(CharacterNameChangeEvent);
        // Also removes the button-name listener, because OnVideoButtonClick and
        // onPlayerNameClickEvent may have added it.
        TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(onNameButtonClickEvent);
        base.RemoveListeners();

    }

    protected override void OnRegister() {
        
        base.OnRegister();

        lineBgImage = GetComponent<Image>();
        lineBgImage.raycastTarget = false;
        // A tap on the whole row also goes to OnVideoButtonClick. That handler returns early
        // unless the video button is active, so the row starts a video only when one is available.
        GetComponent<Button>().onClick.AddListener(OnVideoButtonClick);

        if(videoButton == null) {

            videoButton = this.transform.FindChild("Image_Video").gameObject;

        }

        var butn = videoButton.GetComponent<Button>();
        if(butn == null) {

            butn = videoButton.AddComponent<Button>();

        }

        butn.transition = Selectable.Transition.None;
        butn.onClick.AddListener(OnVideoButtonClick);

        if(avatarButton == null) {

            avatarButton = this.transform.FindChild("Image_Avatar_BG").gameObject;
            // The avatar's inner image stops taking raycasts so taps reach the background's
            // Button.
            avatarButton.transform.GetChild(0).GetComponent<Image>().raycastTarget = false;

        }

        butn = avatarButton.GetComponent<Button>();
        if(butn == null) {

            butn = avatarButton.AddComponent<Button>();

        }

        butn.transition = Selectable.Transition.None;
        butn.onClick.AddListener(onAvatarButtonClickEvent);

        // The name text gets its own Button so tapping the name can open editing. OnUnRegister
        // destroys this component instead of removing the listener.
        butn = mPlayerName.GetComponent<Button>();
        if(butn == null) {

            butn = mPlayerName.gameObject.AddComponent<Button>();

        }


        butn.transition = Selectable.Transition.None;
        butn.onClick.AddListener(onPlayerNameClickEvent);

        // The avatar picture is taken as the first child of the avatar button.
        avatarImage = avatarButton.transform.GetChild(0).GetComponent<Image>();
        recordAvatarSprite = avatarImage.sprite;

    }
    protected override void OnUnRegister() {

        Button rowButton = GetComponent<Button>();
        if(rowButton != null) {

            rowButton.onClick.RemoveListener(OnVideoButtonClick);

        }

        if(videoButton != null) {

            Button butn = videoButton.GetComponent<Button>();
            if(butn != null) {

                butn.onClick.RemoveListener(OnVideoButtonClick);

            }

            videoButton = null;

        }

        if(avatarButton != null) {

            Button butn = avatarButton.GetComponent<Button>();
            if(butn != null) {

                butn.onClick.RemoveListener(onAvatarButtonClickEvent);

            }

            avatarButton = null;

        }

        if(mPlayerName != null) {

            Button butn = mPlayerName.gameObject.GetComponent<Button>();
            if(butn != null) {

                Destroy(butn);

            }

        }

        recordAvatarSprite = null;
        // avatarImage is nulled here, which is what ProcessAvatarImageDownload checks to skip
        // downloads that finish after unregistering.
        avatarImage.sprite = null;
        avatarImage = null;

        base.OnUnRegister();
    }


    /// <summary>
    /// Must run before ResetRankBG, which otherwise assigns a null sprite.
    /// </summary>
    public void initInfo() {

        if(isinit) {

            return;

        }
        isinit = true;
        mDefaultItemBG = GetComponent<Image>().sprite;
    }

    //我的数据
    public void setMyRank() {

        // The icon is hidden first and shown again only when a saved video exists and
        // CaneShowVideo allows it.
        videoButton.SetActive(false);

        var videoData = GetRankVideoData();
        if(CaneShowVideo(videoData)) {

            // -1 is not a list index. The write-back to RankVideoList in OnVideoButtonClick runs
            // only when isMy is false.
            targetVideoIndex = -1;
            targetVideoData = videoData;

            if(videoButton != null) {

                videoButton.SetActive(true);

            }

        }
        
        // The own row takes taps on the avatar and name but not on its background. ResetRankBG
        // reverses these settings.
        avatarButton.GetComponent<Image>().raycastTarget = true;
        mPlayerName.GetComponent<Text>().raycastTarget = true;

        lineBgImage.raycastTarget = false;
        GetComponent<Image>().sprite = mMyRankItemBG;
        mPlayerName.text = gameData.curCharacterName;
        mPlayerName.color = m_MyRankItemSelectColor;
        mPlayerFans.color = m_MyRankItemSelectColor;

        SetNewVideoFlag(false);

        // The small avatar is loaded from the persistent data path by a coroutine, and the result
        // is applied in ProcessAvatarImageDownload.
        string url = pluginManager.GetTexturePersistentDataPath(pluginManager.characterAvatarImagePathForSmall);
        StartCoroutine(pluginManager.ProcessDownloadImage(url, ProcessAvatarImageDownload));

    }

    public void ResetRankBG() {

        GetComponent<Image>().sprite = mDefaultItemBG;

        lineBgImage.raycastTarget = true;

        avatarButton.GetComponent<Image>().raycastTarget = false;
        mPlayerName.GetComponent<Text>().raycastTarget = false;

        mPlayerName.color = recordNameColor;
        mPlayerFans.color = recordFansColor;

    }


    private RecordVideoData targetVideoData;
    private int targetVideoIndex;
    private Image lineBgImage;
    /// <summary>
    /// For the own row only the avatar scale is set. Otherwise the record at pIndex drives the
    /// badge and the avatar texture, which is loaded from Resources by the record's avatarImage
    /// path and given a centered pivot.
    /// </summary>
    public void SetVideoData(int pIndex) {

        if(isMy) {

            avatarImage.transform.localScale = new Vector2(1.26f, 1.26f);
            return;

        }

        targetVideoIndex = pIndex;
        targetVideoData = mainController.GetRecordVideoDataByIndex(pIndex);

        SetNewVideoFlag(targetVideoData.isNew);

        Texture2D t = Resources.Load<Texture2D>(targetVideoData.avatarImage);
        avatarImage.sprite = Sprite.Create(t, new Rect(0, 0, t.width, t.height), Vector3.one * 0.5f);
        avatarImage.transform.localScale = new Vector2(1.26f, 1.26f);
        avatarImage.SetNativeSize();

    }

    private void OnVideoButtonClick() {

        // Guards the row-wide click, which shares this handler with the icon.
        if(videoButton == null || !videoButton.activeSelf) {

            return;

        }

        soundManager.PlaySound(CustomSoundMapping.Map.CommonButtonClick, TabTale.SoundLayer.Main);

        if(!isMy) {

            if(targetVideoData.isNew) {

                targetVideoData.isNew = false;
                // The updated record is serialized back into its slot. The list is then reassigned
                // to its own property so that its setter runs for the change.
                recordStateModel.RankVideoList[targetVideoIndex] = JsonMapper.ToJson(targetVideoData);
                recordStateModel.RankVideoList = recordStateModel.RankVideoList;

                SetNewVideoFlag(targetVideoData.isNew);

            }

        }

        // Compared later in onNameButtonClickEvent to decide which row starts playback.
        gameData.curVideoName = mPlayerName.text;
        gameData.showVideoPopupSignal.Dispatch(targetVideoData);

        //打点

        //统计播放视频次数
        string sKey = "RankVideoWatchedNum";
        // Counts every video tap across rows, starting at 1 when the key is absent.
        int iCount = 1;
        if(!recordStateModel.HasKey(sKey)) {

            recordStateModel.SetData(sKey, 1);

        } else {

            iCount = recordStateModel.GetInt(sKey) + 1;

            recordStateModel.SetData(sKey, iCount);

        }

        Dictionary<string, object> data = new Dictionary<string, object>();

        string name = isMy ? gameData.curCharacterName : targetVideoData.showName;
        // rankValue is clamped to 1..99, then divided by 20 and increased by 1, giving a league
        // index from 1 to 5. For example, 45 gives 45/20+1 = 3 ("Medium") with suffix 45%20+1 = 6,
        // so the name ends "_Medium_6". The suffix uses the unclamped value, so 0 gives
        // "_Master_1".
        int index = Mathf.Clamp(rankValue, 1, 99) / 20 + 1;
        name += "_" + GetLeagueNameByIndex(index) + "_" + (rankValue % 20 + 1).ToString();

        data.Add("Character", name);
        data.Add("Player_League", GetLeagueNameByIndex(index));
        data.Add("Videos_per_User_Count", iCount);

        pluginManager.LogEvent("Rank_Watch_Video_Clicked", data);

        pluginManager.ShowSceneStartDurationFlurry("Videos_Watch");
        pluginManager.SceneEntryRecord("Videos_Watch");

        // Waits for the popup's play button. Rows whose name does not match unsubscribe on that
        // press.
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(onNameButtonClickEvent);

    }

    /// <summary>
    /// The video button's first child is the new-video badge.
    /// </summary>
    private void SetNewVideoFlag(bool pHaveNew) {

        pHaveNew = isMy ? false : pHaveNew;
        videoButton.transform.GetChild(0).gameObject.SetActive(pHaveNew);

    }
    //已经点击了视频的开始按钮
    private void onNameButtonClickEvent(string pName) {

        switch(pName) {

            // Only the row whose name matches curVideoName dispatches playback, and it stays
            // subscribed.
            case "VotingStartPlayButton":

                if(gameData.curVideoName == mPlayerName.text) {

                    gameData.playPopupVideoSignal.Dispatch(null);

                } else {

                    TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(onNameButtonClickEvent);

                }

                break;

            //头像编辑中的昵称修改完成
            case "HomeEditNameOk":

                if(isMy) {

                    TallenorSignals.tallenorUIButtonNameSignal.RemoveListener(onNameButtonClickEvent);
                    gameData.refreshRankUISignal.Dispatch();

                }

                break;

        }

    }

    //打开头像显示界面
    private void onAvatarButtonClickEvent() {

        // Only the own row's avatar responds: it closes the parent rank view, then loads the Home
        // scene.
        if(!isMy) {

            return;

        }

        //关闭页面
        this.GetComponentInParent<RankPrefabView>().prefabViewDisAppear();

        loadLevelSignal.Dispatch(GameSceneID.Home);
    }

    private void ProcessAvatarImageDownload(Texture2D pTex) {

        // The row may have been unregistered before the download finished.
        if(avatarImage == null) {

            return;

        }

        avatarImage.sprite = Sprite.Create(pTex, new Rect(0, 0, pTex.width, pTex.height), Vector3.one * 0.5f);
        avatarImage.SetNativeSize();
        // The sprite is shown at its native size, then its rect is set to 50 by 50.
        avatarImage.GetComponent<RectTransform>().SetSize(Vector3.one * 50);

    }

    [Inject]
    public NetworkCheck networkCheck { get; set; }
    /// <summary>
    /// Returns false only when there is no data, or when the device is offline and the video uses a
    /// picked Apple Music song.
    /// </summary>
    private bool CaneShowVideo(RecordVideoData videoData) {

        if(videoData == null) {

            return false;

        }

        if(!networkCheck.HasInternetConnection()) {

            if(videoData.isPickedSong && videoData.pickedSongInfo.IsSongFromAppleMusic) {

                return false;

            }

        }

        return true;
    }

    /// <summary>
    /// Returns null when no rank video JSON is stored, and otherwise deserializes it.
    /// </summary>
    private RecordVideoData GetRankVideoData() {

        string jsonData = recordStateModel.PlayerRankVideo;
        if(string.IsNullOrEmpty(jsonData)) {

            return null;

        }

        var data = JsonMapper.ToObject<RecordVideoData>(jsonData);

        return data;

    }

    #region 响应玩家名称改变
    //玩家点击自身的名字，修改昵称
    private void onPlayerNameClickEvent() {

        if(!isMy) {

            return;

        }

        // The listener subscribes before the modal opens so that "HomeEditNameOk" is caught.
        TallenorSignals.tallenorUIButtonNameSignal.AddListener(onNameButtonClickEvent);
        modalityManager.Add(new AppModalHandle("UIPrefabs/HomeEditNameUIPrefab", IModalMaskType.Masked), true);

    }

    /// <summary>
    /// Keeps only the own row's label in step with the current character name.
    /// </summary>
    private void CharacterNameChangeEvent() {

        if(!isMy) {

            return;

        }

        mPlayerName.text = gameData.curCharacterName;

    }
    #endregion

    #region 联赛名称

    /// <summary>
    /// Maps 1 to "Master" and 5 to "Rooky". Any index outside 1..5 also yields "Rooky".
    /// </summary>
    private string GetLeagueNameByIndex(int pIndex) {

        string result = "Rooky";

        switch(pIndex) {

            case 5:

                result = "Rooky";

                break;

            case 4:

                result = "Junior";

                break;

            case 3:

                result = "Medium";

                break;

            case 2:

                result = "Senior";

                break;

            case 1:

                result = "Master";

                break;

            default:

                break;

        }

        return result;
    }

    #endregion

    /// <summary>
    /// When unassigned, it is found in OnRegister by child name.
    /// </summary>
    public GameObject avatarButton;
    private Image avatarImage;
    private Sprite recordAvatarSprite;
}
