using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using EE;
using TeldaLio;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Zenject;

namespace Ludo.Tests
{
    /// <summary>The offline games, and an online turn against the stand-in server: the board scenes the Host builds, their installers, controllers, services and actuators.</summary>
    public class BoardTests : Player, IClassFixture<ServerFixture>
    {
        readonly GameServer games;

        public BoardTests(ServerFixture fixture)
        {
            games = StandInServer.Games(fixture.App);
            Boot();
        }

        /// <summary>What the app has when its lobby shows: the SDK, CoMa, the project context, the router at home, the summary scene.</summary>
        static void Boot()
        {
            MMWrapperBS.OnComaDone = () => { }; // a fresh start: no listeners left from earlier runs in this process
            var sdk = new GameObject("MMWrapperBS");
            sdk.AddComponent<TimeManager>();
            sdk.AddComponent<GenericGameObject>();
            sdk.AddComponent<MiviVo>();
            sdk.AddComponent<ThreadingUtils>();
            NavigationManager._Instance = null;
            typeof(SceneNavigationManager).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            SceneManager.SceneBuilder = Host.Scenes.Build;
            new GameObject("Bootstrap").AddComponent<MMWrapperBS>();
            Assert.True(RunUntilReal(() => MMWrapperBS.IsComaReady, 60f));
            ProjectContext.Instance.Install(typeof(ProjectInstaller));
            MMWrapperBS.OnComaDone();
            ProjectContext.Instance.Container.Resolve<RLocalizationManager>().SetActiveLanguage("lang_eng");
            LPUnidux.Router.RegisterEndpoint(new Home());
            SceneManager.Load("GameSummaryScene", LoadSceneMode.Additive);
        }

        [Fact]
        public void ClassicBoardCarriesOutTheActuatorsCalls()
        {
            Choose(ModesState.Modes.CLASSIC, ChoiceState.Choices.VS_COMPUTER, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER);
            SceneManager.Load("ExperienceEngine", LoadSceneMode.Additive);
            ISimpleLudoActuator actuator = UnityEngine.Object.FindObjectOfType<ExperienceEngineActuator>();
            Engine.RunFrames(3);
            var profiles = new PlayerProfile[2];
            profiles[0].name = "Me";
            profiles[0].isLocalPlayer = true;
            profiles[1].name = "Computer";
            profiles[1].isComputerPlayer = true;
            actuator.SetupGame(2, profiles, false);
            actuator.StartPlayerTurn(0);

            bool asked = false;
            actuator.RequestDiceRoll(0, () => asked = true);
            Engine.RunFrames(10);
            Assert.False(asked); // the local player's tap rolls
            GameObject.Find("Dice").SendMessage("OnMouseDown");
            Assert.True(asked);

            Completes(done => actuator.RollDiceResult(0, 6, done));
            Completes(done => actuator.UnlockPeg(0, 0, done));
            Assert.Equal(1, Token(1, 1).GetRelativePosition());
            Completes(done => actuator.MovePeg(0, 0, 4, false, false, true, done));
            Assert.Equal(5, Token(1, 1).GetRelativePosition());
            Assert.True(Near(GameObject.Find("Cell 5"), Token(1, 1)));

            // the computer (corner 3, starting on cell 27) lands on the same cell: 30 steps from its doorstep
            actuator.EndPlayerTurn(0);
            actuator.StartPlayerTurn(1);
            Completes(done => actuator.UnlockPeg(1, 0, done));
            Completes(done => actuator.MovePeg(1, 0, 30, false, false, true, done));
            Assert.True(Near(GameObject.Find("Cell 5"), Token(3, 1)));
            Completes(done => actuator.CutPeg(0, 0, 1, 0, done));
            Assert.Equal(0, Token(1, 1).GetRelativePosition());
            Assert.True(Near(GameObject.Find("Corner 1"), Token(1, 1)));
        }

