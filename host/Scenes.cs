// Unity's part: what each scene of the build holds. Engine scenes are not written, so a scene is
// its manager on a root object, a main camera, a canvas and an event system; the manager's
// serialized references that the scene would set are filled with blank objects, as missing art is.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using TabTale;
using UnityEngine;

public static partial class Scenes
{
    // Scene name (as GameSceneIDExtensions names it) and the manager its root object holds.
    public static readonly Dictionary<string, Type> Managers = new Dictionary<string, Type>
    {
        { "CoverPage", typeof(GameCoverPageManager) },
        { "MainScene", typeof(GameMainSceneManager) },
        { "Map", typeof(GameImageMapSceneManager) },
        { "SelectCrew", typeof(GameSelectCrewSceneManager) },
        { "Home", typeof(GameHomeSceneManager) },
        { "Dressup", typeof(GameDressupSceneManager) },
        { "HairSalon", typeof(GameHairSalonSceneManager) },
        { "Photo", typeof(GamePhotoSceneManager) },
        { "CoverShoot", typeof(GameCoverShootSceneManager) },
        { "Gym", typeof(GYMSceneManager) },
        { "Restaurant", typeof(GameRestaurantSceneManager) },
        { "Dance", typeof(GameDanceSceneManager) },
        { "Show", typeof(GameShowSceneManager) },
        { "Spa", typeof(GameSpaSceneManager) },
        { "MakeUp", typeof(GameMakeupSceneManager) },
        { "Clinic", typeof(GameClinicSceneManager) },
    };

    public static void RegisterAll()
    {
        // The build's Resources folder holds the sound table asset, with its default lists.
        EngineLoop.RegisterAsset("CustomSoundMapping", ScriptableObject.CreateInstance<CustomSoundMapping>());
        RegisterCharacterAssets();
        RegisterSceneChange();
        foreach (var scene in Managers)
        {
            Type manager = scene.Value;
            EngineLoop.RegisterScene(scene.Key, () => Build(manager));
        }
        CommonContent();
        EditNamePrefab();
        ShowPrefabs();
        RegisterSalonScenes();
    }

    // Prefabs that views of every scene load by path.
    static partial void CommonContent();
    // The rank table and the recorded shows' popups, which the map scenes open.
    static partial void ShowPrefabs();

    // The first scene also holds the persistent root: the context view and the controllers.
    public static GameObject BuildRoot()
    {
        GameObject main = new GameObject("Main");
        new GameObject("DialogCanvas").AddComponent<Canvas>().transform.SetParent(main.transform);
        GameObject root = new GameObject("GameRoot");
        root.transform.SetParent(main.transform);
        root.SetActive(false);
        root.AddComponent<GameRoot>();
        Fill(root.AddComponent<GameMainController>(), 2);
        Fill(root.AddComponent<GamePluginManager>(), 2);
        Fill(root.AddComponent<GamePlayerDressController>(), 2);
        Fill(root.AddComponent<GameMakeupController>(), 2);
        // The game's gesture handlers, with FingerGestures' recognisers that send them the finger.
        root.AddComponent<TallenorGestureManager>();
        foreach (Type recognizer in new[] { typeof(TapRecognizer), typeof(DragRecognizer), typeof(PinchRecognizer), typeof(SwipeRecognizer), typeof(FingerDownDetector), typeof(FingerUpDetector) })
            root.AddComponent(recognizer);
        DragRecognizer twoFingerDrag = root.AddComponent<DragRecognizer>();
        twoFingerDrag.RequiredFingerCount = 2;
        twoFingerDrag.EventMessageName = "OnTwoFingerDrag";
        root.SetActive(true);
        StoryDialogContent(main.transform.Find("DialogCanvas"));
        return root;
    }

    public static Component Build(Type manager)
    {
        if (manager == typeof(GameCoverPageManager) && GameMainController.Instance == null)
        {
            BuildRoot();
        }
        GameObject camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.AddComponent<Camera>();
        new GameObject("Canvas").AddComponent<Canvas>();
        new GameObject("EventSystem", typeof(UnityEngine.EventSystems.EventSystem));
        GameObject go = new GameObject(manager.Name);
        go.SetActive(false);
        Component component = go.AddComponent(manager);
        Fill(component, 2);
        Content(component);
        go.SetActive(true);
        return component;
    }

