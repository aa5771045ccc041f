/*
 * Runs the offline rules of a four-corner cricket-themed ludo game as static helpers over a
 * CricketLudoGameState and an ICricketLudoGameServiceDelegate. CreateGameUtil picks a Setup*pGame
 * method, which fills the shared turn-order, starting-ID and dice-bias lists; the other helpers
 * read those lists, so game creation has to come first. Most *Util entry points defer their work
 * to the next frame with UniRx, update the game state, then report to the delegate. A move can
 * unlock a peg, wrap around the 36-cell track, trigger a run-out or free hit, or capture
 * opponents. Each applied move saves the state to a file and then checks for a win or a tie.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP.JSON;
using EE;
using static LPUnidux;
using TeldaLio;
using ModestTree;
using UniRx;
using UnityEngine;

public static class CricketLudoOfflineGameServiceUtils
{
    public const int NoOfBallsForMatch = 18;

    /// <summary>
    /// Offsets run from 1 to BOARD_CELLS; a sum past 36 is wrapped with a modulo, so 34 + 5 = 39
    /// becomes 3.
    /// </summary>
    public const int BOARD_CELLS = 36;

    /// <summary>
    /// Player IDs in the order they take turns. Setup*pGame replaces it, and BeginTieGameUtil also
    /// replaces it with the tied players' order. Score lookups pair this list's index with the
    /// scores list built from it, so both must be read in the same order.
    /// </summary>
    public static List<int> _PlayerIDsTurnOrder;

    /// <summary>
    /// Player IDs set at game creation. Unlike the turn order, a tie restart does not change it, so
    /// final score maps cover every starting player.
    /// </summary>
    public static List<int> _StartingPlayerIds;

    /// <summary>
    /// Per-player weight used by HandleBiasedDiceRoll, indexed directly by player ID. Setup resets
    /// every entry to DICE_BASE_PROBABILITY.
    /// </summary>
    public static List<float> _DiceBiasProbabilities;

    /// <summary>
    /// Each table holds one offset per quarter of the board, nine cells apart. Move checks test
    /// newOffset - 1 against these tables, so landing on 8 matches run-out offset 7 and landing on
    /// 3 matches free-hit offset 2.
    /// </summary>
    public static int[] RunoutOffset = {7, 16, 25, 34};
    public static int[] FreeHitOffset = {2, 11, 20, 29};
    public static int[] SafeCellOffsets = {1, 10, 19, 28};

    /// <summary>
    /// The base is restored after a 1 or a 6 is given. The step is added after each biased roll
    /// that gives neither.
    /// </summary>
    public static float DICE_BASE_PROBABILITY = 1;
    public static float DICE_STEP_PROBABILITY = 0.5f;

    /// <summary>
    /// Subtracts the wall-clock time elapsed since startTime from totalTime and clamps the result
    /// at zero. For example, 30 seconds total with 12.5 elapsed gives 17.5, and 40 elapsed gives 0.
    /// </summary>
    public static float GetTimeLeftForMoves(float totalTime, DateTime startTime)
    {
        Debug.Log("Elapsed Time");
        Debug.Log((DateTime.Now - startTime).TotalSeconds);
        return (float) ((totalTime - (DateTime.Now - startTime).TotalSeconds) > 0
            ? (totalTime - (DateTime.Now - startTime).TotalSeconds)
            : 0);
    }

    /// <summary>
    /// Returns the next player in turn order who still has a peg that is not all out. It returns
    /// playerID itself when every player is all out.
    /// </summary>
    public static int GetNextPlayerID(int playerID, CricketLudoGameState _GameState) {
        // An ID not in the list gives FindIndex -1, so the scan then starts from index 0.
        var curIndex = _PlayerIDsTurnOrder.FindIndex(id => id == playerID) + 1;

        // The scan covers Count slots from the next seat and wraps with a modulo. With order
        // {0,1,2} and playerID 2, curIndex is 3 and the loop visits indices 0, 1, 2. The last slot
        // visited is the current player, so a player can follow themselves when everyone else is
        // all out.
        for (var i = curIndex; i < _PlayerIDsTurnOrder.Count + curIndex; i++)
        {
            if (!_GameState.IsAllOut(_PlayerIDsTurnOrder[i % _PlayerIDsTurnOrder.Count]))
            {
                return _PlayerIDsTurnOrder[i % _PlayerIDsTurnOrder.Count];
            }
        }

        return playerID;
    }

    /// <summary>
    /// Serialises the whole state returned by CricketLudoGameState.GetStateData to JSON and
    /// overwrites the resume file. ApplyMoveUtil calls this after every unlock and every move.
    /// </summary>
    public static void SavingGameState()
    {
        Dictionary<string, object> gameState = CricketLudoGameState.GetStateData();
        var gameStateJson = Json.Encode(gameState);
        File.WriteAllText(GameResumeUtils.GetGameStateFilePath(), gameStateJson);
    }

    /// <summary>
    /// Returns -1 instead of an ID when every player in the turn order is all out.
    /// </summary>
    public static int GetFirstPlayerID(CricketLudoGameState _GameState) {
        for (var i = 0; i < _PlayerIDsTurnOrder.Count; i++)
        {
            if (!_GameState.IsAllOut(_PlayerIDsTurnOrder[i]))
            {
                return _PlayerIDsTurnOrder[i];
            }
        }

        return -1;
    }

    /// <summary>
    /// Returns true when the player has no unlocked pegs, or when every unlocked peg sits on the
    /// same offset as the first one.
    /// </summary>
    public static bool IsSameOffsetForUnlockedPegs(int playerId, CricketLudoGameState _GameState) {
        var unlockedPegs = _GameState.UnlockedPegNumbersForPlayer(playerId);

        if (unlockedPegs.Count > 0)
        {
            var firstUnlockedPegOffset = _GameState.PegOffsetForPlayer(playerId, unlockedPegs[0]);
            foreach (var unlockedPeg in unlockedPegs)
            {
                if (firstUnlockedPegOffset != _GameState.PegOffsetForPlayer(playerId, unlockedPeg))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Chooses a move for a bot and hands it to the delegate. The chosen value is an index into the
    /// filtered list, not a peg number, so the delegate receives the (peg, moves) pair at that
    /// index.
    /// </summary>
    public static void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves, int[] safeCellOffsets, int[] runoutOffsets, int[] freeHitOffsets, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate) {
        var pegNumToMove = -1;
        // moves will have atleast one move with non zero move values
        var pegMoves = moves.Where(pm => pm.Item2.Count > 0).Select(pm => pm).ToList();

        // Get token to move
        if (PersistentDB.getInstance().Get<int>(HardCodedExperiments.SMART_BOT, 0, true, "DEFAULT") == 1) {
            // With the SMART_BOT experiment at 1, the index is chosen by rating. Otherwise
            // Random.Range(0, Count) picks any index, since its integer upper bound is exclusive.
            pegNumToMove = GetBestTokenToMove(playerID, pegMoves, safeCellOffsets, runoutOffsets, freeHitOffsets, _GameState);
        } else {
            // Randomly select one
            pegNumToMove = UnityEngine.Random.Range(0, pegMoves.Count);
        }

        _Delegate.ApplyBotMove(playerID, pegMoves[pegNumToMove]);
    }

    /// <summary>
    /// Rates each peg by its first listed move only and returns the list index with the lowest
    /// rating. Ties go to the earliest index, because FindIndex stops at the first match. A peg
    /// with an empty move list keeps the placeholder rating 11.
    /// </summary>
    public static int GetBestTokenToMove(int playerID, List<Tuple<int, List<int>>> pegMoves, int[] safeCellOffsets, int[] runoutOffsets, int[] freeHitOffsets, CricketLudoGameState _GameState) {
        var tokenMoveRating = new List<int>(pegMoves.Count);

        int pegMoveIterator = 0;
        foreach (var pm in pegMoves) {
            var pegNumber = pm.Item1;
            tokenMoveRating.Insert(pegMoveIterator, 11);
            if (pm.Item2.Count > 0) {
                var move = pm.Item2[0];
                tokenMoveRating[pegMoveIterator] = GetBestMoveForPeg(playerID, pegNumber, move, safeCellOffsets, runoutOffsets, freeHitOffsets, _GameState);
            }

            pegMoveIterator++;
        }

        return tokenMoveRating.FindIndex(x => x == tokenMoveRating.Min());
    }

    /// <summary>
    /// Simulates landing this peg and turns the outcome into flags for BotMovePriority.GetBestMove,
    /// whose returned number GetBestTokenToMove minimises. isDirectHitMove, isFreeHitMove and
    /// isRunOutMove are passed exactly as initialised here. The run-out case is reported through
    /// isCellAfterRunout instead.
    /// </summary>
    public static int GetBestMoveForPeg(int playerID, int pegNumber, int move, int[] safeCellOffsets, int[] runoutOffset, int[] freeHitOffset, CricketLudoGameState _GameState) {
        var isDirectHitMove = false;
        var isFreeHitMove = false;
        var isCellContainsFreeHit = false;
        var isPegLocked = false;
        var isSafeMove = false;
        var isRunOutMove = false;
        var isKillMove = false;
        var isCellAfterRunout = false;
        
        // The locked flag is set only when the roll is a 6 or a 1, the values ApplyMoveUtil
        // consumes when unlocking a peg.
        if (_GameState.IsPegLocked(playerID, pegNumber))
        {
            if (move == CricketLudoDiceResult.DICE_6 || move == CricketLudoDiceResult.DICE_1)
            {
                isPegLocked = true;
            }
        }

        // The same wrap as ApplyMoveUtil, so the rating sees the cell the move would really reach.
        // For example, 30 + 6 = 36 stays 36, and 33 + 5 = 38 becomes 2.
        var newOffset = _GameState.PegOffsetForPlayer(playerID, pegNumber) + move;
        if (newOffset > BOARD_CELLS)
        {
            newOffset %= BOARD_CELLS;
        }

        if (safeCellOffsets.Contains(newOffset))
        {
            isSafeMove = true;
        }

        if (freeHitOffset.Contains(newOffset - 1))
        {
            isCellContainsFreeHit = true;
        }

        if (runoutOffset.Contains(newOffset - 1))
        {
            isCellAfterRunout = true;
        }

        // Collects opponent pegs on the landing cell by converting the cell into each other set-up
        // player's own offsets. The scan is skipped on safe cells.
        var opponents = new List<Tuple<int, int>>();
        if (!safeCellOffsets.Contains(newOffset))
        {
            // We should not be killing on safecellOffset

            for (var fromPlayer = 0; fromPlayer < CricketLudoGameConfig.NUM_PLAYERS; fromPlayer++)
            {
                if (_GameState.IsPlayerIDSetup(fromPlayer) && fromPlayer != playerID)
                {
                    var transformedOffset = TransformOffsetForPlayerID(playerID, newOffset, fromPlayer, _GameState);
                    if (transformedOffset > 0)
                    {
                        for (var pegNum = 0; pegNum < CricketLudoGameConfig.NUM_PEGS; pegNum++)
                        {
                            var currentOffset = _GameState.PegOffsetForPlayer(fromPlayer, pegNum);
                            if (currentOffset == transformedOffset)
                            {
                                opponents.Add(new Tuple<int, int>(fromPlayer, pegNum));
                            }
                        }
                    }
                }
            }
        }

        // A player with two or more pegs on the cell is removed from the list, so a stacked pair
        // cannot be captured. For example, two pegs of player 2 and one peg of player 3 leave only
        // player 3's peg.
        for (var player = 0; player < CricketLudoGameConfig.NUM_PLAYERS; player++)
        {
            if (opponents.Where(tup => tup.Item1 == player).Select(tup => tup).ToList().Count > 1)
            {
                opponents.RemoveAll(tup => tup.Item1 == player);
            }
        }

        if (opponents.Count > 0)
        {
            isKillMove = true;
        }

        return BotMovePriority.GetBestMove(
            isDirectHitMove,
            isKillMove,
            isCellContainsFreeHit, 
            isPegLocked,
            isSafeMove,
            isCellAfterRunout,
            isRunOutMove, 
            isFreeHitMove);
    }

    /// <summary>
    /// A thin wrapper, so every roll goes through HandleBiasedDiceRoll.
    /// </summary>
    public static int GenerateNextDiceRoll(int playerID, CricketLudoGameState _GameState) {
        var randomDiceResult = HandleBiasedDiceRoll(playerID, _GameState);


        return randomDiceResult;
    }

    /// <summary>
    /// Produces a roll from 1 to 6. When the DICE_BIAS experiment is on and the player's locked
    /// pegs plus wickets total 4, a 1 or a 6 gets more likely after each roll that gives neither.
    /// Under a super-over (IsDoubleSixes) a 6 is never rolled.
    /// </summary>
    public static int HandleBiasedDiceRoll(int playerID, CricketLudoGameState _GameState)
    {
        int diceResult = -1;
        // When the stored mode is not 1, the method stores 1 and returns 2 without any randomness.
        // Only the calls after that reach the logic below.
        int currentMode = PlayerPrefs.GetInt(State.Mode.CurrentMode.ToString());
        if (currentMode != 1)
        {
            PlayerPrefs.SetInt(State.Mode.CurrentMode.ToString(), 1);
            diceResult = 2;
            return diceResult;
        }

        int diceBias = PersistentDB.getInstance().Get<int>(HardCodedExperiments.DICE_BIAS, 0, true, "DEFAULT");
        // Integer Random.Range excludes its upper bound, so positiveDice is 2–5, nagativeDice is 1
        // or 2, and randomNo is 1–10.
        int positiveDice = UnityEngine.Random.Range(2, 6);
        int nagativeDice = UnityEngine.Random.Range(1, 3);
        int randomNo = UnityEngine.Random.Range(1, 11);
        
        // This remaps 2 to 6, so nagativeDice is always a 1 or a 6.
        if (nagativeDice == 2) {
            nagativeDice = 6;
        }

        if (diceBias == 1)
        {
            // locked token logic
            int lockedToken = _GameState.LockedPegNumbersForPlayer(playerID).Count;
            // wicket logic
            int wicketCount = _GameState.GetWicketsForPlayer(playerID);

            if (lockedToken + wicketCount == 4)
            {
                // With the weight at its base of 1 the threshold is (1 + 0.5) / 3 = 0.5, so
                // randomNo 6–10 (5 of 10) gives a 2–5 and raises the weight to 1.5. The next
                // threshold is then 2 / 3 ≈ 0.667, and only 7–10 (4 of 10) avoid a 1 or a 6.
                // Giving a 1 or a 6 resets the weight.
                float newProbability = (_DiceBiasProbabilities[playerID] + DICE_STEP_PROBABILITY) / 3;
                float randomProbability = randomNo / 10.0f;

                if (randomProbability > newProbability) {
                    diceResult = positiveDice;
                    _DiceBiasProbabilities[playerID] += DICE_STEP_PROBABILITY;
                } else {
                    diceResult = nagativeDice;
                    _DiceBiasProbabilities[playerID] = DICE_BASE_PROBABILITY;
                }

            } 
            // handling super over case
            else if (_GameState.IsDoubleSixes(playerID)) {
                // Range(1, 6) yields 1–5, which excludes a six here and in the non-biased branch
                // below.
                diceResult = UnityEngine.Random.Range(1, 6);
            } 
            // to handle the forever random dice roll
            else 
            {
                diceResult = UnityEngine.Random.Range(1, 7);
            }
        } 
        // handling the super over case
        else if (_GameState.IsDoubleSixes(playerID)) {
            diceResult = UnityEngine.Random.Range(1, 6);
        } 
        else 
        {
            diceResult = UnityEngine.Random.Range(1, 7);
        }

        return diceResult;
    }

    /// <summary>
    /// Maps a 1–10 draw onto a free-hit run result. A draw of 1–2 gives RUN_0, 4–6 gives RUN_4, and
    /// 3 or 7–10 falls through to RUN_6.
    /// </summary>
    public static int GenerateNextFreeHit(int playerID, CricketLudoGameState _GameState) {
        int randNum = UnityEngine.Random.Range(1, 11);
        if (randNum > 0 && randNum <= 2) {
            return CricketLudoRunResult.RUN_0;
        }

        if (randNum > 3 && randNum <= 6) {
            return CricketLudoRunResult.RUN_4;
        }

        return CricketLudoRunResult.RUN_6;
    }

    /// <summary>
    /// Converts an offset seen from fromPlayerID's start into the offset of the same physical cell
    /// seen from toPlayerID's start. Input outside 1..BOARD_CELLS returns -1, and callers skip any
    /// result that is not positive.
    /// </summary>
    public static int TransformOffsetForPlayerID(int fromPlayerID, int fromOffset, int toPlayerID, CricketLudoGameState _GameState) {
        if (fromOffset < 1 || fromOffset > BOARD_CELLS)
        {
            return -1;
        }

        CricketLudoPlayerPosition[] playerPositions =
        {
            CricketLudoPlayerPosition.BOTTOM_LEFT, CricketLudoPlayerPosition.TOP_LEFT,
            CricketLudoPlayerPosition.TOP_RIGHT, CricketLudoPlayerPosition.BOTTOM_RIGHT
        };

        CricketLudoPlayerPosition fromPlayerPosition = _GameState.PlayerPositionFromPlayerID(fromPlayerID);

        var toPlayerPosition = _GameState.PlayerPositionFromPlayerID(toPlayerID);

        // Each pass moves the seat to the entry three places on, modulo NUM_PLAYERS, in the fixed
        // seat array. It also shifts the offset by PlayerOffsetOnBoard, repeating until the seat
        // reaches toPlayerID's position.
        while (fromPlayerPosition != toPlayerPosition) {
            var idx = playerPositions.ToList().FindIndex(p => p == fromPlayerPosition);
            idx += 3;
            idx %= CricketLudoGameConfig.NUM_PLAYERS;
            fromPlayerPosition = playerPositions[idx];
            fromOffset += CricketLudoGameConfig.PlayerOffsetOnBoard;
            // Wraps into the range 1..36 instead of 0..35. For example, 40 gives (39 % 36) + 1 =
            // 4, while 36 gives 35 + 1 = 36.
            fromOffset = (fromOffset - 1) % BOARD_CELLS + 1;
        }

        return fromOffset;
    }

    // Got to be used while trying to reach the first person to win
    public static void TryToGetWinner(int playerIDToEndTurn, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate)
    {
        // Get a list of playerIDs that have won so far
        var winnersSoFar = GetWinnersSoFar(_GameState);
        // Everyone in the turn order except the top scorers, passed to the delegate on a tie.
        var playersNotWon = _PlayerIDsTurnOrder.Except(winnersSoFar).ToList();

        // If we have a tie
        if (winnersSoFar.Count > 1) {
            var winnerScoreWicket = new Tuple<int, int>();
            var playerScoreHandMap = new Dictionary<int, Tuple<int, int>>();

            // The tie map is keyed 0 to NumberofActivePlayer() - 1, not by the turn-order list.
            // The false flag sent with it separates this call from TriggerGameWonIfWon's tie call,
            // which passes true.
            for (int i = 0; i < _GameState.NumberofActivePlayer(); i++) {
                winnerScoreWicket = new Tuple<int, int>(_GameState.ScoreForPlayer(i), _GameState.GetWicketsForPlayer(i));
                playerScoreHandMap.Add(i, winnerScoreWicket);
            }

            _Delegate.GameTie(playerIDToEndTurn, winnersSoFar, playersNotWon, false, playerScoreHandMap);
            return;
        }

        // otherwise, go the the win scene
        _Delegate.GameWon(winnersSoFar[0], GetPlayerAndScoreMap(_GameState));
    }

    /// <summary>
    /// Scores come back in _PlayerIDsTurnOrder order, so index i belongs to _PlayerIDsTurnOrder[i].
    /// </summary>
    static List<int> GetPlayerScores(CricketLudoGameState _GameState)
    {
        var scores = new List<int>();
        foreach (var i in _PlayerIDsTurnOrder)
        {
            var score = _GameState.ScoreForPlayer(i);
            scores.Add(score);
        }

        return scores;
    }

    /// <summary>
    /// Builds a map from every starting player to (score, wickets). Indexer assignment lets a
    /// repeated ID overwrite its earlier entry instead of throwing.
    /// </summary>
    static Dictionary<int, Tuple<int, int>> GetPlayerAndScoreMap(CricketLudoGameState _GameState)
    {
        var map = new Dictionary<int, Tuple<int, int>>();
        // At this point all the element in the _StartingPlayerIds will be same as _PlayerIDsTurnOrder
        // as /the game is completed and no new player is added
        foreach (var i in _StartingPlayerIds)
        {
            var scoreWicket = new Tuple<int, int>(_GameState.ScoreForPlayer(i), _GameState.GetWicketsForPlayer(i));
            map[i] = scoreWicket;
        }

        return map;
    }

    // Found all winners so far, let individual methods
    // decide what is a win in their context
    static List<int> GetWinnersSoFar(CricketLudoGameState _GameState)
    {
        var scores = GetPlayerScores(_GameState);
        var highestScore = scores.Max();

        // The Where overload with an index matches each ID to its score, so every player tied on
        // the highest score is returned. For example, scores {12, 18, 18} for IDs {0, 1, 2} give
        // {1, 2}.
        return _PlayerIDsTurnOrder.Where((pn, idx) => scores[idx] == highestScore).ToList();
    }

    /// <summary>
    /// Ends the game through the delegate when the outcome is settled. If every player is all out,
    /// a single top scorer wins and a shared top score is a tie. If all but one are out, the
    /// survivor wins only as the sole top scorer. In any other case nothing happens and play
    /// continues.
    /// </summary>
    public static void TriggerGameWonIfWon(int currentPlayerID, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate)
    {
        var playersOutStatus = new List<int>();
        var winnersSoFar = GetWinnersSoFar(_GameState);
        var playersNotWon = _PlayerIDsTurnOrder.Except(winnersSoFar).ToList();
        foreach (var id in _PlayerIDsTurnOrder)
        {
            if (_GameState.IsAllOut(id))
            {
                playersOutStatus.Add(id);
            }
        }

        if (playersOutStatus.Count == _PlayerIDsTurnOrder.Count)
        {
            // Even the last person is out
            // find highest score
            if (winnersSoFar.Count == 1)
            {
                // Congratulate the winner
                _Delegate.GameWon(winnersSoFar[0], GetPlayerAndScoreMap(_GameState));
                return;
            }

            // Otherwise its a tie
            var winnerScoreWicket = new Tuple<int, int>();
            var playerScoreHandMap = new Dictionary<int, Tuple<int, int>>();

            for (int i = 0; i < _GameState.NumberofActivePlayer(); i++)
            {
                winnerScoreWicket = new Tuple<int, int>(_GameState.ScoreForPlayer(i), _GameState.GetWicketsForPlayer(i));
                playerScoreHandMap.Add(i, winnerScoreWicket);
            }
            _Delegate.GameTie(currentPlayerID, winnersSoFar, playersNotWon, true, playerScoreHandMap);
            return;
        }

        if (playersOutStatus.Count == (_PlayerIDsTurnOrder.Count - 1))
        {
            // Get the remaining player's ID
            // Find out of this player has won
            var remainingPlayer = _PlayerIDsTurnOrder.Except(playersOutStatus).ToList()[0];
            // A survivor who trails or shares the top score keeps playing. No delegate call is
            // made here.
            if (winnersSoFar[0] == remainingPlayer && winnersSoFar.Count == 1)
            {
                // remaining player won, congo!
                _Delegate.GameWon(remainingPlayer, GetPlayerAndScoreMap(_GameState));
            }
        }
    }

    /// <summary>
    /// Applies the same outcome test as TriggerGameWonIfWon but only returns the verdict. A tie
    /// returns false. ApplyMoveUtil passes this value to MovePeg before it triggers the end.
    /// </summary>
    public static bool IsGameWon(int currentPlayerID, CricketLudoGameState _GameState)
    {
        var playersOutStatus = new List<int>();
        var winnersSoFar = GetWinnersSoFar(_GameState);
        var playersNotWon = _PlayerIDsTurnOrder.Except(winnersSoFar).ToList();
        foreach (var id in _PlayerIDsTurnOrder)
        {
            if (_GameState.IsAllOut(id))
            {
                playersOutStatus.Add(id);
            }
        }

        if (playersOutStatus.Count == _PlayerIDsTurnOrder.Count)
        {
            if (winnersSoFar.Count == 1)
            {
                return true;
            }

            return false;
        }
        if (playersOutStatus.Count == (_PlayerIDsTurnOrder.Count - 1))
        {
            // Get the remaining player's ID
            // Find out of this player has won
            var remainingPlayer = _PlayerIDsTurnOrder.Except(playersOutStatus).ToList()[0];
            if (winnersSoFar[0] == remainingPlayer && winnersSoFar.Count == 1)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Positions are registered right away, but StartGame is queued for the next frame and skipped
    /// when the game is restored from file. The turn-order and bias lists set below are therefore
    /// in place before StartGame runs. Two players sit at opposite corners, bottom-left and
    /// top-right.
    /// </summary>
    public static void Setup2pGame(int ballsForMatch, int[] runoutOffset, int[] freeHitOffset, PlayerSetupType pst, PlayerProfile[] playerProfiles, ICricketLudoGameServiceDelegate _Delegate, CricketLudoGameState _GameState, bool fromFile)
    {
        Observable.NextFrame().Do(_ =>
        {
            if (!fromFile) {
                _Delegate.StartGame(ballsForMatch, pst, playerProfiles, null,
                    runOutOffsets: runoutOffset, freeHitOffsets: freeHitOffset, isResumeGame: false);
            }
        }).Subscribe();
        _GameState.SetupPlayerID(0, CricketLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, CricketLudoPlayerPosition.TOP_RIGHT);
        AnalyticsState.getInstance()._totalPlayersCount = 2;
        // Trims the analytics score list to the number of players.
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(2).ToList();
        _PlayerIDsTurnOrder = new List<int>() {0, 1};
        _StartingPlayerIds = new List<int>() {0, 1};
        _DiceBiasProbabilities = new List<float>() { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }

    public static void Setup3pGame(int ballsForMatch, int[] runoutOffset, int[] freeHitOffset, PlayerSetupType pst, PlayerProfile[] playerProfiles, ICricketLudoGameServiceDelegate _Delegate, CricketLudoGameState _GameState, bool fromFile)
    {
        Observable.NextFrame().Do(_ =>
        {
            if (!fromFile) {
                _Delegate.StartGame(ballsForMatch, pst, playerProfiles, null,
                    runOutOffsets: runoutOffset, freeHitOffsets: freeHitOffset, isResumeGame: false);
            }
        }).Subscribe();
        _GameState.SetupPlayerID(0, CricketLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, CricketLudoPlayerPosition.TOP_LEFT);
        _GameState.SetupPlayerID(2, CricketLudoPlayerPosition.TOP_RIGHT);
        AnalyticsState.getInstance()._totalPlayersCount = 3;
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(3).ToList();
        _PlayerIDsTurnOrder = new List<int>() {0, 1, 2};
        _StartingPlayerIds = new List<int>() {0, 1, 2};
        _DiceBiasProbabilities = new List<float>() { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }

    public static void Setup4pGame(int ballsForMatch, int[] runoutOffset, int[] freeHitOffset, PlayerSetupType pst, PlayerProfile[] playerProfiles, ICricketLudoGameServiceDelegate _Delegate, CricketLudoGameState _GameState, bool fromFile)
    {
        Observable.NextFrame().Do(_ =>
        {
            if (!fromFile) {
                _Delegate.StartGame(ballsForMatch, pst, playerProfiles, null,
                    runOutOffsets: runoutOffset, freeHitOffsets: freeHitOffset, isResumeGame: false);
            }
        }).Subscribe();
        _GameState.SetupPlayerID(0, CricketLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, CricketLudoPlayerPosition.TOP_LEFT);
        _GameState.SetupPlayerID(2, CricketLudoPlayerPosition.TOP_RIGHT);
        _GameState.SetupPlayerID(3, CricketLudoPlayerPosition.BOTTOM_RIGHT);
        AnalyticsState.getInstance()._totalPlayersCount = 4;
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(4).ToList();
        _PlayerIDsTurnOrder = new List<int>() {0, 1, 2, 3};
        _StartingPlayerIds = new List<int>() {0, 1, 2, 3};
        _DiceBiasProbabilities = new List<float>() { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }

    public static bool AllPegsLocked(int playerId, CricketLudoGameState _GameState)
    {
        var unlockedPegs = _GameState.UnlockedPegNumbersForPlayer(playerId);

        return unlockedPegs.Count == 0;
    }

    /// <summary>
    /// Always returns false, so a dice roll never grants another roll through this path.
    /// </summary>
    public static bool RollAgain(int playerID, int diceResult)
    {
        // Not there any more
        return false;
    }

    /// <summary>
    /// Sets the ball count, resets analytics and records the SMART_BOT flag, then runs the 2-, 3-
    /// or 4-player setup. onCreate reports success only for those six setup types. Any other
    /// PlayerSetupType leaves the shared lists untouched and never invokes onCreate.
    /// </summary>
    public static void CreateGameUtil(PlayerProfile[] playerProfiles, int ballsForMatch, int[] runoutOffset, int[] freeHitOffset, PlayerSetupType pst, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate, Action<bool, string> onCreate, bool fromFile)
    {
        _GameState.SetBallsFormatch(ballsForMatch);

        AnalyticsState.getInstance().ResetGameplayData();
        AnalyticsState.getInstance()._isSmartBot = PersistentDB.getInstance().Get<int>(HardCodedExperiments.SMART_BOT, 0, true, "DEFAULT") == 1;

        if (pst == PlayerSetupType.VS_COMPUTER_2P || pst == PlayerSetupType.HOTSEAT_2P)
        {
            Setup2pGame(ballsForMatch, runoutOffset, freeHitOffset, pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate.Invoke(true, string.Empty);
        }
        else if (pst == PlayerSetupType.VS_COMPUTER_3P || pst == PlayerSetupType.HOTSEAT_3P)
        {
            Setup3pGame(ballsForMatch, runoutOffset, freeHitOffset, pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate.Invoke(true, string.Empty);
        }
        else if (pst == PlayerSetupType.VS_COMPUTER_4P || pst == PlayerSetupType.HOTSEAT_4P)
        {
            Setup4pGame(ballsForMatch, runoutOffset, freeHitOffset, pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate.Invoke(true, string.Empty);
        }
    }

    public static void BeginGameUtil(CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, Action onBegin, Action ResetStartTime)
    {
        // On the next frame, this resets the turn timer and gives the first turn, in the dice-roll
        // phase, to the head of the turn order. A new game ID is issued only when the game was not
        // resumed. A pending resume restores from the saved file after the first turn starts, and
        // onBegin runs last.
        Observable.NextFrame().Do(_ =>
        {
            ResetStartTime.Invoke();
            _GameState.SetCurrentTurnPlayerID(_PlayerIDsTurnOrder[0]);
            _GameState.SetCurrentTurnPhase(CricketLudoTurnPhase.DICE_ROLL);

            // First player game starts here
            if (!AnalyticsState.getInstance()._didResume)
            {
                AnalyticsState.getInstance()._gameID = AnalyticsState.GenerateGameID();
            }
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);

            _Delegate.StartFirstPlayerTurn(_PlayerIDsTurnOrder[0], enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);

            if (State.GameResumeAndAutoPlayState.ShouldResume) {
                _Delegate.RestoreControl(GameResumeUtils.GetGameStateFilePath());
            }

            onBegin.Invoke();
        }).Subscribe();
    }

    /// <summary>
    /// Runs synchronously, unlike BeginGameUtil. It replaces the turn order with the given list,
    /// which is the caller's own list object, and starts its first player with a dice roll. The
    /// starting IDs and dice-bias weights are left as they were.
    /// </summary>
    public static void BeginTieGameUtil(List<int> playerIDTurnOrder, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, Action ResetStartTime)
    {
        ResetStartTime.Invoke();

        _PlayerIDsTurnOrder = playerIDTurnOrder;
        _GameState.SetCurrentTurnPlayerID(_PlayerIDsTurnOrder[0]);
        _GameState.SetCurrentTurnPhase(CricketLudoTurnPhase.DICE_ROLL);
        _Delegate.StartFirstPlayerTurn(_PlayerIDsTurnOrder[0], enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
    }

    public static void RequestDiceRollUtil(int playerID, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate)
    {
        Observable.NextFrame().Do(_ =>
        {
            // The roll is stored in the player's dice history before the delegate is told, so the
            // history it receives already includes this roll.
            int diceResult = GenerateNextDiceRoll(playerID, _GameState);
            _GameState.SaveDiceRollForPlayer(playerID, diceResult);
            List<int> diceHistory = _GameState.DiceHistoryForPlayer(playerID);
            var rollAgain = RollAgain(playerID, diceResult);
            _Delegate.RollDiceForResult(playerID, diceHistory, diceResult, rollAgain, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);

            // RollAgain is always false, so the phase always moves on to MOVE_PEG.
            if (!rollAgain)
            {
                _GameState.SetCurrentTurnPhase(CricketLudoTurnPhase.MOVE_PEG);
            }
        }).Subscribe();
    }

    /// <summary>
    /// On the next frame, this applies a free-hit result to the player's score, reports the new
    /// totals and top scorers, then checks whether the game has ended. A result of -1 means none
    /// was supplied and one is drawn by GenerateNextFreeHit.
    /// </summary>
    public static void RequestFreeHitUtil(int playerID, bool rollDiceAgain, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate, int result = -1)
    {
        Observable.NextFrame().Do(_ =>
        {
            if (result == -1) {
                result = GenerateNextFreeHit(playerID, _GameState);
            }

            _GameState.ConsumeFreeHitForPlayer(playerID, result);
            var playerScore = _GameState.ScoreForPlayer(playerID);
            var historyThisOver = _GameState.ScoreHistoryThisOverForPlayer(playerID);
            var wicketsCount = _GameState.GetWicketsForPlayer(playerID);
            var winnersSoFar = GetWinnersSoFar(_GameState);
            _Delegate.RollFreeHitResult(playerID, result, rollDiceAgain, playerScore, winnersSoFar, historyThisOver, wicketsCount, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            TriggerGameWonIfWon(playerID, _GameState, _Delegate);
        }).Subscribe();
    }

    /// <summary>
    /// Applies a chosen move on the next frame. A locked peg is only unlocked. Any other peg
    /// advances and may be run out, land on a free hit, or capture opponents; the result is
    /// reported, saved, and then checked for a game end.
    /// </summary>
    public static void ApplyMoveUtil(int playerID, int pegNumber, int move, int[] safeCellOffsets, int[] runoutOffset, int[] freeHitOffset, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate, Action ResetStartTime)
    {
        Observable.NextFrame().Do(_ =>
        {
            var playerScore = 0;
            var historyThisOver = new List<int>();
            int wicketsCount = 0;

            // For a locked peg, only a 6 or a 1 is removed from the dice history, and the peg is
            // placed at offset 1 whatever the move value. The unlock path returns early, so it
            // never checks captures, run-outs or a game end.
            if (_GameState.IsPegLocked(playerID, pegNumber))
            {
                if (move == CricketLudoDiceResult.DICE_6)
                {
                    _GameState.ConsumeDiceRollForPlayer(playerID, CricketLudoDiceResult.DICE_6);
                }

                if (move == CricketLudoDiceResult.DICE_1)
                {
                    _GameState.ConsumeDiceRollForPlayer(playerID, CricketLudoDiceResult.DICE_1);
                }

                // Start at 1
                _GameState.SetPegOffsetForPlayer(playerID, pegNumber, 1);

                // Only a 6 restarts the turn timer on unlock.
                var rollAgain = move == CricketLudoDiceResult.DICE_6;
                if (rollAgain)
                {
                    ResetStartTime.Invoke();
                }

                playerScore = _GameState.ScoreForPlayer(playerID);
                historyThisOver = _GameState.ScoreHistoryThisOverForPlayer(playerID);
                wicketsCount = _GameState.GetWicketsForPlayer(playerID);
                var unlockWinnersSoFar = GetWinnersSoFar(_GameState);
                _Delegate.UnlockPeg(playerID, pegNumber, _GameState.DiceHistoryForPlayer(playerID),
                    rollAgain, playerScore, unlockWinnersSoFar, historyThisOver, wicketsCount, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);

                // added for saving game state while performing moves 
                SavingGameState();
                return;
            }

            // The same wrap as GetBestMoveForPeg, so the bot's rating and the applied move agree
            // on the landing cell.
            var newOffset = _GameState.PegOffsetForPlayer(playerID, pegNumber) + move;
            if (newOffset > BOARD_CELLS)
            {
                newOffset %= BOARD_CELLS;
            }
            _GameState.ConsumeDiceRollForPlayer(playerID, move);
            _GameState.SetPegOffsetForPlayer(playerID, pegNumber, newOffset);

            var safeMove = false;
            var safeCellSource = false;
            var runOut = false;
            var cellContainsFreeHit = false;

            if (safeCellOffsets.Contains(newOffset))
            {
                safeMove = true;
            }

            // The source cell is found by subtracting the move from the landing offset after the
            // wrap.
            if (safeCellOffsets.Contains(newOffset - move))
            {
                safeCellSource = true;
            }

            if (freeHitOffset.Contains(newOffset - 1))
            {
                cellContainsFreeHit = true;
            }

            if (runoutOffset.Contains(newOffset - 1))
            {
                runOut = true;
            }

            // Landing one cell past a run-out offset costs the moving player a wicket on this peg.
            if (runOut)
            {
                _GameState.ConsumeWicketForPlayer(playerID, pegNumber);
            }

            // This capture search repeats GetBestMoveForPeg's, so a rating counts as a kill
            // exactly when this code captures. Any change should be made to both.
            var opponents = new List<Tuple<int, int>>();
            var knockedOpponents = new List<Tuple<int, List<int>>>();
            if (!safeCellOffsets.Contains(newOffset))
            {
                // We should not be killing on safecellOffset
                for (var fromPlayer = 0; fromPlayer < CricketLudoGameConfig.NUM_PLAYERS; fromPlayer++)
                {
                    if (_GameState.IsPlayerIDSetup(fromPlayer) && fromPlayer != playerID)
                    {
                        var transformedOffset = TransformOffsetForPlayerID(playerID, newOffset, fromPlayer, _GameState);
                        if (transformedOffset > 0)
                        {
                            for (var pegNum = 0; pegNum < CricketLudoGameConfig.NUM_PEGS; pegNum++)
                            {
                                var currentOffset = _GameState.PegOffsetForPlayer(fromPlayer, pegNum);
                                if (currentOffset == transformedOffset)
                                {
                                    opponents.Add(new Tuple<int, int>(fromPlayer, pegNum));
                                }
                            }
                        }
                    }
                }
            }

            for (var player = 0; player < CricketLudoGameConfig.NUM_PLAYERS; player++)
            {
                if (opponents.Where(tup => tup.Item1 == player).Select(tup => tup).ToList().Count > 1)
                {
                    opponents.RemoveAll(tup => tup.Item1 == player);
                }
            }


            foreach (var opponent in opponents)
            {
                var opponentId = opponent.Item1;
                var opponentPegIndex = opponent.Item2;
                _GameState.ConsumeWicketForPlayer(opponentId, opponentPegIndex);

                // After the wicket, each captured opponent is recorded with their updated
                // [wickets, score].
                var joined = new List<int>() {
                    _GameState.GetWicketsForPlayer(opponentId),
                    _GameState.ScoreForPlayer(opponentId)
                };

                knockedOpponents.Add(new Tuple<int, List<int>>(opponentId, joined));
            }

            // A capture or a rolled 6 restarts the timer. Both set the knocked flag that MovePeg
            // receives.
            var knocked = opponents.Count > 0 || (move == CricketLudoDiceResult.DICE_6);
            if (knocked)
            {
                ResetStartTime.Invoke();
            }

            wicketsCount = _GameState.GetWicketsForPlayer(playerID);
            playerScore = _GameState.ScoreForPlayer(playerID);

            historyThisOver = _GameState.ScoreHistoryThisOverForPlayer(playerID);
            var winnersSoFar = GetWinnersSoFar(_GameState);
            _Delegate.MovePeg(playerID, pegNumber, move, _GameState.DiceHistoryForPlayer(playerID), opponents, knockedOpponents, knocked, cellContainsFreeHit, runOut, winnersSoFar, playerScore, historyThisOver, wicketsCount, IsGameWon(playerID, _GameState), safeMove, safeCellSource, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);

            // Saving happens before the win check, so the file already holds the final move if the
            // game ends here.
            SavingGameState();

            TriggerGameWonIfWon(playerID, _GameState, _Delegate);
        }).Subscribe();
    }

    /// <summary>
    /// On the next frame, this builds the moves each peg could make from the player's dice history.
    /// Locked pegs may use only a 6 or a 1. Unlocked pegs still in play may use any stored roll.
    /// The flag noMovesAvailable becomes true as soon as any peg has a move, and that branch passes
    /// the moves to OnCompleteMovesSet. Otherwise the dice are cleared and the turn passes on.
    /// </summary>
    public static void GetCurrentMovesUtil(int playerID, float _TotalTime, float _ManualDelay, float _BotDelay, DateTime _DiceRollStartTime, bool enableInteraction, bool _EnableAutoTimeoutMove, CricketLudoGameState _GameState, ICricketLudoGameServiceDelegate _Delegate, Action ResetStartTime, Action<bool, List<Tuple<int, List<int>>>> OnCompleteMovesSet, Action<int> OnCompleteMoveSwitch)
    {
        Observable.NextFrame().Do(_ =>
        {
            var pegNumbers = new List<int>(CricketLudoGameConfig.NUM_PEGS);
            var movesForPegs = new List<List<int>>(CricketLudoGameConfig.NUM_PEGS);
            var noMovesAvailable = false;

            for (var pie = 0; pie < CricketLudoGameConfig.NUM_PEGS; pie++)
            {
                pegNumbers.Add(pie);
                movesForPegs.Add(new List<int>());
            }

            var diceHistoryForPlayer = _GameState.DiceHistoryForPlayer(playerID);

            for (var j = 0; j < CricketLudoGameConfig.NUM_PEGS; j++)
            {
                if (_GameState.IsPegLocked(playerID, j))
                {
                    var moves = new List<int>();
                    if (diceHistoryForPlayer.Contains(CricketLudoDiceResult.DICE_6))
                    {
                        moves.Add(CricketLudoDiceResult.DICE_6);
                        movesForPegs[j] = moves;
                        noMovesAvailable = true;
                    }

                    if (diceHistoryForPlayer.Contains(CricketLudoDiceResult.DICE_1))
                    {
                        moves.Add(CricketLudoDiceResult.DICE_1);
                        movesForPegs[j] = moves;
                        noMovesAvailable = true;
                    }
                }
            }

            // A peg is skipped if it is out, not considered, or belongs to a player who is all
            // out.
            for (var i = 0; i < CricketLudoGameConfig.NUM_PEGS; i++)
            {
                if (!_GameState.IsPegLocked(playerID, i) && !_GameState.IsPegAlreadyOut(playerID, i) && !_GameState.IsPegNotConsidered(playerID, i) && !_GameState.IsAllOut(playerID))
                {
                    var moves = new List<int>();
                    diceHistoryForPlayer.ForEach((dm) => { moves.Add(dm); });
                    if (moves.Count > 0)
                    {
                        movesForPegs[i] = moves;
                        noMovesAvailable = true;
                    }
                }
            }

            if (noMovesAvailable)
            {
                // Pegs with no move keep an empty list, which GetBotSelectedMove filters out
                // before it chooses.
                var pegMoves = pegNumbers.Zipper(movesForPegs, (pn, pm) => new Tuple<int, List<int>>(pn, pm)).ToList();
                OnCompleteMovesSet.Invoke(enableInteraction, pegMoves);
            }
            else
            {
                // The couldn't-move action is recorded only for player 0, and only when there were
                // rolls to use.
                if (diceHistoryForPlayer.Count > 0 && playerID == 0)
                {
                    AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.COULDNT_MOVE;
                }

                _GameState.ClearDiceHistoryForPlayer(playerID);

                // The next player comes from GetNextPlayerID, so anyone all out is skipped. The
                // timer restarts before OnCompleteMoveSwitch is invoked.
                var nextPlayerID = GetNextPlayerID(playerID, _GameState);
                _GameState.SetCurrentTurnPlayerID(nextPlayerID);
                _GameState.SetCurrentTurnPhase(CricketLudoTurnPhase.DICE_ROLL);
                ResetStartTime.Invoke();
                OnCompleteMoveSwitch.Invoke(nextPlayerID);
            }
        }).Subscribe();
    }
}
