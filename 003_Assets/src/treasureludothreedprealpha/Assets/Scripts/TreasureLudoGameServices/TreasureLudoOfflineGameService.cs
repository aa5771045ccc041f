/// <summary>
/// Size of an offline Treasure Ludo game: the players at the table and the pegs of each.
/// The offline services (hotseat, vs computer) run on TreasureLudoOfflineGameServiceUtils.
/// </summary>
public static class TreasureLudoOfflineGameService
{
    public const int MAX_PLAYERS = 4;
    public const int MAX_PEGS = 4;
}