        [Fact]
        public void CricketBoardGoesOnAfterAFreeHitTheTimerPlayed()
        {
            Choose(ModesState.Modes.CRICKET, ChoiceState.Choices.VS_COMPUTER, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER);
            SceneManager.Load("ExperienceEngineCricket", LoadSceneMode.Additive);
            ICricketLudoActuator actuator = UnityEngine.Object.FindObjectOfType<CricketExperienceEngineActuator>();
            Engine.RunFrames(3);
            var profiles = new PlayerProfile[2];
            profiles[0].isLocalPlayer = true;
            profiles[1].isComputerPlayer = true;
            actuator.SetupGame(6, 2, profiles, false, null, new[] { 7, 16, 25, 34 }, new[] { 2, 11, 20, 29 });
            actuator.StartPlayerTurn(0, () => { });
            Engine.RunFrames(60);
            Completes(done => actuator.MovePeg(0, 0, 2, false, true, false, false, done));
            actuator.RequestFreeHit(0, runs => { }); // the wheel shows; the player lets the turn's timer play it
            Engine.RunFrames(30);
            Completes(done => actuator.RollFreeHitResult(0, 4, done));
            Completes(done => actuator.RollDiceResult(0, 3, done)); // the board's next step still plays
        }

        /// <summary>The server's dice, in the order it rolls them (then its own).</summary>
        class Dice : System.Random
        {
            readonly Queue<int> rolls;

            public Dice(params int[] rolls) { this.rolls = new Queue<int>(rolls); }

            public override int Next(int min, int max) { return min == 1 && max == 7 && rolls.Count > 0 ? rolls.Dequeue() : base.Next(min, max); }
        }

        [Fact]
        public void OnlineTurnTimerRollsThePlayersDiceAfterABotsCutAndItsExtraTurn()
        {
            // the player's token walks to the 30th cell of its way; the server's bot unlocks with a 6, cuts it with a 3, moves on with its
            // extra roll and the turn comes back: the turn's timer rolls the player's 6 while the board shows the cut
            FieldInfo random = typeof(GameServer).GetField("Random");
            object own = random.GetValue(games);
            double wait = games.MatchWait;
            random.SetValue(games, new Dice(6, 5, 2, 5, 2, 5, 2, 5, 2, 5, 2, 4, 6, 3, 2, 6));
            games.MatchWait = 0.2;
            var heard = new List<string>();
            Application.LogCallback listen = (message, stack, type) => heard.Add(message);
            Application.logMessageReceived += listen;
            try
            {
                Bootstrap.PauseState = new UniRx.Subject<bool>(); // as the Bootstrap scene's Awake makes them
                Bootstrap.onFocusLostListener = new UniRx.Subject<bool>();
                Choose(ModesState.Modes.CLASSIC, ChoiceState.Choices.ONLINE_MULTIPLAYER, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER);
                NewNavigateFromMode.LoadAndNavigateToNextScreen();
                Assert.True(RunUntilReal(() => heard.Contains("bot move in :20"), 60f)); // the first turn waits for a tap
                Engine.Step();
                PersistentDB.getInstance().Set(ConfigSettings.FIRST_DICE_ROLL_IN_SESSION, true); // no first roll forced to 1 or 6
                GameObject.Find("Dice").SendMessage("OnMouseDown");
                NewGameResume.SetIsAutoPlayOn(true); // the turn's timer plays from here
                Assert.True(RunUntilReal(() => heard.Any(m => m.EndsWith("of player 1 : cutPegs.Count = 1")), 90f), "no cut");
                ExperienceEngineToken[] mine = UnityEngine.Object.FindObjectsOfType<ExperienceEngineToken>().Where(t => t.GetPlayer() == 1).ToArray();
                Assert.True(RunUntilReal(() => mine.Sum(t => t.GetRelativePosition()) == 1, 30f), "the player's 6 was not played");
            }
            finally
            {
                Application.logMessageReceived -= listen;
                random.SetValue(games, own);
                games.MatchWait = wait;
                NewGameResume.SetIsAutoPlayOn(false);
            }
        }

        /// <summary>The call's completion comes after simulated frames, not at once.</summary>
        static void Completes(Action<Action> call)
        {
            bool done = false;
            call(() => done = true);
            Assert.False(done);
            Assert.True(Engine.RunUntil(() => done, 20f));
        }

