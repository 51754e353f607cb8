// The photo studio scene: the three swipeable picture backgrounds and the two camera backgrounds
// under a screen-sized canvas, the mode buttons the manager finds by name, and the prefabs it and
// the album pick load (the screenshot popup, the album "Cube").
using System;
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
            PsNode(ui, "ImageBg" + i, typeof(RawImage), typeof(GamePhotoBgImageView)).GetComponent<GamePhotoBgImageView>().selfBgIndex = i;
        }
        PsNode(ui, "FrontCameraBg", typeof(RawImage), typeof(GamePhotoRealBgImageView)).GetComponent<GamePhotoRealBgImageView>().selfBgType = PhotoBgType.RealBg_FrontCamera;
        PsNode(ui, "BackCameraBg", typeof(RawImage), typeof(GamePhotoRealBgImageView)).GetComponent<GamePhotoRealBgImageView>().selfBgType = PhotoBgType.RealBg_BackCamera;
        PsButton(ui, "Button_SwitchToCameraImageBg", TallenorUIButtonId.Photo_SwitchToCamera);
        PsButton(ui, "Button_ChangeFrontOrBackCamera", TallenorUIButtonId.Photo_ChangeCamera);
        PsButton(ui, "Button_SwitchToImageBg", TallenorUIButtonId.Photo_SwitchToImageBg);
        PsButton(ui, "Button_PickImageFromAlbum", TallenorUIButtonId.Photo_PickImageByAlbum);
        PsButton(ui, "Button_ScreenShot", TallenorUIButtonId.Photo_ScreenShot);
        PsButton(ui, "Button_ParticleEffect", TallenorUIButtonId.Photo_ParticleEffect);
        ui.gameObject.SetActive(true);

        // The character's controller: idle, and a random pose of the blend tree played once.
        manager.targetAnimController = new RuntimeAnimatorController { name = "PhotoPoses", defaultState = "Idle" };
        manager.targetAnimController.transitions.Add(new AnimatorTransition { from = "Blend Tree", to = "Idle", hasExitTime = true });

        // The album pick shows the picked texture on a cube.
        GameObject cube = PsPrefab("Cube");
        cube.AddComponent<MeshRenderer>();

        GameObject popup = PsPrefab("UIPrefabs/PhotoStudio_Photo_Prefab");
        popup.AddComponent<RectTransform>().sizeDelta = new Vector2(800, 500);
        Image bg = PsNode(popup.transform, "PhotoBG", typeof(Image)).GetComponent<Image>();
        bg.rectTransform.sizeDelta = new Vector2(700, 420);
        RawImage photo = PsNode(bg.transform, "Photo", typeof(RawImage)).GetComponent<RawImage>();
        photo.rectTransform.sizeDelta = new Vector2(660, 380);
        Image close = PsNode(popup.transform, "Button_Close", typeof(Image)).GetComponent<Image>();
        PsNode(popup.transform, "Button_Save", typeof(Image), typeof(GameCommonIdButtonView)).GetComponent<GameCommonIdButtonView>().selfButtonId = GameButtonID.Photo_SavePhoto;
        PhotoStudioPhotoPrefabView view = popup.AddComponent<PhotoStudioPhotoPrefabView>();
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

    // A prefab root: out of the scene, so the scripts added to its tree wait for Instantiate.
    static GameObject PsPrefab(string path)
    {
        GameObject root = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
        EngineLoop.RegisterAsset(path, root);
        return root;
    }

    // A child object, parented before its components are added.
    static GameObject PsNode(Transform parent, string name, params Type[] components)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent, false);
        go.AddComponent<RectTransform>();
        foreach (Type t in components) go.AddComponent(t);
        return go;
    }

    static TallenorUIButtonView PsButton(Transform parent, string name, TallenorUIButtonId id)
    {
        GameObject go = PsNode(parent, name, typeof(Image));
        TallenorUIButtonView button = go.AddComponent<TallenorUIButtonView>();
        button.selfButtonName = name;
        button.selfButtonId = id;
        return button;
    }
}
