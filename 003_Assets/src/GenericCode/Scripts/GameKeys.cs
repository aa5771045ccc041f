/*
 * Gathers the fixed text values the game code refers to by name, with no methods or logic. Message
 * type names, payload key names and a few state values sit directly in the class, split into
 * regions. The nested GamePlay, Persistence and Rematch classes hold tuning defaults, stored-key
 * names and two slot keys. Every field is read straight off the type, so no setup or call order is
 * needed.
 */
using UnityEngine;

/// <summary>
/// C is static and holds only static fields and nested static classes, so it is never instantiated.
/// None of the fields is const or readonly, so any code can reassign one at run time, and every
/// later reader then gets the new value. A const would be fixed when the code is built.
/// </summary>
public static class C
{
    #region MessageType
    /// <summary>
    /// Each message type in this region holds its own distinct text. The field name and its text do
    /// not always match: TYPE_REQUEST_DICE_ROLL holds "request_dice" and TYPE_GET_CURRENT_MOVES
    /// holds "get_current". Only the text takes part in any comparison, so check the value and not
    /// the name before relying on a match.
    /// </summary>
    public static string TYPE_CREATE_GAME = "create_game";
    public static string TYPE_BEGIN_GAME = "begin_game";
    public static string TYPE_ADDED_PARTICIPANT = "added_participant";
    public static string TYPE_START_PRIVATE = "start_private";
    public static string TYPE_READY = "ready";
    public static string TYPE_READY_PARTICIAPANT = "ready_participant";
    public static string TYPE_REQUEST_DICE_ROLL = "request_dice";
    public static string TYPE_GET_CURRENT_MOVES = "get_current";
    public static string TYPE_APPLY_MOVE = "apply_move";
    public static string TYPE_ROLL_DICE_RESULT = "roll_dice_result";
    public static string TYPE_SWITCH_TURN = "switch_turn";
    public static string TYPE_SET_CURRENT = "set_current";
    public static string TYPE_MOVE_PEG = "move_peg";
    public static string TYPE_UNLOCK_PEG = "unlock_peg";
    public static string TYPE_APPLY_BOT_MOVE = "apply_bot_move";
    public static string TYPE_GET_BOT_SELECTED_MOVE = "get_bot_selected_move";
    public static string TYPE_GAME_WON = "game_won";
    public static string TYPE_REQUEST_FREE_HIT = "request_freehit";
    public static string TYPE_REQUEST_PICK_CHEST = "request_pickchest";
    public static string TYPE_ROLL_FREE_HIT_RESULT = "roll_free_hit_result";
    public static string TYPE_ROLL_PICK_CHEST_RESULT = "roll_pick_chest_result";
    public static string TYPE_GAME_TIE = "game_tie";
    public static string TYPE_UPDATE_BALLS_LEFT = "update_balls_left";
    public static string TYPE_SEND_EMOJI = "send_emoji";
    /// <summary>
    /// TYPE_SEND_AUDIO holds "send_user_info" and TYPE_RECEIVED_AUDIO_STATUS holds
    /// "received_user_info". Code that checks for the text "user_info" therefore means these two
    /// fields.
    /// </summary>
    public static string TYPE_SEND_AUDIO = "send_user_info";
    public static string TYPE_RECEIVED_EMOJI = "received_emoji";
    public static string TYPE_RECEIVED_AUDIO_STATUS = "received_user_info";
    public static string TYPE_SESSION_TIMED_OUT = "session_timedout";
    public static string TYPE_FIRST_PLAYER_TURN = "first_player_turn";
    public static string TYPE_RECONNECTION = "reconnect";
    public static string TYPE_GAME_WON_RESULT = "game_won_result";
    public static string TYPE_PLAYER_MOVE_STATUS = "player_move_status";
    public static string TYPE_PLAYER_BOT_STATUS = "player_bot_status";
    public static string TYPE_REMATCH_REQUEST = "rematch_request";
    public static string TYPE_REMATCH_STATUS = "rematch_status";
    public static string TYPE_REMATCH_ACCEPTED = "rematch_accepted";
    #endregion