    // What each scene holds beside its manager's blank references, one file a scene or group.
    static void Content(Component manager)
    {
        switch (manager)
        {
            case GameCoverPageManager m: CoverPageContent(m); break;
            case GameMainSceneManager m: MainSceneContent(m); break;
            case GameImageMapSceneManager m: MapContent(m); break;
            case GameSelectCrewSceneManager m: SelectCrewContent(m); break;
            case GameHomeSceneManager m: HomeContent(m); break;
            case GameDressupSceneManager m: DressupContent(m); break;
            case GameHairSalonSceneManager m: HairSalonContent(m); break;
            case GamePhotoSceneManager m: PhotoContent(m); break;
            case GameCoverShootSceneManager m: CoverShootContent(m); break;
            case GYMSceneManager m: GymContent(m); break;
            case GameRestaurantSceneManager m: RestaurantContent(m); break;
            case GameDanceSceneManager m: DanceContent(m); break;
            case GameShowSceneManager m: ShowContent(m); break;
            case GameSpaSceneManager m: SpaContent(m); break;
            case GameMakeupSceneManager m: MakeupContent(m); break;
            case GameClinicSceneManager m: ClinicContent(m); break;
        }
    }

    static partial void CoverPageContent(GameCoverPageManager manager);
    static partial void MainSceneContent(GameMainSceneManager manager);
    static partial void MapContent(GameImageMapSceneManager manager);
    static partial void SelectCrewContent(GameSelectCrewSceneManager manager);
    static partial void HomeContent(GameHomeSceneManager manager);
    static partial void DressupContent(GameDressupSceneManager manager);
    static partial void HairSalonContent(GameHairSalonSceneManager manager);
    static partial void PhotoContent(GamePhotoSceneManager manager);
    static partial void CoverShootContent(GameCoverShootSceneManager manager);
    static partial void GymContent(GYMSceneManager manager);
    static partial void RestaurantContent(GameRestaurantSceneManager manager);
    static partial void DanceContent(GameDanceSceneManager manager);
    static partial void ShowContent(GameShowSceneManager manager);

    // Sets every serialized reference the scene would hold and that is still empty: objects and
    // components get a blank child object, assets a blank asset, arrays and lists six of them.
    public static void Fill(Component owner, int depth)
    {
        for (Type t = owner.GetType(); t != null && t.Assembly != typeof(GameObject).Assembly && t.Assembly != typeof(GameView).Assembly; t = t.BaseType)
        {
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                if (f.GetValue(owner) is UnityEngine.Object o && o != null) continue;
                if (f.GetValue(owner) is ICollection c && c.Count > 0) continue;
                Type ft = f.FieldType;
                if (ft.IsArray && Blankable(ft.GetElementType()))
                {
                    Array a = Array.CreateInstance(ft.GetElementType(), 6);
                    for (int i = 0; i < a.Length; i++) a.SetValue(Blank(ft.GetElementType(), f.Name + i, owner, depth), i);
                    f.SetValue(owner, a);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && Blankable(ft.GetGenericArguments()[0]))
                {
                    IList l = (IList)Activator.CreateInstance(ft);
                    for (int i = 0; i < 6; i++) l.Add(Blank(ft.GetGenericArguments()[0], f.Name + i, owner, depth));
                    f.SetValue(owner, l);
                }
                else if (Blankable(ft))
                {
                    f.SetValue(owner, Blank(ft, f.Name, owner, depth));
                }
            }
        }
    }

    // The way out that GameSceneManagerBase routes: the Home button (logged by HomeButtonFlurry),
    // the Next button and the bubble, both hidden until the scene's end pops them in.
    public static void SceneButtons(GameSceneManagerBase manager)
    {
        Transform canvas = GameObject.Find("Canvas").transform;
        Button(canvas, "HomeButton", 0, TallenorUIButtonId.BackHome).gameObject.AddComponent<HomeButtonFlurry>();
        manager.nextButton = Button(canvas, "NextButton", 0, TallenorUIButtonId.NextScene).gameObject;
        manager.nextButton.SetActive(false);
        manager.bubble = Button(canvas, "Bubble", 0, TallenorUIButtonId.BubbleButton).gameObject;
        manager.bubble.SetActive(false);
    }

    static bool Blankable(Type t)
    {
        return typeof(UnityEngine.Object).IsAssignableFrom(t) && !t.IsAbstract && t != typeof(UnityEngine.Object);
    }

    static UnityEngine.Object Blank(Type t, string name, Component owner, int depth)
    {
        if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
        {
            GameObject go = new GameObject(name);
            go.transform.SetParent(owner.transform);
            if (t == typeof(GameObject)) return go;
            if (t == typeof(Transform)) return go.transform;
            Component c = go.AddComponent(t);
            if (depth > 0) Fill(c, depth - 1);
            return c;
        }
        return (UnityEngine.Object)Activator.CreateInstance(t);
    }
}
