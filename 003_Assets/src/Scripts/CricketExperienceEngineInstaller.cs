/*
 * Registers the cricket ludo bindings in the Zenject container: the scene name, one non-lazy
 * CricketLudoGameController, and two factories whose products are built by the Custom factory
 * classes.
 */
using UnityEngine;
using Zenject;

public class CricketLudoGameServiceFactory : Factory<PlayerSetupType,ICricketLudoGameService>
{
    
}
public class CricketExperienceEngineInstaller: MonoInstaller<CricketExperienceEngineInstaller>
{
    /// <summary>
    /// This field is serialized, so a value set in the Inspector replaces this default before it is
    /// bound.
    /// </summary>
    public string GameSceneToLoad = "ExperienceEngine";
    
    public override void InstallBindings()
    {
        Container.Bind<string>().WithId("CricketLudoExperienceEngine").FromInstance(GameSceneToLoad);
        Container.BindInterfacesAndSelfTo<CricketLudoGameController>().AsSingle().NonLazy();
        Container.BindFactory<PlayerSetupType,ICricketLudoGameService,CricketLudoGameServiceFactory>().FromFactory<CustomCricketLudoGameServiceFactory>();
        Container.BindFactory<GameMode,PlayerSetupType,IGameController,GameControllerFactory>().FromFactory<CustomGameControllerFactory>();
    }
}
