/*
 * Holds the fixed text, plus a few numbers, that the analytics code uses as event names, as labels
 * for attached values and as the values themselves, grouped into nested static classes by role.
 * Keys and UserProperty hold labels, Events and FireBaseEvents hold event names, and Choices,
 * ChoiceDetails, Modes, UserActions and Values hold values logged under those labels. Only the
 * three share-type entries in Values run any code; every other member is a literal. Most members
 * are mutable static fields rather than const, so any code can reassign one at run time and every
 * later reader sees the new value.
 */
using System;

/// <summary>
/// The outer class has no members of its own, so every reference goes through a nested group, as in
/// AnalyticsConstant.Keys.RESULT.
/// </summary>
public static class AnalyticsConstant
{
    /// <summary>
    /// Each string is the exact label text, with its spaces and capitals. Editing one renames that
    /// field everywhere it is read, while the member name can stay the same.
    /// </summary>
    public static class Keys
    {
        /// <summary>
        /// The PDB_ entries hold lowercase snake_case text, unlike the spaced labels around them.
        /// This one is a static field, while the other PDB_ entries further down are const.
        /// </summary>
        public static string PDB_TOTAL_ONLINE_GAMES = "total_online_games";
        public static string LOADING_TIME = "Loading Time";
        public static string LIFETIME_LAUNCHES = "Lifetime Launches";
        public static string DAILY_LAUNCHES = "Daily Launches";
        public static string LAST_LAUNCH = "Last Launch";
        public static string IS_REP = "is_rep";
        public static string RATIO_BOT = "ratio_bot";
        public static string TODAY_GAMES_PLAYED = "Today Games Played";
        public static string SESSION_GAMES_PLAYED = "Session Games Played";
        public static string DAILY_GAMES_WON = "Today Games Won";
        public static string DAILY_GAMES_LOST = "Today Games Lost";
        public static string SESSION_GAMES_WON = "Session Games Won";
        public static string SOURCE_SCREEN = "Source Screen";
        public static string SOURCE_SCREEN_MODE = "Source Screen Mode";
        public static string SOURCE_SCREEN_CHOICE = "Shource Screen Choice";
        public static string SOURCE_SCREEN_CHOICE_DETAIL = "Source Screen Choice Details";
        public static string GAME_CHOICE = "Game Choice";
        public static string CHOICE_DETAIL = "Choice Detail";
        public static string MODE_SELECT = "Mode Select";
        /// <summary>
        /// These three labels end in a percent sign that is part of the key text itself. C# does
        /// not treat it as a format placeholder.
        /// </summary>
        public static string FEMALE_OPPONENT_PERCENT = "Female profile picture %";
        public static string BOT_OPPONENT_PERCENT = "Bot %";
        public static string MALE_OPPONENT_PERCENT = "Male profile picture %";
        public static string ME_AVATAR_GENDER = "My profile picture";
        /// <summary>
        /// Member names switch to PascalCase here, but the text keeps the same spaced style as the
        /// rest of the class.
        /// </summary>
        public static string OpponentState = "Opponent State";
        public static string OpponentBotMoves = "Opponent Bot Moves";
        public static string OpponentHumanMoves = "Opponent Human Moves";
        public static string SelfBotMoves = "Self Bot Moves";
        public static string SelfHumanMoves = "Self Human Moves";
        public static string AUTOPLAY_TIME = "Total Autoplay Time";
        /// <summary>
        /// Declared const, unlike most of this class. The value is copied into each calling
        /// assembly at compile time, so changing it needs that code rebuilt, and it can never be
        /// reassigned at run time.
        /// </summary>
        public const string PDB_TOTAL_BOT_GAMES = "total_bot_games";
        public const string PDB_HUMAN_MOVES_COUNT = "human_moves_count";
        public const string PDB_AUTOPLAY_MOVES_COUNT = "autoplay_moves_count";
        /// <summary>
        /// These two const keys use hyphenated lowercase text, a third style next to the snake_case
        /// PDB_ keys and the spaced labels.
        /// </summary>
        public const string AMPLITUDE_FIRST_LAUNCH_KEY = "amplitude-analytics-first-launch";
        public const string INSTALL_DATE_KEY = "install-date";
        public static string PRIVATE_ROOM_HOST = "Private Room Host";
        public static string PRIVATE_ROOM_CODE = "Private Room Code";
        public static string GAME_ID = "Game ID";
        public static string PLAYERS_COUNT = "Players Count";
        public static string BOT_COUNT = "Bot Count";
        public static string DICE_VALUE = "Dice Value";
        public static string COUNTER = "Counter";
        public static string DICE_ROLL_COUNTER = "Dice roll Counter";
        public static string TURN_NUMBER = "Turn Counter";
        public static string ROLL_BY = "Roll by";
        public static string PLAYER_SCORE = "Player Score";
        public static string MAX_SCORE = "Max Score";
        public static string HIGHEST_SCORE = "Highest Score";
        public static string LOWEST_SCORE = "Lowest Score";
        public static string LAST_ACTION = "Last Action";
        public static string CUTS_TAKEN = "Cuts Taken";
        public static string CUTS_DONE = "Cuts Done";
        public static string TOKENS_IN_HOME = "Tokens in Home";
        public static string TOKENS_IN_CORNER = "Tokens in Corner";
        public static string TOKENS_OUTSIDE = "Tokens Outside";
        public static string TOKENS_IN_HOME_STRETCH = "Tokens in Home Stretch";
        public static string IS_LEADER = "Is Leader";
        public static string TOTAL_GAMES_STARTED_IN_DAY = "Total games started in day";
        // result
        public static string RESULT = "Result";
        /// <summary>
        /// None of the LIFETIME_ counter texts contain the word Lifetime, and
        /// LIFETIME_CHOICE_DETAIL_COUNTER is stored as Players Counter. When matching reports, go
        /// by the string, not the member name.
        /// </summary>
        public static string LIFETIME_GAME_COUNTER = "Game Counter";
        public static string LIFETIME_MODE_COUNTER = "Mode Counter";
        public static string LIFETIME_CHOICE_COUNTER = "Choice Counter";
        public static string LIFETIME_CHOICE_DETAIL_COUNTER = "Players Counter";
		public static string CUT_BY = "Cut by";
		public static string LEADER_TOKENS_IN_HOME = "Leader Tokens in Home";
		public static string MILESTONE = "Milestone";
		public static string FREEHIT_SCORE = "Free Hit Score";
		/// <summary>
		/// The text Moveby has no space, unlike the labels around it, so anything matching it must
		/// use that exact form.
		/// </summary>
		public static string MOVE_BY = "Moveby";
		public static string SMART_BOT = "Bot Smart";
		public static string EMOJI_TYPE = "Emoji type";
		public static string HAS_RESUMED = "Resume Status";
        public static string BET_AMOUNT = "Bet Amount";
        public static string DIFFERENCE_FROM_SUGGESTED = "Difference from suggested";
        public static string AUDIO_PERMISSION_STATUS = "Permission status";
		public static string GAME_START_ORIGIN = "Origin";
		public static string CHAT_STATUS = "Chat Status";
		public static string FREE_HIT_COUNT_IN_SESSION = "Number of free hits won";
        public static string FREE_HIT_COUNT_ZEROES_IN_SESSION = "Number of zeros in free hit";
		public static string DICE_ROLL_TILL_FIRST_UNLOCK = "Dice rolls till first token unlock";
        public static string CURRENT_AUDIO_STATE = "Chat status - game completion";
        /// <summary>
        /// These two labels are in lowercase snake_case, as is ftue_talk_time further down, so
        /// matching them needs the case exactly as written.
        /// </summary>
        public static string IS_OPPONENT_REP = "is_opponent_rep";
		public static string REP_OPPONENT_MMID = "rep_opponent_mmid";
		public static string MATCH_MAKING_TIME = "Match Making Time";
		public static string FTUE_TALK_TIME = "ftue_talk_time";
		public static string USER_DAY = "User Day";
        public static string ONLINE_GAMES_STARTED = "Online Games Started";
        public static string ONLINE_GAMES_COMPLETED = "Online Games Completed";
        public static string ONLINE_GAMES_QUIT = "Online Games Quit";
        public static string RATIO_GAMES_COMPLETED = "Ratio Games Completed";
        public static string RATIO_GAMES_QUIT = "Ratio Games Quit";
        public static string RATIO_HUMAN_MATCHES = "Ratio Human Matches";
		public static string HUMAN_MATCHES = "Human Matches";
		public static string NO_OF_MATCHES_TO_FIRST_HUMAN_MATCH = "First Human Match";
        public static string REAL_OPPONENT_PLAYERS = "Real Opponent Players";
		public static string SHARE_SOURCE = "share_source";
		public static string DISCONNECTION_REASON = "Disconnect Reason";
        /// <summary>
        /// Same text as RESULT above. The two are separate fields that only start out equal.
        /// </summary>
        public static string GAME_RESULT = "Result";
        public static string TOTAL_EMOJIS_SENT = "Emojis sent";
        public static string CLICKS_ON_AUDIO_BUTTON = "Number of clicks on audio button";
        public static string GAME_NUMBER = "Online Game number";
        public static string AUTOPLAY_STATUS = "Autoplay Status";
        public static string AUTOPLAY_PERCENT = "autoplay_percent";
        public static string NOT_FOUND = "notfound";
    }
    /// <summary>
    /// Values for the choice of how a game is played, one string per play type. OnlineMP and
    /// LocalMP contain no space, while Private Table does.
    /// </summary>
    public static class Choices
    {
        public static string ONLINE = "OnlineMP";
        public static string LOCAL = "LocalMP";
        public static string PRIVATE_TABLE = "Private Table";
        public static string COMPUTER = "Computer";
    }
    /// <summary>
    /// Finer values under a choice: player counts from 2P to 4P, and the two table actions.
    /// </summary>
    public static class ChoiceDetails
    {
        public static string CHOICE_2P = "2P";
        public static string CHOICE_3P = "3P";
        public static string CHOICE_4P = "4P";
        public static string CREATE_TABLE = "Create Table";
        public static string JOIN_TABLE = "Join Table";
    }
    /// <summary>
    /// The four game mode values as plain capitalized words.
    /// </summary>
    public static class Modes
    {
        public static string CRICKET = "Cricket";
        public static string CLASSIC = "Classic";
        public static string TREASURE = "Treasure";
        public static string QUICK = "Quick";
    }

