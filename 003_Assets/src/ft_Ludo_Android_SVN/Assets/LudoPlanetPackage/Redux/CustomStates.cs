/*
 * Defines the serializable state tree behind the Unidux store. LPUIState, a StateBase, holds one
 * StateElement instance per screen concern, and each one is created by a field initializer, so no
 * slot is ever null before the first action. Each element is a small set of public fields, mostly
 * show flags or two-value ACTIVE/INACTIVE enums. The LPUnidux store in UIState.cs is built over
 * this state together with its reducer list. The defaults written here are the values every reader
 * sees until an action changes them.
 */
using System.Collections.Generic;
using Unidux;

/// <summary>
/// Root state object. Every field below is initialized with new, so reads like
/// State.Choice.CurrentChoice work from the first frame without null checks.
/// </summary>
[System.Serializable]
public class LPUIState : Unidux.StateBase
{
    
    /**
     * **********************
     * 
     *          Onboarding
     * 
     ************************
     */
    public ProgressBarState Progress = new ProgressBarState();
    public NetworkState Network = new NetworkState();
    public ChoiceState Choice = new ChoiceState();
    public ChoicePopupState ChoicePopup = new ChoicePopupState();
    /// <summary>
    /// This field has the same name as its type. Within this class, GameResumeAndAutoPlayState
    /// refers to the field, not the type.
    /// </summary>
    public GameResumeAndAutoPlayState GameResumeAndAutoPlayState = new GameResumeAndAutoPlayState();
    public ModesState Mode = new ModesState();
    public PlayerSetTypeState PlayerSetupType = new PlayerSetTypeState();
    public BetState BetState = new BetState();
    public HeadersDisplayState HeaderDisplayState = new HeadersDisplayState();
    public QATestingState TestingState = new QATestingState();
    public CoinHudState CoinHudState = new CoinHudState();
    public RuleState RuleState = new RuleState();
    /// <summary>
    /// Field and type keep the spelling fbLoginSate; any code that looks this member up by name
    /// must use that exact spelling.
    /// </summary>
    public FbLoginSate fbLoginSate = new FbLoginSate();
    public DisconnectionState DisconnectionState = new DisconnectionState();
    public InsufficientState InsufficientState = new InsufficientState();
    public SessionTimedOutState SessionTimedOutState = new SessionTimedOutState();
    public WrongCodeState WrongCodeState = new WrongCodeState();
    public NoInternetState NoInternetState = new NoInternetState();
    public PrivateTableCreatorLeftState PrivateTableCreatorLeftState = new PrivateTableCreatorLeftState();
    public PrivateTableFullState PrivateTableFullState = new PrivateTableFullState();
    
    /**
     * **********************
     * 
     *          In-Game
     * 
     ************************
     */
    
    public ClassicExperienceEngineDisplayState ClassicExperienceEngineDisplayState = new ClassicExperienceEngineDisplayState();
    public CricketExperienceEngineDisplayState CricketExperienceEngineDisplayState = new CricketExperienceEngineDisplayState();
    public ShortLudoExperienceEngineDisplayState ShortLudoExperienceEngineDisplayState = new ShortLudoExperienceEngineDisplayState();
    public TreasureExperienceEngineDisplayState TreasureExperienceEngineDisplayState = new TreasureExperienceEngineDisplayState();
    public GameSummaryDisplayStatus GameSummaryDisplayStatus = new GameSummaryDisplayStatus();
    public OnlineGameResumeDisplayStatus OnlineGameResumeDisplayStatus = new OnlineGameResumeDisplayStatus();
    public FbDisconnectionStatus fbDisconnectionStatus  = new FbDisconnectionStatus();
    public MatchMakingDisconnection matchMakingDisconnection = new MatchMakingDisconnection();
    public ReconnectionTimeoutBannerState reconnectionTimeoutBannerState = new ReconnectionTimeoutBannerState();
    public ExitGameStatus ExitGameStatus = new ExitGameStatus();
    public InGameSoundStatus InGameSoundStatus = new InGameSoundStatus();
    public InGameSfxStatus InGameSfxStatus = new InGameSfxStatus();
    public AudioChatPermissionStatus AudioChatPermissionState = new AudioChatPermissionStatus();
    public LSTCBannerStatus LSTCBannerStatus = new LSTCBannerStatus();
    public AudioChatState AudioChatState = new AudioChatState();
    public DisconnectionGenericOverlayState DisconnectionGenericOverlayState = new DisconnectionGenericOverlayState();
    public AbuseReportSate abuseReportSate = new AbuseReportSate();
    public AbuseConfirmReportSate abuseConfirmReportSate = new AbuseConfirmReportSate();
    public IntroState introState = new IntroState();
    public OnlineModeLoaderState onlineModeLoaderState = new OnlineModeLoaderState();
    public OnlineModeMatchMakingCompletedState OnlineModeMatchMakingCompletedState = new OnlineModeMatchMakingCompletedState();
    public OnlineMatchMakingParticipantFoundDisplay OnlineMatchMakingParticipantFoundDisplay = new OnlineMatchMakingParticipantFoundDisplay();
    public LoadingSceneTintState LoadingSceneTint = new LoadingSceneTintState();
    public SoftLoaderState SoftLoaderState = new SoftLoaderState();
    public SoftLoaderLoadingBarState SoftLoaderLoadingBarState = new SoftLoaderLoadingBarState();
    public InternetCheckByWebSocket InternetCheckByWebSocket = new InternetCheckByWebSocket();
    public SharePopupState sharePopupState = new SharePopupState();
    public RematchState rematchState = new RematchState();
    public RematchDisconnction rematchDisconnection = new RematchDisconnction();
    public ForceUpdatePopupState ForceUpdatePopup = new ForceUpdatePopupState();
    public ServerSideMessagingState ServerSideMessaging = new ServerSideMessagingState();
}

