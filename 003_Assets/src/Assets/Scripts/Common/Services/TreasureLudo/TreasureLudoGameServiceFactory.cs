using Zenject;

/// <summary>
/// Injectable factory type. TreasureExperienceEngineInstaller routes its Create calls to
/// CustomTreasureLudoGameServiceFactory.
/// </summary>
public class TreasureLudoGameServiceFactory: Factory<PlayerSetupType, ITreasureLudoGameService>
{
}
