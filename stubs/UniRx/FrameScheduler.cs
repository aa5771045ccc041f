// Stand-in for UniRx's main-thread scheduler and MainThreadDispatcher: a System.Reactive scheduler whose clock is
// UnityEngine.Time and whose queue runs from Engine.FrameUpdate, plus the per-frame steps (UniRx's micro coroutines),
// the coroutine host and the AddTo(GameObject) watch. Nothing here uses real time or other threads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Concurrency;
using UnityEngine;

namespace UniRx
{
    internal sealed class FrameScheduler : IScheduler, ISchedulerPeriodic, IStopwatchProvider, IServiceProvider
    {
        public static readonly FrameScheduler Instance = new FrameScheduler();
        static readonly DateTimeOffset Epoch = new DateTimeOffset(2000, 1, 1, 0, 0, 0, TimeSpan.Zero);
        const double Epsilon = 1e-4;

        sealed class Item : IDisposable
        {
            public double Due;
            public double Period = -1;
            public int Frame;
            public long Order;
            public Func<IDisposable> Work;
            public bool Cancelled;
            public IDisposable Inner;
            public void Dispose() { Cancelled = true; Inner?.Dispose(); }
        }

        sealed class Step : IDisposable
        {
            public Func<bool> Next;
            public bool Cancelled;
            public void Dispose() { Cancelled = true; }
        }

        sealed class Stopwatch : IStopwatch
        {
            readonly double start = Time.time;
            public TimeSpan Elapsed { get { return TimeSpan.FromSeconds(Time.time - start); } }
        }

        readonly object gate = new object();
        readonly List<Item> items = new List<Item>();
        readonly List<Step> steps = new List<Step>();
        readonly List<KeyValuePair<GameObject, IDisposable>> watched = new List<KeyValuePair<GameObject, IDisposable>>();
        long order;
        float lastTime;
        CoroutineHost host;

        FrameScheduler() { Engine.FrameUpdate += Pump; }

        public DateTimeOffset Now { get { return Epoch.AddSeconds(Time.time); } }

        public IDisposable Schedule<TState>(TState state, Func<IScheduler, TState, IDisposable> action)
        {
            return Add(0, -1, () => action(this, state));
        }

        public IDisposable Schedule<TState>(TState state, TimeSpan dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Add(Math.Max(dueTime.TotalSeconds, 0), -1, () => action(this, state));
        }

        public IDisposable Schedule<TState>(TState state, DateTimeOffset dueTime, Func<IScheduler, TState, IDisposable> action)
        {
            return Schedule(state, dueTime - Now, action);
        }

        public IDisposable SchedulePeriodic<TState>(TState state, TimeSpan period, Func<TState, TState> action)
        {
            return Add(period.TotalSeconds, period.TotalSeconds, () => { state = action(state); return null; });
        }

        public IStopwatch StartStopwatch() { return new Stopwatch(); }

        public object GetService(Type serviceType)
        {
            return serviceType == typeof(ISchedulerPeriodic) || serviceType == typeof(IStopwatchProvider) ? this : null;
        }

        Item Add(double delay, double period, Func<IDisposable> work)
        {
            var item = new Item { Due = Time.time + delay, Period = period, Frame = Time.frameCount, Work = work };
            lock (gate) { CheckClock(); item.Order = order++; items.Add(item); }
            return item;
        }

        /// <summary>Runs a step once a frame, from the next frame update on, until it answers false (UniRx's micro coroutines).</summary>
        public IDisposable AddStep(Func<bool> next)
        {
            var step = new Step { Next = next };
            lock (gate) { CheckClock(); steps.Add(step); }
            return step;
        }

        /// <summary>Disposes the disposable once the GameObject is destroyed.</summary>
        public void Watch(GameObject owner, IDisposable disposable)
        {
            lock (gate) { CheckClock(); watched.Add(new KeyValuePair<GameObject, IDisposable>(owner, disposable)); }
        }

        /// <summary>Runs a coroutine on the hidden dispatcher object; disposing stops it.</summary>
        public IDisposable StartCoroutine(IEnumerator routine)
        {
            if (host == null)
            {
                var go = new GameObject("MainThreadDispatcher");
                UnityEngine.Object.DontDestroyOnLoad(go);
                host = go.AddComponent<CoroutineHost>();
            }
            CoroutineHost owner = host;
            Coroutine handle = owner.StartCoroutine(routine);
            return System.Reactive.Disposables.Disposable.Create(() => { if (owner != null) owner.StopCoroutine(handle); });
        }

        void Pump()
        {
            lock (gate) CheckClock();

            KeyValuePair<GameObject, IDisposable>[] dead;
            lock (gate)
            {
                dead = watched.Where(w => w.Key == null).ToArray();
                watched.RemoveAll(w => w.Key == null);
            }
            foreach (var w in dead) Guard(() => w.Value.Dispose());

            Step[] stepNow;
            lock (gate) stepNow = steps.ToArray();
            foreach (Step s in stepNow)
            {
                bool more = false;
                if (!s.Cancelled) Guard(() => more = s.Next());
                if (!more || s.Cancelled) lock (gate) steps.Remove(s);
            }

            double now = Time.time + Epsilon;
            int frame = Time.frameCount;
            Item[] due;
            lock (gate) due = items.Where(i => i.Due <= now && i.Frame < frame).OrderBy(i => i.Due).ThenBy(i => i.Order).ToArray();
            foreach (Item item in due)
            {
                if (item.Cancelled) { lock (gate) items.Remove(item); continue; }
                if (item.Period >= 0)
                {
                    item.Due += item.Period;
                    item.Frame = frame;
                }
                else lock (gate) items.Remove(item);
                Guard(() =>
                {
                    IDisposable inner = item.Work();
                    if (inner != null) { if (item.Cancelled) inner.Dispose(); else item.Inner = inner; }
                });
            }
            lock (gate) items.RemoveAll(i => i.Cancelled);
        }

        void CheckClock()
        {
            // The clock went back: Engine.Reset started a new player, and the old clock's work belongs to the one that is gone.
            if (Time.time < lastTime) { items.Clear(); steps.Clear(); watched.Clear(); }
            lastTime = Time.time;
        }

        static void Guard(Action work)
        {
            try { work(); }
            catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }
    }

    internal sealed class CoroutineHost : MonoBehaviour
    {
    }
}
