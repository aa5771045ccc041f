/*
 * Keeps per-player Ludo state in nested PlayerState objects keyed by player ID: dice rolls, the
 * progress offsets of four pegs, and gem counts. It can also flatten that state into a
 * string-keyed dictionary for saving. Players must be registered with SetupPlayerID before any
 * other per-player call, because every lookup indexes the dictionary directly. The dice, turn and
 * peg-offset mutators rebuild the static _PlayerStateToSave snapshot through GetPlayerState, and
 * GetStateData hands that snapshot out. LoadPlayerState reads a JSON file written in the same key
 * scheme back onto players that are already registered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using UnityEngine.SceneManagement;

public class TreasureLudoGameState : ScriptableObject
{
    /// <summary>
    /// Static, so every instance shares one snapshot. Mutators replace it with a new dictionary
    /// from GetPlayerState rather than editing it in place.
    /// </summary>
    private static Dictionary<string, object> _PlayerStateToSave = new Dictionary<string, object>();

    /// <summary>
    /// Number of pegs InitPegs creates per player; peg numbers run from 0 to PegCounts - 1.
    /// </summary>
    public const int PegCounts = 4;
    public const int DoorStepCellOffset = 1;

    public static Dictionary<string, object> GetStateData()
    {
        return _PlayerStateToSave;
    }

    int _CurrentTurnPlayerID;
    TreasureLudoTurnPhase _CurrentTurnPhase;

    /// <summary>
    /// Peg data lives in two parallel arrays: the peg number at an index pairs with the offset at
    /// the same index. Dice rolls are kept twice: _DiceHistory holds rolls not yet used for a move,
    /// and _AllDiceRolls keeps every roll saved.
    /// </summary>
    [Serializable]
    public class PlayerState
    {
        [SerializeField]
        int _PlayerID;
        [SerializeField]
        TreasureLudoPlayerPosition _PlayerPosition;
        /// <summary>
        /// Gems gathered since the last ConsumeGems call. ConsumeGems moves this total onto
        /// _GemsHistory and restarts the count.
        /// </summary>
        int _GemsThisBall;
        int _TotalGems;
        [SerializeField]
        int[] _DiceHistory = new int[0];
        [SerializeField]
        int[] _AllDiceRolls = new int[0];
        [SerializeField]
        int[] _PegNumbers = new int[0];
        [SerializeField]
        int[] _PegOffsets = new int[0];

        int[] _GemsHistory = new int[0];
        /// <summary>
        /// An offset of 0 means locked, 1 to HOMEOFFSET - 1 means on the track, and exactly
        /// HOMEOFFSET means home. For example, offsets {0, 12, 57, 3} give locked [0], unlocked [1,
        /// 3] and home [2].
        /// </summary>
        public static int HOMEOFFSET = 57;


        /// <summary>
        /// Returns a new array with the value appended and leaves the passed array as it is, so
        /// callers must store the result.
        /// </summary>
        public int[] AddToStateArray(int diceRoll, int[] stateArray)
        {
            var Temp = stateArray.ToList();
            Temp.Add(diceRoll);

            stateArray = Temp.ToArray();

            return stateArray;
        }

        public List<int> GetDiceHistory()
        {
            return _DiceHistory.ToList();
        }

        public List<int> GetAllDiceRolls()
        {
            return _AllDiceRolls.ToList();
        }

        /// <summary>
        /// The roll goes into both arrays, so it can be spent on a move and also counts toward the
        /// six checks.
        /// </summary>
        public void SaveDiceRoll(int diceRoll)
        {
            this._DiceHistory = AddToStateArray(diceRoll, this._DiceHistory);
            _AllDiceRolls = AddToStateArray(diceRoll, _AllDiceRolls);
        }

        void UpdateGems(int gems)
        {
            _GemsThisBall += gems;
            _TotalGems += gems;
        }

        public int GetTotalGems()
        {
            return _TotalGems;
        }

        /// <summary>
        /// Starts a new gem batch. The previous batch total is pushed onto _GemsHistory, the batch
        /// counter resets, and then the new gems are added to both counters. ConsumePickChest adds
        /// to the current batch instead.
        /// </summary>
        public void ConsumeGems(int gems)
        {
            _GemsHistory = AddToStateArray(_GemsThisBall, _GemsHistory);
            _GemsThisBall = 0;
            UpdateGems(gems);
        }

        public void ConsumePickChest(int gems)
        {
            UpdateGems(gems);
        }

        /// <summary>
        /// List.Remove drops only the first matching roll and does nothing if the value is absent.
        /// _AllDiceRolls is not changed.
        /// </summary>
        public void ConsumeDiceRoll(int diceRoll)
        {
            var tempHistory = _DiceHistory.ToList();
            tempHistory.Remove(diceRoll);
            _DiceHistory = tempHistory.ToArray();
        }

        public void SetPlayerID(int playerID)
        {
            _PlayerID = playerID;
        }

        public void SetPlayerPosition(TreasureLudoPlayerPosition playerPosition)
        {
            _PlayerPosition = playerPosition;
        }

        public TreasureLudoPlayerPosition GetPlayerPosition()
        {
            return _PlayerPosition;
        }

        public int GetPlayerID()
        {
            return _PlayerID;
        }

        /// <summary>
        /// Appends rather than overwrites, so it expects the empty arrays of a new PlayerState.
        /// Afterwards the peg numbers are 0..3 and every offset is 0.
        /// </summary>
        public void InitPegs()
        {
            for (var i = 0; i < PegCounts; i++)
            {
                _PegNumbers = AddToStateArray(i, _PegNumbers);
                _PegOffsets = AddToStateArray(0, _PegOffsets);
            }
        }

        public List<int> GetLockedPegNumbers()
        {
            // The indexed overload of Where tests each peg number against the offset at the same
            // position.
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
        /// FindIndex returns -1 for an unknown peg number, and indexing with -1 throws
        /// ArgumentOutOfRangeException; SetPegOffset behaves the same way.
        /// </summary>
        public int GetPegOffset(int pegNumber)
        {
            return _PegOffsets.ToList()[_PegNumbers.ToList().FindIndex(x => x == pegNumber)];
        }

        /// <summary>
        /// Builds and assigns a new array, so an array returned earlier by GetPegOffsets, such as
        /// one held in a saved snapshot, keeps its old values.
        /// </summary>
        public void SetPegOffset(int pegNumber, int offset)
        {
            var newPegOffsets = _PegOffsets.ToList();
            newPegOffsets[_PegNumbers.ToList().FindIndex(x => x == pegNumber)] = offset;

            _PegOffsets = newPegOffsets.ToArray();
        }

        /// <summary>
        /// Clears only the unused rolls. _AllDiceRolls keeps growing, so the six checks can see
        /// rolls made before a clear.
        /// </summary>
        public void ClearDiceHistory()
        {
            if (_DiceHistory.ToList().Count > 0)
            {
                _DiceHistory = new int[0];
            }
        }

        /// <summary>
        /// Checks the last three entries of _AllDiceRolls. When all three are 6, it also removes
        /// three 6s from _DiceHistory so they cannot be spent on moves. For example, rolls [2, 6,
        /// 6, 6] return true and drop the three 6s from the unused rolls.
        /// </summary>
        public bool IsTripleSixes()
        {
            var total = _AllDiceRolls.ToList().Count;
            if (total >= 3)
            {
                var temp1 = _AllDiceRolls[total - 1];
                var temp2 = _AllDiceRolls[total - 2];
                var temp3 = _AllDiceRolls[total - 3];

                if (temp1 == 6 && temp2 == 6 && temp3 == 6)
                {
                    for (int i = 0; i < 3; i++)
                    {
                        ConsumeDiceRoll(6);
                    }
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same test over the last two rolls, but nothing is removed.
        /// </summary>
        public bool IsDoubleSixes()
        {
            var total = _AllDiceRolls.ToList().Count;
            if (total >= 2)
            {
                var temp1 = _AllDiceRolls[total - 1];
                var temp2 = _AllDiceRolls[total - 2];

                if (temp1 == 6 && temp2 == 6)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        public bool IsPegHome(int pegNumber)
        {
            return GetPegOffset(pegNumber) == HOMEOFFSET;
        }

        /// <summary>
        /// Returns the internal array itself rather than a copy.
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
        /// These setters are used by LoadPlayerState. A list given to SetPegOffsets needs one entry
        /// per peg so the parallel-array lookups stay aligned.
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

    Dictionary<int, PlayerState> _PlayerState = new Dictionary<int, PlayerState>();

    /// <summary>
    /// Dictionary.Add throws ArgumentException when the ID is already registered; IsPlayerIDSetup
    /// can be checked first.
    /// </summary>
    public void SetupPlayerID(int playerID, TreasureLudoPlayerPosition playerPosition)
    {
        PlayerState playerStateForID = new PlayerState();
        playerStateForID.SetPlayerID(playerID);
        playerStateForID.InitPegs();
        playerStateForID.SetPlayerPosition(playerPosition);
        _PlayerState.Add(playerID, playerStateForID);
    }

    public bool IsPlayerIDSetup(int playerID)
    {
        return _PlayerState.ContainsKey(playerID);
    }

    public TreasureLudoPlayerPosition PlayerPositionFromPlayerID(int playerID)
    {
        var playerPosition = _PlayerState[playerID].GetPlayerPosition();
        return playerPosition;
    }

    public int PlayerHomePegNumbers(int playerID)
    {
        var playerNumber = _PlayerState[playerID].GetHomePegNumbers().Count();
        return playerNumber;
    }

    /// <summary>
    /// Searches the registered players and returns the ID of the first one whose position matches,
    /// or -1 when none does.
    /// </summary>
    public int PlayerIDForPlayerPosition(TreasureLudoPlayerPosition position)
    {
        foreach (var playerID in _PlayerState.Keys)
        {
            if (position == _PlayerState[playerID].GetPlayerPosition())
            {
                return _PlayerState[playerID].GetPlayerID();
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

    public void SetCurrentTurnPhase(TreasureLudoTurnPhase phase)
    {
        _CurrentTurnPhase = phase;
        _PlayerStateToSave = GetPlayerState();
    }

    /// <summary>
    /// Unlike the dice, turn and peg-offset methods, the two gem methods do not refresh
    /// _PlayerStateToSave.
    /// </summary>
    public void ConsumeGemsForPlayer(int playerID, int gems)
    {
        _PlayerState[playerID].ConsumeGems(gems);
    }

    public void ConsumePickChestForPlayer(int playerID, int gems)
    {
        _PlayerState[playerID].ConsumePickChest(gems);
    }

    public int GemsForPlayer(int playerID)
    {
        return _PlayerState[playerID].GetTotalGems();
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

    /// <summary>
    /// A peg counts as locked exactly when its offset is 0.
    /// </summary>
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
    /// Each player gets keys of the form Player_&lt;id&gt;_&lt;field&gt;; for example, player 2's
    /// offsets are stored under "Player_2_pegOffsets". The turn player, turn phase and game ID are
    /// written inside the loop, so those three keys are missing when no player is set up. The
    /// locked, unlocked and home lists are recomputed from the offsets on each call.
    /// </summary>
    public Dictionary<string, object> GetPlayerState()
    {
        var retState = new Dictionary<string, object>();
        foreach (KeyValuePair<int, PlayerState> pair in _PlayerState)
        {
            int playerID = pair.Key;
            PlayerState playerState = pair.Value;

            retState[$"Player_" + playerID.ToString() + "_diceHistory"] = playerState.GetDiceHistory();
            retState[$"Player_" + playerID.ToString() + "_allDiceRolls"] = playerState.GetAllDiceRolls();
            retState[$"Player_" + playerID.ToString() + "_pegOffsets"] = playerState.GetPegOffsets();
            retState[$"Player_" + playerID.ToString() + "_pegNumbers"] = playerState.GetPegNumbers();
            retState[$"Player_" + playerID.ToString() + "_lockedPegNumbers"] = playerState.GetLockedPegNumbers();
            retState[$"Player_" + playerID.ToString() + "_unlockedPegNumbers"] = playerState.GetUnlockedPegNumbers();
            retState[$"Player_" + playerID.ToString() + "_homePegNumbers"] = playerState.GetHomePegNumbers();
            retState[$"Player_" + playerID.ToString() + "_playerPosition"] = playerState.GetPlayerPosition();
            retState[$"Player_" + playerID.ToString() + "_gems"] = playerState.GetTotalGems();

            retState["CurrentTurnPlayer"] = _CurrentTurnPlayerID;
            retState["CurrentTurnPhase"] = _CurrentTurnPhase;

            retState["GameID"] = AnalyticsState.getInstance()._gameID;
        }

        return retState;
    }

    /// <summary>
    /// Players must already be registered, because _PlayerState[playerID] throws for unknown IDs. A
    /// key such as "Player_2_allDiceRolls" splits on '_' into Player, 2 and allDiceRolls, giving ID
    /// 2 and field allDiceRolls. Only diceHistory, allDiceRolls and pegOffsets are applied here.
    /// </summary>
    public void LoadPlayerState(string filePath)
    {
        var stateData = LoadStateFromFile(filePath);

        foreach (var keyValuePair in stateData)
        {
            if (keyValuePair.Key != "CurrentTurnPlayer" && keyValuePair.Key != "CurrentTurnPhase" && keyValuePair.Key != "GameID")
            {
                var playerID = Int32.Parse(keyValuePair.Key.Split('_')[1]);
                var keyName = keyValuePair.Key.Split('_')[2];
                var val = keyValuePair.Value;

                // These two values are not lists, so they are skipped before the List<object> cast
                // below.
                if (keyName == "playerPosition" || keyName == "gems")
                {
                    continue;
                }

                var tempList = new List<int>();
                // Decoded JSON arrays are cast to List<object>, and Convert.ToInt32 turns each
                // numeric element into an int.
                foreach (var item in (keyValuePair.Value as List<object>))
                {
                    tempList.Add(Convert.ToInt32(item));
                }

                if (keyName == "diceHistory")
                {
                    _PlayerState[playerID].SetDiceHistory(tempList);
                }
                else if (keyName == "allDiceRolls")
                {
                    _PlayerState[playerID].SetAllDiceRolls(tempList);
                }
                else if (keyName == "pegOffsets")
                {
                    _PlayerState[playerID].SetPegOffsets(tempList);
                }
            }
        }

        Debug.Log("Loaded state data");
    }

    /// <summary>
    /// Reads the whole file and decodes it with BestHTTP's JSON decoder. The as cast yields null
    /// when the top-level value is not an object.
    /// </summary>
    public static Dictionary<string, object> LoadStateFromFile(string filePath)
    {
        var fileData = System.IO.File.ReadAllText(filePath);
        var fileJsonData = BestHTTP.JSON.Json.Decode(fileData) as Dictionary<string, object>;

        return fileJsonData;
    }
}
