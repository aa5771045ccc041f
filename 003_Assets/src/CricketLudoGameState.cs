/*
 * Keeps the state of a cricket-themed Ludo match: dice rolls, peg positions, runs, wickets and the
 * count of balls left. Each player's data lives in a nested PlayerState keyed by player ID, and
 * the outer class forwards per-player calls to that entry, so a player must be added with
 * SetupPlayerID first or the dictionary lookup throws KeyNotFoundException. Many mutators also
 * rebuild a static snapshot through GetPlayerState, and GetStateData hands that snapshot out for
 * saving. LoadPlayerState reads a saved snapshot back from a JSON file into players that are
 * already set up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BestHTTP.JSON;
using UnityEngine;

public class CricketLudoGameState : ScriptableObject
{
    /// <summary>
    /// Per-player record. _PegNumbers and _PegOffsets are parallel arrays: _PegOffsets[i] is the
    /// offset of peg _PegNumbers[i], and every peg filter below pairs them by index, so both must
    /// keep the same length and order.
    /// </summary>
    [Serializable]
    public class PlayerState
    {
        [SerializeField]
        private int _PlayerID;

        /// <summary>
        /// _DiceHistory holds rolls saved but not yet spent on a move. _AllDiceRolls keeps every
        /// saved roll and is not trimmed by consuming or clearing, so six-streak checks can look
        /// back across turns.
        /// </summary>
        [SerializeField]
        private int[] _DiceHistory = new int[0];
        [SerializeField]
        private int[] _AllDiceRolls = new int[0];

        [SerializeField]
        private CricketLudoPlayerPosition _PlayerPosition;


        [SerializeField]
        private int[] _PegNumbers = new int[0];
        [SerializeField]
        private int[] _PegOffsets = new int[0];

        /// <summary>
        /// These three are not serialized fields. _ScoreThisBall gathers runs until ConsumeScore
        /// moves it into _ScoreHistory as one entry, while _TotalScore is the running sum of all
        /// runs.
        /// </summary>
        private int _ScoreThisBall;
        private int[] _ScoreHistory = new int[0];
        private int _TotalScore;


        /// <summary>
        /// Builds and returns a new array with the value appended and leaves the passed array
        /// unchanged, so a caller must store the result, as each caller here does. It is used for
        /// any int, not only dice rolls.
        /// </summary>
        public int[] AddToStateArray(int diceRoll, int[] stateArray)
        {
            List<int> tempo = stateArray.ToList();
            tempo.Add(diceRoll);
            stateArray = tempo.ToArray();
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
        /// The same roll goes into both lists: the pending one feeds moves, the full one feeds six
        /// detection.
        /// </summary>
        public void SaveDiceRoll(int diceRoll)
        {
            _DiceHistory = AddToStateArray(diceRoll, _DiceHistory);
            _AllDiceRolls = AddToStateArray(diceRoll, _AllDiceRolls);
        }

        private void UpdateScore(int score)
        {
            _ScoreThisBall += score;
            _TotalScore += score;
        }

        /// <summary>
        /// List.Remove drops only the first matching roll and does nothing if the value is absent,
        /// yet the runs are added in either case. Example: pending [6, 3], consume 3 leaves [6] and
        /// adds 3 runs to the ball and the total.
        /// </summary>
        public void ConsumeDiceRoll(int diceRoll)
        {
            List<int> tempo = _DiceHistory.ToList();
            tempo.Remove(diceRoll);
            _DiceHistory = tempo.ToArray();
            UpdateScore(diceRoll);
        }

        /// <summary>
        /// A free-hit result only adds runs and touches no pending roll.
        /// </summary>
        public void ConsumeFreeHit(int result)
        {
            UpdateScore(result);
        }

        /// <summary>
        /// Closes the current ball. Example: 7 runs this ball puts 7 into the history and resets
        /// the counter to 0; the total is not changed, since UpdateScore already counted those
        /// runs.
        /// </summary>
        public void ConsumeScore()
        {
            _ScoreHistory = AddToStateArray(_ScoreThisBall, _ScoreHistory);
            _ScoreThisBall = 0;
        }

        public void ConsumeWicket(int pegNumber)
        {
            SetPegOffset(pegNumber, OutOfBoardOffset);
        }

        public int GetTotalScore()
        {
            return _TotalScore;
        }

        public void SetTotalScore(int score)
        {
            _TotalScore = score;
        }

        public List<int> GetScoreHistory()
        {
            return _ScoreHistory.ToList();
        }

        /// <summary>
        /// Returns the balls of the latest over plus the ball in progress. With 8 recorded balls, 8
        /// % 6 = 2, so the last 2 entries plus the current ball come back; with 6 recorded, the
        /// remainder 0 becomes 6, giving the whole finished over plus the current ball. With no
        /// history, only the current ball's runs are returned.
        /// </summary>
        public List<int> GetScoreHistoryThisOver()
        {
            List<int> tempo = _ScoreHistory.ToList();
            if (tempo.Count > 0)
            {
                int ballsLE = tempo.Count % BallsPerOver;
                if (ballsLE == 0)
                {
                    ballsLE = BallsPerOver;
                }
                tempo = tempo.GetRange(tempo.Count - ballsLE, ballsLE);
            }
            tempo.Add(_ScoreThisBall);
            return tempo;
        }

        public void SetPlayerID(int playerID)
        {
            _PlayerID = playerID;
        }

        public void SetPlayerPosition(CricketLudoPlayerPosition playerPosition)
        {
            _PlayerPosition = playerPosition;
        }

        public CricketLudoPlayerPosition GetPlayerPosition()
        {
            return _PlayerPosition;
        }

        public int GetPlayerID()
        {
            return _PlayerID;
        }


        /// <summary>
        /// Appends, so it expects empty arrays, as on a new PlayerState. The result is numbers [0,
        /// 1, 2, 3] with offsets [1, 1, 0, 0]: pegs 0 and 1 start on the doorstep cell, pegs 2 and
        /// 3 locked.
        /// </summary>
        public void InitPegs()
        {
            for (int i = 0; i < PegCounts; ++i)
            {
                if (i <= 1)
                {
                    _PegNumbers = AddToStateArray(i, _PegNumbers);
                    _PegOffsets = AddToStateArray(DoorStepCellOffset, _PegOffsets);
                }
                else
                {
                    _PegNumbers = AddToStateArray(i, _PegNumbers);
                    _PegOffsets = AddToStateArray(NotUnlockedOffset, _PegOffsets);
                }
            }
        }

        /// <summary>
        /// Rebuilds both arrays from scratch as numbers [0, 1, 2, 3] and offsets [1, -2, -2, -2].
        /// Only peg 0 plays; the others match none of the locked, unlocked or wicket filters.
        /// </summary>
        public void InitPegsForTie()
        {
            _PegNumbers = new int[0];
            _PegOffsets = new int[0];

            _PegNumbers = AddToStateArray(0, _PegNumbers);
            _PegOffsets = AddToStateArray(DoorStepCellOffset, _PegOffsets);

            for (int i = 1; i < PegCounts; ++i)
            {
                _PegNumbers = AddToStateArray(i, _PegNumbers);
                _PegOffsets = AddToStateArray(NotConsideredOffset, _PegOffsets);
            }
        }

        public List<int> GetLockedPegNumbers()
        {
            return _PegNumbers.ToList().Where((pn, idx) => _PegOffsets[idx] == NotUnlockedOffset).ToList();
        }

        /// <summary>
        /// The &gt; 0 test leaves out locked (0), out (-1) and not-considered (-2) pegs.
        /// </summary>
        public List<int> GetUnlockedPegNumbers()
        {
            return _PegNumbers.ToList().Where((pn, idx) => _PegOffsets[idx] > NotUnlockedOffset).ToList();
        }

        public List<int> GetWicketPegs()
        {
            return _PegNumbers.ToList().Where((pn, idx) => _PegOffsets[idx] == OutOfBoardOffset).ToList();
        }

        /// <summary>
        /// FindIndex yields -1 for a peg number not in the array, and indexing with -1 throws
        /// ArgumentOutOfRangeException; SetPegOffset behaves the same way.
        /// </summary>
        public int GetPegOffset(int pegNumber)
        {
            return _PegOffsets.ToList()[_PegNumbers.ToList().FindIndex(x => x == pegNumber)];
        }

        public void SetPegOffset(int pegNumber, int offset)
        {
            List<int> tempo = _PegOffsets.ToList();

            // Offsets above 36 wrap: 37 becomes 37 % 37 + 1 = 1, and 38 becomes 2. Zero and the
            // negative markers pass unchanged.
            if (offset > CricketLudoCellsCount)
            {
                offset = (offset % 37) + 1;
            }

            tempo[_PegNumbers.ToList().FindIndex(x => x == pegNumber)] = offset;
            _PegOffsets = tempo.ToArray();
        }

        /// <summary>
        /// Only pending rolls are cleared; _AllDiceRolls stays so a six streak can span turns.
        /// </summary>
        public void ClearDiceHistory()
        {
            if (_DiceHistory.ToList().Count > 0)
            {
                _DiceHistory = new int[0];
            }
        }

        /// <summary>
        /// Unlike IsDoubleSixes this is not a pure check: when the last three saved rolls are all
        /// sixes it also spends three 6s through ConsumeDiceRoll, so each call that returns true
        /// adds 18 runs to the ball and the total.
        /// </summary>
        public bool IsTripleSixes()
        {
            int historyCount = _AllDiceRolls.ToList().Count;

            if (historyCount >= 3)
            {
                if ((_AllDiceRolls[historyCount - 1] == 6) && (_AllDiceRolls[historyCount - 2] == 6) && (_AllDiceRolls[historyCount - 3] == 6))
                {
                    for (int i = 0; i <= 2; i++)
                    {
                        ConsumeDiceRoll(6);
                    }
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Reads the last two saved rolls only and changes no state.
        /// </summary>
        public bool IsDoubleSixes()
        {
            int historyCount = _AllDiceRolls.ToList().Count;

            if (historyCount >= 2)
            {
                if ((_AllDiceRolls[historyCount - 1] == 6) && (_AllDiceRolls[historyCount - 2] == 6))
                {
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        public bool IsPegAlreadyOut(int pegNumber)
        {
            return GetPegOffset(pegNumber) == OutOfBoardOffset;
        }

        public bool IsPegNotConsidered(int pegNumber)
        {
            return GetPegOffset(pegNumber) == NotConsideredOffset;
        }


        /// <summary>
        /// Both getters return the stored arrays themselves, so writing into them changes this
        /// player's pegs without rebuilding the saved snapshot.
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
        /// Used by LoadPlayerState to put saved lists back as arrays.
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

    /// <summary>
    /// Four pegs per player, 36 board cells, six balls per over; TieBallAdded is how many balls a
    /// tie adds to the match total.
    /// </summary>
    public const int PegCounts = 4;
    public const int CricketLudoCellsCount = 36;
    public const int BallsPerOver = 6;
    public const int TieBallAdded = 3;

    /// <summary>
    /// Peg offset markers: positive values are board cells, 0 is locked, -1 is out (a wicket) and
    /// -2 marks a peg left out of a tie-break.
    /// </summary>
    public const int DoorStepCellOffset = 1;
    public const int NotUnlockedOffset = 0;
    public const int NotConsideredOffset = -2;
    public const int OutOfBoardOffset = -1;

    /// <summary>
    /// _BallsFacedByAll counts completed rounds of turns, added by RoundTripCompleted; GetBallsLeft
    /// subtracts it from _BallsToBePlayed.
    /// </summary>
    private int _CurrentTurnPlayerID;
    private CricketLudoTurnPhase _CurrentTurnPhase;
    private int _BallsFacedByAll;
    private int _BallsToBePlayed;
    private Dictionary<int, PlayerState> _PlayerState = new Dictionary<int, PlayerState>();
    /// <summary>
    /// Static, so one snapshot is shared by every instance. The dice, turn, peg-offset, clear and
    /// round mutators rebuild it; ConsumeScoreForPlayer, ConsumeWicketForPlayer,
    /// ConsumeFreeHitForPlayer and GameTie do not, so their changes appear at the next rebuild.
    /// </summary>
    private static Dictionary<string, object> _PlayerStateToSave = new Dictionary<string, object>();

    /// <summary>
    /// The wicket count that IsAllOut treats as all out: 4 at start, set to 1 by GameTie.
    /// </summary>
    private int AvailableWickets = 4;

    public static Dictionary<string, object> GetStateData()
    {
        return _PlayerStateToSave;
    }

    /// <summary>
    /// Pegs are set up before the entry is added. A duplicate ID is only logged and the existing
    /// entry is kept.
    /// </summary>
    public void SetupPlayerID(int playerID, CricketLudoPlayerPosition playerPosition)
    {
        PlayerState state = new PlayerState();
        state.SetPlayerID(playerID);
        state.InitPegs();
        state.SetPlayerPosition(playerPosition);
        if (_PlayerState != null)
        {
            if (!(_PlayerState.ContainsKey(playerID)))
            {
                _PlayerState.Add(playerID, state);
            }
            else
            {
                LudoLogger.DuplicateKeyException("CricketLudoGameState", "SetupPlayerID", "_PlayerState");
            }
        }
        else
        {
            LudoLogger.LogNullException("CricketLudoGameState", "SetupPlayerID", "_PlayerState");
        }
    }

    public int NumberofActivePlayer()
    {
        return _PlayerState.Count;
    }

    public bool IsPlayerIDSetup(int playerID)
    {
        return _PlayerState.ContainsKey(playerID);
    }


    public CricketLudoPlayerPosition PlayerPositionFromPlayerID(int playerID)
    {
        return _PlayerState[playerID].GetPlayerPosition();
    }

    /// <summary>
    /// Linear scan returning the first player at that position, or -1 if none matches.
    /// </summary>
    public int PlayerIDForPlayerPosition(CricketLudoPlayerPosition position)
    {
        foreach (int key in _PlayerState.Keys)
        {
            if (position == _PlayerState[key].GetPlayerPosition())
            {
                return (_PlayerState[key].GetPlayerID());
            }
        }
        return -1;
    }

    /// <summary>
    /// Sets the total balls for the match, not the balls left.
    /// </summary>
    public void SetBallsFormatch(int balls)
    {
        _BallsToBePlayed = balls;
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

    public void SetCurrentTurnPhase(CricketLudoTurnPhase phase)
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

    public bool IsPegAlreadyOut(int playerID, int pegNumber)
    {
        return _PlayerState[playerID].IsPegAlreadyOut(pegNumber);
    }

    public bool IsPegNotConsidered(int playerID, int pegNumber)
    {
        return _PlayerState[playerID].IsPegNotConsidered(pegNumber);
    }

    public void ConsumeScoreForPlayer(int playerID)
    {
        _PlayerState[playerID].ConsumeScore();
    }

    public int ScoreForPlayer(int playerID)
    {
        return _PlayerState[playerID].GetTotalScore();
    }

    public int GetWicketsForPlayer(int playerID)
    {
        return _PlayerState[playerID].GetWicketPegs().Count();
    }

    public void ConsumeWicketForPlayer(int playerID, int pegNumber)
    {
        _PlayerState[playerID].ConsumeWicket(pegNumber);
    }

    public void ClearDiceHistoryForPlayer(int playerID)
    {
        _PlayerState[playerID].ClearDiceHistory();
        _PlayerStateToSave = GetPlayerState();
    }

    public void ConsumeFreeHitForPlayer(int playerID, int freeHitResult)
    {
        _PlayerState[playerID].ConsumeFreeHit(freeHitResult);
    }

    public List<int> ScoreHistoryForPlayer(int playerID)
    {
        return _PlayerState[playerID].GetScoreHistory();
    }

    public List<int> ScoreHistoryThisOverForPlayer(int playerID)
    {
        return _PlayerState[playerID].GetScoreHistoryThisOver();
    }

    /// <summary>
    /// Called once per completed round, so one "ball" here is one turn for every player.
    /// </summary>
    public void RoundTripCompleted()
    {
        ++_BallsFacedByAll;
        _PlayerStateToSave = GetPlayerState();
    }

    public int GetBallsLeft()
    {
        return _BallsToBePlayed - _BallsFacedByAll;
    }

    /// <summary>
    /// Example: an 18-ball match tied after 15 faced raises faced to 18, then the total to 21, so
    /// GetBallsLeft gives 3; raising faced first makes a tie-break always 3 balls. Only winners'
    /// pegs reset, while the one-wicket limit applies to every player.
    /// </summary>
    public void GameTie(List<int> winnerPlayers)
    {
        if (_BallsFacedByAll < _BallsToBePlayed)
        {
            _BallsFacedByAll = _BallsToBePlayed;
        }
        _BallsToBePlayed = _BallsToBePlayed + TieBallAdded;

        foreach (int i in winnerPlayers)
        {
            _PlayerState[i].InitPegsForTie();
        }

        AvailableWickets = 1;
    }

    /// <summary>
    /// Exact match against AvailableWickets, so after a tie a single wicket ends a player's
    /// innings.
    /// </summary>
    public bool IsAllOut(int playerID)
    {
        return _PlayerState[playerID].GetWicketPegs().Count == AvailableWickets;
    }

    /// <summary>
    /// Keys follow "Player_&lt;id&gt;_&lt;field&gt;". Example: player 2 with 42 runs and 1 wicket
    /// gets "Player_2_scoreAndWicket" = "42-1". The four match-wide keys are written inside the
    /// loop, so they are absent when no player exists.
    /// </summary>
    public Dictionary<string, object> GetPlayerState()
    {
        Dictionary<string, object> gameState = new Dictionary<string, object>();

        foreach (KeyValuePair<int, PlayerState> kvp in _PlayerState)
        {
            int playerID = kvp.Key;
            PlayerState pState = kvp.Value;

            gameState["Player_" + playerID.ToString() + "_diceHistory"] = pState.GetDiceHistory();
            gameState["Player_" + playerID.ToString() + "_allDiceRolls"] = pState.GetAllDiceRolls();
            gameState["Player_" + playerID.ToString() + "_pegOffsets"] = pState.GetPegOffsets();
            gameState["Player_" + playerID.ToString() + "_pegNumbers"] = pState.GetPegNumbers();
            gameState["Player_" + playerID.ToString() + "_lockedPegNumbers"] = pState.GetLockedPegNumbers();
            gameState["Player_" + playerID.ToString() + "_unlockedPegNumbers"] = pState.GetUnlockedPegNumbers();
            gameState["Player_" + playerID.ToString() + "_wicketPegNumbers"] = pState.GetWicketPegs();
            gameState["Player_" + playerID.ToString() + "_playerPosition"] = pState.GetPlayerPosition();
            gameState["Player_" + playerID.ToString() + "_scoreAndWicket"] = pState.GetTotalScore() + "-" + pState.GetWicketPegs().Count;

            gameState["CurrentTurnPlayer"] = _CurrentTurnPlayerID;
            gameState["CurrentTurnPhase"] = _CurrentTurnPhase;
            gameState["BallsLeft"] = GetBallsLeft();
            gameState["GameID"] = AnalyticsState.getInstance()._gameID;
        }
        return gameState;
    }

    /// <summary>
    /// Players must already be set up. Each per-player key is split on '_': "Player_2_pegOffsets"
    /// gives ID 2 and field "pegOffsets". Any exception, including a missing player or a bad value,
    /// is caught and logged as a missing file; entries applied before the failure stay, and the
    /// final log line runs either way.
    /// </summary>
    public void LoadPlayerState(string filePath)
    {
        try
        {
            Dictionary<string, object> loadDict = LoadStateFromFile(filePath);
            foreach (KeyValuePair<string, object> kvp in loadDict)
            {
                if (!(kvp.Key == "CurrentTurnPlayer") &&
                    !(kvp.Key == "CurrentTurnPhase") &&
                    !(kvp.Key == "BallsLeft") &&
                    !(kvp.Key == "GameID"))
                {
                    int playerID = Int32.Parse(kvp.Key.Split('_')[1]);
                    string loadKey = kvp.Key.Split('_')[2];
                    object loadVal = kvp.Value;
                    
                    // For scoreAndWicket only the part before '-' is restored: "42-1" gives a
                    // total of 42. Wickets come back through peg offsets of -1 instead.
                    if ((loadKey == "playerPosition") || (loadKey == "scoreAndWicket"))
                    {
                        _PlayerState[playerID].SetTotalScore(Convert.ToInt32(loadVal.ToString().Split('-')[0]));
                        continue;
                    }

                    // List values are expected to decode as List<object>; Convert.ToInt32 turns
                    // each element into an int whatever numeric type the decoder produced.
                    List<int> tempo = new List<int>();
                    foreach (object x in (kvp.Value as List<object>))
                    {
                        tempo.Add(Convert.ToInt32(x));
                    }

                    // Only these three lists are applied; saved peg numbers and the locked,
                    // unlocked and wicket lists are not read back, since those lists follow from
                    // the offsets.
                    if (loadKey == "diceHistory")
                    {
                        _PlayerState[playerID].SetDiceHistory(tempo);
                    }
                    else if (loadKey == "allDiceRolls")
                    {
                        _PlayerState[playerID].SetAllDiceRolls(tempo);
                    }
                    else if (loadKey == "pegOffsets")
                    {
                        _PlayerState[playerID].SetPegOffsets(tempo);
                    }
                }
            }
        }
        catch (Exception)
        {
            LudoLogger.FileDoesNotExist("CricketLudoGameState", "LoadPlayerState", filePath);
        }
        Debug.Log("Loaded state data");
    }

    /// <summary>
    /// Reads the whole file and decodes it as JSON. The "as" cast yields null when the top level is
    /// not a JSON object, and callers index the result directly.
    /// </summary>
    public static Dictionary<string, object> LoadStateFromFile(string filePath)
    {
        string base64EncodedBytes = System.IO.File.ReadAllText(filePath);
        Dictionary<string, object> loadDict = Json.Decode(base64EncodedBytes) as Dictionary<string, object>;
        return loadDict;
    }
}