    #region Key
    /// <summary>
    /// Several fields in the key region hold identical text. Two fields with the same text address
    /// the same entry wherever they are used as keys, even though their names differ.
    /// </summary>
    public static string KEY_PLAYER_GAME_MOVE_STATE = "player_game_status";
    public static string KEY_MESSAGE_EVENT = "message_event_type";
    public static string KEY_BOT_MOVES_COUNT = "bot_moves";
    public static string KEY_HUMAN_MOVES_COUNT = "human_moves";
    public static string KEY_CURRENT_PLAYER_MOVE_STATE = "current_player_move_state";
    public static string KEY_PLAYER_ID = "player_id";
    public static string KEY_SERVER_PLAYER_ID = "server_player_id";
    public static string KEY_IS_DICE_BIAS = "is_dice_bias";
    public static string KEY_IS_SMART_BOT = "is_smart_bot";
    public static string KEY_PLAYER_NAME = "player_name";
    public static string KEY_MMID = "mm_id";
    public static string KEY_MOVE = "move";
    public static string KEY_PEG_NUMBER = "peg_number";
    public static string KEY_PLAYER_SCORE_WICKETS = "player_score_wickets";
    public static string KEY_PLAYER_SETUP_TYPE = "player_setup_type";
    public static string KEY_MM_SECRET = "mm_secret";
    public static string KEY_DATA = "data";
    public static string KEY_PLAYER_PROFILES = "player_profiles";
    public static string KEY_IS_FIRST_TURN = "is_first_turn";
    public static string KEY_DICE_HISTORY = "dice_history";
    public static string KEY_DICE_RESULT = "dice_result";
    /// <summary>
    /// KEY_FREE_HIT_RESULT and KEY_PICK_CHEST_RESULT on the next line both hold "result", so either
    /// one reads or writes the same entry. Reassigning one at run time leaves the other on
    /// "result", and after that the two no longer match.
    /// </summary>
    public static string KEY_FREE_HIT_RESULT = "result";
    public static string KEY_PICK_CHEST_RESULT = "result";
    public static string KEY_IS_BOT = "is_bot";
    public static string KEY_ROLL_AGAIN = "roll_again";
    public static string KEY_ROLL_DICE_AGAIN = "roll_dice_again";
    public static string KEY_FROM_SERVER_PLAYER_ID = "from_server_player_id";
    public static string KEY_TO_SERVER_PLAYER_ID = "to_server_player_id";
    public static string KEY_TOKEN_CANT_MOVE = "token_cant_move";
    public static string KEY_PEG_MOVES = "peg_moves";
    public static string KEY_PEG_MOVE = "peg_move";
    public static string KEY_MOVES = "moves";
    public static string KEY_IS_SAME_OFFSET_FOR_PLAYER = "is_same_offset_for_player";
    public static string KEY_ALL_PEGS_LOCKED = "all_pegs_locked";
    public static string KEY_ENTERED_HOME_OFFSET = "entered_home_offset";
    public static string KEY_ENTERED_SAFE_CELL = "entered_safe_cell";
    public static string KEY_LEFT_SAFE_CELL = "left_safe_cell";
    public static string KEY_CAN_BEGIN = "can_begin";
    public static string KEY_CUT_PEGS = "cut_pegs";
    public static string KEY_UNLOCK_WITH_SIX = "unlock_with_six";
    public static string KEY_FORCED_DICE = "forced_dice";
    /// <summary>
    /// KEY_PST holds "player_setup_type", the same text as KEY_PLAYER_SETUP_TYPE. They are still
    /// two separate fields, so changing one does not carry over to the other.
    /// </summary>
    public static string KEY_PST = "player_setup_type";
    public static string KEY_FREE_HIT_OFFSETS = "freehit_offsets";
    public static string KEY_PICK_CHEST_POSITIONS = "chest_positions";
    public static string KEY_SAFE_CELL_OFFSETS = "safecell_offsets";
    public static string KEY_RUNOUT_OFFSETS = "runout_offsets";
    public static string KEY_GEMS_POSITIONS = "gems_positions";
    public static string KEY_BALLS_FOR_MATCH = "balls_for_match";
    /// <summary>
    /// "BallsLeft" differs from KEY_BALLS_LEFT's "balls_left" in both case and underscore. The two
    /// are different keys, not aliases, and an exact text comparison between them fails.
    /// </summary>
    public static string KEY_GAME_STATE_BALLS_LEFT = "BallsLeft";
    public static string KEY_WICKETS = "wickets_fallen";
    public static string KEY_SCORE = "total_score";
    public static string KEY_GEMS = "total_gems";
    public static string KEY_WON_ALREADY = "won_already";
    public static string KEY_ROLL_FREE_HIT = "roll_freehit";
    public static string KEY_ROLL_PICK_CHEST = "roll_pickchest";
    public static string KEY_IS_RUN_OUT = "is_runout";
    public static string KEY_IS_GEMSPOSITION = "is_gemsposition";
    public static string KEY_LEFT_GEMPOSITION = "left_gemposition";
    public static string KEY_SCORE_HISTORY = "score_history";
    public static string KEY_START_FIRST_SERVER_PLAYER_ID = "first_server_player_id";
    public static string KEY_NEW_FIRST_SERVER_PLAYER_ID = "new_first_server_player_id";
    public static string KEY_SERVER_PLAYER_ID_TO_END_TURN = "server_player_id_to_end_turn";
    public static string KEY_WINNER_SERVER_PLAYER_IDS = "winner_server_player_ids";
    public static string KEY_IS_WINNER = "is_winner";
    public static string KEY_LOSER_SERVER_PLAYER_IDS = "loser_server_player_ids";
    public static string KEY_BALLS_LEFT = "balls_left";
    public static string KEY_EMOJI_STATE = "emoji_state";
    public static string KEY_AUDIO_STATE = "player_status";
    public static string KEY_AUDIO_DATA_TYPE = "type";
    public static string KEY_CANT_ENTER_HOME_STRETCH_ONLINE = "cant_enter_home_stretch";
    public static string KEY_TREASURE_ONLINE_PLAYER_GEM_MAP = "player_gem_map";
    /// <summary>
    /// The five fields from here down drop the KEY_ prefix but are key text just like the rest of
    /// the region.
    /// </summary>
    public static string BET_AMOUNT = "bet_amount";
    public static string BET_CURRENCY_TYPE = "bet_currency_type";
    public static string BET_CURRENCY = "bet_currency";
    public static string BALANCE = "balance";
    public static string REWARD_RATIO = "reward_ratio";
    public static string KEY_TIE_AFTER_ALLOUT = "tie_after_allout";
    public static string KEY_IMAGE_URL = "fb_id";
    /// <summary>
    /// The value starts with an underscore and uses mixed case, "_playerStatus", unlike the lower
    /// snake case used by most keys here. Copy it exactly wherever it is matched.
    /// </summary>
    public static string KEY_PLAYER_STATUS = "_playerStatus";
    public static string KEY_MATCH_PLAYER_TYPE = "match_player_type";

