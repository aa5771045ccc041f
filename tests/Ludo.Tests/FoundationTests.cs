using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using TeldaLio;
using UniRx;
using UnityEngine;
using Xunit;
using Zenject;

namespace Ludo.Tests
{
    /// <summary>The foundations the game stands on, through its own classes: injection, timers on the frame clock,
    /// the UI store, identity, navigation, wallet, analytics.</summary>
    public class FoundationTests : Player, IClassFixture<ServerFixture>
    {
        public FoundationTests()
        {
            StartSdk();
        }

        [Fact]
        public void ProjectInstallerBindsServicesWithTheirInjectedMembers()
        {
            ProjectContext.Instance.Install(typeof(ProjectInstaller));
            DiContainer project = ProjectContext.Instance.Container;

            Assert.Same(project.Resolve<FacebookLoginHandler>(), FacebookLoginHandler.GetInstance());
            WebsocketMessageDispatcher dispatcher = project.Resolve<WebsocketMessageDispatcher.Factory>().Create();
            Assert.NotNull(Field(dispatcher, "_wsWrapperFactory"));
            Assert.Same(dispatcher, project.Resolve<WebsocketMessageDispatcher>());
            IRematchGameService rematch = project.Resolve<RematchGameServiceFactory>().Create();
            Assert.Same(dispatcher, Field(rematch, "_dispatcher"));
        }

        [Fact]
        public void ExperienceEngineInstallerGivesTheBoardItsControllerAndFactories()
        {
            var board = new GameObject("Board");
            board.SetActive(false);
            var actuator = board.AddComponent<ExperienceEngineActuator>();

            DiContainer scene = SceneContext.Run("ExperienceEngine", new[] { board },
                c => c.BindInterfacesAndSelfTo<ExperienceEngineActuator>().FromInstance(actuator), typeof(ExperienceEngineInstaller)).Container;

            var controller = scene.Resolve<EE.SimpleLudoGameController>();
            Assert.Same(actuator, Field(controller, "_Actuator"));
            Assert.Equal("ExperienceEngine", Field(controller, "_SimpleLudoExperienceEngineSceneName"));
            Assert.NotNull(Field(controller, "_ServiceFactory"));
            Assert.IsType<SimpleLudoVsComputerGameService>(scene.Resolve<SimpleLudoGameServiceFactory>().Create(PlayerSetupType.VS_COMPUTER_2P));
            Assert.IsType<EE.SimpleLudoGameController>(scene.Resolve<GameControllerFactory>().Create(GameMode.SIMPLE_LUDO_v1, PlayerSetupType.SINGLE));
        }

        [Fact]
        public void ClickBlockerShowsTheLoadingBarOnlyAfterItsMinimumTime()
        {
            Action answered = null;
            SoftLoadderUtils.BeginClickBlocker((success, failure) => answered = success, 2f);
            Assert.True(LPUnidux.State.SoftLoaderState.isShowing);
            Engine.RunSeconds(1.9f);
            Assert.False(LPUnidux.State.SoftLoaderLoadingBarState.isShowing);
            Engine.RunSeconds(0.2f);
            Assert.True(LPUnidux.State.SoftLoaderLoadingBarState.isShowing);
            answered();
            Assert.False(LPUnidux.State.SoftLoaderState.isShowing);
            Assert.False(LPUnidux.State.SoftLoaderLoadingBarState.isShowing);

            // An answer within the minimum time: the bar never shows.
            SoftLoadderUtils.BeginClickBlocker((success, failure) => answered = success, 2f);
            Engine.RunSeconds(1f);
            answered();
            Engine.RunSeconds(2f);
            Assert.False(LPUnidux.State.SoftLoaderLoadingBarState.isShowing);
        }

        [Fact]
        public void CountdownTicksEachSimulatedSecondToZero()
        {
            var shown = new List<string>();
            bool over = false;
            Utilities.CreateTimer(3, shown.Add).DoOnCompleted(() => over = true).Subscribe();

            Engine.RunSeconds(1.5f);
            Assert.Equal(new[] { "00:03", "00:02" }, shown);
            Assert.False(over);
            Engine.RunSeconds(2f);
            Assert.Equal(new[] { "00:03", "00:02", "00:01", "00:00" }, shown);
            Assert.True(over);
        }