/**
 * **********************
 * 
 *          Onboarding
 * 
 ************************
 */

/// <summary>
/// State to update Loader state value
/// And get the value to display Loading screen
/// </summary>
[System.Serializable]
public class ProgressBarState : Unidux.StateElement
{
    /// <summary>
    /// Starts at 5 rather than 0, so a reading taken before any progress update returns 5.
    /// </summary>
    public int ProgressBarPercentage = 5;
}

/// <summary>
/// This are the states that define which choice popup to display
/// </summary>
[System.Serializable]
public class GameResumeAndAutoPlayState : Unidux.StateElement
{
    /// <summary>
    /// All three flags start false, so no resume or autoplay path is taken until an action sets
    /// one.
    /// </summary>
    public bool ShouldResume = false;
    public bool ShouldOnlineResume = false;
    public bool IsAutoPlayOn = false;
}

[System.Serializable]
public class BetState : Unidux.StateElement
{
    /// <summary>
    /// This bet amount is a separate field from ChoiceState.betAmount; changing one leaves the
    /// other unchanged.
    /// </summary>
    public long betAmount = 0;
}

/// <summary>
/// Manages display of headers in choice scene
/// </summary>
[System.Serializable]
public class HeadersDisplayState : Unidux.StateElement
{
    /// <summary>
    /// ACTIVE is the first member, so default(DisplayStatus) is ACTIVE. For that reason every field
    /// below is set to INACTIVE explicitly.
    /// </summary>
    public enum DisplayStatus
    {
        ACTIVE,
        INACTIVE
    }

    public DisplayStatus HeaderDisplayStatus = DisplayStatus.INACTIVE;
    public DisplayStatus InGameHeaderDisplayStatus = DisplayStatus.INACTIVE;
    public DisplayStatus InGameHeaderDisplayOptionsStatus = DisplayStatus.INACTIVE;
    public DisplayStatus InGameAreYouSurePanelDisplay = DisplayStatus.INACTIVE;
    public DisplayStatus FreeCoinPanelDisplay = DisplayStatus.INACTIVE;
    public DisplayStatus RewardCoinPanelDisplay = DisplayStatus.INACTIVE;
    public DisplayStatus ProfileInfoPanelDisplay = DisplayStatus.INACTIVE;
    public DisplayStatus PopUpTintPanelDisplay = DisplayStatus.INACTIVE;
    public DisplayStatus HeaderTintPanelDisplay = DisplayStatus.INACTIVE;
    /// <summary>
    /// Default language key is "lang_eng" until a language action replaces it.
    /// </summary>
    public string CurrentLanguage = "lang_eng";
}

/// <summary>
/// State for managing display of popups on choice screen
/// </summary>
[System.Serializable]
public class ChoicePopupState : Unidux.StateElement
{
    /// <summary>
    /// As with DisplayStatus, ACTIVE is the first member and therefore the enum default. Each popup
    /// field below is set to INACTIVE explicitly so that no popup starts open.
    /// </summary>
    public enum ChoicePopupStatus
    {
        ACTIVE,
        INACTIVE
    }

