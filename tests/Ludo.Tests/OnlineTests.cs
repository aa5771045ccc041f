using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Threading;
using TeldaLio;
using UnityEngine;
using Xunit;
using Zenject;

namespace Ludo.Tests
{
    /// <summary>Online and private play: each mode's online service, made by the game's own service factory, plays a
    /// game against the stand-in game server to its end, with a delegate that plays as the controller does and records what it is told.</summary>
    public class OnlineTests : Player, IClassFixture<ServerFixture>
    {
        readonly ServerFixture fixture;
        readonly GameServer games;
        readonly DiContainer container = new DiContainer();
        readonly float loadDelay = FacebookLoginHandler.POST_MATCHMAKING_LOAD_DELAY;

        readonly float frame = Engine.FrameSeconds;

        public OnlineTests(ServerFixture fixture)
        {
            Engine.FrameSeconds = 0.01f;
            this.fixture = fixture;
            games = StandInServer.Games(fixture.App);
            games.BotDelay = 0;
            games.ShowDelay = 0;
            games.StartDelay = 0.3;
            games.MatchWait = 0.2;
            games.TurnTimeout = 30;
            FacebookLoginHandler.POST_MATCHMAKING_LOAD_DELAY = 0.1f;
            StartSdk();
            BootWithComa("{\"configs\":[]}");
            container.BindFactory<WebsocketMessageDispatcher, WebsocketMessageDispatcher.Factory>().FromFactory<WebsocketMessageDispatcher.WebSocketFactory>();
            // The project context makes the login handler, which takes its Facebook wrapper once CoMa is synced.
            if (FacebookLoginHandler.GetInstance() == null) new FacebookLoginHandler().Initialize();
            FieldInfo wrapper = typeof(FacebookLoginHandler).GetField("_facebookWrapper", BindingFlags.NonPublic | BindingFlags.Instance);
            if (wrapper.GetValue(FacebookLoginHandler.GetInstance()) == null)
                wrapper.SetValue(FacebookLoginHandler.GetInstance(), FacebookWrapper.getInstance(UniversalStaticConfiguration.getInstance()));
            if (Bootstrap.PauseState == null) Bootstrap.PauseState = new UniRx.Subject<bool>();
            bool known = false;
            MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).LoadMMIDAndSecret(new Dictionary<string, object>(), () => { });
            MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).PostMMIDAndSecretLoaded((id, secret) => known = true);
            Assert.True(RunUntilReal(() => known, 20f));
            LPUnidux.State.rematchState.isRematch = false;
            LPUnidux.State.GameResumeAndAutoPlayState.ShouldOnlineResume = false;
            LPUnidux.State.GameResumeAndAutoPlayState.IsAutoPlayOn = false;
            LPUnidux.State.Choice.CurrentChoice = ChoiceState.Choices.ONLINE_MULTIPLAYER;
            LPUnidux.State.PlayerSetupType.CurrentPlayerSetupType = PlayerSetTypeState.PlayerSetupType.TWO_PLAYER;
        }

        public override void Dispose()
        {
            Engine.FrameSeconds = frame;
            FacebookLoginHandler.POST_MATCHMAKING_LOAD_DELAY = loadDelay;
            base.Dispose();
        }

        /// <summary>Plays as the game controllers do (roll when it is my turn, take the first move offered, go on after a move) and records every call.</summary>
        public class Recorder : DispatchProxy
        {
            public object Service;
            public readonly List<string> Calls = new List<string>();
            public int Winner = -1;
            public bool Passive;

            protected override object Invoke(MethodInfo method, object[] args)
            {
                var named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                ParameterInfo[] ps = method.GetParameters();
                for (int i = 0; i < ps.Length; i++) named[ps[i].Name] = args[i];
                lock (Calls) Calls.Add(method.Name);
                int player = named.TryGetValue("playerID", out object p) ? (int)p : named.TryGetValue("nextPlayerID", out object n) ? (int)n : -1;
                bool again = Flag(named, "rollAgain") || Flag(named, "rollDiceAgain") || Flag(named, "unlockWithSix");
                if (method.Name == "GameWon") Winner = player;
                if (Passive || player != 0) return null;
                switch (method.Name)
                {
                    case "StartFirstPlayerTurn":
                    case "SwitchPlayerTurn":
                        Call("RequestDiceRoll", 0);
                        break;
                    case "RollDiceForResult":
                    case "UnlockPeg":
                    case "RollFreeHitResult":
                    case "RollPickChestResult":
                        Next(again);
                        break;
                    case "MovePeg":
                        if (Flag(named, "wonAlready")) break;
                        if (Flag(named, "rollFreeHit")) Call("RequestFreeHit", 0, again, -1);
                        else if (Flag(named, "isChestPosition")) Call("RequestPickChest", 0, again, -1);
                        else Next(again);
                        break;
                    case "SetCurrentMoves":
                        var moves = (List<Tuple<int, List<int>>>)named["pegMoves"];
                        Tuple<int, List<int>> first = moves.First(m => m.Item2.Count > 0);
                        Call("ApplyMove", 0, first.Item1, first.Item2[0]);
                        break;
                }
                return null;
            }

            static bool Flag(Dictionary<string, object> named, string name)
            {
                return named.TryGetValue(name, out object v) && v is bool b && b;
            }

            void Next(bool again)
            {
                if (again) Call("RequestDiceRoll", 0);
                else Call("GetCurrentMoves", 0);
            }

            public void Call(string name, params object[] args)
            {
                Service.GetType().GetMethod(name, BindingFlags.Public | BindingFlags.Instance).Invoke(Service, args);
            }

            public int Count(string name)
            {
                lock (Calls) return Calls.Count(c => c == name);
            }
        }

        /// <summary>The mode's service from the game's own factory, with a recording delegate, its game created on the server.</summary>
        Recorder Start<TFactory>(ModesState.Modes mode, PlayerSetupType pst, string roomCode = "")
        {
            LPUnidux.State.Mode.CurrentMode = mode;
            object factory = container.Instantiate<TFactory>();
            object service = typeof(TFactory).GetMethod("Create").Invoke(factory, new object[] { pst });
            Type delegateType = service.GetType().GetMethod("SetDelegate").GetParameters()[0].ParameterType;
            var recorder = (Recorder)typeof(DispatchProxy).GetMethod("Create", 2, Type.EmptyTypes).MakeGenericMethod(delegateType, typeof(Recorder)).Invoke(null, null);
            recorder.Service = service;
            recorder.Call("SetDelegate", recorder);
            bool? created = null;
            recorder.Call("CreateGame", pst, (Action<bool, string>)((ok, why) => created = ok), roomCode, false);
            Assert.True(RunUntilReal(() => created != null, 20f), "no answer to CreateGame");
            Assert.True(created);
            return recorder;
        }

        void PlaysToTheEnd(Recorder game)
        {
            game.Call("BeginGame", (Action)(() => { }));
            Assert.True(RunUntilReal(() => game.Winner >= 0, 60f), "no winner; calls: " + string.Join(",", game.Calls.Distinct()));
            Assert.True(game.Count("StartGame") == 1 && game.Count("RollDiceForResult") > 0 && game.Count("MovePeg") > 0);
            game.Call("CloseConnection");
        }

        [Fact]
        public void ClassicOnlinePlaysAgainstAServerBotToTheEnd()
        {
            Recorder game = Start<CustomSimpleLudoGameServiceFactory>(ModesState.Modes.CLASSIC, PlayerSetupType.ONLINE_2P);
            PlaysToTheEnd(game);
            Assert.True(game.Count("UnlockPeg") >= 4);
        }

        [Fact]
        public void ShortOnlinePlaysToTheEnd()
        {
            PlaysToTheEnd(Start<CustomShortLudoGameServiceFactory>(ModesState.Modes.SHORT, PlayerSetupType.ONLINE_2P));
        }

        [Fact]
        public void CricketOnlineCountsBallsAndEndsWithTheTopScorer()
        {
            games.BallsForMatch = 6;
            games.Random = new System.Random(1); // the same dice each run: with random ones, 1 game in about 100 has no move in its 6 balls
            try
            {
                Recorder game = Start<CustomCricketLudoGameServiceFactory>(ModesState.Modes.CRICKET, PlayerSetupType.ONLINE_2P);
                PlaysToTheEnd(game);
                Assert.True(game.Count("UpdateBallsLeft") >= 11);
            }
            finally
            {
                games.BallsForMatch = 18;
            }
        }

        [Fact]
        public void TreasureOnlineEndsWhenGemsAreCollected()
        {
            games.GemsToWin = 6;
            try
            {
                PlaysToTheEnd(Start<CustomTreasureLudoGameServiceFactory>(ModesState.Modes.TREASURE, PlayerSetupType.ONLINE_2P));
            }
            finally
            {
                games.GemsToWin = 20;
            }
        }

        [Fact]
        public void PrivateRoomIsJoinedByCodeAndStartedByItsCreator()
        {
            LPUnidux.State.Choice.CurrentChoice = ChoiceState.Choices.PRIVATE_TABLE;
            Recorder game = Start<CustomSimpleLudoGameServiceFactory>(ModesState.Modes.CLASSIC, PlayerSetupType.PRIVATE_TABLE_CREATE);
            Assert.True(RunUntilReal(() => (LPUnidux.State.Choice.CreatedRoomCode ?? "").Length == 5, 10f));
            string code = LPUnidux.State.Choice.CreatedRoomCode;
            Assert.Matches("^[A-Z0-9]{5}$", code);

            using (ClientWebSocket friend = Friend())
            {
                Send(friend, "MATCH", "join_private", new Dictionary<string, object> { { "code", "ZZZZZ" } });
                Assert.Equal("code_does_not_exist", Receive(friend).GetProperty("type").GetString());
                Send(friend, "MATCH", "join_private", new Dictionary<string, object> { { "code", code }, { "player_name", "Friend" } });
                JsonElement joined = Receive(friend);
                Assert.Equal("add_player", joined.GetProperty("type").GetString());
                Assert.Equal(2, joined.GetProperty("data").GetProperty("player_profiles").GetArrayLength());
                Assert.True(RunUntilReal(() => LPUnidux.State.Choice.JoinedPeopleCount == 1, 10f));

                game.Call("StartPrivateGame");
                Assert.Equal("begin_game", Receive(friend).GetProperty("type").GetString());
                friend.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait();
            }
            PlaysToTheEnd(game);
        }

        [Fact]
        public void DispatcherLogsInAndJoinsTheServersSession()
        {
            Recorder game = Start<CustomSimpleLudoGameServiceFactory>(ModesState.Modes.CLASSIC, PlayerSetupType.ONLINE_2P);

            string session = PersistentDB.getInstance().Get<string>(C.Persistence.KEY_SESSION_ID, string.Empty);
            string me = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).MMID;
            lock (games.Gate) Assert.True(games.Sessions.TryGetValue(session, out GameTable table) && table.HumanIds().Contains(me));
            game.Call("CloseConnection");
        }

        [Fact]
        public void DispatcherReconnectsToItsSessionAfterTheSocketDrops()
        {
            Recorder game = Start<CustomSimpleLudoGameServiceFactory>(ModesState.Modes.CLASSIC, PlayerSetupType.ONLINE_2P);
            game.Call("BeginGame", (Action)(() => { }));
            Assert.True(RunUntilReal(() => game.Count("MovePeg") + game.Count("UnlockPeg") > 0, 20f));
            games.BotDelay = 0.3;
            game.Call("CloseConnection");
            RunUntilReal(() => false, 0.5f);

            LPUnidux.State.Network.IsAutoReconnect = true;
            game.Call("ReplacePlayer");
            Assert.True(RunUntilReal(() => game.Count("RestoreGameState") == 1, 20f), "not restored; calls: " + string.Join(",", game.Calls.Distinct()));
            games.BotDelay = 0;
            Assert.True(RunUntilReal(() => game.Winner >= 0, 60f));
            game.Call("CloseConnection");
        }

        [Fact]
        public void SessionTimesOutWhenThePlayerDoesNotPlay()
        {
            games.TurnTimeout = 0.5;
            LPUnidux.State.SessionTimedOutState.show = false;
            Recorder game = Start<CustomSimpleLudoGameServiceFactory>(ModesState.Modes.CLASSIC, PlayerSetupType.ONLINE_2P);
            game.Passive = true;
            game.Call("BeginGame", (Action)(() => { }));
            try
            {
                Assert.True(RunUntilReal(() => LPUnidux.State.SessionTimedOutState.show, 20f));
            }
            finally
            {
                game.Call("CloseConnection");
                LPUnidux.State.SessionTimedOutState.show = false;
            }
        }

        ClientWebSocket Friend()
        {
            ApiState.Identity id = StandInServer.State(fixture.App).Register();
            var socket = new ClientWebSocket();
            socket.ConnectAsync(new Uri(StandInServer.Address(fixture.App).Replace("http", "ws") + "/lobby/chat"), CancellationToken.None).Wait();
            Send(socket, "GATEWAY", "LOGIN", new Dictionary<string, object> { { "mm_id", id.MMId }, { "mm_secret", id.Secret } });
            return socket;
        }

        static void Send(ClientWebSocket socket, string superType, string type, Dictionary<string, object> data)
        {
            string text = JsonSerializer.Serialize(new Dictionary<string, object> { { "super_type", superType }, { "type", type }, { "data", data } });
            socket.SendAsync(Encoding.UTF8.GetBytes(text), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
        }

        static JsonElement Receive(ClientWebSocket socket)
        {
            var buffer = new byte[64 * 1024];
            using (var limit = new CancellationTokenSource(TimeSpan.FromSeconds(10)))
            {
                WebSocketReceiveResult r = socket.ReceiveAsync(buffer, limit.Token).Result;
                return JsonDocument.Parse(Encoding.UTF8.GetString(buffer, 0, r.Count)).RootElement.Clone();
            }
        }
    }
}
