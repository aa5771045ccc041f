/*
 * Runs a local hot-seat Ludo game for four human players on one device. Game creation, dice rolls,
 * move listing, move application and bot choices are all handed to
 * SimpleLudoOfflineGameServiceUtils, together with the injected game state, the delegate and this
 * service's timing settings. The service itself keeps the time the current roll started, resets it
 * through callbacks from those helpers, and uses it to tell the delegate how much turn time is
 * left. A saved game is resumed by calling CreateGameFromFile and then RestoreLoadedGame, which
 * applies the saved turn on the next frame.
 */
using UnityEngine;
using System.Collections.Generic;
using TeldaLio;
using EE;
using Zenject;

using UniRx;
using System;
using static UnityEngine.Object;

public class SimpleLudoHotseatGameService : ISimpleLudoGameService
{
	[Inject]
	private SimpleLudoGameState _GameState;

	/// <summary>
	/// Set through SetDelegate before any game call, because every helper receives it.
	/// </summary>
	private ISimpleLudoGameServiceDelegate _Delegate;

	/// <summary>
	/// Seconds per turn; it is also passed as the final time argument to the turn-switch calls.
	/// </summary>
	private float _TotalTime = 20f;
	private DateTime _DiceRollStartTime;
	private float _ManualDelay = 0f;
	private float _BotDelay = 2f;
	private bool _EnableAutoTimeoutMove = false;
	private bool _ShowTimer = false;
	private bool _EnableInteraction = true;

	void ResetRollStartTime()
	{
		_DiceRollStartTime = DateTime.Now;
		Debug.Log("*TIMER RESET*");
	}

	public void SetDelegate(ISimpleLudoGameServiceDelegate d)
	{
		this._Delegate = d;
	}

	public void CreateGame(PlayerSetupType pst, Action<bool, string> onCreate,string roomCode = "",bool fromFile = false)
	{
		SimpleLudoOfflineGameServiceUtils.CreateGameUtil(GetPlayerProfiles(), pst, this._GameState, this._Delegate, onCreate, fromFile);
	}

	/// <summary>
	/// New game created from save file.
	/// </summary>
	public void CreateGameFromFile(string filePath, PlayerSetupType pst, Action<bool, string> onCreate)
	{
		// Creates the game first, so players exist before LoadPlayerState looks them up by ID. The
		// file is then read again for the delegate and the cut-peg flags.
		CreateGame(pst, onCreate, fromFile: true);
		this._GameState.LoadPlayerState(filePath);
		var playerStates = SimpleLudoGameState.LoadStateFromFile(filePath);
		AnalyticsState.getInstance()._gameID = playerStates["GameID"].ToString();
		this._Delegate.RestoreGame(pst, playerStates, GetPlayerProfiles());

		// Only SHORT mode restores a saved cut flag of 1; it also re-enables going home for each
		// peg not parked at offset 52.
		foreach(KeyValuePair<string, object> entry in playerStates)
		{
			if(entry.Key != "CurrentTurnPlayer" &&  entry.Key != "CurrentTurnPhase"
				&& entry.Key != "GameID")
			{
				int playerID = Convert.ToInt32(entry.Key.Split('_')[1]);
				if(entry.Key.Split('_')[2] == "hasCutPeg")
				{
					int cutPegStatus = Convert.ToInt32(entry.Value);
					if(LPUnidux.LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT && cutPegStatus == 1)
					{
						this._GameState.SetHasCutPegForPlayer(playerID);
						this._GameState.SetCanPegGoToHomeForPlayer(playerID, true, true);
					}
				}
			}
		}
			


		onCreate(true, string.Empty);
	}

	public void BeginGame(Action onBegin)
	{
		SimpleLudoOfflineGameServiceUtils.BeginGameUtil(this._GameState, this._Delegate, this._EnableInteraction, this._TotalTime, 
			this._ManualDelay, this._BotDelay, this._EnableAutoTimeoutMove, this._ShowTimer, onBegin,
			()=>{
				ResetRollStartTime();
			}
		);
	}

	public void RestoreLoadedGame(string restoreFilePath)
	{
		var playerStates = SimpleLudoGameState.LoadStateFromFile(restoreFilePath);
		int currentTurnPlayer = Convert.ToInt32(playerStates["CurrentTurnPlayer"]);
		int currentTurnPhase = Convert.ToInt32(playerStates["CurrentTurnPhase"]);
		// Waits until the next Update frame before applying the saved turn. UniRx Do is lazy, so
		// the trailing Subscribe is what makes it run. The previous player is passed as 0.
		Observable.NextFrame(FrameCountType.Update).Do(_ =>
		{
			this._GameState.SetCurrentTurnPlayerID(currentTurnPlayer);
			this._GameState.SetCurrentTurnPhase((SimpleLudoTurnPhase)currentTurnPhase);
			this._Delegate.SwitchPlayerTurn(currentTurnPlayer, 0, this._EnableInteraction, this._TotalTime, this._ManualDelay, this._BotDelay, this._EnableAutoTimeoutMove, this._ShowTimer, this._TotalTime);
			Debug.Log(this._GameState.GetPlayerState());
		}).Subscribe();
	}

