/*
 * Scene installer that binds the scene name under the "SimpleLudoExperienceEngine" id and creates
 * the EE simple ludo controller eagerly as a single instance. It also routes the simple-ludo
 * service and game-controller factory keys to their custom builders.
 */
using UnityEngine;
using Zenject;

public class ExperienceEngineInstaller : MonoInstaller<ExperienceEngineInstaller>
{
    /// <summary>
    /// Public, so Unity serializes it and the Inspector value overrides this default.
    /// </summary>
    public string GameSceneToLoad = "ExperienceEngine";

    public override void InstallBindings()
    {
        Container.Bind<string>().WithId("SimpleLudoExperienceEngine").FromInstance(GameSceneToLoad);
        Container.BindInterfacesAndSelfTo<EE.SimpleLudoGameController>().AsSingle().NonLazy();
        Container.BindFactory<PlayerSetupType, ISimpleLudoGameService, SimpleLudoGameServiceFactory>().FromFactory<CustomSimpleLudoGameServiceFactory>();
        
        Container.BindFactory<GameMode, PlayerSetupType, IGameController, GameControllerFactory>().FromFactory<CustomGameControllerFactory>();
    }
}