    /// <summary>
    /// Text values describing what a single token action did, from a plain move to a runout.
    /// </summary>
    public static class UserActions
    {
        public static string MOVE = "Move";
        public static string HOME = "Home";
        public static string CUT = "Cut";
        public static string FREE_HIT = "Free Hit";
        public static string COULDNT_MOVE = "Couldnt Move";
        public static string OUT_OF_CORNER = "Out of Corner";
        public static string RUNOUT = "Runout";
    }
    /// <summary>
    /// Labels for properties kept per user rather than per event, such as identifiers, lifetime
    /// totals, device and screen details, settings and talk-time totals.
    /// </summary>
    public static class UserProperty
    {
        /// <summary>
        /// EXPERIMENT_KEY and EXPERIMENT further down hold different text, Experiments and
        /// Experiement, so they are two separate labels.
        /// </summary>
        public static string EXPERIMENT_KEY = "Experiments";
        public static string ANDROID_ID = "Android ID";
        public static string AD_ID = "Ad ID";
        public static string MM_ID = "MM Aadhar ID";
        public static string LATEST_GAME_ID = "Latest Game ID";
        public static string TOTAL_GAME_START = "Total Game Starts";
        public static string TOTAL_GAME_WINS = "Total Game Wins";
        public static string TOTAL_GAME_LOSSES = "Total Game Losses";
        public static string WIN_PERCENT = "Win %";
        public static string CURRENT_DATE = "Current date";
        public static string INSTALL_DATE = "Install date";
        public static string LIFETIME_IN_DAYS = "Lifetime in Days";
        public static string USER_DAYS = "User Days";
        public static string WEEKDAY = "Weekday";
        public static string FPS = "FPS";
        public static string INTERNET_CONNECTION = "Internet Connection";
        /// <summary>
        /// Differs from Keys.LIFETIME_LAUNCHES only in the case of its second word. Any
        /// case-sensitive comparison treats the two as different labels.
        /// </summary>
        public static string LIFETIME_LAUNCHES = "Lifetime launches";
        public static string USER_TYPE = "User Type";
        public static string INSTALLED_APPS = "Installed Apps";
        public static string SCREEN_DPI = "Screen DPI";
        public static string SCREEN_WIDTH = "Screen Width";
        public static string SCREEN_HEIGHT = "Screen Height";
        public static string SCREEN_RATIO = "Screen Ratio";
        public static string EXPERIMENT = "Experiement";
        /// <summary>
        /// The label text itself names megabytes as the unit of the value stored under it.
        /// </summary>
        public static string MEMORY_AVAILABLE = "Memory Available (in MB)";
        public static string ENGAGEMENT_STATUS = "Engagement Status";
        public static string BATTERY_STATUS = "Battery Status";
        /// <summary>
        /// One played-status label per mode, written in PascalCase without spaces, unlike the
        /// neighbouring labels.
        /// </summary>
        public static string CRICKET_PLAYED_STATUS = "HasCricketPlayed";
        public static string SHORT_PLAYED_STATUS = "HasShortPlayed";
        public static string CLASSIC_PLAYED_STATUS = "HasClassicPlayed";
        public static string TREASURE_PLAYED_STATUS = "HasTreasurePlayed";
        public static string MODES_TRIED = "ModesTried";
        public static string COIN_BALANCE = "Coin Balance";
        public static string LANGUAGE_SELECTED = "Language Selected";
        public static string LOGIN_STATUS = "Login Status";
        public static string PERMISSION_STATUS = "Permission Status";
        public static string AVERAGE_BET_AMOUNT = "Average Bet Amount";
        public static string HIGHEST_BET_AMOUNT = "Highest Bet Amount";
        public static string BET_AMOUNT_DIFFERENCE = "Bet Amount Difference from Suggested";
        public static string FREE_COINS_CLAIMED = "Free coins claimed";
        public static string AD_WATCHES_INITIATED = "Ad watches initiated";
        public static string AD_WATCHES_COMPLETED = "Ad watched completed";
        /// <summary>
        /// The five AC_ texts after this one start with Total time, while the AC_GAME_ pair start
        /// with Game time. Keep that prefix when adding a matching pair.
        /// </summary>
        public static string AC_TALKER = "Talker";
        public static string AC_TALK_TIME = "Total time Talking";
        public static string AC_TALK_STATUS_TIME = "Total time Talk-Status";
        public static string AC_TALK_DISCONNECTION_TIME = "Total time disconnected-audio-status";
        public static string AC_TALK_NOT_IN_MOOD_TIME = "Total time not in mood";
        public static string AC_GAME_TALK_TIME = "Game time Talking";
        public static string AC_GAME_TALK_STATUS_TIME = "Game time Talk-Status";
        public static string TOTAL_CLASSIC_GAMES = "Total Classic Games Played";
        public static string TOTAL_CRICKET_GAMES = "Total Cricket Games Played";
        public static string TOTAL_ONLINE_GAMES = "Total Online Games Played";
        public static string TOTAL_LOCAL_GAMES = "Total Local Games Played";
        public static string TOTAL_PRIVATE_GAMES = "Total Private Games Played";
        public static string TOTAL_VS_COMPUTER_GAMES = "Total VsComputer Games Played";
        public static string TOTAL_INSTALL_COUNT = "Install Count";
        public static string SHARE_COUNT = "Share Count";
        /// <summary>
        /// Hyphenated lowercase text, unlike the spaced labels above it in this class.
        /// </summary>
        public static string COIN_EXPERIMENT_NAME = "remove-coin-experiment";
    }
    /// <summary>
    /// Several entries share text. REAL_PLAYER, CUT_BY_PLAYER and MOVE_BY_PLAYER are all Player,
    /// and SOURCE_NORMAL and ORIGIN_NORMAL are both Normal. The logged text alone does not show
    /// which member set it.
    /// </summary>
    public static class Values
    {
        public static int CLASSIC_MAX_SCORE = 4;
        public static int QUICK_MAX_SCORE = 1;
        public static string REAL_PLAYER = "Player";
        public static string AUTO_ROLL = "Autoroll";
        /// <summary>
        /// An int pair, 0 and 1, kept apart from the string REAL_PLAYER above. Code that compares
        /// player types uses these numbers, not the text.
        /// </summary>
        public static int BOT_PLAYER_TYPE = 0;
        public static int REAL_PLAYER_TYPE = 1;
        public static string CUT_BY_PLAYER = "Player";
		public static string CUT_BY_CELL = "Special Cell";
		public static int MAX_WICKETS = 4;
        public static int MILESTONE_SCORE_FACTOR = 25;
        public static string APP_KILL = "App kill";
        public static string APP_WENT_BACKGROUND = "App background";
        public static string SESSION_TIMEOUT = "Session timeout";
        public static int HOME_STRETCH_START_OFFSET = 52;
        /// <summary>
        /// The SOURCE_ texts include two rematch variants, Game Complete Rematch and Rematch, which
        /// stay separate values.
        /// </summary>
        public static string SOURCE_GAME_QUIT = "Game Quit";
        public static string SOURCE_GAME_COMPLETE = "Game Complete";
        public static string SOURCE_GAME_DISCONNECTED = "Game Disconnected";
        public static string SOURCE_NORMAL = "Normal";
        public static string SOURCE_MODE = "Mode";
        public static string SOURCE_CHOICE = "Choice";
        public static string SOURCE_REMATCH = "Game Complete Rematch";
        public static string SOURCE_GAME_START_REMATCH = "Rematch";
		public static string SOURCE_SHARE_POPUP = "SharePopup";
		public static string MALE_PERCENT_COMP = "Comp";
		public static string ME_AVATAR_GENDER_MALE = "Male";
		public static string ME_AVATAR_GENDER_FEMALE = "Female";

