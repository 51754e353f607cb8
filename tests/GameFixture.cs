using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;
using Object = UnityEngine.Object;

// The game's statics (the loop, GameData, the signal hub) are shared, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts the game as the host does, on a fresh data folder: scenes registered, the first scene
/// (with the root context and the persistent controllers) loaded and the loop stepped.
/// </summary>
public static class GameFixture
{
    public static string NewDataFolder()
    {
        string folder = Path.Combine(Path.GetTempPath(), "gametests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(folder);
        return folder;
    }

    /// <summary>Clears the loop and the game's static state, then sets the data folder and the Android player, as the host does.</summary>
    public static void Reset(string dataFolder = null)
    {
        EngineLoop.Reset();
        // A new run starts with no one listening on the game's static signals.
        foreach (FieldInfo f in typeof(TallenorSignals).GetFields(BindingFlags.Public | BindingFlags.Static))
            (f.GetValue(null) as strange.extensions.signal.impl.BaseSignal)?.RemoveAllListeners();
        typeof(GameData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(GameMusicData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        EngineLoop.SetDataFolder(dataFolder ?? NewDataFolder());
        EngineLoop.SetPlatform(RuntimePlatform.Android);
        Scenes.RegisterAll();
    }

    /// <summary>Boots into the first scene and returns the root's context.</summary>
    public static TabTale.GameContext Boot(string dataFolder = null, float seconds = 0.5f)
    {
        Reset(dataFolder);
        SceneManager.LoadScene("CoverPage");
        EngineLoop.Run(seconds);
        return (TabTale.GameContext)UnityEngine.Object.FindObjectOfType<TabTale.GameRoot>().context;
    }

    /// <summary>Boots, then loads a scene by name and returns its manager.</summary>
    public static T Load<T>(string scene, float seconds = 0.5f) where T : Component
    {
        if (UnityEngine.Object.FindObjectOfType<TabTale.GameRoot>() == null) Boot();
        SceneManager.LoadScene(scene);
        EngineLoop.Run(seconds);
        return UnityEngine.Object.FindObjectOfType<T>();
    }

    /// <summary>Starts as a new player: Start on the title, Skip in the intro, into the main scene.</summary>
    public static void NewPlayer(string dataFolder = null)
    {
        Boot(dataFolder, 3f);
        Scenes.Tap("CoverPageStart");
        EngineLoop.Run(2f);
        Scenes.Tap("SkipIntro");
        EngineLoop.Run(6f);
    }

    /// <summary>
    /// In the main scene: taps the captain's chat away, so the activity menu slides in, then a
    /// place of the menu, and waits for its scene.
    /// </summary>
    public static void EnterPlace(GameSceneID place, float seconds = 7f)
    {
        TapChatAway();
        Click(GameObject.Find("ActivityMenu").transform.Find(place.ToString()).gameObject, seconds);
    }

    /// <summary>In the main scene, taps on the story chat's mask until the chat closes.</summary>
    public static void TapChatAway()
    {
        TallenorStoryDialogManager story = TallenorStoryDialogManager.Instance;
        for (int i = 0; i < 8 && story.isUseMask; i++) Click(story.transform.Find("Mask").gameObject, 0.5f);
        EngineLoop.Run(1f);
    }

    /// <summary>In Dress-up, opens each item's category and taps the item.</summary>
    public static void Wear(params string[] items)
    {
        foreach (string item in items)
        {
            string category = "Dressup_" + char.ToUpper(item[0]) + item.Substring(1, item.IndexOf('_') - 1);
            Click(Object.FindObjectsOfType<GameDressupCategoryView>().First(v => v.name == category).gameObject, 0.5f);
            Click(Object.FindObjectsOfType<GameDressupItemView>().First(v => v.name == item).gameObject, 0.5f);
        }
    }

    /// <summary>
    /// A new player's first Dress-up: a top, a skirt and shoes, whose coins fly into the star bar
    /// and fill it; once the finished star has flown, Next, back to the main scene.
    /// </summary>
    public static void FirstDressUp(string dataFolder = null)
    {
        NewPlayer(dataFolder);
        EnterPlace(GameSceneID.Dress);
        Wear("top_002_1", "skirts_003_1", "shoes_002_1");
        for (int i = 0; i < 30 * 20 && Object.FindObjectOfType<GameFinishedStarView>() == null; i++) EngineLoop.Step();
        EngineLoop.Run(8f);
        Scenes.Tap("NextButton");
        EngineLoop.Run(8f);
    }

    // A finger's click on the object, then the loop run for the given time.
    public static void Click(GameObject go, float seconds = 0f)
    {
        ExecuteEvents.Execute(go, new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);
        EngineLoop.Run(seconds);
    }

    public static T Get<T>()
    {
        return (T)((TabTale.GameContext)UnityEngine.Object.FindObjectOfType<TabTale.GameRoot>().context).injectionBinder.GetInstance(typeof(T));
    }
}
