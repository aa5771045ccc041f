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
        }
    }
}
