/// <summary>
/// Who plays a game: alone, against the computer, hotseat on one device, online, or at a private table.
/// The names are sent to and parsed from the game server.
/// </summary>
public enum PlayerSetupType
{
    NONE,
    SINGLE,
    LOCAL_CPU,
    HOTSEAT_2P,
    HOTSEAT_3P,
    HOTSEAT_4P,
    VS_COMPUTER_2P,
    VS_COMPUTER_3P,
    VS_COMPUTER_4P,
    ONLINE_2P,
    ONLINE_3P,
    ONLINE_4P,
    ONLINE_2Pv2P,
    PRIVATE_TABLE_CREATE,
    PRIVATE_TABLE_JOIN
}
