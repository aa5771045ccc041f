/*
 * Keeps the live Ludo board state for each player and turns it into a dictionary that can be saved
 * to, and reloaded from, a JSON file. Each PlayerState holds two dice logs: one of rolls still to
 * be used and one of every roll made, which feeds the six-streak checks. It also keeps peg offsets
 * in an array that runs parallel to the peg numbers, where 0 means locked and HOMEOFFSET means
 * home. The outer class stores PlayerState objects by player ID, and most of its setters rebuild
 * the static _PlayerStateToSave snapshot after they change anything. LoadPlayerState only works
 * once players have been set up, because it looks them up by ID.
 */
using SimpleJSON;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BestHTTP.JSON;
using System.IO;
using static LPUnidux;

/// <summary>
/// Player IDs that were never set up make the indexer calls below throw KeyNotFoundException.
/// </summary>
public class SimpleLudoGameState : ScriptableObject
{
	[Serializable]
	public class PlayerState
	{
		[SerializeField]
		private int _PlayerID = 0;
		[SerializeField]
		private SimpleLudoPlayerPosition _PlayerPosition;
		[SerializeField]
		private bool _HasCutPeg = false;
		[SerializeField]
		private bool[] _CanPegGoToHome = new bool[4];
		/// <summary>
		/// Holds rolls still waiting to be spent on moves; ConsumeDiceRoll and ClearDiceHistory
		/// shrink it.
		/// </summary>
		[SerializeField]
		private int[] _DiceHistory = new int[]{ };
		/// <summary>
		/// Records every roll and only ever grows here; the six-streak checks read its tail.
		/// </summary>
		[SerializeField]
		private int[] _AllDiceRolls = new int[]{ };
		[SerializeField]
		private int[] _PegNumbers = new int[]{ };

		/// <summary>
		/// Lines up by index with _PegNumbers. An offset of 0 means locked, 1 to 56 means on the
		/// board, and HOMEOFFSET (57) means home.
		/// </summary>
		[SerializeField]
		private int[] _PegOffsets = new int[]{ };
		public static int HOMEOFFSET = 57;

		public PlayerState()
		{
			
		}

		/// <summary>
		/// Returns a new array that is one element longer, so callers must assign the result back
		/// to the field.
		/// </summary>
		public int[] AddToStateArray(int diceRoll, int[] stateArray)
		{
			var dHistoryList = stateArray.ToList();
			dHistoryList.Add(diceRoll);
			stateArray = dHistoryList.ToArray();
			return stateArray;
		}

		public List<int> GetDiceHistory()
		{
			return this._DiceHistory.ToList();
		}

		public List<int> GetAllDiceRolls()
		{
			return this._AllDiceRolls.ToList();
		}

		public void SaveDiceRoll(int diceRoll)
		{
			this._DiceHistory = AddToStateArray(diceRoll, this._DiceHistory);
			this._AllDiceRolls = AddToStateArray(diceRoll, this._AllDiceRolls);
		}

		/// <summary>
		/// List.Remove takes out only the first matching roll, and does nothing if that roll is
		/// missing.
		/// </summary>
		public void ConsumeDiceRoll(int diceRoll)
		{
			List<int> diceHistory = _DiceHistory.ToList();
			diceHistory.Remove(diceRoll);
			_DiceHistory = diceHistory.ToArray();
		}

		public void SetPlayerID(int playerID)
		{
			this._PlayerID = playerID;
		}

		public void SetPlayerPosition(SimpleLudoPlayerPosition playerPosition)
		{
			this._PlayerPosition = playerPosition;
		}

		public void SetHasCutPeg()
		{
			this._HasCutPeg = true;
		}

		public void SetCanPegGoToHome(int pegNumber, bool value)
		{
			this._CanPegGoToHome[pegNumber] = value;
		}

		public SimpleLudoPlayerPosition GetPlayerPosition()
		{
			return this._PlayerPosition;
		}

		public bool GetHasCutPeg()
		{
			return this._HasCutPeg;
		}

