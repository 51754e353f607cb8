/*
 * Runs when the root object wakes. It keeps the whole root hierarchy across scene loads and
 * creates the context. It binds each controller to the component on this same object, and the
 * asset, dialog and store services to their shared instances, so injections receive these objects.
 */
using strange.extensions.context.impl;

namespace TabTale
{
    // The first scene's root: creates the context and binds the persistent controllers and singletons.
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
