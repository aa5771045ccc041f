/*
 * Runs a Short Ludo game in which all four players share one device, with every seat a local
 * human. Creation, turns, dice rolls, moves and bot move picks are handed to
 * ShortLudoOfflineGameServiceUtils, along with the injected game state, the delegate and this
 * class's fixed timing options. The class keeps one timer, the dice-roll start time; callbacks
 * from the utility reset it, and GetCurrentMoves turns it into seconds left. SetDelegate must be
 * called before any game method, since each of them passes _Delegate on. A game can also be
 * rebuilt from a saved JSON state file.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class ShortLudoHotseatGameService : IShortLudoGameService
{
    [Inject]
    private ShortLudoGameState _GameState;

    private DateTime _DiceRollStartTime;
    private IShortLudoGameServiceDelegate _Delegate;
    private void ResetRollStartTime()
    {
        _DiceRollStartTime = DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }
    #region Options Settings
    private bool _EnableInteraction = true;
    private float _TotalTime = 20f;
    private float _ManualDelay;
    private float _BotDelay = 2f;
    private bool _EnableAutoTimeoutMove = false;
    //Set show timer on/off
    private bool _ShowTimer = false;
    #endregion

    public void SetDelegate(IShortLudoGameServiceDelegate d)
    {
        _Delegate = d;
    }

    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode = "", bool fromFile = false)
    {
        ShortLudoOfflineGameServiceUtils.CreateGameUtil(GetPlayerProfiles(), pst, _GameState, _Delegate, onCreate, fromFile);
    }

    /// <summary>
    /// Order matters: the players are created first, then the saved dice and peg data are loaded
    /// into them, then the delegate restores the visible game. onCreate is passed to CreateGame and
    /// is also invoked here with success at the end.
    /// </summary>
    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
        CreateGame(pst, onCreate, string.Empty, true);
        _GameState.LoadPlayerState(filePath);
        var stateMap = ShortLudoGameState.LoadStateFromFile(filePath);
        AnalyticsState.getInstance()._gameID = stateMap["GameID"].ToString() ;
        _Delegate.RestoreGame(pst, stateMap, GetPlayerProfiles());
        foreach (var stateProp in stateMap)
        {
            if (stateProp.Key != "CurrentTurnPlayer" && stateProp.Key != "CurrentTurnPhase" && stateProp.Key != "GameID")
            {
                var playerID = Convert.ToInt32(stateProp.Key.Split('_')[1]);
                var property = stateProp.Key.Split('_')[2];
                if (property == "hasCutPeg")
                {
                }
            }
        }
        onCreate.Invoke(true, string.Empty);
    }

    public void BeginGame(Action onBegin)
    {
        // ResetRollStartTime is passed as the callback the utility uses to restart the turn timer.
        ShortLudoOfflineGameServiceUtils.BeginGameUtil(_GameState, _Delegate, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay,
            _EnableAutoTimeoutMove, _ShowTimer, onBegin, () =>
             {
                 ResetRollStartTime();
             });
    }

    /// <summary>
    /// The turn player and phase are read now but applied on the next frame through UniRx. The
    /// observable does nothing until Subscribe is called. The phase is saved as an int and cast
    /// back to the enum, and 0 is passed as the previous player.
    /// </summary>
    public void RestoreLoadedGame(string restoreFilePath)
    {
        var stateMap = ShortLudoGameState.LoadStateFromFile(restoreFilePath);
        var currentTurnPlayer = Convert.ToInt32(stateMap["CurrentTurnPlayer"]);
        var currentTurnPhase = Convert.ToInt32(stateMap["CurrentTurnPhase"]);
        Observable.Do(Observable.NextFrame(), _ =>
        {
            _GameState.SetCurrentTurnPlayerID(currentTurnPlayer);
            _GameState.SetCurrentTurnPhase((ShortLudoTurnPhase)currentTurnPhase);
            _Delegate.SwitchPlayerTurn(currentTurnPlayer, 0, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay,
                _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            Debug.Log(_GameState.GetPlayerState());
        }).Subscribe();
    }

    public void RequestDiceRoll(int playerID)
    {
        ShortLudoOfflineGameServiceUtils.RequestDiceRollUtil(playerID, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay,
            _EnableAutoTimeoutMove, _ShowTimer, _TotalTime, _GameState, _Delegate);
    }

    public void GetCurrentMoves(int playerID)
    {
        ShortLudoOfflineGameServiceUtils.GetCurrentMovesUtil(playerID, _TotalTime, _ManualDelay, _BotDelay,
            _DiceRollStartTime, _EnableInteraction, _EnableAutoTimeoutMove, _GameState, _Delegate,
            () => { ResetRollStartTime(); }, (enableBotMove, moves, cantEnterHomeStretch) =>
        {
            // Seconds left in the turn: e.g. a 20 second total with 7.5 seconds elapsed since the
            // last reset gives 12.5. The value goes negative once the time is overrun.
            var timeLeft = (float)(_TotalTime - (DateTime.Now - _DiceRollStartTime).TotalSeconds);
            Debug.Log("time left    " + timeLeft);
            _Delegate.SetCurrentMoves(playerID, moves,
                ShortLudoOfflineGameServiceUtils.IsSameOffsetForUnlockedPegs(playerID, _GameState),
                ShortLudoOfflineGameServiceUtils.AllPegsLocked(playerID, _GameState),
                timeLeft, _EnableAutoTimeoutMove, cantEnterHomeStretch);
        }, nextPlayerID =>
        {
            // After the turn passes to the next player, the game state is saved through
            // SavingGameState.
            _Delegate.SwitchPlayerTurn(nextPlayerID, playerID, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay,
                _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            ShortLudoOfflineGameServiceUtils.SavingGameState();
        });
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        ShortLudoOfflineGameServiceUtils.ApplyMoveUtil(playerID, pegNumber, move, _EnableInteraction, _TotalTime, _ManualDelay, _BotDelay, 
            _EnableAutoTimeoutMove, _ShowTimer, _GameState, _Delegate, () => { ResetRollStartTime(); });
    }

    /// <summary>
    /// Builds four profiles, Player 1 to Player 4, all local humans with no image and no dice
    /// history.
    /// </summary>
    private EE.PlayerProfile[] GetPlayerProfiles()
    {
        var images = new Texture2D[] { null, null, null, null };

        EE.PlayerProfile[] playerProfiles = new EE.PlayerProfile[4];
        for (var i = 0; i < playerProfiles.Length; ++i)
        {
            playerProfiles[i].name = "Player " + (i+1);
            playerProfiles[i].profileImage = images[i];
            playerProfiles[i].countryCode = "IND";
            playerProfiles[i].isComputerPlayer = false;
            playerProfiles[i].isLocalPlayer = true;
            playerProfiles[i].isNetworkedPlayer = false;
            playerProfiles[i].lastDiceRoll = 0;
            playerProfiles[i].lastTurnDiceRolls = null;
        }
        return playerProfiles;
    }

    public void StartPrivateGame()
    {
    }

    public void ReplacePlayer()
    {
        // Hot seat mode only logs an error here; no player is replaced.
        TeldaLio.MiviVo.Error("Invalid request to invoke replace player in hot seat mode");
        LudoLogger.ImplementationMissingException("ShortLudoHotseatGameService",
            "ReplacePlayerReplacePlayer");
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        ShortLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves, _GameState, _Delegate);
    }
    
    public void SendEmoji(int playerID, EmojiState emoji)
    {
    }
    
    public void SendAudioStatus(int playerID, CallStatus status)
    {
        
    }

    public void CloseConnection()
    {
        
    }
}