		public bool GetCanPegGoToHome(int pegNumber)
		{
			return this._CanPegGoToHome[pegNumber];
		}

		public int GetPlayerID()
		{
			return this._PlayerID;
		}

		/// <summary>
		/// Appends to the existing arrays, so it expects a fresh PlayerState. The game mode comes
		/// from the global LPStore state.
		/// </summary>
		public void InitPegs()
		{
			for(int i = 0; i < PegCounts; i++)
			{
				// In SHORT mode pegs 0 and 1 start unlocked at offset 1 and pegs 2 and 3 start
				// locked. No peg may go home until something enables it.
				if(LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
				{
					if(i <= 1)
					{
						this._PegNumbers = AddToStateArray(i, this._PegNumbers);
						this._PegOffsets = AddToStateArray(0 + DoorStepCellOffset, this._PegOffsets);
					}
					else
					{
						this._PegNumbers = AddToStateArray(i, this._PegNumbers);
						this._PegOffsets = AddToStateArray(0, this._PegOffsets);
					}
					SetCanPegGoToHome(i, false);
				}
				else
				{
					this._PegNumbers = AddToStateArray(i, this._PegNumbers);
					this._PegOffsets = AddToStateArray(0, this._PegOffsets);
					SetCanPegGoToHome(i, true);
				}
					
			}
		}

		public List<int> GetLockedPegNumbers()
		{
			// The Where overload with an index reads the offset at the same position as each peg
			// number.
			return this._PegNumbers.ToList().Where((pn, idx) => this._PegOffsets[idx] == 0).ToList();
		}

		public List<int> GetUnlockedPegNumbers()
		{
			return this._PegNumbers.ToList().Where((pn, idx) => this._PegOffsets[idx] > 0 && this._PegOffsets[idx] < SimpleLudoGameState.PlayerState.HOMEOFFSET).ToList();
		}

		public List<int> GetHomePegNumbers()
		{
			return this._PegNumbers.ToList().Where((pn, idx) => this._PegOffsets[idx] == SimpleLudoGameState.PlayerState.HOMEOFFSET).ToList();
		}

		public int GetPegOffset(int pegNumber)
		{
			// If the peg number is missing, FindIndex returns -1 and the list indexer throws
			// ArgumentOutOfRangeException.
			return this._PegOffsets.ToList()[this._PegNumbers.ToList().FindIndex(x => x == pegNumber)];
		}

		public void SetPegOffset(int pegNumber, int offset)
		{
			List<int> pegOffsets = this._PegOffsets.ToList();

			if(LPStore.State.Mode.CurrentMode == ModesState.Modes.SHORT)
			{
				// In SHORT mode an offset above 52 wraps modulo 52 unless the player has cut a peg
				// and this peg may go home. For example, 55 becomes 3, while 52 stays 52.
				if(!(GetHasCutPeg() && GetCanPegGoToHome(pegNumber)))
				{
					if(offset > 52)
					{
						offset %= 52;
					}
				}

				// Once the player has cut a peg, any offset of 51 or less lets this peg go home.
				// This covers the wrapped value, so 55 becomes 3 and then enables going home.
				if(GetHasCutPeg() && offset <= 51)
				{
					SetCanPegGoToHome(pegNumber, true);
				}
			}




			int index = this._PegNumbers.ToList().FindIndex(x => x == pegNumber);

			pegOffsets[index] = offset;

			this._PegOffsets = pegOffsets.ToArray();
		}

		/// <summary>
		/// Clears only the rolls still to be used; _AllDiceRolls is left as it is.
		/// </summary>
		public void ClearDiceHistory()
		{
			if(this._DiceHistory.ToList().Count > 0)
			{
				this._DiceHistory = new int[] {};
			}
		}

		/// <summary>
		/// Has a side effect: on a match it removes up to three 6s from _DiceHistory. For example,
		/// all rolls [3,6,6,6] returns true and spends the pending sixes.
		/// </summary>
		public bool IsTripleSixes()
		{
			int lastDiceHistoryCounts = this._AllDiceRolls.ToList().Count;
			if(lastDiceHistoryCounts >= 3)
			{
				if((this._AllDiceRolls[lastDiceHistoryCounts-1] == 6
					   && this._AllDiceRolls[lastDiceHistoryCounts-2] == 6
					   && this._AllDiceRolls[lastDiceHistoryCounts-3] == 6))
				{
					
					for(int i = 0; i < 3; i++)
					{
						ConsumeDiceRoll(6);
					}
					return true;
				}
				else{
					return false;
				}
			}
			else {
				return false;
			}
		}

		/// <summary>
		/// Unlike IsTripleSixes, this leaves the dice history unchanged.
		/// </summary>
		public bool IsDoubleSixes()
		{
			int lastDiceHistoryCounts = this._AllDiceRolls.ToList().Count;
			if(lastDiceHistoryCounts >= 2)
			{
				if((this._AllDiceRolls[lastDiceHistoryCounts-1] == 6
					&& this._AllDiceRolls[lastDiceHistoryCounts-2] == 6))
				{
					return true;
				}
				else{
					return false;
				}
			}
			return false;
		}

		public bool IsPegHome(int pegNumber)
		{
			return GetPegOffset(pegNumber) == HOMEOFFSET ? true : false;
		}

		/// <summary>
		/// Returns the stored array itself, so changing it changes this state.
		/// </summary>
		public int[] GetPegNumbers()
		{
			return this._PegNumbers;
		}

		public int[] GetPegOffsets()
		{
			return this._PegOffsets;
		}

		public void SetDiceHistory(List<int> diceHistory)
		{
			this._DiceHistory = diceHistory.ToArray();
		}

		public void SetAllDiceRolls(List<int> allDiceRolls)
		{
			this._AllDiceRolls = allDiceRolls.ToArray();
		}

		public void SetPegOffsets(List<int> pegOffsets)
		{
			this._PegOffsets = pegOffsets.ToArray();
		}
	}