        [Fact]
        public void StorePublishesTheChosenGameOnTheNextFrame()
        {
            var published = new List<LPUIState>();
            LPUnidux.LPStore.Subject.Where(state => state.Mode.IsStateChanged).Subscribe(published.Add);

            LPUnidux.LPStore.Dispatch(new SetGameMode.Action { SelectedMode = ModesState.Modes.CLASSIC });
            LPUnidux.LPStore.Dispatch(new SetGameChoice.Action { SelectedChoice = ChoiceState.Choices.VS_COMPUTER });
            LPUnidux.LPStore.Dispatch(new NewSetPlayerSetupType.Action { PlayerSetupType = PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER });
            Assert.Equal(ModesState.Modes.CLASSIC, LPUnidux.State.Mode.CurrentMode);
            Assert.Empty(published);

            Engine.Step();
            LPUIState seen = Assert.Single(published);
            Assert.Equal(ModesState.Modes.CLASSIC, seen.Mode.CurrentMode);
            Assert.Equal(ChoiceState.Choices.VS_COMPUTER, seen.Choice.CurrentChoice);
            Assert.Equal(PlayerSetTypeState.PlayerSetupType.FOUR_PLAYER, seen.PlayerSetupType.CurrentPlayerSetupType);
            Assert.False(LPUnidux.State.Mode.IsStateChanged);

            Engine.Step();
            Assert.Single(published);
            PresenterUtils.ResetGame();
            Engine.Step();
            Assert.Equal(2, published.Count);
            Assert.Equal(ModesState.Modes.NONE, published[1].Mode.CurrentMode);
            Assert.Equal(PlayerSetTypeState.PlayerSetupType.NONE, published[1].PlayerSetupType.CurrentPlayerSetupType);
            Assert.Equal(ModesState.Modes.CLASSIC, seen.Mode.CurrentMode);
        }

        [Fact]
        public void MMAadharRegistersStoresTheMmidAndRunsQueuedCallbacks()
        {
            ForgetMMAadhar();
            MMAadharClient client = MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance());
            string before = null, boxed = null, late = null, after = null;
            bool fellBack = false, lateFellBack = false;
            client.PostMMIDAndSecretLoaded((mmid, secret) => before = mmid);
            client.PostMMIDAndSecretLoadedTimeboxed("late", (mmid, secret) => late = mmid, () => lateFellBack = true, 500);
            Engine.RunSeconds(0.6f);
            Assert.True(lateFellBack);
            client.PostMMIDAndSecretLoadedTimeboxed("boxed", (mmid, secret) => boxed = mmid, () => fellBack = true, 20000);

            MMAadharGameObjectWrapper.SetConfiguration(UniversalStaticConfiguration.getInstance());
            new GameObject("MMAadhar").AddComponent<MMAadharGameObjectWrapper>();
            Assert.True(RunUntilReal(() => before != null, 20f));
            client.PostMMIDAndSecretLoaded((mmid, secret) => after = mmid);

            Assert.Equal(client.MMID, before);
            Assert.Equal(before, boxed);
            Assert.Equal(before, after);
            Assert.False(fellBack);
            Assert.Null(late);
            Assert.False(string.IsNullOrEmpty(client.MMSecret));
            Assert.Equal(before, PersistentDB.getInstance().GetSkipCache<string>("mmaadhar-mm-id", null));
            ForgetMMAadhar(false);
            Assert.Equal(before, MMAadharClient.getInstance(UniversalStaticConfiguration.getInstance()).MMID);
        }

        [Fact]
        public void NavigationMovesBetweenEndpointsAndBack()
        {
            NavigationManager._Instance = null;
            NavigationManager nav = NavigationManager.getInstance();
            var log = new List<string>();
            foreach (string name in new[] { "home", "mode", "choice" }) nav.RegisterEndpoint(new Screen(name, log));

            nav.NavigateTo("/mode", new Dictionary<string, object> { { "from", "home" } });
            Assert.Equal(new[] { "home.pause", "mode.create", "mode.resume" }, log);
            nav.NavigateTo("./choice", new Dictionary<string, object>());
            Assert.Equal(new[] { "home", "mode", "choice" }, Stack(nav));
            log.Clear();
            nav.OnBackPressed();
            Assert.Equal(new[] { "choice.back", "choice.destroy", "mode.resume" }, log);
            Assert.Equal(new[] { "home", "mode" }, Stack(nav));
            log.Clear();
            nav.NavigateTo("../choice", new Dictionary<string, object>());
            Assert.Equal(new[] { "mode.destroy", "home.pause", "choice.create", "choice.resume" }, log);
            Assert.Equal(new[] { "home", "choice" }, Stack(nav));
            log.Clear();
            nav.NavigateTo("/", new Dictionary<string, object>());
            Assert.Equal(new[] { "choice.destroy", "home.resume" }, log);
            Assert.Equal(new[] { "home" }, Stack(nav));
        }

