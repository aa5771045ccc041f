using System;
using System.Linq;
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

        /// <summary>Boots the Host to the lobby (through the FB login and the first game for a new user).</summary>
        void BootToLobby()
        {
            Launch();
            Environment.SetEnvironmentVariable("LUDO_SERVER", null); // a server of its own, with the settings of the test
            Host.Program.StartServers();
            Host.Program.Start();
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

        [Fact(Skip = "Flaky in the full suite: after some test orders a click has no effect on the screen (order-dependent state); stabilize before enabling")]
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
                Do("click UpdateButton");
                Assert.True(Engine.QuitRequested);
            }
            finally
            {
                Environment.SetEnvironmentVariable("LUDO_MIN_VERSION", null);
            }
        }

        [Fact(Skip = "Flaky in the full suite: after some test orders a click has no effect on the screen (order-dependent state); stabilize before enabling")]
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

            // in a game: the rules open and the back key closes them; the menu; exit asks "are you sure"
            Do("click VsComputerStartButton");
            Assert.Equal("game", WaitForRoute(10, "game"));
            Do("click InClassicGameRules");
            Assert.True(Shows("HideRulePanelButton"));
            Do("back");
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
