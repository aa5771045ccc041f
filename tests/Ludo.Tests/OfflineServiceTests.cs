using System;
using System.Collections.Generic;
using System.Linq;
using EE;
using UnityEngine;
using Xunit;
using Zenject;

namespace Ludo.Tests
{
    /// <summary>
    /// The four modes' offline services played vs the computer, from CreateGame and BeginGame to GameWon, on the engine's frames.
    /// Each table below stands where the mode's game controller stands: it hears the service's delegate calls and answers
    /// as the controller does once the board has shown them (next frame), moving the local player's first offered peg.
    /// </summary>
    public class OfflineServiceTests : Player
    {
        /// <summary>
        /// The mode in the store, its first-roll flag cleared (so the first roll is the mode's forced one), the smart bots and
        /// dice bias on as Bootstrap sets them at the first launch, the dice seeded.
        /// </summary>
        static void Prepare(ModesState.Modes mode, int seed)
        {
            LPUnidux.LPStore.Dispatch(new SetGameMode.Action { SelectedMode = mode });
            TeldaLio.PersistentDB.getInstance().Set(HardCodedExperiments.SMART_BOT, HardCodedExperiments.Values.SMART_BOT_ENABLE, true);
            TeldaLio.PersistentDB.getInstance().Set(HardCodedExperiments.DICE_BIAS, HardCodedExperiments.Values.DICE_BIAS_ENABLE, true);
            PlayerPrefs.SetInt(mode.ToString(), 0);
            UnityEngine.Random.InitState(seed);
        }

        static int[] Offsets(Dictionary<string, object> state, int player)
        {
            return ((IEnumerable<int>)state["Player_" + player + "_pegOffsets"]).ToArray();
        }

        static T Factory<T>()
        {
            return new DiContainer().Instantiate<T>();
        }

        [Fact]
        public void ClassicVsComputerPlaysToAWinWhereASixUnlocksAndACutSendsThePegHome()
        {
            Prepare(ModesState.Modes.CLASSIC, 3);
            var table = new ClassicTable(Factory<CustomSimpleLudoGameServiceFactory>().Create(PlayerSetupType.VS_COMPUTER_2P), SimpleLudoGameState.GetStateData);
            table.Play(PlayerSetupType.VS_COMPUTER_2P);

            Assert.True(Engine.RunUntil(() => table.Winner >= 0, 600f), string.Join(" ", table.Calls.Skip(table.Calls.Count - 20)));
            Assert.Equal(new[] { "created True", "StartGame", "StartFirstPlayerTurn", "begun" }, table.Calls.Take(4));
            Assert.Equal(new[] { "You", "Musk", "Kalam", "Einstein" }, table.Profiles.Select(p => p.name));
            Assert.Equal(6, table.Rolls[0].Item2);
            Assert.True(table.Unlocks[0].withSix);

            // every peg left its corner on a 6 (which rolls again) or a 1, and stood on its door step
            Assert.NotEmpty(table.Unlocks);
            Assert.All(table.Unlocks, u => Assert.Contains(u.move, new[] { 6, 1 }));
            Assert.All(table.Unlocks, u => Assert.Equal(u.move == 6, u.withSix));
            Assert.All(table.Unlocks, u => Assert.Equal(1, u.offsetAfter));

            // a cut sent the peg back to its corner (offset 0) and gave the cutter another roll
            Assert.NotEmpty(table.Cuts);
            Assert.All(table.Cuts, c => Assert.Equal(0, c.victimOffsetAfter));
            Assert.All(table.Cuts, c => Assert.True(c.rollAgain));

            // the winner has all four pegs home
            var state = SimpleLudoGameState.GetStateData();
            Assert.Equal(new[] { 57, 57, 57, 57 }, Offsets(state, table.Winner));
            Assert.NotEqual(new[] { 57, 57, 57, 57 }, Offsets(state, 1 - table.Winner));
        }