        [Fact]
        public void WalletGivesTheLadderCoMaHoldsAndTheBalanceTheStoreHolds()
        {
            PersistentWalletManager purse = PersistentWalletManager.getInstance();
            purse.UpdateWalletBalance(Currency.COIN, 1000);
            purse.UpdateWallet(Currency.COIN, -250);
            Assert.Equal(750, purse.GetCurrency(Currency.COIN));
            Assert.Equal(750L, PersistentDB.getInstance().GetSkipCache<long>(PersistentWalletManager.WALLET_BALANCE_KEY + Currency.COIN, 0));
            Assert.Equal(750L, LPUnidux.State.CoinHudState.coinVal);

            BootWithComa("{\"configs\":[{\"tag\":\"classic\",\"key\":\"betting_ladder\",\"type\":\"long[]\",\"default_value\":\"[100;200;500;1000]\"}," +
                "{\"tag\":\"classic\",\"key\":\"betting_window\",\"type\":\"long\",\"default_value\":\"1\"},{\"key\":\"reward_ratio_2p\",\"type\":\"double\",\"default_value\":\"1.9\"}]}");
            WalletManager wallet = WalletManager.getInstance();
            Assert.Equal(new List<long> { 100, 200, 500, 1000 }, wallet.GetBettingLadder(ModesState.Modes.CLASSIC));
            for (int i = 0; i < 5; i++) wallet.SetPreviousBetAmountIndex(ModesState.Modes.CLASSIC);
            Assert.Equal(380, wallet.GetRewardAmount(PlayerSetTypeState.PlayerSetupType.TWO_PLAYER, ModesState.Modes.CLASSIC));
            for (int i = 0; i < 5; i++) wallet.SetNextBetAmountIndex(ModesState.Modes.CLASSIC);
            LPUnidux.LPStore.Dispatch(new SetGameMode.Action { SelectedMode = ModesState.Modes.CLASSIC });
            Assert.Equal(1000, wallet.GetCurrentSelectedAmount());
            Assert.Equal(WalletManager.DEFAULT_BETTING_LADDER, wallet.GetBettingLadder(ModesState.Modes.CRICKET));
        }

        [Fact]
        public void AnalyticsCountsGamesAndSendsTheEventsToItsOutputs()
        {
            var heard = new List<string>();
            Application.LogCallback listen = (message, stack, type) => heard.Add(message);
            Application.logMessageReceived += listen;
            try
            {
                ProjectContext.Instance.Install(typeof(ProjectInstaller));
                AnalyticsInstaller.Install();
                AnalyticsState analytics = AnalyticsState.getInstance();
                int played = (int)analytics._TodayGamesPlayed.GetValue();
                int won = (int)analytics._LifetimeGamesWon.GetValue();

                analytics.ResetGameplayData();
                analytics._gameID = AnalyticsState.GenerateGameID();
                analytics.NextAnalyticEvent(eAnalyticsEvent.GAME_START);
                analytics.NextAnalyticEvent(eAnalyticsEvent.GAME_WON);
                analytics.NextAnalyticEvent(eAnalyticsEvent.GAME_COMPLETED);

                Assert.Equal(played + 1, analytics._TodayGamesPlayed.GetValue());
                Assert.Equal(won + 1, analytics._LifetimeGamesWon.GetValue());
                Assert.Equal(played + 1, PersistentDB.getInstance().GetSkipCache(TodayGamesPlayed.KEY_COUNT, 0));
                Assert.Equal(won + 1, PersistentDB.getInstance().GetSkipCache(LifetimeGamesWon.KEY_COUNT, 0));
                Assert.Contains(heard, m => m.StartsWith("Amplitude.logEvent " + AnalyticsConstant.Events.GAME_START + " {")
                    && m.Contains(AnalyticsConstant.Keys.GAME_ID + "=" + analytics._gameID));
                Assert.Contains(heard, m => m.StartsWith("AppsFlyer.trackRichEvent " + LPAppsFlyerAnalytics.AF_OFFLINE_GAME_START_EVENT));
                Assert.Contains(heard, m => m.StartsWith("Amplitude.logEvent " + AnalyticsConstant.Events.GAME_COMPLETE + " {"));
                Assert.Contains("Amplitude.setUserProperty " + AnalyticsConstant.Keys.TODAY_GAMES_PLAYED + "=" + (played + 1), heard);
                Assert.DoesNotContain(heard, m => m.StartsWith("Analytics Manager exception"));
            }
            finally
            {
                Application.logMessageReceived -= listen;
            }
        }

        static object Field(object target, string name)
        {
            return target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
        }

        static string[] Stack(NavigationManager nav)
        {
            return nav._BackStack.Take(nav._BackStackIndex + 1).Select(e => e.url).ToArray();
        }

        /// <summary>A new install as far as the identity goes (the client is a singleton of the run).</summary>
        static void ForgetMMAadhar(bool clearStore = true)
        {
            typeof(MMAadharClient).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            if (!clearStore) return;
            PersistentDB.getInstance().Delete("mmaadhar-mm-id");
            PersistentDB.getInstance().Delete("mmaadhar-mm-secret");
        }

        /// <summary>CoMa as before the first sync of the run, so that a boot loads the document the server gives now.</summary>
        sealed class Screen : INavigable
        {
            readonly string name;
            readonly List<string> log;

            public Screen(string name, List<string> log)
            {
                this.name = name;
                this.log = log;
            }

            public string EndPoint() { return name; }
            public bool HistoryEnabled() { return true; }
            public bool IsFullscreenAndOpaque() { return true; }
            public bool OnBackPressed(Dictionary<string, object> context) { log.Add(name + ".back"); return false; }
            public void OnCreate(Dictionary<string, object> context) { log.Add(name + ".create"); }
            public void OnResume(Dictionary<string, object> context) { log.Add(name + ".resume"); }
            public void OnPause(bool safeToHide, Dictionary<string, object> context) { log.Add(name + ".pause"); }
            public void OnDestroy(Dictionary<string, object> context) { log.Add(name + ".destroy"); }
        }
    }
}
