/*
 * Converts server game-event payloads for short Ludo into calls on the game-service delegate, and
 * builds the request payloads the client sends back. The inbound public methods read values from a
 * string-keyed dictionary and map server player IDs to client IDs through PlayerIDMapping. Most
 * then hand off to a private Impl method, which picks delegate arguments based on two things:
 * whether the event concerns the local player, and whether auto-play is on in the global store.
 * The outbound methods map client IDs to server IDs and send through WebsocketMessageDispatcher;
 * three of them send only for the local player. The caller's reset callback runs before the
 * delegate call when switching turns, but after it when unlocking or moving a peg.
 */
using System;
using System.Collections.Generic;

public static class ShortLudoOnlineGameServiceUtils {
    /// <summary>
    /// The arguments depend on who gets the turn. For the local player with auto-play on, the
    /// fourth argument is 1 instead of _TIMER_TOTAL_TIME. For the local player without auto-play,
    /// it is the full _TIMER_TOTAL_TIME. For a remote player, the third argument is false, the
    /// fifth is _MANUAL_DELAY instead of 0, and the seventh is _ENABLE_AUTO_MOVE instead of true.
    /// </summary>
    private static void SwitchPlayerTurnImpl(int fromPlayerID, int toPlayerId, int _myPlayerID, IShortLudoGameServiceDelegate _Delegate,
       Action ResetRollStartTime
        ) {

        // The reset runs before any delegate call here, so the start time has already been reset
        // when the delegate runs; the unlock and move paths reset afterwards instead.
        ResetRollStartTime();

        if (toPlayerId == _myPlayerID ) {
            // The auto-play flag is read from the global store when the event arrives, not passed
            // in, so the same event can yield different arguments depending on the store's state
            // at that moment.
            if(LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn) {
                _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, true, 1, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else {
                _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, true, C.GamePlay._TIMER_TOTAL_TIME, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else {
           _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
    }

    /// <summary>
    /// When otherPlayer is false (the local player), the call goes to RollDiceForResult and isBot
    /// is ignored. For anyone else it goes to RollOtherDiceForresult, which takes isBot and
    /// _ENABLE_AUTO_MOVE.
    /// </summary>
    private static void RollDiceForResultImpl(int playerID, List<int> diceHistory, int diceResult, bool rollAgain, bool otherPlayer, bool isBot, IShortLudoGameServiceDelegate _Delegate) {
        if (!otherPlayer )
        {
            if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.RollDiceForResult(playerID, diceHistory, diceResult, rollAgain, C.GamePlay._ENABLE_INTERACTION, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.RollDiceForResult(playerID, diceHistory, diceResult, rollAgain, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            
        }
        else
        {
            _Delegate.RollOtherDiceForresult(playerID, diceHistory, diceResult, rollAgain, isBot, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE);
        }
    }

    private static void GameWonImpl(int playerID, IShortLudoGameServiceDelegate _Delegate) {
        _Delegate.GameWon(playerID);
    }

    /// <summary>
    /// When auto-play is on, getTimeLeft is replaced with 1 before forwarding. The float is passed
    /// by value, so the caller's variable is unchanged.
    /// </summary>
    private static void SetCurrentMovesImpl(int playerID, List<Tuple<int, List<int>>> moves, bool sameOffsetForPegs, bool allPegsLocked, bool cantEnterHomeStretch, float getTimeLeft, IShortLudoGameServiceDelegate _Delegate)
    {
        if(LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            getTimeLeft = 1;
        }
        _Delegate.SetCurrentMoves(playerID, moves, sameOffsetForPegs, allPegsLocked, getTimeLeft, true, cantEnterHomeStretch);
    }

    /// <summary>
    /// Branches on the same local-player and auto-play conditions as SwitchPlayerTurnImpl, with the
    /// same argument differences. Here the reset callback runs after the delegate call.
    /// </summary>
    private static void UnlockPegImpl(int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix, int _myPlayerID, IShortLudoGameServiceDelegate _Delegate,
       Action ResetRollStartTime) {
        if (playerID == _myPlayerID) {
            if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, true, 1, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, true, C.GamePlay._TIMER_TOTAL_TIME, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else {
            _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        ResetRollStartTime();
    }

    /// <summary>
    /// In the local branch, only the timer argument varies with auto-play: 1 instead of
    /// _TIMER_TOTAL_TIME. The remote branch matches the local non-auto-play call except that
    /// _ENABLE_AUTO_MOVE replaces true. In all branches, _MANUAL_DELAY and _ENABLE_INTERACTION stay
    /// fixed.
    /// </summary>
    private static void MovePegImpl(int playerID, int pegNumber, int move, List<int> diceHistory, List<Tuple<int, int>> cutPegs, bool rollAgain, bool enteredHomeOffset, bool enteredSafeCell,
    bool leftSafeCell, IShortLudoGameServiceDelegate _Delegate, Action ResetRollStartTime, bool otherPlayer) {

        if (!otherPlayer )
        {
            if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.MovePeg(playerID, pegNumber, move, diceHistory, cutPegs, rollAgain, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.MovePeg(playerID, pegNumber, move, diceHistory, cutPegs, rollAgain, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            
        }
        else
        {
            _Delegate.MovePeg(playerID, pegNumber, move, diceHistory, cutPegs, rollAgain, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }

        ResetRollStartTime();
    }

    private static void ApplyBotMoveImpl(int playerID, Tuple<int, List<int>> moves, IShortLudoGameServiceDelegate _Delegate) {
        _Delegate.ApplyBotMove(playerID, moves);
    }

    private static void OnReceivedEmojiImpl(int playerID, EmojiState emoji, ICricketLudoGameServiceDelegate _Delegate) {
        _Delegate.ShowEmoji(playerID, emoji);
    }

    /// <summary>
    /// The payload arrives with its dice history as a List&lt;object&gt;, and each element is
    /// converted with Convert.ToInt32, so boxed long or double values from a decoder are accepted;
    /// for example, [3, 6] becomes List&lt;int&gt; {3, 6}. A missing key throws
    /// KeyNotFoundException. A value that is not a List&lt;object&gt; becomes null through "as" and
    /// then fails in the foreach.
    /// </summary>
    public static void RollDiceForResult(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate) {

        var diceHistory = payload[C.KEY_DICE_HISTORY] as List<object>;
        var diceHistoryResult = new List<int>();
        foreach (var data in diceHistory) {
            diceHistoryResult.Add(Convert.ToInt32(data));
        }

        int diceResult = Convert.ToInt32(payload[C.KEY_DICE_RESULT]);
        int serverPlayerID = Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]);
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerID);
        bool rollAgain = Convert.ToBoolean(payload[C.KEY_ROLL_AGAIN]);
        bool isBot = Convert.ToBoolean(payload[C.KEY_IS_BOT]);
        UnityEngine.Debug.Log("rollDiceResult: clientplayerID:" + clientPlayerID);
        // The otherPlayer argument is false only when the mapped client ID equals the local
        // player's ID.
        if (clientPlayerID == _myPlayerID) {
            RollDiceForResultImpl(clientPlayerID, diceHistoryResult, diceResult, rollAgain, false, isBot, _Delegate);
        }
        else {
            RollDiceForResultImpl(clientPlayerID, diceHistoryResult, diceResult, rollAgain, true, isBot, _Delegate);
        }
    }

    /// <summary>
    /// Both the from and to IDs are mapped from server to client space before the shared
    /// turn-switch logic runs.
    /// </summary>
    public static void SwitchPlayerTurn(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate, Action resetTimer) {

        int fromPlayerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_FROM_SERVER_PLAYER_ID]));
        int toPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_TO_SERVER_PLAYER_ID]));
        bool tokenCantMove = Convert.ToBoolean(payload[C.KEY_TOKEN_CANT_MOVE]);

        SwitchPlayerTurnImpl(fromPlayerId, toPlayerID, _myPlayerID, _Delegate, resetTimer);
    }
    public static void SetCurrentMoves(Dictionary<string, object> payload, int _myPlayerID, float getTimeLeft, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate) {

        int serverPlayerID = Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]);
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerID);