	/// <summary>
	/// Returns the most recent snapshot built by GetPlayerState. The field is static, so every
	/// instance shares it.
	/// </summary>
	public static Dictionary<string, object> GetStateData()
	{
		return _PlayerStateToSave;
	}

	public const int PegCounts = 4;
	public const int DoorStepCellOffset = 1;
	public const int PLAYER_COUNT = 4;
	public const int PLAYER_PEG_COUNT = PegCounts;

	private int _CurrentTurnPlayerID = 0;
	private SimpleLudoTurnPhase _CurrentTurnPhase;

	/// <summary>
	/// Rebuilt by the mutating wrappers below. SetHasCutPegForPlayer and SetCanPegGoToHomeForPlayer
	/// do not refresh it.
	/// </summary>
	private static Dictionary<string, object> _PlayerStateToSave = new Dictionary<string, object>();

	private Dictionary<int, PlayerState> _PlayerState = new Dictionary<int, PlayerState>();

	/// <summary>
	/// A duplicate ID is logged and the existing state is kept; the newly built PlayerState is
	/// thrown away.
	/// </summary>
	public void SetupPlayerID(int playerID, SimpleLudoPlayerPosition playerPosition)
	{
		var playerState = new PlayerState();
		playerState.SetPlayerID(playerID);
		playerState.InitPegs();
		playerState.SetPlayerPosition(playerPosition);

		if(this._PlayerState != null)
		{
			if(!(this._PlayerState.ContainsKey(playerID)))
			{
				this._PlayerState.Add(playerID, playerState);
			}
			else
			{
				LudoLogger.DuplicateKeyException("SimpleLudoGameState", "SetupPlayerID", "_PlayerState");
			}
		}
		else
		{
			LudoLogger.LogNullException("SimpleLudoGameState", "SetupPlayerID", "_PlayerState");
		}
	}

	public bool IsPlayerIDSetup(int playerID)
	{
		return this._PlayerState.ContainsKey(playerID);
	}

	public SimpleLudoPlayerPosition PlayerPositionFromPlayerID(int playerID)
	{
		return this._PlayerState[playerID].GetPlayerPosition();
	}

