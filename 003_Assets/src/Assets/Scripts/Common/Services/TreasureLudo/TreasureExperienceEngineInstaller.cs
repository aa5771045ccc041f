/*
 * Binds the scene name under the same "SimpleLudoExperienceEngine" id that the simple installer
 * uses and creates one TreasureLudoGameController at startup. It routes the treasure service
 * factory key and the shared game-controller factory key to their custom builders.
 */
using UnityEngine;
using Zenject;

public class TreasureExperienceEngineInstaller : MonoInstaller<TreasureExperienceEngineInstaller>
{
    public string GameSceneToLoad = "ExperienceEngine";

    public override void InstallBindings()
    {
        Container.Bind<string>().WithId("SimpleLudoExperienceEngine").FromInstance(GameSceneToLoad);
        Container.BindInterfacesAndSelfTo<TreasureLudoGameController>().AsSingle().NonLazy();
        Container.BindFactory<PlayerSetupType, ITreasureLudoGameService, TreasureLudoGameServiceFactory>().FromFactory<CustomTreasureLudoGameServiceFactory>();

         Container.BindFactory<GameMode, PlayerSetupType, IGameController, GameControllerFactory>().FromFactory<CustomGameControllerFactory>();
    }
}