        [Fact]
        public void ShortVsComputerPlaysTwoPegsHomeAndNeverPastTheHomeCell()
        {
            Prepare(ModesState.Modes.SHORT, 4);
            var table = new ShortTable(Factory<CustomShortLudoGameServiceFactory>().Create(PlayerSetupType.VS_COMPUTER_2P));
            table.Play(PlayerSetupType.VS_COMPUTER_2P);

            Assert.True(Engine.RunUntil(() => table.Winner >= 0, 600f), string.Join(" ", table.Calls.Skip(table.Calls.Count - 20)));
            Assert.Equal(6, table.Rolls[0].Item2);
            Assert.NotEmpty(table.Unlocks);
            Assert.All(table.Unlocks, u => Assert.Contains(u.move, new[] { 6, 1 }));
            Assert.NotEmpty(table.Cuts);
            Assert.All(table.Cuts, c => Assert.Equal(0, c.victimOffsetAfter));
            Assert.All(table.Offered, o => Assert.InRange(o, 1, 39));

            var state = ShortLudoGameState.GetStateData();
            Assert.Equal(new[] { 39, 39 }, Offsets(state, table.Winner));
        }

        [Fact]
        public void ShortRulesOnTheClassicBoardMakeAPegCutBeforeItsHomeStretch()
        {
            Prepare(ModesState.Modes.SHORT, 7);
            var table = new ClassicTable(Factory<CustomSimpleLudoGameServiceFactory>().Create(PlayerSetupType.VS_COMPUTER_2P), SimpleLudoGameState.GetStateData);
            table.Play(PlayerSetupType.VS_COMPUTER_2P);

            Assert.True(Engine.RunUntil(() => table.Winner >= 0, 600f), string.Join(" ", table.Calls.Skip(table.Calls.Count - 20)));

            // two pegs start on the door step; a peg that has not cut goes round again instead of into the home stretch (53-57)
            Assert.Equal(new[] { 1, 1 }, table.StartOffsets.Take(2));
            Assert.NotEmpty(table.Wraps);
            Assert.All(table.Wraps, w => Assert.False(w));
            Assert.All(table.Moves.Where(m => m.offsetAfter > 52), m => Assert.True(m.hasCut));
            Assert.NotEmpty(table.Cuts);

            // one peg home wins
            Assert.Single(Offsets(SimpleLudoGameState.GetStateData(), table.Winner), o => o == 57);
        }

        [Fact]
        public void CricketVsComputerCountsBallsRunsAndWicketsToTheResult()
        {
            // two players: 18 balls are bowled, one each time the turn comes round, then the top score wins
            Prepare(ModesState.Modes.CRICKET, 1);
            var table = new CricketTable(Factory<CustomCricketLudoGameServiceFactory>().Create(PlayerSetupType.VS_COMPUTER_2P));
            table.Play(PlayerSetupType.VS_COMPUTER_2P);

            Assert.True(Engine.RunUntil(() => table.Winner >= 0, 600f), string.Join(" ", table.Calls.Skip(table.Calls.Count - 20)));
            Assert.Equal(18, table.BallsForMatch);
            Assert.Equal(2, table.Rolls[0].Item2);
            Assert.Equal(Enumerable.Range(0, 18).Select(i => 17 - i), table.BallsLeft);
            Assert.Equal(0, table.Ties);

            // runs are the dice moved plus free hits (0, 4 or 6); a run-out cell or a cut costs a wicket
            Assert.Empty(table.Mismatches);
            Assert.NotEmpty(table.Runouts);
            Assert.NotEmpty(table.Cuts);
            Assert.NotEmpty(table.FreeHits);
            Assert.All(table.FreeHits, r => Assert.Contains(r, new[] { 0, 4, 6 }));
            Assert.Equal(table.ScoreMap.Values.Max(s => s.Item1), table.ScoreMap[table.Winner].Item1);
            Assert.Single(table.ScoreMap.Values, s => s.Item1 == table.ScoreMap[table.Winner].Item1);

            // the players tied at the top after 18 balls play 3 more, with one wicket each, in their own turn order (here 1 and 2 of 4)
            Prepare(ModesState.Modes.CRICKET, 192);
            table = new CricketTable(Factory<CustomCricketLudoGameServiceFactory>().Create(PlayerSetupType.VS_COMPUTER_4P));
            table.Play(PlayerSetupType.VS_COMPUTER_4P);

            Assert.True(Engine.RunUntil(() => table.Winner >= 0, 600f), string.Join(" ", table.Calls.Skip(table.Calls.Count - 20)));
            Assert.Equal(1, table.Ties);
            Assert.Equal(Enumerable.Range(0, 18).Select(i => 17 - i), table.BallsLeft.Take(18));
            Assert.Equal(new[] { 2, 1, 0 }.Take(table.BallsLeft.Count - 18), table.BallsLeft.Skip(18));
            Assert.Empty(table.Mismatches);
            int tie = table.Calls.IndexOf("GameTie 1,2");
            Assert.All(table.Calls.Skip(tie).Where(c => c.StartsWith("SwitchPlayerTurn")), c => Assert.Contains(c, new[] { "SwitchPlayerTurn 1", "SwitchPlayerTurn 2" }));
            Assert.Contains(table.Winner, new[] { 1, 2 });

            // the 36th cell is on the board for a cut: two corners on, the player's 18th cell is the other's 36th
            var positions = new CricketLudoGameState();
            positions.SetupPlayerID(0, CricketLudoPlayerPosition.BOTTOM_LEFT);
            positions.SetupPlayerID(1, CricketLudoPlayerPosition.TOP_RIGHT);
            Assert.Equal(36, CricketLudoOfflineGameServiceUtils.TransformOffsetForPlayerID(0, 18, 1, positions));
        }

