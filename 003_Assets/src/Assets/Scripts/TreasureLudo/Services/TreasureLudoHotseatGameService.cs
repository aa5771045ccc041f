/*
 * Runs a pass-and-play game in which all four seats are local human players on one device. Each
 * game action is forwarded to TreasureLudoOfflineGameServiceUtils along with the shared
 * TreasureLudoGameState and this service's fixed timing and interaction settings. Those utilities
 * report back through the delegate set by SetDelegate, which must be assigned before a game is
 * created or restored. _DiceRollStartTime is restarted through callbacks passed to the utilities
 * and read in GetCurrentMoves to compute the remaining turn time. A saved game is rebuilt in two
 * steps: CreateGameFromFile restores the board, then RestoreLoadedGame resumes the saved turn.
 */
using System;
using System.Collections.Generic;
using EE;
using UniRx;
using UnityEngine;
using Zenject;

public class TreasureLudoHotseatGameService : ITreasureLudoGameService
{
    [Inject]
    TreasureLudoGameState _GameState;

    ITreasureLudoGameServiceDelegate _Delegate;

    /// <summary>
    /// Local wall-clock time at which the current turn timer was last restarted.
    /// </summary>
    DateTime _DiceRollStartTime;

    float _ManualDelay = 0f;
    bool _EnableAutoTimeoutMove;
    bool _ShowTimer;
    bool _EnableInteraction = true;
    /// <summary>
    /// Turn length in seconds; GetCurrentMoves subtracts the elapsed seconds from it.
    /// </summary>
    float _TotalTime = 20f;
    float _BotDelay = 2f;

    /// <summary>
    /// These fields refer to the same arrays held by the utilities class; they are not separate
    /// copies.
    /// </summary>
    int[] _GemPositions = TreasureLudoOfflineGameServiceUtils.GemPositions;
    int[] _ChestPositions = TreasureLudoOfflineGameServiceUtils.ChestPositions;

    private void ResetRollStartTime()
    {
        _DiceRollStartTime = DateTime.Now; Debug.Log("*TIMER RESET*");
    }

    public void SetDelegate(ITreasureLudoGameServiceDelegate d)
    {
        _Delegate = d;
    }

    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode = "", bool fromFile = false)
    {
        TreasureLudoOfflineGameServiceUtils.CreateGameUtil(GetPlayerProfiles(), _GemPositions, _ChestPositions, pst, _GameState, _Delegate, onCreate, fromFile);
    }

    /// <summary>
    /// The order matters. CreateGame with fromFile true registers the players that LoadPlayerState
    /// then writes into. The file is then read a second time to restore the analytics game ID and
    /// to hand the raw data to the delegate. A missing GameID key throws KeyNotFoundException.
    /// </summary>
    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
        CreateGame(pst, onCreate, string.Empty, true);
        _GameState.LoadPlayerState(filePath);

        var stateData = TreasureLudoGameState.LoadStateFromFile(filePath);
        AnalyticsState.getInstance()._gameID = stateData["GameID"].ToString();

        _Delegate.RestoreGame(pst, stateData, GetPlayerProfiles(), _GemPositions, _ChestPositions);

        onCreate(true, string.Empty);
    }

    public void BeginGame(Action onBegin)
    {
        TreasureLudoOfflineGameServiceUtils.BeginGameUtil(_GameState, _Delegate, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, onBegin, () =>
        {
            ResetRollStartTime();
        });
    }

    /// <summary>
    /// Reads the saved turn player and phase now but applies them one frame later through UniRx's
    /// NextFrame. Setting them also refreshes the game state's save snapshot. The turn switch
    /// passes 0 as the previous player.
    /// </summary>
    public void RestoreLoadedGame(string restoreFilePath)
    {
        var stateData = TreasureLudoGameState.LoadStateFromFile(restoreFilePath);
        int currentTurnPlayer = Convert.ToInt32(stateData["CurrentTurnPlayer"]);
        int currentTurnPhase = Convert.ToInt32(stateData["CurrentTurnPhase"]);

        Observable.NextFrame().Do(_ =>
        {
            _GameState.SetCurrentTurnPlayerID(currentTurnPlayer);
            _GameState.SetCurrentTurnPhase((TreasureLudoTurnPhase)currentTurnPhase);

            _Delegate.SwitchPlayerTurn(currentTurnPlayer, 0, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            Debug.Log(_GameState.GetPlayerState());
        }).Subscribe();
    }

    //API calls
    public void RequestDiceRoll(int playerID)
    {
        TreasureLudoOfflineGameServiceUtils.RequestDiceRollUtil(playerID, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _GameState, _Delegate);
    }

    public void RequestPickChest(int playerID, bool rollDiceAgain, int result)
    {
        TreasureLudoOfflineGameServiceUtils.RequestPickChestUtil(playerID, rollDiceAgain, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _GameState, _Delegate, result);
    }

    public void GetCurrentMoves(int playerID)
    {
        TreasureLudoOfflineGameServiceUtils.GetCurrentMovesUtil(playerID, _TotalTime, _ManualDelay, _BotDelay, _DiceRollStartTime, _EnableInteraction, _EnableAutoTimeoutMove, _GameState, _Delegate, () =>
        {
            ResetRollStartTime();
        }, (enableBotMove, moves) =>
        {
            // For example, a _TotalTime of 20 with 7.5 seconds since the last reset leaves 12.5.
            // The value goes negative once the turn time has passed.
            float timeLeft = _TotalTime - (float)(DateTime.Now - _DiceRollStartTime).TotalSeconds;
            Debug.Log("time left    " + timeLeft);
            _Delegate.SetCurrentMoves(playerID, moves, TreasureLudoOfflineGameServiceUtils.IsSameOffsetForUnlockedPegs(playerID, _GameState), TreasureLudoOfflineGameServiceUtils.AllPegsLocked(playerID, _GameState), timeLeft, _EnableAutoTimeoutMove);
        }, nextPlayerID =>
        {
            _Delegate.SwitchPlayerTurn(nextPlayerID, playerID, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            TreasureLudoOfflineGameServiceUtils.SavingGameState();
        });
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        TreasureLudoOfflineGameServiceUtils.ApplyMoveUtil(playerID, pegNumber, move, _GemPositions, _ChestPositions, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _GameState, _Delegate, () =>
        {
            ResetRollStartTime();
        });
    }

    /// <summary>
    /// Builds four identical local human profiles named Player1 to Player4. Each image comes from a
    /// new Texture2D array and is therefore null.
    /// </summary>
    private PlayerProfile[] GetPlayerProfiles()
    {
        var images = new Texture2D[4];
        var profiles = new PlayerProfile[4];

        for (var i = 0; i < profiles.Length; i++)
        {
            profiles[i].name = "Player" + (i + 1).ToString();
            profiles[i].profileImage = images[i];
            profiles[i].countryCode = "IND";
            profiles[i].isComputerPlayer = false;
            profiles[i].isLocalPlayer = true;
            profiles[i].isNetworkedPlayer = false;
            profiles[i].lastDiceRoll = 0;
            profiles[i].lastTurnDiceRolls = null;
        }

        return profiles;
    }

    /// <summary>
    /// This method and the emoji, connection and player-replacement methods below have empty bodies
    /// in this service.
    /// </summary>
    public void StartPrivateGame()
    {
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        TreasureLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves, _ChestPositions, _GemPositions, _GameState, _Delegate);
    }


    public void SendEmoji(int playerID, EmojiState emoji)
    {
    }

    public void CloseConnection()
    {
    }

    public void ReplacePlayer()
    {
    }
}
