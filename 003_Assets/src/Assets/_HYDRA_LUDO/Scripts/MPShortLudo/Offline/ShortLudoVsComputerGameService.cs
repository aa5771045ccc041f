/*
 * Runs an offline short-ludo match in which seat 0 is the local human and every other seat is a
 * computer player, handing each step to ShortLudoOfflineGameServiceUtils along with the shared
 * game state, delegate and timing settings. Creating a game builds four fixed profiles. Loading
 * from a file also replays saved hasCutPeg flags and, one frame later, restores the turn player
 * and phase. Roll-start callbacks reset a timestamp that later gives the human's remaining move
 * time. SetDelegate should run first, since each call passes the stored delegate on as it stands.
 */
using System;
using System.Collections.Generic;
using EE;
using static LPUnidux;
using LudoGame;
using UniRx;
using UnityEngine;
using Zenject;

public class ShortLudoVsComputerGameService : IShortLudoGameService
{
	[Inject]
	private ShortLudoGameState _GameState;

	private IShortLudoGameServiceDelegate _Delegate;

	private DateTime _DiceRollStartTime;

	/// <summary>
	/// Used both as the turn's total time and as the final argument to RequestDiceRollUtil and
	/// SwitchPlayerTurn.
	/// </summary>
	private float _TotalTime = 20f;

	/// <summary>
	/// Never assigned here, so the manual delay passed on is always zero; the two flags below
	/// likewise stay false.
	/// </summary>
	private float _ManualDelay;

	private float _BotDelay = 1f;

	private bool _EnableAutoTimeoutMove;

	private bool _ShowTimer;

	private void ResetRollStartTime()
	{
		_DiceRollStartTime = DateTime.Now;
		Debug.Log("TIMER RESET");
	}

	/// <summary>
	/// Only seat 0 takes input, so player 2, for example, yields false and gets bot moves instead.
	/// </summary>
	private bool EnableInteraction(int playerId)
	{
		return playerId == 0;
	}

	public void SetDelegate(IShortLudoGameServiceDelegate d)
	{
		_Delegate = d;
	}

