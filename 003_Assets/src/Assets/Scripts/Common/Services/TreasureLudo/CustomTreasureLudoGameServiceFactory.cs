/*
 * Picks and builds the treasure ludo game service for a player setup. Each branch creates a child
 * container that inherits the injected container's bindings and binds one TreasureLudoGameState
 * there, so every Create call yields a service with a fresh state. Both the online and
 * private-table branches bind two float timeouts of 5 by id, the websocket endpoint, a wrapper
 * factory and one dispatcher, giving each such game its own connection objects. Setup types
 * matching no branch throw instead of returning a service.
 */
using Zenject;
using System;

public class CustomTreasureLudoGameServiceFactory : IFactory<PlayerSetupType, ITreasureLudoGameService>
{
    /// <summary>
    /// Set by Zenject field injection; the factory only works when resolved through a container.
    /// </summary>
    [Inject]
    private DiContainer _Container;

    public ITreasureLudoGameService Create(PlayerSetupType playerSetupType)
    {
        // The 2P, 3P and 4P variants share one branch; the player count is not bound into the
        // child container.
        if (playerSetupType == PlayerSetupType.HOTSEAT_2P || playerSetupType == PlayerSetupType.HOTSEAT_3P || playerSetupType == PlayerSetupType.HOTSEAT_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.Bind<TreasureLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<TreasureLudoHotseatGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<TreasureLudoHotseatGameService>();
        }
        else if (playerSetupType == PlayerSetupType.VS_COMPUTER_2P || playerSetupType == PlayerSetupType.VS_COMPUTER_3P || playerSetupType == PlayerSetupType.VS_COMPUTER_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.Bind<TreasureLudoGameState>().ToSelf().AsSingle();           
            subContainer.Bind<TreasureLudoVsComputerGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<TreasureLudoVsComputerGameService>();
        }
        else if (playerSetupType == PlayerSetupType.ONLINE_2P || playerSetupType == PlayerSetupType.ONLINE_3P || playerSetupType == PlayerSetupType.ONLINE_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.BindInstance(5f).WithId("registration timeout");
            subContainer.BindInstance(5f).WithId("connection timeout");
            // The endpoint is fetched when this branch runs, not when the factory is created.
            subContainer.BindInstance(WebsocketConfiguration.getEndpoint()).WithId("websocket api endpoint");
            subContainer.BindFactory<WebsocketWrapper, WebsocketWrapper.Factory>().FromFactory<WebsocketWrapper.CustomFactory>();
            subContainer.Bind<WebsocketMessageDispatcher>().ToSelf().AsSingle();
            subContainer.Bind<TreasureLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<TreasureLudoOnlineGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<TreasureLudoOnlineGameService>();
        }
        else if (playerSetupType == PlayerSetupType.PRIVATE_TABLE_CREATE || playerSetupType == PlayerSetupType.PRIVATE_TABLE_JOIN)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.BindInstance(5f).WithId("registration timeout");
            subContainer.BindInstance(5f).WithId("connection timeout");
            subContainer.BindInstance(WebsocketConfiguration.getEndpoint()).WithId("websocket api endpoint");
            subContainer.BindFactory<WebsocketWrapper, WebsocketWrapper.Factory>().FromFactory<WebsocketWrapper.CustomFactory>();
            subContainer.Bind<WebsocketMessageDispatcher>().ToSelf().AsSingle();
            subContainer.Bind<TreasureLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<TreasureLudoPrivateGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<TreasureLudoPrivateGameService>();
        }
        else
        {
            // Any other setup type throws NotImplementedException, so callers receive an exception
            // rather than null.
            throw new NotImplementedException();
        }

    }
}
