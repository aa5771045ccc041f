// The start of the program: does the Unity player's part and no more. It loads the first scene and steps frames
// on the simulated clock until Application.Quit or the frame/time limit given on the command line.
using System;
using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Host
{
    public static class Program
    {
        public const string FirstScene = "Bootstrap";

        public static int Main(string[] args)
        {
            int frames = int.MaxValue;
            float seconds = float.MaxValue;
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--frames") frames = int.Parse(args[++i], CultureInfo.InvariantCulture);
                else if (args[i] == "--seconds") seconds = float.Parse(args[++i], CultureInfo.InvariantCulture);
            }
            Start();
            while (!Engine.QuitRequested && Time.frameCount < frames && Time.time < seconds)
                Engine.Step();
            Debug.Log("Host: stopped at frame " + Time.frameCount + ", " + Time.time.ToString("F1", CultureInfo.InvariantCulture) + " s");
            return 0;
        }

        /// <summary>Loads the first scene, as the player does at launch.</summary>
        public static void Start()
        {
            SceneManager.SceneBuilder = Scenes.Build;
            SceneManager.Load(FirstScene, LoadSceneMode.Single);
        }
    }
}
