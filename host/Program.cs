// The start: Unity's part and no more. It sets the data folder, loads the first scene (which
// holds the game's root context view and its persistent controllers), steps the frame loop, and
// loads the scenes the game asks for by name. The log goes to the console.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static int Main(string[] args)
    {
        string folder = args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "data");
        float seconds = args.Length > 1 ? float.Parse(args[1], CultureInfo.InvariantCulture) : 20f;
        EngineLoop.SetDataFolder(folder);
        EngineLoop.SetPlatform(RuntimePlatform.Android);
        Scenes.RegisterAll();
        SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine("[host] scene loaded: " + scene.name);
        Console.WriteLine("[host] data folder: " + folder);
        SceneManager.LoadScene("CoverPage");
        // The player on the title screen: Start once the squad dances, and Skip if the intro plays.
        EngineLoop.Run(Math.Min(seconds, 3f));
        if (seconds > 3f) Console.WriteLine("[host] tap CoverPageStart: " + Scenes.Tap("CoverPageStart"));
        EngineLoop.Run(Math.Min(seconds - 3f, 2f));
        if (seconds > 5f && SceneManager.GetActiveScene().name == "CoverPage") Console.WriteLine("[host] tap SkipIntro: " + Scenes.Tap("SkipIntro"));
        EngineLoop.Run(seconds - 5f);
        Console.WriteLine("[host] ran " + seconds + " s, scene: " + SceneManager.GetActiveScene().name);
        return EngineLoop.Exceptions.Count == 0 ? 0 : 1;
    }
}
