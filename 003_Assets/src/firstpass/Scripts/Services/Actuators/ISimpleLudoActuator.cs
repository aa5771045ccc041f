/*
 * Declares the view-side calls for the simple Ludo mode: setup, dice rolls, peg unlocks, moves and
 * cuts, peg selection, win display, timers, emojis and audio chat. It has the same members as
 * IShortLudoActuator, except that SetupGame also takes myServerPlayerId.
 */
using System;
using System.Collections.Generic;
using EE;
using UniRx;
using UnityEngine;

public interface ISimpleLudoActuator {
    /// <summary>
    /// myServerPlayerId defaults to 0, so a caller that leaves it out passes 0. The other optional
    /// arguments default to false or null.
    /// </summary>
    void SetupGame (int numberOfPlayers, PlayerProfile[] profiles, bool isHotSeatMode = false, int[] activeCorners = null, Action<int, EmojiState> onEmojiTriggered = null, Action<int, CallStatus> onAudioStatusChanged = null, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null, int myServerPlayerId = 0);

    void RequestDiceRoll (int playerID, Action onComplete);

    void RollDiceResult (int playerID, int result, Action onComplete);

    void SetDiceHistory (int playerID, List<int> history);

    void StartPlayerTurn (int playerID);

    void EndPlayerTurn (int playerID);

    void UnlockPeg (int playerID, int pegNumber, Action onComplete);

    void MovePeg (int playerID, int pegNumber, int forwardSteps, bool enteredHomeOffset, bool enteredSafeCell, bool leftSafeCell, Action onComplete);

    void CutPeg (int playerID, int pegNumber, int otherPlayerID, int otherPlayerPeg, Action onComplete);

    /// <summary>
    /// The selection comes back as two ints through onComplete; ResetTokenSelectionCallback takes
    /// the same playerID, pegNumbers and moves.
    /// </summary>
    void RequestPegSelection (int playerID, List<int> pegNumbers, List<List<int>> moves, bool sameOffsetForPegs, bool allPegsLocked, Action<int, int> onComplete);

    void ShowGameWon (int playerID);

    /// <summary>
    /// The two Immediately setters take no callback, unlike UnlockPeg and MovePeg.
    /// </summary>
    void setPegOffsetImmediately (int playerId, int pegNumber, int offset);

    void setHasCutPegImmediately(int playerId, int value);

    void ResetTokenSelectionCallback (int playerID, List<int> pegNumbers, List<List<int>> moves);

    void ShowTimer (int playerNumber, int totalSeconds, int secondsLeft);

    void DisposeTimer (int playerId);

    void ShowEmoji (int playerID, EmojiState emoji);

    void UpdateAudioState (int playerId, CallStatus status);
    void DestroyActivePlayerVFX ();
    void SetAutoPlayActive (int playerId);
    void SetDiceIntractable ();
    void DisplayTimer ();
    void StartAudioChat (List<string> AllMMID,PlayerIDMapping playerIDMapping,Dictionary<int,int> PlayerStatus , bool isAnyRealPlayerExceptMe);
    void StartAudioChatForRematch (List<string> AllMMID,PlayerIDMapping playerIDMapping,Dictionary<int,int> PlayerStatusMap , bool isAnyRealPlayerExceptMe);
    void SetImageURL (List<string> url, List<int> ImageURlSequence, List<string> PlayersName);
}
