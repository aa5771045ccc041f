/*
 * Runs an offline short Ludo match in which track offsets wrap at 36. It covers game setup, dice
 * rolls, listing legal moves, bot move choice, and applying a move with captures. CreateGameUtil
 * picks a 2, 3 or 4 player layout, which fills the shared static lists _PlayerIDsTurnOrder and
 * _DiceBiasProbabilities. GetNextPlayerID and HandleBiasedDiceRoll later index those lists, so
 * setup must run before any turn. A turn flows as RequestDiceRollUtil storing a roll in the dice
 * history, GetCurrentMovesUtil turning that history into per-peg move lists or passing the turn
 * on, and ApplyMoveUtil unlocking or moving a peg and writing the resume file. Each Util method
 * does its work on the next frame through UniRx and reports back through the delegate or callbacks
 * rather than a return value.
 */
using System.Collections.Generic;
using BestHTTP.JSON;
using static LPUnidux;
using EE;
using TeldaLio;
using ModestTree;
using UnityEngine;
using System.IO;
using System;
using System.Linq;
using UniRx;
using UnityEngine.Purchasing;

/// <summary>
/// All state lives in static fields, so one match at a time shares them, and each SetupNpGame call
/// replaces them.
/// </summary>
public static class ShortLudoOfflineGameServiceUtils{
    /// <summary>
    /// Track offsets where pegs cannot be captured; the capture search is skipped when a
    /// destination is one of these. ApplyMoveUtil keeps its own local array with the same values,
    /// so any change here must be repeated there.
    /// </summary>
    public static int[] safeCellOffsets =new []{1,5,10,14,19,23,28,32};

    /// <summary>
    /// Value that a player's entry in _DiceBiasProbabilities starts at, and returns to after that
    /// player is given an unlocking roll.
    /// </summary>
    public static float DICE_BASE_PROBABILITY = 1.0f;
    /// <summary>
    /// Per-player bias indexed by player ID and rebuilt by the SetupNpGame methods; it grows by
    /// DICE_STEP_PROBABILITY each time a player with no peg on the track is denied an unlocking
    /// number.
    /// </summary>
    public static List<float> _DiceBiasProbabilities;
    public static float DICE_STEP_PROBABILITY = 0.5f;
    /// <summary>
    /// Order in which turns pass; GetNextPlayerID wraps around it.
    /// </summary>
    public static List<int> _PlayerIDsTurnOrder;

    /// <summary>
    /// Returns the seconds left of totalTime since startTime, clamped at zero. For totalTime 10 and
    /// 3.2 seconds elapsed it returns 6.8; after 12 seconds it returns 0.
    /// </summary>
    public static float GetTimeLeftForMoves(float totalTime, DateTime startTime)
    {
        Debug.Log("Elapsed Time");
        Debug.Log( (DateTime.Now - startTime).TotalSeconds);
        return ( (totalTime - (DateTime.Now - startTime).TotalSeconds) > 0 )? (float)(totalTime - (DateTime.Now - startTime).TotalSeconds):0;
    }

    public static void SavingGameState()
    {
        // Serialises the current state to JSON and overwrites the resume file, which BeginGameUtil
        // hands to RestoreControl when a game is resumed; ApplyMoveUtil calls this after every
        // unlock or move.
        Dictionary<string,object> l_Dic  = ShortLudoGameState.GetStateData();
        string json = Json.Encode(l_Dic);
        File.WriteAllText(GameResumeUtils.GetGameStateFilePath(), json);
    }

    public static int GetNextPlayerID(int playerID)
    {
        // FindIndex yields -1 for an ID not in the list, so an unknown ID maps to index 0 and
        // returns the first player. For order {0,1,2} and player 2 the index becomes 3, which the
        // modulo wraps to 0.
        var nextPlayerIDIndex = _PlayerIDsTurnOrder.FindIndex(id => id == playerID) + 1;
        nextPlayerIDIndex %= _PlayerIDsTurnOrder.Count;
        return _PlayerIDsTurnOrder[nextPlayerIDIndex];
    }

    public static bool IsSameOffsetForUnlockedPegs(int playerId, ShortLudoGameState _GameState)
    {
        // Returns true when the player has no unlocked pegs, or when every unlocked peg shares the
        // first one's offset.
        var unlockedPegNumbers = _GameState.UnlockedPegNumbersForPlayer(playerId);
        if (unlockedPegNumbers.Count > 0)
        {
            var offset = _GameState.PegOffsetForPlayer(playerId, unlockedPegNumbers[0]);
            foreach (var pegNumber in unlockedPegNumbers)
            {
                if (offset != _GameState.PegOffsetForPlayer(playerId, pegNumber))
                    return false;
            }
        }

        return true;
    }

