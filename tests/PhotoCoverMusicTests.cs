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

    [Fact]
    public void PhotoStudioSavesAPhotoToTheAlbumAndPicksItBackAsABackground()
    {
        GameFixture.Boot();
        EngineLoop.SetPlatform(RuntimePlatform.Android);
        Enter(GameSceneID.Photo);
        GameFixture.Click(GameObject.Find("Button_ScreenShot"), 1f);
        PhotoStudioPhotoPrefabView popup = UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>();
        Assert.Equal(Screen.width / 2, popup.mPhotoImage.texture.width);
        GameFixture.Click(popup.transform.Find("Button_Save").gameObject, 1f);
        string shot = GameFixture.Get<GamePluginManager>().ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Album", Path.GetFileName(shot))));
        GameFixture.Click(popup.mCloseBtnImage.gameObject, 1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>());

        GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);
        GameData data = GameData.Instance;
        Assert.Equal(4, data.listPhotoImageData.Count);
        TallenorAssetData album = data.listPhotoImageData[data.PhotoStudioCenterImageIndex];
        Assert.Equal(AssetCategoryType.Photo_AlbumImage, album.targetCategoryType);
        RawImage center = Array.Find(UnityEngine.Object.FindObjectsOfType<GamePhotoBgImageView>(), v => v.transform.localPosition.x == 0).GetComponent<RawImage>();
        Assert.Equal(Screen.height / 2, center.texture.height);
    }

    // Taps a button of a popup by its name.
    static void Tap(Component popup, string name, float seconds)
    {
        GameFixture.Click(popup.transform.Find(name).gameObject, seconds);
    }

    [Fact]
    public void CoverShootPosesThenPicksACoverTakesPhotosAndSavesThePickedOne()
    {
        GameFixture.Boot();
        EngineLoop.SetPlatform(RuntimePlatform.Android);
        Enter(GameSceneID.CoverShoot);
        Animator animator = GameFixture.Get<GamePlayerDressController>().mCharacterTrans.GetComponent<Animator>();
        // Pose, idle, pose...: the pose number changes as the animator follows it.
        int changes = 0, pose = 0;
        for (int i = 0; i < 300; i++)
        {
            EngineLoop.Step();
            if (animator.GetInteger("TPose") != pose) changes++;
            pose = animator.GetInteger("TPose");
        }
        Assert.True(changes >= 5);
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName(pose == 0 ? "Idle" : "TPoes" + pose));

        GameCoverShootCoverPopupView covers = UnityEngine.Object.FindObjectOfType<GameCoverShootCoverPopupView>();
        Tap(covers, "Cover2", 0f);
        Assert.Equal(CoverIndex.TallenorBook_ID, GameData.Instance.CurSelectCoverIndex);
        var events = ((TabTale.Analytics.AnalyticsService)GameFixture.Get<TabTale.Analytics.IAnalyticsService>()).events;
        Assert.Contains(events, e => e.name == "Cover_Shoot_Selection" && (string)e.parameters["Selected"] == "TallenorBook");
        Tap(covers, "Button_OK", 1.5f);
        Assert.True(covers == null);

        // The photo popup opens and the three photos come in as the camera takes them.
        GameCoverShootPhotoPopupView photos = UnityEngine.Object.FindObjectOfType<GameCoverShootPhotoPopupView>();
        Assert.False(photos.mPhotoView3.mPhotoContent.gameObject.activeSelf);
        EngineLoop.Run(3f);
        Assert.True(photos.mPhotoView3.mPhotoContent.gameObject.activeSelf);
        Assert.Equal(Screen.width, photos.mPhotoView2.mPhotoContent.sprite.texture.width);
        Tap(photos, "Photo1", 0f);
        Tap(photos, "Button_OK", 2f);
        Assert.Equal(PhotoIndex.Photo1_ID, GameData.Instance.CurSelectPhotoIndex);
        Assert.Equal(768f, photos.mPhotoView1.transform.localPosition.y, 1);
        Assert.Equal(80f, photos.mPhotoView2.transform.localPosition.y, 1);

        Tap(photos, "Button_Save", 1f);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Album", Path.GetFileName(GameData.Instance.getCurPhotoPath()))));
        Tap(photos, "Button_Done", 1f);
        Assert.True(photos == null);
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

    // Refused, a save writes nothing and a pick adds nothing; asked again, the player reads the
    // reason first; an empty album answers "cancelled"; the camera mode needs the camera's permission.
    [Fact]
    public void PhotoStudioChangesNothingOnACancelOrARefusalAndSwapsModesOnlyWithTheCamera()
    {
        GameFixture.Boot();
        EngineLoop.SetPlatform(RuntimePlatform.Android);
        AndroidPermissionsWrapper permissions = AndroidPermissionsWrapper.Instance;
        permissions.Refused.AddRange(new[] { GamePluginManager.PERMISSION_READ_EXTERNAL_STORAGE, GamePluginManager.PERMISSION_WRITE_EXTERNAL_STORAGE, GamePluginManager.PERMISSION_CAMERA });
        GameFixture.Load<GamePhotoSceneManager>("Photo", 1f);
        GameFixture.Click(GameObject.Find("Button_ScreenShot"), 1f);
        PhotoStudioPhotoPrefabView popup = UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>();
        GameFixture.Click(popup.transform.Find("Button_Save").gameObject, 1f);
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Album")));
        Assert.False(GameFixture.Get<GamePluginManager>().processSaveImage);
        GameFixture.Click(popup.mCloseBtnImage.gameObject, 1f);

        GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);
        Assert.Equal(3, GameData.Instance.listPhotoImageData.Count);
        permissions.Refused.Clear();
        GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);
        GameFixture.Click(UnityEngine.Object.FindObjectOfType<GameUIAlertViewContentAdjuster>().buttonOne.transform.parent.gameObject, 1f);
        Assert.Contains(GamePluginManager.PERMISSION_READ_EXTERNAL_STORAGE, permissions.Granted);
        Assert.Equal(3, GameData.Instance.listPhotoImageData.Count);

        // A swipe brings the next background to the centre.
        TallenorSignals.SwipeGestureSignal.Dispatch(new SwipeGesture { Direction = FingerGestures.SwipeDirection.Left });
        EngineLoop.Run(1f);
        Assert.Equal(2, GameData.Instance.PhotoStudioCenterImageIndex);

        permissions.Refused.Add(GamePluginManager.PERMISSION_CAMERA);
        GameFixture.Click(GameObject.Find("Button_SwitchToCameraImageBg"), 1f);
        Assert.NotNull(GameObject.Find("Button_PickImageFromAlbum"));
        permissions.Refused.Clear();
        GameFixture.Click(GameObject.Find("Button_SwitchToCameraImageBg"), 1f);
        GameFixture.Click(UnityEngine.Object.FindObjectOfType<GameUIAlertViewContentAdjuster>().buttonOne.transform.parent.gameObject, 1f);
        Assert.Null(GameObject.Find("Button_PickImageFromAlbum"));
        Assert.NotNull(GameObject.Find("Button_ChangeFrontOrBackCamera"));
        Assert.All(UnityEngine.Object.FindObjectsOfType<GamePhotoBgImageView>(), v => Assert.Equal(1000f, v.transform.localPosition.y));
    }

    [Fact]
    public void CoverAndPhotoPicksWaitForThePopupsToSettle()
    {
        GameFixture.Boot();
        Enter(GameSceneID.CoverShoot);
        EngineLoop.Step();
        GameCoverShootCoverPopupView covers = UnityEngine.Object.FindObjectOfType<GameCoverShootCoverPopupView>();
        Tap(covers, "Cover0", 0f);
        Assert.Equal(CoverIndex.None, GameData.Instance.CurSelectCoverIndex);
        EngineLoop.Run(2f);
        Tap(covers, "Cover0", 0f);
        Assert.Equal(CoverIndex.Obsalin_ID, GameData.Instance.CurSelectCoverIndex);

        Tap(covers, "Button_OK", 1.5f);
        GameCoverShootPhotoPopupView photos = UnityEngine.Object.FindObjectOfType<GameCoverShootPhotoPopupView>();
        Tap(photos, "Photo2", 0f);
        Assert.Equal(PhotoIndex.None, GameData.Instance.CurSelectPhotoIndex);
        Assert.False(photos.mBtnOk.activeSelf);
        EngineLoop.Run(1.5f);
        Assert.True(photos.mBtnOk.activeSelf);
        Tap(photos, "Photo2", 0f);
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
