using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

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

    /// <summary>Clears the loop and the game's static state, then sets the data folder.</summary>
    public static void Reset(string dataFolder = null)
    {
        EngineLoop.Reset();
        // A new run starts with no one listening on the game's static signals.
        foreach (FieldInfo f in typeof(TallenorSignals).GetFields(BindingFlags.Public | BindingFlags.Static))
            (f.GetValue(null) as strange.extensions.signal.impl.BaseSignal)?.RemoveAllListeners();
        typeof(GameData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(GameMusicData).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        EngineLoop.SetDataFolder(dataFolder ?? NewDataFolder());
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
