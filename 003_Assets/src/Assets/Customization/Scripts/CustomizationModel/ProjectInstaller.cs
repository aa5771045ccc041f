/*
 * Registers app-wide services with the Zenject container. Most are single shared instances created
 * at startup; the websocket dispatcher and rematch types are bound as factories that build a new
 * object on each Create call.
 */
using Zenject;
using com.ootii.Actors.AnimationControllers;

public class ProjectInstaller : MonoInstaller<ProjectInstaller>
{
    public override void InstallBindings()
    {
        // BindInterfacesAndSelfTo lets consumers inject the singleton by its concrete type or by
        // any of its interfaces; NonLazy builds it at startup, not on first injection.
        Container.BindInterfacesAndSelfTo<NotificationManager>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<RLocalizationManager>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<FacebookLoginHandler>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<BotProfileHandler>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<global::Analytics.LPFirebaseAnalytics>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<global::Analytics.LPFabricCrashlytics>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<global::LPAppsFlyerAnalytics>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<global::Achieve>().AsSingle().NonLazy();
        Container.BindInterfacesAndSelfTo<global::SharePanelHandler>().AsSingle().NonLazy();
        // FromFactory routes each Create call to the named custom factory class.
        Container.BindFactory<WebsocketMessageDispatcher, WebsocketMessageDispatcher.Factory>()
        .FromFactory<WebsocketMessageDispatcher.WebSocketFactory>();

        Container.BindFactory<IRematchGameService, RematchGameServiceFactory>()
        .FromFactory<CustomRematchGameServiceFactory>();

        Container.BindFactory<IRematchController, RematchControllerFactory>()
        .FromFactory<CustomRematchControllerFactory>();
        Container.BindInterfacesAndSelfTo<TeldaLio.MMAdManager>().AsSingle().NonLazy();

    }
}