    public static void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves, ShortLudoGameState _GameState, IShortLudoGameServiceDelegate _Delegate)
    {
        // Drops pegs with no legal moves, so the chosen index refers to botMoves rather than the
        // caller's list; the caller must pass at least one non-empty move list.
        var selectedMoveIndex = -1;
        var botMoves = moves.Where(pm => pm.Item2.Count > 0)
                            .Select(pm => pm)
                            .ToList();

        // With the smart-bot experiment on, the peg with the lowest priority rating is picked;
        // otherwise a peg is picked uniformly at random. Either way the delegate receives the
        // whole peg entry, not a single dice value.
        if (PersistentDB.getInstance().Get(HardCodedExperiments.SMART_BOT, 0) == 1) {
            selectedMoveIndex = GetBestTokenToMove(playerID, botMoves, _GameState);
        } else {
            selectedMoveIndex = UnityEngine.Random.Range(0, botMoves.Count);
        }
        _Delegate.ApplyBotMove(playerID, botMoves[selectedMoveIndex]);
    }

    public static int GetBestTokenToMove(int playerID, List<Tuple<int, List<int>>> pegMoves, ShortLudoGameState _GameState)
    {
        // Each peg is appended with rating 11 and, when it has moves, is re-rated on its first
        // move only; later moves in its list are never rated.
        List<int> tokenMoveRating = new List<int>(pegMoves.Count);
        var idx = 0;
        foreach (var pegMove in pegMoves)
        {
            var pegNumber = pegMove.Item1;
            tokenMoveRating.Insert(idx, 11);

            if (pegMove.Item2.Count > 0)
            {
                var move = pegMove.Item2[0];
                tokenMoveRating[idx] = GetBestMoveForPeg(playerID, pegNumber, move, _GameState);
            }
            idx++;
        }

        // Picks the minimum, so lower ratings mean a preferred move; FindIndex returns the first
        // tied peg, so ratings {11, 4, 4} give index 1 into pegMoves.
        return tokenMoveRating.FindIndex(x => x == tokenMoveRating.Min());
    }

    public static int GetBestMoveForPeg(int playerID, int pegNumber, int move, ShortLudoGameState _GameState)
    {
        // Flags Initialised
        var WINNINGMOVE = false;
        // Only MOVEFROMHOME, SAFE and TOKENCUT can become true below; the other five flags always
        // reach BotMovePriority.GetBestMove as false.
        var TOKENCUT = false;
        var UNLOCK = false;
        var MOVEFROMHOME = false;
        var SAFE = false;
        var HOME = false;
        var DEATH = false;
        var BLOCK = false;

        // A locked peg can leave base only on a 6 or a 1, matching the unlock rule in
        // ApplyMoveUtil.
        if (_GameState.IsPegLocked(playerID, pegNumber)) {
            if (move == PlayerNumberOnDice.PlayerNumber6 || move == PlayerNumberOnDice.PlayerNumber1) {
                MOVEFROMHOME = true;
            }
        }

        // Uses the stored offset even for a locked peg; a peg reset to 0 when captured gives a
        // destination equal to the roll.
        var unlockedPegPlayerOffset = _GameState.PegOffsetForPlayer(playerID, pegNumber);
        var destinationOffset = unlockedPegPlayerOffset + move;

        // Wraps only above 36, so 35 + 6 = 41 becomes 5 while exactly 36 stays 36; ApplyMoveUtil
        // applies no such wrap.
        if (destinationOffset > 36) {
            destinationOffset %= 36;
        }
        if (safeCellOffsets.Contains(destinationOffset)) {
            SAFE = true;
        }

        var killedPegStatusList = new List<Tuple<int, int>>();
        // Captures are only looked for off safe cells. For each other set-up player, the
        // destination is converted into that player's own offsets and compared against each of
        // their pegs.
        if (!safeCellOffsets.Contains(destinationOffset)) {
            for (int otherPlayerId = 0; otherPlayerId < 4; otherPlayerId++) {
                var otherPlayerIdSetup = _GameState.IsPlayerIDSetup(otherPlayerId);
                if (otherPlayerIdSetup && otherPlayerId != playerID) {
                    var tranformedOffSetForOtherPlayerID = ShortLudoOfflineGameServiceUtils.TransformOffsetForPlayerID(playerID, destinationOffset, otherPlayerId, _GameState);

                    // TransformOffsetForPlayerID returns -1 for offsets outside 1..35, and returns
                    // 0 when the conversion lands exactly on 36; both cases are skipped.
                    if (tranformedOffSetForOtherPlayerID <= 0) {
                        continue;
                    }

                    for (int otherPlayerPegNumber = 0; otherPlayerPegNumber < ShortLudoGameState.PegCounts; otherPlayerPegNumber++) {
                        var otherPlayerPegOffSet = _GameState.PegOffsetForPlayer(otherPlayerId, otherPlayerPegNumber);

                        if (otherPlayerPegOffSet == tranformedOffSetForOtherPlayerID) {
                            killedPegStatusList.Add(new Tuple<int, int> (otherPlayerId, otherPlayerPegNumber));
                        }
                    }
                }
            }
        }
        // Two or more pegs of one opponent on the cell form a group that is not captured, so all
        // of that opponent's entries are removed; a lone peg stays in the list.
        for (int i = 0; i < 4; i++) 
        {
            if (killedPegStatusList.Where(tup =>
            {
                return tup.Item1 == i;
            }).ToList().Count > 1) {
                killedPegStatusList.RemoveAll(tup => tup.Item1 == i);
            }
        }

        if (killedPegStatusList.Count > 0) {
            TOKENCUT = true;
        }
        return BotMovePriority.GetBestMove(WINNINGMOVE, TOKENCUT, UNLOCK, MOVEFROMHOME, SAFE, HOME, DEATH, BLOCK);
    }

    // Dice
    public static int GenerateNextDiceRoll(int playerID, ShortLudoGameState _GameState)
    {
        var randomDiceNumber = HandleBiasedDiceRoll(playerID, _GameState);
        return randomDiceNumber;
    }

    // Dice
    public static int HandleBiasedDiceRoll(int playerID, ShortLudoGameState _GameState)
	{
		var randomDiceNumber = -1;

		// In SHORT mode the very first roll for the mode is forced to 6. The PlayerPrefs flag
		// keyed by the mode name persists, so every later roll, in later games too, takes the
		// normal path.
		if (ModesState.Modes.SHORT == LPStore.State.Mode.CurrentMode)
		{
			var isHumanRolledDice = PlayerPrefs.GetInt(LPStore.State.Mode.CurrentMode.ToString());
			if (isHumanRolledDice != 1)
			{
				PlayerPrefs.SetInt(LPStore.State.Mode.CurrentMode.ToString(), 1);

				return 6;
			}
		}

		var experimentValue = PersistentDB.getInstance().Get(HardCodedExperiments.DICE_BIAS, 0);
        // All three draws happen on every call, even when unused. Random.Range's int upper bound
        // is exclusive, so diceSixRange excludes PlayerNumber6, randomDiceNumberBG ends up 1 or 6,
        // and randomChanceNumber is 1 to 10.
        var diceSixRange = UnityEngine.Random.Range(PlayerNumberOnDice.PlayerNumber2, PlayerNumberOnDice.PlayerNumber6);
		var randomDiceNumberBG = UnityEngine.Random.Range(1, 3);
		if (randomDiceNumberBG == 2)
			randomDiceNumberBG = 6;
		var randomChanceNumber = UnityEngine.Random.Range(1, 11);
		// With the dice-bias experiment on, a player with no peg on the track (locked plus home
		// equals 4) is steered towards an unlocking 1 or 6.
		if (experimentValue == 1)
		{
			var lockedPegsCount = _GameState.LockedPegNumbersForPlayer(playerID).Count;
            var playerHomeCount = _GameState.PlayerHomePegNumbers(playerID);

			if (lockedPegsCount + playerHomeCount == 4)
			{
				// Traced from bias 1.0, probability is (1.0 + 0.5) / 3 = 0.5, so chances 0.6 to
				// 1.0 (five of ten) give a number from the non-unlocking range and raise the bias
				// to 1.5. Then 2.0 / 3 ≈ 0.67 leaves four of ten, and 2.5 / 3 ≈ 0.83 leaves two.
				// At 3.0 / 3 = 1.0 no chance exceeds it, so a 1 or 6 is certain.
				var probability = (_DiceBiasProbabilities[playerID] + DICE_STEP_PROBABILITY) / 3;
				var chanceProbability = (float)randomChanceNumber / 10;

				if (chanceProbability > probability)
				{
					randomDiceNumber = diceSixRange;
					_DiceBiasProbabilities[playerID] += DICE_STEP_PROBABILITY;
				}
				else
				{
					randomDiceNumber = randomDiceNumberBG;
					// Handing out a 1 or 6 resets the bias, restarting the sequence above.
					_DiceBiasProbabilities[playerID] = DICE_BASE_PROBABILITY;
				}
			}
			else if (_GameState.IsDoubleSixes(playerID))
			{
				// After double sixes the exclusive upper bound is PlayerNumber6, so a six cannot
				// come up.
				randomDiceNumber = UnityEngine.Random.Range(PlayerNumberOnDice.PlayerNumber1, PlayerNumberOnDice.PlayerNumber6);
			}
			else
			{
				// PlayerNumber7 as the exclusive upper bound lets every face through PlayerNumber6
				// come up.
				randomDiceNumber = UnityEngine.Random.Range(PlayerNumberOnDice.PlayerNumber1, PlayerNumberOnDice.PlayerNumber7);
			}
		}
		else if (_GameState.IsDoubleSixes(playerID))
		{
			randomDiceNumber = UnityEngine.Random.Range(PlayerNumberOnDice.PlayerNumber1, PlayerNumberOnDice.PlayerNumber6);
		}
		else
		{
			randomDiceNumber = UnityEngine.Random.Range(PlayerNumberOnDice.PlayerNumber1, PlayerNumberOnDice.PlayerNumber7);
		}

		return randomDiceNumber;
	}

    // Internal utility
    public static int TransformOffsetForPlayerID(int fromPlayerID, int fromOffset, int toPlayerID, ShortLudoGameState _GameState)
    {
        // Converts an offset as seen by one player into the offset of the same cell for another
        // player; offsets outside 1..35 return -1.
        if (fromOffset < 1 || fromOffset > 35) {
            return -1;
        }

        // Seat order around the board; index +3 mod 4 steps one seat backwards through this list,
        // and each step adds 9 cells, a quarter of the 36-offset loop.
        var playerPositions = new ShortLudoPlayerPosition[] {   ShortLudoPlayerPosition.BOTTOM_LEFT,
                                                                ShortLudoPlayerPosition.TOP_LEFT,
                                                                ShortLudoPlayerPosition.TOP_RIGHT,
                                                                ShortLudoPlayerPosition.BOTTOM_RIGHT };

        var fromPlayerPosition = _GameState.PlayerPositionFromPlayerID(fromPlayerID);
        var toPlayerPosition = _GameState.PlayerPositionFromPlayerID(toPlayerID);

        // The loop ends only on reaching the target seat, so both players must hold one of these
        // four positions. Example from BOTTOM_LEFT to TOP_RIGHT with offset 5: the first step
        // reaches BOTTOM_RIGHT with 14, the second TOP_RIGHT with 23. Offset 27 taken one step
        // gives 36 % 36 = 0.
        while (fromPlayerPosition != toPlayerPosition) 
        {
            var fromIndex = playerPositions.ToList().FindIndex(p => p == fromPlayerPosition);
            fromIndex += 3;
            fromIndex %= 4;
            fromPlayerPosition = playerPositions[fromIndex];

            fromOffset += 9;
            fromOffset %= 36;
        }

        return fromOffset;
    }

    // Game Setup
    public static void Setup2pGame(PlayerSetupType pst, EE.PlayerProfile[] playerProfiles, IShortLudoGameServiceDelegate _Delegate, ShortLudoGameState _GameState, bool fromFile)
    {
        // StartGame is deferred to the next frame, so the seat and list setup below has finished
        // before it runs; a game restored from file skips StartGame.
        Observable.NextFrame().Do(_ =>
        {
                if (!fromFile)
                {
                    _Delegate.StartGame(pst, playerProfiles, null, null, null, null);
                }
            })
            .Subscribe();
            
        // Two players take opposite corners.
        _GameState.SetupPlayerID(0, ShortLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, ShortLudoPlayerPosition.TOP_RIGHT);

        // Analytics scores are trimmed to one entry per player.
        AnalyticsState.getInstance()._totalPlayersCount = 2;
		AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(2).ToList();

        // Replaces the shared turn order and resets every player's dice bias to the base value.
        _PlayerIDsTurnOrder = new List<int>() { 0, 1 };
        _DiceBiasProbabilities = new List<float>() { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }

    public static void Setup3pGame(PlayerSetupType pst, EE.PlayerProfile[] playerProfiles, IShortLudoGameServiceDelegate _Delegate, ShortLudoGameState _GameState, bool fromFile)
    {
        Observable.NextFrame().Do(_ =>
        {
                if (!fromFile)
                {
                    _Delegate.StartGame(pst, playerProfiles, null, null, null, null);
                }
            })
            .Subscribe();
            
        _GameState.SetupPlayerID(0, ShortLudoPlayerPosition.BOTTOM_LEFT);
        // Three players fill every seat except BOTTOM_RIGHT.
        _GameState.SetupPlayerID(1, ShortLudoPlayerPosition.TOP_LEFT);
        _GameState.SetupPlayerID(2, ShortLudoPlayerPosition.TOP_RIGHT);

        AnalyticsState.getInstance()._totalPlayersCount = 3;
		AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(3).ToList();

        _PlayerIDsTurnOrder = new List<int>() { 0, 1, 2 };
        _DiceBiasProbabilities = new List<float>() { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }

    public static void Setup4pGame(PlayerSetupType pst, EE.PlayerProfile[] playerProfiles, IShortLudoGameServiceDelegate _Delegate, ShortLudoGameState _GameState, bool fromFile)
    {
        Observable.NextFrame().Do(_ =>
        {
                if (!fromFile)
                {
                    _Delegate.StartGame(pst, playerProfiles, null, null, null, null);
                }
            })
            .Subscribe();
            
        // Player IDs 0 to 3 follow the same seat order that TransformOffsetForPlayerID walks.
        _GameState.SetupPlayerID(0, ShortLudoPlayerPosition.BOTTOM_LEFT);
        _GameState.SetupPlayerID(1, ShortLudoPlayerPosition.TOP_LEFT);
        _GameState.SetupPlayerID(2, ShortLudoPlayerPosition.TOP_RIGHT);
        _GameState.SetupPlayerID(3, ShortLudoPlayerPosition.BOTTOM_RIGHT);

        AnalyticsState.getInstance()._totalPlayersCount = 4;
        AnalyticsState.getInstance()._scores = AnalyticsState.getInstance()._scores.Take(4).ToList();

        _PlayerIDsTurnOrder = new List<int>() { 0, 1, 2, 3 };
        _DiceBiasProbabilities = new List<float>() { DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY, DICE_BASE_PROBABILITY };
    }


    // Utils
    public static bool AllPegsLocked(int playerId, ShortLudoGameState _GameState)
    {
        // True when the state reports no unlocked pegs for the player.
        var unlockedPegNumbers = _GameState.UnlockedPegNumbersForPlayer(playerId);
        return unlockedPegNumbers.Count == 0;
    }

    public static bool IsGameWon(int PlayerId, ShortLudoGameState _GameState)
    {
        // The game counts as won once the player's home peg count reaches PegCounts.
        return _GameState.PlayerHomePegNumbers(PlayerId) == ShortLudoGameState.PegCounts;
    }

    public static bool RollAgain(int playerID, int diceResult)
    {
        // Always returns false, so RequestDiceRollUtil always moves the turn to MOVE_PEG; extra
        // rolls are decided in ApplyMoveUtil instead.
        var rollAgain = false;

        return rollAgain;
    }


    // Delegate Methods
    public static void CreateGameUtil(PlayerProfile[] playerProfiles, PlayerSetupType pst, ShortLudoGameState _GameState, IShortLudoGameServiceDelegate _Delegate, Action<bool, String> onCreate, bool fromFile)
    {
        // Analytics are reset and the smart-bot flag recorded before setup. A setup type outside
        // the six listed ones sets nothing up and never calls onCreate.
        AnalyticsState.getInstance().ResetGameplayData();
        AnalyticsState.getInstance()._isSmartBot = PersistentDB.getInstance().Get(HardCodedExperiments.SMART_BOT, 0) == 1;

        if (pst == PlayerSetupType.VS_COMPUTER_2P || pst == PlayerSetupType.HOTSEAT_2P)
        {
            Setup2pGame(pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate(true, string.Empty);
        }
        else if (pst == PlayerSetupType.VS_COMPUTER_3P || pst == PlayerSetupType.HOTSEAT_3P)
        {
            Setup3pGame(pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate(true, string.Empty);
        }
        else if (pst == PlayerSetupType.VS_COMPUTER_4P || pst == PlayerSetupType.HOTSEAT_4P)
        {
            Setup4pGame(pst, playerProfiles, _Delegate, _GameState, fromFile);
            onCreate(true, string.Empty);
        }
    }

    public static void BeginGameUtil(ShortLudoGameState _GameState, IShortLudoGameServiceDelegate _Delegate, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, Action onBegin, Action ResetStartTime)
    {
        // Runs on the next frame in a fixed order. The turn timer is reset, player 0 is made
        // current in DICE_ROLL, and the first turn is started. Only after that is a resumed game
        // restored from the saved state file, and finally onBegin is called.
        Observable.NextFrame().Do(_ =>
        {
            ResetStartTime();
            _GameState.SetCurrentTurnPlayerID(0);

            // A resumed game keeps its existing game ID; a new game gets a fresh ID before
            // GAME_START is logged.
            if (!AnalyticsState.getInstance()._didResume) {
                AnalyticsState.getInstance()._gameID = AnalyticsState.GenerateGameID ();
            }
            AnalyticsState.getInstance().NextAnalyticEvent(eAnalyticsEvent.GAME_START);

            _GameState.SetCurrentTurnPhase(ShortLudoTurnPhase.DICE_ROLL);

            _Delegate.StartFirstPlayerTurn(0, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);

            if (LPStore.State.GameResumeAndAutoPlayState.ShouldResume) { // game is being resumed from previous state
                _Delegate.RestoreControl(GameResumeUtils.GetGameStateFilePath());
            }
            onBegin();
        })
        .Subscribe();
    }

    public static void RequestDiceRollUtil(int playerID, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, float totalTimeConst, ShortLudoGameState _GameState, IShortLudoGameServiceDelegate _Delegate)
    {
        Observable.NextFrame().Do(_ =>
        {
            // The roll is appended to the player's dice history before the delegate sees it, and
            // the full history is passed along since it can hold more than one roll.
            var nextPlayerDiceRoll = GenerateNextDiceRoll(playerID, _GameState);
            _GameState.SaveDiceRollForPlayer(playerID, nextPlayerDiceRoll);
            var diceHistoryForPlayer = _GameState.DiceHistoryForPlayer(playerID);

            // RollAgain is always false, so the phase always becomes MOVE_PEG after the delegate
            // call.
            var rollAgain = RollAgain(playerID, nextPlayerDiceRoll);

            _Delegate.RollDiceForResult(playerID, diceHistoryForPlayer, nextPlayerDiceRoll, rollAgain, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, totalTimeConst);
            if (!rollAgain)
            {
                _GameState.SetCurrentTurnPhase(ShortLudoTurnPhase.MOVE_PEG);
            }
        })
        .Subscribe();
    }

    public static void ApplyMoveUtil(int playerID, int pegNumber, int move, bool enableInteraction, float _TotalTime, float _ManualDelay, float _BotDelay, bool _EnableAutoTimeoutMove, bool _ShowTimer, ShortLudoGameState _GameState, IShortLudoGameServiceDelegate _Delegate, Action ResetStartTime)
    {
        Observable.NextFrame().Do(_ =>
        {
            // Unlocking removes the matching 6 or 1 from the dice history and places the peg at
            // offset 1 whatever move was passed, so callers must pass only a 6 or 1 here, as
            // GetCurrentMovesUtil offers.
            if (_GameState.IsPegLocked(playerID, pegNumber))
            {
                if (move == PlayerNumberOnDice.PlayerNumber6)
                {
                    _GameState.ConsumeDiceRollForPlayer(playerID, PlayerNumberOnDice.PlayerNumber6);
                }
                if (move == PlayerNumberOnDice.PlayerNumber1)
                {
                    _GameState.ConsumeDiceRollForPlayer(playerID, PlayerNumberOnDice.PlayerNumber1);
                }

                _GameState.SetPegOffsetForPlayer(playerID, pegNumber, 1);
                // Only a 6 resets the turn timer and is flagged to the delegate; a 1 unlocks
                // without either.
                var move6 = move == PlayerNumberOnDice.PlayerNumber6;
                if (move6)
                {
                    ResetStartTime();
                }
                _Delegate.UnlockPeg(
                    playerID,
                    pegNumber,
                    _GameState.DiceHistoryForPlayer(playerID),
                    move6,
                    enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
                SavingGameState();
            }
            else
            {
                // A normal move consumes the roll and advances the peg with no wrap-around,
                // relying on GetCurrentMovesUtil never offering a move past HOMEOFFSET.
                var destinationOffset = _GameState.PegOffsetForPlayer(playerID, pegNumber) + move;
                _GameState.ConsumeDiceRollForPlayer(playerID, move);
                _GameState.SetPegOffsetForPlayer(playerID, pegNumber, destinationOffset);

                // Try and kill opponent
                // Is the destination offset a safe cell number?
                var SAFE_OFFSETS = new[] { 1, 5, 10, 14, 19, 23, 28, 32 };
                // These three flags are only passed on to the delegate's MovePeg call.
                var SAFE = false;
                var BLOCK = false;
                var HOME = false;
                if (SAFE_OFFSETS.Contains(destinationOffset))
                {
                    SAFE = true;
                }

                // Did the peg start from a safe cell
                if (SAFE_OFFSETS.Contains(destinationOffset-move))
                {
                    // Set when the starting offset, destinationOffset - move, is a safe cell.
                    BLOCK = true;
                }

                // Has the peg reached home
                if (destinationOffset == ShortLudoGameState.PlayerState.HOMEOFFSET)
                {
                    HOME = true;
                }

                // The capture search mirrors GetBestMoveForPeg: off safe cells, each other set-up
                // player's pegs on the converted offset are collected. An opponent with two or
                // more pegs there keeps all of them.
                var killedOpponentPegs = new List<Tuple<int, int>>();
                if (!SAFE_OFFSETS.Contains(destinationOffset))
                {
                    for (int otherPlayerId = 0; otherPlayerId < 4; otherPlayerId++) 
                    {
                        var otherPlayerIdSetup = _GameState.IsPlayerIDSetup(otherPlayerId);

                        if (otherPlayerIdSetup && otherPlayerId != playerID) 
                        {
                            var tranformedOffSetForOtherPlayerID = ShortLudoOfflineGameServiceUtils.TransformOffsetForPlayerID(playerID, destinationOffset, otherPlayerId, _GameState);

                            if (tranformedOffSetForOtherPlayerID <= 0) {
                                continue;
                            }

                            for (int otherPlayerPegNumber = 0; otherPlayerPegNumber < ShortLudoGameState.PegCounts; otherPlayerPegNumber++) 
                            {
                                var otherPlayerPegOffSet = _GameState.PegOffsetForPlayer(otherPlayerId, otherPlayerPegNumber);
                                if (otherPlayerPegOffSet == tranformedOffSetForOtherPlayerID) 
                                {
                                    killedOpponentPegs.Add(new Tuple<int, int>(otherPlayerId, otherPlayerPegNumber));
                                }
                            }
                        }
                    }
                }

                for (int i = 0; i < 4; i++) 
                {
                    if (killedOpponentPegs.Where(tup =>
                    {
                        return tup.Item1 == i;
                    }).ToList().Count > 1)
                    {
                        killedOpponentPegs.RemoveAll(tup => tup.Item1 == i);
                    }
                }

                foreach (var killedOpponentPeg in killedOpponentPegs)
                {
                    // Captured pegs are sent back to offset 0.
                    _GameState.SetPegOffsetForPlayer(killedOpponentPeg.Item1, killedOpponentPeg.Item2, 0);
                }

                // Another roll is earned by reaching home, capturing at least one peg, or moving a
                // 6. A won game cancels it, and an extra roll restarts the timer.
                var rollAgain = _GameState.IsPegHome(playerID, pegNumber) || killedOpponentPegs.Count > 0 || move == 6;

                // Don't Roll again if game is won
                if (IsGameWon(playerID, _GameState)) {
                    rollAgain = false;
                }

                if (rollAgain)
                {
                    ResetStartTime();
                }

                _Delegate.MovePeg(
                    playerID,
                    pegNumber,
                    move,
                    _GameState.DiceHistoryForPlayer(playerID),
                    killedOpponentPegs,
                    rollAgain, HOME, SAFE, BLOCK, enableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
                SavingGameState();
            }
        })
        .Subscribe();
    }

    public static void GetCurrentMovesUtil(int playerID, float _TotalTime, float _ManualDelay, float _BotDelay, DateTime _DiceRollStartTime, bool enableInteraction, bool _EnableAutoTimeoutMove, ShortLudoGameState _GameState, IShortLudoGameServiceDelegate _Delegate, Action ResetStartTime, Action<bool, List<Tuple<int, List<int>>>, bool> OnCompleteMovesSet, Action<int> OnCompleteMoveSwitch)
    {
        Observable.NextFrame().Do(_ =>
        {
            // A win is checked first, so the delegate receives GameWon and no moves are built.
            if(IsGameWon(playerID, _GameState))
            {
                _Delegate.GameWon(playerID);
            }
            else
            {
                // playerIDs is filled with peg numbers 0 to PegCounts-1, and both lists end with
                // one entry per peg, empty where the peg cannot move.
                var playerIDs = new List<int>(2);
                var allMoves = new List<List<int>>(2);
                var moveFlag = false;

                for (int pegNumber = 0; pegNumber < ShortLudoGameState.PegCounts; pegNumber++) {
                    playerIDs.Add(pegNumber);
                    allMoves.Add(new List<int>());
                }

                var diceHistoryForPlayer = _GameState.DiceHistoryForPlayer(playerID);

                // A locked peg can use a 6 and/or a 1 from the dice history; with both present its
                // list is {6, 1}.
                for (int pegNumber = 0; pegNumber < ShortLudoGameState.PegCounts; pegNumber++) {
                    if (_GameState.IsPegLocked(playerID, pegNumber))
                    {
                        var nextMoves = new List<int>();
                        if (diceHistoryForPlayer.Contains(PlayerNumberOnDice.PlayerNumber6))
                        {
                            nextMoves.Add(PlayerNumberOnDice.PlayerNumber6);
                            allMoves[pegNumber] = nextMoves;
                            moveFlag = true;
                        }
                        if (diceHistoryForPlayer.Contains(PlayerNumberOnDice.PlayerNumber1))
                        {
                            nextMoves.Add(PlayerNumberOnDice.PlayerNumber1);
                            allMoves[pegNumber] = nextMoves;
                            moveFlag = true;
                        }
                    }
                }

                // Never set to true here, so callers always receive false.
                var oneMoveIsNotLocked = false;

                for (int pegNumber = 0; pegNumber < ShortLudoGameState.PegCounts; pegNumber++)
                {
                    // An unlocked peg may use each pending roll that does not carry it past
                    // HOMEOFFSET. Duplicate rolls in the history give duplicate entries, and a peg
                    // already at HOMEOFFSET gets none.
                    if (!_GameState.IsPegLocked(playerID, pegNumber))
                    {
                        var moves = new List<int>();
                        diceHistoryForPlayer.ForEach(dm => {
                            // Condition : Discard a Move which is greater than Home Position
                            if (_GameState.PegOffsetForPlayer(playerID, pegNumber) + dm > ShortLudoGameState.PlayerState.HOMEOFFSET) {
                                return;
                            }
                            moves.Add(dm);
                        });

                        if (moves.Count > 0) {
                            allMoves[pegNumber] = moves;
                            moveFlag = true;
                        }
                    }
                }

                if (moveFlag)
                {
                    // Pairs each peg number with its move list, empty lists included;
                    // GetBotSelectedMove filters those out.
                    var playerMoves = playerIDs.Zipper(allMoves, (pn, pm) => new Tuple<int, List<int>>(pn, pm)).ToList();

                    OnCompleteMovesSet(enableInteraction, playerMoves, oneMoveIsNotLocked);
                }
                else
                {

                    // With no legal move the turn passes on. The no-move action is recorded only
                    // for player 0 with at least one pending roll. The dice history is then
                    // cleared, and the next player in turn order starts in DICE_ROLL with a fresh
                    // timer.
                    if (diceHistoryForPlayer.Count > 0 && playerID == 0) 
                    {
                        AnalyticsState.getInstance()._lastAction = AnalyticsConstant.UserActions.COULDNT_MOVE;
                    }

                    _GameState.ClearDiceHistoryForPlayer(playerID);

                    var nextPlayerID = GetNextPlayerID(playerID);
                    _GameState.SetCurrentTurnPlayerID(nextPlayerID);
                    _GameState.SetCurrentTurnPhase(ShortLudoTurnPhase.DICE_ROLL);
                    ResetStartTime();
                    OnCompleteMoveSwitch(nextPlayerID);
                }
            }
        })
        .Subscribe();
    }
}