        bool sameOffset = Convert.ToBoolean(payload[C.KEY_IS_SAME_OFFSET_FOR_PLAYER]);
        bool allPegsLocked = Convert.ToBoolean(payload[C.KEY_ALL_PEGS_LOCKED]);
        // This key is optional. When it is absent, cantEnterHomeStretch stays false rather than
        // throwing.
        bool cantEnterHomeStretch = false;
        if(payload.ContainsKey(C.KEY_CANT_ENTER_HOME_STRETCH_ONLINE))
        {
            cantEnterHomeStretch = Convert.ToBoolean(payload[C.KEY_CANT_ENTER_HOME_STRETCH_ONLINE]);
        }

        List<Tuple<int, List<int>>> moves = new List<Tuple<int, List<int>>>();

        var pegMoves = new Dictionary<int, List<int>>();
        var pegMovesPayload = payload[C.KEY_PEG_MOVES] as List<object>;
        foreach (var data in pegMovesPayload) {
            var pegMove = data as Dictionary<string, object>;
            int pegNumber = Convert.ToInt32(pegMove[C.KEY_PEG_NUMBER]);
            var movesResult = new List<int>();
            var movesPayload = pegMove[C.KEY_MOVES] as List<object>;
            foreach (var movePayload in movesPayload) {
                movesResult.Add(Convert.ToInt32(movePayload));
            }

            // Dictionary.Add throws ArgumentException if the payload lists the same peg number
            // twice.
            pegMoves.Add(pegNumber, movesResult);
        }

