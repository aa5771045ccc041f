using System;
using System.IO;
using System.Reflection;
using TeldaLio;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ludo.Tests
{
    /// <summary>A fresh player for each test: no objects, the clock at zero. The data folder is one for the run, as the SDK's singletons keep it.</summary>
    public abstract class Player : IDisposable
    {
        public static readonly string DataFolder = Path.Combine(Path.GetTempPath(), "ludo-test-" + Guid.NewGuid().ToString("N"));

        protected Player()
        {
            Application.DataFolder = DataFolder;
            Engine.Reset();
            ForgetComa();
            ForgetAdListeners();
            ForgetFacebook();
        }

        /// <summary>The SDK parts that MMWrapperBS adds first: the clock, coroutines, logging and the thread queues.</summary>
        protected static void StartSdk()
        {
            var sdk = new GameObject("MMWrapperBS");
            sdk.AddComponent<TimeManager>();
            sdk.AddComponent<GenericGameObject>();
            sdk.AddComponent<MiviVo>();
            sdk.AddComponent<ThreadingUtils>();
        }

        /// <summary>CoMa's in-memory copy is made once a launch: each test is a new launch.</summary>
        protected static void ForgetComa()
        {
            MMWrapperBS.IsComaReady = false;
            MMWrapperBS.IsInMemSyncInProgress = false;
            typeof(ComaInMemDB).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(ComaInMemDB).GetField("ready", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        }

        /// <summary>IronSource's events are static: each launch's MMAdManager subscribes once, so an earlier test's managers (with their
        /// callbacks into gone screens) would answer this test's interstitials too.</summary>
        static void ForgetAdListeners()
        {
            foreach (FieldInfo f in typeof(IronSourceEvents).GetFields(BindingFlags.NonPublic | BindingFlags.Static))
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) f.SetValue(null, null);
        }

        /// <summary>The Facebook wrapper is made once a launch: an earlier test's, whose FB.Init was posted when the test ended, would
        /// wait for that init forever.</summary>
        static void ForgetFacebook()
        {
            typeof(FacebookWrapper).GetField("_Instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Boots the SDK as the Bootstrap scene does, with this CoMa config served by the stand-in server.</summary>
        protected static void BootWithComa(string configJson)
        {
            string config = Path.Combine(Application.persistentDataPath, "coma.json");
            File.WriteAllText(config, configJson);
            Environment.SetEnvironmentVariable("LUDO_COMA_CONFIG", config);
            try
            {
                new GameObject("Bootstrap").AddComponent<MMWrapperBS>();
                Assert.True(RunUntilReal(() => MMWrapperBS.IsComaReady, 60f));
            }
            finally
            {
                Environment.SetEnvironmentVariable("LUDO_COMA_CONFIG", null);
            }
        }

        /// <summary>Steps frames at the pace of real time, as a device does, while work on other threads or the network goes on.</summary>
        protected static bool RunUntilReal(Func<bool> condition, float seconds)
        {
            for (float t = 0f; t < seconds && !condition(); t += Engine.FrameSeconds)
            {
                System.Threading.Thread.Sleep((int)(Engine.FrameSeconds * 1000));
                Engine.Step();
            }
            return condition();
        }

        /// <summary>The router's current end point.</summary>
        protected static string Route()
        {
            SceneNavigationManager router = SceneNavigationManager.getInstance();
            return router._BackStackIndex >= 0 ? router._BackStack[router._BackStackIndex].url : "";
        }

        /// <summary>Runs the Host's "wait" (10x real time) until the route is one of those given; says which one.</summary>
        protected static string WaitForRoute(float seconds, params string[] routes)
        {
            var clock = System.Diagnostics.Stopwatch.StartNew();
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
        protected void Launch()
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

        public virtual void Dispose()
        {
            Engine.Reset();
        }
    }
}