        [Fact]
        public void TreasureVsComputerCollectsGemsAndWinsAtTheGemTarget()
        {
            Prepare(ModesState.Modes.TREASURE, 3);
            var table = new TreasureTable(Factory<CustomTreasureLudoGameServiceFactory>().Create(PlayerSetupType.VS_COMPUTER_2P));
            table.Play(PlayerSetupType.VS_COMPUTER_2P);

            Assert.True(Engine.RunUntil(() => table.Winner >= 0, 600f), string.Join(" ", table.Calls.Skip(table.Calls.Count - 20)));
            Assert.Equal(new[] { 3, 5, 9, 16, 18, 22, 29, 31, 35, 42, 44, 48, 54, 59, 64, 69 }, table.GemPositions);
            Assert.Equal(new[] { 11, 24, 37, 50 }, table.ChestPositions);

            // a gem cell gives 1, a cut 2, home 5, a chest 1 to 3
            Assert.Empty(table.Mismatches);
            Assert.NotEmpty(table.Chests);
            Assert.All(table.Chests, c => Assert.InRange(c, 1, 3));

            // the game ends on the turn a player reaches 20 gems
            Assert.InRange(table.GemMap[table.Winner], 20, 40);
            Assert.All(table.GemMap.Where(g => g.Key != table.Winner), g => Assert.True(g.Value < 20));
            Assert.Equal(0, table.RollsAfterTarget);

            // four players: a peg that lands on another player's two pegs (a block) cuts neither, and earns no gems for them
            Prepare(ModesState.Modes.TREASURE, 4);
            table = new TreasureTable(Factory<CustomTreasureLudoGameServiceFactory>().Create(PlayerSetupType.VS_COMPUTER_4P));
            table.Play(PlayerSetupType.VS_COMPUTER_4P);

            Assert.True(Engine.RunUntil(() => table.Winner >= 0, 600f), string.Join(" ", table.Calls.Skip(table.Calls.Count - 20)));
            Assert.Empty(table.Mismatches);
        }

        /// <summary>What every table keeps: the calls heard, the dice, the end.</summary>
        abstract class Table
        {
            public readonly List<string> Calls = new List<string>();
            public readonly List<Tuple<int, int>> Rolls = new List<Tuple<int, int>>();
            public readonly List<(int player, int peg, int move, bool withSix, int offsetAfter)> Unlocks = new List<(int, int, int, bool, int)>();
            public readonly List<(int cutter, int victim, int victimOffsetAfter, bool rollAgain)> Cuts = new List<(int, int, int, bool)>();
            public readonly List<string> Mismatches = new List<string>();
            public PlayerProfile[] Profiles;
            public int Winner = -1;
            protected int LastMove;

            /// <summary>The controller answers after the board has shown the call: next frame, and not after the game is won.</summary>
            protected void Later(Action work)
            {
                Engine.Post(() =>
                {
                    if (Winner < 0)
                    {
                        work();
                    }
                });
            }

            protected void Heard(string call)
            {
                Calls.Add(call);
            }