		public static string USER_TYPE_NEW = "New";
		public static string USER_TYPE_CONTINUING = "Continuing";
		public static string USER_TYPE_RETURNING = "Returning";
		public static string MOVE_BY_BOT = "Bot";
		public static string MOVE_BY_PLAYER = "Player";
		public static string MOVE_BY_BOT_TIMEOUT = "BotTimeout";
		public static string ACCEPTED = "Accepted";
		public static string DENIED = "Denied";
		/// <summary>
		/// The text holds an apostrophe, which any quoting or escaping along the way must keep.
		/// </summary>
		public static string DONT_ASK_AGAIN = "Don't ask again";
		public static string NONE = "None";
		public static string FB = "Facebook";
		public static string GUEST = "Guest";
		/// <summary>
		/// These three values use lowercase snake_case, unlike the capitalized values around them.
		/// </summary>
		public static string REP_PLAYER = "rep_player";
        public static string NORMAL_PLAYER = "normal_player";
        public static string NEW_PLAYER = "new_player";
        /// <summary>
        /// Built by calling ToString on ShareTypes members when Values is first initialized. The
        /// logged text follows those member names, so renaming a ShareTypes member changes what is
        /// logged without any edit here.
        /// </summary>
        public static string FACEBOOK = ShareTypes.facebook.ToString();
        public static string SHARECHAT = ShareTypes.sharechat.ToString();
        public static string WHATSAPP = ShareTypes.whatsapp.ToString();

