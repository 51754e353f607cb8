// Stand-in for TabTale's GameApplication and its scene switcher (TabTale), written for this project from their callers.
// Scenes are switched by name through UnityEngine.SceneManagement.SceneManager.
using System;
using UnityEngine.SceneManagement;

namespace TabTale
{
    public interface IGameApplication
    {
    }

    public class GameApplication : IGameApplication
    {
        private static GameApplication instance;

        public static GameApplication Instance
        {
            get { return instance ?? (instance = new GameApplication()); }
        }

        private readonly SceneSwitcher sceneSwitcher = new SceneSwitcher();

        public SceneSwitcher SceneManager
        {
            get { return sceneSwitcher; }
        }
    }

    public class SceneSwitcher
    {
        // The name of each scene loaded.
        public event Action<string> SceneLoaded;

        public void SwitchScene(string sceneName)
        {
            UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnSceneLoaded;
            UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnSceneLoaded;
            UnityEngine.SceneManagement.SceneManager.LoadScene(sceneName);
        }

        private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (SceneLoaded != null)
                SceneLoaded(scene.name);
        }
    }
}
