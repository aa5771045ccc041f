/*
 * Runs a cricket Ludo match in which every seat is a local human player on one device. Public
 * methods forward to CricketLudoOfflineGameServiceUtils along with the injected
 * CricketLudoGameState, the delegate and this object's timing and interaction settings, so
 * SetDelegate must be called before any method that reaches _Delegate. The class itself keeps the
 * turn timer's start time and drives end-of-turn bookkeeping: closing the outgoing player's ball,
 * counting finished rounds as balls, saving, and either ending the match or passing the turn. A
 * saved game can be rebuilt with CreateGameFromFile and resumed with RestoreLoadedGame.
 */
using System;

using UnityEngine;

using UniRx;
using Zenject;

using BestHTTP.JSON;

using System.Collections.Generic;

public class CricketLudoHotseatGameService : ICricketLudoGameService
{
    /// <summary>
    /// Injected by Zenject; the same state object goes into every utility call.
    /// </summary>
    [Inject]
    private CricketLudoGameState _GameState;

    private ICricketLudoGameServiceDelegate _Delegate;
    /// <summary>
    /// Start of the current turn's timer, reset through ResetRollStartTime callbacks and read in
    /// GetCurrentMoves to compute the seconds left.
    /// </summary>
    private DateTime _DiceRollStartTime;
    /// <summary>
    /// These timing and display settings are not assigned anywhere in this class, so they keep
    /// their field defaults of 0 and false and are passed on unchanged.
    /// </summary>
    private float _TotalTime;
    private float _ManualDelay;
    private float _BotDelay;
    private bool _ShowTimer;
    private bool _EnableAutoTimeoutMove;
    private bool _EnableInteraction = true;

    /// <summary>
    /// Offset tables shared with the utility class for run-out, free-hit and safe-cell rules; they
    /// go into game creation, moves and bot move choice.
    /// </summary>
    private int[] _RunoutOffset = CricketLudoOfflineGameServiceUtils.RunoutOffset;
    private int[] _FreeHitOffset = CricketLudoOfflineGameServiceUtils.FreeHitOffset;
    private int[] _SafeCellOffsets = CricketLudoOfflineGameServiceUtils.SafeCellOffsets;
    /// <summary>
    /// The match length in balls, where one ball is one full round of turns, as counted in the
    /// turn-end callback of GetCurrentMoves.
    /// </summary>
    private int _NoOfBallsForMatch = 18;


    /// <summary>
    /// Passed as a callback to the utility calls for game start, tie start, moves and move listing,
    /// so the timer restarts when those flows reach the point they choose.
    /// </summary>
    void ResetRollStartTime()
    {
        _DiceRollStartTime = DateTime.Now;
        Debug.Log("*TIMER RESET*");
    }

    public void SetDelegate(ICricketLudoGameServiceDelegate d)
    {
        _Delegate = d;
    }

    /// <summary>
    /// The file is read now, and a missing "CurrentTurnPlayer" or "CurrentTurnPhase" key throws
    /// KeyNotFoundException here. The turn switch runs on the next frame through UniRx, and
    /// Subscribe is what starts it. Setting the player and phase also rebuilds the saved snapshot,
    /// and the previous-player argument is passed as 0.
    /// </summary>
    public void RestoreLoadedGame(string restoreFilePath)
    {
        Dictionary<string, object> loadDict = CricketLudoGameState.LoadStateFromFile(restoreFilePath);
        int currentTurnPlayer = Convert.ToInt32(loadDict["CurrentTurnPlayer"]);
        int currentTurnPhase = Convert.ToInt32(loadDict["CurrentTurnPhase"]);

        Observable
              .NextFrame()
              .Do(
                  (_) =>
                  {
                      _GameState.SetCurrentTurnPlayerID(currentTurnPlayer);
                      _GameState.SetCurrentTurnPhase((CricketLudoTurnPhase)currentTurnPhase);

                      _Delegate.SwitchPlayerTurn(currentTurnPlayer,
                                                 0,
                                                 _EnableInteraction,
                                                 _TotalTime,
                                                 _ManualDelay,
                                                 _BotDelay,
                                                  _EnableAutoTimeoutMove,
                                                  _ShowTimer,
                                                  _TotalTime);
                      Debug.Log(_GameState.GetPlayerState());
                  }
                )
              .Subscribe();
    }

