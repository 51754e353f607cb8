using strange.extensions.context.impl;
using UnityEngine;

namespace TabTale
{
    /// <summary>
    /// The first scene's root object. Its Awake creates the game's context, then binds the
    /// persistent controllers that sit on this object and the game's own singletons, so every view
    /// injects the same ones.
    /// </summary>
    public class GameRoot : ContextView
    {
        void Awake()
        {
            DontDestroyOnLoad(transform.root.gameObject);
            GameContext gameContext = new GameContext(this);
            context = gameContext;

            var binder = gameContext.injectionBinder;
            binder.Bind<GameMainController>().ToValue(GetComponent<GameMainController>());
            binder.Bind<GamePluginManager>().ToValue(GetComponent<GamePluginManager>());
            binder.Bind<GamePlayerDressController>().ToValue(GetComponent<GamePlayerDressController>());
            binder.Bind<GameMakeupController>().ToValue(GetComponent<GameMakeupController>());
            binder.Bind<TallenorAssetsManager>().ToValue(TallenorAssetsManager.instance);
            binder.Bind<TallenorDialogManager>().ToValue(TallenorDialogManager.Instance);
            binder.Bind<TallenorStoreService>().ToValue(TallenorStoreService.Instance);
        }
    }
}
