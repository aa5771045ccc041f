/*
 * Turns game-server messages, which arrive as string-keyed dictionaries, into calls on the
 * treasure ludo game delegate, and builds the request payloads sent back through the websocket
 * dispatcher. Each public handler reads its fields with Convert and maps server player IDs to
 * client IDs through PlayerIDMapping. Most handlers then pass the values to a private Impl helper,
 * which picks an argument set by two tests: whether the player is the local one, and whether
 * autoplay is on in the global LPStore state. Turn, unlock and move handlers also run a
 * caller-supplied callback that resets the roll start time. The outgoing senders map client IDs
 * back to server IDs, and four of them send only for the local player.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UniRx;
using static LPUnidux;

public static class TreasureLudoOnlineGameServiceUtils
{
    /// <summary>
    /// The delegate gets one of three argument sets. With autoplay on and the turn going to the
    /// local player, it gets 1 where manual play passes C.GamePlay._TIMER_TOTAL_TIME. Both local
    /// variants pass true and 0 in the slots where the remote variant passes
    /// C.GamePlay._MANUAL_DELAY and C.GamePlay._ENABLE_AUTO_MOVE.
    /// </summary>
    static void SwitchPlayerTurnImpl(int fromPlayerID, int toPlayerId, int _myPlayerID, ITreasureLudoGameServiceDelegate _Delegate, Action ResetRollStartTime)
    {
        // The roll start time is reset before the delegate hears of the new turn, whereas
        // UnlockPegImpl and MovePegImpl reset it after their delegate call.
        ResetRollStartTime();

        if (toPlayerId == _myPlayerID)
        {
            // Autoplay is read from the store at the moment each message is handled, so toggling
            // it takes effect from the next server message.
            if( LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn )
            {
                _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, true, 1, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, true, C.GamePlay._TIMER_TOTAL_TIME, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else
        {
            _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
    }

    /// <summary>
    /// Local rolls go to RollDiceForResult and ignore isBot. Rolls by other players go to
    /// RollOtherDiceForresult, which receives isBot and the configured auto-move flag rather than a
    /// fixed true.
    /// </summary>
    static void RollDiceForResultImpl(int playerID, List<int> diceHistory, int diceResult, bool rollAgain, bool otherPlayer, bool isBot, ITreasureLudoGameServiceDelegate _Delegate)
    {

        if (!otherPlayer)
        {
            if(LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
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

    /// <summary>
    /// For other players only the player, result, score and winners reach the delegate;
    /// rollDiceAgain and all the timing constants are dropped.
    /// </summary>
    static void RollPickChestResultImpl(int playerID, int result, bool rollDiceAgain, int score, List<int> winnersSoFar, bool otherPlayer, ITreasureLudoGameServiceDelegate _Delegate)
    {
        if (!otherPlayer)
        {
            if(LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.RollPickChestResult(playerID, result, rollDiceAgain, score, winnersSoFar, C.GamePlay._ENABLE_INTERACTION, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                // Unlike the autoplay branch, the slot after the bot delay here takes
                // C.GamePlay._ENABLE_AUTO_MOVE instead of true.
                _Delegate.RollPickChestResult(playerID, result, rollDiceAgain, score, winnersSoFar, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else
        {
            _Delegate.RollOtherPickChestForresult(playerID, result, score, winnersSoFar);
        }
    }

    static void GameWonImpl(int playerID, ITreasureLudoGameServiceDelegate _Delegate, Dictionary<int, int> playerGemMap)
    {
        _Delegate.GameWon(playerID, playerGemMap);
    }

    /// <summary>
    /// getTimeLeft is a by-value parameter, so overwriting it only changes what this call forwards.
    /// For example, 12.5 seconds left becomes 1 under autoplay.
    /// </summary>
    static void SetCurrentMovesImpl(int playerID, List<Tuple<int, List<int>>> moves, bool sameOffsetForPegs, bool allPegsLocked , float getTimeLeft, ITreasureLudoGameServiceDelegate _Delegate)
    {
        if(LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
        {
            getTimeLeft = 1f;
        }
        
        _Delegate.SetCurrentMoves(playerID, moves, sameOffsetForPegs, allPegsLocked, getTimeLeft, true);
    }

    /// <summary>
    /// The branching matches SwitchPlayerTurnImpl: for the local player, autoplay shortens the
    /// timer slot to 1, and the other slots stay the same.
    /// </summary>
    static void UnlockPegImpl(int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix, int _myPlayerID, ITreasureLudoGameServiceDelegate _Delegate, Action ResetRollStartTime)
    {
        if (playerID == _myPlayerID)
        {
            if(LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, true, 1, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, true, C.GamePlay._TIMER_TOTAL_TIME, 0, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else
        {
            _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        // The reset runs after the delegate call, whichever branch was taken.
        ResetRollStartTime();
    }

    /// <summary>
    /// The local branches pass true in the auto-move slot, and the other-player branch passes
    /// C.GamePlay._ENABLE_AUTO_MOVE. Every branch forwards the full set of move details, including
    /// cut pegs and winners.
    /// </summary>
    static void MovePegImpl(int playerID, int pegNumber, int move, List<int> diceHistory, List<Tuple<int, int>> cutPegs,
        bool rollAgain, bool isGemPosition, bool leftGemPosition, bool isChestPosition, int gems, List<int> winnersSoFar, bool enteredHomeOffset, bool enteredSafeCell, bool leftSafeCell, ITreasureLudoGameServiceDelegate _Delegate, Action ResetRollStartTime, bool otherPlayer)
    {
        if (!otherPlayer)
        {
            if(LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            {
                _Delegate.MovePeg(playerID, pegNumber, move, diceHistory, cutPegs, rollAgain, isGemPosition, leftGemPosition, isChestPosition, gems, winnersSoFar, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
            else
            {
                _Delegate.MovePeg(playerID, pegNumber, move, diceHistory, cutPegs, rollAgain, isGemPosition, leftGemPosition, isChestPosition, gems, winnersSoFar, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            }
        }
        else
        {
            _Delegate.MovePeg(playerID, pegNumber, move, diceHistory, cutPegs, rollAgain, isGemPosition, leftGemPosition, isChestPosition, gems, winnersSoFar, enteredHomeOffset, enteredSafeCell, leftSafeCell, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        ResetRollStartTime();
    }

    static void ApplyBotMoveImpl(int playerID, Tuple<int, List<int>> moves, ITreasureLudoGameServiceDelegate _Delegate)
    {
        _Delegate.ApplyBotMove(playerID, moves);
    }

    static void OnReceivedEmojiImpl(int playerID, EmojiState emoji, ICricketLudoGameServiceDelegate _Delegate)
    {
        _Delegate.ShowEmoji(playerID, emoji);
    }

    /// <summary>
    /// A missing key throws KeyNotFoundException. If the dice history is not a List&lt;object&gt;,
    /// the as-cast yields null and the foreach throws. Convert.ToInt32 accepts whatever boxed
    /// numeric type the JSON parser produced.
    /// </summary>
    public static void RollDiceForResult(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate)
    {
        List<object> diceHistoryJSON = payload[C.KEY_DICE_HISTORY] as List<object>;
        List<int> diceHistory = new List<int>();

        // The history keeps the server's order.
        foreach (var item in diceHistoryJSON)
        {
            diceHistory.Add(Convert.ToInt32(item));
        }

        var diceResult = Convert.ToInt32(payload[C.KEY_DICE_RESULT]);
        // Every server player ID in an incoming payload is turned into a client ID before any
        // comparison with _myPlayerID, because _myPlayerID is a client ID.
        var playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        var rollAgain = Convert.ToBoolean(payload[C.KEY_ROLL_AGAIN]);
        
        var isBot = Convert.ToBoolean(payload[C.KEY_IS_BOT]);
        Debug.Log("rollDiceResult: clientplayerID:" + playerID);
        // The two branches differ only in the otherPlayer flag, which routes the result to the
        // local or the remote delegate method.
        if (playerID == _myPlayerID)
        {
            RollDiceForResultImpl(playerID, diceHistory, diceResult, rollAgain, false, isBot, _Delegate);
        }
        else
        {
            RollDiceForResultImpl(playerID, diceHistory, diceResult, rollAgain, true, isBot, _Delegate);
        }
    }

    public static void RollPickChestResult(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate)
    {
        var playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        var result = Convert.ToInt32(payload[C.KEY_PICK_CHEST_RESULT]);
        var rollDiceAgain = Convert.ToBoolean(payload[C.KEY_ROLL_DICE_AGAIN]);
        var score = Convert.ToInt32(payload[C.KEY_GEMS]);

        List<int> winnerPlayerPositions = new List<int>();
        // Winners are mapped to client IDs in the server's order, so the list keeps whatever
        // ranking the server sent.
        List<object> winnerServerPlayerIDs = payload[C.KEY_WINNER_SERVER_PLAYER_IDS] as List<object>;
        foreach (var item in winnerServerPlayerIDs)
        {
            winnerPlayerPositions.Add(_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(item)));
        }

        // The otherPlayer flag is computed inline; it is true for any player other than the local
        // one.
        RollPickChestResultImpl(playerID, result, rollDiceAgain, score, winnerPlayerPositions, playerID != _myPlayerID, _Delegate);
    }

    public static void SwitchPlayerTurn(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate, Action resetTimer)
    {
        var fromPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_FROM_SERVER_PLAYER_ID]));
        var toPlayerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_TO_SERVER_PLAYER_ID]));

        SwitchPlayerTurnImpl(fromPlayerID, toPlayerId, _myPlayerID, _Delegate, resetTimer);
    }

    /// <summary>
    /// The payload's peg-move list is normalised into exactly four entries, for pegs 0 to 3 in
    /// order. For example, a payload holding only peg 2 with moves [3] yields (0,[]), (1,[]),
    /// (2,[3]), (3,[]). Peg numbers outside 0 to 3 are parsed but left out of the result.
    /// </summary>
    public static void SetCurrentMoves(Dictionary<string, object> payload, int _myPlayerID, float getTimeLeft, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate)
    {
        var playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        var sameOffset = Convert.ToBoolean(payload[C.KEY_IS_SAME_OFFSET_FOR_PLAYER]);
        var allPegsLocked = Convert.ToBoolean(payload[C.KEY_ALL_PEGS_LOCKED]);

        var movesList = new List<Tuple<int, List<int>>>();
        var movesMap = new Dictionary<int, List<int>>();
        var movesListJSON = payload[C.KEY_PEG_MOVES] as List<object>;
        foreach (var item in movesListJSON)
        {
            var moveMap = item as Dictionary<string, object>;
            int pegNumber = Convert.ToInt32(moveMap[C.KEY_PEG_NUMBER]);
            List<int> moves = new List<int>();
            var movesJSON = moveMap[C.KEY_MOVES] as List<object>;
            foreach (var movesItem in movesJSON)
            {
                moves.Add(Convert.ToInt32(movesItem));
            }
            // Dictionary.Add throws ArgumentException if the payload lists the same peg number
            // twice.
            movesMap.Add(pegNumber, moves);
        }
        for (int pegNumber = 0; pegNumber < 4; pegNumber++)
        {
            if (movesMap.ContainsKey(pegNumber))
            {
                movesList.Add(new Tuple<int, List<int>>(pegNumber, movesMap[pegNumber]));
            }
            else
            {
                movesList.Add(new Tuple<int, List<int>>(pegNumber, new List<int>()));
            }
        }

        // Move lists for other players are parsed and then discarded; only the local player's
        // moves reach the delegate.
        if (playerID == _myPlayerID)
        {
            SetCurrentMovesImpl(playerID, movesList, sameOffset, allPegsLocked, getTimeLeft, _Delegate);
        }
    }

    public static void UnlockPeg(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate, Action resetTimer)
    {
        var playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        var pegNumber = Convert.ToInt32(payload[C.KEY_PEG_NUMBER]);

        List<int> diceHistory = new List<int>();
        List<object> diceHistoryJSON = payload[C.KEY_DICE_HISTORY] as List<object>;
        foreach (var item in diceHistoryJSON)
        {
            diceHistory.Add(Convert.ToInt32(item));
        }

        var unlockWithSix = Convert.ToBoolean(payload[C.KEY_UNLOCK_WITH_SIX]);

        UnlockPegImpl(playerID, pegNumber, diceHistory, unlockWithSix, _myPlayerID, _Delegate, resetTimer);
    }

    /// <summary>
    /// This gathers every field of a peg move, maps each player reference (mover, cut-peg owners,
    /// winners) to a client ID, and forwards one flattened call.
    /// </summary>
    public static void MovePeg(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate, Action resetTimer)
    {
        var playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        var pegNumber = Convert.ToInt32(payload[C.KEY_PEG_NUMBER]);
        var move = Convert.ToInt32(payload[C.KEY_MOVE]);
        var rollAgain = Convert.ToBoolean(payload[C.KEY_ROLL_AGAIN]);

        var enteredHomeOffset = Convert.ToBoolean(payload[C.KEY_ENTERED_HOME_OFFSET]);
        var enteredSafeCell = Convert.ToBoolean(payload[C.KEY_ENTERED_SAFE_CELL]);
        var leftSafeCell = Convert.ToBoolean(payload[C.KEY_LEFT_SAFE_CELL]);


        List<Tuple<int, int>> cutPegs = new List<Tuple<int, int>>();
        var cutPegsJSON = payload[C.KEY_CUT_PEGS] as List<object>;
        List<int> diceHistory = new List<int>();
        var diceHistoryJSON = payload[C.KEY_DICE_HISTORY] as List<object>;
        foreach (var item in diceHistoryJSON)
        {
            diceHistory.Add(Convert.ToInt32(item));
        }
        foreach (var item in cutPegsJSON)
        {
            var cutPegMap = item as Dictionary<string, object>;
            int cutPegNumber = Convert.ToInt32(cutPegMap[C.KEY_PEG_NUMBER]);
            // Each cut-peg tuple is (owning player, peg number), the reverse of the order the
            // fields are read in. The owner comes from the KEY_TO_SERVER_PLAYER_ID field of each
            // entry.
            int cutPlayerPosition = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(cutPegMap[C.KEY_TO_SERVER_PLAYER_ID]));
            cutPegs.Add(new Tuple<int, int>(cutPlayerPosition, cutPegNumber));
        }

        var isGemPosition = Convert.ToBoolean(payload[C.KEY_IS_GEMSPOSITION]);
        // The chest flag is read from the KEY_ROLL_PICK_CHEST field.
        var isChestPosition = Convert.ToBoolean(payload[C.KEY_ROLL_PICK_CHEST]);
        var leftGemPosition = Convert.ToBoolean(payload[C.KEY_LEFT_GEMPOSITION]);
        var gems = Convert.ToInt32(payload[C.KEY_GEMS]);

        List<int> winnerPlayerPositions = new List<int>();
        List<object> winnerServerPlayerIDs = payload[C.KEY_WINNER_SERVER_PLAYER_IDS] as List<object>;
        foreach (var item in winnerServerPlayerIDs)
        {
            winnerPlayerPositions.Add(_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(item)));
        }

        // The final argument marks moves made by any player other than the local one.
        MovePegImpl(playerID, pegNumber, move, diceHistory, cutPegs, rollAgain,
            isGemPosition, leftGemPosition, isChestPosition, gems, winnerPlayerPositions,
            enteredHomeOffset, enteredSafeCell, leftSafeCell, _Delegate, resetTimer,
            playerID != _myPlayerID);
    }

    /// <summary>
    /// Unlike SetCurrentMoves, this does not filter by the local player; the bot's chosen peg and
    /// its move list are forwarded for whichever player the payload names.
    /// </summary>
    public static void ApplyBotMove(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate)
    {
        var pegMoveJSON = payload[C.KEY_PEG_MOVE] as Dictionary<string, object>;
        var pegNumber = Convert.ToInt32(pegMoveJSON[C.KEY_PEG_NUMBER]);

        List<int> moves = new List<int>();
        var movesJSON = pegMoveJSON[C.KEY_MOVES] as List<object>;
        foreach (var movesItem in movesJSON)
        {
            moves.Add(Convert.ToInt32(movesItem));
        }

        var _playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        ApplyBotMoveImpl(_playerID, new Tuple<int, List<int>>(pegNumber, moves), _Delegate);
    }

    /// <summary>
    /// The winner reported is the payload's player, whether or not that is the local player. When
    /// the local client is flagged as winner, the wallet is updated first, then the delegate is
    /// notified, and the socket is closed last.
    /// </summary>
    public static void GameWon(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate, WebsocketMessageDispatcher _Dispatcher)
    {
        var playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));

        if( Convert.ToBoolean(payload[C.KEY_IS_WINNER]) )
        {
            // Enum.Parse needs the exact member name of Currency and throws on any other text. The
            // balance is taken as sent and replaces the stored value for that currency.
            Currency currency   = (Currency)System.Enum.Parse(typeof(Currency),payload[C.BET_CURRENCY].ToString());
            int balance         = Convert.ToInt32(payload[C.BALANCE]);
            PersistentWalletManager.getInstance().UpdateWalletBalance(currency,balance);
        }

        Dictionary<int, int> playerGemMap = new Dictionary<int, int>();
        Dictionary<string, object> gemMapJSON = payload[C.KEY_TREASURE_ONLINE_PLAYER_GEM_MAP] as Dictionary<string, object>;
        // The gem map's keys are server player IDs written as strings, which Convert.ToInt32
        // parses. The indexer assignment means that if two keys map to the same client ID, the
        // later one wins.
        foreach (var item in gemMapJSON)
        {
            var _playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(item.Key));
            var score = Convert.ToInt32(item.Value);
            playerGemMap[_playerID] = score;
        }
        GameWonImpl(playerID, _Delegate, playerGemMap);
        // The connection is closed only after the delegate has been told, so any handling inside
        // GameWon runs while the dispatcher is still open.
        _Dispatcher.CloseConnection();
    }

    public static void OnReceivedEmoji(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, ITreasureLudoGameServiceDelegate _Delegate)
    {
        var playerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        // The emoji arrives as its enum member name, which matches the string that SendEmoji
        // writes.
        var emoji = (EmojiState)Enum.Parse(typeof(EmojiState), payload[C.KEY_EMOJI_STATE].ToString()); 
        _Delegate.ShowEmoji(playerId, emoji);
    }

    public static void OnSessionTimedOut(Dictionary<string, object> payload, ITreasureLudoGameServiceDelegate _Delegate)
    {
        // Nothing is read from the payload; whether the timeout display is shown depends only on
        // the store's SessionTimedOutState.show flag.
        if (LPStore.State.SessionTimedOutState.show)
        {
            SessionTimedOutDisplayActions.DispatchShowAction();
        }
    }

    public static void RequestDiceRoll(int playerID, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        // Requests for players other than the local one are silently not sent, so callers may
        // invoke this for every turn.
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            int forcedDice = -1;
            // Outgoing payloads carry server player IDs, the reverse of the mapping used on
            // incoming messages.
            payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            payload[C.KEY_FORCED_DICE] = forcedDice;
            _Dispatcher.SendGamePayload(C.TYPE_REQUEST_DICE_ROLL, payload);
        }
    }

    public static void GetCurrentMoves (int playerID, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            _Dispatcher.SendGamePayload(C.TYPE_GET_CURRENT_MOVES, payload);
        }
    }

    public static void ApplyMove(int playerID, int pegNumber, int move, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            payload[C.KEY_PEG_NUMBER] = pegNumber;
            payload[C.KEY_MOVE] = move;
            _Dispatcher.SendGamePayload(C.TYPE_APPLY_MOVE, payload);
        }
    }

    public static void RequestPickChest(int playerID, bool rollAgain, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher, int result)
    {
        // The chest result chosen on the client is sent together with the roll-again flag, and the
        // server answers through RollPickChestResult.
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> payload = new Dictionary<string, object>();
            payload[C.KEY_ROLL_AGAIN] = rollAgain;
            payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            payload[C.KEY_PICK_CHEST_RESULT] = result;
            _Dispatcher.SendGamePayload(C.TYPE_REQUEST_PICK_CHEST, payload);
        }
    }

    /// <summary>
    /// Pegs whose move list is empty are left out. For the four-entry list built by SetCurrentMoves
    /// with only peg 2 movable, just peg 2 is sent. No local-player check is made here. The move
    /// lists are placed in the payload by reference.
    /// </summary>
    public static void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        List<Dictionary<string, object>> moveList = new List<Dictionary<string, object>>();
        foreach (var item in moves)
        {
            Dictionary<string, object> move = new Dictionary<string, object>();
            move[C.KEY_PEG_NUMBER] = item.Item1;
            move[C.KEY_MOVES] = item.Item2;
            if (item.Item2.Count > 0)
            {
                moveList.Add(move);
            }
        }
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload[C.KEY_PEG_MOVES] = moveList;
        payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        _Dispatcher.SendGamePayload(C.TYPE_GET_BOT_SELECTED_MOVE, payload);
    }

    public static void SendEmoji(int playerID, EmojiState emoji, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        Dictionary<string, object> payload = new Dictionary<string, object>();
        payload[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        // The emoji is sent as its enum name, which OnReceivedEmoji parses back with Enum.Parse.
        payload[C.KEY_EMOJI_STATE] = emoji.ToString();
        _Dispatcher.SendGamePayload(C.TYPE_SEND_EMOJI, payload);
    }
}
