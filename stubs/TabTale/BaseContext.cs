// Stand-in for TabTale's BaseContext and its lifecycle signals and commands (TabTale), written for this project from their callers.
using strange.extensions.command.impl;
using strange.extensions.context.impl;
using strange.extensions.signal.impl;
using TabTale.Analytics;
using TabTale.Publishing;
using UnityEngine;

namespace TabTale
{
    public class StartSignal : Signal
    {
    }

    public class OnDestroySignal : Signal
    {
    }

    public class FirstSceneLoadedSignal : Signal
    {
    }

    public class PsdkSessionStartSignal : Signal
    {
    }

    public class ShowOrHideMoreAppsSignal : Signal<bool>
    {
    }

    // A context with the framework's own services bound; one instance serves a service's class and interface.
    public class BaseContext : MVCSContext
    {
        public BaseContext(MonoBehaviour view) : base(view)
        {
            injectionBinder.Bind<StartSignal>().ToSingleton();
            injectionBinder.Bind<OnDestroySignal>().ToSingleton();
            injectionBinder.Bind<FirstSceneLoadedSignal>().ToSingleton();
            injectionBinder.Bind<PsdkSessionStartSignal>().ToSingleton();
            injectionBinder.Bind<ShowOrHideMoreAppsSignal>().ToSingleton();
            injectionBinder.Bind<RequestRewardedAdsSignal>().ToSingleton();
            injectionBinder.Bind<RewardedAdResultSignal>().ToSingleton();
            injectionBinder.Bind<RewardedAdReadySignal>().ToSingleton();
            injectionBinder.Bind<RequestInterstitialSignal>().ToSingleton();
            injectionBinder.Bind<LocationClosedSignal>().ToSingleton();
            injectionBinder.Bind<MusicSongIsPreparedToPlaySignal>().ToSingleton();
            injectionBinder.Bind<SoundManager>().ToSingleton();
            injectionBinder.Bind<InventoryStateModel>().ToSingleton();
            injectionBinder.Bind<GameStateModel>().ToSingleton();
            injectionBinder.Bind<NetworkCheck>().ToSingleton();
            BindService<IBackButtonService, BackButtonService>();
            BindService<IModalityManager, ModalityManager>();
            BindService<IAnalyticsService, AnalyticsService>();
            BindService<ILocationManager, LocationManager>();
            BindService<IRewardedAds, RewardedAds>();
            BindService<IRateUsService, RateUsService>();
            if (view != null)
                view.gameObject.AddComponent<ContextStarter>().context = this;
        }

        // Made now, so a service listens to its signals from the start.
        private void BindService<TInterface, TClass>() where TClass : TInterface
        {
            injectionBinder.Bind<TClass>().ToSingleton();
            injectionBinder.Bind<TInterface>().ToValue(injectionBinder.GetInstance<TClass>());
        }
    }

    // On the context's GameObject: once the derived context has bound everything, the first frame
    // dispatches StartSignal then FirstSceneLoadedSignal; destroying it dispatches OnDestroySignal.
    internal class ContextStarter : MonoBehaviour
    {
        [System.NonSerialized]
        internal BaseContext context;

        private void Start()
        {
            context.injectionBinder.GetInstance<StartSignal>().Dispatch();
            context.injectionBinder.GetInstance<FirstSceneLoadedSignal>().Dispatch();
        }

        private void OnDestroy()
        {
            context.injectionBinder.GetInstance<OnDestroySignal>().Dispatch();
        }
    }

    public class FirstSceneLoadedCommand : Command
    {
        public override void Execute()
        {
            Debug.Log("First scene loaded");
        }
    }

    // The session-start flow: asks the location manager to show the session-start location.
    public class ShowSessionStartCommand : Command
    {
        [Inject]
        public ILocationManager locationManager { get; set; }

        public override void Execute()
        {
            locationManager.Show(ApplicationLocation.SessionStart);
        }
    }
}