            protected Tuple<int, List<int>> FirstOffered(List<Tuple<int, List<int>>> pegMoves)
            {
                return pegMoves.First(pm => pm.Item2.Count > 0);
            }
        }

        /// <summary>What the Classic and Short Ludo tables share: their services' delegates hear the same calls, and the table
        /// answers them the same way through the service's dice, moves and state.</summary>
        abstract class PegTable : Table
        {
            public int[] StartOffsets;

            protected abstract Dictionary<string, object> State();
            protected abstract void RequestDiceRoll(int playerID);
            protected abstract void GetCurrentMoves(int playerID);
            protected abstract void ApplyMove(int player, int peg, int move);

            /// <summary>After the service moved a peg; before its cuts are heard.</summary>
            protected virtual void Moved(int playerID, int pegNumber, int steps)
            {
            }

            protected int Offset(int player, int peg)
            {
                return Offsets(State(), player)[peg];
            }

            protected virtual void Apply(int player, int peg, int move)
            {
                LastMove = move;
                ApplyMove(player, peg, move);
            }

            public void StartFirstPlayerTurn(int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("StartFirstPlayerTurn");
                StartOffsets = Offsets(State(), 0);
                Later(() => RequestDiceRoll(playerID));
            }

            public void SwitchPlayerTurn(int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("SwitchPlayerTurn " + nextPlayerID);
                Later(() => RequestDiceRoll(nextPlayerID));
            }

            public void RollDiceForResult(int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("RollDiceForResult " + playerID + " " + result);
                Rolls.Add(new Tuple<int, int>(playerID, result));
                Later(() =>
                {
                    if (rollAgain) RequestDiceRoll(playerID);
                    else GetCurrentMoves(playerID);
                });
            }

            public void SetCurrentMoves(int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMove, bool cantEnterHomeStretch)
            {
                Heard("SetCurrentMoves " + playerID);
                var choice = FirstOffered(pegMoves);
                Later(() => Apply(playerID, choice.Item1, choice.Item2[0]));
            }

            public void ApplyBotMove(int playerId, Tuple<int, List<int>> pegMoves)
            {
                Heard("ApplyBotMove " + playerId);
                Later(() => Apply(playerId, pegMoves.Item1, pegMoves.Item2[0]));
            }

            public void UnlockPeg(int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("UnlockPeg " + playerID + " " + pegNumber);
                Unlocks.Add((playerID, pegNumber, LastMove, unlockWithSix, Offset(playerID, pegNumber)));
                Later(() =>
                {
                    if (unlockWithSix) RequestDiceRoll(playerID);
                    else GetCurrentMoves(playerID);
                });
            }

            public void MovePeg(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, bool rollDiceAgain, bool enteredHomeOffset, bool enteredsafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("MovePeg " + playerID + " " + pegNumber + " " + steps);
                Moved(playerID, pegNumber, steps);
                foreach (var cut in cutPegs)
                {
                    Cuts.Add((playerID, cut.Item1, Offset(cut.Item1, cut.Item2), rollDiceAgain));
                }
                Later(() =>
                {
                    if (rollDiceAgain) RequestDiceRoll(playerID);
                    else GetCurrentMoves(playerID);
                });
            }

            public void GameWon(int playerID)
            {
                Heard("GameWon " + playerID);
                Winner = playerID;
            }

            public void RestoreGame(PlayerSetupType pst, Dictionary<string, object> gameState, PlayerProfile[] playerProfiles) { Heard("RestoreGame"); }
            public void RollOtherDiceForresult(int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove) { Heard("RollOtherDiceForresult"); }
            public void ShowEmoji(int playerID, EmojiState emoji) { Heard("ShowEmoji"); }
            public void UpdateAudioStatus(int playerID, CallStatus status) { Heard("UpdateAudioStatus"); }
            public void RestoreControl(string restoreFilePath) { Heard("RestoreControl"); }
            public void RestoreGameState(Dictionary<string, object> gameState, PlayerIDMapping _PlayerIDMapping) { Heard("RestoreGameState"); }
            public void StartAudioChat(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatus, bool isAnyRealPlayerExceptMe) { Heard("StartAudioChat"); }
            public void StartAudioChatForRematch(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe) { Heard("StartAudioChatForRematch"); }
            public void SetPlayerProfiles(List<string> ImageUrl, List<int> ImageURlSequence, List<string> PlayersName) { Heard("SetPlayerProfiles"); }
        }

