/*
 * Picks and builds the simple ludo game service for a player setup. Every branch creates a new
 * child container that inherits the injected container's bindings and binds a single
 * SimpleLudoGameState in it, so each returned service has its own state. Online setups add two
 * float timeouts, both 5, bound by id. Private-table setups add those plus the websocket endpoint,
 * a wrapper factory and one dispatcher per table. Unmatched setup types get no service.
 */
using Zenject;

public class CustomSimpleLudoGameServiceFactory : IFactory<PlayerSetupType,ISimpleLudoGameService>
{
    /// <summary>
    /// Filled by Zenject after construction; without container resolution it is null and every
    /// branch fails.
    /// </summary>
    [Inject]
    private DiContainer _Container;

    public ISimpleLudoGameService Create(PlayerSetupType playerSetupType)
    {
        if(playerSetupType == PlayerSetupType.HOTSEAT_2P || playerSetupType == PlayerSetupType.HOTSEAT_3P || playerSetupType == PlayerSetupType.HOTSEAT_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.Bind<SimpleLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<SimpleLudoHotseatGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<SimpleLudoHotseatGameService>();
        } else if (playerSetupType == PlayerSetupType.VS_COMPUTER_2P || playerSetupType == PlayerSetupType.VS_COMPUTER_3P || playerSetupType == PlayerSetupType.VS_COMPUTER_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.Bind<SimpleLudoGameState>().ToSelf().AsSingle();          
            subContainer.Bind<SimpleLudoVsComputerGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<SimpleLudoVsComputerGameService>();
        } else if (playerSetupType == PlayerSetupType.ONLINE_2P || playerSetupType == PlayerSetupType.ONLINE_3P || playerSetupType == PlayerSetupType.ONLINE_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.BindInstance(5f).WithId("registration timeout");
            subContainer.BindInstance(5f).WithId("connection timeout");
            subContainer.Bind<SimpleLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<SimpleLudoOnlineGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<SimpleLudoOnlineGameService>();
        }
        else if (playerSetupType == PlayerSetupType.PRIVATE_TABLE_CREATE || playerSetupType == PlayerSetupType.PRIVATE_TABLE_JOIN)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.BindInstance(5f).WithId("registration timeout");
            subContainer.BindInstance(5f).WithId("connection timeout");
            // WebsocketConfiguration is queried at this moment, not when the factory is built.
            subContainer.BindInstance(WebsocketConfiguration.getEndpoint()).WithId("websocket api endpoint");
            subContainer.BindFactory<WebsocketWrapper, WebsocketWrapper.Factory>().FromFactory<WebsocketWrapper.CustomFactory>();
            subContainer.Bind<WebsocketMessageDispatcher>().ToSelf().AsSingle();
            subContainer.Bind<SimpleLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<SimpleLudoPrivateGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<SimpleLudoPrivateGameService>();
        }
        else
        {
            // Any other setup type is only logged through LudoLogger and null is returned, so
            // callers must check the result before using it.
            LudoLogger.ImplementationMissingException(typeof(CustomSimpleLudoGameServiceFactory).Name,"Create");
            return null;
        }
        
    }
}
