// Stand-in only (not a BestHTTP type): keeps the simulated frame clock from running ahead of the network. While a request is in
// flight or a websocket is open, a frame lasts at least Engine.FrameSeconds of real time, and ends at once when an answer or a
// message arrives; so the code's timeouts (WaitForSeconds, turn timers) measure about real time while it waits for a server.
using System.Diagnostics;
using System.Threading;
using UnityEngine;

namespace BestHTTP
{
    static class NetworkClock
    {
        static readonly AutoResetEvent arrived = new AutoResetEvent(false);
        static readonly Stopwatch sinceFrame = Stopwatch.StartNew();
        static int busy;

        static NetworkClock()
        {
            Engine.FrameUpdate += OnFrame;
        }

        public static void Begin() { Interlocked.Increment(ref busy); }

        public static void End()
        {
            Interlocked.Decrement(ref busy);
            arrived.Set();
        }

        public static void Arrived() { arrived.Set(); }

        static void OnFrame()
        {
            if (Volatile.Read(ref busy) > 0)
            {
                int left = (int)(Engine.FrameSeconds * 1000 - sinceFrame.ElapsedMilliseconds);
                if (left > 0) arrived.WaitOne(left);
            }
            arrived.Reset();
            sinceFrame.Restart();
        }
    }
}
