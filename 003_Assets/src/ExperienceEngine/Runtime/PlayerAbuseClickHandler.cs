using System.Collections.Generic;

/// <summary>
/// The names shown for each player seat of an online game (by server player id): the name the abuse report
/// names when the player is reported.
/// </summary>
public static class PlayerAbuseClickHandler
{
    private static Dictionary<int, string> PlayerNames = new Dictionary<int, string>();

    public static void SetPlayerName(int serverPlayerId, string playerName)
    {
        PlayerNames[serverPlayerId] = playerName;
    }
}
