using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using TeldaLio;
using UnityEngine;
using Xunit;

namespace Ludo.Tests
{
    /// <summary>The screens and popups, reached from the Host's start by typed clicks and the back key, as a user meets them.</summary>
    public class ScreenTests : Player
    {
        public override void Dispose()
        {
            base.Dispose();
            Launch();
            Environment.SetEnvironmentVariable("LUDO_SERVER", null);
            PersistentDB.getInstance().Set<long>(LPAdManager.NEXT_REWARD_TS_KEY, 0); // the hourly free coins open again for the other tests
        }

        /// <summary>Whether an object of that name is active (what `screen` would list).</summary>
        static bool Shows(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Any(t => t.name == name);
        }

        static void Do(string command)
        {
            Host.Commands.Run(command, 10f);
        }

        /// <summary>Starts the Host from the launch, with a server of its own (the settings of the test) unless one is given.</summary>
        void Boot(string server = null)
        {
            Launch();
            PersistenceManagement.ClearLastSessionData(); // no game left to resume by an earlier test's user (it skips the login and the intro)
            Environment.SetEnvironmentVariable("LUDO_SERVER", server);
            Host.Program.StartServers();
            Host.Program.Start();
        }

        /// <summary>Boots the Host to the lobby (through the FB login and the first game for a new user).</summary>
        void BootToLobby(string server = null)
        {
            Boot(server);
            string route = WaitForRoute(20, "fblogin", "new-choice-selection");
            for (int tries = 0; tries < 3 && route == "fblogin"; tries++)
            {
                Do("click FbLoginButton");
                route = WaitForRoute(20, "game", "new-choice-selection");
            }
            if (route == "game")
            {
                Do("wait 20");
                Do("click InClassicGameExitLobby");
                Do("click AreYouSureYes");
            }
            Assert.Equal("new-choice-selection", WaitForRoute(10, "new-choice-selection"));
            if (Shows("LSTCAcceptButton")) Do("click LSTCAcceptButton");
        }

        [Fact]
        public void TheComaModeExperimentMakesTheClassicButtonStartShortLudo()
        {
            BootToLobby(); // a user who has seen the intro
            Engine.Reset(); // the app again, with CoMa's mode experiment at SHORT
            ForgetComa();
            string config = Path.Combine(Application.persistentDataPath, "coma-short.json");
            File.WriteAllText(config, File.ReadAllText(ComaEndpoints.DefaultFile).Replace("\"configs\": [", "\"configs\": [ { \"key\": \"lp_modes\", \"type\": \"long\", \"default_value\": \"3\" },"));
            Environment.SetEnvironmentVariable("LUDO_COMA_CONFIG", config);
            try
            {
                Boot();
                Assert.Equal("new-choice-selection", WaitForRoute(20, "new-choice-selection"));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LUDO_COMA_CONFIG", null);
            }
            Do("click VsComputerChoice");
            Do("click ClassicMode");
            Do("click VsComputer2P");
            Do("click VsComputerStartButton");
            Assert.Equal("short-ludo-game", WaitForRoute(10, "short-ludo-game", "game"));
            Assert.NotNull(UnityEngine.Object.FindObjectOfType<EE.ExperienceEngineShortLudo>());
        }

        [Fact]
        public void RematchAsksForTheOldSessionAndItsSceneComesBackAfterTheSecondGame()
        {
            WebApplication app = StandInServer.Start("http://127.0.0.1:0");
            GameServer games = StandInServer.Games(app);
            games.BallsForMatch = 1; // short Cricket games
            games.MatchWait = 0.2;
            games.BotDelay = 0;
            try
            {
                BootToLobby(StandInServer.Address(app));
                Do("click OnlineMultiplayerChoice");
                Do("click CricketMode");
                Do("click OnlineMultiplayer2P");
                Do("click StartMatchButton");
                for (int game = 1; game <= 2; game++)
                {
                    while (Route() != "rematch-scene" && Time.time < 1000f)
                        Do(Shows("FreeHitWheel") ? "click FreeHitWheel" : Shows("Dice") ? "click Dice" : "wait 1");
                    Assert.True(WaitUntil(() => Shows("RematchButton") && Shows("RematchHomeButton"), 10), "no rematch buttons after game " + game);
                    if (game == 2) break;
                    Do("click RematchButton");
                    Assert.Equal("cricket-game", WaitForRoute(30, "cricket-game"));
                }
                Assert.Contains(games.Sessions.Values, t => t.Started && t.Previous != null); // the second game is the old session's rematch
                Do("click RematchHomeButton");
                Assert.Equal("new-choice-selection", WaitForRoute(10, "new-choice-selection"));
            }
            finally
            {
                app.StopAsync().Wait();
            }
        }

