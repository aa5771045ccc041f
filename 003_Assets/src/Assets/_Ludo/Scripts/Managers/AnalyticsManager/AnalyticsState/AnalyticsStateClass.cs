/*
 * Keeps the game's analytics state in one lazily created object: per-game counters and flags,
 * session tallies, cross-session counter objects and three UniRx subjects that carry event values.
 * The private constructor runs InstantiateProperties. That method creates the subjects, builds
 * each counter object with a reference back to this instance, then calls ResetGameplayData and
 * zeroes the session totals. ResetGameplayData clears the per-game fields and ends by copying the
 * current mode, choice and setup type into the previous-* strings. GetDisconnectionReason reads
 * the timeout and application lifecycle flags to name why a game ended.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;



public class AnalyticsState
{
    
    /// <summary>
    /// Id of the local player. ResetGameplayData makes it the current player, so each game's
    /// tracking starts at player 0.
    /// </summary>
    public const int ME_PLAYERID = 0;


    /// <summary>
    /// These three enums are turned into strings by BackupPrevious. Until they are assigned, they
    /// hold their types' default members, and those names are what get copied.
    /// </summary>
    public ModesState.Modes _CurrentMode;
    public ChoiceState.Choices _CurrentChoice;
    public PlayerSetTypeState.PlayerSetupType _CurrentChoiceDetail;

    /// <summary>
    /// Zeroed only in InstantiateProperties and not in ResetGameplayData, so these tallies carry
    /// across games for as long as the singleton lives.
    /// </summary>
    public int _sessionGamesPlayed;
    public int _sessionGamesWon;

    public string _sourceScreen;

    /// <summary>
    /// Written only by BackupPrevious. They hold the mode, choice and setup type as they stood at
    /// the last ResetGameplayData.
    /// </summary>
    public string _previousMode;
    public string _previousChoice;
    public string _previousChoiceDetail;

    //GAme Start
    public string _gameID;
    public string _maleOppenentPercent;
    public string _femaleOppenentPercent;
    public string _meAvatarGender;
    /// <summary>
    /// Like the session tallies, this is set to 0 only at construction, so it survives
    /// ResetGameplayData.
    /// </summary>
    public long _baseBetAmount;

    public bool _OpponentAutoplayState;
    public string _OpponentState;

    public int _OpponentBotMoves;
    public int _OpponentHumanMoves;
    public int _SelfBotMoves;
    public int _SelfHumanMoves;

    public bool _IsOpponentRep;
    public string _RepOpponentMMID;

    public bool _didFirstDiceRoll;
    public bool _didResume;
    public bool _didMove;

    public bool _isPrivateHost;
    public string _cutBy;
    public string _roomCode;
    public int _totalPlayersCount;

    public int _diceResult;
    public int _freehitResult;
    /// <summary>
    /// ResetGameplayData replaces this with a new four-entry list, one score per seat. A reference
    /// kept from an earlier game still holds that game's values.
    /// </summary>
    public List<int> _scores;
    public int _cutsTaken;
    public int _cutsDone;
    public string _moveBy;

    public string _rollBy;
    public int _diceRollCounter;
    public int _turnCounter;
    public int _currentPlayerID;
    public int _maxWickets;

    public int _milestoneFactorSoFar;

    public bool _didWin;
    public bool _didTimeout;

    public bool _didEnterHomeStretch;

    public string _lastAction;
    public string _lastEmojiSent;

    public string _currentAudioState;

    public bool _isDiceBias;
    public bool _isSmartBot;

    /// <summary>
    /// Reset to four falses, one flag per seat, the same layout as _scores.
    /// </summary>
    public List<bool> _didDeclareHomeStretchOpen;
    public int _totalAudioClicks;
    public int _totalEmojisSent;
    public int _numberOfFreeHits;
    public int _numberOfFreeHitsWithZeroes;
    public int _diceRollTillFirstUnlock; 
    public bool _isUnlockedTillYet;

    public DateTime _GameInitiateTime;

    public long _talktimeCheckpoint;

    public long _gameNumber;
    
    public string _gameStartOrigin;
    

    /// <summary>
    /// Lifecycle flags read by GetDisconnectionReason. Nothing in this class sets or clears them.
    /// </summary>
    public bool _onApplicationQuitCalled;
    public bool _onApplicationFocusFalseCalled;
    public bool _onApplicationPauseTrueCalled;

    /// <summary>
    /// Rebuilt on each reset as four fresh AnalyticsGameState objects, indexed by seat like
    /// _scores.
    /// </summary>
    public List<AnalyticsGameState> _playerState;

    //Global Setup Open Calls
    public  AppPreloadTime _AppPreloadTime;//time taken spent in preloader

    public  LoadingTime _LoadingTime; //time tsaken spent in loader

    //Launches Count
    public  LifetimeAppLaunches _LifetimeAppLaunches;
    public  DailyLaunches _DailyLaunches;
    public  TodayGamesPlayed _TodayGamesPlayed;
    public  DailyGamesWon _DailyGamesWon;
    public  DailyGamesLost _DailyGamesLost;
    public  LifetimeGamesWon _LifetimeGamesWon;
    public  LifetimeGamesLost _LifetimeGameLost;


    //Cross Session Counters
    public  FreeCoinsClaimedCounter _FreeCoinsClaimedCounter;
    public  AdWatchInitiated _AdWatchInitiatedCounter;
    public  AdWatchCompleted _AdWatchCompletedCounter;
    public  AudioChatStatusCounter _AudioChatStatusCounter;
     public AutoplayGameStatus _AutoplayGameStatus;
    public  TotalGamesPlayed _TotalGamesPlayed;

    //Cross Session Mode Counters
    public  ModeCounter _ClassicCounter;
    public  ModeCounter _CricketCounter;
    public  ModeCounter _TreasureCounter;
    public  ModeCounter _ShortCounter;

    //Cross Session Choice Counters
    public  ChoiceCounter _LocalChoiceCounter;
    public  ChoiceCounter _OnlineChoiceCounter;
    public  ChoiceCounter _ComputerChoiceCounter;
    public  ChoiceCounter _PrivateChoiceCounter;

     //Cross Session Game Creation Counters (Acts like Game Started)
    public  GenericCounter _OnlineGameStartCounter;
    public  GenericCounter _OnlineGameCompletedCounter;

    public  GenericCounter _OnlineGameQuitCounter;

    public GenericCounter _HumanMatchesCounter;
    public GenericCounter _OfflineMatchCounter;

    //Cross Session Choice Details /Player Counters
    public  ChoiceDetailsCounter _2PChoiceDetailCounter;
    public  ChoiceDetailsCounter _3PChoiceDetailCounter;
    public  ChoiceDetailsCounter _4PChoiceDetailCounter;
    public  ChoiceDetailsCounter _CreatePrivateChoiceDetailCounter;
    public  ChoiceDetailsCounter _JoinPrivateChoiceDetailCounter;

    public string _shareSource;

    /// <summary>
    /// Only AnalyticsEvents is fed here, through NextAnalyticEvent. The other two subjects are only
    /// created in this class.
    /// </summary>
    public Subject<eAnalyticsEvent>AnalyticsEvents;
    public Subject<eAnalyticsEvent>AnalyticsEventsForEventPropertyAfterEvent;
    public Subject<eAnalyticsEvent>AnalyticsEventsForEventPropertyBeforeEvent;

    /// <summary>
    /// Recreated on each reset with fourteen fixed keys, all set to 0. Reading or incrementing any
    /// other key through the indexer throws KeyNotFoundException.
    /// </summary>
    public Dictionary<eAnalyticsEvent, int> _eventCounters;

    private static AnalyticsState _instance = null;
    
#region Static Functions
    /// <summary>
    /// The constructor has no access modifier, so it is private, and getInstance is the only way to
    /// get an instance.
    /// </summary>
    AnalyticsState(){
        InstantiateProperties();
    }

    public static AnalyticsState getInstance()
    {
        // The instance is created on the first call and returned unchanged on every later call, so
        // every caller shares the same state.
        if (_instance == null)
        {
            _instance = new AnalyticsState();
        }

        return _instance;
    }

    //To be used whenever One Game Session Ends
    public void ResetGameplayData()
    {
        _OpponentAutoplayState = false;
        _OpponentState = string.Empty;
        _OpponentBotMoves = 0;
        _OpponentHumanMoves = 0;
        _SelfHumanMoves = 0;
        _SelfBotMoves = 0;
        _IsOpponentRep = false ;

        _RepOpponentMMID = string.Empty;

        _didFirstDiceRoll = false;
        
        _didMove = false;

        _diceResult = 0;

        // A new list is assigned rather than clearing the old one, so code still holding the old
        // list keeps the previous game's scores.
        _scores = new List<int> { 0, 0, 0, 0 };

        _cutsTaken = 0;

        _cutsDone = 0;

        // Defaults for who rolled, cut and moved come from AnalyticsConstant values until gameplay
        // code overwrites them.
        _rollBy = AnalyticsConstant.Values.AUTO_ROLL;
        _diceRollCounter = 0;

        // Turns count from 1 while dice rolls count from 0, so the first roll happens on turn 1
        // with _diceRollCounter still at 0 before it is incremented.
        _turnCounter = 1;
        _currentPlayerID = ME_PLAYERID;

        _playerState = new List<AnalyticsGameState>() {new AnalyticsGameState(), new AnalyticsGameState(),new AnalyticsGameState(), new AnalyticsGameState()};

        _isPrivateHost = false;
        _roomCode = string.Empty;
        _cutBy = AnalyticsConstant.Values.CUT_BY_PLAYER;
        _maxWickets = AnalyticsConstant.Values.MAX_WICKETS;

        _didWin = false;
        _didTimeout = false;

        _didEnterHomeStretch = false;

        _lastAction = string.Empty;

        _maleOppenentPercent = string.Empty;
        _femaleOppenentPercent = string.Empty;

        _meAvatarGender = string.Empty;

        _totalPlayersCount = 0;
        _milestoneFactorSoFar = 0;

        _currentAudioState = string.Empty;

        _totalEmojisSent = 0;
        _totalAudioClicks = 0;

        _talktimeCheckpoint = 0;

        // FREEHIT_INITATED is spelled as in the enum and must match it exactly.
        _eventCounters = new Dictionary<eAnalyticsEvent, int>()
        {
            {eAnalyticsEvent.DICE_ROLL, 0},
            {eAnalyticsEvent.TOKEN_CANT_MOVE, 0},
            {eAnalyticsEvent.CUT_OTHER, 0},
            {eAnalyticsEvent.CUT_SELF, 0},
            {eAnalyticsEvent.HOME_STRETCH_SELF, 0},
            {eAnalyticsEvent.HOME_SELF, 0},
            {eAnalyticsEvent.FIRST_TOKEN_MOVE, 0},
            {eAnalyticsEvent.FREEHIT_INITATED, 0},
            {eAnalyticsEvent.ALL_OUT_SELF, 0},
            {eAnalyticsEvent.TIE_BREAKER, 0},
            {eAnalyticsEvent.DOUBLE_SIX_SELF, 0},
            {eAnalyticsEvent.SCORE_MILESTONE, 0},
            {eAnalyticsEvent.GAME_QUIT, 0},
            {eAnalyticsEvent.FREEHIT_SCORE, 0},
        };

        _moveBy = AnalyticsConstant.Values.MOVE_BY_PLAYER;

        _isDiceBias = false;
        _isSmartBot = false;

        _lastEmojiSent = string.Empty;

        _didDeclareHomeStretchOpen = new List<bool>()
        {false,false,false,false,};

        _numberOfFreeHits = 0;

        _numberOfFreeHitsWithZeroes = 0;

        _diceRollTillFirstUnlock = 0;

        _isUnlockedTillYet = false;

        _shareSource = string.Empty;
        // Called last so the previous-* strings capture the mode, choice and setup type in effect
        // when the game ended. During construction the enums are still at their defaults, so those
        // default names are stored.
        BackupPrevious();
    }

    public void NextAnalyticEvent(eAnalyticsEvent eventName){
        // Pushes the event to the current subscribers of AnalyticsEvents at the moment of the
        // call.
        AnalyticsEvents.OnNext(eventName);
    }

#endregion

    public void InstantiateProperties()
    {
        // Calling this again assigns new subjects. Existing subscribers stay attached to the old
        // subjects and get nothing from later NextAnalyticEvent calls.
        AnalyticsEvents = new Subject<eAnalyticsEvent>();
        AnalyticsEventsForEventPropertyAfterEvent = new Subject<eAnalyticsEvent>();
        AnalyticsEventsForEventPropertyBeforeEvent = new Subject<eAnalyticsEvent>();


        // Each counter is given this instance before ResetGameplayData runs, so the per-game
        // fields are reset only after all the counters exist.
        _AppPreloadTime = new AppPreloadTime(this);
        _LoadingTime = new LoadingTime(this);
        _LifetimeAppLaunches = new LifetimeAppLaunches(this);
        _DailyLaunches = new DailyLaunches(this);
        _TodayGamesPlayed = new TodayGamesPlayed(this);
        _DailyGamesWon = new DailyGamesWon(this);
        _DailyGamesLost = new DailyGamesLost(this);
        _LifetimeGamesWon = new LifetimeGamesWon(this);
        _LifetimeGameLost = new LifetimeGamesLost(this);
        _FreeCoinsClaimedCounter = new FreeCoinsClaimedCounter(this);
        _AutoplayGameStatus= new AutoplayGameStatus(this);
        _AdWatchInitiatedCounter = new AdWatchInitiated(this);
        _AdWatchCompletedCounter = new AdWatchCompleted(this);
        _AudioChatStatusCounter = new AudioChatStatusCounter(this);
        _TotalGamesPlayed = new TotalGamesPlayed(this);

        // One counter per mode, choice, game-creation event and player setup, each tied to its
        // enum value at construction.
        _ClassicCounter = new ModeCounter(this, ModesState.Modes.CLASSIC);
        _CricketCounter = new ModeCounter(this, ModesState.Modes.CRICKET);
        _TreasureCounter = new ModeCounter(this, ModesState.Modes.TREASURE);
        _ShortCounter = new ModeCounter(this, ModesState.Modes.SHORT);

        _LocalChoiceCounter = new ChoiceCounter(this, ChoiceState.Choices.LOCAL_MULTIPLAYER);
        _OnlineChoiceCounter = new ChoiceCounter(this, ChoiceState.Choices.ONLINE_MULTIPLAYER);
        _ComputerChoiceCounter = new ChoiceCounter(this, ChoiceState.Choices.VS_COMPUTER);
        _PrivateChoiceCounter = new ChoiceCounter(this, ChoiceState.Choices.PRIVATE_TABLE);

        
        _OnlineGameStartCounter = new GenericCounter(this,eAnalyticsEvent.ONLINE_GAME_START);
        _OnlineGameCompletedCounter = new GenericCounter(this,eAnalyticsEvent.ONLINE_GAME_COMPLETED);
        _OnlineGameQuitCounter = new GenericCounter(this,eAnalyticsEvent.ONLINE_GAME_QUIT);

        _HumanMatchesCounter = new GenericCounter(this,eAnalyticsEvent.GAME_START_WITH_HUMAN);
        _OfflineMatchCounter = new GenericCounter(this,eAnalyticsEvent.OFFLINE_GAME_START);

        _2PChoiceDetailCounter = new ChoiceDetailsCounter(this, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER);
        _3PChoiceDetailCounter = new ChoiceDetailsCounter(this, PlayerSetTypeState.PlayerSetupType.THREE_PLAYER);
        _4PChoiceDetailCounter = new ChoiceDetailsCounter(this, PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER);
        _CreatePrivateChoiceDetailCounter = new ChoiceDetailsCounter(this, PlayerSetTypeState.PlayerSetupType.CREATE_PRIVATE);
        _JoinPrivateChoiceDetailCounter = new ChoiceDetailsCounter(this, PlayerSetTypeState.PlayerSetupType.JOIN_PRIVATE);
    

        // Runs after the counters are built. Session tallies, bet amount and source screen are set
        // afterwards because ResetGameplayData does not touch them.
        ResetGameplayData();
        _baseBetAmount = 0;


        _sessionGamesPlayed = 0;
        _sessionGamesWon = 0;

        // The source screen starts as SOURCE_NORMAL. Nothing in this class changes it.
        _sourceScreen = AnalyticsConstant.Values.SOURCE_NORMAL;

    }

    public void BackupPrevious(){
        _previousMode = _CurrentMode.ToString();
        _previousChoice = _CurrentChoice.ToString();
        _previousChoiceDetail = _CurrentChoiceDetail.ToString();
    }

    public static string GenerateGameID()
    {
        // The integer overload of Random.Range excludes its maximum, so the result is 10000000 to
        // 99999998 and always has eight digits. Nothing here stops two games from getting the same
        // id.
        return UnityEngine.Random.Range(10000000, 99999999).ToString();
    }

    public string GetDisconnectionReason(){
        // Checks run in a fixed order: timeout, then app quit, then background. If _didTimeout and
        // _onApplicationQuitCalled are both true, the result is SESSION_TIMEOUT.
        if (_didTimeout)
        {
            return AnalyticsConstant.Values.SESSION_TIMEOUT;
        }
        if(_onApplicationQuitCalled)
        {
            return AnalyticsConstant.Values.APP_KILL;
        }
        // Background is reported only when both focus-lost and pause flags are set. Focus lost
        // alone falls through to "unknown reason".
        if(_onApplicationFocusFalseCalled && _onApplicationPauseTrueCalled)
        {
            return AnalyticsConstant.Values.APP_WENT_BACKGROUND;
        }

        return "unknown reason";
    }
}
