using System;
using Microsoft.AspNetCore.Builder;

namespace Ludo.Tests
{
    /// <summary>The stand-in server on a free loopback port, with LUDO_SERVER pointing at it.</summary>
    public sealed class ServerFixture : IDisposable
    {
        public readonly WebApplication App = StandInServer.Start("http://127.0.0.1:0");

        public ServerFixture()
        {
            Environment.SetEnvironmentVariable("LUDO_SERVER", StandInServer.Address(App));
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("LUDO_SERVER", null);
            App.StopAsync().Wait();
        }
    }
}
