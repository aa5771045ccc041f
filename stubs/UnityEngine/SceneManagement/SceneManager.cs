// Stand-in for UnityEngine.SceneManagement: scenes are not files here; the host gives SceneBuilder, which creates a scene's root objects by name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        internal static readonly Scene DontDestroyOnLoad = new Scene("DontDestroyOnLoad", -1);
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
        public bool IsValid() { return name != null; }
        public bool isLoaded { get { string n = name; return SceneManager.Loaded.Any(s => s.name == n); } }
        public GameObject[] GetRootGameObjects()
        {
            string n = name;
            return GameObject.All.Where(g => g.transform.parent == null && g.scene.name == n).ToArray();
        }
        public int rootCount { get { return GetRootGameObjects().Length; } }
        public static bool operator ==(Scene a, Scene b) { return a.name == b.name; }
        public static bool operator !=(Scene a, Scene b) { return a.name != b.name; }
        public override bool Equals(object o) { return o is Scene s && s == this; }
        public override int GetHashCode() { return name == null ? 0 : name.GetHashCode(); }
    }

    public static class SceneManager
    {
        internal static readonly List<Scene> Loaded = new List<Scene>();
        static Scene active;
        static Scene? building;

        /// <summary>Set by the host: creates the root objects (and runs the installers) of the scene with this name.</summary>
        public static Action<string> SceneBuilder;

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        internal static Scene SceneBeingBuilt { get { return building ?? active; } }

        public static int sceneCount { get { return Loaded.Count; } }
        public static Scene GetSceneAt(int index) { return Loaded[index]; }
        public static Scene GetActiveScene() { return active; }
        public static Scene GetSceneByName(string name) { return Loaded.FirstOrDefault(s => s.name == name); }
        public static bool SetActiveScene(Scene scene)
        {
            if (!Loaded.Contains(scene)) return false;
            Scene old = active;
            active = scene;
            activeSceneChanged?.Invoke(old, scene);
            return true;
        }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(int sceneBuildIndex) { throw new NotSupportedException("scenes are loaded by name here"); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { LoadSceneAsync(sceneName, mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            Engine.Post(() => { Load(sceneName, mode); op.Complete(); });
            return op;
        }

        /// <summary>Loads a scene now (the host's first scene, tests).</summary>
        public static Scene Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (Scene s in Loaded.ToArray()) Unload(s);
            var scene = new Scene(sceneName, Loaded.Count);
            Loaded.Add(scene);
            if (mode == LoadSceneMode.Single || Loaded.Count == 1) active = scene;
            Debug.Log("SceneManager: load " + sceneName + " (" + mode + ")");
            Scene? outer = building;
            building = scene;
            try
            {
                if (SceneBuilder == null) throw new InvalidOperationException("no SceneBuilder: the host builds the scenes");
                SceneBuilder(sceneName);
            }
            finally { building = outer; }
            sceneLoaded?.Invoke(scene, mode);
            return scene;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.Post(() => { Scene s = GetSceneByName(sceneName); if (s.IsValid()) Unload(s); op.Complete(); });
            return op;
        }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { return UnloadSceneAsync(scene.name); }

        static void Unload(Scene scene)
        {
            foreach (GameObject go in scene.GetRootGameObjects()) go.DestroyNow();
            Loaded.Remove(scene);
            if (active == scene) active = Loaded.FirstOrDefault();
            sceneUnloaded?.Invoke(scene);
        }

        internal static void Reset() { Loaded.Clear(); active = default(Scene); building = null; }
    }
}