        /// <summary>The token stands on that place of the board: nearer to it than half the distance between cells (two tokens
        /// on one cell stand side by side).</summary>
        static bool Near(GameObject place, Component token)
        {
            Vector3 d = place.transform.position - token.transform.position;
            return new Vector2(d.x, d.y).magnitude < 0.35f;
        }

        static ExperienceEngineToken Token(int corner, int id)
        {
            return UnityEngine.Object.FindObjectsOfType<ExperienceEngineToken>().Single(t => t.GetPlayer() == corner && t.GetTokenID() == id);
        }

        [Theory]
        [InlineData(ModesState.Modes.CLASSIC)]
        [InlineData(ModesState.Modes.SHORT)]
        [InlineData(ModesState.Modes.CRICKET)]
        [InlineData(ModesState.Modes.TREASURE)]
        public void VsComputerIsPlayedToTheSummary(ModesState.Modes mode)
        {
            Choose(mode, ChoiceState.Choices.VS_COMPUTER, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER);
            NewNavigateFromMode.LoadAndNavigateToNextScreen();
            Assert.True(PlayUntil(() => UnityEngine.Object.FindObjectsOfType<ExperienceEngineToken>().Any(t => t.GetRelativePosition() > 0), 300f));
            foreach (ExperienceEngineEmojiUI emojis in UnityEngine.Object.FindObjectsOfType<ExperienceEngineEmojiUI>())
                emojis.PlayEmoji(0); // an emoji to the computer
            PlaysToTheSummary();
        }

        [Theory]
        [InlineData(ModesState.Modes.CLASSIC)]
        [InlineData(ModesState.Modes.SHORT)]
        [InlineData(ModesState.Modes.CRICKET)]
        public void AGameLeftBeforeItStartsLeavesItsScreen(ModesState.Modes mode)
        {
            Choose(mode, ChoiceState.Choices.VS_COMPUTER, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER);
            NewNavigateFromMode.LoadAndNavigateToNextScreen();
            Engine.RunSeconds(1f); // the first game waits for its clip (5 s) before it starts
            LPUnidux.Router.NavigateTo("/home", new Dictionary<string, object>());
            Assert.Equal("home", Route());
        }

        [Theory]
        [InlineData(ModesState.Modes.CLASSIC, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)]
        [InlineData(ModesState.Modes.SHORT, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)]
        [InlineData(ModesState.Modes.CRICKET, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)]
        [InlineData(ModesState.Modes.TREASURE, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER)]
        [InlineData(ModesState.Modes.SHORT, PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER)]
        public void HotseatIsPlayedToTheSummary(ModesState.Modes mode, PlayerSetTypeState.PlayerSetupType players)
        {
            Choose(mode, ChoiceState.Choices.LOCAL_MULTIPLAYER, players);
            NewNavigateFromMode.LoadAndNavigateToNextScreen();
            PlaysToTheSummary();
        }

        [Theory]
        [InlineData(ModesState.Modes.CLASSIC)]
        [InlineData(ModesState.Modes.SHORT)]
        [InlineData(ModesState.Modes.CRICKET)]
        [InlineData(ModesState.Modes.TREASURE)]
        public void AGameQuitMidwayResumesFromItsFile(ModesState.Modes mode)
        {
            Choose(mode, ChoiceState.Choices.VS_COMPUTER, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER);
            NewNavigateFromMode.LoadAndNavigateToNextScreen();
            string file = GameResumeUtils.GetGameStateFilePath();
            Assert.True(PlayUntil(() => System.IO.File.Exists(file) && Offsets(file).Values.Sum(o => o.Sum()) > 10, 300f));
            Dictionary<int, int[]> saved = Offsets(file);

            Engine.Reset(); // the app is closed midway and started again
            Boot();
            Choose(mode, ChoiceState.Choices.VS_COMPUTER, PlayerSetTypeState.PlayerSetupType.TWO_PLAYER);
            NewGameResume.SetShouldResume(true);
            NewNavigateFromMode.LoadAndNavigateToNextScreen();
            Assert.True(PlayUntil(() => UnityEngine.Object.FindObjectsOfType<ExperienceEngineToken>().Any(t => t.GetRelativePosition() > 0), 30f));
            Engine.RunSeconds(1f);

            var board = UnityEngine.Object.FindObjectOfType<ExperienceEngine>();
            foreach (var player in saved)
            {
                int corner = board.GetPlayerID(player.Key);
                int[] onBoard = UnityEngine.Object.FindObjectsOfType<ExperienceEngineToken>().Where(t => t.GetPlayer() == corner)
                    .OrderBy(t => t.GetTokenID()).Take(player.Value.Length).Select(t => t.GetRelativePosition()).ToArray();
                Assert.Equal(player.Value, onBoard);
            }
            PlaysToTheSummary();
        }

