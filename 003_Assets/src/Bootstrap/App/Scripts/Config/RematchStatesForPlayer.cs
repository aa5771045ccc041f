/// <summary>
/// Where a player stands in the rematch handshake after a game.
/// </summary>
public enum RematchStatesForPlayer
{
    REMATCH_NONE,
    REMATCH_REQUESTED,
    REMATCH_WAITING,
    REMATCH_REJECTED,
    REMATCH_RESET
}