		/// <summary>
		/// ORIGIN_NORMAL and ORIGIN_REMATCH hold the same text as SOURCE_NORMAL and
		/// SOURCE_GAME_START_REMATCH but are separate fields, so reassigning one pair does not
		/// affect the other.
		/// </summary>
		public static string ORIGIN_NORMAL = "Normal";
		public static string ORIGIN_REMATCH = "Rematch";
		public static string ORIGIN_NEW_GAME_RESULT = "ResultNewGame";
	}

    /// <summary>
    /// Event names in spaced, capitalized text. Some repeat text used elsewhere: MODE_SELECT
    /// matches Keys.MODE_SELECT, and GAME_QUIT, GAME_COMPLETE and GAME_COMPLETION_REMATCH match the
    /// Values SOURCE_ entries, so one string can appear both as an event name and as a value.
    /// </summary>
    public static class Events
    {
        public static string APP_LAUNCH_SPLASH_SCREEN = "App Launch Company Screen";
        public static string APP_LAUNCH_GAME_SCREEN = "App Launch Game Screen";
        public static string ENTER_HOME_SCREEN = "Enter Home Screen";
        public static string MODE_SELECT = "Mode Select";
        public static string CHOICE_SELECT = "Choice Select";
        public static string CHOICE_DETAIL_SELECTED = "Choice Detail";
        public static string TABLE_DOES_NOT_EXIST = "Table does not Exist";
        public static string FB_LOGIN_INITIATED = "FB login initiate";
        public static string FB_LOGIN_COMPLETE = "FB login complete";
        public static string ENTER_HOME_CHOICE = "Home Screen Choice Select";
        public static string GAME_INITATED = "Game Initiate";
		public static string GAME_INITIAED_FAILED = "Game Initiate Failed";
		public static string GAME_START = "Game Start";
        public static string MATCH_FOUND = "Match Found";
		public static string DICE_ROLL = "Dice Roll";
		public static string FIRST_DICE_ROLL = "First Dice Roll";
		public static string CUT_OTHER = "Cut Other";
		public static string CUT_SELF = "Cut Self";
		public static string HOME_SELF = "Home Self";
		public static string HOME_STRETCH_SELF = "Home stretch Self";
		public static string FIRST_TOKEN_MOVE = "First Token Move";
		public static string TOKEN_UNLOCK = "Token Unlock";
		public static string FREEHIT_INITATE = "Free Hit Cell Initiate";
		public static string FREEHIT_SCORE = "Free Hit Cell Score";
		public static string ALL_OUT_SELF = "All Out Self";
		public static string TIE_BREAKER = "Tie Breaker";
		public static string DOUBLE_SIX_SELF = "Double 6 Self";
		public static string SCORE_MILESTONE = "Cricket Score Milestone Self";
		public static string TOKEN_CANT_MOVE = "Token Can't Move";
		public static string CANT_ENTER_HOME_STRETCH = "Cant Enter Homestretch";
		public static string HOME_STRETCH_OPEN = "Homestretch Open";
		/// <summary>
		/// Only a prefix: the text ends in an underscore and is not a complete event name by
		/// itself.
		/// </summary>
		public static string TALKTIME_N_PREFIX = "Talktime_";
		public static string EMOJI_SELF = "Emoji Self";
        public static string GAME_COMPLETE = "Game Complete";
        public static string GAME_QUIT = "Game Quit";
        /// <summary>
        /// The two disconnection events differ in their first word too, Game versus App, besides
        /// the during and outside wording.
        /// </summary>
        public static string GAME_DISCONNECTED_INGAME = "Game Disconnected - during game";
        public static string GAME_DISCONNECTED_OUTSIDE = "App Disconnected - outside game";
        public static string GAME_COMPLETION_REMATCH = "Game Complete Rematch";
        public static string GAME_COMPLETION_HOME = "Game Complete Home";
        public static string APP_QUIT = "App Quit - outside game";
        public static string GAME_WON = "Game Won";
        public static string GAME_LOST = "Game Lost";
        public static string TALKER = "Talker";
        public static string TOTAL_TIME_TALKING = "Total talk time";
        public static string TOTAL_TIME_STATUS_TALKING = "Total time talking status";
        public static string TOTAL_FREE_COINS_CLAIMED = "Total free coins claimed";
        public static string TOTAL_AD_WATCHES_INITIATED = "Total ad watches initiated";
        public static string TOTAL_AD_WATCHES_COMPLETED = "Total ad watches completed";
        public static string COINS_LOST = "Coins Lost";
        public static string COINS_GAINED = "Coins Gained";
        /// <summary>
        /// From here the ftue and first-session names are lowercase, unlike the rest of this class.
        /// </summary>
        public static string FTUE_INTRO_INITIATED = "ftue intro initiated";
        public static string FTUE_WAITING_INITIATED = "ftue waiting initiated";
        public static string FTUE_MATCHMAKING_INITIATED = "ftue matchmaking initiated";
        public static string FTUE_APOLOGY_INITIATED = "ftue apology initiated";
        public static string FIRST_SESSION_MATCH_STARTED = "ftue first session match started";
        public static string FIRST_SESSION_MATCH_FAILED = "ftue first session match failed";
        public static string FIRST_SESSION_MATCH_COMPLETE = "ftue first session match completed";
        public static string FIRST_SESSION_MATCH_QUIT = "ftue first session match quit";
        /// <summary>
        /// Snake_case text, the same style as Keys.SHARE_SOURCE.
        /// </summary>
        public static string SHARE_CLICKED = "share_clicked";
    }

