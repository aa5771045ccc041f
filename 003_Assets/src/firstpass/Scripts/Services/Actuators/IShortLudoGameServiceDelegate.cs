/*
 * Declares the callbacks the short Ludo service makes into its delegate: game start or restore,
 * turn switches, dice results, the current move list, peg moves and unlocks, a win, bot moves,
 * emojis, audio status and audio chat start.
 */
using System;
using System.Collections.Generic;
using EE;
using UnityEngine;
using UniRx;

public interface IShortLudoGameServiceDelegate {
    void StartGame (PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null);
    void RestoreGame (PlayerSetupType pst, Dictionary<string, object> gameState, PlayerProfile[] playerProfiles);

    void StartFirstPlayerTurn (int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void SwitchPlayerTurn (int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void RollDiceForResult (int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    /// <summary>
    /// Adds cantEnterHomeStretch to the arguments the cricket version takes; moves come as tuples
    /// of an int and a list of ints, matching ApplyBotMove.
    /// </summary>
    void SetCurrentMoves (int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMove, bool cantEnterHomeStretch);

    void GameWon (int playerID);

    /// <summary>
    /// MovePeg reports the dice history, cut pegs as int pairs, and the roll-again, home-offset and
    /// safe-cell flags. The timing group that ends StartFirstPlayerTurn, SwitchPlayerTurn,
    /// RollDiceForResult and UnlockPeg follows, so keep those trailing arguments in the same order
    /// everywhere.
    /// </summary>
    void MovePeg (int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, bool rollDiceAgain, bool enteredHomeOffset, bool enteredsafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void UnlockPeg (int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void ApplyBotMove (int playerId, Tuple<int, List<int>> pegMoves);
    /// <summary>
    /// This variant adds isBot and stops at enableAutoTimeoutMove, with no showTimer or
    /// totalTimeConst.
    /// </summary>
    void RollOtherDiceForresult (int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove);

    void ShowEmoji (int playerID, EmojiState emoji);

    void UpdateAudioStatus (int playerID, CallStatus status);

    void RestoreControl (string restoreFilePath);

    void RestoreGameState (Dictionary<string, object> gameState, PlayerIDMapping _PlayerIDMapping);
    void StartAudioChat (List<string> AllMMID,PlayerIDMapping playerIDMapping,Dictionary<int,int> PlayerStatus, bool isAnyRealPlayerExceptMe);
    void StartAudioChatForRematch (List<string> AllMMID,PlayerIDMapping playerIDMapping,Dictionary<int,int> PlayerStatusMap , bool isAnyRealPlayerExceptMe);
    void SetPlayerProfiles (List<string> ImageUrl, List<int> ImageURlSequence, List<string> PlayersName);
}
