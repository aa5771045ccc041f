/*
 * Runs a local match of one human against computer players, handing the game rules to
 * CricketLudoOfflineGameServiceUtils and reporting every outcome through the delegate. Seat 0 is
 * the only interactive player, so moves for any other seat go to the bot selector. The injected
 * _GameState and the delegate are shared by every call, and _DiceRollStartTime is reset by
 * callbacks given to the utility methods and read back to compute the human's time left.
 * SetDelegate has to run before creating, beginning or restoring a game, because those calls pass
 * _Delegate on or call it directly. Each full round of turns uses up a ball, and when none are
 * left the winner is decided instead of switching turns.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;

public class CricketLudoVsComputerGameService : ICricketLudoGameService
{
    [Inject]
    CricketLudoGameState _GameState;

    /// <summary>
    /// Assigned only by SetDelegate and used without a null check by every method below.
    /// </summary>
    ICricketLudoGameServiceDelegate _Delegate;
    /// <summary>
    /// Start of the current turn's countdown; GetTimeLeftForMoves measures the time elapsed since
    /// it against _TotalTime.
    /// </summary>
    DateTime _DiceRollStartTime;

    /// <summary>
    /// These timing values are passed unchanged into every turn switch and utility call, and
    /// _TotalTime is also the final argument to SwitchPlayerTurn.
    /// </summary>
    float _TotalTime = 20;
    float _ManualDelay = 0;
    float _BotDelay = 1;

    bool _EnableAutoTimeoutMove = false;
    bool _ShowTimer = false;
    /// <summary>
    /// Board offsets taken from the shared utility class and passed to game creation, move
    /// application and bot selection.
    /// </summary>
    int[] _RunoutOffset = CricketLudoOfflineGameServiceUtils.RunoutOffset;
    int[] _FreeHitOffset = CricketLudoOfflineGameServiceUtils.FreeHitOffset;
    int[] _SafeCellOffsets = CricketLudoOfflineGameServiceUtils.SafeCellOffsets;
    /// <summary>
    /// Length of a new match; a restored game overwrites the remaining count in _GameState with the
    /// saved BallsLeft value.
    /// </summary>
    int _NoOfBallsForMatch = 18;

    /// <summary>
    /// Runs only inside lambdas handed to the utility methods, so the timer restarts whenever those
    /// utilities begin a new roll or turn.
    /// </summary>
    void ResetRollStartTime()
    {
        _DiceRollStartTime = System.DateTime.Now;
        Debug.Log("TIMER RESET");
    }

    /// <summary>
    /// Seat 0 is the local human in GetPlayerProfiles; every other id counts as a computer player.
    /// </summary>
    bool EnableInteraction(int playerId)
    {
        return playerId == 0;
    }

    #region Delegate Methods
    public void SetDelegate(ICricketLudoGameServiceDelegate d)
    {
        _Delegate = d;
    }

    /// <summary>
    /// The steps run in a fixed order: a fresh game is built with fromFile set, then the per-player
    /// state is loaded, then the same file is read again as a dictionary. The dictionary indexer
    /// throws if the GameID or BallsLeft key is absent.
    /// </summary>
    public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
    {
        CreateGame(pst, onCreate, string.Empty, true);
        _GameState.LoadPlayerState(filePath);
        Dictionary<string, System.Object> gameState = CricketLudoGameState.LoadStateFromFile(filePath);
        AnalyticsState.getInstance()._gameID = gameState["GameID"].ToString();

        _GameState.SetBallsFormatch(Convert.ToInt32(gameState["BallsLeft"]));
        _Delegate.RestoreGame(pst, gameState, GetPlayerProfiles(0), _NoOfBallsForMatch, _RunoutOffset, _FreeHitOffset);
        onCreate(true, string.Empty);
    }

    /// <summary>
    /// Turn player and phase are read right away but applied one frame later through UniRx, and
    /// Subscribe is what makes the Do action run. The previous-player argument is passed as 0.
    /// </summary>
    public void RestoreLoadedGame(string restoreFilePath)
    {
        Dictionary<string, System.Object> gameState = CricketLudoGameState.LoadStateFromFile(restoreFilePath);
        int currentTurnPlayer = Convert.ToInt32(gameState["CurrentTurnPlayer"]);
        int currentTurnPhase = Convert.ToInt32(gameState["CurrentTurnPhase"]);

        Observable.NextFrame().Do(_ =>
        {
            _GameState.SetCurrentTurnPlayerID(currentTurnPlayer);
            _GameState.SetCurrentTurnPhase((CricketLudoTurnPhase)currentTurnPhase);
            _Delegate.SwitchPlayerTurn(currentTurnPlayer, 0, EnableInteraction(currentTurnPlayer), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            Debug.Log(_GameState.GetPlayerState());
        }).Subscribe();
    }

    /// <summary>
    /// The player count is derived from the setup type, but GetPlayerProfiles always builds four
    /// profiles.
    /// </summary>
    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode = "", bool fromFile = false)
    {
        CricketLudoOfflineGameServiceUtils.CreateGameUtil(GetPlayerProfiles(PlayerSetupTypeUtils.GetPlayerCountVsComputer(pst)), _NoOfBallsForMatch,
            _RunoutOffset, _FreeHitOffset, pst, _GameState, _Delegate, onCreate, fromFile);
    }

    public void BeginGame(Action onBegin)
    {
        CricketLudoOfflineGameServiceUtils.BeginGameUtil(_GameState, _Delegate, EnableInteraction(0), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, onBegin,
            () => { ResetRollStartTime(); });
    }

    public void RequestDiceRoll(int playerID)
    {
        CricketLudoOfflineGameServiceUtils.RequestDiceRollUtil(playerID, EnableInteraction(playerID), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _GameState, _Delegate);
    }

    public void RequestFreeHit(int playerID, bool rollDiceAgain, int result)
    {
        CricketLudoOfflineGameServiceUtils.RequestFreeHitUtil(playerID, rollDiceAgain, EnableInteraction(playerID), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _GameState, _Delegate, result);
    }


    /// <summary>
    /// The first callback hands the human the move list along with the time left, or lets the bot
    /// choose a move. The second callback runs at the end of a turn: it consumes the player's
    /// score, and when play returns to the first player it records a completed round, updates and
    /// saves the ball count, and stops without switching turns once GetBallsLeft returns 0.
    /// </summary>
    public void GetCurrentMoves(int playerID)
    {
        CricketLudoOfflineGameServiceUtils.GetCurrentMovesUtil(playerID, _TotalTime, _ManualDelay, _BotDelay, _DiceRollStartTime, EnableInteraction(playerID), _EnableAutoTimeoutMove, _GameState, _Delegate, () => { ResetRollStartTime(); },
            (bool enableInteraction, List<Tuple<int, List<int>>> moves) =>
            {
                if (enableInteraction)
                {
                    float timeLeft = CricketLudoOfflineGameServiceUtils.GetTimeLeftForMoves(_TotalTime, _DiceRollStartTime);
                    Debug.Log("time left    " + timeLeft);
                    _Delegate.SetCurrentMoves(playerID, moves, CricketLudoOfflineGameServiceUtils.IsSameOffsetForUnlockedPegs(playerID, _GameState),
                        CricketLudoOfflineGameServiceUtils.AllPegsLocked(playerID, _GameState), timeLeft, _EnableAutoTimeoutMove);
                }
                else
                {
                    CricketLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves,
                            _SafeCellOffsets, _RunoutOffset, _FreeHitOffset, _GameState, _Delegate);
                }
            },
            (int nextPlayerID) =>
            {
                _GameState.ConsumeScoreForPlayer(playerID);

                // Reaching the first player again means every seat has had a turn since the last
                // round ended.
                if (nextPlayerID == CricketLudoOfflineGameServiceUtils.GetFirstPlayerID(_GameState))
                {
                    _GameState.RoundTripCompleted();
                    int ballsLeft = _GameState.GetBallsLeft();
                    _Delegate.UpdateBallsLeft(ballsLeft);
                    CricketLudoOfflineGameServiceUtils.SavingGameState();
                    if (ballsLeft == 0)
                    {
                        CricketLudoOfflineGameServiceUtils.TryToGetWinner(playerID, _GameState, _Delegate);
                        return;
                    }
                }

                _Delegate.SwitchPlayerTurn(nextPlayerID, playerID, EnableInteraction(nextPlayerID), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
                // Saved after the switch so the file holds the new current player, which
                // RestoreLoadedGame reads back.
                CricketLudoOfflineGameServiceUtils.SavingGameState();
            });


    }

    /// <summary>
    /// winnerPlayerIDs must not be empty, because its first entry decides whether the tie-break
    /// turn is interactive.
    /// </summary>
    public void GameTie(List<int> winnerPlayerIDs, List<int> loserPlayerIDs)
    {
        _GameState.GameTie(winnerPlayerIDs);

        CricketLudoOfflineGameServiceUtils.BeginTieGameUtil(winnerPlayerIDs, _GameState, _Delegate, EnableInteraction(winnerPlayerIDs[0]),
            _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, () => { ResetRollStartTime(); });
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
        CricketLudoOfflineGameServiceUtils.ApplyMoveUtil(playerID, pegNumber, move, _SafeCellOffsets, _RunoutOffset, _FreeHitOffset, EnableInteraction(playerID), _TotalTime, _ManualDelay, _BotDelay,
            _EnableAutoTimeoutMove, _ShowTimer, _GameState, _Delegate, () => { ResetRollStartTime(); });
    }

    #endregion

    #region Mock Apis
    public void StartPrivateGame()
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Uses the same safe-cell, runout and free-hit offsets as the automatic bot path in
    /// GetCurrentMoves.
    /// </summary>
    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        CricketLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves, _SafeCellOffsets, _RunoutOffset, _FreeHitOffset, _GameState, _Delegate);
    }

    /// <summary>
    /// Slot 0 is the local human and slots 1 to 3 are computer players; every profile gets no image
    /// and a zero last roll.
    /// </summary>
    private EE.PlayerProfile[] GetPlayerProfiles(int playerCount)
    {
        playerCount = 4; //force 4 players for negative score logic
        Texture2D[] textures = new Texture2D[4] { null, null, null, null };
        EE.PlayerProfile[] ret = new EE.PlayerProfile[playerCount];
        string[] names = new string[4] { "You", "Musk", "Kalam", "Einstein" };
        for (int i = 0; i < playerCount; i++)
        {
            ret[i].name = names[i];
            if (i != 0)
            {
                ret[i].isComputerPlayer = true;
                ret[i].isLocalPlayer = false;
            }
            else
            {
                ret[i].isLocalPlayer = true;
                ret[i].isComputerPlayer = false;
            }
            ret[i].profileImage = textures[i];
            ret[i].countryCode = "IND";
            ret[i].isNetworkedPlayer = false;
            ret[i].lastDiceRoll = 0;
            ret[i].lastTurnDiceRolls = null;
        }

        return ret;
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        throw new NotImplementedException();
    }

    public void SendAudioStatus(int playerID, CallStatus status)
    {
        throw new NotImplementedException();
    }

    public void ReplacePlayer()
    {
        LudoLogger.ImplementationMissingException(nameof(CricketLudoVsComputerGameService), nameof(ReplacePlayer));
    }

    public void CloseConnection()
    {
        //NA in this implementation
    }
    #endregion
}
