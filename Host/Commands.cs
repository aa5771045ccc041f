// The device's touch screen and back key, typed: click NAME, type NAME TEXT, back, wait SECONDS, screen, quit.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Debug = UnityEngine.Debug;

namespace Host
{
    public static class Commands
    {
        public static void Run(string line, float speed)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return;
            Console.WriteLine("> " + line.Trim());
            switch (words[0])
            {
                case "click": Click(Arg(words, 1)); Wait(0.5f, speed); break;
                case "type": Type(Arg(words, 1), words.Length > 2 ? words[2] : ""); Wait(0.5f, speed); break;
                case "back": Input.ReleaseKey(KeyCode.Escape); Wait(0.5f, speed); break;
                case "wait": if (float.TryParse(Arg(words, 1), NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds)) { Wait(seconds, speed); break; } goto default;
                case "screen": Screen(); break;
                case "quit": Application.Quit(); break;
                default: Console.WriteLine("commands: click NAME | type NAME TEXT | back | wait SECONDS | screen | quit"); break;
            }
        }

        static string Arg(string[] words, int i) { return words.Length > i ? words[i] : ""; }

        static void Wait(float seconds, float speed)
        {
            var clock = Stopwatch.StartNew();
            float start = Time.time;
            while (Time.time - start < seconds && !Engine.QuitRequested)
            {
                Engine.Step();
                if (speed > 0f)
                {
                    double ahead = (Time.time - start) / speed - clock.Elapsed.TotalSeconds;
                    if (ahead > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(ahead));
                }
            }
        }

        static GameObject Active(string name)
        {
            return UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).FirstOrDefault(g => g.name == name);
        }

        /// <summary>Presses the button with that name among active objects, or taps the object (the finger down there, and OnMouseDown).</summary>
        static void Click(string name)
        {
            GameObject go = Active(name);
            if (go == null) { Console.WriteLine("no active object named " + name); return; }
            Button button = go.GetComponent<Button>();
            if (button != null)
            {
                try { button.OnPointerClick(null); }
                catch (Exception e) { Debug.LogException(e); } // as the event system does: the error is logged, the app goes on
            }
            else
            {
                Press(go.transform.position);
                go.SendMessage("OnMouseDown");
            }
        }

        /// <summary>The finger down on the screen at that place of the world, as Input shows it to the next frame.</summary>
        static void Press(Vector3 place)
        {
            Camera cam = Camera.main;
            if (cam == null) return;
            Vector3 d = place - cam.transform.position;
            float h = cam.orthographicSize, w = h * cam.aspect;
            Input.PressMouseButton(0, new Vector3((d.x / (2 * w) + 0.5f) * UnityEngine.Screen.width, (d.y / (2 * h) + 0.5f) * UnityEngine.Screen.height, 0));
        }

        static void Type(string name, string text)
        {
            InputField field = Active(name)?.GetComponent<InputField>();
            if (field == null) { Console.WriteLine("no active input field named " + name); return; }
            field.text = text;
        }

        /// <summary>Prints the router's current end point, then the texts and buttons of the active screens and the objects that take a tap.</summary>
        static void Screen()
        {
            Type router = Scenes.Find("SceneNavigationManager");
            object manager = router?.GetMethod("getInstance").Invoke(null, null);
            if (manager != null)
            {
                var stack = (Array)router.GetProperty("_BackStack").GetValue(manager);
                int index = (int)router.GetProperty("_BackStackIndex").GetValue(manager);
                object top = index >= 0 ? stack.GetValue(index) : null;
                Console.WriteLine("route: " + (top == null ? "(none)" : top.GetType().GetField("url").GetValue(top)));
            }
            foreach (TMP_Text text in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
                if (!string.IsNullOrEmpty(text.text)) Console.WriteLine("  text " + text.name + ": " + text.text);
            foreach (Button button in UnityEngine.Object.FindObjectsOfType<Button>())
                Console.WriteLine("  button " + button.name + (button.interactable ? "" : " (not interactable)"));
            foreach (GameObject go in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(b => Tappable(b.GetType())).Select(b => b.gameObject).Distinct())
                Console.WriteLine("  tap " + go.name);
        }

        /// <summary>Whether the component has OnMouseDown, which click sends to an object without a button.</summary>
        static bool Tappable(System.Type type)
        {
            for (; type != null; type = type.BaseType)
                if (type.GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) != null) return true;
            return false;
        }
    }
}