	public bool HasCutPegFromPlayerID(int playerID)
	{
		return this._PlayerState[playerID].GetHasCutPeg();
	}

	public bool GetCanPegGoToHomeForPlayer(int playerID, int pegNumber)
	{
		return this._PlayerState[playerID].GetCanPegGoToHome(pegNumber);
	}

	public void SetHasCutPegForPlayer(int playerID)
	{
		this._PlayerState[playerID].SetHasCutPeg();
	}

	/// <summary>
	/// Without isQuick, every peg gets value. With isQuick and value true, each peg is enabled
	/// except one sitting exactly at offset 52, which is disabled. With isQuick and value false,
	/// nothing changes.
	/// </summary>
	public void SetCanPegGoToHomeForPlayer(int playerID, bool value, bool isQuick = false)
	{
		for(int i = 0; i < PegCounts; i++)
		{
			if(isQuick)
			{
				if(value)
				{
					if(this._PlayerState[playerID].GetPegOffset(i) != 52)
					{
						this._PlayerState[playerID].SetCanPegGoToHome(i, value);
					}
					else
					{
						this._PlayerState[playerID].SetCanPegGoToHome(i, false);
					}
				}


			}
			else
			{
				this._PlayerState[playerID].SetCanPegGoToHome(i, value);
			}
		}
	}

	public int PlayerHomePegNumbers(int playerID)
	{
		return this._PlayerState[playerID].GetHomePegNumbers().Count();
	}

	/// <summary>
	/// Returns the first player found at that position, or -1 if none matches.
	/// </summary>
	public int PlayerIDForPlayerPosition(SimpleLudoPlayerPosition position)
	{
		foreach(int key in this._PlayerState.Keys)
		{
			if(position == this._PlayerState[key].GetPlayerPosition())
			{
				return this._PlayerState[key].GetPlayerID();
			}
		}
		return -1;
	}

	public List<int> DiceHistoryForPlayer(int playerID)
	{
		return this._PlayerState[playerID].GetDiceHistory();
	}

	public void ConsumeDiceRollForPlayer(int playerID, int diceRoll)
	{
		this._PlayerState[playerID].ConsumeDiceRoll(diceRoll);
		SimpleLudoGameState._PlayerStateToSave = GetPlayerState();
	}

	public void SaveDiceRollForPlayer(int playerID, int val)
	{
		this._PlayerState[playerID].SaveDiceRoll(val);
		SimpleLudoGameState._PlayerStateToSave = GetPlayerState();
	}

	public void SetCurrentTurnPlayerID(int playerID)
	{
		_CurrentTurnPlayerID = playerID;
		SimpleLudoGameState._PlayerStateToSave = GetPlayerState();
	}

	public void SetCurrentTurnPhase(SimpleLudoTurnPhase phase)
	{
		_CurrentTurnPhase = phase;
		SimpleLudoGameState._PlayerStateToSave = GetPlayerState();
	}

	public List<int> LockedPegNumbersForPlayer(int playerID)
	{
		return this._PlayerState[playerID].GetLockedPegNumbers();
	}

	public List<int> UnlockedPegNumbersForPlayer(int playerID)
	{
		return this._PlayerState[playerID].GetUnlockedPegNumbers();
	}

	public int PegOffsetForPlayer(int playerID, int pegNumber)
	{
		return this._PlayerState[playerID].GetPegOffset(pegNumber);
	}

	public void SetPegOffsetForPlayer(int playerID, int pegNumber, int pegOffset)
	{
		this._PlayerState[playerID].SetPegOffset(pegNumber, pegOffset);
		SimpleLudoGameState._PlayerStateToSave = GetPlayerState();
	}

	public bool IsPegLocked(int playerID,int pegNumber)
	{
		return this.LockedPegNumbersForPlayer(playerID).Contains(pegNumber);
	}

	public bool IsTripleSixes(int playerID)
	{
		return this._PlayerState[playerID].IsTripleSixes();
	}

	public bool IsDoubleSixes(int playerID)
	{
		return this._PlayerState[playerID].IsDoubleSixes();
	}

