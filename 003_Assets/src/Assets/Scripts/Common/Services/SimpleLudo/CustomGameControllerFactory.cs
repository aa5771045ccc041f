/*
 * Builds a new game controller for the chosen mode through the injected container, then passes the
 * player setup through a setter after construction rather than through the container. Cricket,
 * short and treasure modes each get their own controller type, and every other mode gets the EE
 * simple ludo controller.
 */
using Zenject;

public class CustomGameControllerFactory : IFactory<GameMode, PlayerSetupType,IGameController>
{
    [Inject]
    private DiContainer _Container;

    public IGameController Create(GameMode gameType, PlayerSetupType playerSetupType)
    {
        if(gameType == GameMode.CRICKET_LUDO_v1)
        {
            CricketLudoGameController cricketLudoGameController = _Container.Instantiate<CricketLudoGameController>();
            cricketLudoGameController.SetPlayerSetupType(playerSetupType);
            return cricketLudoGameController;
        } 
        else if (gameType == GameMode.SHORT_LUDO_v1)
        {
            ShortLudoGameController shortLudoGameController = _Container.Instantiate<ShortLudoGameController>();
            shortLudoGameController.SetPlayerSetupType(playerSetupType);
            return shortLudoGameController;
        }
        else if(gameType == GameMode.TREASURE_LUDO_v1)
        {
            TreasureLudoGameController treasureLudoGameController = _Container.Instantiate<TreasureLudoGameController>();
            treasureLudoGameController.SetPlayerSetupType(playerSetupType);
            return treasureLudoGameController;

        }
        else
        {
            // Fallback for every mode not matched above, so an unlisted mode gives a simple ludo
            // controller rather than an error.
            EE.SimpleLudoGameController simpleLudoGameController = _Container.Instantiate<EE.SimpleLudoGameController>();
            simpleLudoGameController.SetPlayerSetupType(playerSetupType);
            return simpleLudoGameController;
        }

    }
}