    /// <summary>
    /// A second set of event names in lowercase snake_case, mostly paired as a success name and an
    /// ERROR_ name for the same step.
    /// </summary>
    public static class FireBaseEvents
    {
        /// <summary>
        /// This entry, CHOICE_SELECTED and AUDIOCHAT_PERMISSION_RESULT end in an underscore and are
        /// not complete names on their own, whereas ONLINE_CHOICE_SELECTED is a full name.
        /// </summary>
        public static string Mode_SELECTED = "mode_selected_";
        public static string CHOICE_SELECTED = "choice_selected_";
        public static string ONLINE_CHOICE_SELECTED = "choice_selected_online_multiplayer";
        public static string ERROR_MODE_SELECTION = "error_in_logging_mode_selection";
        public static string ERROR_CHOICE_SELECTED = "error_in_logging_choice_selection";
        public static string FBLOGIN_INITIATED = "fblogin_initiated";
        public static string ERROR_FBLOGIN_INITIATED = "error_in_fblogin_initialization";
        public static string FBLOGIN_COMPLETED = "fblogin_completed";
        public static string ERROR_FBLOGIN_COMPLETED = "error_in_fblogin_completion";
        public static string GAME_INTIALIZED = "game_intialized";
        public static string ERROR_GAME_INTIALIZED = "error_in_game_intialization";
        public static string MATCH_FOUND = "match_found";
        public static string ERROR_MATCH_FOUND = "error_in_match_found";
        public static string GAME_COMPLETED = "game_completed";
        public static string ERROR_GAME_COMPLETED = "error_in_game_completion";
        public static string GAME_QUIT = "game_quit";
        public static string ERROR_GAME_QUIT = "error_in_game_quit";
        /// <summary>
        /// Not every ERROR_ member's text starts with error_. This pair's failure name is
        /// android_permission_flow_not_started, and the audio-chat pair's is
        /// audiochat_permission_failed, so match on the member rather than on a text prefix.
        /// </summary>
        public static string ANDROID_PERISSION_FLOW = "android_permission_flow_stared";
        public static string ERROR_ANDROID_PERISSION_FLOW = "android_permission_flow_not_started";
        public static string AUDIOCHAT_PERMISSION_RESULT = "audiochat_permission_result_";
        public static string ERROR_AUDIOCHAT_PERMISSION_RESULT = "audiochat_permission_failed";
        public static string REMATCH_TRIGGERED = "rematch_triggered";
        public static string ERROR_REMATCH_TRIGGERED = "error_in_rematch";
        public static string GAME_SERVER_NOT_RESPONDING = "game_server_not_responding";
        public static string ERROR_GAME_SERVER_NOT_RESPONDING = "error_game_server_not_responding";
        public static string NO_INTERNET_CONNECTION = "no_internet_connection";
        public static string ERROR_NO_INTERNET_CONNECTION = "error_no_internet_connection";
        public static string AGORA_SERVER_NOT_RESPONDING = "agora_server_not_responding";
        public static string ERROR_AGORA_SERVER_NOT_RESPONDING = "error_agora_server_not_responding";
        /// <summary>
        /// Has no success counterpart in this class, unlike most entries above.
        /// </summary>
        public static string ERROR_IN_SENDING_TALKTIME_N = "error_in_sending_talktime_n";
    }

}
