/*
 * Runs an offline Treasure Ludo match of the local player against computer players, leaving almost
 * every rule to TreasureLudoOfflineGameServiceUtils with the injected game state and the delegate.
 * Player 0 is the only interactive seat, and every other seat is a computer. Timer settings live
 * in fields passed into each utility call, and the turn timer start is reset through callbacks the
 * utilities receive. Games can also be restored from a saved state file, with the saved turn
 * applied one frame later.
 */
using System;
using System.Collections.Generic;
using EE;
using UniRx;
using UnityEngine;
using Zenject;

public class TreasureLudoVsComputerGameService : ITreasureLudoGameService {

    /// <summary>
    /// Field-injected game state that every utility call reads and updates.
    /// </summary>
    [Inject]
    private TreasureLudoGameState _GameState;

    private ITreasureLudoGameServiceDelegate _Delegate;
    private DateTime _DiceRollStartTime;
    
    /// <summary>
    /// Turn time settings passed to the delegate and utilities. _ManualDelay,
    /// _EnableAutoTimeoutMove and _ShowTimer are never assigned here, so they stay 0 and false.
    /// </summary>
    private float _TotalTime = 20;
    private float _ManualDelay;
    private float _BotDelay = 1;
    private bool _EnableAutoTimeoutMove;
    private bool _ShowTimer;

    /// <summary>
    /// Fixed gem and chest layouts from the offline utilities, used for both new and restored
    /// games.
    /// </summary>
    private int[] _GemPositions = TreasureLudoOfflineGameServiceUtils.GemPositions;

    private int[] _ChestPositions = TreasureLudoOfflineGameServiceUtils.ChestPositions;

    private void ResetRollStartTime()
    {
        _DiceRollStartTime = DateTime.Now;
        Debug.Log("TIMER RESET");
    }

    /// <summary>
    /// Seat 0 is the local human, so only its turns are interactive; the bot plays all other seats.
    /// </summary>
    private bool EnableInteraction(int playerId) {
        return playerId == 0; //0 is local player
    }
    
    public void SetDelegate(ITreasureLudoGameServiceDelegate d) {
        _Delegate = d;
    }

    /// <summary>
    /// The player count derived from pst is passed to GetPlayerProfiles, which replaces it with 4.
    /// </summary>
    public void CreateGame(PlayerSetupType pst, Action<bool , string> onCreate ,string roomCode = "" , bool fromFile = false) {
        TreasureLudoOfflineGameServiceUtils.CreateGameUtil(GetPlayerProfiles(
            PlayerSetupTypeUtils.GetPlayerCountVsComputer(pst)),
            _GemPositions,
            _ChestPositions,
            pst,
            _GameState,
            _Delegate,
            onCreate,
            fromFile);
    }