        /// <summary>Stands where EE.SimpleLudoGameController stands.</summary>
        class ClassicTable : PegTable, ISimpleLudoGameServiceDelegate
        {
            readonly ISimpleLudoGameService service;
            readonly Func<Dictionary<string, object>> state;
            public readonly List<(int player, int offsetAfter, bool hasCut)> Moves = new List<(int, int, bool)>();
            public readonly List<bool> Wraps = new List<bool>();

            public ClassicTable(ISimpleLudoGameService service, Func<Dictionary<string, object>> state)
            {
                this.service = service;
                this.state = state;
                service.SetDelegate(this);
            }

            public void Play(PlayerSetupType pst)
            {
                service.CreateGame(pst, (ok, error) => Heard("created " + ok), string.Empty, false);
                service.BeginGame(() => Heard("begun"));
            }

            protected override Dictionary<string, object> State() { return state(); }
            protected override void RequestDiceRoll(int playerID) { service.RequestDiceRoll(playerID); }
            protected override void GetCurrentMoves(int playerID) { service.GetCurrentMoves(playerID); }
            protected override void ApplyMove(int player, int peg, int move) { service.ApplyMove(player, peg, move); }

            public void StartGame(PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null, int myServerPlayerId = 0)
            {
                Heard("StartGame");
                Profiles = playerProfiles;
            }

            protected override void Moved(int playerID, int pegNumber, int steps)
            {
                int after = Offset(playerID, pegNumber);
                bool hasCut = Convert.ToInt32(state()["Player_" + playerID + "_hasCutPeg"]) == 1;
                Moves.Add((playerID, after, hasCut));
                if (after < steps)
                {
                    Wraps.Add(hasCut);
                }
            }
        }

        /// <summary>Stands where ShortLudoGameController stands.</summary>
        class ShortTable : PegTable, IShortLudoGameServiceDelegate
        {
            readonly IShortLudoGameService service;
            public readonly List<int> Offered = new List<int>();

            public ShortTable(IShortLudoGameService service)
            {
                this.service = service;
                service.SetDelegate(this);
            }

            public void Play(PlayerSetupType pst)
            {
                service.CreateGame(pst, (ok, error) => Heard("created " + ok), string.Empty, false);
                service.BeginGame(() => Heard("begun"));
            }

            protected override Dictionary<string, object> State() { return ShortLudoGameState.GetStateData(); }
            protected override void RequestDiceRoll(int playerID) { service.RequestDiceRoll(playerID); }
            protected override void GetCurrentMoves(int playerID) { service.GetCurrentMoves(playerID); }
            protected override void ApplyMove(int player, int peg, int move) { service.ApplyMove(player, peg, move); }

            protected override void Apply(int player, int peg, int move)
            {
                int from = Offset(player, peg);
                Offered.Add(from == 0 ? 1 : from + move);
                base.Apply(player, peg, move);
            }

            public void StartGame(PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null)
            {
                Heard("StartGame");
                Profiles = playerProfiles;
            }
        }

        /// <summary>Stands where CricketLudoGameController stands.</summary>
        class CricketTable : Table, ICricketLudoGameServiceDelegate
        {
            readonly ICricketLudoGameService service;
            readonly int[] runs = new int[4];
            readonly int[] wickets = new int[4];
            public readonly List<int> BallsLeft = new List<int>();
            public readonly List<int> Runouts = new List<int>();
            public readonly List<int> FreeHits = new List<int>();
            public Dictionary<int, Tuple<int, int>> ScoreMap;
            public int BallsForMatch;
            public int Ties;

            public CricketTable(ICricketLudoGameService service)
            {
                this.service = service;
                service.SetDelegate(this);
            }

            public void Play(PlayerSetupType pst)
            {
                service.CreateGame(pst, (ok, error) => Heard("created " + ok), string.Empty, false);
                service.BeginGame(() => Heard("begun"));
            }

            void Expect(string what, int player, int expected, int told)
            {
                if (expected != told)
                {
                    Mismatches.Add(what + " of " + player + ": expected " + expected + ", told " + told);
                }
            }

