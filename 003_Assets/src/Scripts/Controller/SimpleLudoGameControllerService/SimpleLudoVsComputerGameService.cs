/*
 * Runs a Ludo match between one local human and computer players. Each game action is forwarded to
 * SimpleLudoOfflineGameServiceUtils together with the shared game state, the delegate and fixed
 * timing settings. Seat 0 is the only interactive seat, and moves for the other seats are chosen
 * by bot logic. SetDelegate must be called before creating or beginning a game, because those
 * calls pass the delegate to the utilities. The dice-roll start time is reset through utility
 * callbacks and later read to work out how much move time remains, and a saved game is rebuilt
 * from a file of key/value pairs with its turn restored on the next frame.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Zenject;
using static LPUnidux;
using DORTANEX;
using EE;

public class SimpleLudoVsComputerGameService : ISimpleLudoGameService 
{
	[Inject] private SimpleLudoGameState _GameState;
	private ISimpleLudoGameServiceDelegate _Delegate;
    /// <summary>
    /// Reset whenever the utilities report a new timing window; GetCurrentMoves measures against it
    /// to find the seconds left of _TotalTime.
    /// </summary>
    private DateTime _DiceRollStartTime;

	/// <summary>
	/// Seconds allowed for a turn, passed unchanged into the utility calls and the delegate.
	/// </summary>
	private float _TotalTime=20;
	private float _ManualDelay;
	private float _BotDelay=1;
	private bool _EnableAutoTimeoutMove;
	private bool _ShowTimer;

	public void SetDelegate(ISimpleLudoGameServiceDelegate d)
	{
		this._Delegate = d;
	}
    private void ResetRollStartTime()
    {
        this._DiceRollStartTime = DateTime.Now;
        Debug.Log("TIMER RESET");
    }

    /// <summary>
    /// Seat 0 is the local human, so only it receives move choices; every other seat is handled as
    /// a bot.
    /// </summary>
    private bool EnableInteraction(int playerId)
    {
        return playerId == 0;
    }

    public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode = "", bool fromFile = false)
	{
		SimpleLudoOfflineGameServiceUtils.CreateGameUtil(GetPlayerProfiles(PlayerSetupTypeUtils.GetPlayerCountVsComputer(pst)), pst, _GameState, _Delegate, onCreate, fromFile);
	}

	public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
	{
        // A fresh game is created first, so the loaded player state and file values below are
        // applied on top of it.
        CreateGame(pst, onCreate, string.Empty, true);
        _GameState.LoadPlayerState(filePath);
		var fileContent = SimpleLudoGameState.LoadStateFromFile(filePath);
		AnalyticsState.getInstance()._gameID = fileContent["GameID"].ToString();
		_Delegate.RestoreGame(pst, fileContent, GetPlayerProfiles(0));
        // Apart from the three turn and game keys, each key is split on underscores, with the
        // player id in part 1 and the field name in part 2. For example, "p_2_hasCutPeg" with
        // value 1 marks player 2 as having cut a peg, but only in SHORT mode. Such a key with
        // fewer than three parts makes the indexing throw.
        foreach (var u in fileContent)
        {
            if (u.Key != "CurrentTurnPlayer" && u.Key != "CurrentTurnPhase" && u.Key != "GameID")
            {
                int playerId = Convert.ToInt32(u.Key.Split('_')[1]);
                if (u.Key.Split('_')[2] == "hasCutPeg")
                {
                    if (LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT && Convert.ToInt32(u.Value) == 1)
                    {
                        _GameState.SetHasCutPegForPlayer(playerId);
                    }
                }
            }
        }
        onCreate(true, string.Empty);
    }

	public void BeginGame(Action onBegin)
	{
		SimpleLudoOfflineGameServiceUtils.BeginGameUtil(_GameState, _Delegate, EnableInteraction(0), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, onBegin, () => {
            this.ResetRollStartTime();
        });
	}

    public void StartPrivateGame()
    {
        throw new NotSupportedException();
    }

    public void RequestDiceRoll(int playerID)
    {
		SimpleLudoOfflineGameServiceUtils.RequestDiceRollUtil(playerID, EnableInteraction(playerID) , _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime, _GameState, _Delegate);
    }

    public void GetCurrentMoves(int playerID)
    {
		SimpleLudoOfflineGameServiceUtils.GetCurrentMovesUtil(playerID, _TotalTime, _ManualDelay, _BotDelay, _DiceRollStartTime, EnableInteraction(playerID) , _EnableAutoTimeoutMove, _GameState, _Delegate, () => {
            this.ResetRollStartTime();
		}, (enableInteraction, moves, cantEnterHomeStretch ) => {
            // The human seat gets the moves with the remaining time and peg-state flags to choose
            // from, while a bot seat has its move picked immediately.
            if (enableInteraction)
            {
                float tleft = SimpleLudoOfflineGameServiceUtils.GetTimeLeftForMoves(_TotalTime, _DiceRollStartTime);
                Debug.Log("time left    " + tleft.ToString());
                _Delegate.SetCurrentMoves(playerID, moves, SimpleLudoOfflineGameServiceUtils.IsSameOffsetForUnlockedPegs(playerID, _GameState), SimpleLudoOfflineGameServiceUtils.AllPegsLocked(playerID, _GameState), tleft, _EnableAutoTimeoutMove, cantEnterHomeStretch );
            }
            else
            {
                SimpleLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves, _GameState, _Delegate);
            }
		}, nextPlayerID =>
        {
            _Delegate.SwitchPlayerTurn(nextPlayerID, playerID, nextPlayerID == 0, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            // Saving after the switch stores the game with the new turn holder already set.
            SimpleLudoOfflineGameServiceUtils.SavingGameState();
        });
        
    }

    public void ApplyMove(int playerID, int pegNumber, int move)
    {
		SimpleLudoOfflineGameServiceUtils.ApplyMoveUtil(playerID, pegNumber, move, EnableInteraction(playerID) ,_TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer,
			_GameState, _Delegate, () => {
				this.ResetRollStartTime();
			});
    }

    public void RestoreLoadedGame(string restoreFilePath)
	{
		var fileContent = SimpleLudoGameState.LoadStateFromFile(restoreFilePath);
		var currentTurnPlayer = Convert.ToInt32(fileContent["CurrentTurnPlayer"]);
		var currentTurnPhase = Convert.ToInt32(fileContent["CurrentTurnPhase"]);
		// The turn player and phase are applied on the next frame rather than at once. Subscribe
		// is what starts this, because the observable does nothing until it is subscribed. Seat 0
		// is passed as the previous player.
		Observable.NextFrame().Do(_ => {
            _GameState.SetCurrentTurnPlayerID(currentTurnPlayer);
            _GameState.SetCurrentTurnPhase((SimpleLudoTurnPhase)currentTurnPhase);
            _Delegate.SwitchPlayerTurn(currentTurnPlayer, 0, EnableInteraction(currentTurnPlayer), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
            UnityEngine.Debug.Log(_GameState.GetPlayerState());
		}).Subscribe();
    }

	public PlayerProfile[] GetPlayerProfiles(int playerCount)
	{	
		// The argument is overwritten, so four profiles are always built: seat 0 is the local
		// human, seats 1 to 3 are computer players, and none of them is networked or has an image.
		playerCount = 4;
        Texture2D[] playerImages = new Texture2D[]{ null , null , null, null};

        PlayerProfile[] players = new PlayerProfile[playerCount];
		string[] playerNames = new string[] { "You", "Musk", "Kalam", "Einstein" };
        for ( int i = 0; i < playerCount; i++ )
        {
			players[i].name = playerNames[i];

			if (i != 0)
			{
				players[i].isComputerPlayer = true;
				players[i].isLocalPlayer = false;
			}
			else
			{
				players[i].isComputerPlayer = false;
				players[i].isLocalPlayer = true;
			}

			players[i].profileImage = playerImages[i];
			players[i].countryCode = "IND";
			players[i].isNetworkedPlayer = false;
			players[i].lastDiceRoll = 0;
			players[i].lastTurnDiceRolls = null;
		}
		return (players);
	}

    public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
    {
        // Lets callers trigger the same bot choice that GetCurrentMoves uses for non-interactive
        // seats.
        SimpleLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves, _GameState, _Delegate);
    }

    public void SendEmoji(int playerID, EmojiState emoji)
    {
        throw new NotSupportedException();
    }

    public void SendAudioStatus(int playerID, CallStatus status)
    {
    }

    public void ReplacePlayer()
    {
        LudoLogger.ImplementationMissingException("SimpleLudoVsComputerGameService", "ReplacePlayer");
    }

    public void CloseConnection()
    {

    }
}
