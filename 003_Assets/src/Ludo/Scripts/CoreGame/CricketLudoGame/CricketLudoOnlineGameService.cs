/*
 * Runs the local client's side of an online cricket Ludo match. Incoming websocket game messages
 * become calls on an ICricketLudoGameServiceDelegate, and local actions become outgoing messages.
 * CreateGame must run first: it creates the dispatcher, registers one handler per message type,
 * and then finds a match, finds a rematch room, or asks the server to replace the player of a
 * resumed session. BeginGame sends the ready payload. The begin-game message then builds the
 * server-to-client player mapping, persists names, images and active corners, and starts the
 * board, audio chat and first turn. On reconnection those persisted values are read back, and a
 * shared roll start time supplies the remaining turn time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.JSON;
using UnityEngine;
using UniRx;
using Zenject;
using static LPUnidux;
using TeldaLio;
using TeldaLio.ModelGamePlay;
using UnityEngine.Purchasing;

/// <summary>
/// One instance serves one match. SetPlayerIDMapping appends to the lists of names, images and
/// MMIDs and does not clear them; they are created with the fields.
/// </summary>
public class CricketLudoOnlineGameService : ICricketLudoGameService
{
    /// <summary>
    /// Does nothing itself. The dispatcher factory and game state are filled by Zenject field
    /// injection, so the instance is only usable once the container has injected it.
    /// </summary>
    public CricketLudoOnlineGameService()
    {
    }

    /// <summary>
    /// Marks the start of the current turn window with the local clock. GetTimeLeft measures
    /// elapsed time from this value, so every handler that starts a new turn resets it.
    /// </summary>
    private void ResetRollStartTime()
    {
        _diceRollStartTime = System.DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }

    private void RegisterHandlers()
    {
        // Creates a new dispatcher on every call. It must run before FindMatch, FindRoomMatch,
        // ReplacePlayer or any outgoing message, because all of them use _Dispatcher.
        _Dispatcher = _DispatcherFactory.Create();
        // Each subscription ties one message type to one handler. The handler receives the decoded
        // payload as a string-keyed dictionary.
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_BEGIN_GAME, this.OnBeginGame);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ADDED_PARTICIPANT, this.OnAddedParticipant);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_DICE_RESULT, this.RollDiceForResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SWITCH_TURN, this.SwitchPlayerTurn);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SET_CURRENT, this.SetCurrentMoves);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_UNLOCK_PEG, this.UnlockPeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_MOVE_PEG, this.MovePeg);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_ROLL_FREE_HIT_RESULT, this.RollFreeHitResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON, this.GameWon);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_TIE, this.HandleGameTie);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_UPDATE_BALLS_LEFT, this.UpdateBallsLeft);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_APPLY_BOT_MOVE, this.ApplyBotMove);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_EMOJI, this.OnReceivedEmoji);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECEIVED_AUDIO_STATUS, this.OnReceivedAudioStatus);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_SESSION_TIMED_OUT, this.OnSessionTimedOut);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_FIRST_PLAYER_TURN, this.OnReceivingFirstPlayerTurn);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_RECONNECTION, this.OnReconnect);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_GAME_WON_RESULT, this.OnReconnectGameWonResult);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_PLAYER_MOVE_STATUS, this.PlayerMoveStatusReceived);
        _Dispatcher.AddGameMessageSubscriber(C.TYPE_PLAYER_BOT_STATUS, this.PlayerBotStatusReceived);
    }

    private void OnBeginGame(Dictionary<string, object> payload)
    {
        // The mapping is built first because the rest of this method reads what it fills in:
        // _ALLMMID, _firstTurnPlayerID, isBotPlayer and the image and name lists.
        var playerIDMapping = SetPlayerIDMapping(payload);
        PlayerIDMapping.SetInstance(playerIDMapping);

        // RESET all persistent variables here. Single point of resetting
        PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION, false, true, "DEFAULT");
        // These move counters restart at zero for each match. PlayerMoveStatusReceived overwrites
        // the human count and increments the autoplay count afterwards.
        PersistentDB.getInstance().Set<int>("human_moves_count", 0, true, "DEFAULT");
        PersistentDB.getInstance().Set<int>("autoplay_moves_count", 0, true, "DEFAULT");
        // END RESET


        Action onImageFetchAction = () =>
        {
            // Starts the board and the session. In online multiplayer this runs only after the
            // matchmaking screens and a delay; in other modes it runs at once.
            SetupOnlineGame(payload);
            _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);
            // Stores the current choice, player setup and mode as strings, plus the session start
            // time in epoch seconds, under their persistence keys.
            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_CHOICE, LPUnidux.LPStore.State.Choice.CurrentChoice.ToString(), true, "DEFAULT");
            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_PLAYER_CHOICE, LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString(), true, "DEFAULT");
            PersistentDB.getInstance().Set<string>(C.Persistence.KEY_MY_LAST_MODE, LPUnidux.LPStore.State.Mode.CurrentMode.ToString(), true, "DEFAULT");
            PersistentDB.getInstance().Set<long>(C.Persistence.KEY_LAST_SESSION_TS, Utilities.LocalCurrentEpochInSeconds(), true, "DEFAULT");

            MiviVo.Debug("Bet amount deducted from wallet " + LPUnidux.LPStore.State.BetState.betAmount);
            // Online
            PersistentWalletManager.getInstance().UpdateWallet(WalletManager.currencyType, LPUnidux.LPStore.State.BetState.betAmount);
            // Logs the game-start analytics event after the bet amount has been charged to the
            // wallet in the configured currency.
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);
            // Returns true when at least one player other than the local one is not a bot. The
            // result tells audio chat whether a human opponent is present.
            var isOpponentHuman = IsAnyOtherRealPlayer(playerIDMapping);
            var sessionId = PersistentDB.getInstance().Get<string>(C.Persistence.KEY_SESSION_ID, string.Empty, true, "DEFAULT");
            // Only a fresh match copies the current session id into the audio session key. A
            // rematch starts chat through the rematch-specific delegate call instead.
            if (LPStore.State.rematchState.isRematch == false)
            {
                PersistentDB.getInstance().Set<string>(C.Persistence.AGORA_SESSION_KEY, sessionId, true, "DEFAULT");
                _Delegate.StartAudioChat(_ALLMMID, playerIDMapping, null, isOpponentHuman);
            }
            else
            {
                _Delegate.StartAudioChatForRematch(_ALLMMID, playerIDMapping, null, isOpponentHuman);
            }


            // When the local player moves first, the turn starts with zero manual delay and
            // auto-move forced on. Otherwise the configured manual delay and auto-move setting are
            // used.
            if (_firstTurnPlayerID == _myPlayerID)
            {
                _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, true, C.GamePlay._TIMER_TOTAL_TIME, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.StartFirstPlayerTurn(_firstTurnPlayerID, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            
            // _onBegin starts as null and is set only by BeginGame. BeginGame must therefore have
            // run before this action fires, or the invoke throws.
            _onBegin.Invoke();
            // Starts the timer for the first turn, so the first SetCurrentMoves reports time left
            // measured from this moment.
            ResetRollStartTime();
        };

        // Updates the matchmaking UI, showing either a completed match or a found rematch, then
        // schedules the real game start.
        Action matchMakingAction = () =>
        {
            MatchMakingOnlineModeActions.DispatchMatchMakingInfo(true, null);
            if (LPUnidux.LPState.rematchState.isRematch == false)
            {
                LoadingScreenOnlineModeActions.DispatchMatchMakingDone();
            }
            else
            {
                RematchActionDispatcher.ShowRematchFound();
            }
            LudoLogger.LogCustomMessages("MatchMaking:GameService image fetch completed");

            // Disposing the previous timer cancels a launch that is still pending, so a repeated
            // begin message cannot start the game twice. The field starts as Disposable.Empty, so
            // the first dispose does nothing.
            _GameSceneLaunchDelayDisposable.Dispose();
            // Waits POST_MATCHMAKING_LOAD_DELAY seconds and then runs onImageFetchAction once.
            _GameSceneLaunchDelayDisposable = Observable
                .Timer(System.TimeSpan.FromSeconds(FacebookLoginHandler.POST_MATCHMAKING_LOAD_DELAY))
                .Do(_ => onImageFetchAction())
                .Subscribe();
        };

        // Only online multiplayer goes through the matchmaking UI. Every inner branch calls
        // matchMakingAction, so the bot flag only decides whether the GAME_START_WITH_HUMAN event
        // is logged.
        if (LPUnidux.LPState.Choice.CurrentChoice == ChoiceState.Choices.ONLINE_MULTIPLAYER)
        {
            // isBotPlayer comes from the last non-local profile that SetPlayerIDMapping read.
            if (isBotPlayer == false)
            {
                AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START_WITH_HUMAN);
                if (LPUnidux.LPState.rematchState.isRematch == true)
                {
                    matchMakingAction();
                }
                else
                {
                    matchMakingAction();
                }
            }
            else
            {
                if (LPUnidux.LPState.rematchState.isRematch == true)
                {
                    matchMakingAction();
                }
                else
                {
                    matchMakingAction();
                }
            }
        }
        else
        {
            onImageFetchAction();
        }
    }

    private void OnAddedParticipant(Dictionary<string, object> payload)
    {
        Debug.Log("OnAddedParticipant::" + Json.Encode(payload));
        // participant_info maps each server player id, as a string key, to that participant's info
        // dictionary.
        var mmIdToPlayerInfoMap = payload["participant_info"] as Dictionary<string, object>;
        var subOtherPlayerServerIdMapping = 1;   // player server id mapping has to start with 1 as 0 signifies own player
        foreach (var kvp in mmIdToPlayerInfoMap)
        {
            var participantInfo = kvp.Value as Dictionary<string, object>;
            int participantServerPlayerId = Convert.ToInt32(kvp.Key);
            string participantName = Convert.ToString(participantInfo["player_name"]);
            string mmId = Convert.ToString(participantInfo["mm_id"]);
            bool isBot = System.Convert.ToBoolean(participantInfo[C.KEY_IS_BOT]);
            // For bots, the display name comes from the locally stored bot profile for the given
            // id, replacing the name in the payload.
            if (isBot)
            {
                int playerId = Convert.ToInt32(participantInfo["id"]);
                var BotOponent = BotProfileHandler.GetInstance().GetBotForProfileId(playerId);
                participantName = BotProfileHandler.GetInstance().GetNameForBotProfile(BotOponent);
            }

            //add participant only if not that of our own
            if (mmId != PersistentDB.getInstance().GetMMId())
            {
                // Slots are keyed by the local counter, not by server id. A repeated message with
                // the same participants produces the same counters, so each slot is announced once
                // per CreateGame. Example: three participants with the local one second gives the
                // others slots 1 and 2.
                if (_handledUsersForMatchMakingMap.ContainsKey(subOtherPlayerServerIdMapping) == false)
                {
                    _handledUsersForMatchMakingMap.Add(subOtherPlayerServerIdMapping, true);
                    DispatchOnlineParticipantFound(subOtherPlayerServerIdMapping, participantName);
                }
                // The counter advances only for other players, so the slots stay contiguous from
                // 1.
                subOtherPlayerServerIdMapping++;
            }
        }
    }

    private void DispatchOnlineParticipantFound(int id, string name)
    {
        // Announcements are staggered by slot number times 0.1 seconds, so slot 1 appears at 0.1 s
        // and slot 2 at 0.2 s, keeping them in order on screen.
        Observable
            .Timer(TimeSpan.FromSeconds(id * 0.1))
            .Do(_ => MatchMakingOnlineModeActions.DispatchOnlineParticipantFound(id, name)).Subscribe();
    }

    private void OnReconnect(Dictionary<string, object> payload)
    {
        // Reads the comma-joined lists that SetPlayerIDMapping stored at game start.
        // GetListfromString removes the trailing empty entry that the join leaves.
        ImageUrl = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, string.Empty, true, "DEFAULT"));
        var ImageUrlSeqString = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, string.Empty, true, "DEFAULT"));
        // Each stored sequence entry is a server player id. int.Parse throws if any entry is not
        // numeric.
        ImageURlSequence = ImageUrlSeqString.Select(int.Parse).ToList<int>();
        PlayersName = GetListfromString(TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_ALLPLAYER_NAME, string.Empty, true, "DEFAULT"));

        // StartGame uses activeCorners, so the resume branch of CreateGame must already have
        // loaded them.
        SetupOnlineResumeGame(payload);
        _Delegate.SetPlayerProfiles(ImageUrl, ImageURlSequence, PlayersName);
        var resumedGameStateMap = payload["game_state"] as Dictionary<string, object>;
        // Rebuilds a mapping from the stored data and installs it as the shared instance before
        // the board state is restored with it.
        var playerIDMapping = new PlayerIDMapping();
        playerIDMapping.GetMapping();
        PlayerIDMapping.SetInstance(playerIDMapping);
        _Delegate.RestoreGameState(resumedGameStateMap, playerIDMapping);
        var clientIdsForOtherPlayers = new List<string>();
        // Collects the server id of every mapped client as a string for audio chat, and marks in
        // analytics each client whose server id is recorded as a bot.
        foreach (var kvp in playerIDMapping.GetClientToServerMapping())
        {
            clientIdsForOtherPlayers.Add(kvp.Value.ToString());

            var serverId = kvp.Value;
            var isBot = playerIDMapping.GetPlayerIdentity(serverId);
            if (isBot == true)
            {
                AnalyticsState.getInstance()._playerState[kvp.Key].MarkBot();
            }
        }

        //store active status of other players for audio chat
        var mapClientToAudioStatus = new Dictionary<int, int>();
        // Each key containing the player status marker is split on underscores, and the second
        // part is the player id. For example, a key of the form prefix_2 with value 1 stores
        // status 1 for player 2.
        foreach (var kvp in resumedGameStateMap)
        {
            var key = kvp.Key.ToString();
            if (key.Contains(C.KEY_PLAYER_STATUS))
            {
                var value = System.Convert.ToInt32(kvp.Value);
                var playerId = System.Convert.ToInt32(kvp.Key.Split('_')[1].ToString());
                mapClientToAudioStatus[playerId] = value;
            }
        }

        // The audio chat control is enabled or disabled to match whether the microphone permission
        // is currently granted.
        if (CommonUtilities.CheckPermission(ANDROID_AUDIOCHAT_PERMISSION))
        {
            AudioChatPermissionActions.DispatchEnableAction();
        }
        else
        {
            AudioChatPermissionActions.DispatchDisabledAction();
        }

        // On reconnect the opponent-human flag is always passed as true, together with the
        // recovered audio statuses.
        _Delegate.StartAudioChat(clientIdsForOtherPlayers, playerIDMapping, mapClientToAudioStatus, true);
        // Reuses the turn-switch handler on the same payload, which sets the current turn and
        // restarts the roll timer.
        this.SwitchPlayerTurn(payload);
    }

    /// <summary>
    /// Expects the trailing-comma format written by SetPlayerIDMapping. For example, "a,b," splits
    /// into "a", "b" and "" and returns [a, b]; an empty string returns an empty list. The input
    /// must not be null.
    /// </summary>
    List<string> GetListfromString(string ComaSeperatedString)
    {
        List<string> returnList = ComaSeperatedString.Split(',').ToList();
        returnList.RemoveAt(returnList.Count - 1);
        return returnList;
    }

    /// <summary>
    /// Turns a player's server id into a client id. A PLAYER_LEFT message marks that player as a
    /// bot and REPLACE_PLAYER marks them as human again. The opponent-state flag changes only for
    /// players other than the local one; other message events change nothing.
    /// </summary>
    private void PlayerBotStatusReceived(Dictionary<string, object> payload)
    {
        Dictionary<string, object> dict = payload;
        int player_id = System.Convert.ToInt32(dict[C.KEY_PLAYER_ID]);

        int clientID = _PlayerIDMapping.GetClientFromServerPlayerID(player_id);

        string message = dict[C.KEY_MESSAGE_EVENT] as string;

        if (message == WebsocketMessageDispatcher.MessageConstant.TYPE.PLAYER_LEFT)
        {
            AnalyticsState.getInstance()._playerState[clientID].MarkBot();
            if (clientID != _myPlayerID)    //if opponent reaches bot mode mark them as bot 
            {
                AnalyticsState.getInstance()._OpponentState = C.BOT_STATE;
            }
        }
        else if (message == WebsocketMessageDispatcher.MessageConstant.TYPE.REPLACE_PLAYER)
        {
            AnalyticsState.getInstance()._playerState[clientID].MarkNonBot();
            if (clientID != _myPlayerID)
            {
                AnalyticsState.getInstance()._OpponentState = C.HUMAN_STATE;
            }
        }
    }

    private void PlayerMoveStatusReceived(Dictionary<string, object> payload)
    {
        // The payload holds one move-state dictionary per server player id. The local player and
        // opponents are recorded into separate analytics fields.
        Dictionary<string, object> dict = payload[C.KEY_PLAYER_GAME_MOVE_STATE] as Dictionary<string, object>;

        foreach (var kvp in dict)
        {
            int player_id = System.Convert.ToInt32(kvp.Key);
            int clientID = _PlayerIDMapping.GetClientFromServerPlayerID(player_id);
            if (clientID != _myPlayerID)
            {
                Dictionary<string, object> playerMoveState = kvp.Value as Dictionary<string, object>;
                string currentPlayerState = playerMoveState[C.KEY_CURRENT_PLAYER_MOVE_STATE] as string;
                int total_bot_moves = System.Convert.ToInt32(playerMoveState[C.KEY_BOT_MOVES_COUNT]);
                int total_human_moves = System.Convert.ToInt32(playerMoveState[C.KEY_HUMAN_MOVES_COUNT]);
                MiviVo.Info("OPPONENT MOVE STATE " + currentPlayerState);
                MiviVo.Info("OPPONENT BOT MOVES " + total_bot_moves.ToString());
                MiviVo.Info("OPPONENT HUMAN MOVES " + total_human_moves.ToString());
                // The opponent's current state string and move counts overwrite the previous
                // values. With several opponents, the last one in the dictionary wins.
                AnalyticsState.getInstance()._OpponentState = currentPlayerState;
                AnalyticsState.getInstance()._OpponentBotMoves = total_bot_moves;
                AnalyticsState.getInstance()._OpponentHumanMoves = total_human_moves;
            }
            else
            {
                Dictionary<string, object> playerMoveState = kvp.Value as Dictionary<string, object>;
                int total_bot_moves = System.Convert.ToInt32(playerMoveState[C.KEY_BOT_MOVES_COUNT]);
                int total_human_moves = System.Convert.ToInt32(playerMoveState[C.KEY_HUMAN_MOVES_COUNT]);
                MiviVo.Info("SELF BOT MOVES " + total_bot_moves.ToString());
                MiviVo.Info("SELF HUMAN MOVES " + total_human_moves.ToString());
                AnalyticsState.getInstance()._SelfBotMoves = total_bot_moves;
                AnalyticsState.getInstance()._SelfHumanMoves = total_human_moves;
                // The server's human move count for the local player replaces the persisted
                // counter.
                PersistentDB.getInstance().Set<int>("human_moves_count", total_human_moves, true, "DEFAULT");
                // The autoplay counter grows by one for each status message received while
                // autoplay is on; it does not come from the payload.
                if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                {
                    var autoplayMovecount = PersistentDB.getInstance().Get<int>("autoplay_moves_count", 0, true, "DEFAULT");
                    PersistentDB.getInstance().Set<int>("autoplay_moves_count", autoplayMovecount + 1, true, "DEFAULT");
                }
            }

        }
    }

    /// <summary>
    /// Handles a game that ended while this client was away. No result is shown: it returns to
    /// choice selection, clears the stored session, resets the reconnect and loading flags, hides
    /// the disconnection UI and cleans up the websocket state.
    /// </summary>
    private void OnReconnectGameWonResult(Dictionary<string, object> payload)
    {
        LPUnidux.Router.NavigateTo(
            "./new-choice-selection", new Dictionary<string, object>());
        PersistenceManagement.ClearLastSessionData();
        GameNetworkActions.DispatchAutoReconnectAction(false);
        GameNetworkActions.DispatchGameLoadingAction(false);
        DisconnectionDisplayActions.DispatchHideDisconnectionAction();
        RematchActionDispatcher.WsCleanup(true);
    }

    private void RollDiceForResult(Dictionary<string, object> payload)
    {
        // This handler and the ones that follow forward the payload to
        // CricketLudoOnlineGameServiceUtils, together with the local client id and the current
        // mapping where the step needs them.
        CricketLudoOnlineGameServiceUtils.RollDiceForResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    private void SwitchPlayerTurn(Dictionary<string, object> payload)
    {
        // The callback runs the timer reset, so a new turn starts its countdown once the utilities
        // have handled the switch.
        CricketLudoOnlineGameServiceUtils.SwitchPlayerTurn(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () => { ResetRollStartTime(); });
    }

    private void SetCurrentMoves(Dictionary<string, object> payload)
    {
        // Passes the seconds left in the current turn when the message arrived, measured from the
        // last ResetRollStartTime.
        CricketLudoOnlineGameServiceUtils.SetCurrentMoves(payload, _myPlayerID, GetTimeLeft(), _PlayerIDMapping, _Delegate);
    }

    private void RollFreeHitResult(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.RollFreeHitResult(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    private void UnlockPeg(Dictionary<string, object> payload)
    {
        // Unlocking a peg also restarts the turn timer through the callback.
        CricketLudoOnlineGameServiceUtils.UnlockPeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () => { ResetRollStartTime(); });
    }

    private void MovePeg(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.MovePeg(payload, _myPlayerID, _PlayerIDMapping, _Delegate, () => { ResetRollStartTime(); });
    }

    private void UpdateBallsLeft(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.UpdateBallsLeft(payload, _Delegate);
    }

    private void ApplyBotMove(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.ApplyBotMove(payload, _PlayerIDMapping, _Delegate);
    }

    private void GameWon(Dictionary<string, object> payload)
    {
        // Also receives the dispatcher, which the utilities can use when the game ends.
        CricketLudoOnlineGameServiceUtils.GameWon(payload, _PlayerIDMapping, _Delegate, _Dispatcher);
    }

    private void HandleGameTie(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.HandleGameTie(payload, _PlayerIDMapping, _Delegate);
    }

    private void OnReceivedEmoji(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.OnReceivedEmoji(payload, _PlayerIDMapping, _Delegate);
    }

    private void OnReceivedAudioStatus(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.OnReceivedAudioStatus(payload, _PlayerIDMapping, _Delegate);
        Debug.LogError("--------------callback for audio chat received------------");
    }

    private void OnSessionTimedOut(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.OnSessionTimedOut(payload, _Delegate);
    }

    private void OnReceivingFirstPlayerTurn(Dictionary<string, object> payload)
    {
        CricketLudoOnlineGameServiceUtils.OnReceivingFirstPlayerTurn(payload, _myPlayerID, _PlayerIDMapping, _Delegate);
    }

    #region ICricketLudoGameService
    /// <summary>
    /// Must be set before any message arrives, because every handler calls _Delegate without a null
    /// check.
    /// </summary>
    public void SetDelegate(ICricketLudoGameServiceDelegate d)
    {
        _Delegate = d;
    }

    public void CreateGame(PlayerSetupType pst, System.Action<bool, string> onCreate, string roomCode, bool fromFile = false)
    {
        // _MMID is filled only when this callback runs. BeginGame sends it, and SetPlayerIDMapping
        // compares profile MMIDs against it to find the local player.
        _MMAadharClient = TeldaLio.MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance());
        _MMAadharClient.PostMMIDAndSecretLoaded((mmid, _) =>
        {
            _MMID = mmid;
        });

        _mypst = pst;
        // A fresh map for each CreateGame resets the duplicate suppression that OnAddedParticipant
        // relies on.
        _handledUsersForMatchMakingMap = new Dictionary<int, bool>();
        // The handlers and dispatcher must exist before the resume, rematch or matchmaking request
        // below is sent.
        RegisterHandlers();

        // The resume path restores the mapping and corners that SetPlayerIDMapping persisted, then
        // asks the server for the seat. onCreate is not called on this path.
        if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.ShouldOnlineResume)
        {
            _PlayerIDMapping = new PlayerIDMapping();
            _PlayerIDMapping.GetMapping();

            activeCorners = new List<int>();
            var tempCornerIds = TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, string.Empty, true, "DEFAULT");
            // The corners were stored as a JSON array by SetPlayerIDMapping; each element is
            // converted to an int.
            var tempCorners = Json.Decode(tempCornerIds) as List<object>;
            foreach (var corner in tempCorners)
            {
                activeCorners.Add(Convert.ToInt32(corner));
            }

            ReplacePlayer();

        }
        else
        {
            if (LPStore.State.rematchState.isRematch == true)
            {
                // A rematch looks up the room by the stored session id instead of entering normal
                // matchmaking.
                var sessionID = TeldaLio.PersistentDB.getInstance().Get<string>(C.Persistence.KEY_SESSION_ID, string.Empty, true, "DEFAULT");
                _Dispatcher.FindRoomMatch(
                    GameMode.CRICKET_LUDO_v1,
                    pst,
                    sessionID,
                    (bool didCreate, string reasonForFailure) =>
                {
                    // Reports success with an empty reason, or failure with the server's reason. A
                    // disconnection is only logged and does not reach onCreate.
                    if (didCreate)
                    {
                        onCreate(true, string.Empty);
                    }
                    else
                    {
                        onCreate(false, reasonForFailure);
                    }
                },
                (string disconnectionError) =>
                {
                    Debug.LogError("CricketLudoOnlineGameService disconnected from server!");
                }
                );
            }
            else
            {
                _Dispatcher.FindMatch(GameMode.CRICKET_LUDO_v1, pst, (bool didCreate, string reasonForFailure) =>
                {
                    if (didCreate)
                    {
                        onCreate(true, string.Empty);
                    }
                    else
                    {
                        onCreate(false, reasonForFailure);
                    }
                },
                (string disconnectionError) =>
                {
                    Debug.LogError("CricketLudoOnlineGameService disconnected from server!");
                });
            }
        }
    }

    public void CreateGameFromFile(string filePath, PlayerSetupType pst, System.Action<bool, string> onCreate)
    {
        // Loading a game from a file is not supported online; calling this always throws.
        throw new NotSupportedException();
    }

    public void ReplacePlayer()
    {
        _Dispatcher.ReplacePlayer();
    }

    public void BeginGame(System.Action onBegin)
    {
        // Stored for OnBeginGame, which invokes it once the board has started.
        _onBegin = onBegin;

        // When match making server is to be connected
        var payload = new Dictionary<string, object>();

        // Defaults to "4P" and becomes "2P" only when the current setup is TWO_PLAYER.
        var setupCode = "4P";
        if (LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString().Equals("TWO_PLAYER"))
        {
            setupCode = "2P";
        }
        else if (LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType.ToString().Equals("FOUR_PLAYER"))
        {
            setupCode = "4P";
        }

        PersistentDB.getInstance().Set<string>("last_player_setup", setupCode, true, "DEFAULT");

        // An unset flag reads as true and gives "normal_player"; only a stored false gives
        // "new_player".
        bool isNewPlayer = PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_TIME_MATCHMAKING_FLOW_COMPLETED, true, true, "DEFAULT");
        string playerType;
        if (isNewPlayer == false)
        {
            //new player
            playerType = "new_player";
        }
        else
        {
            playerType = "normal_player";
        }

        payload.Add(WebsocketMessageDispatcher.MessageConstant.PAYLOAD_KEY.MATCH_PLAYER_TYPE_KEY, playerType);
        payload.Add(C.KEY_MMID, _MMID);
        // Sends the account name. The image key carries the account id rather than a URL, and
        // SetPlayerIDMapping later builds the picture URL from that id.
        payload.Add(C.KEY_PLAYER_NAME, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().Name);
        payload.Add(C.KEY_PST, _mypst.ToString());
        payload.Add(C.BET_AMOUNT, LPUnidux.LPStore.State.BetState.betAmount);
        payload.Add(C.BET_CURRENCY_TYPE, WalletManager.currencyType);
        payload.Add(C.KEY_IMAGE_URL, FacebookLoginHandler.GetInstance().FetchUserInfoFromFB().fbId);
        // The reward ratio is looked up for the current player setup and mode.
        payload.Add(C.REWARD_RATIO, WalletManager.getInstance().GetRewardRatio(LPUnidux.LPStore.State.PlayerSetupType.CurrentPlayerSetupType, LPUnidux.LPStore.State.Mode.CurrentMode));
        // Sends the ready payload. The begin-game and participant messages are handled by the
        // subscribers registered earlier.
        _Dispatcher.SendGamePayload(C.TYPE_READY, payload);
    }

    public void StartPrivateGame()
    {
        LudoLogger.ImplementationMissingException("CricketLudoOnlineGameService", "StartPrivateGame");
    }

    public void CloseConnection()
    {
        _Dispatcher.CloseConnection();
    }

    #region Game Messages
    public void RequestDiceRoll(int playerID)
    {
        // The outgoing wrappers in this region pass the dispatcher and the mapping so the
        // utilities can translate client ids into server ids before sending.
        CricketLudoOnlineGameServiceUtils.RequestDiceRoll(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void GetCurrentMoves(int playerID)
    {
        CricketLudoOnlineGameServiceUtils.GetCurrentMoves(playerID, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        CricketLudoOnlineGameServiceUtils.ApplyMove(playerID, pegNumber, move, _myPlayerID, _PlayerIDMapping, _Dispatcher);
    }

    public void RestoreLoadedGame(string restoreFilePath)
    {
        throw new NotSupportedException();
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        CricketLudoOnlineGameServiceUtils.GetBotSelectedMove(playerID, moves, _PlayerIDMapping, _Dispatcher);
    }

    public void RequestFreeHit(int playerID, bool rollDiceAgain, int result)
    {
        // Passes whether the dice should be rolled again, along with the roll result.
        CricketLudoOnlineGameServiceUtils.RequestFreeHit(playerID, rollDiceAgain, _myPlayerID, _PlayerIDMapping, _Dispatcher, result);
    }

    public void GameTie(List<int> winnerPlayerIDs, List<int> loserPlayerIDs)
    {
        CricketLudoOnlineGameServiceUtils.GameTie(winnerPlayerIDs, loserPlayerIDs, _PlayerIDMapping, _Dispatcher);
    }
    #endregion

    private EE.PlayerProfile[] GetPlayerProfiles()
    {
        // Builds four local profile slots whatever the player count. Slot 0 is always the local
        // player; the rest are marked as networked, and every picture is null.
        var pics = new UnityEngine.Texture2D[4] { null, null, null, null };
        var profiles = new EE.PlayerProfile[4];
        for (var i = 0; i < profiles.Length; i++)
        {
            if (i == 0)
            {
                profiles[i].name = "You";
                profiles[i].isLocalPlayer = true;
                profiles[i].isNetworkedPlayer = false;
            }
            else
            {
                // The placeholder name takes a random number from 1234 to 9875, because Unity's
                // integer Range excludes its upper bound.
                profiles[i].name = "Player: " + UnityEngine.Random.Range(1234, 9876);
                profiles[i].isLocalPlayer = false;
                profiles[i].isNetworkedPlayer = true;
            }
            profiles[i].profileImage = pics[i];
            profiles[i].countryCode = "IND";
            profiles[i].isComputerPlayer = false;
            profiles[i].lastDiceRoll = 0;
            profiles[i].lastTurnDiceRolls = null;
        }

        return profiles;
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        CricketLudoOnlineGameServiceUtils.SendEmoji(playerID, emoji, _PlayerIDMapping, _Dispatcher);
    }

    public void SendAudioStatus(int playerID, CallStatus status)
    {
        CricketLudoOnlineGameServiceUtils.SendAudioStatus(playerID, status, _PlayerIDMapping, _Dispatcher);
    }

    #endregion


    #region Prviate Methods
    /// <summary>
    /// Counts down from the configured total turn time. For example, a total of 15 with 4 seconds
    /// elapsed gives 11. The result is clamped at 0 once the time has run out.
    /// </summary>
    private float GetTimeLeft()
    {
        float tl = C.GamePlay._TIMER_TOTAL_TIME - (float)((System.DateTime.Now - _diceRollStartTime).TotalSeconds);
        return tl > 0 ? tl : 0;
    }

    /// <summary>
    /// Reads the begin-game payload, fills the player lists and the server-to-MMID, image and bot
    /// records, then maps each server id to a board corner and a client id relative to the local
    /// player. The result is persisted for reconnection.
    /// </summary>
    private PlayerIDMapping SetPlayerIDMapping(Dictionary<string, object> playerProfiles)
    {

        AnalyticsState.getInstance().ResetGameplayData();
        _PlayerIDMapping = new PlayerIDMapping();
        var botStatuses = new List<bool>();

        // The smart-bot and dice-bias flags are read once from the top level of the payload.
        AnalyticsState.getInstance()._isSmartBot = System.Convert.ToBoolean(
            playerProfiles[C.KEY_IS_SMART_BOT]);

        AnalyticsState.getInstance()._isDiceBias = System.Convert.ToBoolean(
            playerProfiles[C.KEY_IS_DICE_BIAS]);

        var arrForPlayerProfiles = playerProfiles[C.KEY_PLAYER_PROFILES] as List<object>;
        // The board always has four corners, while the client ids only span the players actually
        // in the game.
        var totalPlayerSetUp = 4;
        var totalPlayersInGame = arrForPlayerProfiles.Count;
        var playerServerIdProfileMap = new Dictionary<int, object>();

        string imgurls = string.Empty;
        string imagesequence = string.Empty;
        string names = string.Empty;

        bool isBotPlaying = false;

        //make the server to active corner and then to client mapping
        foreach (var profile in arrForPlayerProfiles)
        {
            var extractedProfile = profile as Dictionary<string, object>;
            var serverPlayerId = Convert.ToInt32(extractedProfile[C.KEY_SERVER_PLAYER_ID]);
            Debug.LogError("serverPlayerId : " + serverPlayerId);

            var isBot = System.Convert.ToBoolean(extractedProfile[C.KEY_IS_BOT]);
            if (isBot == true)
            {
                // Set as soon as any profile is a bot, and never cleared within the loop.
                isBotPlaying = isBot;
            }


            botStatuses.Add(isBot);
            playerServerIdProfileMap[serverPlayerId] = profile;

            // Holds the MMIDs of all players, including the local one, in payload order; audio
            // chat receives this list.
            _ALLMMID.Add(Convert.ToString(extractedProfile[C.KEY_MMID]));

            string imageUrl = string.Empty;

            if (isBot == false)
            {
                PlayersName.Add(System.Convert.ToString(extractedProfile[C.KEY_PLAYER_NAME]));
                if (extractedProfile.ContainsKey(C.KEY_IMAGE_URL) &&
                    string.IsNullOrEmpty(Convert.ToString(extractedProfile[C.KEY_IMAGE_URL])) == false)
                {
                    // For humans with a non-empty image id, builds a square 128-pixel profile
                    // picture URL by appending the id and size query to a fixed base. Otherwise an
                    // empty entry keeps the lists aligned.
                    var urlString = "https://graph.facebook.com/v2.6/";
                    var picString = Convert.ToString(extractedProfile[C.KEY_IMAGE_URL]) + "/picture?height=128&width=128";
                    imageUrl = urlString + picString;
                    ImageUrl.Add(imageUrl);
                }
                else
                {
                    ImageUrl.Add(string.Empty);
                }
                // Records the server id for each entry, so the image and name lists can be matched
                // to players after they are restored.
                ImageURlSequence.Add(serverPlayerId);
                _PlayerIDMapping.SetServerToMMID(serverPlayerId, extractedProfile[C.KEY_MMID].ToString());
                _PlayerIDMapping.SetImageUrlForServerId(serverPlayerId, imageUrl);
            }
            else
            {
                // For bots, the image field carries a bot profile id. The name, picture and MMID
                // all come from the matching local bot profile.
                int botId = System.Convert.ToInt32(extractedProfile[C.KEY_IMAGE_URL]);
                var BotOponent = BotProfileHandler.GetInstance().GetBotForProfileId(botId);
                var oponentName = BotProfileHandler.GetInstance().GetNameForBotProfile(BotOponent);
                var oponentPic = BotProfileHandler.GetInstance().GetPicNameForBotProfile(BotOponent);
                var oponentMmid = BotProfileHandler.GetInstance().GetMMIDForBotProfile(BotOponent);
                PlayersName.Add(oponentName);
                ImageUrl.Add(oponentPic);
                ImageURlSequence.Add(serverPlayerId);
                _PlayerIDMapping.SetImageUrlForServerId(serverPlayerId, oponentPic);
                _PlayerIDMapping.SetServerToMMID(serverPlayerId, oponentMmid);
                imageUrl = oponentPic;
            }
            _PlayerIDMapping.SetPlayerInBotList(serverPlayerId, isBot);
            // The local player is the profile whose MMID equals _MMID. If none matches,
            // myServerPlayerID stays -1.
            if (extractedProfile[C.KEY_MMID].ToString().Equals(_MMID))
            {
                _PlayerIDMapping.SetClientToServerPlayerId(_myPlayerID, serverPlayerId);
                myServerPlayerID = serverPlayerId;
                Debug.Log("my server id:" + myServerPlayerID);
            }
            else
            {
                // Flags the opponent in analytics when their match player type is REP_PLAYER, and
                // keeps that opponent's MMID.
                var matchedPlayerType = extractedProfile[C.KEY_MATCH_PLAYER_TYPE] as string;
                if (matchedPlayerType == AnalyticsConstant.Values.REP_PLAYER)
                {
                    AnalyticsState.getInstance()._IsOpponentRep = true;
                    AnalyticsState.getInstance()._RepOpponentMMID = extractedProfile[C.KEY_MMID].ToString();
                }
            }

            // imgUrl and isBotPlayer end up describing the last non-local profile in payload
            // order, which in a two-player game is the opponent.
            if (isBot == false)
            {
                if (serverPlayerId != myServerPlayerID)
                {
                    imgUrl = imageUrl;
                    isBotPlayer = false;
                }
            }
            else
            {
                if (serverPlayerId != myServerPlayerID)
                {
                    imgUrl = imageUrl;
                    isBotPlayer = true;
                }

            }
        }

        if (isBotPlaying == true)
        {
            // Counts games that include at least one bot, once per game.
            int total_bot_games = PersistentDB.getInstance().Get<int>("total_bot_games", 0, true, "DEFAULT");
            total_bot_games++;
            PersistentDB.getInstance().Set<int>("total_bot_games", total_bot_games, true, "DEFAULT");
        }

        int total_online_games = PersistentDB.getInstance().Get<int>(AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, 0, true, "DEFAULT");
        total_online_games++;
        PersistentDB.getInstance().Set<int>(AnalyticsConstant.Keys.PDB_TOTAL_ONLINE_GAMES, total_online_games, true, "DEFAULT");
        foreach (var item in ImageUrl)
        {
            // Each entry is followed by a comma, leaving a trailing comma that GetListfromString
            // removes when the lists are read back.
            imgurls += item + ",";
        }

        foreach (var sequence in ImageURlSequence)
        {
            imagesequence += sequence + ",";
        }

        foreach (var playerName in PlayersName)
        {
            names += playerName + ",";
        }

        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL, imgurls, true, "DEFAULT");
        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_IMAGE_URL_SEQUNCE, imagesequence, true, "DEFAULT");
        PersistentDB.getInstance().Set<string>(C.Persistence.KEY_ALLPLAYER_NAME, names, true, "DEFAULT");

        activeCorners = new List<int>();
        // The local player always sits at corner 0 and is listed first.
        activeCorners.Add(0);
        // Assumes server ids run contiguously from 0, because each id is looked up directly in the
        // profile map. cornerID is the seat offset from the local player.
        for (var serverID = 0; serverID < playerServerIdProfileMap.Count; serverID++)
        {
            var extractedProfile = playerServerIdProfileMap[serverID] as Dictionary<string, object>;
            var cornerID = serverID - myServerPlayerID;
            var clientID = cornerID;
            _PlayerIDMapping.SetCornerIdForServerID(myServerPlayerID, 0);
            if (serverID != myServerPlayerID)
            {
                // Negative offsets wrap around. For example, in four players with local server id
                // 2, server 0 gives offset -2, so client 4-2=2 and corner 4-2=2; server 1 gives
                // client 3 and corner 3; server 3 gives client 1 and corner 1.
                if (cornerID < 0)
                {
                    clientID = totalPlayersInGame + cornerID;
                    cornerID = totalPlayerSetUp + cornerID;
                }
                _PlayerIDMapping.SetCornerIdForServerID(serverID, cornerID);
                _PlayerIDMapping.SetClientToServerPlayerId(clientID, serverID);
                if (botStatuses[serverID])
                {
                    AnalyticsState.getInstance()._playerState[clientID].MarkBot();
                }

                // In a two-player game the opponent's corner in the mapping is set to 2, the
                // corner facing the local one.
                if (totalPlayersInGame == 2 && serverID != myServerPlayerID)
                {
                    _PlayerIDMapping.SetCornerIdForServerID(serverID, 2);
                }

                activeCorners.Add(cornerID);
            }
            // The local player's client id is its offset 0, so when the local player moves first,
            // _firstTurnPlayerID is 0.
            var isFirstTurn = System.Convert.ToBoolean(extractedProfile[C.KEY_IS_FIRST_TURN]);
            if (isFirstTurn)
            {
                _firstTurnPlayerID = clientID;
            }
        }

        for (var m = 0; m < activeCorners.Count; m++)
        {
            Debug.LogError("active corners " + activeCorners[m]);
        }

        AnalyticsState.getInstance()._totalPlayersCount = totalPlayersInGame;
        // Keeps only the first score slot for each player actually in the game.
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(totalPlayersInGame).ToList();

        // The server id, the mapping and the JSON-encoded corners are persisted so the resume path
        // in CreateGame and OnReconnect can rebuild the same seating.
        TeldaLio.PersistentDB.getInstance().Set<int>(C.Persistence.KEY_MY_SERVER_PLAYER_ID, myServerPlayerID, true, "DEFAULT");
        _PlayerIDMapping.SetMapping();
        TeldaLio.PersistentDB.getInstance().Set<string>(C.Persistence.KEY_LAST_ACTIVE_CORNERS, Json.Encode(activeCorners), true, "DEFAULT");
        _PlayerIDMapping.ShowMapping();
        return _PlayerIDMapping;
    }

    private void SetupOnlineResumeGame(Dictionary<string, object> payload)
    {
        // A resumed game reads its offsets and remaining ball count from the nested game_state
        // dictionary and passes true as the resume flag to StartGame.
        var gameState = payload["game_state"] as Dictionary<string, object>;
        _RunoutOffset = this.GetArrayFromObjects(gameState[C.KEY_RUNOUT_OFFSETS] as List<object>);
        _FreeHitOffset = this.GetArrayFromObjects(gameState[C.KEY_FREE_HIT_OFFSETS] as List<object>);
        _NoOfBallsForMatch = Convert.ToInt32(gameState[C.KEY_GAME_STATE_BALLS_LEFT]);
        _Delegate.StartGame(_NoOfBallsForMatch, this._mypst, GetPlayerProfiles(), activeCorners.ToArray(), _RunoutOffset, _FreeHitOffset, true, ImageUrl, ImageURlSequence, PlayersName);
    }

    private void SetupOnlineGame(Dictionary<string, object> payload)
    {
        // A new game reads its offsets and ball count from the top level of the payload and passes
        // false as the resume flag.
        _RunoutOffset = this.GetArrayFromObjects(payload[C.KEY_RUNOUT_OFFSETS] as List<object>);
        _FreeHitOffset = this.GetArrayFromObjects(payload[C.KEY_FREE_HIT_OFFSETS] as List<object>);
        _NoOfBallsForMatch = Convert.ToInt32(payload[C.KEY_BALLS_FOR_MATCH]);
        _Delegate.StartGame(_NoOfBallsForMatch, this._mypst, GetPlayerProfiles(), activeCorners.ToArray(), _RunoutOffset, _FreeHitOffset, false, ImageUrl, ImageURlSequence, PlayersName);
    }

    /// <summary>
    /// Converts each element with Convert.ToInt32, which accepts the boxed numeric types a JSON
    /// decoder produces.
    /// </summary>
    private int[] GetArrayFromObjects(List<object> objects)
    {
        var arr = new List<int>();
        foreach (var obj in objects)
        {
            arr.Add(Convert.ToInt32(obj));
        }
        return arr.ToArray();
    }

    /// <summary>
    /// Counts every entry in the identity map and the bots among them. For example, two players
    /// with a bot opponent gives total 2 and bots 1, and since 2-1 equals 1 the result is false;
    /// with a human opponent, bots is 0 and the result is true.
    /// </summary>
    bool IsAnyOtherRealPlayer(PlayerIDMapping playerIdMapping)
    {
        var otherPlayerMap = playerIdMapping.GetPlayerIdentityMap();
        var botCount = 0;
        var totalOthers = 0;
        foreach (var item in otherPlayerMap)
        {
            totalOthers++;
            if (item.Value == true)
            {
                botCount++;
            }
        }
        if ((totalOthers - 1) == botCount)
        {
            return false;
        }
        return true;
    }
    #endregion

    #region Private Properties
    /// <summary>
    /// Filled by Zenject after construction.
    /// </summary>
    [Inject]
    CricketLudoGameState _GameState;



    private string _myName = "player_";
    private PlayerSetupType _mypst;
    private PlayerIDMapping _PlayerIDMapping;

    /// <summary>
    /// CheckPermission tests this Android microphone permission when a session is resumed.
    /// </summary>
    public const string ANDROID_AUDIOCHAT_PERMISSION = "android.permission.RECORD_AUDIO";

    /// <summary>
    /// Injected factory that RegisterHandlers uses to make a new dispatcher.
    /// </summary>
    [Inject]
    private WebsocketMessageDispatcher.Factory _DispatcherFactory;
    private WebsocketMessageDispatcher _Dispatcher;

    /// <summary>
    /// Stays -1 until SetPlayerIDMapping finds the profile whose MMID matches the local one.
    /// </summary>
    private int myServerPlayerID = -1;
    /// <summary>
    /// Overwritten with the ball count from the payload when a game is set up or resumed.
    /// </summary>
    private int _NoOfBallsForMatch = 3;
    private int _firstTurnPlayerID;
    private List<int> activeCorners;
    /// <summary>
    /// Set by BeginGame and invoked once the board has started.
    /// </summary>
    private Action _onBegin = null;

    #region Delegates
    private ICricketLudoGameServiceDelegate _Delegate = null;
    #endregion

    #region Match Making
    /// <summary>
    /// Slot numbers already announced to the matchmaking UI; created anew by each CreateGame.
    /// </summary>
    Dictionary<int, bool> _handledUsersForMatchMakingMap;
    string imgUrl = string.Empty;
    List<string> _ALLMMID = new List<string>();
    List<string> ImageUrl = new List<string>();
    List<int> ImageURlSequence = new List<int>();
    List<string> PlayersName = new List<string>();
    /// <summary>
    /// Starts as an empty disposable, so the first dispose in OnBeginGame needs no null check.
    /// </summary>
    IDisposable _GameSceneLaunchDelayDisposable = Disposable.Empty;
    #endregion

    #region Time Sync
    /// <summary>
    /// Set by ResetRollStartTime and read by GetTimeLeft.
    /// </summary>
    private DateTime _diceRollStartTime;
    #endregion

    #region Offsets
    /// <summary>
    /// Offsets taken from the payload or the resumed game state and handed to StartGame.
    /// </summary>
    int[] _RunoutOffset;
    int[] _FreeHitOffset;
    int[] _SafeCellOffsets;
    #endregion
    #endregion
    /// <summary>
    /// Set during SetPlayerIDMapping from the last non-local profile; only the analytics choice in
    /// OnBeginGame reads it.
    /// </summary>
    bool isBotPlayer = false;
    MMAadharClient _MMAadharClient;
    /// <summary>
    /// Filled asynchronously by the callback registered in CreateGame.
    /// </summary>
    string _MMID;
    /// <summary>
    /// Defaults to 0, the client id the mapping gives the local player.
    /// </summary>
    private int _myPlayerID;
}
