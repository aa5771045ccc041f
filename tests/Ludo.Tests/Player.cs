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

        public virtual void Dispose()
        {
            Engine.Reset();
        }
    }
}
