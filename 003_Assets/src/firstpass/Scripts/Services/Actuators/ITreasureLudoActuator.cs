/*
 * Declares the view-side calls for the treasure Ludo mode: setup with gem and chest positions,
 * dice and pick-chest rolls, gem counts, peg moves and cuts, peg selection, win display with each
 * player's gems, timers, emojis and audio chat.
 */
using System;
using System.Collections.Generic;
using EE;
using UniRx;
using UnityEngine;

public interface ITreasureLudoActuator {
    /// <summary>
    /// Only numberOfPlayers and profiles are required, and gemPositions, chestPositions and the
    /// image and name lists default to null. This setup takes no audio status callback.
    /// </summary>
    void SetupGame (int numberOfPlayers, PlayerProfile[] profiles, bool isHotSeatMode = false, int[] activeCorners = null, int[] gemPositions = null, int[] chestPositions = null, Action<int, EmojiState> onEmojiTriggered = null, bool isResumeGame = false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null);

    void RequestDiceRoll (int playerID, Action onComplete);

    /// <summary>
    /// The pick-chest pair mirrors the dice pair: a request with a plain completion, then a result
    /// carrying its int value.
    /// </summary>
    void RequestPickChest (int playerID, Action onComplete);

    void RollDiceResult (int playerID, int result, Action onComplete);

    void RollPickChestResult (int PlayerID, int result, Action onComplete);

    void SetDiceHistory (int playerID, List<int> history);

    void StartPlayerTurn (int playerID);

    /// <summary>
    /// Takes the gem count with the winners so far, while SetPlayerGemsImmediately sets the count
    /// without that list.
    /// </summary>
    void UpdateGems (int playerID, int gems, List<int> winnersSoFar);

    void EndPlayerTurn (int playerID);

    void UnlockPeg (int playerID, int pegNumber, Action onComplete);

    /// <summary>
    /// Three gem and chest flags come before the home-offset and safe-cell flags, so the order of
    /// these bools matters to every caller.
    /// </summary>
    void MovePeg (int playerID, int pegNumber, int forwardSteps, bool isGemPosition, bool isChestPosition, bool leftGemPosition, bool enteredHomeOffset, bool enteredSafeCell, bool leftSafeCell, Action onComplete);

    void CutPeg (int playerID, int pegNumber, int otherPlayerID, int otherPlayerPeg, Action onComplete);

    void RequestPegSelection (int playerID, List<int> pegNumbers, List<List<int>> moves, bool sameOffsetForPegs, bool allPegsLocked, Action<int, int> onComplete);

    /// <summary>
    /// Each playerGemMap entry pairs an int key with one int, unlike the score and wickets pair
    /// used by the cricket mode.
    /// </summary>
    void ShowGameWon (int playerID, Dictionary<int, int> playerGemMap);

    void setPegOffsetImmediately (int playerId, int pegNumber, int offset);

    void SetPlayerGemsImmediately(int playerId, int gems);

    void ResetTokenSelectionCallback (int playerID, List<int> pegNumbers, List<List<int>> moves);

    void ShowTimer (int playerNumber, int totalSeconds, int secondsLeft);

    void DisposeTimer (int playerId);

    void ShowEmoji (int playerID, EmojiState emoji);

    void DestroyActivePlayerVFX ();
    void SetAutoPlayActive (int playerId);
    void SetDiceIntractable ();

    void DisplayTimer ();
    /// <summary>
    /// Takes only the ID list and the mapping, with no status map or real-player flag, and this
    /// interface has no rematch variant or UpdateAudioState.
    /// </summary>
    void StartAudioChat (List<string> AllMMID,PlayerIDMapping playerIDMapping);
    void SetImageURL (List<string> url, List<int> ImageURlSequence, List<string> PlayersName);
}