	public bool IsPegHome(int playerID, int pegNumber)
	{
		return this._PlayerState[playerID].IsPegHome(pegNumber);
	}

	public void ClearDiceHistoryForPlayer(int playerID)
	{
		this._PlayerState[playerID].ClearDiceHistory();
		SimpleLudoGameState._PlayerStateToSave = GetPlayerState();
	}

	/// <summary>
	/// Keys follow the pattern "Player_{id}_{field}", which LoadPlayerState splits on '_'. The turn
	/// and GameID entries are written inside the loop, so they are missing when no players exist.
	/// </summary>
	public Dictionary<string, object> GetPlayerState()
	{
		var playerState = new Dictionary<string, object>();
		foreach(KeyValuePair<int, PlayerState> entry in this._PlayerState)
		{
			var key = entry.Key;
			var pState = entry.Value;

			playerState["Player_"+key+"_diceHistory"] = pState.GetDiceHistory();
			playerState["Player_"+key+"_allDiceRolls"] = pState.GetAllDiceRolls();
			playerState["Player_"+key+"_hasCutPeg"] = Convert.ToInt32(pState.GetHasCutPeg());
			playerState["Player_"+key+"_pegOffsets"] = pState.GetPegOffsets();
			playerState["Player_"+key+"_pegNumbers"] = pState.GetPegNumbers();
			playerState["Player_"+key+"_lockedPegNumbers"] = pState.GetLockedPegNumbers();
			playerState["Player_"+key+"_unlockedPegNumbers"] = pState.GetUnlockedPegNumbers();
			playerState["Player_"+key+"_homePegNumbers"] = pState.GetHomePegNumbers();
			playerState["Player_"+key+"_playerPosition"] = pState.GetPlayerPosition();
			playerState["CurrentTurnPlayer"] = _CurrentTurnPlayerID;
			playerState["CurrentTurnPhase"] = this._CurrentTurnPhase;
			playerState["GameID"] = AnalyticsState.getInstance()._gameID;
		}

		return playerState;
	}

	public void LoadPlayerState(string filePath )
	{
		var loadedState = LoadStateFromFile(filePath);
		foreach(KeyValuePair<string, object> entry in loadedState)
		{
			// Only the three global keys lack the player ID segment that the split below relies
			// on.
			if(entry.Key != "CurrentTurnPlayer" && entry.Key != "CurrentTurnPhase" && entry.Key != "GameID")
			{
				int playerID = int.Parse(entry.Key.Split('_')[1]);
				string type = entry.Key.Split('_')[2];
				var val = entry.Value;

				// Position and the cut flag are not restored here; the cut flag is handled by the
				// service that creates the game from a file.
				if(type == "playerPosition" || type == "hasCutPeg")
				{

					continue;
				}
					
				// The JSON decoder returns lists of objects, so each item is converted to int. The
				// pegNumbers and the locked, unlocked and home lists are parsed but not applied,
				// because they are derived from the offsets.
				List<int> l = new List<int>();
				var vlist = entry.Value as List<object>;
				foreach(var item in vlist)
				{
					l.Add(Convert.ToInt32(item));
				}
				if(type == "diceHistory")
				{
					this._PlayerState[playerID].SetDiceHistory(l);
				}
				else if(type == "allDiceRolls")
				{
					this._PlayerState[playerID].SetAllDiceRolls(l);
				}
				else if(type == "pegOffsets")
				{
					this._PlayerState[playerID].SetPegOffsets(l);
				}

			}
		}

		// Throws if the file has no GameID entry, which happens when it was saved with no players.
		AnalyticsState.getInstance()._gameID = loadedState["GameID"].ToString();

		Debug.Log("Loaded state data");
	}

	public static Dictionary<string, object> LoadStateFromFile(string filePath)
	{
		var fileContent = File.ReadAllText(filePath);

		// The "as" cast yields null when the file's top-level JSON is not an object.
		Dictionary<string, object> playerState = Json.Decode(fileContent) as Dictionary<string, object>;

		return playerState;
	}


}