        [Fact]
        public void LobbyModeScreenAndPopupsAnswerTheirButtons()
        {
            BootToLobby();

            // the lobby shows its choices and the coin HUD; its popups stay hidden until asked for
            Assert.True(Shows("VsComputerChoice") && Shows("CoinHudChoice"));
            Assert.False(Shows("SettingsPopup") || Shows("AreYouSure") || Shows("InsufficientBanner") || Shows("NoInternetConnectionBanner"));

            // settings opens and closes
            Do("click NewChoiceSettings");
            Assert.True(Shows("SettingsPopup"));
            Do("click SettingsClose");
            Assert.False(Shows("SettingsPopup"));

            // vs computer -> the mode and bet screen; the back key returns to the lobby
            Do("click VsComputerChoice");
            Assert.Equal("new-mode-selection", WaitForRoute(5, "new-mode-selection"));
            Assert.True(Shows("VsComputerStartButton") && Shows("WinAmount"));
            Do("back");
            Assert.Equal("new-choice-selection", WaitForRoute(5, "new-choice-selection"));

            // no internet, insufficient coins and wrong code: each popup shows on its trigger and its button dismisses it
            NoInternetConnectionDisplayActions.DispatchShowAction();
            Do("wait 1");
            Assert.True(Shows("NoInternetConnectionBanner"));
            Do("click exitToLobby");
            Assert.False(Shows("NoInternetConnectionBanner"));

            InsufficientDisplayActions.DispatchShowAction();
            Do("wait 1");
            Assert.True(Shows("InsufficientBanner"));
            Do("click exitToLobby");
            Assert.False(Shows("InsufficientBanner"));

            WrongCodeDisplayActions.DispatchShowWrongCodeAction();
            Do("wait 1");
            Assert.True(Shows("exitToLobbyWrongCode"));
            Do("click exitToLobbyWrongCode");
            Assert.False(Shows("exitToLobbyWrongCode"));
            Assert.Equal("new-choice-selection", WaitForRoute(5, "new-choice-selection"));

            // session timeout, table full and creator left show on their store actions and "return home" dismisses them; reconnect shows its button
            foreach (var (show, banner) in new (Action, string)[] { (SessionTimedOutDisplayActions.DispatchShowAction, "SessionTimeoutBanner"),
                (PrivateTableFullDisplayActions.DispatchShowAction, "PvtTableFullBanner"), (PrivateTableCreatorLeftDisplayActions.DispatchShowAction, "PvtCreatorLeftBanner") })
            {
                show();
                Do("wait 1");
                Assert.True(Shows(banner), banner);
                Do("click exitToLobby");
                Assert.False(Shows(banner), banner);
            }
            DisconnectionDisplayActions.DispatchShowDisconnectionAction();
            Do("wait 1");
            Assert.True(Shows("DisconnectionBanner") && Shows("reconnectButton"));
            DisconnectionDisplayActions.DispatchHideDisconnectionAction();
            Do("wait 1");
            Assert.False(Shows("DisconnectionBanner"));
        }

        static string Text(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().FirstOrDefault(t => t.name == name)?.text;
        }

