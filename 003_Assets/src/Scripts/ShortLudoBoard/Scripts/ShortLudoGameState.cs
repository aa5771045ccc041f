/*
 * Holds the per-player Short Ludo state (dice rolls, peg offsets, cut and home-entry flags, board
 * position) plus the current turn player and phase, and keeps a static dictionary snapshot of it
 * for saving. Players are registered with SetupPlayerID, which builds a PlayerState with PegCounts
 * pegs, all at offset 0. Every other per-player method indexes the dictionary by ID, so an
 * unregistered ID throws KeyNotFoundException. Each method that changes dice, peg offsets or turn
 * data rebuilds the snapshot through GetPlayerState, and GetStateData returns it. LoadPlayerState
 * reads that same key layout back from a JSON file into players that are already set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

public class ShortLudoGameState : ScriptableObject
{
    /// <summary>
    /// The current turn player and phase are only stored here and written into the snapshot;
    /// nothing else in this class reads them.
    /// </summary>
    private int _CurrentTurnPlayerID;
    private ShortLudoTurnPhase _CurrentTurnPhase;
    private readonly Dictionary<int, PlayerState> _PlayerState = new Dictionary<int, PlayerState>();
    public const int PegCounts = 2;
	public const int DoorStepCellOffset = 1;
    /// <summary>
    /// Static, so every instance shares one snapshot; it is replaced whole after each mutating
    /// call, never edited in place.
    /// </summary>
    private static Dictionary<string, object> _PlayerStateToSave = new Dictionary<string, object>();
    
    [Serializable]
    public class PlayerState
    {
        [SerializeField]
        private int _PlayerID;
        [SerializeField]
        private ShortLudoPlayerPosition _PlayerPosition;
        [SerializeField]
        private bool _HasCutPeg = false;
        /// <summary>
        /// One flag per peg, indexed by peg number 0..PegCounts-1; any other index throws
        /// IndexOutOfRangeException.
        /// </summary>
        [SerializeField]
        private bool[] _CanPegGoToHome = new bool[PegCounts];
        /// <summary>
        /// _DiceHistory holds rolls not yet used for a move and shrinks as they are consumed;
        /// _AllDiceRolls only grows, and it is what the six-streak checks read.
        /// </summary>
        [SerializeField]
        private int[] _DiceHistory = new int[] { };
        [SerializeField]
        private int[] _AllDiceRolls= new int[] { };
        /// <summary>
        /// _PegNumbers and _PegOffsets are parallel arrays: the offset at index i belongs to the
        /// peg number at index i.
        /// </summary>
        [SerializeField]
        private int[] _PegNumbers = new int[] { };
        [SerializeField]
        private int[] _PegOffsets = new int[] { };
        /// <summary>
        /// Offset 0 means locked, 1..38 means on the board, and exactly 39 means home; an offset
        /// above 39 falls into none of the three peg lists. This is a mutable static, so changing
        /// it reclassifies every player's pegs.
        /// </summary>
        public static int HOMEOFFSET = 39;
        /// <summary>
        /// Returns a new array one element longer, with the value at the end; the passed array is
        /// unchanged, so the caller must store the result. It is used for peg arrays as well as
        /// dice.
        /// </summary>
        public int[] AddToStateArray(int diceRoll, int[] stateArray)
        {
            List<int> tempList = stateArray.ToList();
            tempList.Add(diceRoll);
            stateArray = tempList.ToArray();
            return stateArray;
        }

        /// <summary>
        /// Both getters return a new list, so editing it does not change the state.
        /// </summary>
        public List<int> GetDiceHistory()
        {
            return _DiceHistory.ToList();
        }

        public List<int> GetAllDiceRolls()
        {
            return _AllDiceRolls.ToList();
        }

        public void SaveDiceRoll(int diceRoll)
        {
            _DiceHistory = AddToStateArray(diceRoll, _DiceHistory);
            _AllDiceRolls = AddToStateArray(diceRoll, _AllDiceRolls);
        }

        /// <summary>
        /// Removes only the first matching roll, e.g. [6,3,6] minus 6 gives [3,6]; a value that is
        /// not present leaves the history as it is. _AllDiceRolls is untouched.
        /// </summary>
        public void ConsumeDiceRoll(int diceRoll)
        {
            var tempList = _DiceHistory.ToList();
            tempList.Remove(diceRoll);
            _DiceHistory = tempList.ToArray();
        }

        public void SetPlayerID(int playerID)
        {
            _PlayerID = playerID;
        }

        public void SetPlayerPosition(ShortLudoPlayerPosition playerPosition)
        {
            _PlayerPosition = playerPosition;
        }

        public void SetHasCutPeg()
        {
            _HasCutPeg = true;
        }

        public void SetCanPegGoToHome(int pegNumber, bool value)
        {
            _CanPegGoToHome[pegNumber] = value;
        }

        public ShortLudoPlayerPosition GetPlayerPosition()
        {
            return _PlayerPosition;
        }

        public bool GetHasCutPeg()
        {
            return _HasCutPeg;
        }

        public bool GetCanPegGoToHome(int pegNumber)
        {
            return _CanPegGoToHome[pegNumber];
        }

        public int GetPlayerID()
        {
            return _PlayerID;
        }

        /// <summary>
        /// With PegCounts 2 this yields numbers [0,1] and offsets [0,0]. Each call appends another
        /// PegCounts entries; SetupPlayerID calls it once, on a fresh state.
        /// </summary>
        public void InitPegs()
        {
            for(var i = 0; i < PegCounts; i++)
            {
                _PegNumbers = AddToStateArray(i, _PegNumbers);
                _PegOffsets = AddToStateArray(0, _PegOffsets);
            }
        }

        /// <summary>
        /// Filtering goes by the offset at the same index, so the returned values are peg numbers,
        /// not indexes.
        /// </summary>
        public List<int> GetLockedPegNumbers()
        {
            return _PegNumbers.ToList().Where((pn, idx) => _PegOffsets[idx] == 0).ToList();
        }

        public List<int> GetUnlockedPegNumbers()
        {
            return _PegNumbers.ToList().Where((pn, idx) => _PegOffsets[idx] > 0 && _PegOffsets[idx] < HOMEOFFSET).ToList();
        }

        public List<int> GetHomePegNumbers()
        {
            return _PegNumbers.ToList().Where((pn, idx) => _PegOffsets[idx] == HOMEOFFSET).ToList();
        }

        /// <summary>
        /// Finds the index of the peg number and reads the offset there; an unknown peg number
        /// gives index -1, and the list indexer then throws ArgumentOutOfRangeException.
        /// </summary>
        public int GetPegOffset(int pegNumber)
        {
            var pegNumbers = _PegNumbers.ToList();
            var listOffset = _PegOffsets.ToList();
            return listOffset[pegNumbers.FindIndex(x => x == pegNumber)];
        }

        /// <summary>
        /// Stores a new array instead of editing in place, so an array returned earlier by
        /// GetPegOffsets keeps the old values. That includes the array held in the save snapshot.
        /// </summary>
        public void SetPegOffset(int pegNumber, int offset)
        {
            var pegNumbers = _PegNumbers.ToList();
            var pegOffsets = _PegOffsets.ToList();
            pegOffsets[pegNumbers.FindIndex(x => x == pegNumber)] = offset;
            _PegOffsets = pegOffsets.ToArray();
        }

        public void ClearDiceHistory()
        {
            if(_DiceHistory.ToList().Count > 0)
            {
                _DiceHistory = new int[] { };
            }
        }

        /// <summary>
        /// Checks the last three entries of _AllDiceRolls; on a match it also consumes three sixes
        /// from _DiceHistory. Example: all rolls [3,6,6,6] with history [6,6,6] returns true and
        /// leaves the history empty. A repeated call returns true again and removes whatever sixes
        /// remain.
        /// </summary>
        public bool IsTripleSixes()
        {
            var diceRollCount = _AllDiceRolls.ToList().Count;
            if (diceRollCount >= 3)
            {
                if (_AllDiceRolls[diceRollCount - 1] == 6 && 
                    _AllDiceRolls[diceRollCount - 2] == 6 &&
                    _AllDiceRolls[diceRollCount - 3] == 6
                    )
                {
                    for(var i = 0; i < 3; i++)
                    {
                        ConsumeDiceRoll(6);
                    }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Same check over the last two rolls, but it has no side effect on the history.
        /// </summary>
        public bool IsDoubleSixes()
        {
            var diceRollCount = _AllDiceRolls.ToList().Count;
            if (diceRollCount >= 2)
            {
                if (_AllDiceRolls[diceRollCount - 1] == 6 && _AllDiceRolls[diceRollCount - 2] == 6)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        public bool IsPegHome(int pegNumber)
        {
            return GetPegOffset(pegNumber) == HOMEOFFSET;
        }

        /// <summary>
        /// Both return the backing arrays themselves, not copies.
        /// </summary>
        public int[] GetPegNumbers()
        {
            return _PegNumbers;
        }

        public int[] GetPegOffsets()
        {
            return _PegOffsets;
        }

        /// <summary>
        /// These setters replace arrays wholesale when a saved state is loaded. The list given to
        /// SetPegOffsets must match _PegNumbers in length, because the peg queries read offsets by
        /// position.
        /// </summary>
        public void SetDiceHistory(List<int> diceHistory)
        {
            _DiceHistory = diceHistory.ToArray();
        }

        public void SetAllDiceRolls(List<int> allDiceRolls)
        {
            _AllDiceRolls = allDiceRolls.ToArray();
        }

        public void SetPegOffsets(List<int> pegOffsets)
        {
            _PegOffsets = pegOffsets.ToArray();
        }
    }

    public static Dictionary<string, object> GetStateData()
    {
        return _PlayerStateToSave;
    }

    /// <summary>
    /// A duplicate ID is logged and the existing state is kept; the newly built PlayerState is then
    /// dropped.
    /// </summary>
    public void SetupPlayerID(int playerID, ShortLudoPlayerPosition playerPosition)
    {
        var playerState = new PlayerState();
        playerState.SetPlayerID(playerID);
        playerState.InitPegs();
        playerState.SetPlayerPosition(playerPosition);
        if (_PlayerState != null)
        {
            if (!_PlayerState.ContainsKey(playerID))
            {
                _PlayerState.Add(playerID, playerState);
            }
            else
            {
                LudoLogger.DuplicateKeyException("ShortLudoGameState", "SetupPlayerID", "_PlayerState");
            }
        }
        else
        {
            LudoLogger.LogNullException("ShortLudoGameState", "SetupPlayerID", "_PlayerState");
        }
    }

    public bool IsPlayerIDSetup(int playerID)
    {
        return _PlayerState.ContainsKey(playerID);
    }

    public ShortLudoPlayerPosition PlayerPositionFromPlayerID(int playerID)
    {
        return _PlayerState[playerID].GetPlayerPosition();
    }

    public bool HasCutPegFromPlayerID(int playerID)
    {
        return _PlayerState[playerID].GetHasCutPeg();
    }

    public bool GetCanPegGoToHomeForPlayer(int playerID, int pegNumber)
    {
        return _PlayerState[playerID].GetCanPegGoToHome(pegNumber);
    }

    public void SetHasCutPegForPlayer(int playerID)
    {
        _PlayerState[playerID].SetHasCutPeg();
    }

    /// <summary>
    /// Sets the same flag on every one of the player's PegCounts pegs.
    /// </summary>
    public void SetCanPegGoToHomeForPlayer(int playerID, bool value, bool isShort = false)
    {
        for (var i = 0; i < PegCounts; i++)
        {
            _PlayerState[playerID].SetCanPegGoToHome(i, value);
        }
    }

    public int PlayerHomePegNumbers(int playerID)
    {
        return _PlayerState[playerID].GetHomePegNumbers().Count();
    }

    /// <summary>
    /// Returns the ID of the first player found at that position in dictionary order, or -1 if no
    /// player is there.
    /// </summary>
    public int PlayerIDForPlayerPosition(ShortLudoPlayerPosition position)
    {
        foreach (var id in _PlayerState.Keys)
        {
            if (position == _PlayerState[id].GetPlayerPosition())
            {
                return _PlayerState[id].GetPlayerID();
            }
        }
        return -1;
    }

    public List<int> DiceHistoryForPlayer(int playerID)
    {
        return _PlayerState[playerID].GetDiceHistory();
    }

    public void ConsumeDiceRollForPlayer(int playerID, int diceRoll)
    {
        _PlayerState[playerID].ConsumeDiceRoll(diceRoll);
        // Each mutating wrapper refreshes the static snapshot right after the change, so
        // GetStateData reflects it.
        _PlayerStateToSave = GetPlayerState();
    }

    public void SaveDiceRollForPlayer(int playerID, int val)
    {
        _PlayerState[playerID].SaveDiceRoll(val);
        _PlayerStateToSave = GetPlayerState();
    }

    public void SetCurrentTurnPlayerID(int playerID)
    {
        _CurrentTurnPlayerID = playerID;
        _PlayerStateToSave = GetPlayerState();
    }

    public void SetCurrentTurnPhase(ShortLudoTurnPhase phase)
    {
        _CurrentTurnPhase = phase;
        _PlayerStateToSave = GetPlayerState();
    }

    public List<int> LockedPegNumbersForPlayer(int playerID)
    {
        return _PlayerState[playerID].GetLockedPegNumbers();
    }

    public List<int> UnlockedPegNumbersForPlayer(int playerID)
    {
        return _PlayerState[playerID].GetUnlockedPegNumbers();
    }

    public int PegOffsetForPlayer(int playerID, int pegNumber)
    {
        return _PlayerState[playerID].GetPegOffset(pegNumber);
    }

    public void SetPegOffsetForPlayer(int playerID, int pegNumber, int pegOffset)
    {
        _PlayerState[playerID].SetPegOffset(pegNumber, pegOffset);
        _PlayerStateToSave = GetPlayerState();
    }

    public bool IsPegLocked(int playerID, int pegNumber)
    {
        return LockedPegNumbersForPlayer(playerID).Contains(pegNumber);
    }

    public bool IsTripleSixes(int playerID)
    {
        return _PlayerState[playerID].IsTripleSixes();
    }

    public bool IsDoubleSixes(int playerID)
    {
        return _PlayerState[playerID].IsDoubleSixes();
    }

    public bool IsPegHome(int playerID, int pegNumber)
    {
        return _PlayerState[playerID].IsPegHome(pegNumber);
    }

    public void ClearDiceHistoryForPlayer(int playerID)
    {
        _PlayerState[playerID].ClearDiceHistory();
        _PlayerStateToSave = GetPlayerState();
    }

    /// <summary>
    /// Keys follow Player_{id}_{property}, e.g. Player_2_pegOffsets, and hasCutPeg is stored as 0
    /// or 1. The dice and peg lists are fresh copies, but pegOffsets and pegNumbers are the live
    /// arrays.
    /// </summary>
    public Dictionary<string, object> GetPlayerState()
    {
        var state = new Dictionary<string, object>();
        foreach (var player in _PlayerState)
        {
            var playerID = player.Key;
            var playerState = player.Value;
            state["Player_" + playerID + "_diceHistory"] = playerState.GetDiceHistory();
            state["Player_" + playerID + "_allDiceRolls"] = playerState.GetAllDiceRolls();
            state["Player_" + playerID + "_hasCutPeg"] = Convert.ToInt32(playerState.GetHasCutPeg());
            state["Player_" + playerID + "_pegOffsets"] = playerState.GetPegOffsets();
            state["Player_" + playerID + "_pegNumbers"] = playerState.GetPegNumbers();
            state["Player_" + playerID + "_lockedPegNumbers"] = playerState.GetLockedPegNumbers();
            state["Player_" + playerID + "_unlockedPegNumbers"] = playerState.GetUnlockedPegNumbers();
            state["Player_" + playerID + "_homePegNumbers"] = playerState.GetHomePegNumbers();
            state["Player_" + playerID + "_playerPosition"] = playerState.GetPlayerPosition();
            // The turn and game ID keys are written inside the loop, so with no players set up the
            // result has none of them.
            state["CurrentTurnPlayer"] = _CurrentTurnPlayerID;
            state["CurrentTurnPhase"] = _CurrentTurnPhase;
            state["GameID"] = AnalyticsState.getInstance()._gameID;
        }
        return state;
    }

    /// <summary>
    /// Every player ID in the file must already be set up, or indexing throws KeyNotFoundException;
    /// the file must also contain the GameID key.
    /// </summary>
    public void LoadPlayerState(string filePath)
    {
        var stateMap = LoadStateFromFile(filePath);
        foreach(var keyVal in stateMap)
        {
            if (keyVal.Key != "CurrentTurnPlayer" && keyVal.Key != "CurrentTurnPhase" && keyVal.Key != "GameID")
            {
                // The key Player_2_pegOffsets splits into Player, 2 and pegOffsets, giving ID 2
                // and property pegOffsets.
                var playerID = int.Parse(keyVal.Key.Split('_')[1]);
                var property = keyVal.Key.Split('_')[2];
                var value = keyVal.Value;
                // Position and the cut flag are not list values, so they are skipped before the
                // list cast.
                if (property == "playerPosition" || property == "hasCutPeg") continue;
                var valList = new List<int>();
                // The JSON decoder returns arrays as List<object> holding boxed numbers, so each
                // element goes through Convert.ToInt32.
                foreach (var val in keyVal.Value as List<object>)
                {
                    valList.Add(Convert.ToInt32(val));
                }
                // Only dice history, all rolls and peg offsets are restored. The locked, unlocked
                // and home lists are recomputed from the offsets, and peg numbers come from
                // InitPegs.
                if(property == "diceHistory")
                {
                    _PlayerState[playerID].SetDiceHistory(valList);
                } else if(property == "allDiceRolls")
                {
                    _PlayerState[playerID].SetAllDiceRolls(valList);
                }
                else if(property == "pegOffsets")
                {
                    _PlayerState[playerID].SetPegOffsets(valList);
                }
            }
        }
        AnalyticsState.getInstance()._gameID = stateMap["GameID"].ToString();
        Debug.Log("Loaded state data");
    }

    public static Dictionary<string, object> LoadStateFromFile(string filePath)
    {
        var fileContent = System.IO.File.ReadAllText(filePath);
        var stateMap = BestHTTP.JSON.Json.Decode(fileContent) as Dictionary<string, object>;
        return stateMap;
    }
}
