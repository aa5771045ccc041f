/*
 * Runs the rules of an offline Ludo game on top of a SimpleLudoGameState and reports each step to
 * an ISimpleLudoGameServiceDelegate. CreateGameUtil seats two to four players and resets the
 * shared static turn order and dice-bias lists, which GetNextPlayerID and HandleBiasedDiceRoll
 * read later, so it must run before either of them. A turn then flows through BeginGameUtil,
 * RequestDiceRollUtil, GetCurrentMovesUtil and ApplyMoveUtil, each of which defers its work to the
 * next frame through UniRx and then calls back into the delegate. Bots pick from the listed moves
 * through GetBotSelectedMove, and both branches of ApplyMoveUtil write the state to the resume
 * file through SavingGameState.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UniRx;
using static LPUnidux;
using EE;
using TeldaLio;
using BestHTTP.JSON;
using ModestTree;
using System.IO;

public static class SimpleLudoOfflineGameServiceUtils
{

    /// <summary>
    /// Per-player bias weight, indexed by player id, so it must hold an entry for every seated id.
    /// The setup methods refill it with DICE_BASE_PROBABILITY, and HandleBiasedDiceRoll raises it
    /// by DICE_STEP_PROBABILITY after each roll from the 2 to 5 range and drops it back to the base
    /// after a 1 or a 6.
    /// </summary>
    public static List<float> _DiceBiasProbabilities;
    public static float DICE_BASE_PROBABILITY = 1f;
    public static float DICE_STEP_PROBABILITY = 0.5f;
    /// <summary>
    /// Seat order that GetNextPlayerID cycles through; replaced by each SetupNpGame call.
    /// </summary>
    public static List<int> _PlayerIDsTurnOrder;

    /// <summary>
    /// Offsets in the moving player's own frame where no capture happens; GetBestMoveForPeg reads
    /// this array, while ApplyMoveUtil keeps a local array with the same values, so a change here
    /// must be mirrored there.
    /// </summary>
    public static int[] safeCellOffsets = new int[]
{
        1,  //center
		9, //finish right
		14, //peg4
		22,  //left finish
		27, //peg2
		35,  //top finish
		40, // peg3
		48  //right finish

};

    /// <summary>
    /// Returns the seconds left of totalTime since startTime, clamped at zero; with totalTime 30
    /// and 12.5 s elapsed it returns 17.5, and with 40 s elapsed it returns 0.
    /// </summary>
    public static float GetTimeLeftForMoves(float totalTime, DateTime startTime)
    {
        Debug.Log("Elapsed Time");
        Debug.Log((DateTime.Now - startTime).TotalSeconds);
        return (float)((totalTime - (DateTime.Now - startTime).TotalSeconds) > 0 ? (float)(totalTime - (DateTime.Now - startTime).TotalSeconds) : 0);
    }

    /// <summary>
    /// Serialises the state dictionary with Json.Encode and overwrites the file at the resume path,
    /// so only the latest snapshot is kept.
    /// </summary>
    public static void SavingGameState()
    {
        Dictionary<System.String, object> gameStateData = SimpleLudoGameState.GetStateData();
        string gameStateJson = Json.Encode(gameStateData);
        System.IO.File.WriteAllText(GameResumeUtils.GetGameStateFilePath(), gameStateJson);
    }

    /// <summary>
    /// Returns the id after playerID in _PlayerIDsTurnOrder, wrapping at the end; with order
    /// {0,1,2}, id 2 gives index 3 % 3 = 0, so player 0. An id missing from the list gives
    /// FindIndex -1, which becomes 0 and yields the first player.
    /// </summary>
    public static int GetNextPlayerID(int playerID)
    {
        var playerIDIndex = _PlayerIDsTurnOrder.FindIndex(id => id == playerID);
        playerIDIndex += 1;
        playerIDIndex %= _PlayerIDsTurnOrder.Count;
        return _PlayerIDsTurnOrder[playerIDIndex];
    }

    /// <summary>
    /// True when the player has no unlocked pegs or when every unlocked peg shares the offset of
    /// the first one; a single differing peg returns false at once.
    /// </summary>
    public static bool IsSameOffsetForUnlockedPegs(int playerId, SimpleLudoGameState _GameState)
    {
        var unlockedPegs = _GameState.UnlockedPegNumbersForPlayer(playerId);
        if (unlockedPegs.Count > 0)
        {
            var offset = _GameState.PegOffsetForPlayer(playerId, unlockedPegs[0]);
            foreach (var peg in unlockedPegs)
            {
                if (offset != _GameState.PegOffsetForPlayer(playerId, peg))
                {
                    return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Filters the move list to pegs that have at least one move and hands one whole entry to
    /// ApplyBotMove. With the SMART_BOT experiment set to 1 the index comes from GetBestTokenToMove
    /// over the filtered list; otherwise Random.Range(0, Count) picks uniformly. Callers must pass
    /// at least one peg with moves, because the chosen index is used on the filtered list.
    /// </summary>
    public static void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves, SimpleLudoGameState _GameState, ISimpleLudoGameServiceDelegate _Delegate)
    {
        int selectedMove = -1;
        var moveOptions = moves.Where((pm) => pm.Item2.Count > 0).Select((pm) => pm).ToList();

        if (PersistentDB.getInstance().Get<int>(HardCodedExperiments.SMART_BOT, 0) == 1)
        {
            selectedMove = GetBestTokenToMove(playerID, moveOptions, _GameState);
        }
        else
        {
            selectedMove = UnityEngine.Random.Range(0, moveOptions.Count);
        }
        _Delegate.ApplyBotMove(playerID, moveOptions[selectedMove]);
    }

    #region Bot Move Logic

    /// <summary>
    /// Rates each peg by its first listed move only and returns the index of the lowest rating, so
    /// a lower value from BotMovePriority means a better move. Entries start at 11, which stays for
    /// a peg with an empty move list. FindIndex returns the first index holding the minimum, so
    /// ties go to the earlier peg.
    /// </summary>
    public static int GetBestTokenToMove(int playerID, List<Tuple<int, List<int>>> pegMoves, SimpleLudoGameState _GameState)
    {
        List<int> tokenMoveRating = new List<int>(pegMoves.Count);

        int index = 0;
        foreach (var pegmove in pegMoves)
        {
            int pegNumber = pegmove.Item1;
            tokenMoveRating.Insert(index, 11);
            if (pegmove.Item2.Count > 0)
            {
                var move = pegmove.Item2[0];
                tokenMoveRating[index] = GetBestMoveForPeg(playerID, pegNumber, move, _GameState);
            }
            index++;
        }
        return tokenMoveRating.FindIndex(x => x == tokenMoveRating.Min());
    }

    /// <summary>
    /// Simulates one move and derives flags for BotMovePriority. Only isOpen, isSafe and isFight
    /// are ever set here; the other five flags are always passed as false.
    /// </summary>
    public static int GetBestMoveForPeg(int playerID, int pegNumber, int move, SimpleLudoGameState _GameState)
    {
        bool isLongMove = false;
        bool isFight = false;
        bool isKill = false;
        bool isOpen = false;
        bool isSafe = false;
        bool isHalfWay = false;
        bool isKillFree = false;
        bool isHome = false;

        // A locked peg rolling 6 or 1 counts as an unlock, but newOffset below is still computed
        // as its current offset plus the roll.
        if (_GameState.IsPegLocked(playerID, pegNumber))
        {
            if (move == 6 || move == 1)
            {
                isOpen = true;
            }
        }

        // simulate the move
        var newOffset = _GameState.PegOffsetForPlayer(playerID, pegNumber) + move;
        // Same wrap as ApplyMoveUtil: in SHORT mode, a player who has not cut yet, or a peg not
        // cleared for home, wraps past 52, so offset 50 with a roll of 5 gives 55 % 52 = 3.
        if (State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            if (!_GameState.HasCutPegFromPlayerID(playerID) || !_GameState.GetCanPegGoToHomeForPlayer(playerID, pegNumber))
            {
                if (newOffset > 52)
                {
                    newOffset %= 52;
                }
            }
        }

        // is it safe cell
        if (safeCellOffsets.Contains(newOffset))
        {
            isSafe = true;
        }

        //is there a target peg
        List<Tuple<int, int>> targetPegs = new List<Tuple<int, int>>();
        // Captures only happen off safe cells. Each other seated player's pegs are compared in
        // that player's own frame; a transformed offset of -1 or 0 means the cell lies outside the
        // shared track and is skipped.
        if (!safeCellOffsets.Contains(newOffset))
        {
            for (int player = 0; player < SimpleLudoGameState.PLAYER_COUNT; player++)
            {
                if (_GameState.IsPlayerIDSetup(player) && player != playerID)
                {
                    int transformedOffset = SimpleLudoOfflineGameServiceUtils.TransformOffsetForPlayerID(playerID, newOffset, player, _GameState);
                    if (transformedOffset <= 0)
                        continue;
                    for (int playerPegNumber = 0; playerPegNumber < SimpleLudoGameState.PLAYER_PEG_COUNT; playerPegNumber++)
                    {
                        int playerPegOffset = _GameState.PegOffsetForPlayer(player, playerPegNumber);
                        if (playerPegOffset == transformedOffset)
                        {
                            targetPegs.Add(new Tuple<int, int>(player, playerPegNumber));
                        }
                    }
                }
            }
        }

        // A player with two or more pegs on the target cell is dropped from the targets, so such a
        // group is never counted as a fight; a lone peg stays.
        for (int player = 0; player < SimpleLudoGameState.PLAYER_COUNT; player++)
        {
            var t = targetPegs.Where(tup => tup.Item1 == player).Select(tup => tup).ToList().Count;

            if (t > 1)
            {
                targetPegs.RemoveAll(tup => tup.Item1 == player);
            }
        }

        if (targetPegs.Count > 0)
        {
            isFight = true;
        }

        // search for best move
        return BotMovePriority.GetBestMove(isLongMove, isFight, isKill, isOpen, isSafe, isHalfWay, isKillFree, isHome);
    }

    #endregion

    #region  Biased dice roll

    /// <summary>
    /// Thin wrapper kept as the single entry point RequestDiceRollUtil uses for every roll.
    /// </summary>
    public static int GenerateNextDiceRoll(int playerID, SimpleLudoGameState _GameState)
    {
        int movingDice = HandleBiasedDiceRoll(playerID, _GameState);
        return movingDice;
    }

    /// <summary>
    /// Produces a value from 1 to 6. In CLASSIC mode the very first roll on the device is forced to
    /// 6 and a PlayerPrefs key named after the mode records that it happened.
    /// </summary>
    public static int HandleBiasedDiceRoll(int playerID, SimpleLudoGameState _GameState)
    {
        int movingNumber = -1;
        if (State.Mode.CurrentMode == ModesState.Modes.CLASSIC)
        {
            int isFirstPlayOfGame = PlayerPrefs.GetInt(State.Mode.CurrentMode.ToString());
            if (isFirstPlayOfGame != 1)
            {
                PlayerPrefs.SetInt(State.Mode.CurrentMode.ToString(), 1);
                return 6;
            }
        }
        int diceBiasFlag = PersistentDB.getInstance().Get<int>(HardCodedExperiments.DICE_BIAS, 0);
        // Random.Range with ints excludes the upper bound: goodDice is 2 to 5, bad is 1 or 2
        // before the remap below, and diceProbability is 1 to 10.
        int goodDice = UnityEngine.Random.Range(2, 6);
        int bad = UnityEngine.Random.Range(1, 3);
        int diceProbability = UnityEngine.Random.Range(1, 11);
        // Remaps 2 to 6, so the bad value is always 1 or 6, the two rolls that unlock a peg.
        if (bad == 2)
            bad = 6;
        if (diceBiasFlag == 1)
        {
            List<int> pegsLocked = _GameState.LockedPegNumbersForPlayer(playerID);
            int homePegs = _GameState.PlayerHomePegNumbers(playerID);
            // Bias only applies while every peg is either locked or home, meaning the player has
            // nothing on the track.
            if (pegsLocked.Count + homePegs == SimpleLudoGameState.PLAYER_PEG_COUNT)
            {
                // The threshold grows with the player's weight. With the weight at its base of 1,
                // yAxis is 1.5 divided by (peg count minus 1), and a roll of 2..5 comes only when
                // diceProbability / 10 exceeds it; each such roll adds 0.5, so a 1 or 6 grows
                // likelier until one occurs and resets the weight.
                var yAxis = (_DiceBiasProbabilities[playerID] + DICE_STEP_PROBABILITY) / (SimpleLudoGameState.PLAYER_PEG_COUNT - 1);
                var x = diceProbability / 10f;
                if (x > yAxis)
                {
                    movingNumber = goodDice;
                    _DiceBiasProbabilities[playerID] += DICE_STEP_PROBABILITY;
                }
                else
                {
                    movingNumber = bad;
                    _DiceBiasProbabilities[playerID] = DICE_BASE_PROBABILITY;
                }
            }
            else if (_GameState.IsDoubleSixes(playerID))
            {
                movingNumber = UnityEngine.Random.Range(1, 6);
            }
            else
            {
                movingNumber = UnityEngine.Random.Range(1, 7);
            }

        }
        else if (_GameState.IsDoubleSixes(playerID))
        {
            movingNumber = UnityEngine.Random.Range(1, 6);
        }
        else
        {
            movingNumber = UnityEngine.Random.Range(1, 7);
        }
        return movingNumber;
    }

    #endregion

    /// <summary>
    /// Converts an offset in fromPlayerID's frame to toPlayerID's frame, returning -1 when the
    /// offset is outside the shared track. The accepted range is 1 to 51, widened to 1 to 52 in
    /// SHORT mode while fromPlayerID has not cut a peg.
    /// </summary>
    public static int TransformOffsetForPlayerID(int fromPlayerID, int fromOffset, int toPlayerID, SimpleLudoGameState _GameState)
    {
        if (State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            if (_GameState.HasCutPegFromPlayerID(fromPlayerID))
            {
                if (fromOffset < 1 || fromOffset > 51)
                {
                    return -1;
                }
            }
            else
            {
                if (fromOffset < 1 || fromOffset > 52)
                {
                    return -1;
                }
            }
        }
        else
        {
            if (fromOffset < 1 || fromOffset > 51)
            {
                return -1;
            }
        }
        // Seat order used for rotation; both players' positions must appear here, or the loop
        // below never reaches the target position.
        var playerPositionOrder = new SimpleLudoPlayerPosition[]
        {
            SimpleLudoPlayerPosition.BOTTOM_LEFT,
            SimpleLudoPlayerPosition.TOP_LEFT,
            SimpleLudoPlayerPosition.TOP_RIGHT,
            SimpleLudoPlayerPosition.BOTTOM_RIGHT
        };

        var fromPlayerPosition = _GameState.PlayerPositionFromPlayerID(fromPlayerID);
        var toPlayerPosition = _GameState.PlayerPositionFromPlayerID(toPlayerID);
        // Each step moves one seat back in the order and adds 13 to the offset, modulo 52. From
        // TOP_LEFT to BOTTOM_LEFT is one step, so offset 40 becomes 53 % 52 = 1.
        while (fromPlayerPosition != toPlayerPosition)
        {
            var fromPositionIndex = playerPositionOrder.ToList().FindIndex(p => p == fromPlayerPosition);
            fromPositionIndex += (SimpleLudoGameState.PLAYER_COUNT - 1);
            fromPositionIndex %= SimpleLudoGameState.PLAYER_COUNT;
            fromPlayerPosition = playerPositionOrder[fromPositionIndex];
            fromOffset += 13;
            fromOffset %= 52;
            // In SHORT mode, while the target player has not cut, a result of 0 is written as 52,
            // matching that player's wider 1 to 52 range.
            if (State.Mode.CurrentMode == ModesState.Modes.SHORT)
            {
                if (!_GameState.HasCutPegFromPlayerID(toPlayerID))
                {
                    if (fromOffset == 0)
                    {
                        fromOffset = 52;
                    }
                }
            }
        }
        return fromOffset;
    }

    /// <summary>
    /// Seats players 0 and 1 on opposite corners, trims analytics to two score entries and resets
    /// the turn order and bias weights. StartGame runs on the next frame and is skipped when
    /// restoring from file, while the seating below runs immediately.
    /// </summary>
    public static void Setup2pGame(
    PlayerSetupType pst,
    PlayerProfile[] playerProfiles,
    ISimpleLudoGameServiceDelegate _Delegate,
    SimpleLudoGameState _GameState, bool fromFile)
    {
        Observable
        .NextFrame()
        .Do(_ =>
        {
            if (!fromFile)
                _Delegate.StartGame(pst, playerProfiles, null, null, null, null);
        })
        .Subscribe();

        _GameState.SetupPlayerID(0, SimpleLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, SimpleLudoPlayerPosition.TOP_RIGHT);

        AnalyticsState.getInstance()._totalPlayersCount = 2;
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(2).ToList();

        // setup turn loop
        _PlayerIDsTurnOrder = new List<int> { 0, 1 };
        _DiceBiasProbabilities = new List<float> { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }

    /// <summary>
    /// Three-player variant: seats players 0, 1 and 2 on three corners, leaving BOTTOM_RIGHT empty,
    /// and resets the shared lists to three entries.
    /// </summary>
    public static void Setup3pGame(
        PlayerSetupType pst,
        PlayerProfile[] playerProfiles,
        ISimpleLudoGameServiceDelegate _Delegate,
        SimpleLudoGameState _GameState, bool fromFile)
    {
        Observable
        .NextFrame()
        .Do(_ =>
        {
            if (!fromFile)
                _Delegate.StartGame(pst, playerProfiles, null, null, null, null);
        })
        .Subscribe();

        _GameState.SetupPlayerID(0, SimpleLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, SimpleLudoPlayerPosition.TOP_LEFT);
        _GameState.SetupPlayerID(2, SimpleLudoPlayerPosition.TOP_RIGHT);

        AnalyticsState.getInstance()._totalPlayersCount = 3;
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(3).ToList();

        // setup turn loop
        _PlayerIDsTurnOrder = new List<int> { 0, 1, 2 };
        _DiceBiasProbabilities = new List<float> { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }

    /// <summary>
    /// Four-player variant covering every corner in the same order as the rotation table in
    /// TransformOffsetForPlayerID.
    /// </summary>
    public static void Setup4pGame(
        PlayerSetupType pst,
        PlayerProfile[] playerProfiles,
        ISimpleLudoGameServiceDelegate _Delegate,
        SimpleLudoGameState _GameState, bool fromFile)
    {
        Observable
                .NextFrame()
                .Do(_ =>
                {
                    if (!fromFile)
                        _Delegate.StartGame(pst, playerProfiles, null, null, null, null);
                })
                .Subscribe();

        _GameState.SetupPlayerID(0, SimpleLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, SimpleLudoPlayerPosition.TOP_LEFT);
        _GameState.SetupPlayerID(2, SimpleLudoPlayerPosition.TOP_RIGHT);
        _GameState.SetupPlayerID(3, SimpleLudoPlayerPosition.BOTTOM_RIGHT);

        AnalyticsState.getInstance()._totalPlayersCount = 4;
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(4).ToList();

        // setup turn loop
        _PlayerIDsTurnOrder = new List<int> { 0, 1, 2, 3 };
        _DiceBiasProbabilities = new List<float> { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }

    /// <summary>
    /// True when the player has no unlocked peg, whether those pegs are locked or home.
    /// </summary>
    public static bool AllPegsLocked(int playerId, SimpleLudoGameState _GameState)
    {
        var unlockedPegs = _GameState.UnlockedPegNumbersForPlayer(playerId);
        return unlockedPegs.Count == 0;
    }

    /// <summary>
    /// SHORT mode ends the game once a single peg is home; other modes need all PLAYER_PEG_COUNT
    /// pegs home.
    /// </summary>
    public static bool IsGameWon(int PlayerId, SimpleLudoGameState _GameState)
    {
        if (State.Mode.CurrentMode == ModesState.Modes.SHORT)
        {
            return _GameState.PlayerHomePegNumbers(PlayerId) == 1 ? true : false;
        }
        return _GameState.PlayerHomePegNumbers(PlayerId) == SimpleLudoGameState.PLAYER_PEG_COUNT;
    }

    /// <summary>
    /// Returns false for any input, so RequestDiceRollUtil always moves the turn to MOVE_PEG after
    /// a roll.
    /// </summary>
    public static bool RollAgain(int playerID, int diceResult)
    {
        return false;
    }

    /// <summary>
    /// Resets analytics, records the smart-bot flag, then dispatches by setup type to the matching
    /// seating method and reports success through onCreate. NONE is treated as a two-player game;
    /// any setup type not listed matches no case, so nothing is seated and onCreate is never
    /// called.
    /// </summary>
    public static void CreateGameUtil(PlayerProfile[] playerProfiles, PlayerSetupType pst, SimpleLudoGameState _GameState, ISimpleLudoGameServiceDelegate _Delegate, System.Action<bool, string> onCreate, bool fromFile)
    {
        AnalyticsState.getInstance().ResetGameplayData();
        AnalyticsState.getInstance()._isSmartBot = PersistentDB.getInstance().Get<int>(HardCodedExperiments.SMART_BOT, 0) == 1;

        switch (pst)
        {
            case PlayerSetupType.NONE:
            case PlayerSetupType.VS_COMPUTER_2P:
            case PlayerSetupType.HOTSEAT_2P:
                {
                    Setup2pGame(
                        pst,
                        playerProfiles,
                        _Delegate,
                        _GameState, fromFile
                        );
                    onCreate(true, String.Empty);
                }
                break;

            case PlayerSetupType.VS_COMPUTER_3P:
            case PlayerSetupType.HOTSEAT_3P:
                {
                    Setup3pGame(
                        pst,
                        playerProfiles,
                        _Delegate,
                        _GameState, fromFile
                        );
                    onCreate(true, String.Empty);
                }
                break;

            case PlayerSetupType.VS_COMPUTER_4P:
            case PlayerSetupType.HOTSEAT_4P:
                {
                    Setup4pGame(
                        pst,
                        playerProfiles,
                        _Delegate,
                        _GameState, fromFile
                        );
                    onCreate(true, String.Empty);
                }
                break;
        }
    }

    /// <summary>
    /// On the next frame, starts the game with player 0 in the DICE_ROLL phase. A new game id is
    /// generated only when the game is not resumed, and when a resume is pending the delegate
    /// restores control from the saved file after the first turn has started; onBegin runs last.
    /// </summary>
    public static void BeginGameUtil(SimpleLudoGameState _GameState, ISimpleLudoGameServiceDelegate _Delegate, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, System.Action onBegin, System.Action ResetStartTime)
    {
        Observable
        .NextFrame()
        .Do(_ =>
        {
            // implicit first player is 0

            ResetStartTime();

            _GameState.SetCurrentTurnPlayerID(0);
            if (!AnalyticsState.getInstance()._didResume)
            {
                AnalyticsState.getInstance()._gameID = AnalyticsState.GenerateGameID();
            }
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);
            _GameState.SetCurrentTurnPhase(SimpleLudoTurnPhase.DICE_ROLL);
            // _TotalTime is passed both as the current time and as the final total-time argument.
            _Delegate.StartFirstPlayerTurn(0, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            if (State.GameResumeAndAutoPlayState.ShouldResume)
            {
                _Delegate.RestoreControl(GameResumeUtils.GetGameStateFilePath());
            }
            onBegin();
        })
        .Subscribe();
    }

    /// <summary>
    /// On the next frame, rolls through the bias logic, appends the roll to the player's dice
    /// history and passes the full history to the delegate. Because RollAgain is false for every
    /// roll, the phase then always switches to MOVE_PEG, after the delegate call.
    /// </summary>
    public static void RequestDiceRollUtil(int playerID, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, float totalTimeConst, SimpleLudoGameState _GameState, ISimpleLudoGameServiceDelegate _Delegate)
    {
        Observable.NextFrame()
        .Do(_ =>
        {
            int diceRoll = GenerateNextDiceRoll(playerID, _GameState);
            _GameState.SaveDiceRollForPlayer(playerID, diceRoll);

            List<int> fullDiceHistory = _GameState.DiceHistoryForPlayer(playerID);

            bool rollAgain = RollAgain(playerID, diceRoll);
            _Delegate.RollDiceForResult(playerID, fullDiceHistory, diceRoll, rollAgain, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, totalTimeConst);
            if (!rollAgain)
            {
                _GameState.SetCurrentTurnPhase(SimpleLudoTurnPhase.MOVE_PEG);
            }
        })
        .Subscribe();
    }
    /// <summary>
    /// On the next frame, applies one move and saves the game. A locked peg is placed on offset 1
    /// and consumes the 6 or 1 that freed it; only a 6 grants another roll. Otherwise the peg
    /// advances, captures are resolved, and the extra-roll rule below decides whether the turn
    /// continues.
    /// </summary>
    public static void ApplyMoveUtil(int playerID, int pegNumber, int move, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, SimpleLudoGameState _GameState, ISimpleLudoGameServiceDelegate _Delegate, System.Action ResetStartTime)
    {
        Observable
        .NextFrame()
        .Do(_ =>
        {
            if (_GameState.IsPegLocked(playerID, pegNumber))
            {
                if (move == 6)
                    _GameState.ConsumeDiceRollForPlayer(playerID, 6);
                if (move == 1)
                    _GameState.ConsumeDiceRollForPlayer(playerID, 1);
                _GameState.SetPegOffsetForPlayer(playerID, pegNumber, 1);

                var rollAgain = move == 6;
                if (rollAgain)
                    ResetStartTime();

                _Delegate.UnlockPeg(playerID, pegNumber, _GameState.DiceHistoryForPlayer(playerID), rollAgain, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
                SavingGameState();
            }
            else
            {
                var newOffset = _GameState.PegOffsetForPlayer(playerID, pegNumber) + move;
                if (State.Mode.CurrentMode == ModesState.Modes.SHORT)
                {
                    // Wraps past 52 in SHORT mode exactly as GetBestMoveForPeg simulates it, so
                    // the bot's prediction and the applied move land on the same offset.
                    if (!_GameState.HasCutPegFromPlayerID(playerID) || !_GameState.GetCanPegGoToHomeForPlayer(playerID, pegNumber))
                    {
                        if (newOffset > 52)
                        {
                            newOffset %= 52;
                        }
                    }
                }
                // The dice value is consumed before the offset is written, so later history reads
                // no longer show it.
                _GameState.ConsumeDiceRollForPlayer(playerID, move);
                _GameState.SetPegOffsetForPlayer(playerID, pegNumber, newOffset);
                int[] safeCellOffsets = new int[]
                {
                    1,
                    9,
                    14,
                    22,
                    27,
                    35,
                    40,
                    48
                };
                bool isSafe = false;
                bool wasSafePegBeingMoved = false;
                bool hasPegGotHome = false;

                // if safe there, save and don't check kill
                if (safeCellOffsets.Contains(newOffset))
                {
                    isSafe = true;
                }
                // Tests the cell found by subtracting the move from the new offset, which the
                // delegate receives as wasSafePegBeingMoved.
                if (safeCellOffsets.Contains(newOffset - move))
                {
                    wasSafePegBeingMoved = true;
                }
                if (newOffset == SimpleLudoGameState.PlayerState.HOMEOFFSET)
                {
                    hasPegGotHome = true;
                }

                List<Tuple<int, int>> killedPegsInfo = new List<Tuple<int, int>>();
                // Capture search mirrors GetBestMoveForPeg: no capture on a safe cell, each other
                // player checked in their own frame, and offsets of 0 or -1 after transforming are
                // skipped.
                if (!safeCellOffsets.Contains(newOffset))
                {
                    // else check kill
                    for (int player = 0; player < SimpleLudoGameState.PLAYER_COUNT; player++)
                    {
                        if (_GameState.IsPlayerIDSetup(player) && player != playerID)
                        {
                            int transformedOffset = SimpleLudoOfflineGameServiceUtils.TransformOffsetForPlayerID(playerID, newOffset, player, _GameState);
                            if (transformedOffset <= 0)
                                continue;
                            for (int playerPegNumber = 0; playerPegNumber < SimpleLudoGameState.PLAYER_PEG_COUNT; playerPegNumber++)
                            {
                                int playerPegOffset = _GameState.PegOffsetForPlayer(player, playerPegNumber);
                                if (playerPegOffset == transformedOffset)
                                {
                                    killedPegsInfo.Add(new Tuple<int, int>(player, playerPegNumber));
                                }
                            }
                        }
                    }
                }
                // A player with two or more pegs on the landing cell loses none of them; single
                // pegs stay on the list and are sent back to offset 0 below.
                for (int player = 0; player < SimpleLudoGameState.PLAYER_COUNT; player++)
                {
                    var t = killedPegsInfo.Where(tup => tup.Item1 == player).Select(tup => tup).ToList().Count;

                    if (t > 1)
                    {
                        killedPegsInfo.RemoveAll(tup => tup.Item1 == player);
                    }
                }

                foreach (Tuple<int, int> killedPegInfo in killedPegsInfo)
                {
                    _GameState.SetPegOffsetForPlayer(killedPegInfo.Item1, killedPegInfo.Item2, 0);
                }

                // Another roll follows reaching home, capturing, or moving with a 6, but never
                // once the move has won the game.
                bool rollAgain = (_GameState.IsPegHome(playerID, pegNumber) || killedPegsInfo.Count > 0 || move == 6) && !IsGameWon(playerID, _GameState);
                // A capture in SHORT mode marks the player as having cut and clears this peg for
                // the home path, which lifts the wrap at 52 for it on later moves.
                if (killedPegsInfo.Count > 0 && State.Mode.CurrentMode == ModesState.Modes.SHORT)
                {
                    _GameState.SetHasCutPegForPlayer(playerID);
                    _GameState.SetCanPegGoToHomeForPlayer(playerID, true);
                }
                if (rollAgain)
                {
                    ResetStartTime();
                }
                // The delegate is notified before the state is saved, so the snapshot written by
                // SavingGameState already contains the move and any captures.
                _Delegate.MovePeg(playerID, pegNumber, move, _GameState.DiceHistoryForPlayer(playerID), killedPegsInfo, rollAgain, hasPegGotHome, isSafe, wasSafePegBeingMoved, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
                SavingGameState();
            }
        })
        .Subscribe();
    }
    /// <summary>
    /// On the next frame, lists the legal moves for each peg from the player's dice history. A won
    /// game goes straight to GameWon. With any move available, OnCompleteMovesSet receives one
    /// entry per peg, including empty lists; otherwise the turn passes to the next player.
    /// </summary>
    public static void GetCurrentMovesUtil(int playerID, float _TotalTime, float _ManualDelay, float _BotDelay, DateTime _DiceRollStartTime, bool enableInteraction, bool _EnableAutoTimeoutMove, SimpleLudoGameState _GameState, ISimpleLudoGameServiceDelegate _Delegate, System.Action ResetStartTime, System.Action<bool, List<Tuple<int, List<int>>>, bool> OnCompleteMovesSet, System.Action<int> OnCompleteMoveSwitch)
    {
        Observable
        .NextFrame()
        .Do(_ =>
        {
            if (IsGameWon(playerID, _GameState))
            {
                _Delegate.GameWon(playerID);
                return;
            }
            List<int> pegNumbers = new List<int>(SimpleLudoGameState.PLAYER_PEG_COUNT);
            List<List<int>> pegMoves = new List<List<int>>(SimpleLudoGameState.PLAYER_PEG_COUNT);
            bool hasMoves = false;
            for (int i = 0; i < SimpleLudoGameState.PLAYER_PEG_COUNT; i++)
            {
                pegNumbers.Add(i);
                pegMoves.Add(new List<int>());
            }
            List<int> dm = _GameState.DiceHistoryForPlayer(playerID);
            // is the peg locked
            for (int i = 0; i < SimpleLudoGameState.PLAYER_PEG_COUNT; i++)
            {
                // A locked peg can only use a 6 or a 1 from the history, each offered once even if
                // rolled twice.
                if (_GameState.IsPegLocked(playerID, i))
                {
                    var moves = new List<int>();
                    if (dm.Contains(6))
                    {
                        moves.Add(6);
                        pegMoves[i] = moves;
                        hasMoves = true;
                    }
                    if (dm.Contains(1))
                    {
                        moves.Add(1);
                        pegMoves[i] = moves;
                        hasMoves = true;
                    }
                }
            }

            // is the peg not locked
            bool homeStretchCantEnter = false;
            for (int i = 0; i < SimpleLudoGameState.PLAYER_PEG_COUNT; i++)
            {
                var moves = new List<int>();
                if (!_GameState.IsPegLocked(playerID, i))
                {
                    // The return inside this lambda skips only the current die, not the remaining
                    // ones.
                    dm.ForEach((diceMove) =>
                    {
                        if (State.Mode.CurrentMode == ModesState.Modes.SHORT)
                        {
                            // A peg cleared for home, and every peg outside SHORT mode, may not
                            // pass offset 57; a die that would overshoot is dropped.
                            if (_GameState.HasCutPegFromPlayerID(playerID) && _GameState.GetCanPegGoToHomeForPlayer(playerID, i))
                            {
                                if (((_GameState.PegOffsetForPlayer(playerID, i) + diceMove) > 57))
                                {
                                    return;
                                }
                            }
                            else if ((_GameState.PegOffsetForPlayer(playerID, i) + diceMove) >= 52)
                            {
                                UnityEngine.Debug.Log("Can't enter home stretch");
                                homeStretchCantEnter = true;
                            }
                        }
                        else
                        {
                            if (((_GameState.PegOffsetForPlayer(playerID, i) + diceMove) > 57))
                            {
                                return;
                            }
                        }
                        moves.Add(diceMove);
                    });
                    if (moves.Count > 0)
                    {
                        pegMoves[i] = moves;
                        hasMoves = true;
                    }
                }
            }

            if (hasMoves)
            {
                // Pairs each peg number with its move list through Zipper, building one tuple per
                // peg in peg order.
                List<Tuple<int, List<int>>> pegNumberMoveTuple =
                pegNumbers
                .Zipper(pegMoves, (pn, pm) => new Tuple<int, List<int>>(pn, pm))
                .ToList();

                OnCompleteMovesSet(enableInteraction, pegNumberMoveTuple, homeStretchCantEnter);
            }
            else
            {
                // The COULDNT_MOVE action is recorded only for player 0 and only when there were
                // dice to use.
                if (dm.Count > 0 && playerID == 0)
                {
                    AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.COULDNT_MOVE;
                }

                // With no legal move, the history is cleared, the next player from the turn order
                // enters DICE_ROLL, the timer restarts and OnCompleteMoveSwitch receives that
                // player's id.
                _GameState.ClearDiceHistoryForPlayer(playerID);
                var nextPlayerID = GetNextPlayerID(playerID);
                _GameState.SetCurrentTurnPlayerID(nextPlayerID);
                _GameState.SetCurrentTurnPhase(SimpleLudoTurnPhase.DICE_ROLL);

                ResetStartTime();

                OnCompleteMoveSwitch(nextPlayerID);
            }
        })
        .Subscribe();
    }

}
