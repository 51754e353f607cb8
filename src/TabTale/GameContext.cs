/*
 * Sets up the game's dependency-injection context. On construction it takes the GameApplication
 * instance and then, in one fixed pass, registers lifecycle signals, the game record state model,
 * the shared GameData, many UI and gameplay signals, the signal-to-command mappings, a
 * view-to-mediator mapping for the character and the music manager with its signals. Most signals
 * are bound ToSingleton so that the code dispatching a signal and the code listening to it receive
 * the same instance. Bindings marked CrossContext are shared with other contexts, and each
 * commandBinder entry makes a dispatched signal run the named command.
 */
using strange.extensions.context.impl;
using TabTale.Plugins;
using UnityEngine;
namespace TabTale
{
    public class GameContext : BaseContext
    {
        private IGameApplication _container;

        /// <summary>
        /// The base constructor runs before this body, so the base context is set up before
        /// StartStrange adds any bindings.
        /// </summary>
        public GameContext(MonoBehaviour view) : base (view) {
            _container = GameApplication.Instance;

            StartStrange();
        }

        /// <summary>
        /// Calls the bind steps in a fixed order; each step only registers bindings and none of
        /// them dispatches a signal.
        /// </summary>
        public void StartStrange()
        {
            BindLifecycle();
            BindConfigModels();
            BindServices();
            BindStateModels();
            BindCustomDatas();
            BindCustomConfigModels();
            BindCustomClass();
            BindMusicManager();
        }

        private void BindLifecycle()
        {
            // Both lifecycle signals are singletons, so every listener hears the one instance that
            // lifecycle code dispatches.
            injectionBinder.Bind<StartSignal>().ToSingleton();
            injectionBinder.Bind<OnDestroySignal>().ToSingleton();
        }

        private void BindServices()
        {
            this.BindSocialNetworkService();
            this.BindRateUs();
        }

        private void BindConfigModels()
        {
        }

        private void BindStateModels()
        {
            // A single GameRecordStateModel is shared by everything that injects it.
            injectionBinder.Bind<GameRecordStateModel>().ToSingleton();
        }

        private void BindSocialNetworkService()
        {

        }

        private void BindRateUs()
        {
            
        }

        private void BindCustomDatas()
        {
            // ToValue hands out this existing GameData.Instance on injection instead of
            // constructing a new GameData.
            GameData gameData = GameData.Instance;
            
            injectionBinder.Bind<GameData>().ToValue(gameData);
            
            // ReBind replaces any binding already held for the signal, so this context's
            // cross-context singleton wins even if another context bound the signal first.
            injectionBinder.ReBind<FirstSceneLoadedSignal>().ToSingleton().CrossContext();
            // Both commands are bound to the first scene load, and Once removes this command
            // binding after its first dispatch, so later FirstSceneLoadedSignal dispatches run
            // neither command.
            commandBinder.Bind<FirstSceneLoadedSignal>().To<FirstSceneLoadedCommand>().To<GameSessionStartCommand>().Once();

            injectionBinder.ReBind<PsdkSessionStartSignal>().ToSingleton().CrossContext();
            // GameSessionStartCommand is bound here without Once, so every PsdkSessionStartSignal
            // dispatch runs it, in addition to the single run tied to the first scene load.
            commandBinder.Bind<PsdkSessionStartSignal>().To<GameSessionStartCommand>();

            injectionBinder.Bind<GameLoadLevelSignal>().ToSingleton();
            // Dispatching GameLoadLevelSignal runs GameLoadLevelButtonCommand; the delay and
            // finished signals below have no command and only reach their listeners.
            commandBinder.Bind<GameLoadLevelSignal>().To<GameLoadLevelButtonCommand>();

            injectionBinder.Bind<GameDelayLoadLevelSignal>().ToSingleton();
            injectionBinder.Bind<GameLoadLevelFinishedSignal>().ToSingleton();

            injectionBinder.Bind<ShowOrHideMoreAppsSignal>().ToSingleton();
        }