    public ChoicePopupStatus LocalChoicePopupStatus = ChoicePopupStatus.INACTIVE;

    public ChoicePopupStatus VsComputerChoicePopupStatus = ChoicePopupStatus.INACTIVE;

    public ChoicePopupStatus OnlineChoicePopupStatus = ChoicePopupStatus.INACTIVE;

    public ChoicePopupStatus PrivateChoicePopupStatus = ChoicePopupStatus.INACTIVE;

    public ChoicePopupStatus PrivateEnterCodePopupStatus = ChoicePopupStatus.INACTIVE;

    public ChoicePopupStatus ResumePopupStatus = ChoicePopupStatus.INACTIVE;

    public ChoicePopupStatus BettingPopupStatus = ChoicePopupStatus.INACTIVE;
}

/// <summary>
/// State for managing network states
/// </summary>
[System.Serializable]
public class NetworkState : Unidux.StateElement
{
    public bool IsGameSceneLoading = false;
    public bool IsGameSceneActive = false;
    public bool IsRoomCreated = false;
    public bool IsJoining = false;
    public bool IsWaitingToStart = false;
    public bool IsWaitingForOpponents = false;
    /// <summary>
    /// The last four flags have no initializer; C# gives them false, which is the same starting
    /// value as the flags above.
    /// </summary>
    public bool IsReconnect;
    public bool IsAutoReconnect;
    public bool IsDisposeLoading;
    public bool WasReconnect;
}

/// <summary>
/// State for managing choices
/// </summary>
[System.Serializable]
public class ChoiceState : Unidux.StateElement
{
    /// <summary>
    /// NONE is last, so default(Choices) would be LOCAL_MULTIPLAYER. CurrentChoice is therefore set
    /// to NONE explicitly.
    /// </summary>
    public enum Choices
    {
        LOCAL_MULTIPLAYER,
        PRIVATE_TABLE,
        ONLINE_MULTIPLAYER,
        VS_COMPUTER,
        NONE
    }

    public enum PrivateGameStartedStatus
    {
        STARTED,
        NOT_STARTED
    }

    /// <summary>
    /// The numeric values count clicks on the join button (0, 1, 2). No member exists past 2, so a
    /// cast of 3 would produce an unnamed value.
    /// </summary>
    public enum PrivateJoinButtonStatus
    {
        JOIN_UNCLICKED = 0,
        JOIN_CLICKED_ONCE = 1,
        JOIN_CLICKED_TWICE = 2,
    }

    public Choices CurrentChoice = Choices.NONE;
    public int JoinedPeopleCount = 0;

    public bool show = true;
    public string RoomCode = string.Empty;

    public long betAmount = 0;
    /// <summary>
    /// Has no initializer, so it holds the Currency type's default until a bet action sets it.
    /// </summary>
    public Currency betCurrency;

    public PrivateJoinButtonStatus JoinStatus = PrivateJoinButtonStatus.JOIN_UNCLICKED;

    /// <summary>
    /// Kept separate from RoomCode above: one holds the code the player entered and the other holds
    /// the code of a created room, and both start as string.Empty.
    /// </summary>
    public string CreatedRoomCode = string.Empty;
    public PrivateGameStartedStatus PrivateStatus = PrivateGameStartedStatus.NOT_STARTED;
}

[System.Serializable]
public class ModesState : Unidux.StateElement
{
    /// <summary>
    /// The explicit numbers make the cast values fixed, for example (Modes)3 is SHORT.
    /// ComaStrings.GameModeToComaMode maps these members to card strings and returns an empty
    /// string for COMING_SOON and NONE.
    /// </summary>
    public enum Modes
    {
        CLASSIC = 0,
        CRICKET = 1,
        TREASURE = 2,
        SHORT = 3,
        COMING_SOON = 4,
        NONE = 5
    }

    /// <summary>
    /// THRESHOLD_ACTIVE is 0 and would be the default, so ThresholdStatus is set to
    /// THRESHOLD_INACTIVE explicitly.
    /// </summary>
    public enum ModeClickStatus
    {
        THRESHOLD_ACTIVE = 0,
        THRESHOLD_INACTIVE = 1,
    }

