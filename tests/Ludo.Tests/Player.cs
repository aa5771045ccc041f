using System;
using System.IO;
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
