// The photo studio scene: the three swipeable picture backgrounds and the two camera backgrounds
// under a screen-sized canvas, the mode buttons the manager finds by name, and the prefabs it and
// the album pick load (the screenshot popup, the album "Cube").
using TabTale;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    static partial void PhotoContent(GamePhotoSceneManager manager)
    {
        Transform ui = PsScreenUi("PhotoUI");
        for (int i = 0; i < 3; i++)
        {
            UI(ui, "ImageBg" + i, typeof(RawImage), typeof(GamePhotoBgImageView)).GetComponent<GamePhotoBgImageView>().selfBgIndex = i;
        }
        UI(ui, "FrontCameraBg", typeof(RawImage), typeof(GamePhotoRealBgImageView)).GetComponent<GamePhotoRealBgImageView>().selfBgType = PhotoBgType.RealBg_FrontCamera;
        UI(ui, "BackCameraBg", typeof(RawImage), typeof(GamePhotoRealBgImageView)).GetComponent<GamePhotoRealBgImageView>().selfBgType = PhotoBgType.RealBg_BackCamera;
        Button(ui, "Button_SwitchToCameraImageBg", 0, TallenorUIButtonId.Photo_SwitchToCamera);
        Button(ui, "Button_ChangeFrontOrBackCamera", 0, TallenorUIButtonId.Photo_ChangeCamera);
        Button(ui, "Button_SwitchToImageBg", 0, TallenorUIButtonId.Photo_SwitchToImageBg);
        Button(ui, "Button_PickImageFromAlbum", 0, TallenorUIButtonId.Photo_PickImageByAlbum);
        Button(ui, "Button_ScreenShot", 0, TallenorUIButtonId.Photo_ScreenShot);
        Button(ui, "Button_ParticleEffect", 0, TallenorUIButtonId.Photo_ParticleEffect);
        ui.gameObject.SetActive(true);
        SceneButtons(manager);

        // The character's controller: idle, and a random pose of the blend tree played once.
        manager.targetAnimController = new RuntimeAnimatorController { name = "PhotoPoses", defaultState = "Idle" };
        manager.targetAnimController.transitions.Add(new AnimatorTransition { from = "Blend Tree", to = "Idle", hasExitTime = true });

        // The album pick shows the picked texture on a cube.
        GameObject cube = Prefab("Cube");
        cube.AddComponent<MeshRenderer>();

        GameObject popup = UIPrefab("UIPrefabs/PhotoStudio_Photo_Prefab");
        PhotoStudioPhotoPrefabView view = popup.AddComponent<PhotoStudioPhotoPrefabView>();
        popup.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 500);
        Image bg = UI(popup.transform, "PhotoBG", typeof(Image)).GetComponent<Image>();
        bg.rectTransform.sizeDelta = new Vector2(700, 420);
        RawImage photo = UI(bg.transform, "Photo", typeof(RawImage)).GetComponent<RawImage>();
        photo.rectTransform.sizeDelta = new Vector2(660, 380);
        Image close = UI(popup.transform, "Button_Close", typeof(Image)).GetComponent<Image>();
        OnTap(close.gameObject, view.prefabViewDisAppear);
        UI(popup.transform, "Button_Save", typeof(Image), typeof(GameCommonIdButtonView)).GetComponent<GameCommonIdButtonView>().selfButtonId = GameButtonID.Photo_SavePhoto;
        view.mPhotoImageBG = bg;
        view.mPhotoImage = photo;
        view.mCloseBtnImage = close;
    }

    // An inactive, screen-sized UI holder under the scene's canvas; the caller activates it.
    static Transform PsScreenUi(string name)
    {
        GameObject canvas = GameObject.Find("Canvas");
        RectTransform rect = canvas.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(Screen.width, Screen.height);
        if (canvas.GetComponent<CanvasScaler>() == null) canvas.AddComponent<CanvasScaler>();
        GameObject ui = new GameObject(name);
        ui.SetActive(false);
        ui.transform.SetParent(canvas.transform, false);
        ui.AddComponent<RectTransform>().sizeDelta = Vector2.zero;
        ui.GetComponent<RectTransform>().anchorMin = Vector2.zero;
        ui.GetComponent<RectTransform>().anchorMax = Vector2.one;
        return ui.transform;
    }
}