        [Fact]
        public void ForceUpdatePopupShowsWhenTheServerWantsANewerVersion()
        {
            Environment.SetEnvironmentVariable("LUDO_MIN_VERSION", "99");
            try
            {
                Launch();
                Environment.SetEnvironmentVariable("LUDO_SERVER", null); // a server of its own, with the settings of the test
                Host.Program.StartServers();
                Host.Program.Start();
                Assert.Equal("force-update-popup", WaitForRoute(20, "force-update-popup"));
                Assert.True(Shows("UpdateButton"));
                var heard = new System.Collections.Generic.List<string>();
                Application.LogCallback listen = (message, stack, type) => heard.Add(message);
                Application.logMessageReceived += listen;
                Do("click UpdateButton");
                Application.logMessageReceived -= listen;
                Assert.True(Engine.QuitRequested);
                Assert.Contains(heard, m => m.StartsWith("Application.OpenURL market://details?id=")); // the store, as the app quits
            }
            finally
            {
                Environment.SetEnvironmentVariable("LUDO_MIN_VERSION", null);
            }
        }

        /// <summary>Runs the Host's frames until the condition holds (or the seconds of real time run out).</summary>
        static bool WaitUntil(Func<bool> condition, float seconds)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
            while (!condition() && clock.Elapsed.TotalSeconds < seconds) Do("wait 0.5");
            return condition();
        }

        [Fact]
        public void OnlineSearchShowsTheMatchmakingScreenUntilTheTableIsFull()
        {
            BootToLobby();
            Do("click OnlineMultiplayerChoice");
            Assert.Equal("new-mode-selection", WaitForRoute(5, "new-mode-selection"));
            Do("click ClassicMode"); // the screen's default follows the count of online games played (cricket at one of them)
            Do("click OnlineMultiplayer2P");
            Do("click StartMatchButton");
            Assert.True(WaitUntil(() => !string.IsNullOrEmpty(Text("MatchTimerSeconds")), 10));
            Assert.True(Shows("OnlineModeLoadingElements") && Shows("2PPanel") && !Shows("4PPanel") && Shows("TextSearching"));
            Assert.Equal("Test User", Text("2P_You_Name")); // the player's own name while the table fills
            int left = int.Parse(Text("MatchTimerSeconds").TrimEnd('s'));
            Do("wait 2");
            string now = Text("MatchTimerSeconds")?.TrimEnd('s');
            Assert.True(string.IsNullOrEmpty(now) || int.Parse(now) < left); // the CoMa's search time ticks down (or the table is full already)
            Assert.True(WaitUntil(() => !Shows("OnlineModeLoadingElements"), 30)); // a table of players: the game starts
            Assert.Equal("game", Route());
            Assert.True(UnityEngine.Object.FindObjectsOfType<TMPro.TMP_Text>().Count(t => t.name == "Name" && !string.IsNullOrEmpty(t.text)) >= 2);
            Do("wait 3"); // the game's first moments (its start closes the header's popups)
            Do("click InClassicGameExitLobby");
            Do("click AreYouSureYes");
            Assert.Equal("new-choice-selection", WaitForRoute(10, "new-choice-selection"));
        }

        [Fact]
        public void ReportAbuseInTheGameMailsTheReportAndLeavesForTheLobby()
        {
            var heard = new System.Collections.Generic.List<string>();
            Application.LogCallback listen = (message, stack, type) => heard.Add(message);
            BootToLobby();
            long coins = long.Parse(Text("CoinHudChoice"));
            Do("click OnlineMultiplayerChoice");
            Do("click ClassicMode");
            Do("click StartMatchButton");
            Assert.True(WaitUntil(() => Route() == "game" && !Shows("OnlineModeLoadingElements"), 40));
            Do("wait 3"); // the game's first moments (its start closes the header's popups)
            Application.logMessageReceived += listen;
            try
            {
                Do("click InClassicGameMenu");
                Do("click ReportAbuseButton");
                Assert.True(Shows("AbuseConfirmButton") && Shows("AbuseDeclineButton"));
                Do("click AbuseDeclineButton");
                Assert.False(Shows("AbuseConfirmButton"));
                Do("click ReportAbuseButton");
                Do("click AbuseConfirmButton");
                Assert.Equal("new-choice-selection", WaitForRoute(10, "new-choice-selection"));
            }
            finally
            {
                Application.logMessageReceived -= listen;
            }
            Assert.Contains(heard, m => m.StartsWith("Application.OpenURL mailto:abuse@ludo.invalid?subject=Abuse%20report%20from%20") && m.Contains("&body=Reported%20player%20"));
            Assert.Contains("======REWARD TYPE======= ReportAbuseReturn", heard);
            Do("wait 2");
            Assert.Equal(coins, long.Parse(Text("CoinHudChoice"))); // the bet back (0 here: FirstLaunchUtils.DisableWallet)
        }

