/*
 * Picks and builds the short ludo game service for a player setup. Each branch creates a new child
 * container and binds a single ShortLudoGameState in it, so the service and anything resolved
 * beside it share one state, and every call starts fresh. Online setups bind two float timeouts,
 * both 5, by id. Private-table setups also bind the websocket endpoint, a wrapper factory and a
 * dispatcher for that table. Other setup types produce no service.
 */
using Zenject;

public class CustomShortLudoGameServiceFactory : IFactory<PlayerSetupType, IShortLudoGameService>
{
    /// <summary>
    /// Zenject injects this after construction; a factory created with new keeps it null.
    /// </summary>
    [Inject]
    private DiContainer _Container;

    public IShortLudoGameService Create(PlayerSetupType playerSetupType)
    {
        if (playerSetupType == PlayerSetupType.HOTSEAT_2P || playerSetupType == PlayerSetupType.HOTSEAT_3P || playerSetupType == PlayerSetupType.HOTSEAT_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.Bind<ShortLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<ShortLudoHotseatGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<ShortLudoHotseatGameService>();
        }
        else if (playerSetupType == PlayerSetupType.VS_COMPUTER_2P || playerSetupType == PlayerSetupType.VS_COMPUTER_3P || playerSetupType == PlayerSetupType.VS_COMPUTER_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.Bind<ShortLudoGameState>().ToSelf().AsSingle(); 
            subContainer.Bind<ShortLudoVsComputerGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<ShortLudoVsComputerGameService>();
        }
        else if (playerSetupType == PlayerSetupType.ONLINE_2P || playerSetupType == PlayerSetupType.ONLINE_3P || playerSetupType == PlayerSetupType.ONLINE_4P)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.BindInstance(5f).WithId("registration timeout");
            subContainer.BindInstance(5f).WithId("connection timeout");
            subContainer.Bind<ShortLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<ShortLudoOnlineGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<ShortLudoOnlineGameService>();
        }
        else if (playerSetupType == PlayerSetupType.PRIVATE_TABLE_CREATE || playerSetupType == PlayerSetupType.PRIVATE_TABLE_JOIN)
        {
            var subContainer = _Container.CreateSubContainer();
            subContainer.BindInstance(5f).WithId("registration timeout");
            subContainer.BindInstance(5f).WithId("connection timeout");
            // The endpoint is read at the moment this branch runs.
            subContainer.BindInstance(WebsocketConfiguration.getEndpoint()).WithId("websocket api endpoint");
            subContainer.BindFactory<WebsocketWrapper, WebsocketWrapper.Factory>().FromFactory<WebsocketWrapper.CustomFactory>();
            subContainer.Bind<WebsocketMessageDispatcher>().ToSelf().AsSingle();
            subContainer.Bind<ShortLudoGameState>().ToSelf().AsSingle();
            subContainer.Bind<ShortLudoPrivateGameService>().ToSelf().AsSingle();
            return subContainer.Instantiate<ShortLudoPrivateGameService>();
        }
        else
        {
            // Unmatched setup types are logged via LudoLogger and null is returned, so callers
            // must handle a missing service.
            LudoLogger.ImplementationMissingException(typeof(CustomShortLudoGameServiceFactory).Name, "Create");
            return null;
        }
    }
}
