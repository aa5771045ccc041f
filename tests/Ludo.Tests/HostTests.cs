using System;
using System.Diagnostics;
using System.Reflection;
using TeldaLio;
using Xunit;

namespace Ludo.Tests
{
    /// <summary>The program's start: the Host boots Bootstrap and its screens, and typed clicks take a user to the lobby.</summary>
    public class HostTests : Player
    {
        public override void Dispose()
        {
            base.Dispose();
            Launch();
            Environment.SetEnvironmentVariable("LUDO_SERVER", null);
        }

        [Fact]
        public void NewUserClicksThroughFbLoginAndIntroToTheLobby()
        {
            Launch();
            Host.Program.StartServers();
            Host.Program.Start();
            Host.Commands.Run("wait soon", 10f); // a mistyped command is answered with the list of commands

            string route = WaitForRoute(20, "fblogin", "new-choice-selection");
            // a new user: the intro, then the first (online) game; a user who saw the intro: the lobby
            for (int tries = 0; tries < 3 && route == "fblogin"; tries++)
            {
                Host.Commands.Run("click FbLoginButton", 10f);
                route = WaitForRoute(20, "game", "new-choice-selection");
            }
            if (route == "game")
            {
                Host.Commands.Run("wait 20", 10f); // matchmaking, then the game starts
                for (int tries = 0; tries < 3 && route == "game"; tries++)
                {
                    Host.Commands.Run("click InClassicGameExitLobby", 10f);
                    Host.Commands.Run("click AreYouSureYes", 10f);
                    route = WaitForRoute(10, "new-choice-selection");
                }
            }
            Assert.Equal("new-choice-selection", WaitForRoute(10, "new-choice-selection"));
        }
    }
}