            void Apply(int player, int peg, int move)
            {
                LastMove = move;
                runs[player] += move;
                service.ApplyMove(player, peg, move);
            }

            public void StartGame(int ballsForMatch, PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, int[] runOutOffsets = null, int[] freeHitOffsets = null, bool isResumeGame = false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null)
            {
                Heard("StartGame");
                BallsForMatch = ballsForMatch;
                Profiles = playerProfiles;
            }

            public void StartFirstPlayerTurn(int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("StartFirstPlayerTurn " + playerID);
                Later(() => service.RequestDiceRoll(playerID));
            }

            public void SwitchPlayerTurn(int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("SwitchPlayerTurn " + nextPlayerID);
                Later(() => service.RequestDiceRoll(nextPlayerID));
            }

            public void RollDiceForResult(int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("RollDiceForResult " + playerID + " " + result);
                Rolls.Add(new Tuple<int, int>(playerID, result));
                Later(() =>
                {
                    if (rollAgain) service.RequestDiceRoll(playerID);
                    else service.GetCurrentMoves(playerID);
                });
            }

            public void SetCurrentMoves(int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMove)
            {
                Heard("SetCurrentMoves " + playerID);
                var choice = FirstOffered(pegMoves);
                Later(() => Apply(playerID, choice.Item1, choice.Item2[0]));
            }

            public void ApplyBotMove(int playerId, Tuple<int, List<int>> pegMoves)
            {
                Heard("ApplyBotMove " + playerId);
                Later(() => Apply(playerId, pegMoves.Item1, pegMoves.Item2[0]));
            }

            public void UnlockPeg(int playerID, int pegNumber, List<int> diceHistory, bool unlockWithSix, int score, List<int> winnersSofar, List<int> scoreHistory, int wicketsFallen, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("UnlockPeg " + playerID + " " + pegNumber);
                Unlocks.Add((playerID, pegNumber, LastMove, unlockWithSix, 1));
                Expect("runs", playerID, runs[playerID], score);
                Later(() =>
                {
                    if (unlockWithSix) service.RequestDiceRoll(playerID);
                    else service.GetCurrentMoves(playerID);
                });
            }

            public void MovePeg(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, List<Tuple<int, List<int>>> cutPegUpdatedWicketScore, bool rollDiceAgain, bool rollFreeHit, bool isRunout, List<int> winnersSoFar, int score, List<int> scoreHistory, int wicketsFallen, bool wonAlready, bool enteredsafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("MovePeg " + playerID + " " + pegNumber + " " + steps + (isRunout ? " runout" : "") + (rollFreeHit ? " freehit" : ""));
                if (isRunout)
                {
                    wickets[playerID]++;
                    Runouts.Add(playerID);
                }
                foreach (var cut in cutPegUpdatedWicketScore)
                {
                    wickets[cut.Item1]++;
                    Expect("wickets", cut.Item1, wickets[cut.Item1], cut.Item2[0]);
                    Cuts.Add((playerID, cut.Item1, 0, rollDiceAgain));
                }
                Expect("wickets", playerID, wickets[playerID], wicketsFallen);
                Expect("runs", playerID, runs[playerID], score);
                if (wonAlready)
                {
                    return;
                }
                Later(() =>
                {
                    if (rollFreeHit) service.RequestFreeHit(playerID, rollDiceAgain, -1);
                    else if (rollDiceAgain) service.RequestDiceRoll(playerID);
                    else service.GetCurrentMoves(playerID);
                });
            }

            public void RollFreeHitResult(int playerID, int result, bool rollDiceAgain, int score, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("RollFreeHitResult " + playerID + " " + result);
                FreeHits.Add(result);
                runs[playerID] += result;
                Expect("runs", playerID, runs[playerID], score);
                Later(() =>
                {
                    if (rollDiceAgain) service.RequestDiceRoll(playerID);
                    else service.GetCurrentMoves(playerID);
                });
            }

            public void UpdateBallsLeft(int balls)
            {
                Heard("UpdateBallsLeft " + balls);
                BallsLeft.Add(balls);
            }

            public void GameWon(int playerID, Dictionary<int, Tuple<int, int>> scoreMap)
            {
                Heard("GameWon " + playerID);
                ScoreMap = scoreMap;
                Winner = playerID;
            }

