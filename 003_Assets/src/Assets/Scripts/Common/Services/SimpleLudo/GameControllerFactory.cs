/*
 * Zenject factory key; installers bind it to CustomGameControllerFactory via FromFactory.
 */
using Zenject;

public class GameControllerFactory : Factory<GameMode, PlayerSetupType, IGameController>
{
}
