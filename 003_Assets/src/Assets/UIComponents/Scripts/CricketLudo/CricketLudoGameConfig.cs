/// <summary>
/// Shape of the Cricket Ludo board: four players with four pegs each on a 36-cell track,
/// each player's start 9 cells after the previous one's.
/// </summary>
public static class CricketLudoGameConfig
{
    public const int NUM_PLAYERS = 4;
    public const int NUM_PEGS = CricketLudoGameState.PegCounts;
    public const int PlayerOffsetOnBoard = CricketLudoGameState.CricketLudoCellsCount / NUM_PLAYERS;
}
