/// <summary>
/// Holds string constants used as keys and values for remote experiments, game modes, choices, ad
/// ladders and feature switches, plus one helper that turns a ModesState.Modes value into its
/// mode-card string. The helper is the only logic here; every other member is a compile-time
/// constant.
/// </summary>
public static class ComaStrings
{
	public const string DEFAULT_STRING = "default";
	public const string CHOICE_ORDER_KEY = "active_choices";
	public const string ACTIVE_MODES_KEY = "active_modes";
	public const string MODE_ORDER_KEY = "active_modes_exp";
	public const string ONLINE = "online";
	public const string VS_COMPUTER = "computer";
	public const string PRIVATE_TABLE = "private";
	public const string LOCAL = "local";
	public const string CLASSIC_MODE_CARD = "classic";
	public const string CRICKET_MODE_CARD = "cricket";
	public const string TREASURE_MODE_CARD = "treasure";
	public const string SHORT_MODE_CARD = "short";
	public const string QUICK_MODE_CARD = "quick";
	public const string COMINGSOON_MODE_CARD = "coming_soon";

	/// <summary>
	/// Returns the card string for a mode. CLASSIC, CRICKET and TREASURE map to their same-named
	/// cards, but SHORT maps to QUICK_MODE_CARD ("quick"), so SHORT_MODE_CARD is never returned
	/// from here. COMING_SOON and NONE fall to the default branch and return string.Empty, so
	/// callers must handle an empty result.
	/// </summary>
	public static string GameModeToComaMode(ModesState.Modes modeState)
	{
		switch (modeState)
		{
			case ModesState.Modes.CLASSIC:
				return CLASSIC_MODE_CARD;
			case ModesState.Modes.CRICKET:
				return CRICKET_MODE_CARD;
			case ModesState.Modes.TREASURE:
				return TREASURE_MODE_CARD;
			case ModesState.Modes.SHORT:
				return QUICK_MODE_CARD;
			default:
				return string.Empty;
		}
	}

	public const string COMA_MODE_TAG = "modes";
	public const string COMA_CHOICE_TAG = "choices";
	
	/// <summary>
	/// The four COMA_EXPERIMENT_ values share the lp_ prefix, which the key constants above them do
	/// not have.
	/// </summary>
	public const string PERSISTENT_DB_TAG = "ABTestingSegment";
	public const string COMA_EXPERIMENT_MODES = "lp_modes";
	public const string COMA_EXPERIMENT_CHOICES = "lp_choices";
	public const string COMA_EXPERIMENT_SMART_BOT = "lp_intelligent_bots";
	public const string COMA_EXPERIMENT_DICE_BIAS = "lp_dice_biasing";
	
	// Lean Ads
	public const string BETTING_LADDER = "betting_ladder";
	/// <summary>
	/// Only the 4-player ratio key carries the _exp suffix, like MODE_ORDER_KEY, so the 2-player
	/// and 4-player keys can't be built from one pattern.
	/// </summary>
	public const string REWARD_RATIO_2P = "reward_ratio_2p";
	public const string REWARD_RATIO_4P = "reward_ratio_4p_exp";
	public const string INDEX_BETTING_WINDOW = "betting_window";
	public const string REWARD_FX_LADDER = "reward_fx_ladder";
	public const string AD_REWARD_LADDER = "ad_reward_ladder";
	public const string AD_INTERVAL = "ad_interval";
	public const string AD_LADDER_INTERVAL = "ad_ladder_interval";
	public const string MAX_COUNTER_CAP = "max_ad_counter";

	public const string TNC_URL = "TNC_URL";
	public const string PRIVACY_URL = "PRIVACY_URL";
	public const string UNLOCK_CRICKET = "unlock_cricket";
	public const string UNLOCK_CLASSIC = "unlock_classic";
	public const string TALKTIME_CHECKPOINT = "poweruser_def";
	public const string FBLOGIN_TIMEOUT_TIMER = "fblogin_timeout_timer";
	public const string FBLOGIN_TIMEOUT_KILL = "fblogin_timeout_kill";
	public const string PLAYER_NAME_LENGTH_TAG = "player_name_length";

	public const string IS_FOUR_PLAYER = "is_four_player";

	public const string IS_2P_REMATCH_ENABLED = "rematch_2P";

}
