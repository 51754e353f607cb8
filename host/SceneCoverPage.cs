// The cover page scene (the squad's stage, the camera rig its routines move, the title buttons)
// and what a scene change loads: the transition prefab and the "Empty" scene it passes through.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class Scenes
{
    static void RegisterSceneChange()
    {
        EngineLoop.RegisterScene("Empty", () => { });
        GameObject transition = UIPrefab("UISceneTransition");
        transition.AddComponent<Animator>();
        transition.AddComponent<Image>();
    }

    static partial void CoverPageContent(GameCoverPageManager manager)
    {
        // The main camera hangs on a rig that follows the routine's animated camera path.
        Camera.main.transform.SetParent(new GameObject("CameraRig").transform);
        Transform path = Child(manager.cameraAnimParent.transform, "CameraPath", Vector3.zero);
        path.gameObject.AddComponent<Animator>();
        Child(path, "camera", new Vector3(0f, 1.37f, 4.55f));
        Child(path, "cameratarget", new Vector3(0f, 1f, 0f));
        for (int i = 0; i < manager.characterParent.Length; i++)
        {
            manager.characterParent[i].transform.localPosition = new Vector3(1.2f * (i % 3) - 1.2f, 0f, -1.5f * (i / 3));
        }
        Transform canvas = GameObject.Find("Canvas").transform;
        Button(canvas, "CoverPageStart");
        Button(canvas, "CoverPageStore");
        MusicSwitch(canvas);
        manager.introButton = Button(canvas, "GameIntroButton").gameObject;
        manager.skipButton = Button(canvas, "SkipIntro").gameObject;
        manager.introCamera.gameObject.AddComponent<AudioSource>();
    }

    // A UI button that reports its name (and id) when clicked, with an image and image children.
    public static TallenorUIButtonView Button(Transform parent, string name, int children = 0, TallenorUIButtonId id = TallenorUIButtonId.None)
    {
        GameObject go = UI(parent, name, typeof(Image));
        for (int i = 0; i < children; i++) UI(go.transform, name + "_" + i, typeof(Image));
        TallenorUIButtonView button = go.AddComponent<TallenorUIButtonView>();
        button.selfButtonName = name;
        button.selfButtonId = id;
        return button;
    }

    // What a finger on a named button does: the pointer's down, up and click on it. False if no
    // such button is on screen.
    public static bool Tap(string buttonName)
    {
        foreach (TallenorUIButtonView button in Object.FindObjectsOfType<TallenorUIButtonView>())
        {
            if (button.selfButtonName != buttonName) continue;
            PointerEventData data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(button.gameObject, data, ExecuteEvents.pointerClickHandler);
            return true;
        }
        return false;
    }
}