    /// <summary>
    /// Creates the game with fromFile true, then loads the player state and the saved dictionary,
    /// publishes its GameID to analytics, and restores the board through the delegate before
    /// reporting success. The GameID key must be present, or the lookup throws.
    /// </summary>
    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate) {
        CreateGame(pst, onCreate, string.Empty, true);
        _GameState.LoadPlayerState(filePath);
        var dict = TreasureLudoGameState.LoadStateFromFile(filePath);
        AnalyticsState.getInstance()._gameID = dict["GameID"].ToString();
        _Delegate.RestoreGame(pst, dict, GetPlayerProfiles(0), _GemPositions, _ChestPositions);
        onCreate.Invoke(true , string.Empty);
    }

    public void BeginGame(Action onBegin) {
        TreasureLudoOfflineGameServiceUtils.BeginGameUtil(
            _GameState,
            _Delegate,
            EnableInteraction(0),
            _TotalTime,
            _ManualDelay,
            _BotDelay,
            _EnableAutoTimeoutMove,
            _ShowTimer,
            onBegin , () =>
            {
                ResetRollStartTime();
            });
    }

    public void StartPrivateGame() {
        throw new NotSupportedException();
    }

    public void RequestDiceRoll(int playerID) {
            TreasureLudoOfflineGameServiceUtils.RequestDiceRollUtil(
                playerID , 
                EnableInteraction(playerID),
                _TotalTime,
                _ManualDelay,
                _BotDelay,
                _EnableAutoTimeoutMove,
                _ShowTimer,
                _GameState,
                _Delegate);

    }

    public void RequestPickChest(int playerID, bool rollDiceAgain, int result)
    {
        TreasureLudoOfflineGameServiceUtils.RequestPickChestUtil(
            playerID, 
            rollDiceAgain,
            EnableInteraction(playerID),
            _TotalTime,
            _ManualDelay,
            _BotDelay,
            _EnableAutoTimeoutMove,
            _ShowTimer,
            _GameState,
            _Delegate,
            result);
    }


    /// <summary>
    /// Supplies three callbacks. One resets the turn timer. One receives the moves and either shows
    /// them to the human with the time left or lets the bot choose. One switches to the next player
    /// and saves the game state.
    /// </summary>
    public void GetCurrentMoves(int playerID) {
        TreasureLudoOfflineGameServiceUtils.GetCurrentMovesUtil(
            playerID,
            _TotalTime,
            _ManualDelay,
            _BotDelay,
            _DiceRollStartTime,
            EnableInteraction(playerID),
            _EnableAutoTimeoutMove,
            _GameState,
            _Delegate, () =>
            {
                ResetRollStartTime();
            }, (enableInteraction, moves) => {
                //enable interaction for my corners , else make the servercorners move!
            if (enableInteraction) {
                // Measured from _DiceRollStartTime as it stands when the callback runs.
                var timeLeft = TreasureLudoOfflineGameServiceUtils.GetTimeLeftForMoves(_TotalTime, _DiceRollStartTime);
                Debug.Log("time left    " + timeLeft);
                _Delegate.SetCurrentMoves(playerID, moves,
                    TreasureLudoOfflineGameServiceUtils.IsSameOffsetForUnlockedPegs(playerID, _GameState), TreasureLudoOfflineGameServiceUtils.AllPegsLocked(playerID,_GameState) ,timeLeft , _EnableAutoTimeoutMove );
            } else {
                TreasureLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves,
                    _ChestPositions, _GemPositions, _GameState,
                    _Delegate);
            }
        } , nextPlayerID =>
        {
            // nextPlayerID == 0 tells the delegate whether the new turn belongs to the local
            // player; _TotalTime fills two of the delegate's parameters.
            _Delegate.SwitchPlayerTurn(nextPlayerID, playerID , nextPlayerID == 0 , _TotalTime , _ManualDelay , _BotDelay ,_EnableAutoTimeoutMove ,_ShowTimer ,_TotalTime);
            TreasureLudoOfflineGameServiceUtils.SavingGameState();
        });    
    
    }

    public void ApplyMove(int playerID, int pegNumber, int move) {
        TreasureLudoOfflineGameServiceUtils.ApplyMoveUtil(playerID , 
            pegNumber,
            move,
            _GemPositions,
            _ChestPositions,
            EnableInteraction(playerID),
            _TotalTime,
            _ManualDelay,
            _BotDelay,
            _EnableAutoTimeoutMove,
            _ShowTimer,
            _GameState,
            _Delegate , () =>
            {
                ResetRollStartTime();
            });
    }

    /// <summary>
    /// Reads the turn player and phase from the file right away, but applies them and switches the
    /// turn on the next frame; Subscribe starts that deferred step. The previous player is passed
    /// as 0.
    /// </summary>
    public void RestoreLoadedGame(string restoreFilePath) {
        var gameState = TreasureLudoGameState.LoadStateFromFile(restoreFilePath);
        var currentTurnPlayer = Convert.ToInt32(gameState["CurrentTurnPlayer"]);
        var currentTurnPhase = Convert.ToInt32(gameState["CurrentTurnPhase"]);
        Observable.NextFrame().Do(_ => {
                _GameState.SetCurrentTurnPlayerID(currentTurnPlayer);
                _GameState.SetCurrentTurnPhase((TreasureLudoTurnPhase) currentTurnPhase);
                _Delegate.SwitchPlayerTurn(currentTurnPlayer , 0 , currentTurnPlayer == 0 , _TotalTime , _ManualDelay , _BotDelay , _EnableAutoTimeoutMove, _ShowTimer , _TotalTime); //default pass first
                Debug.Log(_GameState.GetPlayerState());
            }).Subscribe();
        
    }

    /// <summary>
    /// playerCount is overwritten with 4, so the argument has no effect and the names array covers
    /// every slot.
    /// </summary>
    public EE.PlayerProfile[] GetPlayerProfiles(int playerCount) {
        playerCount = 4;
        Texture2D[] images = new Texture2D[4];
        PlayerProfile[] playerProfiles = new PlayerProfile[playerCount];
            string[] names = new string[] {"You", "Musk" , "Kalam" ,   "Einstein"}; 
        for (int playerID = 0; playerID < playerCount; playerID++) {
            playerProfiles[playerID].name = names[playerID];
            if (playerID != 0) {
                playerProfiles[playerID].isComputerPlayer = true;
                playerProfiles[playerID].isLocalPlayer = false;
            }
            else {
                playerProfiles[playerID].isComputerPlayer = false;
                playerProfiles[playerID].isLocalPlayer = true;
            }
            // The images array is never filled, so each profileImage is null.
            playerProfiles[playerID].profileImage = images[playerID];
            playerProfiles[playerID].countryCode = "IND";
            playerProfiles[playerID].isNetworkedPlayer = false;
            playerProfiles[playerID].lastDiceRoll = 0;
            playerProfiles[playerID].lastTurnDiceRolls = null;
        }

        return playerProfiles;
    }

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves) {
        TreasureLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves, _ChestPositions, _GemPositions, _GameState, _Delegate);
    }

    public void SendEmoji(int playerID, EmojiState emoji) {
        throw new NotSupportedException();
    }

    /// <summary>
    /// There is no connection offline, so there is nothing to close.
    /// </summary>
    public void CloseConnection() {
    }

    public void ReplacePlayer() {
        throw new NotSupportedException();
    }
}
