using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Ludo.Tests
{
    /// <summary>A fresh player for each test: no objects, the clock at zero, its own data folder.</summary>
    public abstract class Player : IDisposable
    {
        protected readonly string DataFolder = Path.Combine(Path.GetTempPath(), "ludo-test-" + Guid.NewGuid().ToString("N"));

        protected Player()
        {
            Engine.Reset();
            Application.DataFolder = DataFolder;
        }

        public virtual void Dispose()
        {
            Engine.Reset();
            try { Directory.Delete(DataFolder, true); } catch (IOException) { }
        }
    }
}
