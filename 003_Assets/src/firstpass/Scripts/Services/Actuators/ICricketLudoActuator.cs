/*
 * Declares the view-side calls for the cricket Ludo mode: board setup, dice and free-hit rolls,
 * peg unlocks, moves and cuts, score, ball and timer display, ties, emojis and audio chat. Many
 * steps take an Action or Action<int> so the caller hears when the step is done, while the two
 * Immediately setters take no callback.
 */
using System;
using System.Collections.Generic;
using EE;
using UniRx;
using UnityEngine;

public interface ICricketLudoActuator {
    /// <summary>
    /// Only ballsForMatch, numberOfPlayers and profiles are required, and every other argument
    /// defaults to null or false, so a null array, list or callback is an expected input. The two
    /// callbacks carry an int with an EmojiState or a CallStatus, the same pairs that ShowEmoji and
    /// UpdateAudioState accept.
    /// </summary>
    void SetupGame(int ballsForMatch, int numberOfPlayers, PlayerProfile[] profiles, bool isHotSeatMode = false, int[] activeCorners = null, int[] runOutOffsets = null, int[] freeHitOffsets = null, Action<int, EmojiState> onEmojiTriggered = null, bool isResumeGame = false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null, Action<int, CallStatus> onAudioStatusChanged = null);

    void RequestDiceRoll (int playerID, Action onComplete);

    /// <summary>
    /// Unlike RequestDiceRoll, this completion callback hands an int back to the caller.
    /// </summary>
    void RequestFreeHit (int playerID, Action<int> onComplete);

    void RollDiceResult (int playerID, int result, Action onComplete);

    void RollFreeHitResult (int PlayerID, int result, Action onComplete);

    void UpdateScore (int playerID, int score, int wickets, List<int> winnersSoFar, List<int> scoreHistory = null, bool isFreeHit = false);

    void UpdateBallsLeft (int ballsLeft);

    void SetDiceHistory (int playerID, List<int> history);

    void StartPlayerTurn (int playerID, Action onOpeningBatsmanCompleted);

    void EndPlayerTurn (int playerID);

    void UnlockPeg (int playerID, int pegNumber, Action onComplete);

    /// <summary>
    /// Besides the step count, four flags tell the view whether the move is a run-out or a free hit
    /// and whether it enters or leaves a safe cell.
    /// </summary>
    void MovePeg (int playerID, int pegNumber, int forwardSteps, bool isRunout, bool isFreeHit, bool enteredSafeCell, bool leftSafeCell, Action onComplete);

    void CutPeg (int playerID, int pegNumber, int otherPlayerID, int otherPlayerPeg, Action onComplete);

    /// <summary>
    /// The selection comes back as two ints in a single onComplete call;
    /// ResetTokenSelectionCallback takes the same playerID, pegNumbers and moves trio.
    /// </summary>
    void RequestPegSelection (int playerID, List<int> pegNumbers, List<List<int>> moves, bool sameOffsetForPegs, bool allPegsLocked, Action<int, int> onComplete);

    /// <summary>
    /// Each scoreMap value is a pair of ints, the same shape as the score and wickets pair passed
    /// to SetPlayerScoreImmediately.
    /// </summary>
    void ShowGameWon (int playerID, Dictionary<int, Tuple<int, int>> scoreMap);

    void setPegOffsetImmediately (int playerId, int pegNumber, int offset);

    void SetPlayerScoreImmediately(int playerId, int score, int wickets);

    void ResetTokenSelectionCallback (int playerID, List<int> pegNumbers, List<List<int>> moves);

    void ShowTimer (int playerNumber, int totalSeconds, int secondsLeft);

    void DisposeTimer (int playerId);

    /// <summary>
    /// Winners and losers arrive as separate lists of player IDs, and TieViaAllOut marks which kind
    /// of tie this is.
    /// </summary>
    void GameTie (List<int> winnerPlayerIDs, List<int> loserPlayerIDs, bool TieViaAllOut, Action onGameTieVFXCompleted);

    void ShowEmoji (int playerID, EmojiState emoji);
    void UpdateAudioState (int playerId, CallStatus status);
    void DestroyActivePlayerVFX ();
    void SetAutoPlayActive (int playerId);
    void SetDiceIntractable ();
    void DisplayTimer ();
    /// <summary>
    /// StartAudioChat and StartAudioChatForRematch share one signature; PlayerStatusMap maps int to
    /// int, the same type the BeginCall methods of IAudioChatHandler take.
    /// </summary>
    void StartAudioChat (List<string> AllMMID,PlayerIDMapping playerIDMapping,Dictionary<int,int> PlayerStatusMap , bool isAnyRealPlayerExceptMe);
    void StartAudioChatForRematch (List<string> AllMMID,PlayerIDMapping playerIDMapping,Dictionary<int,int> PlayerStatusMap , bool isAnyRealPlayerExceptMe);
    void SetImageURL (List<string> url, List<int> ImageURlSequence, List<string> PlayersName);
}