    /// <summary>
    /// CurrentMode and CurrentRule use the same enum but are stored separately; both start at NONE.
    /// </summary>
    public Modes CurrentMode = Modes.NONE;
    public Modes CurrentRule = Modes.NONE;

    public bool show = false;

    public Modes StartWithMode = Modes.NONE;

    public ModeClickStatus ThresholdStatus = ModeClickStatus.THRESHOLD_INACTIVE;
}

[System.Serializable]
public class NewChoiceState : Unidux.StateElement
{
    public bool show;
}

[System.Serializable]
public class PlayerSetTypeState : Unidux.StateElement
{
    /// <summary>
    /// Mixes player counts with private-table create and join, so a single value describes either a
    /// seat count or a private-table role, never both.
    /// </summary>
    public enum PlayerSetupType
    {
        TWO_PLAYER,
        THREE_PLAYER,
        FOUR_PLAYER,
        CREATE_PRIVATE,
        JOIN_PRIVATE,
        NONE
    }

    public PlayerSetupType CurrentPlayerSetupType = PlayerSetupType.NONE;
}

/// <summary>
/// AbuseReportSate and AbuseConfirmReportSate below have the same player fields but are separate
/// objects. Filling one does not fill the other.
/// </summary>
[System.Serializable]
public class AbuseReportSate : Unidux.StateElement
{
    public bool Abused = false;
    public int playerId;
    public string playerName;
    public string playerMMID;
}
[System.Serializable]
public class AbuseConfirmReportSate : Unidux.StateElement
{
    public bool AbusedConfirm = false;
    public int playerId;
    public string playerName;
    public string playerMMID;
}
/**
 * Used for QA
 */
[System.Serializable]
public class QATestingState : Unidux.StateElement
{
    public string SessionId = string.Empty;
}

/// <summary>
/// Manages coins
/// </summary>
[System.Serializable]
public class CoinHudState : Unidux.StateElement
{
    /// <summary>
    /// Stored as long so that large coin balances do not overflow an int.
    /// </summary>
    public long coinVal = 0;
}

/// <summary>
/// Manages rule panel display
/// </summary>
[System.Serializable]
public class RuleState : Unidux.StateElement
{
    public bool Show = false;
    public ModesState.Modes CurrentModeSelection = ModesState.Modes.NONE;
}

/// <summary>
/// Manages all types of fullscreen overlay in choice scene
/// </summary>
[System.Serializable]
public class InsufficientState : Unidux.StateElement
{
    public bool show;
}

[System.Serializable]
public class DisconnectionState : Unidux.StateElement
{
    public bool show = false;
    /// <summary>
    /// Stored next to show, so the disconnection overlay can be open while auto-reconnect is
    /// switched either way.
    /// </summary>
    public bool DisableAutoReconnect = false;
}

[System.Serializable]
public class DisconnectionGenericOverlayState : Unidux.StateElement
{
    public bool show = false;
}

[System.Serializable]
public class SessionTimedOutState : Unidux.StateElement
{
    public bool show;
}

[System.Serializable]
public class PrivateTableFullState : Unidux.StateElement
{
    public bool show;
}

[System.Serializable]
public class PrivateTableCreatorLeftState : Unidux.StateElement
{
    public bool show;
}

[System.Serializable]
public class WrongCodeState : Unidux.StateElement
{
    public bool show;
}

[System.Serializable]
public class NoInternetState : Unidux.StateElement
{
    public bool show;
}

/**
* **********************
*      In-Game
************************
*/
[System.Serializable]
public class ClassicExperienceEngineDisplayState : StateElement
{
    public bool show = false;
}

[System.Serializable]
public class CricketExperienceEngineDisplayState : StateElement
{
    public bool show = false;
}

[System.Serializable]
public class ShortLudoExperienceEngineDisplayState : StateElement
{
    public bool show = false;
}

[System.Serializable]
public class TreasureExperienceEngineDisplayState : StateElement
{
    public bool show = false;
}

[System.Serializable]
public class GameSummaryDisplayStatus : StateElement
{
    public bool show = false;
    /// <summary>
    /// showPulseEffect and timer have no initializers, so they start at false and 0.
    /// </summary>
    public bool showPulseEffect;
    public float timer;
}

[System.Serializable]
public class OnlineGameResumeDisplayStatus : StateElement
{
    public bool show = false;
}