        [Fact]
        public void LobbyBackKeyAsksBeforeLeavingTheApp()
        {
            BootToLobby();
            Do("back");
            Assert.True(Shows("AreYouSureYes") && Shows("AreYouSureNo"));
            Do("click AreYouSureNo");
            Assert.False(Shows("AreYouSureYes"));
            Assert.False(Engine.QuitRequested);
            Do("back");
            Do("click AreYouSureYes");
            Assert.True(Engine.QuitRequested);
        }

        [Fact]
        public void FreeCoinsShowTheSoftLoaderWhileTheWalletAnswers()
        {
            BootToLobby();
            long coins = long.Parse(Text("CoinHudChoice"));
            Do("click AdButton");
            bool loader = false;
            Action watch = () => loader |= Shows("SoftLoaderPresenter");
            Engine.FrameUpdate += watch;
            try
            {
                Do("click RewardButton");
                Assert.True(WaitUntil(() => Text("CoinHudChoice") != coins.ToString(), 20));
            }
            finally
            {
                Engine.FrameUpdate -= watch;
            }
            Assert.True(loader);
            Assert.False(Shows("SoftLoaderPresenter"));
            Assert.True(long.Parse(Text("CoinHudChoice")) > coins);
        }

        [Fact]
        public void FbLoginFailureKeepsTheLoginScreenForARetry()
        {
            PersistentDB.getInstance().Set(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true); // a user who is not logged in
            Environment.SetEnvironmentVariable("LUDO_FB_LOGIN", "fail");
            try
            {
                Boot();
                Assert.Equal("fblogin", WaitForRoute(20, "fblogin"));
                bool bar = false;
                Action watch = () => bar |= Shows("ProgressBar");
                Engine.FrameUpdate += watch;
                try
                {
                    Do("click FbLoginButton");
                    Assert.True(WaitUntil(() => bar && !Shows("ProgressBar"), 20)); // the login's progress bar, gone with the failure
                }
                finally
                {
                    Engine.FrameUpdate -= watch;
                }
                Assert.Equal("fblogin", Route());
                Assert.True(Shows("FbloginContainer") && Shows("FbLoginButton"));
                Assert.False(PersistentDB.getInstance().Get(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, true, true));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LUDO_FB_LOGIN", null);
            }
            Do("click FbLoginButton"); // the retry logs in
            Assert.NotEqual("fblogin", WaitForRoute(20, "Intro", "new-choice-selection", "game"));
            Assert.True(PersistentDB.getInstance().Get(FacebookLoginHandler.FACEBOOK_LOGIN_COMPLETE, false, true));
        }

        [Fact]
        public void SettingsSwitchToHindiShowsTheConvertedTexts()
        {
            BootToLobby();
            try
            {
                Do("click NewChoiceSettings");
                Do("click SettingsHindiUnSelected");
                RLocalizationManager localization = RLocalizationManager.GetInstance();
                Assert.Equal("lang_hind", localization.GetActiveLanguage());
                // the CoMa's Hindi text (lang_hind) in the converter's 8-bit glyphs
                Assert.Equal(localization.GetActionMap()["lang_hind"]("संगीत और ध्वनि"), Text("Music_Sfx_Text"));
                Assert.True(Shows("SettingsHindiSelected") && !Shows("SettingsHindiUnSelected"));
            }
            finally
            {
                Do("click SettingsEnglishUnSelected"); // the user of the other tests reads English
            }
            Assert.Equal("lang_eng", RLocalizationManager.GetInstance().GetActiveLanguage());
        }