            public void GameTie(int playerIDToEndTurn, List<int> winnerPlayerIDs, List<int> loserPlayerIDs, bool TieViaAllOut, Dictionary<int, Tuple<int, int>> player_score_wicket)
            {
                Heard("GameTie " + string.Join(",", winnerPlayerIDs));
                Ties++;
                Later(() =>
                {
                    winnerPlayerIDs.ForEach(p => wickets[p] = 0);
                    service.GameTie(winnerPlayerIDs, loserPlayerIDs);
                });
            }

            public void RestoreGame(PlayerSetupType pst, Dictionary<string, object> gameState, PlayerProfile[] playerProfiles, int noOfBalls, int[] runOutOffsets, int[] freeHitOffsets) { Heard("RestoreGame"); }
            public void RestoreControl(string restoreFilePath) { Heard("RestoreControl"); }
            public void RollOtherDiceForresult(int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove) { Heard("RollOtherDiceForresult"); }
            public void RollOtherFreeHitForresult(int playerID, int result, int totalScore, List<int> winnersSoFar, List<int> scoreHistory, int wicketsFallen) { Heard("RollOtherFreeHitForresult"); }
            public void ShowEmoji(int playerID, EmojiState emoji) { Heard("ShowEmoji"); }
            public void UpdateAudioStatus(int playerID, CallStatus status) { Heard("UpdateAudioStatus"); }
            public void RestoreGameState(Dictionary<string, object> gameState, PlayerIDMapping _PlayerIdMapping) { Heard("RestoreGameState"); }
            public void StartAudioChat(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe) { Heard("StartAudioChat"); }
            public void StartAudioChatForRematch(List<string> AllMMID, PlayerIDMapping playerIDMapping, Dictionary<int, int> PlayerStatusMap, bool isAnyRealPlayerExceptMe) { Heard("StartAudioChatForRematch"); }
            public void SetPlayerProfiles(List<string> ImageUrl, List<int> ImageURlSequence, List<string> PlayersName) { Heard("SetPlayerProfiles"); }
        }

        /// <summary>Stands where TreasureLudoGameController stands.</summary>
        class TreasureTable : Table, ITreasureLudoGameServiceDelegate
        {
            readonly ITreasureLudoGameService service;
            readonly int[] gems = new int[4];
            public readonly List<int> Chests = new List<int>();
            public Dictionary<int, int> GemMap;
            public int[] GemPositions;
            public int[] ChestPositions;
            public int RollsAfterTarget;

            public TreasureTable(ITreasureLudoGameService service)
            {
                this.service = service;
                service.SetDelegate(this);
            }

            public void Play(PlayerSetupType pst)
            {
                service.CreateGame(pst, (ok, error) => Heard("created " + ok), string.Empty, false);
                service.BeginGame(() => Heard("begun"));
            }

            void Expect(string what, int player, int expected, int told)
            {
                if (expected != told)
                {
                    Mismatches.Add(what + " of " + player + ": expected " + expected + ", told " + told);
                }
            }

            public void StartGame(PlayerSetupType pst, PlayerProfile[] playerProfiles, int[] activeCorners = null, int[] gemPositions = null, int[] chestPositions = null, bool isResumeGame = false, List<string> ImageUrl = null, List<int> ImageURlSequence = null, List<string> PlayersName = null)
            {
                Heard("StartGame");
                Profiles = playerProfiles;
                GemPositions = gemPositions;
                ChestPositions = chestPositions;
            }

            public void StartFirstPlayerTurn(int playerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("StartFirstPlayerTurn");
                Later(() => service.RequestDiceRoll(playerID));
            }

            public void SwitchPlayerTurn(int nextPlayerID, int prevPlayerID, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("SwitchPlayerTurn " + nextPlayerID);
                Later(() => service.RequestDiceRoll(nextPlayerID));
            }

            public void RollDiceForResult(int playerID, List<int> history, int result, bool rollAgain, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("RollDiceForResult " + playerID + " " + result);
                Rolls.Add(new Tuple<int, int>(playerID, result));
                if (gems.Any(g => g >= 20))
                {
                    RollsAfterTarget++;
                }
                Later(() =>
                {
                    if (rollAgain) service.RequestDiceRoll(playerID);
                    else service.GetCurrentMoves(playerID);
                });
            }

