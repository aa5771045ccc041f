/// <summary>
/// Keys of the first-time-user flags kept in PersistentDB, and of the FTUE kill switch read from CoMa.
/// </summary>
public static class ConfigSettings
{
    public const string FIRST_DICE_ROLL_IN_SESSION = "first_dice_roll_in_session";
    public const string FIRST_TIME_INTRO_COMPLETE = "first_time_intro_complete";
    public const string FIRST_TIME_MATCHMAKING_FLOW_COMPLETED = "first_time_matchmaking_flow_completed";
    public const string AUDIO_CHAT_PERMISSION_POPUP_ON = "audio_chat_permission_popup_on";
    public const string FTUE_GAME_COMPLETE = "ftue_game_complete";
    public const string FTUE_GAME_FAILED = "ftue_game_failed";
    public const string IS_PLAYER_SETUP_COMA_DEFINED = "is_player_setup_coma_defined";
    public const string KILL_SWITCH_FOR_FTUE = "kill_switch_for_ftue";
}
