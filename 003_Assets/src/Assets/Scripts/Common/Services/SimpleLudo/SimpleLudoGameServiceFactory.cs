/*
 * Zenject factory key resolved to CustomSimpleLudoGameServiceFactory by ExperienceEngineInstaller.
 */
using Zenject;

public class SimpleLudoGameServiceFactory : Factory<PlayerSetupType, ISimpleLudoGameService>
{
}