        [Fact]
        public void LobbyHeaderModePanelsRulesAndInGameHeaderAnswer()
        {
            // a downtime announced by the server shows the lobby's maintenance countdown
            Environment.SetEnvironmentVariable("LUDO_DOWNTIME", (DateTimeOffset.UtcNow.ToUnixTimeSeconds() - 60) + ",+600,+1200");
            try { BootToLobby(); }
            finally { Environment.SetEnvironmentVariable("LUDO_DOWNTIME", null); }
            Do("wait 2");
            Assert.True(Shows("SM_MsgText") && Shows("SM_TimeText"));

            // sound and SFX toggles are kept in the store
            bool sound = LPUnidux.LPStore.State.InGameSoundStatus.show, sfx = LPUnidux.LPStore.State.InGameSfxStatus.active;
            Do("click OutOfGameSound");
            Do("click OutOfGameSfx");
            Assert.True(LPUnidux.LPStore.State.InGameSoundStatus.show != sound && LPUnidux.LPStore.State.InGameSfxStatus.active != sfx);
            Do("click OutOfGameSound");
            Do("click OutOfGameSfx");

            // free coins by rewarded video: the reward is credited
            long coins = long.Parse(Text("CoinHudChoice"));
            Do("click AdButton");
            Assert.True(Shows("RewardButton"));
            Do("click RewardButton");
            for (int i = 0; i < 20 && Text("CoinHudChoice") == coins.ToString(); i++) Do("wait 1");
            Assert.True(long.Parse(Text("CoinHudChoice")) > coins);

            // the mode screen shows only the chosen choice's panel; the bet moves along the ladder
            Do("click OnlineMultiplayerChoice");
            Assert.Equal("new-mode-selection", WaitForRoute(5, "new-mode-selection"));
            Assert.True(Shows("StartMatchButton") && !Shows("VsComputerStartButton") && !Shows("LocalMultiplayerStartButton"));
            for (int i = 0; i < 6; i++) Do("click MinusButton"); // the ladder's first step, wherever an earlier launch left it
            string bet = Text("WinAmount");
            Do("click PlusButton");
            Assert.True(long.Parse(Text("WinAmount")) > long.Parse(bet));
            Do("click MinusButton");
            Assert.Equal(bet, Text("WinAmount"));
            Do("back");
            Assert.Equal("new-choice-selection", WaitForRoute(5, "new-choice-selection"));
            Do("click VsComputerChoice");
            Assert.Equal("new-mode-selection", WaitForRoute(5, "new-mode-selection"));
            Assert.True(Shows("VsComputerStartButton") && !Shows("StartMatchButton") && !Shows("LocalMultiplayerStartButton"));
            Do("click ClassicMode"); // the screen's default follows the count of online games played (cricket at one of them)

            // in a game: the rules open and the back key closes them; the menu; exit asks "are you sure"
            Do("click VsComputerStartButton");
            Assert.Equal("game", WaitForRoute(10, "game"));
            Do("click InClassicGameRules");
            Assert.True(Shows("HideRulePanelButton") && Shows("ClassicHeader") && !Shows("CricketHeader") && !Shows("QuickHeader"));
            Do("back");
            Assert.False(Shows("HideRulePanelButton"));
            Do("click InClassicGameRules");
            Do("click HideRulePanelButton");
            Assert.False(Shows("HideRulePanelButton"));
            Do("click InClassicGameMenu");
            Assert.True(Shows("SettingsClose") && Shows("ReportAbuseButton"));
            Do("click SettingsClose");
            Do("click InClassicGameExitLobby");
            Assert.True(Shows("AreYouSureYes"));
            Do("click AreYouSureNo");
            Assert.False(Shows("AreYouSureYes"));
            Do("click InClassicGameExitLobby");
            Do("click AreYouSureYes");
            Assert.Equal("new-choice-selection", WaitForRoute(10, "new-choice-selection"));
        }
    }
}
