/*
 * Drives the photo studio, cover shoot and music picker through the fixture's simulated engine
 * loop, checking what the player sees, what lands on disk, in game data and in analytics. Each
 * test starts from a fresh player entering a place through EnterPlace, or from a boot. It then
 * alternates clicks with timed runs of the loop, so tweens and popups can finish before the
 * assertions. The studio's billing flag is shared between tests and is cleared in Dispose, while
 * culture changes are confined by InRegion. Most tests end by asserting that the loop recorded no
 * exceptions.
 */
using System;
using System.Globalization;
using System.IO;
using TabTale;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test and disposes it afterwards, so Dispose runs after
/// every test here.
/// </summary>
public class PhotoCoverMusicTests : System.IDisposable
{
    // The photo studio is paid for only within a test that buys it.
    public void Dispose()
    {
        // Runs after every test, including one that fails, so a test that bought the studio cannot
        // leave it bought for the next.
        TabTale.Billing.BillingService.MarkPaid("Photo", false);
    }

    // In the main scene the player, dressed for the stage, taps the stage and waits for the show.
    static void ToStage()
    {
        GameFixture.TapChatAway();
        DanceShowRankTests.Dress();
        GameFixture.Click(GameObject.Find("ShowStage"));
        WaitForTransition();
        // Callers look up the stage's music button right after this, so it has to appear within
        // these three seconds.
        EngineLoop.Run(3f);
    }

    // A new player taps the place in the main scene's activity menu.
    static void EnterPlace(GameSceneID scene)
    {
        GameFixture.NewPlayer();
        // Zero time is passed here, and WaitForTransition does the waiting, so it ends as soon as
        // the scene switch reports finished.
        GameFixture.EnterPlace(scene, 0f);
        WaitForTransition();
    }

    /// <summary>
    /// One step always runs, even if the flag is already set, then up to 600 more while it is
    /// unset. Running out does not throw, so a stuck transition shows up only in later assertions.
    /// </summary>
    static void WaitForTransition()
    {
        EngineLoop.Step();
        for (int i = 0; i < 600 && !GameMainController.Instance.SceneTranstionFinished; i++) EngineLoop.Step();
    }