	public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate, string roomCode = "", bool fromFile = false)
	{
		int playerCountVsComputer = PlayerSetupTypeUtils.GetPlayerCountVsComputer(pst);
		PlayerProfile[] playerProfiles = GetPlayerProfiles(playerCountVsComputer);
		ShortLudoOfflineGameServiceUtils.CreateGameUtil(playerProfiles, pst, _GameState, _Delegate, onCreate, fromFile);
	}

	public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
	{
		// The game is created before the saved state is loaded into it.
		CreateGame(pst, onCreate, string.Empty, fromFile: true);
		_GameState.LoadPlayerState(filePath);
		Dictionary<string, object> dictionary = ShortLudoGameState.LoadStateFromFile(filePath);
		AnalyticsState.getInstance()._gameID = dictionary["GameID"].ToString();
		// GetPlayerProfiles ignores its argument, so passing 0 still yields the four standard
		// profiles.
		_Delegate.RestoreGame(pst, dictionary, GetPlayerProfiles(0));
		foreach (KeyValuePair<string, object> item in dictionary)
		{
			// The three metadata keys are skipped; the remaining keys are split on '_', with part
			// 1 as the player id and part 2 as the field name.
			if (item.Key != "CurrentTurnPlayer" && item.Key != "CurrentTurnPhase" && item.Key != "GameID")
			{
				int playerId = Convert.ToInt32(item.Key.Split('_')[1]);
				// For example, a key whose parts are prefix, "2", "hasCutPeg" with value 1 in
				// SHORT mode marks player 2 as having cut a peg.
				if (item.Key.Split('_')[2] == "hasCutPeg" && LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT && Convert.ToInt32(item.Value) == 1)
				{
					_GameState.SetHasCutPegForPlayer(playerId);
				}
			}
		}
		onCreate(arg1: true, string.Empty);
	}

	public void BeginGame(Action onBegin)
	{
		ShortLudoOfflineGameServiceUtils.BeginGameUtil(_GameState, _Delegate, EnableInteraction(0), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, onBegin, delegate
		{
			ResetRollStartTime();
		});
	}

	public void StartPrivateGame()
	{
	}

	public void RequestDiceRoll(int playerID)
	{
		ShortLudoOfflineGameServiceUtils.RequestDiceRollUtil(playerID, EnableInteraction(playerID), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime, _GameState, _Delegate);
	}

	public void GetCurrentMoves(int playerID)
	{
		ShortLudoOfflineGameServiceUtils.GetCurrentMovesUtil(playerID, _TotalTime, _ManualDelay, _BotDelay, _DiceRollStartTime, EnableInteraction(playerID), _EnableAutoTimeoutMove, _GameState, _Delegate, delegate
		{
			ResetRollStartTime();
		}, delegate(bool enableInteraction, List<Tuple<int, List<int>>> moves, bool cantEnterHomeStretch)
		{
			// Human turns get a countdown computed from the last roll start; bot turns pick a move
			// immediately.
			if (enableInteraction)
			{
				float timeLeftForMoves = ShortLudoOfflineGameServiceUtils.GetTimeLeftForMoves(_TotalTime, _DiceRollStartTime);
				Debug.Log("time left    " + timeLeftForMoves.ToString());
				_Delegate.SetCurrentMoves(playerID, moves, ShortLudoOfflineGameServiceUtils.IsSameOffsetForUnlockedPegs(playerID, _GameState), ShortLudoOfflineGameServiceUtils.AllPegsLocked(playerID, _GameState), timeLeftForMoves, _EnableAutoTimeoutMove, cantEnterHomeStretch);
			}
			else
			{
				ShortLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves, _GameState, _Delegate);
			}
		}, delegate(int nextPlayerID)
		{
			// The next player gets interaction only if it is seat 0, and the game is saved after
			// each turn switch.
			_Delegate.SwitchPlayerTurn(nextPlayerID, playerID, nextPlayerID == 0, _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
			ShortLudoOfflineGameServiceUtils.SavingGameState();
		});
	}

	public void ApplyMove(int playerID, int pegNumber, int move)
	{
		ShortLudoOfflineGameServiceUtils.ApplyMoveUtil(playerID, pegNumber, move, EnableInteraction(playerID), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _GameState, _Delegate, delegate
		{
			ResetRollStartTime();
		});
	}

	public void RestoreLoadedGame(string restoreFilePath)
	{
		Dictionary<string, object> dictionary = ShortLudoGameState.LoadStateFromFile(restoreFilePath);
		int currentTurnPlayer = Convert.ToInt32(dictionary["CurrentTurnPlayer"]);
		int currentTurnPhase = Convert.ToInt32(dictionary["CurrentTurnPhase"]);
		// Turn player and phase are applied after the next Update frame rather than at once; seat
		// 0 is passed as the previous player.
		ObservableExtensions.Subscribe(Observable.Do(Observable.NextFrame(FrameCountType.Update), (Action<Unit>)delegate
		{
			_GameState.SetCurrentTurnPlayerID(currentTurnPlayer);
			_GameState.SetCurrentTurnPhase((ShortLudoTurnPhase)currentTurnPhase);
			_Delegate.SwitchPlayerTurn(currentTurnPlayer, 0, EnableInteraction(currentTurnPlayer), _TotalTime, _ManualDelay, _BotDelay, _EnableAutoTimeoutMove, _ShowTimer, _TotalTime);
			Debug.Log(_GameState.GetPlayerState());
		}));
	}

	public PlayerProfile[] GetPlayerProfiles(int playerCount)
	{
		// The argument is overwritten, so there are always four profiles, with seat 0 as the local
		// human and seats 1 to 3 as computer players.
		playerCount = 4;
		string[] array = new string[4] { "You", "Musk", "Kalam", "Einstein" };
		// A newly allocated array whose entries are all null, so no profile gets an image.
		Texture2D[] array2 = new Texture2D[4];
		PlayerProfile[] array3 = new PlayerProfile[playerCount];
		for (int i = 0; i < playerCount; i++)
		{
			array3[i].name = array[i];
			if (i != 0)
			{
				array3[i].isComputerPlayer = true;
				array3[i].isLocalPlayer = false;
			}
			else
			{
				array3[i].isComputerPlayer = false;
				array3[i].isLocalPlayer = true;
			}
			array3[i].profileImage = array2[i];
			array3[i].countryCode = "IND";
			array3[i].isNetworkedPlayer = false;
			array3[i].lastDiceRoll = 0;
			array3[i].lastTurnDiceRolls = null;
		}
		return array3;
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

	public void ReplacePlayer()
	{
		LudoLogger.ImplementationMissingException("ShortLudoVsComputerGameService", "ReplacePlayer");
	}

	public void CloseConnection()
	{
	}
}