        // This step normalises the moves to exactly four entries, for pegs 0 to 3, in peg order,
        // filling gaps with empty lists; peg numbers outside 0 to 3 are parsed but dropped. For
        // example, pegs {2:[3], 0:[1,6]} become [(0,[1,6]), (1,[]), (2,[3]), (3,[])].
        for (int i = 0; i < 4; i++) {
            if (pegMoves.ContainsKey(i)) {
                moves.Add(new Tuple<int, List<int>>(i, pegMoves[i]));
            }
            else {
                moves.Add(new Tuple<int, List<int>>(i, new List<int>()));
            }
        }

        // Moves are forwarded only for the local player. For other players the payload is parsed
        // and then discarded.
        if (clientPlayerID == _myPlayerID) {
            SetCurrentMovesImpl (clientPlayerID, moves, sameOffset, allPegsLocked, cantEnterHomeStretch, getTimeLeft, _Delegate);
        }
    }

    public static void UnlockPeg(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate, Action resetTimer) {

        int serverPlayerID = Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]);
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerID);
        int pegNumber = Convert.ToInt32(payload[C.KEY_PEG_NUMBER]);
        var diceHistory = new List<int>();
        // A dice history that is not a List<object> yields null here and makes the foreach throw.
        foreach (var data in payload[C.KEY_DICE_HISTORY] as List<object>) {
            diceHistory.Add(Convert.ToInt32(data));
        }
        bool unlockWithSix = Convert.ToBoolean(payload[C.KEY_UNLOCK_WITH_SIX]);
        UnlockPegImpl(clientPlayerID, pegNumber, diceHistory, unlockWithSix, _myPlayerID, _Delegate, resetTimer);
    }

    public static void MovePeg(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate, Action resetTimer) {

        int serverPlayerID = Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]);
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerID);
        int pegNumber = Convert.ToInt32(payload[C.KEY_PEG_NUMBER]);
        int move = Convert.ToInt32(payload[C.KEY_MOVE]);
        var diceHistory = new List<int>();
        foreach (var data in payload[C.KEY_DICE_HISTORY] as List<object>) {
            diceHistory.Add(Convert.ToInt32(data));
        }

        bool rollAgain = Convert.ToBoolean(payload[C.KEY_ROLL_AGAIN]);
        bool enteredHomeOffset = Convert.ToBoolean(payload[C.KEY_ENTERED_HOME_OFFSET]);
        bool enteredSafeCell = Convert.ToBoolean(payload[C.KEY_ENTERED_SAFE_CELL]);
        bool leftSafeCell = Convert.ToBoolean(payload[C.KEY_LEFT_SAFE_CELL]);

        // Each cut peg becomes a tuple of (client player ID, peg number), with the player first.
        // The player comes from the cut entry's KEY_TO_SERVER_PLAYER_ID, mapped to client space.
        List<Tuple<int, int>> cutPegs = new List<Tuple<int, int>>();
        var cutPegsPayload = payload[C.KEY_CUT_PEGS] as List<object>;
        foreach (var data in cutPegsPayload) {
            var cutPeg = data as Dictionary<string, object>;
            int pegId = Convert.ToInt32(cutPeg[C.KEY_PEG_NUMBER]);
            int cutPlayerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(cutPeg[C.KEY_TO_SERVER_PLAYER_ID]));

            cutPegs.Add(new Tuple<int, int>(cutPlayerId, pegId));
        }

        // The last argument is true when the mover is not the local player, which selects
        // MovePegImpl's remote branch.
        MovePegImpl(clientPlayerID, pegNumber, move, diceHistory, cutPegs, rollAgain, enteredHomeOffset, enteredSafeCell, leftSafeCell,
            _Delegate, resetTimer, clientPlayerID != _myPlayerID);
    }

    /// <summary>
    /// Builds a single (peg number, move list) tuple, the same shape as each entry SetCurrentMoves
    /// produces. Unlike SetCurrentMoves, it forwards without checking whether the player is local.
    /// </summary>
    public static void ApplyBotMove(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate) {

        var move = payload[C.KEY_PEG_MOVE] as Dictionary<string, object>;
        int pegNumber = Convert.ToInt32(move[C.KEY_PEG_NUMBER]);
        var moves = new List<Int32>();
        var movesData = move[C.KEY_MOVES] as List<object>;
        foreach (var data in movesData) {
            moves.Add(Convert.ToInt32(data));
        }

        int serverPlayerID = Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]);
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerID);

        ApplyBotMoveImpl(clientPlayerID, new Tuple<int, List<int>>(pegNumber, moves), _Delegate);
    }

    public static void GameWon(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate, WebsocketMessageDispatcher _Dispatcher) {

        int serverPlayerID = Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]);
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerID);

        // The wallet is updated only when the winner flag is true, and always before the delegate
        // is told who won. Enum.Parse is case-sensitive and throws ArgumentException on an unknown
        // currency name.
        if (Convert.ToBoolean(payload[C.KEY_IS_WINNER])) {
            var currency = (Currency) Enum.Parse(typeof(Currency), payload[C.BET_CURRENCY].ToString());
            int balance = Convert.ToInt32(payload[C.BALANCE]);
            PersistentWalletManager.getInstance().UpdateWalletBalance(currency, balance);
        }
        GameWonImpl(clientPlayerID, _Delegate);
    }

    public static void OnReceivedEmoji(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate) {

        int serverPlayerID = Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]);
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerID);
        // The emoji is parsed from its string form, which matches SendEmoji sending
        // emoji.ToString(). Enum.Parse also accepts a numeric string.
        EmojiState emojiState = (EmojiState) Enum.Parse(typeof(EmojiState), payload[C.KEY_EMOJI_STATE].ToString());

        _Delegate.ShowEmoji(clientPlayerID, emojiState);
    }

    public static void OnReceivedAudioStatus(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, IShortLudoGameServiceDelegate _Delegate) {

        int serverPlayerID = Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]);
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(serverPlayerID);
        // SendAudioStatus sends the status as an int, and Enum.Parse accepts the resulting numeric
        // string as well as a name. For example, a payload value of 2 becomes "2" and parses to
        // the CallStatus whose value is 2.
        CallStatus audioStatus = (CallStatus) Enum.Parse(typeof(CallStatus), payload[C.KEY_AUDIO_STATE].ToString());

        _Delegate.UpdateAudioStatus(clientPlayerID, audioStatus);
    }
    public static void OnSessionTimedOut(Dictionary<string, object> payload, IShortLudoGameServiceDelegate _Delegate)
    {
        // The show action and the GAME_DISCONNECTED_INGAME analytics event fire only when the
        // store's session-timed-out state has its show flag set; otherwise nothing happens.
        if (LPUnidux.LPStore.State.SessionTimedOutState.show)
        {
            SessionTimedOutDisplayActions.DispatchShowAction();
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_DISCONNECTED_INGAME);
        }
    }

    /// <summary>
    /// Sends a roll request only for the local player; calls for any other ID do nothing.
    /// </summary>
    public static void RequestDiceRoll(int playerID, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher) {
        if (playerID == _myPlayerID) {

            Dictionary<string, object> payload = new Dictionary<string, object>();
            // By default the request carries -1 under KEY_FORCED_DICE. The default is overwritten
            // only on the session's first roll.
            var forcedDiceValue = -1;
            payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            payload[C.KEY_FORCED_DICE] = forcedDiceValue;

            var IsFirstDiceRollInSessionCompleted = TeldaLio.PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION, false, true);
            UnityEngine.Debug.LogError("first time dice" + IsFirstDiceRollInSessionCompleted);
            // On the first roll of a session, the persisted flag is false. Random.value lies in
            // [0, 1], so a value of 0.5 or less forces 1 and anything higher forces 6, each about
            // half the time. The flag is then set to true, so later calls send -1.
            if (!IsFirstDiceRollInSessionCompleted)
            {
                if (UnityEngine.Random.value <= 0.5f)
                {
                    payload[C.KEY_FORCED_DICE] = 1;
                }
                else
                {
                    payload[C.KEY_FORCED_DICE] = 6;
                }
                // The flag is written before the request is sent, so a failed send still counts as
                // the first roll.
                TeldaLio.PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION, true, true);
            }
            _Dispatcher.SendGamePayload(C.TYPE_REQUEST_DICE_ROLL, payload);
        }
    }

    /// <summary>
    /// Requests the current move list, which arrives later through SetCurrentMoves; only the local
    /// player can ask.
    /// </summary>
    public static void GetCurrentMoves(int playerID, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher) {
        if (playerID == _myPlayerID) {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            _Dispatcher.SendGamePayload(C.TYPE_GET_CURRENT_MOVES, payload);
        }
    }

    /// <summary>
    /// Sends the chosen peg and move only for the local player; calls for other IDs are silently
    /// ignored.
    /// </summary>
    public static void ApplyMove(int playerID, int pegNumber, int move, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher) {
        if (playerID == _myPlayerID) {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            payload[C.KEY_PEG_NUMBER] = pegNumber;
            payload[C.KEY_MOVE] = move;
            _Dispatcher.SendGamePayload(C.TYPE_APPLY_MOVE, payload);
        }
    }

    /// <summary>
    /// This reverses the padding done in SetCurrentMoves by keeping only pegs that have at least
    /// one move. For example, [(0,[]), (1,[4]), (2,[]), (3,[])] sends a single entry for peg 1.
    /// Unlike the requests above, it sends for any player ID. A null move list throws on Count.
    /// </summary>
    public static void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher) {
        var movesPayload = new List<Dictionary<string, object>>();
        foreach (var move in moves) {
            var movePayload = new Dictionary<string, object>();
            movePayload[C.KEY_PEG_NUMBER] = move.Item1;
            // The List<int> itself is stored in the payload, not converted to objects, so the
            // dispatcher must serialise it as is.
            movePayload[C.KEY_MOVES] = move.Item2;
            if (move.Item2.Count > 0) {
                movesPayload.Add(movePayload);
            }
        }

        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload[C.KEY_PEG_MOVES] = movesPayload;
        payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        _Dispatcher.SendGamePayload(C.TYPE_GET_BOT_SELECTED_MOVE, payload);
    }

    public static void SendEmoji(int playerID, EmojiState emoji, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher) {
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        // The emoji is sent by name, which OnReceivedEmoji parses back with Enum.Parse.
        payload[C.KEY_EMOJI_STATE] = emoji.ToString();
        _Dispatcher.SendGamePayload(C.TYPE_SEND_EMOJI, payload);
    }
    public static void SendAudioStatus(int playerID, CallStatus status, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher) {
        const string AUDIO_DATA_TYPE = "audio_type";
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        // The status goes out as its integer value, not its name, unlike the emoji path.
        payload[C.KEY_AUDIO_STATE] = (int)status;
        // Each audio payload also carries the fixed string "audio_type" under KEY_AUDIO_DATA_TYPE.
        payload[C.KEY_AUDIO_DATA_TYPE] = AUDIO_DATA_TYPE;
        _Dispatcher.SendGamePayload(C.TYPE_SEND_AUDIO, payload);
    }


}
