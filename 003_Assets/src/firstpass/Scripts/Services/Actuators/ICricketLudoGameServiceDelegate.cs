/*
 * Declares the callbacks the cricket Ludo service makes into its delegate as a game runs: start or
 * restore, turn switches, dice and free-hit results, the current move list, peg moves and unlocks,
 * a win or a tie, emojis, audio status and audio chat start. The turn steps carry the resulting
 * state, such as dice history, score, wickets and winners so far, alongside the turn timing
 * values.
 */
using System;
using System.Collections.Generic;
using EE;
using UnityEngine;
using UniRx;

public interface ICricketLudoGameServiceDelegate {
    void StartGame (int ballsForMatch, PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, int[] runOutOffsets = null, int[] freeHitOffsets = null, bool isResumeGame = false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null);
    void RestoreGame (PlayerSetupType pst, Dictionary<string, object> gameState, PlayerProfile[] playerProfiles, int noOfBalls, int[] runOutOffsets, int[] freeHitOffsets);

    /// <summary>
    /// enableInteraction, totalTime, manualDelay, botDelay, enableAutoTimeoutMove, showTimer and
    /// totalTimeConst close StartFirstPlayerTurn, SwitchPlayerTurn, RollDiceForResult,
    /// RollFreeHitResult, MovePeg and UnlockPeg in this exact order. They are positional floats and
    /// bools, so when changing one signature, keep the order the same in all six.
    /// </summary>
    void StartFirstPlayerTurn (int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void SwitchPlayerTurn (int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void RollDiceForResult (int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void RollFreeHitResult (int playerID, int result, bool rollDiceAgain, int score, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    /// <summary>
    /// Moves arrive as tuples of an int and a list of ints, the same shape that GetBotSelectedMove
    /// and ApplyBotMove use, with timeLeft given as a float.
    /// </summary>
    void SetCurrentMoves (int playerID, List<Tuple<int, List<int>>> pegMoves, 
    bool sameOffsetForPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMove);

    void GameWon (int playerID, Dictionary<int, Tuple<int, int>> scoreMap);

    /// <summary>
    /// Unlike GameWon, a tie also names a player whose turn is to end, and it reports each player's
    /// score and wickets as a pair of ints.
    /// </summary>
    void GameTie (int playerIDToEndTurn, List<int> winnerPlayerIDs, List<int> loserPlayerIDs, bool TieViaAllOut, Dictionary<int, Tuple<int, int>> player_score_wicket);

    void UpdateBallsLeft (int balls);

    void RestoreControl (string restoreFilePath);

    /// <summary>
    /// MovePeg bundles the whole move outcome in one call. It carries cut pegs as int pairs,
    /// updated wicket and score lists for the cut players, the roll-again, free-hit and run-out
    /// flags, winners, score history and wickets, and then the shared timing group.
    /// </summary>
    void MovePeg (int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs,
    List<Tuple<int, List<int>>> cutPegUpdatedWicketScore, bool rollDiceAgain, bool rollFreeHit, bool isRunout, List<int> winnersSoFar, int score, List<int> scoreHistory, int wicketsFallen, bool wonAlready,

    bool enteredsafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void UnlockPeg (int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix,
    int score, List<int> winnersSofar, List<int> scoreHistory, int wicketsFallen, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void ApplyBotMove (int playerId, Tuple<int, List<int>> pegMoves);
    /// <summary>
    /// The other-player dice variant adds isBot and stops at enableAutoTimeoutMove, with no
    /// showTimer or totalTimeConst.
    /// </summary>
    void RollOtherDiceForresult (int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove);

    /// <summary>
    /// The other-player free-hit variant carries only the result and the scoring state, with no
    /// timing arguments.
    /// </summary>
    void RollOtherFreeHitForresult (int playerID, int result, int totalScore, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen);

    void ShowEmoji (int playerID, EmojiState emoji);
    void UpdateAudioStatus (int playerID, CallStatus status);
    void RestoreGameState (Dictionary<string, object> gameState, PlayerIDMapping _PlayerIdMapping);
    void StartAudioChat (List<string> AllMMID,PlayerIDMapping playerIDMapping,Dictionary<int,int> PlayerStatusMap, bool isAnyRealPlayerExceptMe);
    void StartAudioChatForRematch (List<string> AllMMID,PlayerIDMapping playerIDMapping,Dictionary<int,int> PlayerStatusMap, bool isAnyRealPlayerExceptMe);
    void SetPlayerProfiles (List<string> ImageUrl, List<int> ImageURlSequence, List<string> PlayersName);
}
