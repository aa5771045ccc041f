/*
 * Runs the client side of an online short-mode Ludo match over a websocket message dispatcher.
 * CreateGame prepares state, registers a handler for each server message type, and then starts
 * matchmaking, a room match or a resume. BeginGame sends the ready payload. When the server
 * answers with begin-game, the player profiles are turned into a server-to-client player and
 * corner mapping, which is persisted, and the game is started through the delegate, after a delay
 * when matchmaking screens are shown. Most later messages and outgoing requests are forwarded to
 * ShortLudoOnlineGameServiceUtils with the mapping and the local player id, while a reconnect
 * message rebuilds profiles and mapping from the persisted values.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP.JSON;
using Zenject;
using UniRx;
using EE;
using TeldaLio;
using TeldaLio.Extensions;
using static LPUnidux;

/// <summary>
/// Keeps per-match state in fields. CreateGame must run before BeginGame, and SetDelegate must be
/// called before server messages arrive, because most handlers call _Delegate without a null check.
/// </summary>
public class ShortLudoOnlineGameService : IShortLudoGameService
{
    /// <summary>
    /// Injected factory; RegisterHandlers asks it for a fresh dispatcher on every CreateGame call.
    /// </summary>
    [Inject]
    private WebsocketMessageDispatcher.Factory _DispatcherFactory;
    /// <summary>
    /// Created in RegisterHandlers; every send, close and replace call goes through it, so it is
    /// null until CreateGame has run.
    /// </summary>
    private WebsocketMessageDispatcher _Dispatcher;
    private IShortLudoGameServiceDelegate _Delegate;
    /// <summary>
    /// Start of the current turn's countdown; GetTimeLeft measures from it, and turn-changing
    /// messages reset it through ResetRollStartTime.
    /// </summary>
    private DateTime _diceRollStartTime;
    /// <summary>
    /// Setup type remembered from CreateGame, reused when starting the game and sent in the ready
    /// payload.
    /// </summary>
    private PlayerSetupType _mypst;
    private string _myName = "player_";
    
    /// <summary>
    /// Server-to-client id and corner mapping, built in SetPlayerIDMapping on begin-game or
    /// reloaded from storage when resuming.
    /// </summary>
    private PlayerIDMapping _PlayerIDMapping;
    /// <summary>
    /// Stays -1 until a profile's MMID matches _MMID; the corner loop then measures every other
    /// seat relative to it.
    /// </summary>
    private int myServerPlayerID = -1;

    /// <summary>
    /// Android runtime permission checked on reconnect to decide whether audio chat is enabled.
    /// </summary>
    public const string ANDROID_AUDIOCHAT_PERMISSION = "android.permission.RECORD_AUDIO";

    //Player Profile
    string imgUrl = string.Empty;
    /// <summary>
    /// Client id of the player the server marked as taking the first turn, set in the corner loop
    /// of SetPlayerIDMapping.
    /// </summary>
    private int _firstTurnPlayerID;
    /// <summary>
    /// Corner ids handed to the delegate when the game starts. The local player's corner 0 comes
    /// first, followed by the others in server-id order.
    /// </summary>
    private List<int> activeCorners;

    /// <summary>
    /// Reflects the last non-local profile seen in SetPlayerIDMapping and chooses which analytics
    /// event fires in OnBeginGame.
    /// </summary>
    private bool isBotPlayer;
    private MMAadharClient _MMAadharClient;
    /// <summary>
    /// Filled asynchronously by the identity client's callback in CreateGame. BeginGame sends it,
    /// and SetPlayerIDMapping compares against it to find the local player, so it must be loaded
    /// before those run.
    /// </summary>
    private string _MMID;
    /// <summary>
    /// Not assigned in this class, so it holds 0, which matches the client id that the corner
    /// mapping gives the local player.
    /// </summary>
    private int _myPlayerID;
    /// <summary>
    /// Handle to the pending delayed scene launch; it is disposed before a new timer is scheduled,
    /// so only one launch stays pending.
    /// </summary>
    private IDisposable _GameSceneLaunchDelayDisposable = Disposable.Empty;
    /// <summary>
    /// MMIDs of all profiles in server order, appended in SetPlayerIDMapping and passed to the
    /// audio chat start.
    /// </summary>
    private List<string> _ALLMMID = new List<string>();


    /// <summary>
    /// Called after the game starts and from each turn-related callback, so the countdown restarts
    /// whenever the turn or move state changes.
    /// </summary>
    private void ResetRollStartTime()
    {
        _diceRollStartTime = DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }

    /// <summary>
    /// Must run before any outgoing call, because it creates _Dispatcher. Each subscription routes
    /// one server message type to its handler.
    /// </summary>
    private void RegisterHandlers()
    {
        _Dispatcher = _DispatcherFactory.Create();

        _Dispatcher.AddGameMessageSubscriber(C.TYPE_BEGIN_GAME, OnBeginGame);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ADDED_PARTICIPANT,OnAddedParticipant);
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
        _Dispatcher.AddGameMessageSubscriber (C.TYPE_PLAYER_BOT_STATUS, PlayerBotStatusReceived);
    }

    /// <summary>
    /// Handles the server's begin-game message, which carries the player profiles.
    /// SetPlayerIDMapping must run first, because it fills the mapping, names, images and
    /// first-turn id that the launch action reads.
    /// </summary>
    private void OnBeginGame(Dictionary<string, object> payload) {
        
        PlayerIDMapping playerIDMapping = SetPlayerIDMapping (payload);

        // Publishes the mapping as the shared instance before anything else reads it.
        PlayerIDMapping.SetInstance (playerIDMapping);
        // Resets the per-session flags and move counters that PlayerMoveStatusReceived later
        // updates.
        PersistentDB.getInstance().Set<bool> (ConfigSettings.FIRST_DICE_ROLL_IN_SESSION, false, true, "DEFAULT");
        PersistentDB.getInstance().Set<int> ("human_moves_count", 0, true, "DEFAULT");
        PersistentDB.getInstance().Set<int> ("autoplay_moves_count", 0, true, "DEFAULT");
        
        
        // Deferred launch: starts the board, sets profiles, persists the last choices, applies the
        // bet, starts audio chat and the first turn, then calls the BeginGame callback. _onBegin
        // is null if BeginGame was never called.
        Action onImageFetchAction = () => {
            SetupOnlineGame (_mypst);
            _Delegate.SetPlayerProfiles (ImageUrl, ImageURlSequence, PlayersName);
            
            //push persist data
            PersistentDB.getInstance().Set (C.Persistence.KEY_MY_LAST_CHOICE, LPStore.State.Choice.CurrentChoice.ToString (), true, "DEFAULT");
            PersistentDB.getInstance().Set (C.Persistence.KEY_MY_LAST_PLAYER_CHOICE, LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString (), true, "DEFAULT");
            PersistentDB.getInstance().Set (C.Persistence.KEY_MY_LAST_MODE, LPStore.State.Mode.CurrentMode.ToString (), true, "DEFAULT");
            PersistentDB.getInstance().Set (C.Persistence.KEY_LAST_SESSION_TS, Utilities.LocalCurrentEpochInSeconds (), true, "DEFAULT");
            
            MiviVo.Debug ("Bet amount deducted from wallet " + LPStore.State.BetState.betAmount);
            // Passes the bet amount to the wallet manager; the log line above labels this as the
            // bet being deducted.
            PersistentWalletManager.getInstance().UpdateWallet (WalletManager.currencyType, LPStore.State.BetState.betAmount);
            
            // post analytics event game start.
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);
            
            // True when at least one other entry in the identity map is not flagged, which decides
            // how audio chat is set up.
            bool otherPlayerFlag = IsAnyOtherRealPlayer (playerIDMapping);
            
            var agoraSessionId = PersistentDB.getInstance().Get(C.Persistence.KEY_SESSION_ID, string.Empty, true, "DEFAULT");
            
            // A fresh match stores the current session id under the audio-session key before
            // starting chat, while a rematch uses the rematch variant and leaves the key
            // unchanged.
            if (!LPStore.State.rematchState.isRematch) {
                PersistentDB.getInstance().Set (C.Persistence.AGORA_SESSION_KEY, agoraSessionId, true, "DEFAULT");
                _Delegate.StartAudioChat(_ALLMMID, playerIDMapping, null, otherPlayerFlag);
            } else {
                _Delegate.StartAudioChatForRematch (_ALLMMID, playerIDMapping, null, otherPlayerFlag);
            }

            // The local player gets a zero manual delay and always has auto move enabled. Other
            // players use the configured manual delay and auto-move setting.
            if (_firstTurnPlayerID == _myPlayerID) {
            	_Delegate.StartFirstPlayerTurn (_firstTurnPlayerID,true, C.GamePlay._TIMER_TOTAL_TIME, 0f, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }else{
				_Delegate.StartFirstPlayerTurn (_firstTurnPlayerID,false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            	
            }
            
            _onBegin();

            // Restarts the countdown once the first turn has been handed to the delegate.
            this.ResetRollStartTime();
        };

        // Shows the matchmaking result, or the rematch-found screen for a rematch. It then
        // schedules the launch action after a fixed delay, so the found screen is visible before
        // the board loads.
        Action matchMakingDoneOrWaitForOpponentAction = () => {
            MatchMakingOnlineModeActions.DispatchMatchMakingInfo(true, null);
            if (!LPState.rematchState.isRematch) {
                LoadingScreenOnlineModeActions.DispatchMatchMakingDone();
            }
            else {
                RematchActionDispatcher.ShowRematchFound();
            }

            LudoLogger.LogCustomMessages("MatchMaking:GameService image fetch completed");
            // Cancels any earlier pending launch, so a repeated begin-game message does not start
            // the game twice.
            _GameSceneLaunchDelayDisposable.Dispose();
            _GameSceneLaunchDelayDisposable = Observable.Timer(TimeSpan.FromSeconds(FacebookLoginHandler.POST_MATCHMAKING_LOAD_DELAY))
                .Do(_ =>
                    {
                        onImageFetchAction();
                    })
                .Subscribe();
        };
        
        //Sharable handler.
        if (LPState.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER) {
            // Only the human-opponent case logs the extra analytics event. Every branch then runs
            // the same matchmaking action.
            if (!isBotPlayer) {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START_WITH_HUMAN);
                if (LPState.rematchState.isRematch) {
                    matchMakingDoneOrWaitForOpponentAction();
                }
                else {
                    matchMakingDoneOrWaitForOpponentAction();
                }
            }
            else {
                if (LPState.rematchState.isRematch) {
                    matchMakingDoneOrWaitForOpponentAction();
                }
                else {
                    matchMakingDoneOrWaitForOpponentAction();
                }
            }
        }
        else {
            // Modes other than online multiplayer skip the matchmaking screen and launch at once.
            onImageFetchAction();
        }
    }

    /// <summary>
    /// Tracks which opponent slots have already been announced, keyed by the running slot number,
    /// so repeated participant messages do not announce a slot twice. CreateGame recreates it, so
    /// it is null before that call.
    /// </summary>
    Dictionary<int,bool> _handledUsersForMatchMakingMap;
    /// <summary>
    /// Announces each participant other than the local user to the matchmaking screen. Slots are
    /// numbered 1, 2, 3 in the payload's order, counting only non-local entries; a bot's name is
    /// replaced by the name from its bot profile.
    /// </summary>
    private void OnAddedParticipant(Dictionary<string,object> payload)
    {
        Debug.Log("OnAddedParticipant::" + Json.Encode(payload));
        Dictionary<string,object> participantInfo=payload["participant_info"] as Dictionary<string,object>;
        int num=1;
        foreach(var key in participantInfo)
        {
            var userDic=(key.Value as Dictionary<string,object>);
            
            var participantId=Convert.ToInt32(key.Key);
            var name=Convert.ToString(userDic["player_name"]);
            var mmid=Convert.ToString(userDic["mm_id"]);
            
            bool isBot = Convert.ToBoolean (userDic [C.KEY_IS_BOT]);
            if(isBot)
            {
                int profileId = Convert.ToInt32 (userDic ["id"]);
                BotProfile botProfile = BotProfileHandler.GetInstance ().GetBotForProfileId (profileId);
                name = BotProfileHandler.GetInstance ().GetNameForBotProfile (botProfile);
            }
            
            // The local user is recognised by comparing with the stored MMID and is neither
            // numbered nor announced.
            if(mmid!=PersistentDB.getInstance().GetMMId())
            {
                if(!_handledUsersForMatchMakingMap.ContainsKey(num))
                {
                    _handledUsersForMatchMakingMap.Add(num,true);
                    DispatchOnlineParticipantFound(num,name);
                }
                ++num;
            }
        }

    }
    private void DispatchOnlineParticipantFound(int id,string name)
    {
        // Staggers the announcements by slot: slot 1 appears after 0.1 s and slot 3 after 0.3 s.
        Observable.Timer(TimeSpan.FromSeconds(id*(0.1)))
            .Do(_ =>
                {
                    MatchMakingOnlineModeActions.DispatchOnlineParticipantFound (id, name);
                }
            ).Subscribe();
    }
    /// <summary>
    /// Rebuilds a running match after reconnecting. It restores names, images and order from the
    /// comma-joined strings saved at begin-game, restarts the board, applies the server's game
    /// state through the delegate, restores bot flags and per-player statuses, restarts audio chat
    /// and finally applies the turn info from the same payload.
    /// </summary>
    private void OnReconnect(Dictionary<string, object> payload)
    {
        #region imageURls
        ImageUrl = GetListfromString(PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, string.Empty, true, "DEFAULT"));

        List<string> sequenceID= GetListfromString(PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, string.Empty, true, "DEFAULT"));

        // int.Parse throws if any saved sequence entry is not a number.
        ImageURlSequence = sequenceID.Select(int.Parse).ToList();

        PlayersName = GetListfromString(PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_NAME, string.Empty, true, "DEFAULT"));
        #endregion

        SetupOnlineGame(_mypst);
        _Delegate.SetPlayerProfiles (ImageUrl, ImageURlSequence, PlayersName);

        Dictionary<string, object> gameState = payload["game_state"] as Dictionary<string, object>;
        // Loads the mapping saved by SetMapping at begin-game instead of rebuilding it from
        // profiles.
        PlayerIDMapping playerIDMapping=new PlayerIDMapping();
        playerIDMapping.GetMapping();
        PlayerIDMapping.SetInstance(playerIDMapping);
        _Delegate.RestoreGameState(gameState, playerIDMapping);

        List<string> playerSequenceIDs=new List<string>();
        // creating list of server player ids sequences
        var mapping = playerIDMapping.GetClientToServerMapping ();
        // Collects server ids in the mapping's order for audio chat, and marks as bot in analytics
        // every client slot whose server id reports a true identity flag.
        foreach (var entry in mapping) {
            playerSequenceIDs.Add(entry.Value.ToString());
            var serverplayerID = entry.Value;
            if(playerIDMapping.GetPlayerIdentity(serverplayerID)){
                AnalyticsState.getInstance()._playerState[entry.Key].MarkBot();
            }
        }

        var playersStatus = new Dictionary<int, int>();
        foreach(var key in gameState)
        {
            // Keys that contain the status key carry a player's status. The server id is the
            // second '_'-separated part of the key, so a key whose second part is 2 stores its
            // status under server id 2.
            if(key.Key.ToString().Contains(C.KEY_PLAYER_STATUS))
            {
                var status = Convert.ToInt32 (key.Value);
                var serverPlayerID = Convert.ToInt32(key.Key.Split('_')[1].ToString());
                playersStatus[serverPlayerID] = status;
            }
        }

		if(CommonUtilities.CheckPermission (ANDROID_AUDIOCHAT_PERMISSION)){
			AudioChatPermissionActions.DispatchEnableAction ();
		} else {
			AudioChatPermissionActions.DispatchDisabledAction ();
		}

        // On reconnect, audio chat gets server ids as strings instead of MMIDs, gets the collected
        // statuses, and always gets true for the other-real-player flag.
        _Delegate.StartAudioChat(playerSequenceIDs, playerIDMapping, playersStatus, true);
        
        // The reconnect payload is also treated as a turn switch, which resumes turn handling and
        // resets the countdown.
        SwitchPlayerTurn(payload);
    }
    
    /// <summary>
    /// Reverses the trailing-comma format written in SetPlayerIDMapping: "a,b," splits into a, b
    /// and an empty entry, and the last entry is dropped. An empty string gives an empty list, and
    /// a string without a trailing comma loses its last real item.
    /// </summary>
    private List<string> GetListfromString(string ComaSeperatedString)
    {
        List<string> imageurls = ComaSeperatedString.Split(',').ToList();

        imageurls.RemoveAt(imageurls.Count - 1);
        return imageurls;
    }
    
    /// <summary>
    /// Updates analytics when a player is taken over by a bot (player left) or taken back by a
    /// human (replace player). The opponent state changes only when the affected client id is not
    /// the local player, and other event values are ignored.
    /// </summary>
    private void PlayerBotStatusReceived(Dictionary<string,object> payload)
    {

        Dictionary<string,object> gameState = payload;

        var serverplayerid = Convert.ToInt32(gameState[C.KEY_PLAYER_ID]);
        // Server ids are translated to client ids because analytics player state is indexed by
        // client id.
        var playerid = _PlayerIDMapping.GetClientFromServerPlayerID (serverplayerid);

        string messageEvent = gameState[C.KEY_MESSAGE_EVENT] as string;

        if (messageEvent == WebsocketMessageDispatcher.MessageConstant.TYPE.PLAYER_LEFT) {
            AnalyticsState.getInstance()._playerState[playerid].MarkBot();
            if (playerid != _myPlayerID) {
                AnalyticsState.getInstance()._OpponentState = C.BOT_STATE;
            }
        } else if (messageEvent == WebsocketMessageDispatcher.MessageConstant.TYPE.REPLACE_PLAYER) {
            AnalyticsState.getInstance()._playerState[playerid].MarkNonBot();
            if (playerid != _myPlayerID) {
                AnalyticsState.getInstance()._OpponentState = C.HUMAN_STATE;
            }
        }
        return;
    }
    
    /// <summary>
    /// Reads per-player move statistics keyed by server id. Opponents overwrite the single set of
    /// opponent fields, so with several opponents the last one in iteration order remains.
    /// </summary>
    private void PlayerMoveStatusReceived(Dictionary<string,object> payload)
    {

        Dictionary<string,object> gameState = payload [C.KEY_PLAYER_GAME_MOVE_STATE] as Dictionary<string, object>;

        foreach(var key in gameState)
        {
            var serverplayerid = Convert.ToInt32(key.Key);
            var playerid = _PlayerIDMapping.GetClientFromServerPlayerID (serverplayerid);
            if (playerid != _myPlayerID) {
                Dictionary<string, object> playerStateData = key.Value as Dictionary<string, object>;
                string currentMoveState = playerStateData[C.KEY_CURRENT_PLAYER_MOVE_STATE] as string;
                int botMoveCount = Convert.ToInt32(playerStateData[C.KEY_BOT_MOVES_COUNT]);
                int humanMoveCount = Convert.ToInt32(playerStateData[C.KEY_HUMAN_MOVES_COUNT]);

                MiviVo.Info("OPPONENT MOVE STATE "+ currentMoveState);
                MiviVo.Info("OPPONENT BOT MOVES "+ botMoveCount);
                MiviVo.Info("OPPONENT HUMAN MOVES "+ humanMoveCount);

                AnalyticsState.getInstance()._OpponentState = currentMoveState;
                AnalyticsState.getInstance()._OpponentBotMoves = botMoveCount;
                AnalyticsState.getInstance()._OpponentHumanMoves = humanMoveCount; 
            } else {
                Dictionary<string, object> playerStateData = key.Value as Dictionary<string, object>;
                int botMoveCount = Convert.ToInt32(playerStateData[C.KEY_BOT_MOVES_COUNT]);
                int humanMoveCount = Convert.ToInt32(playerStateData[C.KEY_HUMAN_MOVES_COUNT]);

                MiviVo.Info("SELF BOT MOVES "+ botMoveCount);
                MiviVo.Info("SELF HUMAN MOVES "+ humanMoveCount);

                AnalyticsState.getInstance()._SelfBotMoves = botMoveCount;
                AnalyticsState.getInstance()._SelfHumanMoves = humanMoveCount;
                // The human move count is persisted for the local player, while the autoplay count
                // grows by one for each status message received while autoplay is on, rather than
                // taking a server value.
                PersistentDB.getInstance().Set<int> ("human_moves_count", humanMoveCount, true, "DEFAULT");
                if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn) {
                    int previous_AutoPlay_MoveCount = PersistentDB.getInstance().Get<int> ("autoplay_moves_count", 0, true, "DEFAULT");
                    PersistentDB.getInstance().Set<int> ("autoplay_moves_count", previous_AutoPlay_MoveCount+1, true, "DEFAULT");
                }
            }
        }

        return;
    }
    
    /// <summary>
    /// Handles a game that already ended while disconnected: leaves for the choice screen, clears
    /// saved session data, turns off reconnect and loading flags, hides the disconnection display
    /// and cleans up the websocket.
    /// </summary>
    private void OnReconnectGameWonResult(Dictionary<string, object> payload)
    {
        Router.NavigateTo("./new-choice-selection", new Dictionary<string, object>());
        PersistenceManagement.ClearLastSessionData();
        GameNetworkActions.DispatchAutoReconnectAction(false);
        GameNetworkActions.DispatchGameLoadingAction(false);
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        RematchActionDispatcher.WsCleanup(true);
    }

    private void RollDiceForResult(Dictionary<string, object> payload)
    {
        ShortLudoOnlineGameServiceUtils.RollDiceForResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }
    
    private void SwitchPlayerTurn(Dictionary<string, object> payload)
    {
        ShortLudoOnlineGameServiceUtils.SwitchPlayerTurn(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () =>
        {
            this.ResetRollStartTime();
        });
    }

    /// <summary>
    /// Passes the seconds left in the current turn, measured from the last countdown reset, along
    /// with the move request.
    /// </summary>
    private void SetCurrentMoves(Dictionary<string, object> payload)
    {
        ShortLudoOnlineGameServiceUtils.SetCurrentMoves(payload, _myPlayerID, GetTimeLeft(), _PlayerIDMapping, _Delegate);
    }

    private void UnlockPeg(Dictionary<string, object> payload)
    {
        ShortLudoOnlineGameServiceUtils.UnlockPeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () =>
        {
            this.ResetRollStartTime();
        });
    }

    private void MovePeg(Dictionary<string, object> payload)
    {
        ShortLudoOnlineGameServiceUtils.MovePeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () =>
        {
            this.ResetRollStartTime();
        });
    }

    private void ApplyBotMove(Dictionary<string, object> payload)
    {
        ShortLudoOnlineGameServiceUtils.ApplyBotMove(payload, _PlayerIDMapping, _Delegate);
    }

    //Player Profile Section
    private List<string> ImageUrl = new List<string>();
    /// <summary>
    /// Server ids parallel to ImageUrl and PlayersName, so index k of all three lists describes the
    /// same player.
    /// </summary>
    private List<int> ImageURlSequence = new List<int>();
    private List<string> PlayersName = new List<string>();

    /// <summary>
    /// The dispatcher is passed along as well, so the helper can act on the connection when the
    /// game ends.
    /// </summary>
    private void GameWon(Dictionary<string, object> payload)
    {
        ShortLudoOnlineGameServiceUtils.GameWon(payload, _PlayerIDMapping, _Delegate, _Dispatcher);
    }

    private void OnReceivedEmoji(Dictionary<string,object> payload)
    {
        ShortLudoOnlineGameServiceUtils.OnReceivedEmoji(payload, _PlayerIDMapping, _Delegate);
    }

    private void OnReceivedAudioStatus(Dictionary<string,object> payload)
    {
        ShortLudoOnlineGameServiceUtils.OnReceivedAudioStatus(payload, _PlayerIDMapping, _Delegate);
        Debug.LogError("--------------callback for audio chat received------------");
    }

    private void OnSessionTimedOut(Dictionary<string,object> payload)
    {
		ShortLudoOnlineGameServiceUtils.OnSessionTimedOut(payload, _Delegate);
    }

    public void SetDelegate(IShortLudoGameServiceDelegate d)
    {
        _Delegate = d;
    }

    /// <summary>
    /// Needs activeCorners to be set, which happens in SetPlayerIDMapping or the resume branch of
    /// CreateGame; otherwise ToArray throws on null.
    /// </summary>
    private void SetupOnlineGame(PlayerSetupType pst)
    {
        _Delegate.StartGame(pst, GetPlayerProfiles(), activeCorners.ToArray(), ImageUrl, ImageURlSequence, PlayersName);
    }
    
    public void ReplacePlayer()
    {
        _Dispatcher.ReplacePlayer ();
    }

    /// <summary>
    /// Resets matchmaking tracking and registers fresh handlers, then either resumes a stored match
    /// or requests a new one. onCreate is invoked only on the matchmaking paths; the resume path
    /// only asks the server to replace the player.
    /// </summary>
    public void CreateGame(PlayerSetupType pst, Action<bool,string> onCreate, string roomCode = "",bool fromFile=false)
    {
        _MMAadharClient = MMAadharClient.getInstance (UniversalStaticConfiguration.getInstance ());
        // Sets _MMID when the identity client reports that its credentials are loaded, which may
        // be after this method returns.
        _MMAadharClient.PostMMIDAndSecretLoaded ((string mmid, string secret) => {
            _MMID = mmid;
        });

        _mypst = pst;

        _handledUsersForMatchMakingMap = new Dictionary<int, bool>();
        RegisterHandlers();
        
        // Connect to the game service
        if (LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume) {
            // Resume path: loads the saved mapping and the corners that SetPlayerIDMapping
            // persisted as a JSON array, then asks the server to put this client back into its
            // seat.
            _PlayerIDMapping=new PlayerIDMapping();
            _PlayerIDMapping.GetMapping();
            activeCorners =new List<int>();
            string cornersString = PersistentDB.getInstance().Get<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, string.Empty, true, "DEFAULT");
            List<object> cornersList = Json.Decode (cornersString) as List<object>;

            foreach (var corner in cornersList) {
                activeCorners.Add(Convert.ToInt32(corner));
            }
            ReplacePlayer();
        }
        else {
            // Short mode always matchmakes. Another mode uses a room match with the stored session
            // id when rematching, and plain matchmaking otherwise.
            if(LPState.Mode.CurrentMode==ModesState.Modes.SHORT)
            {
                _Dispatcher.FindMatch (GameMode.SHORT_LUDO_v1, pst, (bool didCreate, string reasonForFailure) => {
                    if (didCreate)
                    {
                        onCreate.Invoke(true, string.Empty);
                    }
                    else
                    {
                        onCreate.Invoke(false, reasonForFailure);
                    }
                }, (string disconnectionError) => {
                    // A disconnection reported by matchmaking is only logged here.
                    Debug.LogError ("ShortLudoOnlineGameService disconnected from server!");
                });
            }
            else//rematch
            {
                if (LPStore.State.rematchState.isRematch) {
                    var agoraSessionId = PersistentDB.getInstance().Get(C.Persistence.KEY_SESSION_ID, string.Empty, true, "DEFAULT");
                    _Dispatcher.FindRoomMatch(GameMode.SHORT_LUDO_v1, pst, agoraSessionId,(bool didCreate, string reasonForFailure) => {
                        if (didCreate)
                        {
                            onCreate.Invoke(true, string.Empty);
                        }
                        else
                        {
                            onCreate.Invoke(false, reasonForFailure);
                        }
                    }, (string disconnectionError) => {
                        Debug.LogError ("ShortLudoOnlineGameService disconnected from server!");
                    });
                }
                else {
                    _Dispatcher.FindMatch (GameMode.SHORT_LUDO_v1, pst, (bool didCreate, string reasonForFailure) => {
                        if (didCreate)
                        {
                            onCreate.Invoke(true, string.Empty);
                        }
                        else
                        {
                            onCreate.Invoke(false, reasonForFailure);
                        }
                    }, (string disconnectionError) => {
                        Debug.LogError ("ShortLudoOnlineGameService disconnected from server!");
                    });
                }
                
            }
        }
        // Clears the last-reconnection flag on every path.
        GameNetworkActions.DispatchLastReconnectionAction (false);
    }

    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool,string> onCreate)
    {
        LudoLogger.ImplementationMissingException("ShortLudoOnlineGameService", "CreateGameFromFile");
    }

    Action _onBegin;

    /// <summary>
    /// Stores the launch callback used later by OnBeginGame and sends the ready message that leads
    /// the server to reply with begin-game. _MMID and _Dispatcher must already be set by
    /// CreateGame.
    /// </summary>
    public void BeginGame(Action onBegin)
    {
        _onBegin = onBegin;
        Dictionary<string,object> beginPayload = new Dictionary<string, object>();
        PersistentDB.getInstance().Set<string>("last_player_setup",LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString(), true, "DEFAULT");

        //Check if First Time MatchMaking flow has been completed
        var isMatchMakingCompleted = PersistentDB.getInstance().Get<bool> (ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, false, true, "DEFAULT");
        //Analytics for NewPlayers
        string playerType;
        // Users who have not completed the first matchmaking flow are reported as new players.
        if (!isMatchMakingCompleted) {
            playerType = "new_player";
        } else {
            playerType = "normal_player";
         }
        beginPayload.Add (WebsocketMessageDispatcher.MessageConstant.PAYLOAD_KEY.MATCH_PLAYER_TYPE_KEY, playerType);

        beginPayload.Add(C.KEY_MMID, _MMID);
        beginPayload.Add(C.KEY_PLAYER_NAME, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name );
        beginPayload.Add(C.KEY_PST, _mypst.ToString());
        beginPayload.Add (C.BET_AMOUNT, LPStore.State.BetState.betAmount);
        beginPayload.Add (C.BET_CURRENCY_TYPE, WalletManager.currencyType);
        beginPayload.Add (C.REWARD_RATIO, WalletManager.getInstance ().GetRewardRatio (LPStore.State.PlayerSetupType.CurrentPlayerSetupType, LPStore.State.Mode.CurrentMode));
        // Sends the login user id under the image key; SetPlayerIDMapping later turns such an id
        // into a profile-picture address.
        beginPayload.Add (C.KEY_IMAGE_URL, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId);

        _Dispatcher.SendGamePayload(C.TYPE_READY, beginPayload);
    }

    public void CloseConnection ()
    {
        // Without a dispatcher there is nothing to close, so the null case is only logged.
        if (_Dispatcher != null) {
            _Dispatcher.CloseConnection ();
        } else {
            LudoLogger.LogNullException("WebsocketMessageDispatcher","CloseConnection","_Dispatcher");
        }
    }

    public void StartPrivateGame()
    {
        MiviVo.Error("method doesnot exist");
        LudoLogger.ImplementationMissingException("ShortLudoOnlineGameService", "StartPrivateGame");
    }

    public void RestoreLoadedGame(string restoreFilePath)
    {
        LudoLogger.ImplementationMissingException("ShortLudoOnlineGameService", "RestoreLoadedGame");
    }

    /// <summary>
    /// Outgoing requests pass the local and mapped ids so the helper can translate client ids to
    /// server ids before sending.
    /// </summary>
    public void RequestDiceRoll(int playerID)
    {
        ShortLudoOnlineGameServiceUtils.RequestDiceRoll(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }
    
    public void GetCurrentMoves(int playerID)
    {
        ShortLudoOnlineGameServiceUtils.GetCurrentMoves(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }
    
    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        ShortLudoOnlineGameServiceUtils.ApplyMove(playerID, pegNumber, move, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }
    
    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        ShortLudoOnlineGameServiceUtils.GetBotSelectedMove(playerID, moves, _PlayerIDMapping, _Dispatcher);
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        ShortLudoOnlineGameServiceUtils.SendEmoji(playerID, emoji, _PlayerIDMapping, _Dispatcher);
    }
    
    public void SendAudioStatus(int playerID, CallStatus status)
    {
        ShortLudoOnlineGameServiceUtils.SendAudioStatus(playerID, status, _PlayerIDMapping, _Dispatcher);
    }
    
    #region SHORT_SERVER_LUDO_CLIENT_MAPPING

    /// <summary>
    /// Builds all per-match player data from the begin-game profiles: bot flags, names, images,
    /// MMIDs, the local server id, opponent analytics flags and the corner mapping. Results are
    /// kept in fields and persisted, so a reconnect can rebuild the same view.
    /// </summary>
    private PlayerIDMapping SetPlayerIDMapping(Dictionary<string,object> playerProfiles){
        string imageUrl = string.Empty;
        string playerSeqId = string.Empty;
        string playerName = string.Empty;

        // Analytics gameplay data is reset before the bot flags are marked below.
        AnalyticsState.getInstance ().ResetGameplayData ();
        _PlayerIDMapping=new PlayerIDMapping();
        List<bool> isBotList=new List<bool>();
        AnalyticsState.getInstance ()._isSmartBot = Convert.ToBoolean (playerProfiles [C.KEY_IS_SMART_BOT]);
        AnalyticsState.getInstance ()._isDiceBias = Convert.ToBoolean (playerProfiles [C.KEY_IS_DICE_BIAS]);

        var pProfiles = playerProfiles[C.KEY_PLAYER_PROFILES] as List<object>;
        // Number of seats on the board, used to wrap negative seat offsets into corner ids.
        var myCorner = 4;
        var playerCount = pProfiles.Count;
        Dictionary<int,object> playerMap = new Dictionary<int, object>();

        bool isOpponentBot = false;

        foreach(var tup in pProfiles)
        {
            var kvpTup = tup as Dictionary<string,object>;

            var serverPlayerId = Convert.ToInt32 (kvpTup [C.KEY_SERVER_PLAYER_ID]);

            _ALLMMID.Add(Convert.ToString(kvpTup[C.KEY_MMID]));
            bool isBot =Convert.ToBoolean(kvpTup[C.KEY_IS_BOT]);
            if (isBot) {
                isOpponentBot = true;
            }

            string img = string.Empty;
            // A human's image value is an id turned into a 128-pixel picture address, with an
            // empty entry when it is missing. A bot's image value is instead read as its bot
            // profile id, which supplies name, picture and MMID.
            if (!isBot) {
                PlayersName.Add (Convert.ToString (kvpTup [C.KEY_PLAYER_NAME]));
                if (kvpTup.ContainsKey (C.KEY_IMAGE_URL) && !string.IsNullOrEmpty(Convert.ToString(kvpTup[C.KEY_IMAGE_URL])))
                {
                    var baseImageURL = "https://graph.facebook.com/v2.6/";
                    var imgName = Convert.ToString (kvpTup [C.KEY_IMAGE_URL]) + "/picture?height=128&width=128";
                    img = baseImageURL + imgName;
                    ImageUrl.Add(img);
                }
                else {
                    ImageUrl.Add (string.Empty);	
                }
                ImageURlSequence.Add (serverPlayerId);

                _PlayerIDMapping.SetServerToMMID(serverPlayerId, kvpTup[C.KEY_MMID].ToString());
                _PlayerIDMapping.SetImageUrlForServerId(serverPlayerId,img);
            } else {
                var imageUrlId = Convert.ToInt32(kvpTup[C.KEY_IMAGE_URL]);
                BotProfile botProfile = BotProfileHandler.GetInstance ().GetBotForProfileId (imageUrlId);
                var botName = BotProfileHandler.GetInstance ().GetNameForBotProfile (botProfile);
                var botImage = BotProfileHandler.GetInstance ().GetPicNameForBotProfile (botProfile);
                var botMMID = BotProfileHandler.GetInstance ().GetMMIDForBotProfile (botProfile);
                PlayersName.Add (botName);
                ImageUrl.Add(botImage);
                _PlayerIDMapping.SetImageUrlForServerId(serverPlayerId,botImage);
                ImageURlSequence.Add (serverPlayerId);
                _PlayerIDMapping.SetServerToMMID(serverPlayerId, botMMID);
                img = botImage;
            }
            isBotList.Add (isBot);
            _PlayerIDMapping.SetPlayerInBotList (serverPlayerId, isBot);
            // Profiles are keyed by server id; the corner loop reads keys 0 to count-1, so server
            // ids must be exactly that range.
            playerMap [serverPlayerId] = tup;

            // The profile whose MMID equals the stored one is the local player and is mapped to
            // client id _myPlayerID.
            if(kvpTup[C.KEY_MMID].ToString().Equals(_MMID))
            {
                _PlayerIDMapping.SetClientToServerPlayerId(_myPlayerID, serverPlayerId);
                myServerPlayerID = serverPlayerId;
                Debug.Log ("my server id:" + myServerPlayerID);
            }
            else {
                var matchPlayerType = kvpTup [C.KEY_MATCH_PLAYER_TYPE] as string;
                if ( matchPlayerType == AnalyticsConstant.Values.REP_PLAYER) {
                     AnalyticsState.getInstance()._IsOpponentRep = true;
                     AnalyticsState.getInstance()._RepOpponentMMID = kvpTup[C.KEY_MMID].ToString();
                }
                
            }

            //UI Section
            if (!isBot)
            {
                // Because the local player is matched earlier in the same iteration, the local
                // player never sets these fields; the last other profile in the list decides them.
                if (serverPlayerId != myServerPlayerID) {
                    imgUrl = img;
                    isBotPlayer = false;
                }
            } else
            {
                if (serverPlayerId != myServerPlayerID) {
                    imgUrl = img;
                    isBotPlayer = true;
                }
            }
        }

        // Persistent counters for bot games and total online games each go up by one per
        // begin-game.
        if (isOpponentBot) {
            var no_of_bot_games = PersistentDB.getInstance().Get<int> ("total_bot_games", 0, true, "DEFAULT");
            no_of_bot_games++;
            PersistentDB.getInstance().Set<int> ("total_bot_games", no_of_bot_games,true,"DEFAULT");
        }
        var totalOnlineGames = PersistentDB.getInstance().Get<int> (AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, 0, true, "DEFAULT");
        totalOnlineGames ++;
        PersistentDB.getInstance().Set<int> (AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, totalOnlineGames, true, "DEFAULT");

        #region imageURl
            //////////////parsing imageURl////////
            
            foreach (var text in ImageUrl)
            {
                // Each item gets a trailing comma, the format GetListfromString expects when
                // reconnecting.
                imageUrl += text + ",";
            }
            foreach (var text in ImageURlSequence)
            {
                playerSeqId += text.ToString() + ",";
            }
            foreach (var text in PlayersName)
            {
                playerName += text + ",";
            }
            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, imageUrl, true, "DEFAULT");
            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, playerSeqId, true, "DEFAULT");
            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_NAME, playerName, true, "DEFAULT");
        #endregion
        

        //CORNER_MAPPING
        activeCorners = new List<int>();
        // Corner 0 is the local player's own corner.
        activeCorners.Add(0);
        // Rotates seats so the local player sits at corner and client id 0. With 4 players and
        // local server id 2, server 0 gives offset -2 → client 2, corner 2; server 1 → client 3,
        // corner 3; server 3 → client 1, corner 1; corners become [0,2,3,1].
        for(int i=0;i<playerMap.Count;i++)
        {
            var data = playerMap[i] as Dictionary<string,object>;
            var uncornersPlayerID = i-myServerPlayerID;
            var offsetPlayerID = uncornersPlayerID;

            _PlayerIDMapping.SetCornerIdForServerID(myServerPlayerID, 0);

            if(i != myServerPlayerID)
            {
                if(uncornersPlayerID<0)
                {
                    offsetPlayerID=playerCount+uncornersPlayerID;
                    uncornersPlayerID=myCorner+uncornersPlayerID;
                }
                _PlayerIDMapping.SetCornerIdForServerID( i,uncornersPlayerID);
                _PlayerIDMapping.SetClientToServerPlayerId(offsetPlayerID, i);


                //Mark anlytics status initially
                if (isBotList [i]) {
                    AnalyticsState.getInstance()._playerState[offsetPlayerID].MarkBot();
                }

                // With two players the opponent's corner in the mapping is always 2, the seat
                // across the board. The corners list still receives the computed value.
                if(playerCount==2)
                {
					if(i!=myServerPlayerID)
					{
						_PlayerIDMapping.SetCornerIdForServerID(i,2);
					}
                    
                }
                activeCorners.Add(uncornersPlayerID);
            }
               
            // The local player's own iteration keeps offset 0, so a first turn marked on the local
            // profile gives client id 0.
            var isFirstTurn = Convert.ToBoolean (data [C.KEY_IS_FIRST_TURN]);
            if (isFirstTurn) {
                _firstTurnPlayerID = offsetPlayerID;
            }

            AnalyticsState.getInstance ()._totalPlayersCount = playerCount;
            // Trims the analytics score list to the player count; GetRange needs at least that
            // many existing entries.
            AnalyticsState.getInstance ()._scores = AnalyticsState.getInstance ()._scores.GetRange (0, playerCount);
        }

        PersistentDB.getInstance().Set<int> (C.Persistence.KEY_MY_SERVER_PLAYER_ID, myServerPlayerID, true, "DEFAULT");

        // Saves the mapping for PlayerIDMapping.GetMapping, which both reconnect and resume read
        // back.
        _PlayerIDMapping.SetMapping();
        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, Json.Encode (activeCorners), true, "DEFAULT");
        _PlayerIDMapping.ShowMapping();

        return _PlayerIDMapping;
    }
    #endregion

    /// <summary>
    /// Builds four profiles: slot 0 is the local player, and the others are networked players with
    /// randomly numbered names. Textures come from a fresh array, so each image is null.
    /// </summary>
    private PlayerProfile[] GetPlayerProfiles()
    {
        Texture2D[] profileImages = new Texture2D[4];
        PlayerProfile[] playerProfiles = new PlayerProfile[4];

        for (int i = 0; i < playerProfiles.Length; i++)
        {
            if (i == 0)
            {
                playerProfiles[i].name = "You";
                playerProfiles[i].isLocalPlayer = true;
                playerProfiles[i].isNetworkedPlayer = false;
            }
            else
            {
                playerProfiles[i].name = "Player: " + (UnityEngine.Random.Range(1234, 9876)).ToString();
                playerProfiles[i].isLocalPlayer = false;
                playerProfiles[i].isNetworkedPlayer = true;
            }
            playerProfiles[i].profileImage = profileImages[i];
            playerProfiles[i].countryCode = "IND";
            playerProfiles[i].isComputerPlayer = false;
            playerProfiles[i].lastDiceRoll = 0;
            playerProfiles[i].lastTurnDiceRolls = null;

        }
        return playerProfiles;
    }

    /// <summary>
    /// Seconds left in the current turn, clamped at zero. If the total were 10 and 4 s had passed
    /// since the last reset it returns 6, and after 12 s it returns 0.
    /// </summary>
    private float GetTimeLeft()
    {
        float timeLeft = C.GamePlay._TIMER_TOTAL_TIME - (float)(DateTime.Now - _diceRollStartTime).TotalSeconds;
        return timeLeft > 0 ? timeLeft : 0;
    }

    /// <summary>
    /// Counts entries flagged true in the identity map. It returns false when every entry except
    /// one is flagged, for example 4 entries with 3 flagged, and true otherwise.
    /// </summary>
    private bool IsAnyOtherRealPlayer (PlayerIDMapping playerIdMapping) {
        Dictionary<int, bool> playerIdentityMap = playerIdMapping.GetPlayerIdentityMap ();
        int botCounter=0;
        int totalPlayers = 0;
        foreach (var entry in playerIdentityMap) {
            totalPlayers++;
            if(entry.Value==true) {
                botCounter++;
            }
        }
        if (totalPlayers - 1 == botCounter)
            return false;
        else 
            return true;
    }


}