            public void SetCurrentMoves(int playerID, List<Tuple<int, List<int>>> pegMoves, bool sameOffsetForUnlockedPegs, bool allPegsLocked, float timeLeft, bool enableAutoTimeoutMoves)
            {
                Heard("SetCurrentMoves " + playerID);
                var choice = FirstOffered(pegMoves);
                Later(() => service.ApplyMove(playerID, choice.Item1, choice.Item2[0]));
            }

            public void ApplyBotMove(int playerId, Tuple<int, List<int>> moves)
            {
                Heard("ApplyBotMove " + playerId);
                Later(() => service.ApplyMove(playerId, moves.Item1, moves.Item2[0]));
            }

            public void UnlockPeg(int playerID, int pegNumber, List<int> diceHistory, bool unLockWithSix, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("UnlockPeg " + playerID + " " + pegNumber);
                Later(() =>
                {
                    if (unLockWithSix) service.RequestDiceRoll(playerID);
                    else service.GetCurrentMoves(playerID);
                });
            }

            public void MovePeg(int playerID, int pegNumber, int steps, List<int> diceHistory, List<Tuple<int, int>> cutPegs, bool rollDiceAgain, bool isGemPosition, bool leftGemPosition, bool isChestPosition, int newGems, List<int> winnersSoFar, bool enteredHomeOffset, bool enteredSafeCell, bool leftSafeCell, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("MovePeg " + playerID + " " + pegNumber + " " + steps + (isGemPosition ? " gem" : "") + (isChestPosition ? " chest" : ""));
                int earned = newGems - gems[playerID];
                int expected = (isGemPosition ? 1 : 0) + (enteredHomeOffset ? 5 : 0) + 2 * cutPegs.Count;
                if (earned != expected)
                {
                    Expect("gems", playerID, gems[playerID] + expected, newGems);
                }
                gems[playerID] = newGems;
                foreach (var cut in cutPegs)
                {
                    Cuts.Add((playerID, cut.Item1, 0, rollDiceAgain));
                }
                Later(() =>
                {
                    if (isChestPosition) service.RequestPickChest(playerID, rollDiceAgain, -1);
                    else if (rollDiceAgain) service.RequestDiceRoll(playerID);
                    else service.GetCurrentMoves(playerID);
                });
            }

            public void RollPickChestResult(int playerID, int result, bool rollDiceAgain, int totalScore, List<int> winnersSoFar, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove, bool showTimer, float totalTimeConst)
            {
                Heard("RollPickChestResult " + playerID + " " + result);
                Chests.Add(result);
                Expect("gems", playerID, gems[playerID] + result, totalScore);
                gems[playerID] = totalScore;
                Later(() =>
                {
                    if (rollDiceAgain) service.RequestDiceRoll(playerID);
                    else service.GetCurrentMoves(playerID);
                });
            }

            public void GameWon(int playerID, Dictionary<int, int> playerGemMap)
            {
                Heard("GameWon " + playerID);
                GemMap = playerGemMap;
                Winner = playerID;
            }

            public void RestoreGame(PlayerSetupType pst, Dictionary<string, object> gameState, PlayerProfile[] playerProfiles, int[] gemPositions = null, int[] chestPositions = null) { Heard("RestoreGame"); }
            public void RestoreControl(string restoreFilePath) { Heard("RestoreControl"); }
            public void RollOtherDiceForresult(int playerID, List<int> history, int result, bool rollAgain, bool isBot, bool enableInteraction, float totalTime, float manualDelay, float botDelay, bool enableAutoTimeoutMove) { Heard("RollOtherDiceForresult"); }
            public void RollOtherPickChestForresult(int playerID, int result, int totalScore, List<int> winnersSoFar) { Heard("RollOtherPickChestForresult"); }
            public void ShowEmoji(int playerID, EmojiState emoji) { Heard("ShowEmoji"); }
            public void RestoreGameState(Dictionary<string, object> gameState) { Heard("RestoreGameState"); }
            public void StartAudioChat(List<string> AllMMID, PlayerIDMapping playerIDMapping) { Heard("StartAudioChat"); }
            public void SetPlayerProfiles(List<string> url, List<int> ImageURlSequence, List<string> PlayersName) { Heard("SetPlayerProfiles"); }
        }
    }
}