    /// <summary>
    /// Bought studio: the screenshot popup shows the photo at half the screen width, Save writes it
    /// into Album, and closing removes the popup. Picking from the album then adds a fourth
    /// background and centres it.
    /// </summary>
    [Fact]
    public void PhotoStudioSavesAPhotoToTheAlbumAndPicksItBackAsABackground()
    {
        TabTale.Billing.BillingService.MarkPaid("Photo");
        EnterPlace(GameSceneID.Photo);
        GameFixture.Click(GameObject.Find("Button_ScreenShot"), 1f);
        PhotoStudioPhotoPrefabView popup = UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>();
        Assert.Equal(Screen.width / 2, popup.mPhotoImage.texture.width);
        GameFixture.Click(popup.transform.Find("Button_Save").gameObject, 1f);
        // Only the file name of the plugin's screenshot path is kept, and that same name is
        // expected under persistentDataPath/Album.
        string shot = GameFixture.Get<GamePluginManager>().ScreenshotPath("ZenmeNia_SuperModel_PhotoStudio_ZenmeNia.png");
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Album", Path.GetFileName(shot))));
        GameFixture.Click(popup.mCloseBtnImage.gameObject, 1f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>());

        GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);
        GameData data = GameData.Instance;
        Assert.Equal(4, data.listPhotoImageData.Count);
        // PhotoStudioCenterImageIndex indexes listPhotoImageData; after the pick, the centred
        // entry must be the album image.
        TallenorAssetData album = data.listPhotoImageData[data.PhotoStudioCenterImageIndex];
        Assert.Equal(AssetCategoryType.Photo_AlbumImage, album.targetCategoryType);
        // The centred background is the view at local x 0, and its image is expected to be half
        // the screen height tall.
        RawImage center = Array.Find(UnityEngine.Object.FindObjectsOfType<GamePhotoBgImageView>(), v => v.transform.localPosition.x == 0).GetComponent<RawImage>();
        Assert.Equal(Screen.height / 2, center.texture.height);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Unpaid, the photo studio stays under its lock: the store's close and a tap on the lock (the
    // store again) take no photo, and the back key, once the store is closed, leads out to the
    // main scene. Bought, the studio opens with no lock and takes a photo.
    [Fact]
    public void PhotoStudioUnpaidStaysLockedAndTheBackKeyLeavesItBoughtItTakesAPhoto()
    {
        EnterPlace(GameSceneID.Photo);
        // 1.5 s lets the lock mask and the store it opens appear before they are looked up.
        EngineLoop.Run(1.5f);
        BackButtonService back = GameFixture.Get<BackButtonService>();
        GameFixture.Click(GameObject.Find("StoreCloseButton"), 1f);
        GameFixture.Click(UnityEngine.Object.FindObjectOfType<GameSceneLockMaskView>().gameObject, 1f);
        // The tap on the lock reopened the store, so this press closes it instead of leaving the
        // scene.
        Assert.True(back.PressBack());
        EngineLoop.Run(1f);
        Assert.Null(GameObject.Find("StoreCloseButton"));
        Assert.True(back.PressBack());
        WaitForTransition();
        Assert.Equal(GameSceneID.MainScene, GameData.Instance.CurSceneID);
        // No Album folder means nothing was saved while locked.
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Album")));

        TabTale.Billing.BillingService.MarkPaid("Photo");
        // Entered again from the main scene, now bought.
        GameFixture.EnterPlace(GameSceneID.Photo, 0f);
        WaitForTransition();
        EngineLoop.Run(1.5f);
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameSceneLockMaskView>());
        GameFixture.Click(GameObject.Find("Button_ScreenShot"), 1f);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>());
        Assert.Empty(EngineLoop.Exceptions);
    }

    // Taps a button of a popup by its name.
    static void Tap(Component popup, string name, float seconds)
    {
        // Transform.Find only searches below the popup, and a name it cannot find gives null, so
        // .gameObject then throws NullReferenceException.
        GameFixture.Click(popup.transform.Find(name).gameObject, seconds);
    }

    [Fact]
    public void CoverShootPosesThenPicksACoverTakesPhotosAndSavesThePickedOne()
    {
        EnterPlace(GameSceneID.CoverShoot);
        // The pose is read from the character's Animator parameter TPose.
        Animator animator = GameFixture.Get<GamePlayerDressController>().mCharacterTrans.GetComponent<Animator>();
        // Pose, idle, pose...: the pose number changes as the animator follows it.
        int changes = 0, pose = 0;
        // Over 300 steps, counts each step whose TPose differs from the value read on the step
        // before, starting from 0.
        for (int i = 0; i < 300; i++)
        {
            EngineLoop.Step();
            if (animator.GetInteger("TPose") != pose) changes++;
            pose = animator.GetInteger("TPose");
        }
        Assert.True(changes >= 5);
        // Pose 0 maps to the state Idle and any other n to "TPoes" plus n, so 2 gives TPoes2. The
        // current state must match the last value read.
        Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName(pose == 0 ? "Idle" : "TPoes" + pose));

        GameCoverShootCoverPopupView covers = UnityEngine.Object.FindObjectOfType<GameCoverShootCoverPopupView>();
        // With zero seconds, the pick is checked at once; Cover2 is expected to select
        // TallenorBook_ID.
        Tap(covers, "Cover2", 0f);
        Assert.Equal(CoverIndex.TallenorBook_ID, GameData.Instance.CurSelectCoverIndex);
        // The cast to the concrete analytics service gives access to its recorded events.
        var events = ((TabTale.Analytics.AnalyticsService)GameFixture.Get<TabTale.Analytics.IAnalyticsService>()).events;
        Assert.Contains(events, e => e.name == "Cover_Shoot_Selection" && (string)e.parameters["Selected"] == "TallenorBook");
        Tap(covers, "Button_OK", 1.5f);
        // Unity's overloaded == reports a destroyed object as null, so this checks that the popup
        // was destroyed, which Assert.Null would not catch.
        Assert.True(covers == null);

        // The photo popup opens and the three photos come in as the camera takes them.
        GameCoverShootPhotoPopupView photos = UnityEngine.Object.FindObjectOfType<GameCoverShootPhotoPopupView>();
        // The third photo's content stays hidden until it is taken, and 3 s of loop time bring in
        // all three.
        Assert.False(photos.mPhotoView3.mPhotoContent.gameObject.activeSelf);
        EngineLoop.Run(3f);
        Assert.True(photos.mPhotoView3.mPhotoContent.gameObject.activeSelf);
        Assert.Equal(Screen.width, photos.mPhotoView2.mPhotoContent.sprite.texture.width);
        Tap(photos, "Photo1", 0f);
        Tap(photos, "Button_OK", 2f);
        Assert.Equal(PhotoIndex.Photo1_ID, GameData.Instance.CurSelectPhotoIndex);
        // After OK the views move, photo 1 to y 768 and photo 2 to y 80, each compared to one
        // decimal place.
        Assert.Equal(768f, photos.mPhotoView1.transform.localPosition.y, 1);
        Assert.Equal(80f, photos.mPhotoView2.transform.localPosition.y, 1);

        Tap(photos, "Button_Save", 1f);
        // getCurPhotoPath gives the picked photo's path, and only its file name is expected inside
        // Album.
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "Album", Path.GetFileName(GameData.Instance.getCurPhotoPath()))));
        Tap(photos, "Button_Done", 1f);
        // Again the Unity null check, showing that Done destroyed the photo popup.
        Assert.True(photos == null);
        GameFixture.Click(GameObject.Find("HomeButton"), 3f);
        Assert.Equal(GameSceneID.MainScene, GameData.Instance.CurSceneID);
        Assert.Empty(EngineLoop.Exceptions);
    }

    // The device's region, for the body only.
    static void InRegion(string culture, Action body)
    {
        // The previous culture is restored in finally, so a failing assertion inside body cannot
        // leak the region into later tests.
        CultureInfo region = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo(culture);
        try
        {
            body();
        }
        finally
        {
            CultureInfo.CurrentCulture = region;
        }
    }

    // Job 21: on the title screen the player turns the music off and on; on iOS, where the stage
    // design's music list offers the song list, a subscriber in Britain picks a song and previews it.
    [Fact]
    public void MusicTurnsOffAndOnAndASubscriberPicksAndPreviewsASong()
    {
        InRegion("en-GB", () =>
        {
            GameFixture.Boot();
            // The platform is set after Boot but before the stage is reached, so the music list
            // sees iOS.
            EngineLoop.SetPlatform(RuntimePlatform.IPhonePlayer);
            SoundManager sound = GameFixture.Get<SoundManager>();
            // The first click turns the music off, in both the plugin flag and the muted Music
            // layer. The second turns it back on, with the cover music playing again.
            GameFixture.Click(GameObject.Find("MusicButton"), 1f);
            Assert.False(GameFixture.Get<GamePluginManager>().MusicIsOn);
            Assert.True(sound.IsLayerMuted(SoundLayer.Music));
            GameFixture.Click(GameObject.Find("MusicButton"), 1f);
            Assert.False(sound.IsLayerMuted(SoundLayer.Music));
            Assert.Contains(CustomSoundMapping.Map.CoverBgMusic[0], sound.PlayingSounds(SoundLayer.Music));

            MusicManager music = GameFixture.Get<MusicManager>();
            // Set before the stage is reached. Without it, a tap opens the music app instead, as
            // the last test shows.
            music.subscribed = true;
            // Leaves the title screen and skips the intro, giving each enough loop time to finish.
            Scenes.Tap("CoverPageStart");
            EngineLoop.Run(2f);
            Scenes.Tap("SkipIntro");
            EngineLoop.Run(6f);
            ToStage();
            GameFixture.Click(GameObject.Find("Image_MusicPlugin"), 1f);
            GameMusicPopupView popup = UnityEngine.Object.FindObjectOfType<GameMusicPopupView>();
            GameMusicSongItem[] rows = popup.GetComponentsInChildren<GameMusicSongItem>();
            // Rows must list the track names in this order.
            Assert.Equal(new[] { "Song 1", "Song 2" }, Array.ConvertAll(rows, r => r.SongData.trackName));
            GameFixture.Click(rows[1].gameObject, 1f);
            Assert.True(GameData.Instance.havePickedSong);
            // The tap is expected to ask the music manager to play the picked song by its id,
            // recorded in its requests.
            Assert.Contains("PlayBySongInfo " + GameData.Instance.pickedSongInfo.songId, music.requests);
            Assert.Equal("Song 2", GameData.Instance.pickedSongInfo.title);
            Assert.False(rows[1].IsSelected);   // this machine's music library never gets it ready
            GameFixture.Click(popup.transform.Find("Button_Close").gameObject);
            // Closing deactivates the popup rather than destroying it.
            Assert.False(popup.gameObject.activeSelf);
            Assert.Empty(EngineLoop.Exceptions);
        });
    }

    [Fact]
    public void PhotoStudioChangesNothingOnACancelOrARefusalAndSwapsModesOnlyWithTheCamera()
    {
        TabTale.Billing.BillingService.MarkPaid("Photo");
        EnterPlace(GameSceneID.Photo);
        AndroidPermissionsWrapper permissions = AndroidPermissionsWrapper.Instance;
        // With all three refused, Save must neither create Album nor leave processSaveImage set.
        permissions.Refused.AddRange(new[] { GamePluginManager.PERMISSION_READ_EXTERNAL_STORAGE, GamePluginManager.PERMISSION_WRITE_EXTERNAL_STORAGE, GamePluginManager.PERMISSION_CAMERA });
        GameFixture.Click(GameObject.Find("Button_ScreenShot"), 1f);
        PhotoStudioPhotoPrefabView popup = UnityEngine.Object.FindObjectOfType<PhotoStudioPhotoPrefabView>();
        GameFixture.Click(popup.transform.Find("Button_Save").gameObject, 1f);
        Assert.False(Directory.Exists(Path.Combine(Application.persistentDataPath, "Album")));
        Assert.False(GameFixture.Get<GamePluginManager>().processSaveImage);
        GameFixture.Click(popup.mCloseBtnImage.gameObject, 1f);

        GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);
        // The refused read adds nothing, so there are three backgrounds, one fewer than after a
        // successful pick.
        Assert.Equal(3, GameData.Instance.listPhotoImageData.Count);
        permissions.Refused.Clear();
        GameFixture.Click(GameObject.Find("Button_PickImageFromAlbum"), 1f);
        // With the refusals cleared, the alert's first button, clicked through its parent, grants
        // the read, yet the list still stays at three.
        GameFixture.Click(UnityEngine.Object.FindObjectOfType<GameUIAlertViewContentAdjuster>().buttonOne.transform.parent.gameObject, 1f);
        Assert.Contains(GamePluginManager.PERMISSION_READ_EXTERNAL_STORAGE, permissions.Granted);
        Assert.Null(UnityEngine.Object.FindObjectOfType<GameUIAlertViewContentAdjuster>());
        Assert.Equal(3, GameData.Instance.listPhotoImageData.Count);

        // A swipe brings the next background to the centre.
        FingerGestures.Give(new SwipeGesture { Direction = FingerGestures.SwipeDirection.Left });
        EngineLoop.Run(1f);
        Assert.Equal(2, GameData.Instance.PhotoStudioCenterImageIndex);

        // With the camera refused, the album button stays, so the mode did not switch.
        permissions.Refused.Add(GamePluginManager.PERMISSION_CAMERA);
        GameFixture.Click(GameObject.Find("Button_SwitchToCameraImageBg"), 1f);
        Assert.NotNull(GameObject.Find("Button_PickImageFromAlbum"));
        permissions.Refused.Clear();
        GameFixture.Click(GameObject.Find("Button_SwitchToCameraImageBg"), 1f);
        // Once the alert is accepted, camera mode hides the album button, shows the front/back
        // switch and moves every background view to y 1000.
        GameFixture.Click(UnityEngine.Object.FindObjectOfType<GameUIAlertViewContentAdjuster>().buttonOne.transform.parent.gameObject, 1f);
        Assert.Null(GameObject.Find("Button_PickImageFromAlbum"));
        Assert.NotNull(GameObject.Find("Button_ChangeFrontOrBackCamera"));
        Assert.All(UnityEngine.Object.FindObjectsOfType<GamePhotoBgImageView>(), v => Assert.Equal(1000f, v.transform.localPosition.y));
    }

    [Fact]
    public void CoverAndPhotoPicksWaitForThePopupsToSettle()
    {
        EnterPlace(GameSceneID.CoverShoot);
        // One step after entering, the cover popup is still settling, so a tap on Cover0 picks
        // nothing. After 2 s the same tap picks Obsalin_ID.
        EngineLoop.Step();
        GameCoverShootCoverPopupView covers = UnityEngine.Object.FindObjectOfType<GameCoverShootCoverPopupView>();
        Tap(covers, "Cover0", 0f);
        Assert.Equal(CoverIndex.None, GameData.Instance.CurSelectCoverIndex);
        EngineLoop.Run(2f);
        Tap(covers, "Cover0", 0f);
        Assert.Equal(CoverIndex.Obsalin_ID, GameData.Instance.CurSelectCoverIndex);

        Tap(covers, "Button_OK", 1.5f);
        GameCoverShootPhotoPopupView photos = UnityEngine.Object.FindObjectOfType<GameCoverShootPhotoPopupView>();
        // Just after OK, a tap on Photo2 is ignored and OK stays hidden until 1.5 s of loop time
        // have passed.
        Tap(photos, "Photo2", 0f);
        Assert.Equal(PhotoIndex.None, GameData.Instance.CurSelectPhotoIndex);
        Assert.False(photos.mBtnOk.activeSelf);
        EngineLoop.Run(1.5f);
        Assert.True(photos.mBtnOk.activeSelf);
        Tap(photos, "Photo2", 0f);
        Assert.Equal(PhotoIndex.Photo2_ID, GameData.Instance.CurSelectPhotoIndex);
    }

    // Off iOS the music list offers no song list; a non-subscriber's song tap opens the music app
    // and picks nothing.
    [Fact]
    public void SongListIsOfferedOnIOSOnlyAndANonSubscribersTapOpensTheMusicApp()
    {
        InRegion("en-US", () =>
        {
            GameFixture.NewPlayer();
            EngineLoop.SetPlatform(RuntimePlatform.IPhonePlayer);
            ToStage();
            GameFixture.Click(GameObject.Find("Image_MusicPlugin"), 1f);
            GameFixture.Click(UnityEngine.Object.FindObjectOfType<GameMusicSongItem>().gameObject, 1f);
            Assert.Contains("music://", EngineLoop.OpenedUrls);
            Assert.False(GameData.Instance.havePickedSong);
            Assert.DoesNotContain(GameFixture.Get<MusicManager>().requests, r => r.StartsWith("PlayBySongInfo"));
        });

        // A fresh player with no platform set here reaches the stage, which then has no music
        // button.
        GameFixture.NewPlayer();
        ToStage();
        Assert.Null(GameObject.Find("Image_MusicPlugin"));
    }
}
