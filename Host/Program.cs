// The start of the program: does the Unity player's part and no more. It starts the stand-in servers (unless told not to),
// creates the project context (ProjectInstaller), loads the first scene and steps frames on the simulated clock until
// Application.Quit or the frame/time limit, taking typed commands as the device's touch screen and back key.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Zenject;
using Debug = UnityEngine.Debug;

namespace Host
{
    public static class Program
    {
        public const string FirstScene = "Bootstrap";

        public static int Main(string[] args)
        {
            int frames = int.MaxValue;
            float seconds = float.MaxValue;
            float speed = float.Parse(Environment.GetEnvironmentVariable("LUDO_SPEED") ?? "10", CultureInfo.InvariantCulture);
            bool servers = true;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--frames") frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--seconds") seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--speed") speed = float.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--no-server") servers = false;
            }
            if (servers) StartServers();
            Start();

            var commands = new BlockingCollection<string>();
            bool interactive = frames == int.MaxValue && seconds == float.MaxValue;
            if (interactive)
                new Thread(() => { string line; while ((line = Console.ReadLine()) != null) commands.Add(line); commands.Add("quit"); }) { IsBackground = true }.Start();
            var clock = Stopwatch.StartNew();
            while (!Engine.QuitRequested && Time.frameCount < frames && Time.time < seconds)
            {
                if (commands.TryTake(out string command))
                {
                    Commands.Run(command, speed);
                    continue;
                }
                Step(clock, speed);
            }
            Debug.Log("Host: stopped at frame " + Time.frameCount + ", " + Time.time.ToString("F1", CultureInfo.InvariantCulture) + " s");
            return 0;
        }

        /// <summary>One frame; at speed N the simulated clock runs N times faster than real time (0: no waiting).</summary>
        internal static void Step(Stopwatch clock, float speed)
        {
            Engine.Step();
            if (speed <= 0f) return;
            double ahead = Time.time / speed - clock.Elapsed.TotalSeconds;
            if (ahead > 0) Thread.Sleep(TimeSpan.FromSeconds(ahead));
        }

        /// <summary>The stand-in servers on a free loopback port, keeping their identities in the data folder; every request goes there (LUDO_SERVER).</summary>
        public static void StartServers()
        {
            if (Environment.GetEnvironmentVariable("LUDO_SERVER") != null) return;
            var app = StandInServer.Start("http://127.0.0.1:0", false, System.IO.Path.Combine(System.IO.Directory.CreateDirectory(Application.DataFolder).FullName, "server-identities.json"));
            Environment.SetEnvironmentVariable("LUDO_SERVER", StandInServer.Address(app));
            Debug.Log("Host: stand-in servers at " + StandInServer.Address(app));
        }

        /// <summary>Runs ProjectInstaller in the project context and loads the first scene, as the player does at launch.</summary>
        public static void Start()
        {
            SceneManager.SceneBuilder = Scenes.Build;
            Type projectInstaller = Scenes.Find("ProjectInstaller");
            if (projectInstaller != null) ProjectContext.Instance.Install(projectInstaller);
            SceneManager.Load(FirstScene, LoadSceneMode.Single);
        }
    }
}
