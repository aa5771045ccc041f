// Stand-in for the Unity player loop. The host steps frames on a simulated clock: each frame runs the posted main-thread work,
// Start, Update, the coroutines, LateUpdate, the end-of-frame coroutines and the delayed destroys. Not a Unity type.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        class Routine
        {
            public MonoBehaviour Owner;
            public Coroutine Handle;
            public IEnumerator Root;
            public readonly Stack<IEnumerator> Stack = new Stack<IEnumerator>();
            public Func<bool> Waiting;
            public bool EndOfFrame;
        }

        class Pending
        {
            public MonoBehaviour Owner;
            public string Method;
            public float Due;
            public float Repeat;
            public Action Work;
        }

        static readonly List<Component> live = new List<Component>();
        static readonly List<Routine> routines = new List<Routine>();
        static readonly List<Pending> pending = new List<Pending>();
        static readonly Queue<Action> posted = new Queue<Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        /// <summary>Simulated seconds a frame lasts (setting LUDO_FRAME_SECONDS, default 1/30).</summary>
        public static float FrameSeconds = ParseFrameSeconds();
        /// <summary>Called once a frame after Update, for the stand-ins that run on the frame clock (UniRx, DOTween, BestHTTP).</summary>
        public static event Action FrameUpdate;
        public static int MainThreadId { get; private set; } = Thread.CurrentThread.ManagedThreadId;
        public static bool QuitRequested { get; internal set; }

        static float ParseFrameSeconds()
        {
            string s = Environment.GetEnvironmentVariable("LUDO_FRAME_SECONDS");
            return float.TryParse(s, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out float f) && f > 0 ? f : 1f / 30f;
        }

        /// <summary>Queues work for the main thread; it runs at the start of the next frame.</summary>
        public static void Post(Action work) { lock (posted) posted.Enqueue(work); }

        /// <summary>Runs work after simulated seconds (0: at the end of this frame).</summary>
        public static void Later(float seconds, Action work)
        {
            pending.Add(new Pending { Due = Time.time + Math.Max(seconds, 0f), Repeat = -1f, Work = work });
        }

        public static void Step()
        {
            MainThreadId = Thread.CurrentThread.ManagedThreadId;
            Time.Advance(FrameSeconds);
            while (true)
            {
                Action work;
                lock (posted) { if (posted.Count == 0) break; work = posted.Dequeue(); }
                Guard(work);
            }
            foreach (Component c in live.ToArray())
                if (Runs(c) && !c.started) { c.started = true; CallMessage(c, "Start", null); }
            foreach (Component c in live.ToArray())
                if (Runs(c) && c.started) CallMessage(c, "Update", null);
            RunPending();
            RunRoutines(false);
            Guard(() => FrameUpdate?.Invoke());
            foreach (Component c in live.ToArray())
                if (Runs(c) && c.started) CallMessage(c, "LateUpdate", null);
            RunRoutines(true);
        }

        public static void RunFrames(int frames) { for (int i = 0; i < frames && !QuitRequested; i++) Step(); }
        public static void RunSeconds(float seconds) { RunFrames((int)Math.Ceiling(seconds / FrameSeconds)); }
        /// <summary>Steps frames until the condition holds or the simulated seconds run out; says whether it held.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            float end = Time.time + maxSeconds;
            while (!condition())
            {
                if (Time.time >= end || QuitRequested) return false;
                Step();
            }
            return true;
        }

        /// <summary>Forgets every object, routine and the clock: a fresh player (tests).</summary>
        public static void Reset()
        {
            // objects made by OnDestroy/OnDisable while destroying (a singleton's Instance) go too
            for (int pass = 0; pass < 3 && GameObject.All.Count > 0; pass++)
                foreach (GameObject go in GameObject.All.ToArray()) if (go.transform.parent == null) go.DestroyNow();
            GameObject.All.Clear();
            live.Clear(); routines.Clear(); pending.Clear();
            lock (posted) posted.Clear();
            QuitRequested = false;
            Time.Reset();
            SceneManagement.SceneManager.Reset();
        }

        static bool Runs(Component c)
        {
            return !c.destroyed && c.enabledCalled && c.gameObject.activeInHierarchy && (!(c is Behaviour b) || b.enabled);
        }

        internal static void Register(Component c) { if (c is MonoBehaviour) live.Add(c); }
        internal static void Unregister(Component c)
        {
            live.Remove(c);
            routines.RemoveAll(r => ReferenceEquals(r.Owner, c)); // c is destroyed now: == would also match the ownerless work of Later
            pending.RemoveAll(p => ReferenceEquals(p.Owner, c));
        }

        static void Guard(Action work)
        {
            try { work(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        internal static object CallMessage(object target, string method, object arg)
        {
            Type type = target.GetType();
            MethodInfo m;
            lock (methods)
            {
                if (!methods.TryGetValue((type, method), out m))
                {
                    for (Type t = type; t != null && m == null; t = t.BaseType)
                        m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                             .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1 && !x.IsGenericMethodDefinition);
                    methods[(type, method)] = m;
                }
            }
            if (m == null) return null;
            object result = null;
            object[] args = m.GetParameters().Length == 1 ? new[] { arg } : null;
            try { result = m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            if (result is IEnumerator routine && target is MonoBehaviour mb && method != "StartCoroutine" && IsMessage(method))
                return mb.StartCoroutine(routine);
            return result;
        }

        static bool IsMessage(string method) { return method == "Start"; }

        /// <summary>Calls a message method (OnApplicationPause, OnMouseDown...) on every live component that has it.</summary>
        public static void Broadcast(string method, object arg)
        {
            foreach (Component c in live.ToArray()) if (!c.destroyed) CallMessage(c, method, arg);
        }

        // Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            var r = new Routine { Owner = owner, Handle = new Coroutine(), Root = routine };
            r.Stack.Push(routine);
            routines.Add(r);
            Advance(r);
            return r.Handle;
        }

        internal static void StopCoroutine(Coroutine handle)
        {
            foreach (Routine r in routines.Where(x => x.Handle == handle).ToArray()) Finish(r);
        }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Routine r in routines.Where(x => x.Owner == owner && x.Root == routine).ToArray()) Finish(r);
        }
        internal static void StopCoroutinesOf(Component owner)
        {
            foreach (Routine r in routines.Where(x => x.Owner == owner).ToArray()) Finish(r);
        }
        static void Finish(Routine r) { routines.Remove(r); r.Handle.IsDone = true; }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Routine r in routines.ToArray())
            {
                if (!routines.Contains(r) || r.EndOfFrame != endOfFrame) continue;
                if (r.Owner.destroyed) { Finish(r); continue; }
                if (r.Waiting != null && !r.Waiting()) continue;
                Advance(r);
            }
        }

        static void Advance(Routine r)
        {
            r.Waiting = null;
            r.EndOfFrame = false;
            while (r.Stack.Count > 0)
            {
                IEnumerator top = r.Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); Finish(r); return; }
                if (!routines.Contains(r)) return;
                if (!more) { r.Stack.Pop(); continue; }
                object y = top.Current;
                switch (y)
                {
                    case null:
                        int frame = Time.frameCount;
                        r.Waiting = () => Time.frameCount > frame; // the next frame, also when started during this frame's Update
                        return;
                    case WaitForSeconds w:
                        float due = Time.time + w.Seconds;
                        r.Waiting = () => Time.time >= due;
                        return;
                    case WaitForSecondsRealtime w:
                        float dueReal = Time.realtimeSinceStartup + w.Seconds;
                        r.Waiting = () => Time.realtimeSinceStartup >= dueReal;
                        return;
                    case WaitForEndOfFrame _:
                        r.EndOfFrame = true;
                        return;
                    case Coroutine c:
                        r.Waiting = () => c.IsDone;
                        return;
                    case CustomYieldInstruction custom:
                        if (!custom.keepWaiting) continue;
                        r.Waiting = () => !custom.keepWaiting;
                        return;
                    case AsyncOperation op:
                        r.Waiting = () => op.isDone;
                        return;
                    case IEnumerator nested:
                        r.Stack.Push(nested);
                        continue;
                    default:
                        int next = Time.frameCount;
                        r.Waiting = () => Time.frameCount > next;
                        return;
                }
            }
            Finish(r);
        }

        // Invoke
        internal static void Invoke(MonoBehaviour owner, string method, float time, float repeat)
        {
            pending.Add(new Pending { Owner = owner, Method = method, Due = Time.time + Math.Max(time, 0f), Repeat = repeat });
        }
        internal static void CancelInvoke(MonoBehaviour owner, string method)
        {
            pending.RemoveAll(p => p.Owner == owner && (method == null || p.Method == method));
        }
        internal static bool IsInvoking(MonoBehaviour owner, string method) { return pending.Any(p => p.Owner == owner && p.Method == method); }

        static void RunPending()
        {
            foreach (Pending p in pending.Where(x => x.Due <= Time.time).ToArray())
            {
                if (!pending.Contains(p)) continue;
                if (p.Repeat > 0f) p.Due += p.Repeat; else pending.Remove(p);
                if (p.Work != null) Guard(p.Work);
                else if (!p.Owner.destroyed) CallMessage(p.Owner, p.Method, null);
            }
        }

        // Scene content
        /// <summary>A blank object of an engine type, standing where the scene or the art would have held one.</summary>
        public static Object Blank(Type type, string name)
        {
            if (type == typeof(GameObject)) return new GameObject(name);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (type.IsAbstract || type == typeof(Component)) return null;
                if (typeof(Transform).IsAssignableFrom(type)) return new GameObject(name).transform;
                return new GameObject(name).AddComponent(type);
            }
            if (type.IsAbstract || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return null;
            var o = (Object)Activator.CreateInstance(type, true);
            o.name = name;
            return o;
        }

        [ThreadStatic] static int fillDepth;

        /// <summary>Fills the null [SerializeField] and public fields of engine types with blank objects, as the scene would have.</summary>
        internal static void FillSceneFields(Component c)
        {
            if (fillDepth > 2 || c is Transform) return;
            fillDepth++;
            try
            {
                for (Type t = c.GetType(); t != null && t.Assembly != typeof(Engine).Assembly; t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly || f.IsLiteral || f.GetValue(c) != null) continue;
                        if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (f.GetCustomAttribute<NonSerializedAttribute>() != null) continue;
                        if (f.GetCustomAttributes().Any(a => a.GetType().Name == "InjectAttribute")) continue; // injection fills it
                        object value = BlankValue(f.FieldType, f.Name, c);
                        if (value != null) f.SetValue(c, value);
                    }
            }
            finally { fillDepth--; }
        }

        static object BlankValue(Type type, string name, Component owner)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            if (type.IsClass && !type.IsAbstract && type.IsSerializable && type.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null)
                return Activator.CreateInstance(type);
            if (typeof(Component).IsAssignableFrom(type) && !type.IsAbstract && type != typeof(Component) && !typeof(Transform).IsAssignableFrom(type))
            {
                // a child of the owner, woken with it: in a scene being built, after the scene's injection
                var child = new GameObject(name);
                child.SetActive(false);
                child.transform.SetParent(owner.transform, false);
                Component made = child.AddComponent(type);
                child.SetActive(true);
                return made;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                Object blank = Blank(type, name);
                if (blank is Component bc && bc.transform != owner.transform) bc.transform.SetParent(owner.transform, false);
                if (blank is GameObject go) go.transform.SetParent(owner.transform, false);
                return blank;
            }
            return null;
        }
    }
}
