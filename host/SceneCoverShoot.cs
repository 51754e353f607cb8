// The cover shoot scene: the drifting camera, the pose state machine of the character's
// controller, the way home, and the popups (covers to pick, photos to pick) with the objects their
// views move and the buttons that call them.
using TabTale;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void CoverShootContent(GameCoverShootSceneManager manager)
    {
        GameObject camera = GameObject.Find("Main Camera");
        CoverShootCameraAni drift = camera.AddComponent<CoverShootCameraAni>();
        drift.mCameraPos = new[] { new Vector3(0, 1.2f, 4f) };
        drift.mCameraAngel = new[] { new Vector3(0, 180f, 0) };
        camera.AddComponent<CoverShootCameraPhotoView>();
        manager.mCharacterAnimatorController = PoseController();
        // Its manager routes no button: the way home loads the main scene by itself.
        UI(GameObject.Find("Canvas").transform, "HomeButton", typeof(Image)).AddComponent<GameLoadLevelButtonView>().targetSceneId = GameSceneID.MainScene;

        GameObject covers = UIPrefab("UIPrefabs/CoverShoot_SelectCover_Prefab");
        GameCoverShootCoverPopupView coverPopup = covers.AddComponent<GameCoverShootCoverPopupView>();
        CoverView[] coverViews = new CoverView[3];
        for (int i = 0; i < 3; i++)
        {
            coverViews[i] = UI(covers.transform, "Cover" + i, typeof(Image), typeof(CoverView)).GetComponent<CoverView>();
            coverViews[i].mCoverIndex = (CoverIndex)i;
            coverViews[i].mPopupView = coverPopup;
            OnTap(coverViews[i].gameObject, coverViews[i].CoverClicked);
            UI(coverViews[i].transform, "Effect", typeof(ParticleSystem));
        }
        coverPopup.mCoverBG1 = coverViews[0].gameObject;
        coverPopup.mCoverBG2 = coverViews[1].gameObject;
        coverPopup.mCoverBG3 = coverViews[2].gameObject;
        coverPopup.mCharacter = UI(covers.transform, "Character", typeof(Image));
        coverPopup.mTalk = UI(covers.transform, "Talk", typeof(Image));
        OnTap(UI(covers.transform, "Button_OK", typeof(Image)), coverPopup.selectCoverShoot);

        GameObject photos = UIPrefab("UIPrefabs/CoverShoot_SelectPhoto_Prefab");
        GameCoverShootPhotoPopupView photoPopup = photos.AddComponent<GameCoverShootPhotoPopupView>();
        Camera uiCamera = UI(photos.transform, "UICamera", typeof(Camera)).GetComponent<Camera>();
        PhotoView[] photoViews = new PhotoView[3];
        for (int i = 0; i < 3; i++)
        {
            photoViews[i] = UI(photos.transform, "Photo" + i, typeof(Image), typeof(PhotoView)).GetComponent<PhotoView>();
            photoViews[i].mPhotoIndex = (PhotoIndex)i;
            photoViews[i].mPopupView = photoPopup;
            photoViews[i].UICamera = uiCamera;
            OnTap(photoViews[i].gameObject, photoViews[i].PhotoClicked);
            photoViews[i].mPhotoContent = UI(photoViews[i].transform, "Content", typeof(Image)).GetComponent<Image>();
            UI(photoViews[i].transform, "Effect", typeof(ParticleSystem));
        }
        photoPopup.mPhotoView1 = photoViews[0];
        photoPopup.mPhotoView2 = photoViews[1];
        photoPopup.mPhotoView3 = photoViews[2];
        photoPopup.mCharacter = UI(photos.transform, "Character", typeof(Image));
        photoPopup.mPeopleTalk = UI(photos.transform, "Talk", typeof(Image));
        UI(photoPopup.mPeopleTalk.transform, "Text", typeof(Text));
        photoPopup.mClockText = UI(photos.transform, "Clock", typeof(Text)).GetComponent<Text>();
        photoPopup.mBtnOk = UI(photos.transform, "Button_OK", typeof(Image));
        OnTap(photoPopup.mBtnOk, photoPopup.BtnSelectShotOKClick);
        photoPopup.mBtnSave = UI(photos.transform, "Button_Save", typeof(Image), typeof(GameCommonIdButtonView));
        photoPopup.mBtnSave.GetComponent<GameCommonIdButtonView>().selfButtonId = GameButtonID.CoverShoot_SavePhoto;
        photoPopup.mBtnDone = UI(photos.transform, "Button_Done", typeof(Image));
        OnTap(photoPopup.mBtnDone, photoPopup.popupViewDisAppear);
        photoPopup.mBtnOk.SetActive(false);
        photoPopup.mBtnSave.SetActive(false);
        photoPopup.mBtnDone.SetActive(false);
        UI(photos.transform, "ShowPhoto", typeof(Image), typeof(ShowPhotoView));
    }

    // The prefab's button: a tap calls the given method of its views (a persistent call, which the
    // copy makes on its own views).
    static void OnTap(GameObject go, UnityAction call)
    {
        TallenorUIButtonView button = go.AddComponent<TallenorUIButtonView>();
        button.selfButtonName = go.name;
        button.handleButtonSignal = false;
        button.handleEvents = true;
        button.targetEvent = new UnityEvent();
        button.targetEvent.AddListener(call);
    }

    // The cover shoot's animator controller: from idle into the pose "TPoes<n>" while the TPose
    // integer is n, and back to idle when it is 0.
    static RuntimeAnimatorController PoseController()
    {
        RuntimeAnimatorController controller = new RuntimeAnimatorController { name = "CoverShootPoses" };
        controller.defaultState = "Idle";
        for (int n = 1; n <= 4; n++)
        {
            controller.transitions.Add(new AnimatorTransition { from = "Idle", to = "TPoes" + n, condition = "TPose", intValue = n });
            controller.transitions.Add(new AnimatorTransition { from = "TPoes" + n, to = "Idle", condition = "TPose", intValue = 0 });
        }
        return controller;
    }
}