	public void RequestDiceRoll(int playerID)
	{
		SimpleLudoOfflineGameServiceUtils.RequestDiceRollUtil(playerID, this._EnableInteraction, this._TotalTime, this._ManualDelay, this._BotDelay, this._EnableAutoTimeoutMove, this._ShowTimer, this._TotalTime, this._GameState, this._Delegate);
	}

	public void GetCurrentMoves(int playerID)
	{
		SimpleLudoOfflineGameServiceUtils.GetCurrentMovesUtil(playerID, this._TotalTime, this._ManualDelay, this._BotDelay, this._DiceRollStartTime, this._EnableInteraction, this._EnableAutoTimeoutMove, this._GameState, this._Delegate,
			()=>{
				ResetRollStartTime();
			},
			(bool enableBotMove, List<Tuple<int, List<int>>> moves, bool cantEnterHomeStretch)=>{
				// Remaining time equals 20 minus the seconds since the last reset. For example,
				// 7.5 seconds elapsed gives 12.5; the value is not clamped, so it goes negative
				// after 20 seconds.
				var serverTimeLeft = (float)(this._TotalTime - (DateTime.Now - this._DiceRollStartTime).TotalSeconds);
				Debug.Log("time left    " + serverTimeLeft);
				var allPegsLockedSameOffset = SimpleLudoOfflineGameServiceUtils.IsSameOffsetForUnlockedPegs(playerID, this._GameState);
				var allLocked = SimpleLudoOfflineGameServiceUtils.AllPegsLocked(playerID, this._GameState);
				this._Delegate.SetCurrentMoves(playerID, moves, allPegsLockedSameOffset, allLocked, serverTimeLeft, this._EnableAutoTimeoutMove, cantEnterHomeStretch);
			},
			(int nextPlayerID)=>{
				this._Delegate.SwitchPlayerTurn(nextPlayerID, playerID, this._EnableInteraction, this._TotalTime, this._ManualDelay, this._BotDelay, this._EnableAutoTimeoutMove, this._ShowTimer, this._TotalTime);
				// Runs after each turn switch, so the saved snapshot follows the game turn by
				// turn.
				SimpleLudoOfflineGameServiceUtils.SavingGameState();
			}
		);

	}

	public void ApplyMove(int playerID, int pegNumber, int move)
	{
		SimpleLudoOfflineGameServiceUtils.ApplyMoveUtil(playerID, pegNumber, move, this._EnableInteraction, this._TotalTime, this._ManualDelay, this._BotDelay, this._EnableAutoTimeoutMove, this._ShowTimer, this._GameState, this._Delegate,
			()=>{
				ResetRollStartTime();
			}
		);
	}

	PlayerProfile[] GetPlayerProfiles()
	{
		// A new Texture2D array has null entries, so every profile image is null.
		var tex = new Texture2D[4];
		var playerProfiles = new PlayerProfile[4];
		for(int i = 0; i < playerProfiles.Length; i++)
		{
			playerProfiles[i].name = "Player " + (i+1);
			playerProfiles[i].profileImage = tex[i];
			playerProfiles[i].countryCode = "IND";
			playerProfiles[i].isComputerPlayer = false;
			playerProfiles[i].isLocalPlayer = true;
			playerProfiles[i].isNetworkedPlayer = false;
			playerProfiles[i].lastDiceRoll = 0;
			playerProfiles[i].lastTurnDiceRolls = null;
		}

		return playerProfiles;
	}
	#region interface implementation
	public void StartPrivateGame()
	{
	}
	public void ReplacePlayer()
	{
		// Hot-seat games have no player to replace, so this only logs.
		MiviVo.Error("Invalid request to invoke replace player in hot seat mode");
		LudoLogger.ImplementationMissingException("SimpleLudoHotseatGameService", "ReplacePlayerReplacePlayer");
	}
	public void GetBotSelectedMove(int playerID, List<Tuple<int, List<int>>> moves)
	{
		SimpleLudoOfflineGameServiceUtils.GetBotSelectedMove(playerID, moves, this._GameState, this._Delegate);
	}
	public void SendEmoji(int playerID, EmojiState emoji)
	{
	}
	public void SendAudioStatus(int playerID, CallStatus status){}

	#endregion interface implementation



	#region RPC Callbacks

	public void CloseConnection()
	{
	}

	#endregion RPC Callbacks
}
