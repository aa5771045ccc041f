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
        static string Route()
        {
            SceneNavigationManager router = SceneNavigationManager.getInstance();
            return router._BackStackIndex >= 0 ? router._BackStack[router._BackStackIndex].url : "";
        }

        /// <summary>Runs the Host's "wait" (10x real time) until the route is one of those given; says which one.</summary>
        static string WaitForRoute(float seconds, params string[] routes)
        {
            var clock = Stopwatch.StartNew();
            while (Array.IndexOf(routes, Route()) < 0 && clock.Elapsed.TotalSeconds < seconds)
                Host.Commands.Run("wait 1", 10f);
            return Route();
        }

        // MMWrapperBS's callbacks as a launch finds them (Bootstrap replaces them)
        readonly Action comaDone = MMWrapperBS.OnComaDone;
        readonly Action<CoMaLoadOperation> comaProgress = MMWrapperBS.OnComaProgress;
        readonly Action mmidFailed = MMWrapperBS.OnPostMMIDTimeboxFailedAndComaInMemSyncd;
        readonly Action dontSync = MMWrapperBS.OnDontSyncComaFlagAndComaInMemSyncd;

        /// <summary>The statics a launch of the app starts with (the tests of this process share them).</summary>
        void Launch()
        {
            MMWrapperBS.IsComaReady = false;
            MMWrapperBS.IsInMemSyncInProgress = false;
            MMWrapperBS.OnComaDone = comaDone;
            MMWrapperBS.OnComaProgress = comaProgress;
            MMWrapperBS.OnPostMMIDTimeboxFailedAndComaInMemSyncd = mmidFailed;
            MMWrapperBS.OnDontSyncComaFlagAndComaInMemSyncd = dontSync;
            NavigationManager._Instance = null;
            typeof(SceneNavigationManager).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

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