    #endregion

    #region Value
    /// <summary>
    /// BOT_STATE and HUMAN_STATE hold state values rather than key names, written in PascalCase as
    /// "BotState" and "HumanState".
    /// </summary>
    public static string BOT_STATE = "BotState";
    public static string HUMAN_STATE = "HumanState";

    /// <summary>
    /// GamePlay holds plain mutable defaults rather than text. Auto-move is off, interaction is on
    /// and the timer is shown. The manual delay starts at 0.0, the total timer at 20.0 and the bot
    /// delay at 2.0. Because these are static fields, one assignment anywhere changes the value for
    /// every reader for the rest of the run.
    /// </summary>
    public static class GamePlay
    {
        public static bool _ENABLE_AUTO_MOVE = false;
        public static float _MANUAL_DELAY = 0.0f;
        public static bool _ENABLE_INTERACTION = true;
        public static float _TIMER_TOTAL_TIME = 20.0f;
        public static float _BOT_DELAY = 2.0f;
        public static bool _SHOW_TIMER = true;
    }
    /// <summary>
    /// Persistence holds key names for stored values, nearly all beginning with "my_last_". A
    /// field's name and its text can differ: KEY_LAST_SERVER_TO_MMID holds
    /// "my_last_client_to_mmid". Renaming the text means a lookup under the new text no longer
    /// finds an entry written under the old one.
    /// </summary>
    public static class Persistence
    {
        public static string KEY_MY_SERVER_PLAYER_ID = "my_last_server_player_id";
        public static string KEY_SESSION_ID = "my_last_session_id";
        public static string KEY_MY_LAST_CHOICE = "my_last_choice";
        public static string KEY_MY_LAST_PLAYER_CHOICE = "my_last_player_choice";
        public static string KEY_MY_LAST_MODE = "my_last_mode";
        public static string KEY_LAST_CLIENT_TO_SERVER_MAPPING = "my_last_client_to_server";
        public static string KEY_LAST_SERVER_TO_CLIENT_MAPPING = "my_last_server_to_client";
        public static string KEY_LAST_PLAYER_IDENTITY_MAPPING = "my_last_player_identity_map";
        public static string KEY_LAST_SERVER_TO_MMID = "my_last_client_to_mmid";
        public static string KEY_LAST_SERVER_TO_CORNER_ID = "my_last_server_to_corner_id";
        public static string KEY_LAST_ACTIVE_CORNERS = "my_last_active_corners";
        public static string KEY_LAST_SESSION_TS = "my_last_session_ts";
        public static string KEY_LAST_IS_PRIVATE = "my_last_session_is_private";
        /// <summary>
        /// KEY_ALLPLAYER_IMAGE_URL and KEY_ALLPLAYER_IMAGE_URL_SEQUNCE hold "allplayer_image_urls"
        /// and "allplayer_image_urlsequence". Neither text is a prefix of the other, so they never
        /// collide.
        /// </summary>
        public static string KEY_ALLPLAYER_IMAGE_URL = "allplayer_image_urls";
        public static string KEY_ALLPLAYER_IMAGE_URL_SEQUNCE = "allplayer_image_urlsequence";
        public static string KEY_ALLPLAYER_NAME = "allplayer_name";
        public static string AGORA_SESSION_KEY = "my_last_agora_session_key";
    }
    /// <summary>
    /// The rematch slot keys are the strings "0" and "1", not numbers. In a string-keyed lookup the
    /// text "0" and the integer 0 are different keys.
    /// </summary>
    public static class Rematch
    {
        public static string SERVER_PLAYER_1_KEY = "0";
        public static string SERVER_PLAYER_2_KEY = "1";
    }

    #endregion
}