        /// <summary>The game goes on to its end: the summary screen names the winner.</summary>
        static void PlaysToTheSummary()
        {
            Assert.True(PlayUntil(() => Route().EndsWith("game-summary"), 900f), "route " + Route());
            Engine.RunFrames(5); // the summary shows on the store's next publish
            Assert.NotEmpty(UnityEngine.Object.FindObjectOfType<SummaryScreenViewModel>()._WinnerName.text);
        }

        /// <summary>The peg offsets of each player in a saved game.</summary>
        static Dictionary<int, int[]> Offsets(string file)
        {
            return SimpleLudoGameState.LoadStateFromFile(file).Where(e => e.Key.EndsWith("_pegOffsets"))
                .ToDictionary(e => int.Parse(e.Key.Split('_')[1]), e => ((List<object>)e.Value).Select(Convert.ToInt32).ToArray());
        }

        static void Choose(ModesState.Modes mode, ChoiceState.Choices choice, PlayerSetTypeState.PlayerSetupType players)
        {
            LPUnidux.Dispatch(new NewSetGameMode.Action { SelectedMode = mode });
            LPUnidux.Dispatch(new NewSetGameChoice.Action { SelectedChoice = choice });
            LPUnidux.Dispatch(new NewSetPlayerSetupType.Action { PlayerSetupType = players });
        }

        static string Route()
        {
            NavigationManager nm = NavigationManager.getInstance();
            return string.Join(",", nm._BackStack.Take(nm._BackStackIndex + 1).Select(e => e.url ?? "null"));
        }

        /// <summary>Steps frames, tapping the dice and the tokens as the local players do, until the condition holds.</summary>
        static bool PlayUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds && !condition(); t += Engine.FrameSeconds)
            {
                Engine.Step();
                if (t < 4f || Time.frameCount % 30 != 0) continue; // a player's pace: a tap a second, once the board is shown
                foreach (ExperienceEngineDice dice in UnityEngine.Object.FindObjectsOfType<ExperienceEngineDice>()) dice.gameObject.SendMessage("OnMouseDown");
                foreach (ExperienceEngineToken token in UnityEngine.Object.FindObjectsOfType<ExperienceEngineToken>()) token.gameObject.SendMessage("OnMouseDown");
                foreach (ExperienceEngineFreeHitMiniGame wheel in UnityEngine.Object.FindObjectsOfType<ExperienceEngineFreeHitMiniGame>()) wheel.gameObject.SendMessage("OnMouseDown");
                foreach (Host.ChestTap chest in UnityEngine.Object.FindObjectsOfType<Host.ChestTap>()) { chest.gameObject.SendMessage("OnMouseDown"); break; }
            }
            return condition();
        }

        /// <summary>The router's base, "home", which Bootstrap registers in the app.</summary>
        class Home : INavigable
        {
            public string EndPoint() { return "home"; }
            public bool HistoryEnabled() { return true; }
            public bool IsFullscreenAndOpaque() { return false; }
            public void OnCreate(Dictionary<string, object> context) { }
            public void OnResume(Dictionary<string, object> context) { }
            public void OnPause(bool safeToHide, Dictionary<string, object> context) { }
            public void OnDestroy(Dictionary<string, object> context) { }
            public bool OnBackPressed(Dictionary<string, object> context) { return true; }
            public IEnumerator OnPrepare(Dictionary<string, object> context, Action<bool> onCompleteCallback) { yield break; }
        }
    }
}
