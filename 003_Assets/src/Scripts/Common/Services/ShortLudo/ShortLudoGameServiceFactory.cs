/*
 * Zenject factory key resolved to CustomShortLudoGameServiceFactory by
 * ShortLudoExperienceEngineInstaller.
 */
using Zenject;

public class ShortLudoGameServiceFactory: Factory<PlayerSetupType, IShortLudoGameService>
{
}