    /// <summary>
    /// Order matters: CreateGame builds the match with fromFile set, then LoadPlayerState writes
    /// saved dice and pegs into player entries that must exist by then. The file is read again for
    /// the match-wide keys. The saved balls-left value becomes the new total, so GetBallsLeft
    /// matches the save as long as no rounds have yet been counted on this state; for example, a
    /// saved 7 with none faced gives 7 left.
    /// </summary>
    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
        CreateGame(pst, onCreate, string.Empty, true);
        _GameState.LoadPlayerState(filePath);
        Dictionary<string, object> loadDict = CricketLudoGameState.LoadStateFromFile(filePath);
        AnalyticsState.getInstance()._gameID = loadDict["GameID"].ToString();
        _GameState.SetBallsFormatch(Convert.ToInt32(loadDict["BallsLeft"]));
        _Delegate.RestoreGame(pst, loadDict, GetPlayerProfiles(), _NoOfBallsForMatch, _RunoutOffset, _FreeHitOffset);
        onCreate(true, string.Empty);
    }

    /// <summary>
    /// Match setup is left to CreateGameUtil, which gets four local profiles, the 18-ball length,
    /// the offset tables and the fromFile flag.
    /// </summary>
    public void CreateGame(PlayerSetupType pst, System.Action<bool, string> onCreate, string roomCode = "", bool fromFile = false)
    {
        CricketLudoOfflineGameServiceUtils.CreateGameUtil(
                                                          GetPlayerProfiles(),
                                                          _NoOfBallsForMatch,
                                                          _RunoutOffset,
                                                          _FreeHitOffset,
                                                          pst,
                                                          _GameState,
                                                          _Delegate,
                                                          onCreate,
                                                          fromFile);
    }

    /// <summary>
    /// The ResetRollStartTime callback lets the first turn's timer start when BeginGameUtil calls
    /// it.
    /// </summary>
    public void BeginGame(Action onBegin)
    {
        CricketLudoOfflineGameServiceUtils.BeginGameUtil(
                                                         _GameState,
                                                         _Delegate,
                                                         _EnableInteraction,
                                                         _TotalTime,
                                                         _ManualDelay,
                                                         _BotDelay,
                                                         _EnableAutoTimeoutMove,
                                                         _ShowTimer,
                                                         onBegin,
                                                         () =>
                                                         {
                                                             ResetRollStartTime();
                                                         }
                                                        );
    }

    /// <summary>
    /// Forwarded with the current settings; the turn timer is not reset here.
    /// </summary>
    public void RequestDiceRoll(int playerID)
    {
        CricketLudoOfflineGameServiceUtils.RequestDiceRollUtil(
                                                               playerID,
                                                               _EnableInteraction,
                                                               _TotalTime,
                                                               _ManualDelay,
                                                               _BotDelay,
                                                               _EnableAutoTimeoutMove,
                                                               _ShowTimer,
                                                               _GameState,
                                                               _Delegate
                                                              );
    }

    public void RequestFreeHit(int playerID, bool rollDiceAgain, int result)
    {
        CricketLudoOfflineGameServiceUtils.RequestFreeHitUtil(
                                                              playerID,
                                                              rollDiceAgain,
                                                              _EnableInteraction,
                                                              _TotalTime,
                                                              _ManualDelay,
                                                              _BotDelay,
                                                              _EnableAutoTimeoutMove,
                                                              _ShowTimer,
                                                              _GameState,
                                                              _Delegate,
                                                              result
                                                             );
    }

    /// <summary>
    /// Three callbacks go to the utility: a timer reset, a report of the available moves, and a
    /// turn-end handler that receives the next player's ID.
    /// </summary>
    public void GetCurrentMoves(int playerID)
    {
        CricketLudoOfflineGameServiceUtils.GetCurrentMovesUtil(
                                                              playerID,
                                                               _TotalTime,
                                                               _ManualDelay,
                                                               _BotDelay,
                                                               _DiceRollStartTime,
                                                               _EnableInteraction,
                                                               _EnableAutoTimeoutMove,
                                                               _GameState,
                                                               _Delegate,
                                                               () =>
                                                               { ResetRollStartTime(); },
                                                               (enableBotMove, moves) =>
                                                               {
                                                                   // Seconds left on the turn timer: with _TotalTime 15
                                                                   // and 4.2 s since the last reset, the value is 10.8.
                                                                   float timeElapsed = (float)(_TotalTime - ((DateTime.Now - _DiceRollStartTime).TotalSeconds));

                                                                   Debug.Log("time left    " + timeElapsed.ToString());

                                                                   _Delegate.SetCurrentMoves(playerID,
                                                                            moves,
                                                                            CricketLudoOfflineGameServiceUtils.IsSameOffsetForUnlockedPegs(playerID, _GameState),
                                                                            CricketLudoOfflineGameServiceUtils.AllPegsLocked(playerID, _GameState),
                                                                            timeElapsed,
                                                                            _EnableAutoTimeoutMove);
                                                               },
                                                               (nextPlayerID) =>
                                                               {
                                                                   // The outgoing player's ball is closed before the
                                                                   // round check, so its runs are in the score history
                                                                   // before any save or winner check.
                                                                   _GameState.ConsumeScoreForPlayer(playerID);

                                                                   // The turn coming back to the first player means
                                                                   // every player has had a turn, which counts as one
                                                                   // ball faced by all.
                                                                   if (nextPlayerID == CricketLudoOfflineGameServiceUtils.GetFirstPlayerID(_GameState))
                                                                   {
                                                                       _GameState.RoundTripCompleted();

                                                                       int ballsLeft = _GameState.GetBallsLeft();
                                                                       _Delegate.UpdateBallsLeft(ballsLeft);
                                                                       CricketLudoOfflineGameServiceUtils.SavingGameState();
                                                                       // At zero balls left the winner is decided and the
                                                                       // return skips both the turn switch and the later
                                                                       // save.
                                                                       if (ballsLeft == 0)
                                                                       {
                                                                           CricketLudoOfflineGameServiceUtils.TryToGetWinner(playerID, _GameState, _Delegate);
                                                                           return;
                                                                       }
                                                                   }

                                                                   _Delegate.SwitchPlayerTurn(nextPlayerID,
                                                                                              playerID,
                                                                                              _EnableInteraction,
                                                                                              _TotalTime,
                                                                                              _ManualDelay,
                                                                                              _BotDelay,
                                                                                              _EnableAutoTimeoutMove,
                                                                                              _ShowTimer,
                                                                                              _TotalTime);
                                                                   // Saves after the switch; when a round also ended,
                                                                   // this callback saves twice.
                                                                   CricketLudoOfflineGameServiceUtils.SavingGameState();
                                                               }
                                                           );
    }

    /// <summary>
    /// The state is updated first, adding three balls, resetting the winners' pegs and cutting the
    /// wicket limit to 1, so BeginTieGameUtil starts the tie-break from that state.
    /// </summary>
    public void GameTie(List<int> winnerPlayerIDs, List<int> loserPlayerIDs)
    {
        _GameState.GameTie(winnerPlayerIDs);

        CricketLudoOfflineGameServiceUtils.BeginTieGameUtil(
                                                            winnerPlayerIDs,
                                                            _GameState,
                                                            _Delegate,
                                                            _EnableInteraction,
                                                            _TotalTime,
                                                            _ManualDelay,
                                                            _BotDelay,
                                                            _EnableAutoTimeoutMove,
                                                            _ShowTimer,
                                                            () => ResetRollStartTime());
    }

    /// <summary>
    /// The move goes to ApplyMoveUtil with the safe-cell, run-out and free-hit tables, and the
    /// timer reset is handed over as a callback.
    /// </summary>
    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        CricketLudoOfflineGameServiceUtils.ApplyMoveUtil(playerID,
                                                         pegNumber,
                                                         move,
                                                         _SafeCellOffsets,
                                                         _RunoutOffset,
                                                         _FreeHitOffset,
                                                         _EnableInteraction,
                                                         _TotalTime,
                                                         _ManualDelay,
                                                         _BotDelay,
                                                         _EnableAutoTimeoutMove,
                                                         _ShowTimer,
                                                         _GameState,
                                                         _Delegate,
                                                          () =>
                                                          {
                                                              ResetRollStartTime();
                                                          });
    }

    public void StartPrivateGame()
    {
    }

    /// <summary>
    /// Builds four profiles named "Player 1" to "Player 4", all local, non-networked and not
    /// computer-controlled, with country code "IND". The Texture2D array is never filled, so each
    /// profile image is null.
    /// </summary>
    EE.PlayerProfile[] GetPlayerProfiles()
    {
        Texture2D[] profileImage = new Texture2D[4];
        EE.PlayerProfile[] players = new EE.PlayerProfile[4];
        for (int i = 0; i < players.Length; i++)
        {
            players[i].name = "Player " + (i + 1);
            players[i].profileImage = profileImage[i];
            players[i].countryCode = "IND";
            players[i].isComputerPlayer = false;
            players[i].isLocalPlayer = true;
            players[i].isNetworkedPlayer = false;
            players[i].lastDiceRoll = 0;
            players[i].lastTurnDiceRolls = null;
        };
        return players;
    }

    /// <summary>
    /// Bot move choice is left to the utility, which is given the same offset tables used for
    /// applying moves.
    /// </summary>
    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        CricketLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID,
                                                             moves,
                                                             _SafeCellOffsets,
                                                             _RunoutOffset,
                                                             _FreeHitOffset,
                                                             _GameState,
                                                             _Delegate);
    }

    public void ReplacePlayer()
    {
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
    }

    public void SendAudioStatus(int playerID, CallStatus status) { }
    public void CloseConnection() { }
}
