/*
 * Runs the offline Treasure Ludo rules for two to four seats: seating players, rolling dice,
 * listing legal peg moves, applying moves with gem, chest and capture scoring, choosing bot moves
 * and saving state to a JSON file. All methods are static and share two fields, the turn order and
 * per-player dice bias weights, which the SetupNpGame methods fill, so a game must be created
 * before turns that read them. A roll is stored in the player's dice history and sets the MOVE_PEG
 * phase. GetCurrentMovesUtil then builds the legal moves from that history, and ApplyMoveUtil or a
 * bot move spends them. RequestPickChestUtil resolves chest picks. Each turn method defers its
 * work to the next frame through UniRx, changes the passed TreasureLudoGameState first and then
 * reports to the delegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BestHTTP.JSON;
using com.ootii.Messages;
using EE;
using Firebase.Analytics;
using static LPUnidux;
using ModestTree;
using UniRx;
using UnityEngine;

public static class TreasureLudoOfflineGameServiceUtils
{
    /// <summary>
    /// Board offsets holding gems; the move methods take their gem and chest positions as
    /// parameters rather than reading these arrays.
    /// </summary>
    public static int[] GemPositions = new[]
        {3, 5, 9, 16, 18, 22, 29, 31, 35, 42, 44, 48, 54, 59, 64, 69};
    
    public static int[] ChestPositions = new[]
        {11, 24, 37, 50};

    /// <summary>
    /// Track offsets on which a peg cannot be captured: the capture scans in ApplyMoveUtil and
    /// GetBestMoveForPeg are skipped when the landing offset is in this set, and landing here sets
    /// the safe flags.
    /// </summary>
    public static int[] safeCellOffsets = new[] {1, 9, 14, 22, 27, 35, 40, 48};


    /// <summary>
    /// Bias weights for HandleBiasedDiceRoll: each player starts at DICE_BASE_PROBABILITY, gains
    /// DICE_STEP_PROBABILITY after each biased roll that misses a 1 or 6, and drops back to base
    /// once a 1 or 6 is given.
    /// </summary>
    public static float DICE_BASE_PROBABILITY = 1.0f;
    public static float DICE_STEP_PROBABILITY = 0.5f;

    /// <summary>
    /// One weight per player ID, indexed directly by ID, so it needs as many entries as seats
    /// before a biased roll reads it.
    /// </summary>
    public static List<float> _DiceBiasProbabilities;
  

    /// <summary>
    /// Returns seconds remaining out of totalTime since startTime, clamped at zero; for example 15
    /// s total with 20 s elapsed returns 0, not -5. It uses local DateTime.Now, so startTime must
    /// come from the same clock.
    /// </summary>
    public static float GetTimeLeftForMoves(float totalTime, DateTime startTime)
    {
        Debug.Log("Elapsed Time");
        Debug.Log((DateTime.Now - startTime).TotalSeconds);
      

        float timeLeft = totalTime - (float)(DateTime.Now - startTime).TotalSeconds;

        return timeLeft > 0 ? timeLeft : 0;
    }

    /// <summary>
    /// Player IDs in turn order, replaced by each SetupNpGame call; it also fixes the order of
    /// scores in GetPlayerGems.
    /// </summary>
    public static List<int> _PlayerIDsTurnOrder;

    /// <summary>
    /// Finds the caller's position and wraps to the start: with order {0, 1, 2}, ID 2 sits at index
    /// 2, plus one is 3, and 3 % 3 gives index 0, so player 0 is next. An ID not in the list gives
    /// FindIndex -1, plus one is 0, so the first player in the order is returned.
    /// </summary>
    public static int GetNextPlayerID(int playerID)
    {
        int passPos = _PlayerIDsTurnOrder.FindIndex(id => id == playerID) + 1;
        passPos = passPos % _PlayerIDsTurnOrder.Count;
        return _PlayerIDsTurnOrder[passPos];
    }

    /// <summary>
    /// Serialises the full game-state dictionary to JSON and overwrites the resume file;
    /// ApplyMoveUtil calls it after each move, so the file holds the state after the last applied
    /// move.
    /// </summary>
    public static void SavingGameState()
    {
        Dictionary<string, object> gameStateData = TreasureLudoGameState.GetStateData();
        string result = Json.Encode(gameStateData);

        File.WriteAllText(GameResumeUtils.GetGameStateFilePath(), result);
    }


    /// <summary>
    /// True when the player has no unlocked pegs, or when every unlocked peg shares the first one's
    /// offset so that moving any of them gives the same position.
    /// </summary>
    public static bool IsSameOffsetForUnlockedPegs(int playerId, TreasureLudoGameState _GameState)
    {
        var unlockedPegNumbersForPlayer = _GameState.UnlockedPegNumbersForPlayer(playerId);
        if (unlockedPegNumbersForPlayer.Count > 0)
        {
            var _FirstOffset = _GameState.PegOffsetForPlayer(playerId, unlockedPegNumbersForPlayer[0]);
         
            foreach (var pegNumber in unlockedPegNumbersForPlayer)
            {
                if (_FirstOffset != _GameState.PegOffsetForPlayer(playerId, pegNumber))
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// Drops pegs with no legal moves, then picks one of the rest either by rating, when the
    /// SMART_BOT value stored in PersistentDB is 1, or uniformly at random, and hands that tuple to
    /// the delegate. GetBestTokenToMove ranks the same trimmed list, so both paths give an index
    /// into it.
    /// </summary>
    public static void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves, int[] chestOffsets, int[] gemOffsets,  TreasureLudoGameState _GameState, ITreasureLudoGameServiceDelegate _Delegate)
    {
        int chosenIndex   = -1;
        List<Tuple<int, List<int>>> trimmedMoves = (from pm in moves where pm.Item2.Count > 0 select pm).ToList();

        if (TeldaLio.PersistentDB.getInstance().Get<int>(HardCodedExperiments.SMART_BOT, 0) == 1)
        {
            chosenIndex = GetBestTokenToMove(playerID, trimmedMoves, chestOffsets, gemOffsets, _GameState);
        }
        else
        {
            chosenIndex = UnityEngine.Random.Range(0, trimmedMoves.Count);       
        }
        _Delegate.ApplyBotMove(playerID, trimmedMoves[chosenIndex]);
    }

    /// <summary>
    /// Rates each peg's first listed move with GetBestMoveForPeg and returns the index of the
    /// lowest rating; ties go to the earliest peg because FindIndex stops at the first match.
    /// </summary>
    public static int GetBestTokenToMove(int playerID, List<Tuple<int, List<int>>> pegMoves, int[] chestOffsets, int[] gemOffsets,  TreasureLudoGameState _GameState)
    {
        var tokenMoveRating = new List<int>(pegMoves.Count);

        int i = 0;
        foreach (var pm in pegMoves)
        {
            int pn = pm.Item1;
            // Seeds a placeholder rating of 11 so the rating list stays aligned with pegMoves even
            // for a peg with no moves to rate.
            tokenMoveRating.Insert(i, 11);
            if (pm.Item2.Count > 0)
            {
                int move = pm.Item2[0];
                tokenMoveRating[i] = GetBestMoveForPeg(playerID, pn, move, chestOffsets, gemOffsets, _GameState);
            }
            i++;
        }

        return tokenMoveRating.FindIndex(x => x == tokenMoveRating.Min());
    }

    /// <summary>
    /// Predicts what one move would earn without changing the game state, using the same offset
    /// tests as ApplyMoveUtil: safe cell, chest or gem one offset behind the landing cell on the
    /// main track, gem at the landing offset itself from 52 upward, reaching home, and capturing.
    /// The flags go to BotMovePriority.GetBestMove for a single rating; canTripicate and
    /// pegWantsToBeSafe are never set here and stay false.
    /// </summary>
    public static int GetBestMoveForPeg(int playerID, int pegNumber, int move, int[] chestOffsets, int[] gemOffsets,  TreasureLudoGameState _GameState)
    {
        var pegReachesHome = false;
        var canKillSomeone = false;
        var canTripicate = false;
        var pegUnlock = false;
        var pegSafe = false;
        var pegWantsToBeSafe = false;
        var secureChest = false;
        var secureGem = false;

        // A locked peg counts as unlocking only with a 1 or a 6, the same values
        // GetCurrentMovesUtil offers to locked pegs.
        if (_GameState.IsPegLocked(playerID, pegNumber))
        {
            if (move == 6 || move == 1)
            {
                pegUnlock = true;
            }
        }
        int newOffset = _GameState.PegOffsetForPlayer(playerID, pegNumber) + move;
        if (safeCellOffsets.Contains(newOffset))
        {
            pegSafe = true;
        }

        // Chests and main-track gems are matched at newOffset - 1, so a peg landing on offset 12
        // collects a chest listed as 11; from offset 52 on, gems are matched at the landing offset
        // itself.
        if (chestOffsets.Contains(newOffset - 1))
        {
            secureChest = true;
        }

        if (gemOffsets.Contains(newOffset - 1) && newOffset < 52)
        {
            secureGem = true;
        }
        else if (gemOffsets.Contains(newOffset) && newOffset >= 52)
        {
            secureGem = true;
        }


        if (newOffset == TreasureLudoGameState.PlayerState.HOMEOFFSET)
        {
            pegReachesHome = true;
        }

        // Each candidate is an (opponent player ID, peg number) pair whose peg sits on the same
        // board cell once the offset is translated into that opponent's numbering.
        var killCandidates = new List<Tuple<int, int>>();
        var killMoveCandidates = new List<Tuple<int, List<int>>>();

        if (!safeCellOffsets.Contains(newOffset))
        {
            for (int i = 0; i < TreasureLudoOfflineGameService.MAX_PLAYERS; i++)
            {
                if (_GameState.IsPlayerIDSetup(i) && i != playerID)
                {
                    int transformedOffset = TreasureLudoOfflineGameServiceUtils.TransformOffsetForPlayerID(playerID, newOffset, i,  _GameState);
                    // A result of -1 means the landing offset is off the shared track, and 0 is
                    // the offset captured pegs are sent back to, so both are skipped instead of
                    // being matched.
                    if (transformedOffset <= 0) continue;
                    for (int j = 0; j < TreasureLudoOfflineGameService.MAX_PEGS; j++)
                    {
                        int otherOffset = _GameState.PegOffsetForPlayer(i, j);
                        if (otherOffset == transformedOffset)
                        {
                            killCandidates.Add(new Tuple<int, int>(i, j));
                        }
                    }
                }
            }
        }

        // Two or more pegs of one opponent on a cell form a block: all of that opponent's
        // candidates are removed, so only lone pegs are captured. For example candidates (1,0),
        // (1,2), (2,3) leave only (2,3).
        for (var pn = 0; pn < TreasureLudoOfflineGameService.MAX_PLAYERS; pn++)
        {
            if (killCandidates.Where(tup => tup.Item1 == pn).ToList().Count > 1)
                killCandidates.RemoveAll(tup => tup.Item1 == pn);
        }


        if (killCandidates.Count > 0)
        {
            canKillSomeone = true;
        }

        return BotMovePriority.GetBestMove(pegReachesHome, canKillSomeone, canTripicate, pegUnlock, pegSafe, pegWantsToBeSafe, secureChest, secureGem);
    }
    
    /// <summary>
    /// Every dice roll goes through the bias logic below.
    /// </summary>
    public static int GenerateNextDiceRoll(int playerID,  TreasureLudoGameState _GameState)
    {
        int res = HandleBiasedDiceRoll(playerID,  _GameState);
        return res;
    }

    /// <summary>
    /// Produces one die face from 1 to 6 using Unity's integer Random.Range, whose upper bound is
    /// exclusive. When the PlayerPrefs value under the current mode key is not 1, this call stores
    /// 1 and returns a fixed 6, and later calls roll normally. With the DICE_BIAS value at 1 and
    /// every peg locked or home, the face comes from rollOne or rollTwo by comparing a draw in
    /// tenths against a threshold that grows after each miss.
    /// </summary>
    public static int HandleBiasedDiceRoll(int playerID,  TreasureLudoGameState _GameState)
    {
        int randomResult = -1;
        var mode = PlayerPrefs.GetInt(LPUnidux.LPStore.State.Mode.CurrentMode.ToString());
        if (mode != 1)
        {
            PlayerPrefs.SetInt(LPUnidux.LPStore.State.Mode.CurrentMode.ToString(), 1);
            return 6;
        }

        int bias = TeldaLio.PersistentDB.getInstance().Get<int>(HardCodedExperiments.DICE_BIAS, 0);
        // rollOne is 2 to 5, and rollTwo becomes 1 or 6 after the remap below; these are the two
        // faces that can unlock a peg.
        int rollOne = UnityEngine.Random.Range(2, 6);
        int rollTwo = UnityEngine.Random.Range(1, 3);
        int roll = UnityEngine.Random.Range(1, 11);
        if (rollTwo == 2)
        {
            rollTwo = 6;
        }
        if (bias == 1)
        {
            int numLocked = _GameState.LockedPegNumbersForPlayer(playerID).Count;
            int numHome = _GameState.PlayerHomePegNumbers(playerID);
            // Locked and home pegs together account for four pegs, leaving none on the track to
            // move.
            if (numLocked + numHome == 4)
            {
                // Threshold from the player's weight: at base 1.0 it is (1.0 + 0.5) / 3 = 0.5, so
                // draws 0.6 to 1.0, five of ten, give a 2 to 5. After one miss the weight is 1.5
                // and the threshold 0.667, leaving four of ten; after two misses it is 0.833,
                // leaving two of ten. A 1 or 6 thus grows more likely until one is given and the
                // weight resets.
                var rand = (_DiceBiasProbabilities[playerID] + TreasureLudoOfflineGameServiceUtils.DICE_STEP_PROBABILITY) / 3;
                float result = ((float)roll) / 10;
                if (result > rand)
                {
                    randomResult = rollOne;
                    _DiceBiasProbabilities[playerID] += TreasureLudoOfflineGameServiceUtils.DICE_STEP_PROBABILITY;
                }
                else
                {
                    randomResult = rollTwo;
                    _DiceBiasProbabilities[playerID] = TreasureLudoOfflineGameServiceUtils.DICE_BASE_PROBABILITY;
                }
            }
            else if (_GameState.IsDoubleSixes(playerID))
            {
                // After double sixes the exclusive bound 6 rules out a third six, giving 1 to 5.
                randomResult = UnityEngine.Random.Range(1, 6);
            }
            else
            {
                randomResult = UnityEngine.Random.Range(1, 7);
            }
        }
        else if (_GameState.IsDoubleSixes(playerID))
        {
            randomResult = UnityEngine.Random.Range(1, 6);
        }
        else
        {
            randomResult = UnityEngine.Random.Range(1, 7);
        }
        return randomResult;
    }

    
    /// <summary>
    /// Picks chest result 1, 2 or 3 with equal chance; Random.Range(1, 4) never returns 4, so the
    /// last branch sees only 3.
    /// </summary>
    public static int GenerateNextPickChest(int playerID,  TreasureLudoGameState _GameState)
    {
        var result = UnityEngine.Random.Range(1, 4);

        if (result == 1)
        {
            return 1;
        }
        else if (result == 2)
        {
            return 2;
        }
        else
        {
            return 3;
        }
    }

    /// <summary>
    /// Converts an offset in one player's track numbering into another player's numbering for the
    /// same cell. Offsets outside 1..51 return -1. Each step moves the source seat to
    /// clockwiseOrder[(index + 3) % MAX_PLAYERS], which with four seats is the previous entry, and
    /// adds 13 modulo 52. BOTTOM_LEFT to TOP_RIGHT takes two steps, through BOTTOM_RIGHT, so offset
    /// 10 becomes 36 and offset 26 becomes 0.
    /// </summary>
    public static int TransformOffsetForPlayerID(int fromPlayerID, int fromOffset, int toPlayerID,  TreasureLudoGameState _GameState)
    {
        if (fromOffset < 1 || fromOffset > 51) return -1;

        TreasureLudoPlayerPosition[] clockwiseOrder = new TreasureLudoPlayerPosition[]
            {
                TreasureLudoPlayerPosition.BOTTOM_LEFT, TreasureLudoPlayerPosition.TOP_LEFT,
                TreasureLudoPlayerPosition.TOP_RIGHT, TreasureLudoPlayerPosition.BOTTOM_RIGHT
            };
        var fromPlayerPosition = _GameState.PlayerPositionFromPlayerID(fromPlayerID);
        TreasureLudoPlayerPosition toPlayerPosition = _GameState.PlayerPositionFromPlayerID(toPlayerID);

        while (fromPlayerPosition != toPlayerPosition)
        {
            int index = clockwiseOrder.ToList().FindIndex(p => p == fromPlayerPosition);
            index += 3;
            index = index % TreasureLudoOfflineGameService.MAX_PLAYERS;
            fromPlayerPosition = clockwiseOrder[index];
            fromOffset += 13;
            fromOffset = fromOffset % 52;
        }

        return fromOffset;
    }

  
    /// <summary>
    /// Seats two players on opposite corners, BOTTOM_LEFT and TOP_RIGHT, and resets the turn order
    /// and bias weights. Seating runs immediately while StartGame runs on the next frame, so the
    /// delegate sees a seated state; when fromFile is true StartGame is not called.
    /// </summary>
    public static void Setup2pGame(int[] gemPositions, int[] chestPositions, PlayerSetupType pst,
        PlayerProfile[] playerProfiles, ITreasureLudoGameServiceDelegate _Delegate,  TreasureLudoGameState _GameState, bool fromFile)
    {
        Observable.NextFrame().Do(_ =>
        {
            if (!fromFile)
                _Delegate.StartGame(pst, playerProfiles, null, gemPositions, chestPositions, false, null, null, null);
        }).Subscribe();
    
        _GameState.SetupPlayerID(0, TreasureLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, TreasureLudoPlayerPosition.TOP_RIGHT);
        _PlayerIDsTurnOrder = new List<int>() {0, 1};
        _DiceBiasProbabilities = new List<float>() {DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY};

    }

    /// <summary>
    /// Three-player variant with the same steps, using seats BOTTOM_LEFT, TOP_LEFT and TOP_RIGHT
    /// and leaving BOTTOM_RIGHT empty.
    /// </summary>
    public static void Setup3pGame(int[] gemPositions, int[] chestPositions, PlayerSetupType pst,
        PlayerProfile[] playerProfiles, ITreasureLudoGameServiceDelegate _Delegate,  TreasureLudoGameState _GameState, bool fromFile)
    {
        Observable.NextFrame().Do(_ =>
        {
            if (!fromFile)
                _Delegate.StartGame(pst, playerProfiles, null, gemPositions, chestPositions, false, null, null, null);
        }).Subscribe();
    
        _GameState.SetupPlayerID(0, TreasureLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, TreasureLudoPlayerPosition.TOP_LEFT);
        _GameState.SetupPlayerID(2, TreasureLudoPlayerPosition.TOP_RIGHT);
        _PlayerIDsTurnOrder = new List<int>() {0, 1, 2};
        _DiceBiasProbabilities = new List<float>() {DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY};

    }

    /// <summary>
    /// Four-player variant filling every corner; IDs 0 to 3 follow the seat order of clockwiseOrder
    /// in TransformOffsetForPlayerID.
    /// </summary>
    public static void Setup4pGame(int[] gemPositions, int[] chestPositions, PlayerSetupType pst,
        PlayerProfile[] playerProfiles, ITreasureLudoGameServiceDelegate _Delegate,  TreasureLudoGameState _GameState, bool fromFile)
    {
        Observable.NextFrame().Do(_ =>
        {
            if (!fromFile)
                _Delegate.StartGame(pst, playerProfiles, null, gemPositions, chestPositions, false, null, null, null);
        }).Subscribe();
    
        _GameState.SetupPlayerID(0, TreasureLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, TreasureLudoPlayerPosition.TOP_LEFT);
        _GameState.SetupPlayerID(2, TreasureLudoPlayerPosition.TOP_RIGHT);
        _GameState.SetupPlayerID(3, TreasureLudoPlayerPosition.BOTTOM_RIGHT);
        _PlayerIDsTurnOrder = new List<int>() {0, 1, 2, 3};
        _DiceBiasProbabilities = new List<float>() {DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY};

    }

    public static bool AllPegsLocked(int playerId, TreasureLudoGameState _GameState)
    {
        var unlockedPegNumbers = _GameState.UnlockedPegNumbersForPlayer(playerId);
        if (unlockedPegNumbers.Count == 0)
        {
            return true;
        }

        return false;
    }

 
    /// <summary>
    /// Gem counts in the same order as _PlayerIDsTurnOrder; GetWinnersSoFar relies on this to match
    /// each score to its ID by index.
    /// </summary>
    private static List<int> GetPlayerGems( TreasureLudoGameState _GameState)
    {
        List<int> scores = new List<int>();
        foreach (int pn in _PlayerIDsTurnOrder)
        {
            scores.Add(_GameState.GemsForPlayer(pn));
        }

        return scores;
    }

    /// <summary>
    /// Player ID to gem count, passed to GameWon when a game ends.
    /// </summary>
    private static Dictionary<int, int> GetPlayerGemsMap(TreasureLudoGameState _GameState)
    {
        Dictionary<int, int> scoresMap = new Dictionary<int, int>();
        foreach (int pn in _PlayerIDsTurnOrder)
        {
            scoresMap[pn] = _GameState.GemsForPlayer(pn);
        }

        return scoresMap;
    }

    /// <summary>
    /// Returns every player tied for the highest gem count; for example gems {4, 9, 9} for IDs {0,
    /// 1, 2} give {1, 2}.
    /// </summary>
    private static List<int> GetWinnersSoFar(TreasureLudoGameState _GameState)
    {
        List<int> scores = GetPlayerGems(_GameState);
        int highestScore = scores.Max();
        return _PlayerIDsTurnOrder.Where((pn, idx) => { return scores[idx] == highestScore; }).ToList();
    }

    /// <summary>
    /// A player wins at 20 gems; reaching home does not end the game by itself but adds 5 gems in
    /// ApplyMoveUtil.
    /// </summary>
    public static bool IsGameWon(int PlayerId, TreasureLudoGameState _GameState)
    {
        if (_GameState.GemsForPlayer(PlayerId) >= 20)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Returns false for every input, so RequestDiceRollUtil always moves the phase to MOVE_PEG
    /// after a roll.
    /// </summary>
    public static bool RollAgain(int playerID, int diceResult)
    {
        return false;
    }

    /// <summary>
    /// Clears per-game analytics, records whether the smart bot is active, then seats players by
    /// count. onCreate is called with true for the six listed setup types; any other value seats
    /// nobody and does not call onCreate.
    /// </summary>
    public static void CreateGameUtil(PlayerProfile[] playerProfiles, int[] gemPositions, int[] chestPositions, PlayerSetupType pst, TreasureLudoGameState _GameState, 
        ITreasureLudoGameServiceDelegate _Delegate, Action<bool, string> onCreate, bool fromFile)
    {
        AnalyticsState.getInstance().ResetGameplayData();
        AnalyticsState.getInstance()._isSmartBot = TeldaLio.PersistentDB.getInstance().Get<int>(HardCodedExperiments.SMART_BOT, 0) == 1 ? true : false;

        if (pst == PlayerSetupType.VS_COMPUTER_2P || pst == PlayerSetupType.HOTSEAT_2P)
        {
            Setup2pGame(gemPositions, chestPositions, pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate(true, string.Empty);
        }
        else if (pst == PlayerSetupType.VS_COMPUTER_3P || pst == PlayerSetupType.HOTSEAT_3P)
        {
            Setup3pGame(gemPositions, chestPositions, pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate(true, string.Empty);
        }
        else if (pst == PlayerSetupType.VS_COMPUTER_4P || pst == PlayerSetupType.HOTSEAT_4P)
        {
            Setup4pGame(gemPositions, chestPositions, pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate(true, string.Empty);
        }

    }

    public static void BeginGameUtil(TreasureLudoGameState _GameState, ITreasureLudoGameServiceDelegate _Delegate, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, Action onBegin, Action ResetStartTime)
    {
        // On the next frame this restarts the turn timer, gives player 0 the first turn in the
        // DICE_ROLL phase and tells the delegate. On a resume it then passes the save file to
        // RestoreControl. A new game ID is generated only when the game is not a resume, before
        // the GAME_START event is logged.
        Observable.NextFrame().Do(_ =>
        {
            ResetStartTime();

            _GameState.SetCurrentTurnPlayerID(0);
            _GameState.SetCurrentTurnPhase(TreasureLudoTurnPhase.DICE_ROLL);

            _Delegate.StartFirstPlayerTurn(0, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);

            if (LPUnidux.LPStore.State.GameResumeAndAutoPlayState.ShouldResume)
            {
                _Delegate.RestoreControl(GameResumeUtils.GetGameStateFilePath());
            }

            onBegin();

            if (!AnalyticsState.getInstance()._didResume)
            {
                AnalyticsState.getInstance()._gameID = AnalyticsState.GenerateGameID();
            }

            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);
        }).Subscribe();
    }

    /// <summary>
    /// On the next frame this rolls a die and appends it to the player's dice history. It sends the
    /// full history and the new value to the delegate, and the phase becomes MOVE_PEG unless
    /// RollAgain asks for another roll.
    /// </summary>
    public static void RequestDiceRollUtil(int playerID, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer,  TreasureLudoGameState _GameState, ITreasureLudoGameServiceDelegate _Delegate)
    {
       
        UniRx.Observable.NextFrame().Do(_ =>
        {
            int result = TreasureLudoOfflineGameServiceUtils.GenerateNextDiceRoll(playerID,  _GameState);
         
            _GameState.SaveDiceRollForPlayer(playerID, result);
          

            List<int> diceHistory = _GameState.DiceHistoryForPlayer(playerID);
            bool rollDiceAgain = TreasureLudoOfflineGameServiceUtils.RollAgain(playerID, result);
            _Delegate.RollDiceForResult(playerID, diceHistory, result, rollDiceAgain, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);



            if (!rollDiceAgain)
            {
                _GameState.SetCurrentTurnPhase(TreasureLudoTurnPhase.MOVE_PEG);
            }
        }).Subscribe();
    }

    /// <summary>
    /// A result of -1 asks for a random chest pick; any other value is applied as given. The new
    /// score and current leaders are sent after the pick is applied, and a player who has now won
    /// loses any extra roll.
    /// </summary>
    public static void RequestPickChestUtil(int playerID, bool rollDiceAgain, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer,  TreasureLudoGameState _GameState, ITreasureLudoGameServiceDelegate _Delegate, int result)
    {

        UniRx.Observable.NextFrame().Do(_ =>
        {
            if (result == -1)
            {
                result = TreasureLudoOfflineGameServiceUtils.GenerateNextPickChest(playerID, _GameState);
            }

      

            _GameState.ConsumePickChestForPlayer(playerID, result);

            var score = _GameState.GemsForPlayer(playerID);

            List<int> winnersSoFar = TreasureLudoOfflineGameServiceUtils.GetWinnersSoFar(_GameState);

            if (TreasureLudoOfflineGameServiceUtils.IsGameWon(playerID, _GameState))
            {
                rollDiceAgain = false;
            }

            _Delegate.RollPickChestResult(playerID, result, rollDiceAgain, score, winnersSoFar, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);

        }).Subscribe();


    }
  

    /// <summary>
    /// On the next frame this spends one dice value on a peg and reports the outcome. A locked peg
    /// is placed at offset 1, and the method saves and returns. Otherwise the peg advances by move,
    /// and gems, chests, home and captures are scored before the delegate is told and the state is
    /// saved.
    /// </summary>
    public static void ApplyMoveUtil(int playerID, int pegNumber, int move, int[] gemPositions, int[] chestPositions, 
    bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer,  TreasureLudoGameState _GameState, ITreasureLudoGameServiceDelegate _Delegate, Action ResetStartTime)
    {
        Observable.NextFrame().Do(_ =>
        {
            int newScore = 0;

            if (_GameState.IsPegLocked(playerID, pegNumber))
            {
                // Only the 6 or 1 used is removed from the dice history; an unlock with a 6 also
                // restarts the turn timer, while a 1 does not.
                if (move == 6)
                {
                    _GameState.ConsumeDiceRollForPlayer(playerID, 6);
                }

                if (move == 1)
                {
                    _GameState.ConsumeDiceRollForPlayer(playerID, 1);
                }

                _GameState.SetPegOffsetForPlayer(playerID, pegNumber, 1);

                bool resetTurnTime = move == 6;

                if (resetTurnTime)
                {
                    ResetStartTime();
                }

                _Delegate.UnlockPeg(playerID, pegNumber, _GameState.DiceHistoryForPlayer(playerID), resetTurnTime, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            
                TreasureLudoOfflineGameServiceUtils.SavingGameState();
                return;
            }
        
            // Offsets are in this player's own numbering, so newPegOffset - move below is the
            // offset the peg started from.
            int newPegOffset = _GameState.PegOffsetForPlayer(playerID, pegNumber) + move;
            _GameState.ConsumeDiceRollForPlayer(playerID, move);

            _GameState.SetPegOffsetForPlayer(playerID, pegNumber, newPegOffset);


            bool isSafe = false;
            bool isSafeBeforeMove = false;
            bool gemPickedUp = false;
            bool gemHere = false;
            bool chestPickedUp = false;
            bool winnerResult = false;

            if (safeCellOffsets.Contains(newPegOffset))
            {
                isSafe = true;
            }
            if (safeCellOffsets.Contains(newPegOffset - move))
            {
                isSafeBeforeMove = true;
            }

            // Same one-behind rule as GetBestMoveForPeg: landing on 12 collects a chest listed at
            // 11, and main-track gems work the same way; from offset 52 on a gem counts at the
            // landing offset. Each gem adds 1.
            if (chestPositions.Contains(newPegOffset - 1))
            {
                chestPickedUp = true;
            }

            if (gemPositions.Contains(newPegOffset - 1) && newPegOffset < 52)
            {
                gemPickedUp = true;
                _GameState.ConsumeGemsForPlayer(playerID, 1);
            }
            else if (gemPositions.Contains(newPegOffset ) && newPegOffset >= 52)
            {
                gemPickedUp = true;
                _GameState.ConsumeGemsForPlayer(playerID, 1);
            }

            // gemHere tests the starting offset directly, without the one-behind shift.
            if (gemPositions.Contains(newPegOffset - move))
            {
                gemHere = true;
            }

            // Reaching home adds 5 gems on top of any gem taken on the way in.
            if (newPegOffset == TreasureLudoGameState.PlayerState.HOMEOFFSET)
            {
                winnerResult = true;
                _GameState.ConsumeGemsForPlayer(playerID, 5);
            }

        
            var killCandidates = new List<Tuple<int, int>>();

            if (!safeCellOffsets.Contains(newPegOffset))
            {
                for (int i = 0; i < TreasureLudoOfflineGameService.MAX_PLAYERS; i++)
                {
                    if (_GameState.IsPlayerIDSetup(i) && i != playerID)
                    {
                        int transformedOffset = TreasureLudoOfflineGameServiceUtils.TransformOffsetForPlayerID(playerID, newPegOffset, i, _GameState);
                        if (transformedOffset <= 0) continue;
                        for (int j = 0; j < TreasureLudoOfflineGameService.MAX_PEGS; j++)
                        {
                            int otherOffset = _GameState.PegOffsetForPlayer(i, j);
                            if (otherOffset == transformedOffset)
                            {
                                killCandidates.Add(new Tuple<int, int>(i, j));
                            }
                        }
                    }
                }
            }

            for (var pn = 0; pn < TreasureLudoOfflineGameService.MAX_PLAYERS; pn++)
            {
                if (killCandidates.Where(tup => tup.Item1 == pn).ToList().Count > 1)
                    killCandidates.RemoveAll(tup => tup.Item1 == pn);
            }

            // Each captured peg goes back to offset 0, and the mover gains 2 gems per capture.
            foreach (var candidate in killCandidates)
            {
                _GameState.SetPegOffsetForPlayer(candidate.Item1, candidate.Item2, 0);
                _GameState.ConsumeGemsForPlayer(playerID, 2);
            }

            // The timer restarts after reaching home, any capture or a 6, but not once the mover
            // has won; for example a capture that lifts the mover to 20 gems does not reset it.
            bool resetTurnStartTime = (_GameState.IsPegHome(playerID, pegNumber) || killCandidates.Count > 0 || move == 6) && !IsGameWon(playerID, _GameState);



            // No chest is offered once the mover has won.
            if (IsGameWon(playerID, _GameState) && chestPickedUp)
            {
                chestPickedUp = false;
            }

 


            if (resetTurnStartTime)
            {
                ResetStartTime();
            }

            newScore = _GameState.GemsForPlayer(playerID);
            List<int> winnersSoFar = TreasureLudoOfflineGameServiceUtils.GetWinnersSoFar(_GameState);
         
            _Delegate.MovePeg(playerID, pegNumber, move, _GameState.DiceHistoryForPlayer(playerID), killCandidates, resetTurnStartTime, gemPickedUp, gemHere, chestPickedUp, newScore, winnersSoFar, winnerResult, isSafe, isSafeBeforeMove, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
           
            // Saved after the delegate call, so the file includes every score change from this
            // move.
            TreasureLudoOfflineGameServiceUtils.SavingGameState();

        }).Subscribe();
    }

    /// <summary>
    /// On the next frame this either declares the winner or lists each peg's legal dice values. If
    /// no move is legal, the dice history is cleared and the turn passes to the next ID in turn
    /// order, in the DICE_ROLL phase with a fresh timer, reported through OnCompleteMoveSwitch.
    /// Otherwise OnCompleteMovesSet receives peg numbers paired with their move lists, including
    /// pegs with an empty list.
    /// </summary>
    public static void GetCurrentMovesUtil(int playerID, float _TotalTime, float _ManualDelay, float _BotDelay, DateTime _DiceRollStartTime, bool enableInteraction, bool _EnableAutoTimeoutMove, 
        TreasureLudoGameState _GameState, ITreasureLudoGameServiceDelegate _Delegate, Action ResetStartTime, Action<bool, List<Tuple<int, List<int>>>> OnCompleteMovesSet, Action<int> OnCompleteMoveSwitch)
    {
        
        Observable.NextFrame().Do(_ =>
        {
            if (TreasureLudoOfflineGameServiceUtils.IsGameWon(playerID, _GameState))
            {
                _Delegate.GameWon(playerID, GetPlayerGemsMap(_GameState));
                return;

            }

      
            List<int> pegNumbers = new List<int>(TreasureLudoOfflineGameService.MAX_PEGS);
            List<List<int>> validMoves = new List<List<int>>(TreasureLudoOfflineGameService.MAX_PEGS);
            bool movePossible = false;
            for (int i = 0; i < TreasureLudoOfflineGameService.MAX_PEGS; i++)
            {
                pegNumbers.Add(i);
                validMoves.Add(new List<int>());
            }

            List<int> diceHistory = _GameState.DiceHistoryForPlayer(playerID);

            // START HANDLE LOCKED TOKEN UNLOCK MOVES
            for (int i = 0; i < TreasureLudoOfflineGameService.MAX_PEGS; i++)
            {
                // A locked peg may use a 6 and/or a 1 from the dice history, never any other
                // value.
                if (_GameState.IsPegLocked(playerID, i))
                {
                    var unlockValidMoves = new List<int>();
                    if (diceHistory.Contains(6))
                    {
                        unlockValidMoves.Add(6);
                        validMoves[i] = unlockValidMoves;
                        movePossible = true;
                    }

                    if (diceHistory.Contains(1))
                    {
                        unlockValidMoves.Add(1);
                        validMoves[i] = unlockValidMoves;
                        movePossible = true;
                    }
                }
            }
            // END HANDLE LOCKED TOKEN UNLOCK MOVES

            // START HANDLE REGULAR TOKEN MOVES
            for (int i = 0; i < TreasureLudoOfflineGameService.MAX_PEGS; i++)
            {
                if (!_GameState.IsPegLocked(playerID, i))
                {
                    var moves = new List<int>();
                    // Every dice value that keeps the peg at or below offset 57 is legal; for
                    // example a peg at 54 with history {6, 3} gets only 3. A repeated dice value
                    // appears once per occurrence in the list.
                    diceHistory.ForEach(dm =>
                    {
                        if (_GameState.PegOffsetForPlayer(playerID, i) + dm > 57) return;
                        moves.Add(dm);
                    });

                    if (moves.Count > 0)
                    {
                        validMoves[i] = moves;
                        movePossible = true;
                    }
                }
            }
            // END HANDLE REGULAR TOKEN MOVES

            if (movePossible)
            {
                var currentMoves = pegNumbers.Zipper(validMoves, (pn, pm) => new Tuple<int, List<int>>(pn, pm)).ToList();
                OnCompleteMovesSet(enableInteraction, currentMoves);
            }
            else
            {
                // Unusable rolls are discarded before the turn passes to the next player.
                _GameState.ClearDiceHistoryForPlayer(playerID);
                int newPlayerID = TreasureLudoOfflineGameServiceUtils.GetNextPlayerID(playerID);
                _GameState.SetCurrentTurnPlayerID(newPlayerID);

                _GameState.SetCurrentTurnPhase(TreasureLudoTurnPhase.DICE_ROLL);
                ResetStartTime();

                OnCompleteMoveSwitch(newPlayerID);
            }

        }).Subscribe();
    }
}
