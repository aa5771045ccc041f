/*
 * Picks and builds the cricket ludo game service for a player setup. Each branch makes a fresh
 * child container from the injected one. It binds one CricketLudoGameState there, so every Create
 * call yields a service with its own state, and then instantiates the matching service type. The
 * online and private-table branches also bind two floats, both 5, under the ids that injected
 * members request. Private tables also bind the websocket endpoint, a websocket wrapper factory
 * and a single message dispatcher scoped to that table.
 */
using System;
using Zenject;

public class CustomCricketLudoGameServiceFactory : IFactory<PlayerSetupType,ICricketLudoGameService>
{
    /// <summary>
    /// Set by Zenject field injection, so the factory has to be resolved through a container; built
    /// with new, this stays null and Create throws on first use.
    /// </summary>
    [Inject]
    private DiContainer _Container;

    public ICricketLudoGameService Create(PlayerSetupType playerSetupType)
    {
        // The 2P, 3P and 4P variants of each mode share one branch, and the setup type itself is
        // not bound into the child container.
        if(playerSetupType == PlayerSetupType.HOTSEAT_2P || playerSetupType == PlayerSetupType.HOTSEAT_3P || playerSetupType == PlayerSetupType.HOTSEAT_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.Bind<CricketLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<CricketLudoHotseatGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<CricketLudoHotseatGameService>();
        } else if (playerSetupType == PlayerSetupType.VS_COMPUTER_2P || playerSetupType == PlayerSetupType.VS_COMPUTER_3P || playerSetupType == PlayerSetupType.VS_COMPUTER_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.Bind<CricketLudoGameState>().ToSelf().AsSingle();          
            subContainer.Bind<CricketLudoVsComputerGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<CricketLudoVsComputerGameService>();
        } else if (playerSetupType == PlayerSetupType.ONLINE_2P || playerSetupType == PlayerSetupType.ONLINE_3P || playerSetupType == PlayerSetupType.ONLINE_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.BindInstance(5f).WithId("registration timeout");
            subContainer.BindInstance(5f).WithId("connection timeout");
            subContainer.Bind<CricketLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<CricketLudoOnlineGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<CricketLudoOnlineGameService>();
        }
        else if (playerSetupType == PlayerSetupType.PRIVATE_TABLE_CREATE || playerSetupType == PlayerSetupType.PRIVATE_TABLE_JOIN)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.BindInstance(5f).WithId("registration timeout");
            subContainer.BindInstance(5f).WithId("connection timeout");
            // The endpoint is read each time this branch runs, so each private table gets the
            // value current at creation.
            subContainer.BindInstance(WebsocketConfiguration.getEndpoint()).WithId("websocket api endpoint");
            subContainer.BindFactory<WebsocketWrapper, WebsocketWrapper.Factory>().FromFactory<WebsocketWrapper.CustomFactory>();
            subContainer.Bind<WebsocketMessageDispatcher>().ToSelf().AsSingle();
            subContainer.Bind<CricketLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<CricketLudoPrivateGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<CricketLudoPrivateGameService>();
        }
        else { throw new NotImplementedException(); }
    }
}
