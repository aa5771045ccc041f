/*
 * Turns game messages that arrive as string-keyed payload dictionaries into calls on a game
 * delegate, and builds outgoing request payloads that go out through a websocket dispatcher. Each
 * public receive handler reads its values with Convert, maps server player IDs to client IDs
 * through PlayerIDMapping, and passes them to a private Impl method. The Impl method picks the
 * timer, delay and auto-move arguments by checking whether the player is the local one and whether
 * auto-play is on in the shared store state. Request methods work the other way, mapping client
 * IDs back to server IDs before sending, and several send only for the local player. The class
 * keeps no state of its own: callers supply the local player ID, the mapping, the delegate, the
 * dispatcher and a callback that resets the roll start time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public static class SimpleLudoOnlineGameServiceUtils
{
    //**IMPL**
    static void SwitchPlayerTurnImpl(int fromPlayerID, int toPlayerId, int _myPlayerID,
    ISimpleLudoGameServiceDelegate _Delegate, Action ResetRollStartTime)
    {
        // The roll start time is reset before the delegate hears of the new turn, while
        // UnlockPegImpl and MovePegImpl reset it only after notifying the delegate.
        ResetRollStartTime();
        // There are three outcomes. For the local player with auto-play on, the delegate gets
        // true, then 1 where the manual path passes _TIMER_TOTAL_TIME, then 0 and a hard-coded
        // true. For the local player without auto-play, only that 1 changes back to
        // _TIMER_TOTAL_TIME. For any other player it gets false, _MANUAL_DELAY and
        // _ENABLE_AUTO_MOVE instead.
        if (toPlayerId == _myPlayerID)
        {
            if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID,
                true, 1, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID,
                true, C.GamePlay._TIMER_TOTAL_TIME, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else
        {
            _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID,
                false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
    }

    //**IMPL**
    static void RollDiceForResultImpl(int playerID, List<int> diceHistory,
    int diceResult, bool rollAgain, bool otherPlayer, bool isBot, ISimpleLudoGameServiceDelegate _Delegate)
    {
        // A false otherPlayer marks the local player. Only the other-player branch passes isBot
        // on, and it calls the separate RollOtherDiceForresult method. For the local player isBot
        // is ignored.
        if (otherPlayer == false)
        {
			if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.RollDiceForResult(playerID, diceHistory,
                   diceResult, rollAgain, C.GamePlay._ENABLE_INTERACTION, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.RollDiceForResult(playerID, diceHistory,
                    diceResult, rollAgain, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else
        {
            _Delegate.RollOtherDiceForresult(playerID, diceHistory,
                diceResult, rollAgain, isBot, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE);
        }
    }

    //**IMPL**
    static void GameWonImpl(int playerID, ISimpleLudoGameServiceDelegate _Delegate)
    {
        _Delegate.GameWon(playerID);
    }
    //**IMPL**
    static void SetCurrentMovesImpl(int playerID, List<Tuple<int, List<int>>> moves,
    bool sameOffsetForPegs, bool allPegsLocked, bool cantEnterHomeStretch, float getTimeLeft, ISimpleLudoGameServiceDelegate _Delegate)
    {
        // Under auto-play the time left from the caller is replaced by 1, so a caller's value of,
        // say, 12.5 reaches the delegate as 1. The second-to-last argument is always true.
        if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            getTimeLeft = 1;
        }
        _Delegate.SetCurrentMoves(playerID, moves, sameOffsetForPegs, allPegsLocked, getTimeLeft, true, cantEnterHomeStretch);
    }

    //**IMPL**
    static void UnlockPegImpl(int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix, int _myPlayerID,
    ISimpleLudoGameServiceDelegate _Delegate, Action ResetRollStartTime)
    {
        // The branches match SwitchPlayerTurnImpl: 1 or _TIMER_TOTAL_TIME for the local player
        // depending on auto-play, and _MANUAL_DELAY with _ENABLE_AUTO_MOVE for anyone else.
        if (playerID == _myPlayerID)
        {
            if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.UnlockPeg(playerID, pegNumber, diceHistory,
                    unlockWithSix, true, 1, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.UnlockPeg(playerID, pegNumber, diceHistory,
                    unlockWithSix, true, C.GamePlay._TIMER_TOTAL_TIME, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else
        {
            _Delegate.UnlockPeg(playerID, pegNumber, diceHistory,
              unlockWithSix, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }

        ResetRollStartTime();
    }

    //**IMPL**
    static void MovePegImpl(int playerID, int pegNumber, int move, List<int> diceHistory,
      List<Tuple<int, int>> cutPegs, bool rollAgain, bool enteredHomeOffset,
      bool enteredSafeCell, bool leftSafeCell, ISimpleLudoGameServiceDelegate _Delegate, Action ResetRollStartTime, bool otherPlayer)
    {

        // This is the same auto-play split as RollDiceForResultImpl, except that both the local
        // and the other-player paths call MovePeg. The only differences are the 1 versus
        // _TIMER_TOTAL_TIME value and the hard-coded true versus _ENABLE_AUTO_MOVE.
        if (otherPlayer == false)
        {
			if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {

                _Delegate.MovePeg(playerID, pegNumber, move, diceHistory,
                  cutPegs, rollAgain, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.MovePeg(playerID, pegNumber, move, diceHistory,
                    cutPegs, rollAgain, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else
        {
            _Delegate.MovePeg(playerID, pegNumber, move, diceHistory,
                  cutPegs, rollAgain, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }

        // The reset runs after the delegate call on every branch, so the delegate sees the old
        // roll start time while handling the move.
        ResetRollStartTime();
    }

    //**IMPL**
    static void ApplyBotMoveImpl(int playerID, Tuple<int, List<int>> moves, ISimpleLudoGameServiceDelegate _Delegate)
    {
        _Delegate.ApplyBotMove(playerID, moves);
    }

    //**IMPL**
    static void OnReceivedEmojiImpl(int playerID, EmojiState emoji, ICricketLudoGameServiceDelegate _Delegate)
    {
        _Delegate.ShowEmoji(playerID, emoji);
    }

    //**QUE**
    public static void RollDiceForResult(Dictionary<string, object> payload, int _myPlayerID,
    PlayerIDMapping _PlayerIDMapping, ISimpleLudoGameServiceDelegate _Delegate)
    {
        // If the key is missing, the dictionary indexer throws KeyNotFoundException. If the value
        // is not a List<object>, the as-cast yields null and the foreach below throws.
        List<object> objDiceHistory = payload[C.KEY_DICE_HISTORY] as List<object>;
        List<int> diceHistory = new List<int>();
        foreach (object diceRoll in objDiceHistory)
        {
            // Convert.ToInt32 accepts whatever boxed numeric or numeric-string type the payload
            // holds, and rounds fractional values to the nearest integer.
            diceHistory.Add(Convert.ToInt32(diceRoll));
        }
        int diceResult = Convert.ToInt32(payload[C.KEY_DICE_RESULT]);
        // The server ID must be mapped before the comparison with _myPlayerID, which is a client
        // ID.
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        bool rollAgain = Convert.ToBoolean(payload[C.KEY_ROLL_AGAIN]);
        bool isBot = Convert.ToBoolean(payload[C.KEY_IS_BOT]);
        Debug.Log("rollDiceResult: clientplayerID:" + clientPlayerID);
        // For example, if the mapped ID is 2 and _myPlayerID is 2, otherPlayer is false and the
        // local timer and auto-play handling applies. Any other ID takes the
        // RollOtherDiceForresult path.
        if (clientPlayerID == _myPlayerID)
        {
            RollDiceForResultImpl(clientPlayerID, diceHistory, diceResult, rollAgain, false, isBot, _Delegate);
        }
        else
        {
            RollDiceForResultImpl(clientPlayerID, diceHistory, diceResult, rollAgain, true, isBot, _Delegate);
        }
    }

    //**QUE**
    public static void SwitchPlayerTurn(Dictionary<string, object> payload, int _myPlayerID,
    PlayerIDMapping _PlayerIDMapping, ISimpleLudoGameServiceDelegate _Delegate, Action resetTimer)
    {
        // Both the from and to IDs are mapped to client IDs so that SwitchPlayerTurnImpl can
        // compare the target with _myPlayerID.
        int fromPlayerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_FROM_SERVER_PLAYER_ID]));
        int toPlayerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_TO_SERVER_PLAYER_ID]));
        bool tokenCantMove = Convert.ToBoolean(payload[C.KEY_TOKEN_CANT_MOVE]);
        
        SwitchPlayerTurnImpl(fromPlayerId, toPlayerId, _myPlayerID, _Delegate, resetTimer);
    }

    //**QUE**
    public static void SetCurrentMoves(Dictionary<string, object> payload, int _myPlayerID, float getTimeLeft,
    PlayerIDMapping _PlayerIDMapping, ISimpleLudoGameServiceDelegate _Delegate)
    {
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        bool sameOffsetForPegs = Convert.ToBoolean(payload[C.KEY_IS_SAME_OFFSET_FOR_PLAYER]);
        bool allPegsLocked = Convert.ToBoolean(payload[C.KEY_ALL_PEGS_LOCKED]);
        bool cantEnterHomeStretch = false;
        // This key is optional. When it is absent, the flag stays false instead of the indexer
        // throwing.
        if (payload.ContainsKey(C.KEY_CANT_ENTER_HOME_STRETCH_ONLINE))
        {
            cantEnterHomeStretch = Convert.ToBoolean(payload[C.KEY_CANT_ENTER_HOME_STRETCH_ONLINE]);
        }
        List<Tuple<int, List<int>>> moves = new List<Tuple<int, List<int>>>();
        //check if all 4 pegs are here.
        //create a temp dict.
        Dictionary<int, List<int>> movesTemp = new Dictionary<int, List<int>>();
        // The payload holds only pegs that have moves, each given as a dictionary with a peg
        // number and a list of moves.
        List<object> objPegMoves = payload[C.KEY_PEG_MOVES] as List<object>;
        foreach (object objPegMove in objPegMoves)
        {
            Dictionary<string, object> pegMove = objPegMove as Dictionary<string, object>;
            int pegNumber = Convert.ToInt32(pegMove[C.KEY_PEG_NUMBER]);
            List<int> movesForPeg = new List<int>();
            List<object> objMoves = pegMove[C.KEY_MOVES] as List<object>;
            foreach (object objMove in objMoves)
            {
                movesForPeg.Add(Convert.ToInt32(objMove));
            }
            // Dictionary.Add throws ArgumentException if the payload lists the same peg number
            // twice.
            movesTemp.Add(pegNumber, movesForPeg);
        }
        // This normalises the result to exactly four tuples, ordered by peg 0 to 3, with an empty
        // list for any peg the payload left out. For example, pegs [{2: [3,5]}] become (0,[]),
        // (1,[]), (2,[3,5]), (3,[]). Peg numbers outside 0–3 are parsed and then dropped.
        for (int i = 0; i < 4; i++)
        {
            //create a Tuple.
            if (movesTemp.ContainsKey(i))
            {
                moves.Add(new Tuple<int, List<int>>(i, movesTemp[i]));
            }
            else
            {
                moves.Add(new Tuple<int, List<int>>(i, new List<int>()));
            }
        }
        // Moves for any player other than the local one are parsed and then discarded; the
        // delegate is not called.
        if (clientPlayerID == _myPlayerID)
        {
            SetCurrentMovesImpl(clientPlayerID, moves, sameOffsetForPegs, allPegsLocked, cantEnterHomeStretch, getTimeLeft, _Delegate);
        }
    }

    //**QUE**
    public static void UnlockPeg(Dictionary<string, object> payload, int _myPlayerID,
    PlayerIDMapping _PlayerIDMapping, ISimpleLudoGameServiceDelegate _Delegate, Action resetTimer)
    {
        //call unlock peg so to reset my roll start time and update ui
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        // Unlike the other handlers, the dice history is cast inline inside the foreach. A missing
        // or non-list value fails in the same way as in RollDiceForResult.
        int pegNumber = Convert.ToInt32(payload[C.KEY_PEG_NUMBER]);
        List<int> diceHistory = new List<int>();
        foreach (object diceRoll in payload[C.KEY_DICE_HISTORY] as List<object>)
        {
            diceHistory.Add(Convert.ToInt32(diceRoll));
        }
        bool unlockWithSix = Convert.ToBoolean(payload[C.KEY_UNLOCK_WITH_SIX]);
        // The local-versus-other choice and the roll start time reset both happen inside
        // UnlockPegImpl, so this handler is parsing only.
        UnlockPegImpl(clientPlayerID, pegNumber, diceHistory, unlockWithSix, _myPlayerID,
        _Delegate, resetTimer);
    }

    //**QUE**
    public static void MovePeg(Dictionary<string, object> payload, int _myPlayerID,
    PlayerIDMapping _PlayerIDMapping, ISimpleLudoGameServiceDelegate _Delegate, Action resetTimer)
    {

        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        int pegNumber = Convert.ToInt32(payload[C.KEY_PEG_NUMBER]);
        int move = Convert.ToInt32(payload[C.KEY_MOVE]);
        bool rollAgain = Convert.ToBoolean(payload[C.KEY_ROLL_AGAIN]);

        bool enteredHomeOffset = Convert.ToBoolean(payload[C.KEY_ENTERED_HOME_OFFSET]);
        bool enteredSafeCell = Convert.ToBoolean(payload[C.KEY_ENTERED_SAFE_CELL]);
        bool leftSafeCell = Convert.ToBoolean(payload[C.KEY_LEFT_SAFE_CELL]);

        List<Tuple<int, int>> cutPegs = new List<Tuple<int, int>>();
        // Each cut peg entry is a dictionary with a peg number and the server ID of the player
        // that owns the cut peg.
        List<object> objCutPegs = payload[C.KEY_CUT_PEGS] as List<object>;
        List<int> diceHistory = new List<int>();
        foreach (object diceRoll in payload[C.KEY_DICE_HISTORY] as List<object>)
        {
            diceHistory.Add(Convert.ToInt32(diceRoll));
        }
        foreach (object objCutPeg in objCutPegs)
        {
            Dictionary<string, object> cutPegData = objCutPeg as Dictionary<string, object>;
            int cutPegNumber = Convert.ToInt32(cutPegData[C.KEY_PEG_NUMBER]);
            // The owner's ID comes from KEY_TO_SERVER_PLAYER_ID and is mapped to a client ID. The
            // tuple stores (player, peg), which is the reverse of the order it is read in.
            int cutClientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(cutPegData[C.KEY_TO_SERVER_PLAYER_ID]));
            cutPegs.Add(new Tuple<int, int>(cutClientPlayerID, cutPegNumber));
        }
       
        // otherPlayer is derived here rather than passed in. It is true whenever the mover's
        // client ID differs from the local player's.
        MovePegImpl(clientPlayerID, pegNumber, move, diceHistory,
           cutPegs, rollAgain, enteredHomeOffset, enteredSafeCell, leftSafeCell, 
           _Delegate, resetTimer, clientPlayerID != _myPlayerID);

    }

    //**QUE**
    public static void ApplyBotMove(
    Dictionary<string, object> payload,
       PlayerIDMapping _PlayerIDMapping, ISimpleLudoGameServiceDelegate _Delegate)
    {
        // This payload carries a single peg move as a dictionary, not a list, so the result is one
        // tuple. No local-player check is made, so the delegate is told about every player's bot
        // move.
        Dictionary<string, object> moves = payload[C.KEY_PEG_MOVE] as Dictionary<string, object>;
        int pegNumber = Convert.ToInt32(moves[C.KEY_PEG_NUMBER]);
        List<int> movesInt = new List<int>();
        List<object> movesObj = moves[C.KEY_MOVES] as List<object>;
        foreach (object moveobj in movesObj)
        {
            movesInt.Add(Convert.ToInt32(moveobj));
        }
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));

        ApplyBotMoveImpl(clientPlayerID, new Tuple<int, List<int>>(pegNumber, movesInt), _Delegate);
    }

    //**QUE**
    public static void GameWon(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping,
         ISimpleLudoGameServiceDelegate _Delegate, WebsocketMessageDispatcher _Dispatcher)
    {
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        // The wallet is updated only when the winner flag is true. Enum.Parse throws
        // ArgumentException if the currency string matches no Currency name, and the new balance
        // is stored as an int.
        if (Convert.ToBoolean(payload[C.KEY_IS_WINNER]))
        {
            Currency newBalanceCurrency = (Currency)Enum.Parse(typeof(Currency), payload[C.BET_CURRENCY].ToString());
            int newBalance = Convert.ToInt32(payload[C.BALANCE]);
            PersistentWalletManager.getInstance().UpdateWalletBalance(newBalanceCurrency, newBalance);
        }
        // The delegate is notified of the winner whether or not the wallet was updated.
        GameWonImpl(clientPlayerID, _Delegate);
    }
    public static void OnReceivedEmoji(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping,
     ISimpleLudoGameServiceDelegate _Delegate)
    {
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        // The emoji arrives as its enum name, which matches what SendEmoji sends with
        // emoji.ToString(). A name that is not in the enum makes Enum.Parse throw.
        EmojiState emojiState = (EmojiState)Enum.Parse(typeof(EmojiState), payload[C.KEY_EMOJI_STATE].ToString());
        _Delegate.ShowEmoji(clientPlayerID, emojiState);
    }
    public static void OnReceivedAudioStatus(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping,
    ISimpleLudoGameServiceDelegate _Delegate)
    {
        int clientPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        CallStatus callStatus = (CallStatus)Enum.Parse(typeof(EmojiState), payload[C.KEY_AUDIO_STATE].ToString());
        _Delegate.UpdateAudioStatus(clientPlayerID, callStatus);
    }
    public static void OnSessionTimedOut(Dictionary<string, object> payload, ISimpleLudoGameServiceDelegate _Delegate)
    {
        // The payload is not read. The show action and the GAME_DISCONNECTED_INGAME analytics
        // event fire only while the store's session-timed-out state has show set, and nothing
        // happens otherwise.
        if (LPUnidux.LPStore.State.SessionTimedOutState.show)
        {
            SessionTimedOutDisplayActions.DispatchShowAction();
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_DISCONNECTED_INGAME);
        }
    }
    //**REQ**
    public static void RequestDiceRoll(int playerID,int _myPlayerID,
    PlayerIDMapping _PlayerIDMapping,WebsocketMessageDispatcher _Dispatcher)
    {
       
        // Only the local player may request a roll. Calls made for any other player ID send
        // nothing.
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();


            // -1 is the value sent on every roll except the first forced one in a session.
            int forceDice = -1;
            data[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            data[C.KEY_FORCED_DICE] = forceDice;
            // The persistent flag defaults to false, so the first request after it is cleared
            // takes the forced branch.
            bool firstDiceRoll = TeldaLio.PersistentDB.getInstance().Get<bool>(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION, false, true, "DEFAULT");
            Debug.LogError("first time dice" + firstDiceRoll);
            if (!firstDiceRoll)
            {
                // Random.value lies in 0–1 inclusive, so each of the two forced results, 1 and 6,
                // has about half the chance.
                if (UnityEngine.Random.value <= 0.5f)
                {
                    data[C.KEY_FORCED_DICE] = 1; // force start with diceresult 1
                }
                else
                {
                    data[C.KEY_FORCED_DICE] = 6; // force start with diceresult 6

                }

                // The flag is set to true before the payload is sent, so every later request in
                // the session sends -1 even if this send fails.
                TeldaLio.PersistentDB.getInstance().Set<bool>(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION, true, true, "DEFAULT");

            }
            _Dispatcher.SendGamePayload(C.TYPE_REQUEST_DICE_ROLL, data);
        }
    }

    //**REQ**
    public static void GetCurrentMoves(int playerID, int _myPlayerID,
     PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {

        // As with RequestDiceRoll, a call for a non-local player sends nothing.
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            _Dispatcher.SendGamePayload(C.TYPE_GET_CURRENT_MOVES, data);
        }
    }

    //**REQ**
    public static void ApplyMove(int playerID, int pegNumber, int move, int _myPlayerID,
    PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        // Pegs and moves are sent as given; only the player ID is translated to its server value.
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            data[C.KEY_PEG_NUMBER] = pegNumber;
            data[C.KEY_MOVE] = move;
            _Dispatcher.SendGamePayload(C.TYPE_APPLY_MOVE, data);
        }
    }

    //**REQ**
    public static void GetBotSelectedMove(
     int playerID, List<Tuple<int, List<int>>> moves, PlayerIDMapping _PlayerIDMapping,
       WebsocketMessageDispatcher _Dispatcher)
    {

        // No local-player check is made here, so a move can be requested for any player ID the
        // mapping knows.
        List<Dictionary<string, object>> pegMoves = new List<Dictionary<string, object>>();

        foreach (Tuple<int, List<int>> move in moves)
        {
            Dictionary<string, object> innerMove = new Dictionary<string, object>();
            innerMove[C.KEY_PEG_NUMBER] = move.Item1;
            innerMove[C.KEY_MOVES] = move.Item2;
            // Pegs with no moves are left out, which reverses the padding that SetCurrentMoves
            // adds. A four-peg list with moves only for peg 1 sends one entry.
            if (move.Item2.Count > 0)
            {
                pegMoves.Add(innerMove);
            }
        }
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[C.KEY_PEG_MOVES] = pegMoves;
        data[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        _Dispatcher.SendGamePayload(C.TYPE_GET_BOT_SELECTED_MOVE, data);
    }
    /// <summary>
    /// The emoji goes out by enum name, so the OnReceivedEmoji handler can parse it back with
    /// Enum.Parse. No local-player check is made.
    /// </summary>
    public static void SendEmoji(
     int playerID, EmojiState emoji, PlayerIDMapping _PlayerIDMapping,
       WebsocketMessageDispatcher _Dispatcher)
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        data[C.KEY_EMOJI_STATE] = emoji.ToString();
        _Dispatcher.SendGamePayload(C.TYPE_SEND_EMOJI, data);
    }
    //**REQ**
    public static void SendAudioStatus(int playerID, CallStatus status, PlayerIDMapping _PlayerIDMapping,
       WebsocketMessageDispatcher _Dispatcher)
    {

        string dataType = "audio_type";
        Dictionary<string, object> data = new Dictionary<string, object>();
        data[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID); 
        // The call status is sent as its integer value, alongside the fixed "audio_type" data type
        // string.
        data[C.KEY_AUDIO_STATE] = (int)status;
        data[C.KEY_AUDIO_DATA_TYPE] = dataType;
        _Dispatcher.SendGamePayload(C.TYPE_SEND_AUDIO, data);
    }
}