[System.Serializable]
public class InGameSoundStatus : StateElement
{
    public bool show;
}
[System.Serializable]
public class InGameSfxStatus : StateElement
{
    /// <summary>
    /// Unlike most flags here, sound effects start enabled (true).
    /// </summary>
    public bool active = true;
}
[System.Serializable]
public class AudioChatPermissionStatus : StateElement
{
    public bool isEnabled = false;
}

[System.Serializable] 
public class AudioChatState : StateElement
{
    public bool Show;
    public bool lingered_end_call = false;

    /// <summary>
    /// Starts with four CallStatus.None entries, so indexes 0 to 3 can be read or set at once;
    /// index 4 would throw unless the list is grown first.
    /// </summary>
    public List<CallStatus> playerAudioState = new List<CallStatus>()
        {CallStatus.None, CallStatus.None, CallStatus.None, CallStatus.None};
}

[System.Serializable]
public class LSTCBannerStatus : StateElement
{
    public bool show = false;
}

[System.Serializable]
public class FbLoginSate : Unidux.StateElement
{
    public bool show = false;
    /// <summary>
    /// A float that starts at 0, with showBar controlling whether the bar is visible at all.
    /// </summary>
    public float percentage = 0; 
    public bool showBar = false;
}

[System.Serializable]
public class FbDisconnectionStatus : StateElement
{
    public bool show;
}

[System.Serializable]
public class ExitGameStatus : StateElement
{
    public bool show;
}

[System.Serializable]
public class IntroState : StateElement
{
    public bool show;
}

[System.Serializable]
public class OnlineModeLoaderState : StateElement
{
    /// <summary>
    /// NotShowing is the last member, so matchMakerState is set to it explicitly. isShowing is a
    /// separate bool and is not derived from this enum.
    /// </summary>
    public enum MatchMakerStates
    {
        Running,
        Completed,
        Stopped,
        NotShowing
    }
    
    public bool isShowing;
    public MatchMakerStates matchMakerState = MatchMakerStates.NotShowing;
}

[System.Serializable]
public class SoftLoaderState : StateElement
{
    public bool isShowing;
}

[System.Serializable]
public class SoftLoaderLoadingBarState : StateElement
{
    public bool isShowing;
}

[System.Serializable]
public class OnlineMatchMakingParticipantFoundDisplay : StateElement
{
    /// <summary>
    /// participantAddedId starts at 0 because it has no initializer, and name starts as an empty
    /// string rather than null.
    /// </summary>
    public int participantAddedId;
    public string name = string.Empty;
}

[System.Serializable]
public class OnlineModeMatchMakingCompletedState : StateElement
{
    /// <summary>
    /// Defaults are false and string.Empty, so a read before matchmaking completes never returns
    /// null for url.
    /// </summary>
    public bool bot = false;
    public string url = string.Empty;
}

[System.Serializable]
public class MatchMakingDisconnection : StateElement
{
    public bool show;
}

[System.Serializable]
public class LoadingSceneTintState : StateElement
{
    public bool show;
}
[System.Serializable]
public class ReconnectionTimeoutBannerState : StateElement
{
    public bool show;
}

[System.Serializable]
public class InternetCheckByWebSocket : StateElement
{
    public bool IsWebSocketActive;
}

[System.Serializable]
public class SharePopupState : StateElement
{
    public bool show;

}
[System.Serializable]
public class RematchState : StateElement
{
    public bool isRematch;
    public bool show;
    public bool wsCleanup;
    public bool matchFound;

    /// <summary>
    /// rematch_none is the first member, so currentState, which has no initializer, starts at
    /// rematch_none. The member remath_waiting must be used with that exact spelling.
    /// </summary>
    public enum states
    {
        rematch_none,
        rematch_initiated,
        rematch_found,
        remath_waiting,
        rematch_failed
    }
    public states currentState;

}

[System.Serializable]
public class RematchDisconnction : StateElement
{
    public bool show;
}

[System.Serializable]
public class ForceUpdatePopupState : StateElement
{
    /// <summary>
    /// Starts false, so the force-update popup stays hidden until an action sets this flag.
    /// </summary>
    public bool ShouldForceUpdate;
}

[System.Serializable]
public class ServerSideMessagingState : StateElement
{
    public bool Show;
    /// <summary>
    /// Time has no initializer and starts at 0.
    /// </summary>
    public long Time;
}