        private void BindCustomConfigModels()
        {
            // The request signal runs a command, while ResultPickImageByAlbumSignal has no
            // command, so only its listeners, in any context, receive what is dispatched on it.
            injectionBinder.Bind<RequestPickImageByAlbumSignal>().ToSingleton().CrossContext();
            commandBinder.Bind<RequestPickImageByAlbumSignal>().To<RequestPickImageByAlbumCommand>();

            injectionBinder.Bind<ResultPickImageByAlbumSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<PhotoAlbumSaveImageSignal>().ToSingleton().CrossContext();
            commandBinder.Bind<PhotoAlbumSaveImageSignal>().To<PhotoAlbumSaveImageCommand>();

            injectionBinder.Bind<RequestAddClothGroupSignal>().ToSingleton().CrossContext();
        }

        private void BindCustomClass()
        {
            // These data classes are bound CrossContext but without ToSingleton, unlike the
            // signals in this method.
            injectionBinder.Bind<TallenorAssetData>().CrossContext();

            injectionBinder.Bind<TallenorUICategoryData>().CrossContext();
            injectionBinder.Bind<InitUICategoryButtonSignal>().ToSingleton();
            injectionBinder.Bind<InitUICategoryItemButtonSignal>().ToSingleton();

            injectionBinder.Bind<TallenorMakeupPaintKit>().CrossContext();
            injectionBinder.Bind<MakeupStepData>().CrossContext();

            injectionBinder.Bind<GameMakeupSetupSignal>().ToSingleton().CrossContext();
            commandBinder.Bind<GameMakeupSetupSignal>().To<GameMakeupSetupCommand>();

            injectionBinder.Bind<GameSpaSetupSignal>().ToSingleton().CrossContext();
            commandBinder.Bind<GameSpaSetupSignal>().To<GameSpaSetupCommand>();

            injectionBinder.Bind<SpaCleanMainPaintSignal>().ToSingleton().CrossContext();
            commandBinder.Bind<SpaCleanMainPaintSignal>().To<SpaCleanMainPaintCommand>();

            injectionBinder.Bind<RequestDressCodesSignal>().ToSingleton();
            commandBinder.Bind<RequestDressCodesSignal>().To<RequestDressCodesCommand>();
            injectionBinder.Bind<DressCodesChangeSignal>().ToSingleton();

            injectionBinder.Bind<GameCommonIdButtonSignal>().ToSingleton();
            injectionBinder.Bind<GameCommonNameButtonSignal>().ToSingleton();
            injectionBinder.Bind<HandleCommonNameButtonSignal>().ToSingleton();
            injectionBinder.Bind<ChangeSwitchButtonStatusSignal>().ToSingleton();
            injectionBinder.Bind<ChangeColorSignal>().ToSingleton();
            injectionBinder.Bind<ChangeColorButtonSignal>().ToSingleton();

            injectionBinder.Bind<EnterSceneBtnEnableSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<ProgressBarSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<MainSceneAddStarSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<CloseOrOpenDoor>().ToSingleton().CrossContext();

            injectionBinder.Bind<RankTableSelectSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<SelectCrewSignal>().ToSingleton().CrossContext();
            injectionBinder.Bind<SelectCrewColorSignal>().ToSingleton().CrossContext();

            injectionBinder.Bind<SelectCoverChangeSignal>().ToSingleton();
            injectionBinder.Bind<SelectPhotoChangeSignal>().ToSingleton();
            injectionBinder.Bind<PhotoSpriteChangeSingnal>().ToSingleton();

            injectionBinder.Bind<ShowUISplashScreenSignal>().ToSingleton();
            injectionBinder.Bind<HideUISplashScreenSignal>().ToSingleton();
            //Camera
            injectionBinder.Bind<CameraResetSignal>().ToSingleton();
            injectionBinder.Bind<CoverShootSelectCoverSignal>().ToSingleton();

            // Each GameCharacterController view gets two mediators, GameAnimtorController and
            // GamePlayerShadowController, created when the view registers with the context.
            mediationBinder.Bind<GameCharacterController>().To<GameAnimtorController>().To<GamePlayerShadowController>();
            injectionBinder.Bind<InitCharacterSignal>().ToSingleton().CrossContext();

            //Boss
            injectionBinder.Bind<TShowSendScoreSignal>().ToSingleton();
            injectionBinder.Bind<TShowScoreChangeSignal>().ToSingleton();
            injectionBinder.Bind<ScoreValueResetSignal>().ToSingleton();
            injectionBinder.Bind<ScoreBarFullSignal>().ToSingleton();
            injectionBinder.Bind<TShowCameraEffectSignal>().ToSingleton();

            //common
            injectionBinder.Bind<ForbidButtonUITouchSignal>().ToSingleton();
            injectionBinder.Bind<GameUITouchDownAnimationSignal>().ToSingleton();
            // Touch-down and touch-up each run their own animation command, while
            // ForbidButtonUITouchSignal has none and only reaches listeners.
            commandBinder.Bind<GameUITouchDownAnimationSignal>().To<GameUITouchDownAnimationCommand>();
            injectionBinder.Bind<GameUITouchUpAnimationSignal>().ToSingleton();
            commandBinder.Bind<GameUITouchUpAnimationSignal>().To<GameUITouchUpAnimationCommand>();

            //restaurant
            injectionBinder.Bind<RestaurantPlayAniSignal>().ToSingleton();
            injectionBinder.Bind<IsRestaurantCanDragSignal>().ToSingleton();
            injectionBinder.Bind<RestaurantTipSignal>().ToSingleton();

            //clinic
            injectionBinder.Bind<ClinicPlayAniSignal>().ToSingleton();
            injectionBinder.Bind<IsClinicCanDragSignal>().ToSingleton();

            injectionBinder.Bind<BornValueAddSignal>().ToSingleton();
            injectionBinder.Bind<PlayStandLoopSignal>().ToSingleton();
            injectionBinder.Bind<StopPlayStandLoopSignal>().ToSingleton();
            injectionBinder.Bind<CloseBornGameSignal>().ToSingleton();

            injectionBinder.Bind<PlaySparyAnimSingal>().ToSingleton();

            injectionBinder.Bind<ClinicTipSignal>().ToSingleton();
            injectionBinder.Bind<SprayHandTipSignal>().ToSingleton();

            injectionBinder.Bind<ClinicItemUpDownStateSignal>().ToSingleton();

            //dance
            injectionBinder.Bind<ProcessDanceStepSignal>().ToSingleton();
            injectionBinder.Bind<DanceSaveFinishSignal>().ToSingleton();

            //Exit time
            injectionBinder.Bind<GameLoadMyStatusSignal>().ToSingleton();
            // GameLoadMyStatusCommand runs on each dispatch of GameLoadMyStatusSignal, since this
            // binding has no Once.
            commandBinder.Bind<GameLoadMyStatusSignal>().To<GameLoadMyStatusCommand>();

            injectionBinder.Bind<CanClickButtonSignal>().ToSingleton();

            //RequestGift
            injectionBinder.Bind<GameRequestGiftSignal>().ToSingleton();
            injectionBinder.Bind<GiftGoldMoveFinishSignal>().ToSingleton();
            injectionBinder.Bind<CloseBubbleTipSignal>().ToSingleton();
            injectionBinder.Bind<GoldMoveFinishSignal>().ToSingleton();
            injectionBinder.Bind<ProgressBarScoreSignal>().ToSingleton();
            injectionBinder.Bind<MapStarFlyFinishSignal>().ToSingleton();

            injectionBinder.Bind<CloseRankAndVideoSignal>().ToSingleton();
        }

        private void BindMusicManager()
        {
            // A single MusicManager is created and shared by every class that injects it; none of
            // the music signals that follow has a command binding.
            injectionBinder.Bind<MusicManager>().ToSingleton();
            injectionBinder.Bind<MusicPickedSongSignal>().ToSingleton();
            injectionBinder.Bind<MusicUserDidCancelPickingSignal>().ToSingleton();

            injectionBinder.Bind<MusicReceivedMusicStatusSignal>().ToSingleton();
            injectionBinder.Bind<MusicSongPlayingFinishSignal>().ToSingleton();
            injectionBinder.Bind<MusicSongIsPreparedToPlaySignal>().ToSingleton();
            injectionBinder.Bind<MusicGetCountryCodeFinishedSignal>().ToSingleton();
            injectionBinder.Bind<MusicCheckAppleMusicsubscriptionFinishedSignal>().ToSingleton();
        }
    }
}
