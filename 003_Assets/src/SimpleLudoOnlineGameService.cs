/*
 * Connects the Ludo board to an online match server through a websocket message dispatcher. It
 * sends player requests and turns incoming server messages into calls on the game delegate.
 * Callers must call SetDelegate, then CreateGame, then BeginGame. CreateGame builds the dispatcher
 * and subscribes the handlers. BeginGame stores the start callback and sends the ready message.
 * The begin-game message then builds the mapping between server player ids, client player ids and
 * board corners, stores player lists for a later reconnect, and starts the game, the audio chat
 * and the first turn. During play, turn, dice and move messages go to
 * SimpleLudoOnlineGameServiceUtils, together with the current mapping, the delegate and a
 * dice-timer reset callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.JSON;
using UniRx;
using UnityEngine;
using TeldaLio;
using Zenject;
using static WebsocketMessageDispatcher;
using static LPUnidux;

public class SimpleLudoOnlineGameService : ISimpleLudoGameService
{
    [Inject]
    private WebsocketMessageDispatcher.Factory _DispatcherFactory;

    private WebsocketMessageDispatcher _Dispatcher;

    /// <summary>
    /// Receives every game event; SetDelegate must set it before any handler or start step runs,
    /// because none of them checks it for null.
    /// </summary>
    private ISimpleLudoGameServiceDelegate _Delegate;

    /// <summary>
    /// Start of the current turn's timer. GetTimeLeft measures the remaining turn time from this
    /// moment.
    /// </summary>
    private DateTime _diceRollStartTime;

    private string _myName = "player_";

    /// <summary>
    /// Keys are opponent counters (1, 2, 3 …), not server ids. An opponent slot is reported to
    /// matchmaking only once, however many participant messages arrive. CreateGame replaces it with
    /// a new map.
    /// </summary>
    private Dictionary<int, bool> _handledUsersForMatchMakingMap;

    /// <summary>
    /// Stays -1 until SetPlayerIDMapping finds the profile whose MMID matches this client's MMID.
    /// </summary>
    private int myServerPlayerID = -1;

    /// <summary>
    /// Player setup chosen in CreateGame. The start and reconnect paths pass it on to
    /// SetupOnlineGame, and BeginGame sends it as text.
    /// </summary>
    private PlayerSetupType _mypst;

    /// <summary>
    /// Image text of the last opponent seen by SetPlayerIDMapping: a picture URL for a human, a
    /// picture name for a bot.
    /// </summary>
    private string imgUrl = string.Empty;

    private PlayerIDMapping _PlayerIDMapping;

    /// <summary>
    /// Holds the pending delayed scene launch. It is disposed before each new timer is set, so only
    /// one launch can be waiting.
    /// </summary>
    private IDisposable _GameSceneLaunchDelayDisposable = Disposable.Empty;

    /// <summary>
    /// Android microphone permission, checked on reconnect to choose whether audio chat starts
    /// enabled or disabled.
    /// </summary>
    public const string ANDROID_AUDIOCHAT_PERMISSION = "android.permission.RECORD_AUDIO";
    /// <summary>
    /// Client-side id of the player who moves first, taken from the profile flagged as first turn.
    /// </summary>
    private int _firstTurnPlayerID;
    /// <summary>
    /// Board corners in use. The local player's corner 0 comes first, then the opponents' corners
    /// in server-id order. SetupOnlineGame needs this list, so it must be filled first, either by
    /// SetPlayerIDMapping or from storage on resume.
    /// </summary>
    private List<int> activeCorners;

    /// <summary>
    /// Bot flag of the last opponent processed by SetPlayerIDMapping. OnBeginGame uses it to pick
    /// the analytics path.
    /// </summary>
    bool isBotPlayer;

    /// <summary>
    /// Called at game start and after each turn switch, peg unlock or peg move, so the time sent
    /// with current moves counts from the latest of these.
    /// </summary>
    void ResetRollStartTime()
    {
        _diceRollStartTime = DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }

    /// <summary>
    /// Creates a fresh dispatcher and subscribes one handler per server message type. It must run
    /// before any send call, because those all use _Dispatcher.
    /// </summary>
    void RegisterHandlers()
    {
        _Dispatcher = _DispatcherFactory.Create();
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_BEGIN_GAME, OnBeginGame);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ADDED_PARTICIPANT, OnAddedParticipant);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_DICE_RESULT, RollDiceForResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SWITCH_TURN, SwitchPlayerTurn);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SET_CURRENT, SetCurrentMoves);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_UNLOCK_PEG, UnlockPeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_MOVE_PEG, MovePeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON, GameWon);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_APPLY_BOT_MOVE, ApplyBotMove);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_EMOJI, OnReceivedEmoji);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_AUDIO_STATUS, OnReceivedAudioStatus);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SESSION_TIMED_OUT, OnSessionTimedOut);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECONNECTION, OnReconnect);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON_RESULT, OnReconnectGameWonResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_PLAYER_MOVE_STATUS, PlayerMoveStatusReceived);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_PLAYER_BOT_STATUS, PlayerBotStatusReceived);

    }

    /// <summary>
    /// Parallel lists in profile order, filled by SetPlayerIDMapping or reloaded by OnReconnect.
    /// ImageURlSequence holds the server id for each entry of ImageUrl and PlayersName. _ALLMMID
    /// holds every participant's MMID and is passed to audio chat.
    /// </summary>
    List<string> _ALLMMID = new List<string>();
    List<string> ImageUrl = new List<string>();
    List<int> ImageURlSequence = new List<int>();
    List<string> PlayersName = new List<string>();

    /// <summary>
    /// Handles the server's begin-game message. It builds the player mapping from the payload,
    /// resets the move counters, and then either waits for the post-matchmaking delay or starts the
    /// game at once.
    /// </summary>
    void OnBeginGame(Dictionary<string, object> payload)
    {
        // Fills the lists and fields that the start action below reads, so it has to run first.
        var playerIDMapping = SetPlayerIDMapping(payload);
        PlayerIDMapping.SetInstance(playerIDMapping);

        // These values are written to storage here, before the start action runs.
        PersistentDB.getInstance().Set(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION, false);

        // Initializing human moves count
        PersistentDB.getInstance().Set<int>("human_moves_count", 0);
        PersistentDB.getInstance().Set<int>("autoplay_moves_count", 0);

        // Starts the game for the local player, who is always client id 0. It pushes profiles to
        // the delegate, stores the last choices and the session time, passes the bet amount to the
        // wallet update, starts audio chat and the first turn, and finally calls the callback
        // stored by BeginGame.
        Action onImageFetchAction = (() =>
        {
            int myServerPlayerId = _PlayerIDMapping.GetServerFromClientPlayerID(0);
            SetupOnlineGame(_mypst, myServerPlayerId);

            // Passes the player picture, server-id and name lists gathered by SetPlayerIDMapping.
            _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);

            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_CHOICE, State.Choice.CurrentChoice.ToString());
            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_PLAYER_CHOICE, State.PlayerSetupType.CurrentPlayerSetupType.ToString());
            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_MODE, State.Mode.CurrentMode.ToString());
            PersistentDB.getInstance().Set<long>(C.Persistence.KEY_LAST_SESSION_TS, Utilities.LocalCurrentEpochInSeconds());

            MiviVo.Debug("Bet amount deducted from wallet " + State.BetState.betAmount);
            // The bet amount from the bet state goes to the wallet update at game start.
            PersistentWalletManager.getInstance().UpdateWallet(WalletManager.currencyType, State.BetState.betAmount);

            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);

            //Audio chat starts
            bool realPlayerExist = IsAnyOtherRealPlayer(playerIDMapping);
            
            // A first game stores this session id under the audio-chat session key; a rematch
            // keeps the stored value and uses the rematch start instead.
            string sessionID = PersistentDB.getInstance().Get(C.Persistence.KEY_SESSION_ID, string.Empty);

            if (!State.rematchState.isRematch)
            {
                PersistentDB.getInstance().Set(C.Persistence.AGORA_SESSION_KEY, sessionID);
                _Delegate.StartAudioChat(_ALLMMID, playerIDMapping, null, realPlayerExist);
            }
            else
            {
                _Delegate.StartAudioChatForRematch(_ALLMMID, playerIDMapping, null, realPlayerExist);
            }
            //Audio chat code ends

            if (_firstTurnPlayerID == _myPlayerID)
            {
                // When the local player moves first, the manual delay is 0 and auto move is on.
                // For an opponent, the configured manual delay and auto-move setting are used.
                _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, true, C.GamePlay._TIMER_TOTAL_TIME, 0.0f, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY,
                                                            C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }

            // _onBegin is set only by BeginGame, so BeginGame must run before this message is
            // handled.
            _onBegin();
            // Starts the first turn's timer after the game has started.
            ResetRollStartTime();
        });

        // Reports matchmaking as done, or shows the rematch-found screen, then launches the game
        // after POST_MATCHMAKING_LOAD_DELAY seconds.
        Action dispatchMMDoneAction = (() =>
        {
            MatchMakingOnlineModeActions.DispatchMatchMakingInfo(true, null);
            if (!LPState.rematchState.isRematch)
            {
                LoadingScreenOnlineModeActions.DispatchMatchMakingDone();
            } 
            else
            {
                RematchActionDispatcher.ShowRematchFound();
            }
            LudoLogger.LogCustomMessages("MatchMaking:GameService image fetch completed");
            // Cancels any launch still waiting, so a second begin message cannot start the game
            // twice.
            _GameSceneLaunchDelayDisposable.Dispose();
            _GameSceneLaunchDelayDisposable = Observable.Timer(TimeSpan.FromSeconds(FacebookLoginHandler.POST_MATCHMAKING_LOAD_DELAY))
            .Do(_ =>
            {
                onImageFetchAction();
            })
            .Subscribe();
        });

        // Only online multiplayer waits for the matchmaking screen. Every other choice starts the
        // game at once. Every branch below calls the same action; the human path also logs an
        // analytics event.
        if (LPState.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            if (isBotPlayer)
            {
                if (LPState.rematchState.isRematch)
                {
                    dispatchMMDoneAction();
                }
                else
                {
                    dispatchMMDoneAction();
                }
            }
            else
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START_WITH_HUMAN);
                if (LPState.rematchState.isRematch)
                {
                    dispatchMMDoneAction();
                }
                else
                {
                    dispatchMMDoneAction();
                }
            }
        }
        else
        {
            onImageFetchAction();
        }
    }

    /// <summary>
    /// Reports each opponent in the participant list to the matchmaking screen. Entries whose MMID
    /// matches the stored one are skipped.
    /// </summary>
    void OnAddedParticipant(Dictionary<string, object> payload)
    {
        Debug.Log("OnAddedParticipant::" + Json.Encode(payload));
        Dictionary<string, object> PlayerProfiles = payload["participant_info"] as Dictionary<string, object>;
        // Counts opponents only, in dictionary order. With self listed second of three, the
        // opponents get 1 and 2.
        var onlineOpponentCount = 1;
        foreach (var PlayerProfile in PlayerProfiles)
        {
            Dictionary<string, object> aPlayerProfile = PlayerProfile.Value as Dictionary<string, object>;
            var totalPlayers = Convert.ToInt32(PlayerProfile.Key);
            var PlayerName = Convert.ToString(aPlayerProfile["player_name"]);
            var mmId = Convert.ToString(aPlayerProfile["mm_id"]);
            var isBot = Convert.ToBoolean(aPlayerProfile[C.KEY_IS_BOT]);

            if (isBot)
            {
                int botProfileId = Convert.ToInt32(aPlayerProfile["id"]);
                var botProfile = BotProfileHandler.GetInstance().GetBotForProfileId(botProfileId);
                var name = BotProfileHandler.GetInstance().GetNameForBotProfile(botProfile);
                PlayerName = name;
            }
            // A bot's name comes from its bot profile; a human keeps the name sent by the server.
            if (mmId != PersistentDB.getInstance().GetMMId())
            {
                // An opponent slot already reported by an earlier participant message is not
                // reported again, but the counter still moves on.
                if (!_handledUsersForMatchMakingMap.ContainsKey(onlineOpponentCount))
                {
                    _handledUsersForMatchMakingMap.Add(onlineOpponentCount, true);
                    DispatchOnlineParticipantFound(onlineOpponentCount, PlayerName);
                }
                // opponent counter used in match making for having a linear progress bar
                onlineOpponentCount += 1;
            }
        }
    }

    private void DispatchOnlineParticipantFound(int id, string name)
    {
        // Staggers reports by 0.1 s per slot. Opponent 3 appears after 0.3 s, which spaces out the
        // matchmaking progress steps.
        var disposable = Observable.Timer(TimeSpan.FromSeconds(id * 0.1))
        .Do(_ =>
        {
            MatchMakingOnlineModeActions.DispatchOnlineParticipantFound(id, name);
        })
        .Subscribe();
    }

    /// <summary>
    /// Rebuilds the game after a reconnect. Player lists come from storage and the id mapping from
    /// its saved copy. Board state, audio chat with mute flags, and the current turn come from the
    /// payload.
    /// </summary>
    void OnReconnect(Dictionary<string, object> payload)
    {
        // Reads the comma lists written by SetPlayerIDMapping. A stored sequence entry that is not
        // an integer makes int.Parse throw.
        ImageUrl = GetListfromString(PersistentDB.getInstance().Get(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, string.Empty));
        List<string> ImageUrlSequenceStrList = GetListfromString(PersistentDB.getInstance().Get(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, string.Empty));
        ImageURlSequence = ImageUrlSequenceStrList.Select(int.Parse).ToList();
        PlayersName = GetListfromString(PersistentDB.getInstance().Get(C.Persistence.KEY_ALLPLAYER_NAME, string.Empty));

        // Uses _PlayerIDMapping as set before this message arrives. The new mapping below is built
        // only after the game is set up.
        int myServerPlayerId = _PlayerIDMapping.GetServerFromClientPlayerID(0);
        SetupOnlineGame(_mypst, myServerPlayerId);

        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);
        Dictionary<string, object> players = payload["game_state"] as Dictionary<string, object>;

        // Loads the saved mapping and makes it the shared instance before the delegate restores
        // the board with it.
        var mapping = new PlayerIDMapping();
        mapping.GetMapping();

        PlayerIDMapping.SetInstance(mapping);

        _Delegate.RestoreGameState(players, mapping);

        List<string> enableMicList = new List<string>();
        // Enables the mic for every mapped server id. Client slots whose server player is a bot
        // are marked as bots for analytics.
        foreach (var kvp in mapping.GetClientToServerMapping())
        {
            enableMicList.Add(kvp.Value.ToString());
            var serveId = kvp.Value;
            if (mapping.GetPlayerIdentity(serveId))
            {
                AnalyticsState.getInstance()._playerState[kvp.Key].MarkBot();
            }
        }

        // Maps server id to the mute value from game_state keys that contain the player-status
        // key.
        Dictionary<int, int> muteMap = new Dictionary<int, int>();

        foreach (KeyValuePair<string, object> kvp in players)
        {
            String toLookFor = kvp.Key + "";
            if (toLookFor.Contains(C.KEY_PLAYER_STATUS))
            {
                int isMuted = Convert.ToInt32(kvp.Value);
                // The server id is the text between the first and second underscore of the key. A
                // key such as "x_3" gives 3.
                int server_player_id = Convert.ToInt32((kvp.Key.Split('_')[1].ToString()));
                muteMap[server_player_id] = isMuted;
            }
        }

        // Audio chat is enabled or disabled from the Android microphone permission, then started
        // with the mute map.
        if (CommonUtilities.CheckPermission(ANDROID_AUDIOCHAT_PERMISSION))
        {
            AudioChatPermissionActions.DispatchEnableAction();

        }
        else
        {
            AudioChatPermissionActions.DispatchDisabledAction();
        }
        _Delegate.StartAudioChat(enableMicList, mapping, muteMap, true);
        // Uses the reconnect payload as a turn switch, so the current player's turn resumes.
        SwitchPlayerTurn(payload);
    }

    /// <summary>
    /// Splits text written with a trailing comma and drops the last, empty piece. "a,b," gives [a,
    /// b]; an empty string gives an empty list.
    /// </summary>
    List<string> GetListfromString(string ComaSeperatedString)
    {
        List<string> ImageUrlSequenceStrList = ComaSeperatedString.Split(',').ToList();
        ImageUrlSequenceStrList.RemoveAt(ImageUrlSequenceStrList.Count-1);
        return ImageUrlSequenceStrList;
    }

    /// <summary>
    /// Updates analytics when a player leaves and a bot takes over, or when a human takes a seat
    /// back. The opponent state changes only for players other than the local one.
    /// </summary>
    void PlayerBotStatusReceived(Dictionary<string, object> payload)
    {
        Dictionary<string, object> PlayerBotStatus = payload;

        int serverPlayerId = Convert.ToInt32(PlayerBotStatus[C.KEY_PLAYER_ID]);
        int playerIndex = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerId);

        String eventValue = PlayerBotStatus[C.KEY_MESSAGE_EVENT] as string;

        if (eventValue == MessageConstant.TYPE.PLAYER_LEFT)
        {
            AnalyticsState.getInstance()._playerState[playerIndex].MarkBot();
            if (playerIndex != _myPlayerID)
                AnalyticsState.getInstance()._OpponentState = C.BOT_STATE;
        }
        else if (eventValue == MessageConstant.TYPE.REPLACE_PLAYER)
        {
            AnalyticsState.getInstance()._playerState[playerIndex].MarkNonBot();
            if (playerIndex != _myPlayerID)
                AnalyticsState.getInstance()._OpponentState = C.HUMAN_STATE;
        }
    }

    /// <summary>
    /// Copies each player's move-state and bot or human move counts from the server into analytics,
    /// split into opponent and self.
    /// </summary>
    void PlayerMoveStatusReceived(Dictionary<string, object> payload)
    {
        Dictionary<string, object> PlayerMoveStatus = payload[C.KEY_PLAYER_GAME_MOVE_STATE] as Dictionary<string, object>;

        foreach (KeyValuePair<string, object> kvp in PlayerMoveStatus)
        {
            int serverPlayerId = Convert.ToInt32(kvp.Key);

            int playerIndex = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerId);

            // Several opponents all write the same opponent fields, so the last one in the
            // dictionary wins.
            if (playerIndex != _myPlayerID)
            {

                Dictionary<string, object> OpponentMoves = kvp.Value as Dictionary<string, object>;

                String OpponentMoveState = OpponentMoves[C.KEY_CURRENT_PLAYER_MOVE_STATE] as string;
                int OpponentBotMoves = Convert.ToInt32(OpponentMoves[C.KEY_BOT_MOVES_COUNT]);
                int OpponentHumanMoves = Convert.ToInt32(OpponentMoves[C.KEY_HUMAN_MOVES_COUNT]);
                
                MiviVo.Info("OPPONENT MOVE STATE " + OpponentMoveState);
                MiviVo.Info("OPPONENT BOT MOVES " + OpponentBotMoves.ToString());
                MiviVo.Info("OPPONENT HUMAN MOVES " + OpponentHumanMoves.ToString());

                AnalyticsState.getInstance()._OpponentState = OpponentMoveState;
                AnalyticsState.getInstance()._OpponentBotMoves = OpponentBotMoves;
                AnalyticsState.getInstance()._OpponentHumanMoves = OpponentHumanMoves;

            }
            else
            {
                Dictionary<string, object> SelfMoves = kvp.Value as Dictionary<string, object>;

                int SelfBotMoves = Convert.ToInt32(SelfMoves[C.KEY_BOT_MOVES_COUNT]);
                int SelfHumanMoves = Convert.ToInt32(SelfMoves[C.KEY_HUMAN_MOVES_COUNT]);

                MiviVo.Info("SELF BOT MOVES " + SelfBotMoves.ToString());
                MiviVo.Info("SELF HUMAN MOVES " + SelfHumanMoves.ToString());

                AnalyticsState.getInstance()._SelfBotMoves = SelfBotMoves;
                AnalyticsState.getInstance()._SelfHumanMoves = SelfHumanMoves;

                // preserving human moves count to support autoplay for rematch
                PersistentDB.getInstance().Set<int>("human_moves_count", SelfHumanMoves);

                // Adds one to the autoplay count for each move-status message received while
                // autoplay is on.
                if (State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                {
                    int autoplayCount = PersistentDB.getInstance().Get("autoplay_moves_count", 0);
                    PersistentDB.getInstance().Set<int>("autoplay_moves_count", autoplayCount + 1);
                }
            }
        }
    }

    /// <summary>
    /// Handles a reconnect after the game has already ended. It goes back to choice selection,
    /// clears the stored session, hides reconnect and loading UI, and cleans up the socket.
    /// </summary>
    void OnReconnectGameWonResult(Dictionary<string, object> payload)
    {
        Router.NavigateTo("./new-choice-selection", new Dictionary<string, object>());
        PersistenceManagement.ClearLastSessionData();
        GameNetworkActions.DispatchAutoReconnectAction(false);
        GameNetworkActions.DispatchGameLoadingAction(false);
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        RematchActionDispatcher.WsCleanup(true);
    }
    /// <summary>
    /// The handlers below forward to SimpleLudoOnlineGameServiceUtils with the local client id, the
    /// current mapping and the delegate.
    /// </summary>
    void RollDiceForResult(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.RollDiceForResult(
            payload,
            _myPlayerID,
            _PlayerIDMapping,
            _Delegate
        );
    }

    void SwitchPlayerTurn(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.SwitchPlayerTurn(
            payload,
            _myPlayerID,
            _PlayerIDMapping,
            _Delegate,
            () =>
            {
                // A new turn restarts the turn timer.
                ResetRollStartTime();
            }
        );
    }

    /// <summary>
    /// Sends the turn time left, measured from the last timer reset, with the current moves.
    /// </summary>
    void SetCurrentMoves(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.SetCurrentMoves(
            payload,
            _myPlayerID,
            GetTimeLeft(),
            _PlayerIDMapping,
            _Delegate
        );
    }

    void UnlockPeg(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.UnlockPeg(
            payload,
            _myPlayerID,
            _PlayerIDMapping,
            _Delegate,
            () =>
            {
                // Unlocking a peg restarts the turn timer, as a move does.
                ResetRollStartTime();
            }
        );
    }

    void MovePeg(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.MovePeg(
            payload,
            _myPlayerID,
            _PlayerIDMapping,
            _Delegate,
            () =>
            {
                ResetRollStartTime();
            }
        );
    }

    void ApplyBotMove(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.ApplyBotMove(
            payload,
            _PlayerIDMapping,
            _Delegate
        );
    }

    /// <summary>
    /// Also passes the dispatcher, so the utility can act on the connection when the game ends.
    /// </summary>
    void GameWon(System.Collections.Generic.Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.GameWon(
            payload,
            _PlayerIDMapping,
            _Delegate,
            _Dispatcher
        );
    }

    void OnReceivedEmoji(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.OnReceivedEmoji(
            payload,
            _PlayerIDMapping,
            _Delegate
        );
    }

    void OnReceivedAudioStatus(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.OnReceivedAudioStatus(
            payload,
            _PlayerIDMapping,
            _Delegate
        );
        Debug.LogError("--------------callback for audio chat received------------");
    }

    void OnSessionTimedOut(Dictionary<string, object> payload)
    {
        SimpleLudoOnlineGameServiceUtils.OnSessionTimedOut(
            payload,
            _Delegate
        );
    }

    /// <summary>
    /// Start callback stored by BeginGame and called once the game launches in OnBeginGame.
    /// </summary>
    private Action _onBegin;

    public void SetDelegate(ISimpleLudoGameServiceDelegate d)
    {
        _Delegate = d;
    }

    /// <summary>
    /// Starts the board with placeholder profiles, the active corners and the player lists.
    /// activeCorners must be filled first.
    /// </summary>
    void SetupOnlineGame(PlayerSetupType pst, int myServerPlayerId)
    {
        _Delegate.StartGame(pst, GetPlayerProfiles(), activeCorners.ToArray(), ImageUrl, ImageURlSequence, PlayersName, myServerPlayerId);
    }

    /// <summary>
    /// Asks the server to seat this client again; CreateGame uses it on the resume path.
    /// </summary>
    public void ReplacePlayer()
    {
        _Dispatcher.ReplacePlayer();
    }

    private MMAadharClient _MMAadharClient;
    private string _MMID;
    private int _myPlayerID;

    /// <summary>
    /// Loads the MMID asynchronously, registers the handlers, and then either resumes a saved game
    /// or asks the dispatcher for a new or rematch match. onCreate reports whether the match was
    /// created.
    /// </summary>
    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode = "", bool fromFile = false)
    {
        // The MMID arrives in a callback. BeginGame reads _MMID, so it must run after this has
        // happened.
        this._MMAadharClient = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance());
        this._MMAadharClient.PostMMIDAndSecretLoaded((mmid, _) =>
        {
            this._MMID = mmid;
        });
        _mypst = pst;
        // New map per game, so opponent slots from an earlier match are reported again.
        _handledUsersForMatchMakingMap = new Dictionary<int, bool>();

        // Must come before the branches, which all use _Dispatcher.
        RegisterHandlers();

        // On resume, the mapping and active corners come from storage, because no begin-game
        // message will rebuild them. Neither onCreate nor a match search is used on this path.
        if(State.GameResumeAndAutoPlayState.ShouldOnlineResume)
        {
            _PlayerIDMapping = new PlayerIDMapping();
            _PlayerIDMapping.GetMapping();

            //loading the last saved active corners and player id mapping
            activeCorners = new List<int>();
            // Corners were stored as a JSON array of numbers by SetPlayerIDMapping.
            String ActiveCornersStr = PersistentDB.getInstance().Get(C.Persistence.KEY_LAST_ACTIVE_CORNERS, string.Empty);
            List<object> arr = BestHTTP.JSON.Json.Decode(ActiveCornersStr) as List<object>;
            foreach(var letter in arr)
            {
                activeCorners.Add(Convert.ToInt32(letter));
            }

            ReplacePlayer();
        }
        else if (LPState.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            // The short mode uses its own game mode; failure passes the server's reason to
            // onCreate.
            _Dispatcher.FindMatch(
                GameMode.SHORT_LUDO_v1,
                pst,
                (bool didCreate, string reasonForFailure) => {
                    if (didCreate)
                    {
                        onCreate(true, string.Empty);
                    }
                    else
                    {
                        onCreate(false, reasonForFailure);
                    }
                },
                (string disconnectionError) => {
                    Debug.LogError("SimpleLudoOnlineGameService disconnected from server!");
                }
            );
        }
        else 
        {
			// A rematch joins the room of the stored session id; otherwise a normal match search
			// runs.
			if (State.rematchState.isRematch) 
			{
				string sessionID = PersistentDB.getInstance().Get<string> (C.Persistence.KEY_SESSION_ID, string.Empty);

				_Dispatcher.FindRoomMatch(
					GameMode.SIMPLE_LUDO_v1,
					pst,
					sessionID,
					(bool didCreate, string reasonForFailure) => {
						if (didCreate)
						{
							onCreate(true, string.Empty);
						}
						else
						{
							onCreate(false, reasonForFailure);
						}
					},
					(string disconnectionError) => {
						Debug.LogError("SimpleLudoOnlineGameService disconnected from server!");
					}
				);
			} else {
            _Dispatcher.FindMatch(
                GameMode.SIMPLE_LUDO_v1,
                pst,
                (bool didCreate, string reasonForFailure) => {
                    if (didCreate)
                    {
                        onCreate(true, string.Empty);
                    }
                    else
                    {
                        onCreate(false, reasonForFailure);
                    }
                },
                (string disconnectionError) => {
                    Debug.LogError("SimpleLudoOnlineGameService disconnected from server!");
                }
            );
        }
        }
        // Runs on every path after the match request or resume has been sent.
        GameNetworkActions.DispatchLastReconnectionAction(false);
    }

    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
    }

    /// <summary>
    /// Stores the start callback and sends the ready message with this player's setup, identity,
    /// bet and picture id. The server answers with begin-game, which OnBeginGame handles.
    /// </summary>
    public void BeginGame(Action onBegin)
    {
        _onBegin = onBegin;
        Dictionary<string, object> body = new Dictionary<string, object>();

        // Defaults to "4P" for any setup other than two players.
        string last_player_setup = "4P";
        if(State.PlayerSetupType.CurrentPlayerSetupType.ToString().Equals("TWO_PLAYER"))
        {
            last_player_setup = "2P";
        }
        else if (State.PlayerSetupType.CurrentPlayerSetupType.ToString().Equals("FOUR_PLAYER"))
        {
            last_player_setup = "4P";
        }

        PersistentDB.getInstance().Set("last_player_setup", last_player_setup);

        // Players who have not yet finished the first matchmaking flow are sent as "new_player".
        bool isFirstTime = PersistentDB.getInstance().Get(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false);
        string matchPlayerType;
        if(!isFirstTime)
        {
            matchPlayerType = "new_player";
        }
        else
        {
            matchPlayerType = "normal_player";
        }

        body.Add(MessageConstant.PAYLOAD_KEY.MATCH_PLAYER_TYPE_KEY, matchPlayerType);
        body.Add(C.KEY_MMID, this._MMID);
        body.Add(C.KEY_PLAYER_NAME, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name);
        body.Add(C.KEY_PST, this._mypst.ToString());
        body.Add(C.BET_AMOUNT, State.BetState.betAmount);
        body.Add(C.BET_CURRENCY_TYPE, WalletManager.currencyType);
        body.Add(C.REWARD_RATIO, WalletManager.getInstance().GetRewardRatio(State.PlayerSetupType.CurrentPlayerSetupType, State.Mode.CurrentMode));
        body.Add(C.KEY_IMAGE_URL, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId);
        _Dispatcher.SendGamePayload(C.TYPE_READY, body);
    }

    /// <summary>
    /// Closes the socket when a dispatcher exists; otherwise it only logs.
    /// </summary>
    public void CloseConnection()
    {
        if (_Dispatcher != null)
        {
            _Dispatcher.CloseConnection();
        }
        else
        {
            LudoLogger.LogNullException("WebsocketMessageDispatcher", "CloseConnection", "_Dispatcher");
        }
    }

    /// <summary>
    /// Logs that this operation is not implemented online; it does nothing else.
    /// </summary>
    public void StartPrivateGame()
    {
        MiviVo.Error("method doesnot exist");
        LudoLogger.ImplementationMissingException("SimpleLudoOnlineGameService", "StartPrivateGame");
    }

    public void RestoreLoadedGame(string restoreFilePath)
    {
    }

    // player actions begin
    public void RequestDiceRoll(int playerID)
    {
        // Player actions are sent through the utility class with the mapping, so client ids become
        // server ids.
        SimpleLudoOnlineGameServiceUtils.RequestDiceRoll(
            playerID,
            _myPlayerID,
            _PlayerIDMapping,
            _Dispatcher
        );
    }

    public void GetCurrentMoves(int playerID)
    {
        SimpleLudoOnlineGameServiceUtils.GetCurrentMoves(
            playerID,
            _myPlayerID,
            _PlayerIDMapping,
            _Dispatcher
        );
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        SimpleLudoOnlineGameServiceUtils.ApplyMove(
            playerID,
            pegNumber,
            move,
            _myPlayerID,
            _PlayerIDMapping,
            _Dispatcher
        );
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        SimpleLudoOnlineGameServiceUtils.GetBotSelectedMove(
            playerID,
            moves,
            _PlayerIDMapping,
            _Dispatcher
        );
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        SimpleLudoOnlineGameServiceUtils.SendEmoji(
            playerID,
            emoji,
            _PlayerIDMapping,
            _Dispatcher
        );
    }

    public void SendAudioStatus(int playerID, CallStatus status)
    {
        SimpleLudoOnlineGameServiceUtils.SendAudioStatus(
            playerID,
            status,
            _PlayerIDMapping,
            _Dispatcher
        );
    }

    /// <summary>
    /// Builds a new player mapping from the begin-game profiles. It fills the name, picture and
    /// server-id lists, records bots and the local player's server id, gives each opponent a client
    /// id and a corner, stores everything for reconnect, and updates game counters.
    /// </summary>
    PlayerIDMapping SetPlayerIDMapping(Dictionary<string, object> playerProfiles)
    {
        string ImagURLALL = String.Empty;
        string ImageURlSequnceALL = string.Empty;
        string PlayersNameALL = string.Empty;
        

        // Analytics gameplay data is reset before the player states and scores are filled below.
        AnalyticsState.getInstance().ResetGameplayData();
        _PlayerIDMapping = new PlayerIDMapping();
        List<bool> isBotList = new List<bool>();

        AnalyticsState.getInstance()._isSmartBot = Convert.ToBoolean(playerProfiles[C.KEY_IS_SMART_BOT]);
        AnalyticsState.getInstance()._isDiceBias = Convert.ToBoolean(playerProfiles[C.KEY_IS_DICE_BIAS]);

        List<object> PlayerProfiles = playerProfiles[C.KEY_PLAYER_PROFILES] as List<object>;

        // Corners wrap over 4 board positions, while client ids wrap over the number of players in
        // this match.
        int MAX_PLAYERS = 4;
        int totalActivePlayers = PlayerProfiles.Count;
        var playerProfileMap = new Dictionary<int, object>();
        Boolean showEngageBoard = false;
        // The first pass records identity, names and pictures per profile. The corner pass below
        // needs myServerPlayerID, so it runs after this loop.
        foreach (object playerProfile in PlayerProfiles)
        {
            Dictionary<string, object> aPlayerProfile = playerProfile as Dictionary<string, object>;
            int serverPlayerId = Convert.ToInt32(aPlayerProfile[C.KEY_SERVER_PLAYER_ID]);
           
            _ALLMMID.Add(Convert.ToString(aPlayerProfile[C.KEY_MMID]));
            var isBot = Convert.ToBoolean(aPlayerProfile[C.KEY_IS_BOT]);
            if(isBot)
            {
                showEngageBoard = true;
            }
            var imageUrlText = string.Empty;
            if (!isBot)
            {

                PlayersName.Add(Convert.ToString(aPlayerProfile[C.KEY_PLAYER_NAME]));

                // For humans, a non-empty image id becomes a 128×128 picture URL; an empty id
                // gives an empty entry, so the lists stay in step.
                if (aPlayerProfile.ContainsKey(C.KEY_IMAGE_URL) && !string.IsNullOrEmpty(Convert.ToString(aPlayerProfile[C.KEY_IMAGE_URL])))
                {
                    var fbUrlPreText =
                        "https://graph.facebook.com/v2.6/";
                    var fbUrlPostText =
                        Convert.ToString(aPlayerProfile[C.KEY_IMAGE_URL]) +
                        "/picture?height=128&width=128";
                    imageUrlText = fbUrlPreText + fbUrlPostText;
                    ImageUrl.Add(imageUrlText);
                }
                else
                {
                    ImageUrl.Add(string.Empty);
                }
                // Records the server id at the same index as the picture and name just added.
                ImageURlSequence.Add(serverPlayerId);

                _PlayerIDMapping.SetServerToMMID(serverPlayerId, aPlayerProfile[C.KEY_MMID].ToString());
                _PlayerIDMapping.SetImageUrlForServerId(serverPlayerId, imageUrlText);
            }
            else
            {
               

                // For bots, the image field carries a bot profile id, which gives the name,
                // picture name and MMID.
                var botProfileId = Convert.ToInt32(aPlayerProfile[C.KEY_IMAGE_URL]);
                var botProfile = BotProfileHandler.GetInstance().GetBotForProfileId(botProfileId);
                var botName = BotProfileHandler.GetInstance().GetNameForBotProfile(botProfile);
                var botPicName = BotProfileHandler.GetInstance().GetPicNameForBotProfile(botProfile);
                var botMMID = BotProfileHandler.GetInstance().GetMMIDForBotProfile(botProfile);
                PlayersName.Add(botName);
                ImageUrl.Add(botPicName);
                _PlayerIDMapping.SetImageUrlForServerId(serverPlayerId, botPicName);
                ImageURlSequence.Add(serverPlayerId);

                _PlayerIDMapping.SetServerToMMID(serverPlayerId, botMMID);
                imageUrlText = botPicName;
            }
            // Indexed by position in the profile list; the corner loop reads it by server id.
            isBotList.Add(isBot);
            _PlayerIDMapping.SetPlayerInBotList(serverPlayerId,isBot);


            // Keyed by server id; the corner loop reads ids 0 up to Count − 1, so the ids are
            // expected to be exactly those.
            playerProfileMap[serverPlayerId] = playerProfile;
            
            // The profile whose MMID matches this client's is mapped to the local client id and
            // stored as myServerPlayerID.
            if (aPlayerProfile[C.KEY_MMID].ToString().Equals(_MMID))
            {
                _PlayerIDMapping.SetClientToServerPlayerId(_myPlayerID, serverPlayerId);
                myServerPlayerID = serverPlayerId;
                Debug.Log("my server id:" + myServerPlayerID);
            }
            else
            {
                // Any other profile marked as a rep player is flagged in analytics with its MMID.
                var matchPlayerType = aPlayerProfile[C.KEY_MATCH_PLAYER_TYPE] as string;
                if (matchPlayerType == AnalyticsConstant.Values.REP_PLAYER)
                {
                    AnalyticsState.getInstance()._IsOpponentRep = true;
                    AnalyticsState.getInstance()._RepOpponentMMID = aPlayerProfile[C.KEY_MMID].ToString();
                }
            }
            // These checks use myServerPlayerID as it stands so far, so a profile listed before
            // the local one is still compared with -1.
            if (!isBot)
            {

                if (serverPlayerId != myServerPlayerID)
                {
                    imgUrl = imageUrlText;
                    isBotPlayer = false;
                  
                }
            }
            else if (serverPlayerId != myServerPlayerID)
            {
                imgUrl = imageUrlText;
                isBotPlayer = true;
            }
        }

        // Any bot in the match adds one to the stored bot-game count; the online-game count always
        // goes up by one.
        if(showEngageBoard)
        {
            int noOfBotGames = PersistentDB.getInstance().Get("total_bot_games", 0);
            noOfBotGames += 1;
            PersistentDB.getInstance().Set("total_bot_games", noOfBotGames);
        }

        int noOfGames = PersistentDB.getInstance().Get(AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, 0);
        noOfGames += 1;
        PersistentDB.getInstance().Set(AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, noOfGames);

        // Joined with a trailing comma, for example "a,b,", which is what GetListfromString
        // expects when reading back.
        foreach (var cm in ImageUrl)
            ImagURLALL += cm + ",";

        foreach (var cm in ImageURlSequence)
            ImageURlSequnceALL += cm + "" + ",";

        foreach (var cm in PlayersName)
            PlayersNameALL += cm + ",";




        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, ImagURLALL);
        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, ImageURlSequnceALL);
        PersistentDB.getInstance().Set(C.Persistence.KEY_ALLPLAYER_NAME, PlayersNameALL);

        // The local player always sits at corner 0.
        activeCorners = new List<int>();
        activeCorners.Add(0);
        // Gives each server id an offset from the local id. A negative offset wraps by the player
        // count for the client id and by 4 for the corner. With 4 players and local id 2: server 0
        // gives client 2 and corner 2, server 1 gives client 3 and corner 3, server 3 gives client
        // 1 and corner 1.
        for (var i = 0; i < playerProfileMap.Count; i++)
        {
            Dictionary<string, object> aPlayerProfile = playerProfileMap[i] as Dictionary<string, object>;

            var serverPlayerId = i;

            var passCornerId = serverPlayerId - myServerPlayerID;
            var passPlayerId = passCornerId;

            // Repeated on every pass; it sets the local player's corner to 0.
            _PlayerIDMapping.SetCornerIdForServerID(myServerPlayerID, 0);

            if (i != myServerPlayerID)
            {
                if (passCornerId < 0)
                {
                    passPlayerId = totalActivePlayers + passCornerId;
                    passCornerId = MAX_PLAYERS + passCornerId;
                }

                var playerCornerId = passCornerId;

                _PlayerIDMapping.SetCornerIdForServerID(serverPlayerId, playerCornerId);
                _PlayerIDMapping.SetClientToServerPlayerId(passPlayerId, serverPlayerId);

                // An opponent who is a bot is marked as a bot in analytics under its client id.
                if (isBotList[serverPlayerId])
                {
                    AnalyticsState.getInstance()._playerState[passPlayerId].MarkBot();
                }


                // In two-player games the opponent's mapped corner is set to 2, the corner facing
                // the local player.
                if (totalActivePlayers == 2 && (i != myServerPlayerID))
                {
                    _PlayerIDMapping.SetCornerIdForServerID(serverPlayerId, 2);
                }

                activeCorners.Add(playerCornerId);
            }

            // For the local player the offset is 0, so the first-turn id is 0, which OnBeginGame
            // compares with _myPlayerID.
            bool isFirstTurn = Convert.ToBoolean(aPlayerProfile[C.KEY_IS_FIRST_TURN]);
            if (isFirstTurn)
            {
                _firstTurnPlayerID = passPlayerId;
            }

            // The score list is cut to the number of players in this match.
            AnalyticsState.getInstance()._totalPlayersCount = totalActivePlayers;
            AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.GetRange(0, totalActivePlayers);
        }

        // The local server id and the active corners are stored so that a resume in CreateGame can
        // rebuild the game without a begin message.
        PersistentDB.getInstance().Set(C.Persistence.KEY_MY_SERVER_PLAYER_ID, myServerPlayerID);

        _PlayerIDMapping.SetMapping();
        PersistentDB.getInstance().Set(C.Persistence.KEY_LAST_ACTIVE_CORNERS, BestHTTP.JSON.Json.Encode(activeCorners));

        _PlayerIDMapping.ShowMapping();

        return _PlayerIDMapping;
    }

    /// <summary>
    /// Returns four placeholder profiles. Slot 0 is the local player named "You". The others are
    /// networked players named with a random number from 1234 to 9875. All have null pictures and
    /// no dice history; real names and pictures go to the delegate as separate lists.
    /// </summary>
    EE.PlayerProfile[] GetPlayerProfiles()
    {
        Texture2D[] TemptextureArray = new Texture2D[4];
        EE.PlayerProfile[] pp = new EE.PlayerProfile[4];

        for (int i = 0; i < pp.Length; i++)
        {
            // set which player is you and which ones are the others
            if (i == 0)
            {
                pp[i].name = "You";
                pp[i].isLocalPlayer = true;
                pp[i].isNetworkedPlayer = false;
                
            }
            else
            {
                pp[i].name = "Player: " + UnityEngine.Random.Range(1234, 9876);
                    
                pp[i].isLocalPlayer = false;
                pp[i].isNetworkedPlayer = true;
     
            }
            pp[i].profileImage = TemptextureArray[i];
            pp[i].countryCode = "IND";
            pp[i].isComputerPlayer = false;
            pp[i].lastDiceRoll = 0;
            pp[i].lastTurnDiceRolls = null;
        }

        return pp;
    }

    /// <summary>
    /// Turn time left, never below zero. With a total of 15 s and 4.5 s passed since the last
    /// reset, it returns 10.5; after 20 s it returns 0.
    /// </summary>
    private float GetTimeLeft()
    {
        float remainingTime = C.GamePlay._TIMER_TOTAL_TIME - (float)((DateTime.Now - _diceRollStartTime).TotalSeconds);
        return remainingTime > 0 ? remainingTime : 0.0f;
    }

    /// <summary>
    /// Counts the entries in the identity map and how many are bots. It returns true unless every
    /// entry but one is a bot. With 4 entries and 3 bots it gives false; with 2 bots it gives true.
    /// </summary>
    private bool IsAnyOtherRealPlayer(PlayerIDMapping playerIdMapping)
    {
        var bots = playerIdMapping.GetPlayerIdentityMap();
        var botCount = 0;
        var activePlayerCount = 0;
        foreach (var kvp in bots)
        {
            activePlayerCount = activePlayerCount + 1;
            if (kvp.Value == true)
                botCount = botCount + 1;
        }

        // One entry is taken to be the local human, so it is left out of the comparison.
        if (activePlayerCount - 1 != botCount)
        {
            return true;
        }
        else
        {
            return false;
        }
    }
}
