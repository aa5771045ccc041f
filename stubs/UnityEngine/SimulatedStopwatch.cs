// Stand-in-only: the members of System.Diagnostics.Stopwatch the SDK's TimeManager uses, measured on the simulated clock
// (Time.realtimeSinceStartup), so its timers (the FileUploader/ConnectivityManager cadence) run on simulated time as the design says.
namespace UnityEngine
{
    public sealed class SimulatedStopwatch
    {
        /// <summary>Ticks are milliseconds.</summary>
        public static readonly long Frequency = 1000;

        double elapsed;
        float startedAt;
        bool running;

        public static SimulatedStopwatch StartNew()
        {
            var watch = new SimulatedStopwatch();
            watch.Start();
            return watch;
        }

        public void Start()
        {
            if (running) return;
            startedAt = Time.realtimeSinceStartup;
            running = true;
        }

        public void Stop()
        {
            if (!running) return;
            elapsed += Since(startedAt);
            running = false;
        }

        public void Reset()
        {
            elapsed = 0;
            running = false;
        }

        public long ElapsedMilliseconds { get { return (long)((elapsed + (running ? Since(startedAt) : 0)) * 1000); } }
        public long ElapsedTicks { get { return ElapsedMilliseconds; } }

        /// <summary>Seconds since start; a clock reset (a new engine) counts from zero again.</summary>
        static double Since(float start)
        {
            float now = Time.realtimeSinceStartup;
            return now >= start ? now - start : now;
        }
    }
}
