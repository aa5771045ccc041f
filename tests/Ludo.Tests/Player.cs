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
        static void ForgetComa()
        {
            MMWrapperBS.IsComaReady = false;
            MMWrapperBS.IsInMemSyncInProgress = false;
            typeof(ComaInMemDB).GetField("instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            typeof(ComaInMemDB).GetField("ready", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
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

        public virtual void Dispose()
        {
            Engine.Reset();
        }
    }
}
