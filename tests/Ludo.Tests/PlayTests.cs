using System;
using System.Collections.Generic;
using System.Net.WebSockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using TeldaLio;
using Xunit;
using Zenject;

namespace Ludo.Tests
{
    /// <summary>What an online game offers after and beside the play itself: the rematch, and emoji between two players. The
    /// online setup (SDK, login, the game's service factories) is OnlineTests'.</summary>
    public class PlayTests : IClassFixture<ServerFixture>, IDisposable
    {
        readonly OnlineTests online;

        public PlayTests(ServerFixture fixture)
        {
            online = new OnlineTests(fixture);
        }

        public void Dispose()
        {
            LPUnidux.State.rematchState.isRematch = false;
            online.Dispose();
        }

        /// <summary>Records what the rematch service tells the rematch controller.</summary>
        class RematchDelegate : IRematchCommonGameServiceDelegate
        {
            public bool StatusShown, SetUp, Accepted;
            public void OnRematchStatusUpdate(RematchSceneInfoHolder info) { StatusShown = true; }
            public void SetUpRematch() { SetUp = true; }
            public void OnRematchAccepted() { Accepted = true; }
        }

        [Fact]
        public void RematchAfterAnOnlineGameStartsASecondGame()
        {
            OnlineTests.Recorder first = Start(PlayerSetupType.ONLINE_2P);
            IRematchGameService rematch = Container().Instantiate<CustomRematchGameServiceFactory>().Create();
            var told = new RematchDelegate();
            rematch.SetDelegate(told);
            first.Call("BeginGame", (Action)(() => { }));
            Assert.True(Until(() => first.Count("StartGame") == 1, 30f)); // the game's player mapping exists once it starts
            rematch.Register();
            Assert.True(Until(() => first.Winner >= 0 && told.SetUp, 60f)); // game_won sets the rematch up

            rematch.SendRematchRequest(0, PlayerIDMapping.GetInstance()); // the server's bot has asked already
            Assert.True(Until(() => told.Accepted && told.StatusShown, 10f));

            LPUnidux.State.rematchState.isRematch = true; // as the rematch scene sets it before the game scene comes again
            OnlineTests.Recorder second = Start(PlayerSetupType.ONLINE_2P);
            second.Call("BeginGame", (Action)(() => { }));
            Assert.True(Until(() => second.Count("StartGame") == 1 && second.Count("RollDiceForResult") > 0, 30f));
            second.Call("CloseConnection");
            first.Call("CloseConnection");
        }

        [Fact]
        public void EmojiSentReachesTheOtherPlayerAndTheirsIsShown()
        {
            LPUnidux.State.Choice.CurrentChoice = ChoiceState.Choices.PRIVATE_TABLE;
            OnlineTests.Recorder game = Start(PlayerSetupType.PRIVATE_TABLE_CREATE);
            Assert.True(Until(() => (LPUnidux.State.Choice.CreatedRoomCode ?? "").Length == 5, 10f));
            using (var friend = (ClientWebSocket)Private("Friend").Invoke(online, null))
            {
                Send(friend, "MATCH", "join_private", new Dictionary<string, object> { { "code", LPUnidux.State.Choice.CreatedRoomCode }, { "player_name", "Friend" } });
                Assert.Equal("add_player", Receive(friend).GetProperty("type").GetString());
                Assert.True(Until(() => LPUnidux.State.Choice.JoinedPeopleCount == 1, 10f));
                game.Passive = true;
                game.Call("StartPrivateGame");
                game.Call("BeginGame", (Action)(() => { }));
                Assert.True(Until(() => game.Count("StartGame") == 1, 10f));

                game.Call("SendEmoji", 0, EmojiState.Happy);
                JsonElement got;
                do got = Receive(friend); while (got.GetProperty("type").GetString() != "received_emoji");
                Assert.Equal("Happy", got.GetProperty("data").GetProperty("emoji_state").GetString());

                Send(friend, "GAME", "send_emoji", new Dictionary<string, object> { { "emoji_state", "Sad" } });
                Assert.True(Until(() => game.Count("ShowEmoji") == 1, 10f));
                friend.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait();
            }
            game.Call("CloseConnection");
        }

        OnlineTests.Recorder Start(PlayerSetupType pst)
        {
            MethodInfo start = Private("Start").MakeGenericMethod(typeof(CustomSimpleLudoGameServiceFactory));
            return (OnlineTests.Recorder)start.Invoke(online, new object[] { ModesState.Modes.CLASSIC, pst, "" });
        }

        DiContainer Container()
        {
            return (DiContainer)typeof(OnlineTests).GetField("container", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(online);
        }

        static MethodInfo Private(string name)
        {
            return typeof(OnlineTests).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        }

        static void Send(ClientWebSocket socket, string superType, string type, Dictionary<string, object> data)
        {
            Private("Send").Invoke(null, new object[] { socket, superType, type, data });
        }

        static JsonElement Receive(ClientWebSocket socket)
        {
            return (JsonElement)Private("Receive").Invoke(null, new object[] { socket });
        }

        static bool Until(Func<bool> condition, float seconds)
        {
            return (bool)typeof(Player).GetMethod("RunUntilReal", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { condition, seconds });
        }
    }
}
