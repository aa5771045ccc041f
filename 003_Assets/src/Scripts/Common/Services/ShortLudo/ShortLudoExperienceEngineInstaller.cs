/*
 * Binds the scene name under "ShortLudoExperienceEngine" and creates one ShortLudoGameController
 * eagerly. It routes the short-ludo service and game-controller factory keys to their custom
 * builders.
 */
using UnityEngine;
using Zenject;

public class ShortLudoExperienceEngineInstaller : MonoInstaller<ShortLudoExperienceEngineInstaller>
{
    public string GameSceneToLoad = "ExperienceEngine";

    public override void InstallBindings()
    {
        Container.Bind<string>().WithId("ShortLudoExperienceEngine").FromInstance(GameSceneToLoad);
        Container.BindInterfacesAndSelfTo<ShortLudoGameController>().AsSingle().NonLazy();
        Container.BindFactory<PlayerSetupType, IShortLudoGameService, ShortLudoGameServiceFactory>().FromFactory<CustomShortLudoGameServiceFactory>();

        Container.BindFactory<GameMode, PlayerSetupType, IGameController, GameControllerFactory>().FromFactory<CustomGameControllerFactory>();
    }
}
