/*
 * Translates game events between a websocket server and a cricket-scored Ludo client, in both
 * directions. Inbound handlers read a payload dictionary, convert each field with Convert, map
 * server player IDs to client IDs through PlayerIDMapping, and pass the values to an *Impl helper.
 * Each helper picks the timing and interaction arguments and calls
 * ICricketLudoGameServiceDelegate. Most helpers branch on whether the event belongs to the local
 * player and on the store's auto-play flag; when auto-play is on, the turn-time argument drops to
 * 1. Outbound methods build a request dictionary keyed by C constants, convert client IDs back to
 * server IDs, and send it through WebsocketMessageDispatcher.SendGamePayload. Nothing is stored
 * between calls, so every call supplies the local player ID, the mapping, the delegate and any
 * timer-reset callbacks.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using UniRx;
using static LPUnidux;

/// <summary>
/// Holds no fields. Every method gets its collaborators as arguments and reads only LPStore state,
/// the wallet singleton and the persistent settings store.
/// </summary>
public static class CricketLudoOnlineGameServiceUtils
{
    /// <summary>
    /// For the local player this calls RollDiceForResult, and for everyone else it calls
    /// RollOtherDiceForresult. Only the other-player call receives isBot, so the flag has no effect
    /// on the local path.
    /// </summary>
    static void RollDiceForResultImpl(int playerID, List<int> diceHistory, int diceResult, bool rollAgain, bool otherPlayer, bool isBot, ICricketLudoGameServiceDelegate _Delegate)
    {
        if (!otherPlayer)
        {
            // Auto-play replaces only the turn-time argument (1.0f instead of _TIMER_TOTAL_TIME)
            // and forces auto-move to true. The final _TIMER_TOTAL_TIME argument stays the same in
            // both branches.
            if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                _Delegate.RollDiceForResult(playerID, diceHistory, diceResult, rollAgain, C.GamePlay._ENABLE_INTERACTION, 1.0f, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            else
                _Delegate.RollDiceForResult(playerID, diceHistory, diceResult, rollAgain, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        else
            _Delegate.RollOtherDiceForresult(playerID, diceHistory, diceResult, rollAgain, isBot, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE);
    }

    /// <summary>
    /// Follows the same local, auto-play and other-player split as the dice helper. The
    /// other-player variant receives only the outcome values: no roll-again flag and no timing or
    /// interaction arguments.
    /// </summary>
    static void RollFreehitResultImpl(int playerID, int result, bool rollDiceAgain, int score, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen, bool otherPlayer, ICricketLudoGameServiceDelegate _Delegate)
    {
        if (!otherPlayer)
        {
            if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                _Delegate.RollFreeHitResult(playerID, result, rollDiceAgain, score, winnersSoFar, scoreHistory, wicketsFallen, C.GamePlay._ENABLE_INTERACTION, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            else
                _Delegate.RollFreeHitResult(playerID, result, rollDiceAgain, score, winnersSoFar, scoreHistory, wicketsFallen, C.GamePlay._ENABLE_INTERACTION, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        else
            _Delegate.RollOtherFreeHitForresult(playerID, result, score, winnersSoFar, scoreHistory, wicketsFallen);
    }

    /// <summary>
    /// The roll start time is reset first, on every switch, whoever gets the turn. The delegate
    /// takes the new player first and the previous player second, which is the reverse of this
    /// method's parameter order.
    /// </summary>
    static void SwitchPlayerTurnImpl(int fromPlayerID, int toPlayerId, int _myPlayerID, ICricketLudoGameServiceDelegate _Delegate, Action ResetRollStartTime)
    {
        ResetRollStartTime();

        // When the turn passes to the local player, interaction and auto-move are true and the
        // manual delay is 0f. For any other player, interaction is false and the configured
        // _MANUAL_DELAY and _ENABLE_AUTO_MOVE apply.
        if (toPlayerId == _myPlayerID)
        {
            if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, true, 1.0f, 0f, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            else
                _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, true, C.GamePlay._TIMER_TOTAL_TIME, 0f, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        else
            _Delegate.SwitchPlayerTurn(toPlayerId, fromPlayerID, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
    }

    /// <summary>
    /// Under auto-play, the caller's remaining time is replaced by 1 before forwarding. Otherwise
    /// getTimeLeft passes through unchanged. The final argument is always true.
    /// </summary>
    static void SetCurrentMovesImpl(int playerID, List<Tuple<int, List<int>>> moves, bool sameOffsetForPegs, bool allPegsLocked, float getTimeLeft, ICricketLudoGameServiceDelegate _Delegate)
    {
        if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
            getTimeLeft = 1;
        _Delegate.SetCurrentMoves(playerID, moves, sameOffsetForPegs, allPegsLocked, getTimeLeft, true);
    }

    /// <summary>
    /// For the local player, auto-move is true in both the auto-play and normal branches; only the
    /// turn time differs (1 against _TIMER_TOTAL_TIME). Other players get the configured
    /// _ENABLE_AUTO_MOVE. enableInteraction comes from the caller in all three branches.
    /// </summary>
    static void MovePegImpl(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, List<Tuple<int, List<int>>> cutPegUpdatedWicketScore, bool rollDiceAgain, bool rollFreeHit, bool isRunout, List<int> winnersSoFar, int score, List<int> scoreHistory, int wicketsFallen, bool wonAlready, bool enteredSafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, ICricketLudoGameServiceDelegate _Delegate, Action resetTimer, bool otherPlayer)
    {
        if (!otherPlayer)
        {
            if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                _Delegate.MovePeg(playerID, pegNumber, steps, diceHistory, cutPegs, cutPegUpdatedWicketScore, rollDiceAgain, rollFreeHit, isRunout, winnersSoFar, score, scoreHistory, wicketsFallen, wonAlready, enteredSafeCell, leftSafeCell, enableInteraction, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            else
                _Delegate.MovePeg(playerID, pegNumber, steps, diceHistory, cutPegs, cutPegUpdatedWicketScore, rollDiceAgain, rollFreeHit, isRunout, winnersSoFar, score, scoreHistory, wicketsFallen, wonAlready, enteredSafeCell, leftSafeCell, enableInteraction, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        else
            _Delegate.MovePeg(playerID, pegNumber, steps, diceHistory, cutPegs, cutPegUpdatedWicketScore, rollDiceAgain, rollFreeHit, isRunout, winnersSoFar, score, scoreHistory, wicketsFallen, wonAlready, enteredSafeCell, leftSafeCell, enableInteraction, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);

        // Runs after the delegate call in every branch, so the delegate's MovePeg runs before the
        // timer is reset.
        resetTimer();
    }

    /// <summary>
    /// Unlike the roll and move helpers, this decides locality itself by comparing playerID with
    /// _myPlayerID. It therefore needs the local ID rather than an otherPlayer flag. The
    /// interaction argument is true for the local player and false for others.
    /// </summary>
    static void UnlockPegImpl(int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix, int score, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen, int _myPlayerID, ICricketLudoGameServiceDelegate _Delegate, Action ResetRollTime)
    {
        if (playerID == _myPlayerID)
        {
            if (LPStore.State.GameResumeAndAutoPlayState.IsAutoPlayOn)
                _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, score, winnersSoFar, scoreHistory, wicketsFallen, true, 1, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
            else
                _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, score, winnersSoFar, scoreHistory, wicketsFallen, true, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        }
        else
            _Delegate.UnlockPeg(playerID, pegNumber, diceHistory, unlockWithSix, score, winnersSoFar, scoreHistory, wicketsFallen, false, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);

        // Runs after the delegate call for every player, matching the order used in MovePegImpl.
        ResetRollTime();
    }

    /// <summary>
    /// Forwards the winner and the per-player (score, wickets) map with no branching on player or
    /// auto-play.
    /// </summary>
    static void GameWonImpl(int playerID, Dictionary<int, Tuple<int, int>> playerScoreWicketMap, ICricketLudoGameServiceDelegate _Delegate)
    {
        _Delegate.GameWon(playerID, playerScoreWicketMap);
    }

    static void HandleGameTieImpl(int playerIDToEndTurn, List<int> winnerPlayerIDs, List<int> loserPlayerIDs, ICricketLudoGameServiceDelegate _Delegate, Dictionary<int, Tuple<int, int>> player_score_wicket, bool TieViaAllout)
    {
        // The delegate takes TieViaAllout before the score map, the reverse of this method's
        // parameter order.
        _Delegate.GameTie(playerIDToEndTurn, winnerPlayerIDs, loserPlayerIDs, TieViaAllout, player_score_wicket);
    }

    /// <summary>
    /// Forwards the count unchanged, with no range check.
    /// </summary>
    static void UpdateBallsLeftImpl(int ballsLeft, ICricketLudoGameServiceDelegate _Delegate)
    {
        _Delegate.UpdateBallsLeft(ballsLeft);
    }

    static void ApplyBotMoveImpl(int playerID, Tuple<int, List<int>> moves, ICricketLudoGameServiceDelegate _Delegate)
    {
        _Delegate.ApplyBotMove(playerID, moves);
    }

    static void OnReceivedEmojiImpl(int playerID, EmojiState emoji, ICricketLudoGameServiceDelegate _Delegate)
    {
        _Delegate.ShowEmoji(playerID, emoji);
    }

    /// <summary>
    /// Whether anything happens depends only on the store's SessionTimedOutState.show flag. When it
    /// is set, the show action is dispatched and a GAME_DISCONNECTED_INGAME analytics event is
    /// recorded.
    /// </summary>
    public static void OnSessionTimedOut(Dictionary<string, object> payload, ICricketLudoGameServiceDelegate _Delegate)
    {
        if (LPStore.State.SessionTimedOutState.show)
        {
            SessionTimedOutDisplayActions.DispatchShowAction();
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_DISCONNECTED_INGAME);
        }
    }

    /// <summary>
    /// Unlike the other helpers, this has no auto-play branch: both paths pass interaction true and
    /// the full timer. The only difference is auto-move, which is forced true locally and taken
    /// from _ENABLE_AUTO_MOVE for others.
    /// </summary>
    public static void StartFirstPlayerTurnImpl(int playerID, ICricketLudoGameServiceDelegate _Delegate, bool otherPlayer)
    {
        if (!otherPlayer)
            _Delegate.StartFirstPlayerTurn(playerID, true, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, true, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
        else
            _Delegate.StartFirstPlayerTurn(playerID, true, C.GamePlay._TIMER_TOTAL_TIME, C.GamePlay._MANUAL_DELAY, C.GamePlay._BOT_DELAY, C.GamePlay._ENABLE_AUTO_MOVE, C.GamePlay._SHOW_TIMER, C.GamePlay._TIMER_TOTAL_TIME);
    }

    /// <summary>
    /// Each history element may arrive as any numeric object type and is narrowed with
    /// Convert.ToInt32. For example, a history of [6, 6, 3] becomes List&lt;int&gt; {6, 6, 3} in
    /// the same order.
    /// </summary>
    public static void RollDiceForResult(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate)
    {
        // A missing key makes the indexer throw KeyNotFoundException. A value that is not a
        // List<object> makes the as-cast yield null, and the foreach below then throws
        // NullReferenceException. Either failure happens before the delegate is called.
        List<object> history = payload[C.KEY_DICE_HISTORY] as List<object>;
        List<int> diceHistory = new List<int>();

        foreach (object result in history)
        {
            diceHistory.Add(Convert.ToInt32(result));
        }

        int diceResult = Convert.ToInt32(payload[C.KEY_DICE_RESULT]);
        // The server ID is mapped to client numbering before it is compared with _myPlayerID,
        // because the two IDs are compared in client numbering.
        int playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        bool rollAgain = Convert.ToBoolean(payload[C.KEY_ROLL_AGAIN]);
        bool isBot = Convert.ToBoolean(payload[C.KEY_IS_BOT]);
        Debug.Log("rollDiceResult: clientplayerID:" + playerID);

        // Any roll that is not the local player's takes the other-player path.
        if (playerID == _myPlayerID)
            RollDiceForResultImpl(playerID, diceHistory, diceResult, rollAgain, false, isBot, _Delegate);
        else
            RollDiceForResultImpl(playerID, diceHistory, diceResult, rollAgain, true, isBot, _Delegate);

    }

    /// <summary>
    /// Roll-again is read here from KEY_ROLL_DICE_AGAIN, whereas the dice and move handlers read
    /// KEY_ROLL_AGAIN.
    /// </summary>
    public static void RollFreeHitResult(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate)
    {
        int playerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        int result = Convert.ToInt32(payload[C.KEY_FREE_HIT_RESULT]);
        bool rollAgain = Convert.ToBoolean(payload[C.KEY_ROLL_DICE_AGAIN]);
        int score = Convert.ToInt32(payload[C.KEY_SCORE]);
        int wickets = Convert.ToInt32(payload[C.KEY_WICKETS]);

        List<int> scoreHistory = new List<int>();

        foreach (object _score in payload[C.KEY_SCORE_HISTORY] as List<object>)
        {
            scoreHistory.Add(Convert.ToInt32(_score));
        }

        List<int> winners = new List<int>();

        // Each winner's server ID is mapped to client numbering, preserving payload order. An
        // empty list stays empty.
        foreach (object winner in payload[C.KEY_WINNER_SERVER_PLAYER_IDS] as List<object>)
        {
            winners.Add(_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(winner)));
        }

        // The other-player flag is computed inline, so the local player is the only one routed to
        // the timed RollFreeHitResult call.
        RollFreehitResultImpl(playerId, result, rollAgain, score, winners, scoreHistory, wickets, (playerId != _myPlayerID), _Delegate);
    }

    public static void UnlockPeg(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate, Action resetTimer)
    {
        // Every field is converted before UnlockPegImpl runs. A missing or malformed field
        // therefore throws before the delegate is called or the roll time is reset.
        int playerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        int pegNumber = Convert.ToInt32(payload[C.KEY_PEG_NUMBER]);
        int score = Convert.ToInt32(payload[C.KEY_SCORE]);
        int wickets = Convert.ToInt32(payload[C.KEY_WICKETS]);

        List<int> scoreHistory = new List<int>();

        foreach (object _score in payload[C.KEY_SCORE_HISTORY] as List<object>)
        {
            scoreHistory.Add(Convert.ToInt32(_score));
        }

        List<int> diceHistory = new List<int>();

        foreach (object d in payload[C.KEY_DICE_HISTORY] as List<object>)
        {
            diceHistory.Add(Convert.ToInt32(d));
        }

        List<int> winners = new List<int>();

        foreach (object winner in payload[C.KEY_WINNER_SERVER_PLAYER_IDS] as List<object>)
        {
            winners.Add(_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(winner)));
        }

        bool unlockWithSix = Convert.ToBoolean(payload[C.KEY_UNLOCK_WITH_SIX]);

        // Passes _myPlayerID down because UnlockPegImpl decides locality itself. resetTimer
        // becomes that helper's ResetRollTime and runs after the delegate.
        UnlockPegImpl(playerId, pegNumber, diceHistory, unlockWithSix, score, winners, scoreHistory, wickets, _myPlayerID, _Delegate, resetTimer);
    }

    public static void SwitchPlayerTurn(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate, Action resetTimer)
    {
        // Both ends of the turn change are mapped to client numbering. SwitchPlayerTurnImpl then
        // checks the receiving ID against the local player.
        int fromPlayerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_FROM_SERVER_PLAYER_ID]));
        int toPlayerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_TO_SERVER_PLAYER_ID]));
        bool TokenCantMove = Convert.ToBoolean(payload[C.KEY_TOKEN_CANT_MOVE]);
        SwitchPlayerTurnImpl(fromPlayerId, toPlayerId, _myPlayerID, _Delegate, resetTimer);
    }

    /// <summary>
    /// Expands the server's per-peg move list into exactly four entries, for pegs 0 to 3. For
    /// example, moves [{peg 2, moves [5]}] become (0, []), (1, []), (2, [5]), (3, []).
    /// </summary>
    public static void SetCurrentMoves(Dictionary<string, object> payload, int _myPlayerID, float getTimeLeft, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate)
    {
        int playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        bool sameOffsetForPegs = Convert.ToBoolean(payload[C.KEY_IS_SAME_OFFSET_FOR_PLAYER]);
        bool allPegsLocked = Convert.ToBoolean(payload[C.KEY_ALL_PEGS_LOCKED]);
        List<Tuple<int, List<int>>> moves = new List<Tuple<int, List<int>>>();
        Dictionary<int, List<int>> _moves = new Dictionary<int, List<int>>();
        List<object> _Moves = payload[C.KEY_PEG_MOVES] as List<object>;

        foreach (object _move in _Moves)
        {
            // Each entry is a dictionary holding a peg number and its list of step offsets.
            Dictionary<string, object> move = _move as Dictionary<string, object>;
            int pegNumber = Convert.ToInt32(move[C.KEY_PEG_NUMBER]);
            List<int> offsets = new List<int>();
            List<object> PegMoves = move[C.KEY_MOVES] as List<object>;

            foreach (object _moveOffset in PegMoves)
            {
                offsets.Add(Convert.ToInt32(_moveOffset));
            }

            // Dictionary.Add throws ArgumentException if the payload lists the same peg number
            // twice.
            _moves.Add(pegNumber, offsets);
        }

        // Only peg numbers 0 to 3 are copied out, so any other peg number in the payload is
        // dropped. Pegs the server did not list get an empty offset list rather than being left
        // out.
        for (int i = 0; i < 4; ++i)
        {
            if (_moves.ContainsKey(i))
                moves.Add(new Tuple<int, List<int>>(i, _moves[i]));
            else
                moves.Add(new Tuple<int, List<int>>(i, new List<int>()));
        }

        // Moves for any other player are parsed and then discarded; no delegate call is made for
        // them.
        if (playerID == _myPlayerID)
            SetCurrentMovesImpl(playerID, moves, sameOffsetForPegs, allPegsLocked, getTimeLeft, _Delegate);
    }

    /// <summary>
    /// Decodes a completed move, including any opponent pegs it cut, and hands everything to
    /// MovePegImpl. The other-player flag is derived from the mapped ID.
    /// </summary>
    public static void MovePeg(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate, Action resetTimer)
    {
        int playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));

        int pegNumber = Convert.ToInt32(payload[C.KEY_PEG_NUMBER]);
        int steps = Convert.ToInt32(payload[C.KEY_MOVE]);
        bool rollDiceAgain = Convert.ToBoolean(payload[C.KEY_ROLL_AGAIN]);

        bool enteredSafeCell = Convert.ToBoolean(payload[C.KEY_ENTERED_SAFE_CELL]);
        bool leftSafeCell = Convert.ToBoolean(payload[C.KEY_LEFT_SAFE_CELL]);

        bool rollFreeHit = Convert.ToBoolean(payload[C.KEY_ROLL_FREE_HIT]);
        bool isRunout = Convert.ToBoolean(payload[C.KEY_IS_RUN_OUT]);

        int score = Convert.ToInt32(payload[C.KEY_SCORE]);
        int wickets = Convert.ToInt32(payload[C.KEY_WICKETS]);

        bool wonAlready = Convert.ToBoolean(payload[C.KEY_WON_ALREADY]);

        List<int> diceHistory = new List<int>();

        foreach (object result in payload[C.KEY_DICE_HISTORY] as List<object>)
        {
            diceHistory.Add(Convert.ToInt32(result));
        }

        List<int> scoreHistory = new List<int>();

        foreach (object _score in payload[C.KEY_SCORE_HISTORY] as List<object>)
        {
            scoreHistory.Add(Convert.ToInt32(_score));
        }

        List<Tuple<int, int>> cutPegs = new List<Tuple<int, int>>();
        List<Tuple<int, List<int>>> cutPegsUpdatedWicketScore = new List<Tuple<int, List<int>>>();
        List<object> _cutPegs = payload[C.KEY_CUT_PEGS] as List<object>;

        // Each cut entry names the owner of the cut peg under KEY_TO_SERVER_PLAYER_ID and carries
        // that owner's updated wickets and score.
        foreach (object p in _cutPegs)
        {
            Dictionary<string, object> cutPeg = p as Dictionary<string, object>;
            int cutPegNumber = Convert.ToInt32(cutPeg[C.KEY_PEG_NUMBER]);
            int cutPlayerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(cutPeg[C.KEY_TO_SERVER_PLAYER_ID]));
            int tempWickets = Convert.ToInt32(cutPeg[C.KEY_WICKETS]);
            int tempScore = Convert.ToInt32(cutPeg[C.KEY_SCORE]);

            cutPegs.Add(new Tuple<int, int>(cutPlayerID, cutPegNumber));
            // Both lists are filled in the same loop, so index i refers to the same cut in each.
            // The inner list holds wickets first, then score. For example, server player 3 (client
            // 1), peg 1, wickets 2, score 15 yields (1, 1) and (1, [2, 15]).
            cutPegsUpdatedWicketScore.Add(new Tuple<int, List<int>>(cutPlayerID, new List<int>() { tempWickets, tempScore }));
        }

        List<int> winnersSoFar = new List<int>();

        foreach (object winner in payload[C.KEY_WINNER_SERVER_PLAYER_IDS] as List<object>)
        {
            winnersSoFar.Add(_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(winner)));
        }

        // The timing constants passed here are the same ones MovePegImpl's branches use for their
        // own timing arguments.
        MovePegImpl
        (
            playerID,
            pegNumber,
            steps,
            diceHistory,
            cutPegs,
            cutPegsUpdatedWicketScore,
            rollDiceAgain,
            rollFreeHit,
            isRunout,
            winnersSoFar,
            score,
            scoreHistory,
            wickets,
            wonAlready,
            enteredSafeCell,
            leftSafeCell,
            C.GamePlay._ENABLE_INTERACTION,
            C.GamePlay._TIMER_TOTAL_TIME,
            C.GamePlay._MANUAL_DELAY,
            C.GamePlay._BOT_DELAY,
            C.GamePlay._ENABLE_AUTO_MOVE,
            _Delegate,
            resetTimer,
            (playerID != _myPlayerID)
        );
    }

    /// <summary>
    /// Refreshes the wallet first if the local side won, then builds a per-player (score, wickets)
    /// map and reports the winner.
    /// </summary>
    public static void GameWon(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate, WebsocketMessageDispatcher _Dispatcher)
    {
        int playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        Dictionary<int, Tuple<int, int>> playerScoreWicketMap = new Dictionary<int, Tuple<int, int>>();
        Dictionary<string, object> player_Score_Wickets = payload[C.KEY_PLAYER_SCORE_WICKETS] as Dictionary<string, object>;

        if (Convert.ToBoolean(payload[C.KEY_IS_WINNER]))
        {
            // Enum.Parse matches the currency name case-sensitively and throws ArgumentException
            // for an unknown name. The balance is sent to the wallet before the score map is
            // built, so the wallet is updated even if a later field fails to parse.
            Currency currency = (Currency)Enum.Parse(typeof(Currency), payload[C.BET_CURRENCY].ToString());
            int currencyBalance = Convert.ToInt32(payload[C.BALANCE]);

            PersistentWalletManager.getInstance().UpdateWalletBalance(currency, currencyBalance);
        }

        // Keys are server player IDs held as strings. Convert.ToInt32 parses them and throws
        // FormatException on a non-numeric key.
        foreach (string id in player_Score_Wickets.Keys)
        {
            Dictionary<string, object> tempDict = player_Score_Wickets[id] as Dictionary<string, object>;
            int score = Convert.ToInt32(tempDict[C.KEY_SCORE]);
            int wickets = Convert.ToInt32(tempDict[C.KEY_WICKETS]);
            // The tuple holds (score, wickets), the reverse of the [wickets, score] order MovePeg
            // uses for cut pegs. Two keys that map to the same client ID overwrite each other, so
            // the last one wins.
            playerScoreWicketMap[_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(id))] = new Tuple<int, int>(score, wickets);
        }

        GameWonImpl(playerID, playerScoreWicketMap, _Delegate);
    }

    /// <summary>
    /// Decodes the winner and loser ID lists, the player whose turn ends, and each player's (score,
    /// wickets), then passes them all to GameTie. The all-out flag is read inline at the final
    /// call.
    /// </summary>
    public static void HandleGameTie(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate)
    {
        List<int> winnerIDs = new List<int>();
        Dictionary<int, Tuple<int, int>> player_Score_Wickets = new Dictionary<int, Tuple<int, int>>();

        foreach (object id in payload[C.KEY_WINNER_SERVER_PLAYER_IDS] as List<object>)
        {
            winnerIDs.Add(_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(id)));
        }

        List<int> loserIDs = new List<int>();

        foreach (object id in payload[C.KEY_LOSER_SERVER_PLAYER_IDS] as List<object>)
        {
            loserIDs.Add(_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(id)));
        }

        int playerIDToEndTurn = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID_TO_END_TURN]));

        Dictionary<string, object> _player_score_wicket = payload[C.KEY_PLAYER_SCORE_WICKETS] as Dictionary<string, object>;

        foreach (string id in _player_score_wicket.Keys)
        {
            Dictionary<string, object> tempDict = _player_score_wicket[id] as Dictionary<string, object>;

            int score = Convert.ToInt32(tempDict[C.KEY_SCORE]);
            int wickets = Convert.ToInt32(tempDict[C.KEY_WICKETS]);

            // As in GameWon, entries are stored as (score, wickets), keyed by client ID, and a
            // later duplicate replaces an earlier one.
            player_Score_Wickets[_PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(id))] = new Tuple<int, int>(score, wickets);
        }

        HandleGameTieImpl(playerIDToEndTurn, winnerIDs, loserIDs, _Delegate, player_Score_Wickets, Convert.ToBoolean(payload[C.KEY_TIE_AFTER_ALLOUT]));
    }

    public static void UpdateBallsLeft(Dictionary<string, object> payload, ICricketLudoGameServiceDelegate _Delegate)
    {
        int ballsLeft = Convert.ToInt32(payload[C.KEY_BALLS_LEFT]);
        UpdateBallsLeftImpl(ballsLeft, _Delegate);
    }

    /// <summary>
    /// Reads a single peg move under KEY_PEG_MOVE, rather than the list under KEY_PEG_MOVES that
    /// SetCurrentMoves reads. It packs the move into a (peg, offsets) tuple. Unlike
    /// SetCurrentMoves, it has no local-player filter.
    /// </summary>
    public static void ApplyBotMove(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate)
    {
        Dictionary<string, object> move = payload[C.KEY_PEG_MOVE] as Dictionary<string, object>;

        int pegNumber = Convert.ToInt32(move[C.KEY_PEG_NUMBER]);
        List<int> offsets = new List<int>();
        List<object> PegMoves = move[C.KEY_MOVES] as List<object>;

        foreach (object _moveOffset in PegMoves)
        {
            offsets.Add(Convert.ToInt32(_moveOffset));
        }

        int playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        ApplyBotMoveImpl(playerID, new Tuple<int, List<int>>(pegNumber, offsets), _Delegate);
    }

    /// <summary>
    /// The emoji arrives as its enum name, the same form SendEmoji produces with ToString.
    /// Enum.Parse throws if the name is unknown.
    /// </summary>
    public static void OnReceivedEmoji(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate)
    {
        int playerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        EmojiState emoji = (EmojiState)Enum.Parse(typeof(EmojiState), payload[C.KEY_EMOJI_STATE].ToString());

        _Delegate.ShowEmoji(playerId, emoji);
    }

    public static void OnReceivedAudioStatus(Dictionary<string, object> payload, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate)
    {
        // Maps the sender's server ID to client numbering and passes the decoded status to
        // UpdateAudioStatus.
        int playerId = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        CallStatus audioStatus = (CallStatus)Enum.Parse(typeof(EmojiState), payload[C.KEY_AUDIO_STATE].ToString());

        _Delegate.UpdateAudioStatus(playerId, audioStatus);
    }

    public static void OnReceivingFirstPlayerTurn(Dictionary<string, object> payload, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, ICricketLudoGameServiceDelegate _Delegate)
    {
        int playerID = _PlayerIDMapping.GetClientFromServerPlayerID(Convert.ToInt32(payload[C.KEY_SERVER_PLAYER_ID]));
        // The local player gets the forced auto-move path; every other player takes the configured
        // auto-move setting.
        StartFirstPlayerTurnImpl(playerID, _Delegate, (playerID != _myPlayerID));
    }

    /// <summary>
    /// Only the local player may request a roll; for any other ID nothing is sent. The request
    /// always carries KEY_FORCED_DICE as -1.
    /// </summary>
    public static void RequestDiceRoll(int playerID, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> requestDict = new Dictionary<string, object>();
            int fDice = -1;
            requestDict[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            requestDict[C.KEY_FORCED_DICE] = fDice;
            // Reads the per-session first-roll flag, defaulting to false when it is absent. If the
            // flag is false, it is stored as true, so only the first request in a session sees
            // false.
            bool firstTimeDice = TeldaLio.PersistentDB.getInstance().Get(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION,
                                                                 false,
                                                                 true,
                                                                 "DEFAULT");
            Debug.LogError("first time dice" + firstTimeDice);

            if (!firstTimeDice)
            {
                TeldaLio.PersistentDB.getInstance().Set(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION,
                                                         true,
                                                         true,
                                                         "DEFAULT");
            }

                // Sits outside the flag check despite its indentation, so the request is sent on
                // every local call, whether or not the flag was already set.
                _Dispatcher.SendGamePayload(C.TYPE_REQUEST_DICE_ROLL, requestDict);
        }
    }

    /// <summary>
    /// Sends only the local player's server ID; calls for any other ID send nothing.
    /// </summary>
    public static void GetCurrentMoves(int playerID, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> requestDict = new Dictionary<string, object>();
            requestDict[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            _Dispatcher.SendGamePayload(C.TYPE_GET_CURRENT_MOVES, requestDict);
        }
    }

    /// <summary>
    /// The move value is sent under KEY_MOVE, the same key MovePeg reads as steps. Calls for
    /// non-local IDs send nothing.
    /// </summary>
    public static void ApplyMove(int playerID, int pegNumber, int move, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> requestDict = new Dictionary<string, object>();
            requestDict[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            requestDict[C.KEY_PEG_NUMBER] = pegNumber;
            requestDict[C.KEY_MOVE] = move;
            _Dispatcher.SendGamePayload(C.TYPE_APPLY_MOVE, requestDict);
        }
    }

    /// <summary>
    /// Sends roll-again under KEY_ROLL_AGAIN together with the locally known free-hit result, and
    /// only for the local player.
    /// </summary>
    public static void RequestFreeHit(int playerID, bool rollAgain, int _myPlayerID, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher, int result)
    {
        if (playerID == _myPlayerID)
        {
            Dictionary<string, object> requestDict = new Dictionary<string, object>();
            requestDict[C.KEY_ROLL_AGAIN] = rollAgain;
            requestDict[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
            requestDict[C.KEY_FREE_HIT_RESULT] = result;
            _Dispatcher.SendGamePayload(C.TYPE_REQUEST_FREE_HIT, requestDict);
        }
    }

    /// <summary>
    /// Has no local-player check. Each client ID is converted to a server ID, preserving order; for
    /// example, winners [0, 2] become the server IDs of clients 0 and 2.
    /// </summary>
    public static void GameTie(List<int> winnerPlayerIDs, List<int> loserPlayerIDs, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        Dictionary<string, object> requestDict = new Dictionary<string, object>();
        List<int> winnerRangeIDs = new List<int>();
        foreach (int id in winnerPlayerIDs)
        {
            winnerRangeIDs.Add(_PlayerIDMapping.GetServerFromClientPlayerID(id));
        }
        List<int> loserRangeIDs = new List<int>();
        foreach (int id in loserPlayerIDs)
        {
            loserRangeIDs.Add(_PlayerIDMapping.GetServerFromClientPlayerID(id));
        }
        requestDict[C.KEY_WINNER_SERVER_PLAYER_IDS] = winnerRangeIDs;
        requestDict[C.KEY_LOSER_SERVER_PLAYER_IDS] = loserRangeIDs;
        // The sender field is always the server ID of client player 0, whichever player triggered
        // the tie.
        requestDict[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(0);
        _Dispatcher.SendGamePayload(C.TYPE_GAME_TIE, requestDict);
    }

    /// <summary>
    /// Sends a candidate move list without a local-player check. Pegs with no offsets are left out:
    /// the four-entry list (0, []), (1, []), (2, [5]), (3, []) sends only peg 2. If every list is
    /// empty, an empty KEY_PEG_MOVES list is still sent.
    /// </summary>
    public static void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        List<Dictionary<string, object>> pegMoves = new List<Dictionary<string, object>>();

        foreach (Tuple<int, List<int>> move in moves)
        {
            Dictionary<string, object> _move = new Dictionary<string, object>();
            _move[C.KEY_PEG_NUMBER] = move.Item1;
            // The tuple's own offset list is placed in the request as is, without copying it.
            _move[C.KEY_MOVES] = move.Item2;

            if (move.Item2.Count > 0)
                pegMoves.Add(_move);
        }

        Dictionary<string, object> requestDict = new Dictionary<string, object>();
        requestDict[C.KEY_PEG_MOVES] = pegMoves;
        requestDict[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        _Dispatcher.SendGamePayload(C.TYPE_GET_BOT_SELECTED_MOVE, requestDict);
    }

    /// <summary>
    /// The emoji is sent by enum name, which is the form OnReceivedEmoji parses back.
    /// </summary>
    public static void SendEmoji(int playerID, EmojiState emoji, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        Dictionary<string, object> requestDict = new Dictionary<string, object>();
        requestDict[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        requestDict[C.KEY_EMOJI_STATE] = emoji.ToString();
        _Dispatcher.SendGamePayload(C.TYPE_SEND_EMOJI, requestDict);
    }

    /// <summary>
    /// The status goes out as its integer enum value, together with the fixed data-type string.
    /// </summary>
    public static void SendAudioStatus(int playerID, CallStatus status, PlayerIDMapping _PlayerIDMapping, WebsocketMessageDispatcher _Dispatcher)
    {
        string dataType = "audio_type";
        Dictionary<string, object> requestDict = new Dictionary<string, object>();
        requestDict[C.KEY_SERVER_PLAYER_ID] = _PlayerIDMapping.GetServerFromClientPlayerID(playerID);
        requestDict[C.KEY_AUDIO_STATE] = (int)status;
        requestDict[C.KEY_AUDIO_DATA_TYPE] = dataType;
        _Dispatcher.SendGamePayload(C.TYPE_SEND_AUDIO, requestDict);
    }
}
