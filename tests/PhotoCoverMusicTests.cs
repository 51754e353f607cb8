using System;
using System.Collections;
using System.IO;
using TabTale;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PhotoCoverMusicTests
{
    // Goes to the scene as a map button does, and waits for the transition to finish.
    static void Enter(GameSceneID scene)
    {
        GameFixture.Get<GameLoadLevelSignal>().Dispatch(scene);
        EngineLoop.Step();
        for (int i = 0; i < 600 && !GameMainController.Instance.SceneTranstionFinished; i++) EngineLoop.Step();
    }

    // Grants the permissions and the album answer for the test only: both are static.
    static void WithDevice(string albumPick, Action body, params string[] granted)
    {
        AndroidPermissionsWrapper.Instance.Requested.Clear();
        AndroidPermissionsWrapper.Instance.Granted.AddRange(granted);
        EtceteraAndroid.albumPickPath = albumPick;
        try
        {
            body();
        }
        finally
        {
            AndroidPermissionsWrapper.Instance.Granted.Clear();
            AndroidPermissionsWrapper.Instance.Requested.Clear();
            EtceteraAndroid.albumPickPath = null;
        }
    }

    [Fact]
    public void PhotoStudioPicksAnAlbumBackgroundCapturesAPngAndSavesItToTheAlbum()
    {
        GameFixture.Boot();
        EngineLoop.SetPlatform(RuntimePlatform.Android);
        string picked = Path.Combine(Application.temporaryCachePath, "picked.png");
        File.WriteAllBytes(picked, new Texture2D(6, 4).EncodeToPNG());
        WithDevice(picked, () =>
        {
            Enter(GameSceneID.Photo);
            GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);

            GameData data = GameData.Instance;
            Assert.Equal(4, data.listPhotoImageData.Count);
            TallenorAssetData album = data.listPhotoImageData[data.PhotoStudioCenterImageIndex];
            Assert.Equal(AssetCategoryType.Photo_AlbumImage, album.targetCategoryType);
            Assert.True(File.Exists(album.targetIconPaths[0]));
            RawImage center = Array.Find(UnityEngine.Object.FindObjectsOfType<GamePhotoBgImageView>(), v => v.transform.localPosition.x == 0).GetComponent<RawImage>();
            Assert.Equal(6, center.texture.width);

            GameFixture.Click(GameObject.Find("Button_ScreenShot"), 1f);
            PhotoStudioPhotoPrefabView popup = UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>();
            Assert.Equal(Screen.width / 2, popup.mPhotoImage.texture.width);
            string shot = GameFixture.Get<GamePluginManager>().ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png");
            Texture2D written = new Texture2D(2, 2);
            written.LoadImage(File.ReadAllBytes(shot));
            Assert.Equal(Screen.height / 2, written.height);

            GameFixture.Click(popup.transform.Find("Button_Save").gameObject, 1f);
            Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Album", Path.GetFileName(shot))));
        }, GamePluginManager.PERMISSION_READ_EXTERNAL_STORAGE, GamePluginManager.PERMISSION_WRITE_EXTERNAL_STORAGE);
    }

    [Fact]
    public void CoverShootPosesThenPicksACoverAndAPhotoAndSavesThePhoto()
    {
        GameFixture.Boot();
        EngineLoop.SetPlatform(RuntimePlatform.Android);
        Enter(GameSceneID.CoverShoot);
        EngineLoop.Run(0.5f);

        Animator animator = GameFixture.Get<GamePlayerDressController>().mCharacterTrans.GetComponent<Animator>();
        int pose = animator.GetInteger("TPose");
        Assert.InRange(pose, 1, 4);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("TPoes" + pose));
        EngineLoop.Run(1.5f);

        GameCoverShootCoverPopupView covers = UnityEngine.Object.FindObjectOfType<GameCoverShootCoverPopupView>();
        covers.GetComponentsInChildren<CoverView>()[2].CoverClicked();
        Assert.Equal(CoverIndex.TallenorBook_ID, GameData.Instance.CurSelectCoverIndex);
        var events = ((TabTale.Analytics.AnalyticsService)GameFixture.Get<TabTale.Analytics.IAnalyticsService>()).events;
        Assert.Contains(events, e => e.name == "Cover_Shoot_Selection" && (string)e.parameters["Selected"] == "TallenorBook");
        bool selected = false;
        GameFixture.Get<CoverShootSelectCoverSignal>().AddListener(() => selected = true);
        covers.selectCoverShoot();
        EngineLoop.Run(1.5f);
        Assert.True(covers == null && selected);

        // The shoot's second photo is on disk; the player picks it, confirms, and saves it.
        GameData.Instance.CurSelectPhotoIndex = PhotoIndex.Photo1_ID;
        string photo = GameData.Instance.getCurPhotoPath();
        File.WriteAllBytes(photo, new Texture2D(8, 6).EncodeToPNG());
        GameData.Instance.CurSelectPhotoIndex = PhotoIndex.None;
        GameFixture.Get<IModalityManager>().Add(new AppModalHandle("UIPrefabs/CoverShoot_SelectPhoto_Prefab"));
        EngineLoop.Run(2f);
        GameCoverShootPhotoPopupView photos = UnityEngine.Object.FindObjectOfType<GameCoverShootPhotoPopupView>();
        Assert.True(photos.mPhotoView2.mPhotoContent.gameObject.activeSelf);
        Assert.False(photos.mPhotoView1.mPhotoContent.gameObject.activeSelf);
        photos.mPhotoView2.PhotoClicked();
        photos.BtnSelectShotOKClick();
        EngineLoop.Run(2f);
        Assert.Equal(PhotoIndex.Photo1_ID, GameData.Instance.CurSelectPhotoIndex);
        Assert.Equal(768f, photos.mPhotoView1.transform.localPosition.y, 1);
        Assert.Equal(80f, photos.mPhotoView2.transform.localPosition.y, 1);
        Assert.True(photos.mBtnSave.activeSelf);

        WithDevice(null, () => GameFixture.Click(photos.mBtnSave, 1f), GamePluginManager.PERMISSION_WRITE_EXTERNAL_STORAGE);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Album", Path.GetFileName(photo))));
    }

    [Fact]
    public void MusicListsTheCountrysSongsPreviewsAPickAndTurnsMusicOffAndOn()
    {
        GameFixture.Boot();
        MusicManager music = GameFixture.Get<MusicManager>();
        string country = music.MusicGetTheCountryCode();
        country = country == "" ? "US" : country;
        EngineLoop.RegisterAsset("songs/apple_music_default_song_list", new TextAsset(
            "[{\"trackName\":\"Spin\",\"artist\":\"Ana\",\"artwork\":\"x/spin.jpg\",\"countryIds\":{\"" + country + "\":\"111\"}}," +
            "{\"trackName\":\"Far\",\"artist\":\"Bo\",\"artwork\":\"far.jpg\",\"countryIds\":{\"ZZ\":\"222\"}}]"));
        GameMusicPopupView popup = Scenes.MusicPopup(GameObject.Find("Canvas").transform);
        EngineLoop.Run(0.5f);
        GameMusicSongItem[] rows = popup.GetComponentsInChildren<GameMusicSongItem>();
        Assert.Single(rows);
        Assert.Equal("Spin", rows[0].SongData.trackName);

        // Without a subscription a tap sends the player to the music app.
        GameFixture.Click(rows[0].gameObject, 1f);
        Assert.Contains("music://", EngineLoop.OpenedUrls);
        Assert.False(GameData.Instance.havePickedSong);

        IEnumerator check = GameMusicData.Instance.CheckMusicStatus<bool>(GameMusicStatusFlags.AppleMusicSubscription,
            () => true, b => b, false, false, b => { }, ok => { });
        while (check.MoveNext()) { }
        GameFixture.Click(rows[0].gameObject, 1f);
        Assert.True(GameData.Instance.havePickedSong);
        Assert.Equal("111", GameData.Instance.pickedSongInfo.songId);
        Assert.Contains("PlayBySongInfo 111", music.requests);
        Assert.False(rows[0].IsSelected);   // this machine's music library never gets it ready

        GameObject button = new GameObject("MusicButton", typeof(RectTransform), typeof(Image));
        button.AddComponent<GameMusicSettingButtonView>().switchSprite = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), Vector2.zero);
        SoundManager sound = GameFixture.Get<SoundManager>();
        GameFixture.Click(button, 1f);
        Assert.False(GameFixture.Get<GamePluginManager>().MusicIsOn);
        Assert.True(sound.IsLayerMuted(SoundLayer.Music));
        GameFixture.Click(button, 1f);
        Assert.False(sound.IsLayerMuted(SoundLayer.Music));
        Assert.Contains(CustomSoundMapping.Map.CoverBgMusic[0], sound.PlayingSounds(SoundLayer.Music));

        GameObject effect = new GameObject("Sound");
        effect.SetActive(false);
        effect.AddComponent<GameSoundView>().soundName = "2.07";
        effect.SetActive(true);
        EngineLoop.Step();
        Assert.Equal("Main:2.07", sound.playedSounds[sound.playedSounds.Count - 1]);
    }

    [Fact]
    public void PhotoStudioChangesNothingOnACancelOrARefusalAndSwapsModesOnlyWithTheCamera()
    {
        GameFixture.Boot();
        EngineLoop.SetPlatform(RuntimePlatform.Android);
        WithDevice(null, () =>
        {
            GameFixture.Load<GamePhotoSceneManager>("Photo", 1f);
            AndroidPermissionsWrapper.Instance.Granted.Add(GamePluginManager.PERMISSION_READ_EXTERNAL_STORAGE);
            GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);
            AndroidPermissionsWrapper.Instance.Granted.Clear();
            GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);
            Assert.Equal(3, GameData.Instance.listPhotoImageData.Count);

            // A swipe brings the next background to the centre.
            TallenorSignals.SwipeGestureSignal.Dispatch(new SwipeGesture { Direction = FingerGestures.SwipeDirection.Left });
            EngineLoop.Run(1f);
            Assert.Equal(2, GameData.Instance.PhotoStudioCenterImageIndex);

            GameFixture.Click(GameObject.Find("Button_SwitchToCameraImageBg"), 1f);
            Assert.NotNull(GameObject.Find("Button_PickImageFromAlbum"));
            AndroidPermissionsWrapper.Instance.Granted.Add(GamePluginManager.PERMISSION_CAMERA);
            GameFixture.Click(GameObject.Find("Button_SwitchToCameraImageBg"), 1f);
            Assert.Null(GameObject.Find("Button_PickImageFromAlbum"));
            Assert.NotNull(GameObject.Find("Button_ChangeFrontOrBackCamera"));
            Assert.All(UnityEngine.Object.FindObjectsOfType<GamePhotoBgImageView>(), v => Assert.Equal(1000f, v.transform.localPosition.y));

            GameFixture.Click(GameObject.Find("Button_ScreenShot"), 1f);
            GameFixture.Click(UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>().transform.Find("Button_Save").gameObject, 1f);
            Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Album")));
            Assert.False(GameFixture.Get<GamePluginManager>().processSaveImage);
        });
    }

    [Fact]
    public void CoverAndPhotoPicksWaitForThePopupsToSettle()
    {
        GameFixture.Boot();
        Enter(GameSceneID.CoverShoot);
        EngineLoop.Step();
        CoverView cover = UnityEngine.Object.FindObjectOfType<CoverView>();
        cover.CoverClicked();
        Assert.Equal(CoverIndex.None, GameData.Instance.CurSelectCoverIndex);
        EngineLoop.Run(2f);
        cover.CoverClicked();
        Assert.Equal(cover.mCoverIndex, GameData.Instance.CurSelectCoverIndex);

        GameFixture.Get<IModalityManager>().Add(new AppModalHandle("UIPrefabs/CoverShoot_SelectPhoto_Prefab"));
        EngineLoop.Run(0.5f);
        GameCoverShootPhotoPopupView photos = UnityEngine.Object.FindObjectOfType<GameCoverShootPhotoPopupView>();
        photos.mPhotoView3.PhotoClicked();
        Assert.Equal(PhotoIndex.None, GameData.Instance.CurSelectPhotoIndex);
        Assert.False(photos.mBtnOk.activeSelf);
        EngineLoop.Run(1.5f);
        Assert.True(photos.mBtnOk.activeSelf);
        photos.mPhotoView3.PhotoClicked();
        Assert.Equal(PhotoIndex.Photo2_ID, GameData.Instance.CurSelectPhotoIndex);
    }

    [Fact]
    public void MusicListOfflineShowsTheNoticeAndListsNothing()
    {
        GameFixture.Boot();
        EngineLoop.RegisterAsset("songs/apple_music_default_song_list", new TextAsset("[{\"trackName\":\"Spin\",\"countryIds\":{\"US\":\"1\"}}]"));
        GameMusicPopupView popup = Scenes.MusicPopup(GameObject.Find("Canvas").transform);
        popup.NoInternet = true;
        EngineLoop.Run(0.5f);
        Assert.Empty(popup.GetComponentsInChildren<GameMusicSongItem>());
        Assert.True(popup.transform.Find("m_NoInternetGo").gameObject.activeSelf);
        Assert.False(popup.transform.Find("m_NoAppleMusicGo").gameObject.activeSelf);
        Assert.Empty(GameFixture.Get<MusicManager>().requests);
        Assert.False(popup.transform.Find("Button_AppleMusic").GetComponent<TallenorUIButtonView>().enabled);
    }
}
