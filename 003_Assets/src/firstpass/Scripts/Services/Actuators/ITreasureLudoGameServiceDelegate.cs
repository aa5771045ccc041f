using System;
using System.Collections.Generic;
using EE;
using UnityEngine;
using UniRx;

public interface ITreasureLudoGameServiceDelegate {
    void StartGame (PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, int[] gemPositions = null, int[] chestPositions = null, bool isResumeGame = false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null);
    void RestoreGame (PlayerSetupType pst, Dictionary<string, object> gameState, PlayerProfile[] playerProfiles, int[] gemPositions = null, int[] chestPositions = null);

    void StartFirstPlayerTurn (int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void SwitchPlayerTurn (int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void RollDiceForResult (int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void RollPickChestResult (int playerID, int result, bool rollDiceAgain, int totalScore, List<int> winnersSoFar, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void SetCurrentMoves (int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMoves);

    void GameWon (int playerID, Dictionary<int, int> playerGemMap);

    void RestoreControl (string restoreFilePath);

    void MovePeg (int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, bool rollDiceAgain, bool isGemPosition, bool leftGemPosition, bool isChestPosition, int gems, List<int> winnersSoFar, bool enteredHomeOffset,
    bool enteredSafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void UnlockPeg (int playerID, int pegNumber, List<int> diceHistory, bool unLockWithSix, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst);

    void ApplyBotMove (int playerId, Tuple<int, List<int>> moves);
    void RollOtherDiceForresult (int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove);

    void RollOtherPickChestForresult (int playerID, int result, int totalScore, List<int> winnersSoFar);

    void ShowEmoji (int playerID, EmojiState emoji);
    void RestoreGameState (Dictionary<string, object> gameState);
    void StartAudioChat (List<string> AllMMID, PlayerIDMapping playerIDMapping);
    void SetPlayerProfiles (List<string> url, List<int> ImageURlSequence, List<string> PlayersName);
}
