// Stand-in for UniRx's Observable factories: time-based ones (Timer, Interval) are System.Reactive's on the frame clock
// scheduler (UnityEngine.Time, run from Engine.FrameUpdate); frame-based ones (EveryUpdate, NextFrame, TimerFrame)
// count frame updates as UniRx's micro coroutines do; WhenAll, FromCoroutine and the Unity helpers as UniRx has them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public enum FrameCountType
    {
        Update,
        FixedUpdate,
        EndOfFrame
    }

    public static partial class Observable
    {
        /// <summary>Emits 0 once after the due time (simulated seconds, never before the next frame), then completes.</summary>
        public static IObservable<long> Timer(TimeSpan dueTime)
        {
            return Rx.Timer(dueTime, FrameScheduler.Instance);
        }

        public static IObservable<long> Timer(TimeSpan dueTime, TimeSpan period)
        {
            return Rx.Timer(dueTime, period, FrameScheduler.Instance);
        }

        /// <summary>Emits 0, 1, 2... every period (simulated seconds).</summary>
        public static IObservable<long> Interval(TimeSpan period)
        {
            return Rx.Interval(period, FrameScheduler.Instance);
        }

        /// <summary>Emits 0, 1, 2... once a frame, from the frame after the first frame update.</summary>
        public static IObservable<long> EveryUpdate()
        {
            return FromSteps<long>(observer =>
            {
                long count = -1;
                return () =>
                {
                    if (count >= 0) observer.OnNext(count);
                    count++;
                    return true;
                };
            });
        }

        /// <summary>Emits Unit on the next frame, then completes.</summary>
        public static IObservable<Unit> NextFrame(FrameCountType frameCountType = FrameCountType.Update)
        {
            return FromSteps<Unit>(observer =>
            {
                bool waited = false;
                return () =>
                {
                    if (!waited) { waited = true; return true; }
                    observer.OnNext(Unit.Default);
                    observer.OnCompleted();
                    return false;
                };
            });
        }

        /// <summary>Emits 0 after the given number of frames, then completes.</summary>
        public static IObservable<long> TimerFrame(int dueTimeFrameCount, FrameCountType dueTimeFrameCountType = FrameCountType.Update)
        {
            return FromSteps<long>(observer =>
            {
                int current = 0;
                int due = Math.Max(dueTimeFrameCount, 0);
                return () =>
                {
                    if (current++ != due) return true;
                    observer.OnNext(0L);
                    observer.OnCompleted();
                    return false;
                };
            });
        }

        static IObservable<T> FromSteps<T>(Func<IObserver<T>, Func<bool>> start)
        {
            return Rx.Create<T>(observer => FrameScheduler.Instance.AddStep(start(observer)));
        }

        /// <summary>Runs the coroutine on the main-thread dispatcher; emits Unit when it ends, then completes. Disposing stops it.</summary>
        public static IObservable<Unit> FromCoroutine(Func<IEnumerator> coroutine)
        {
            return Rx.Create<Unit>(observer => FrameScheduler.Instance.StartCoroutine(Wrap(coroutine(), observer)));
        }

        static IEnumerator Wrap(IEnumerator routine, IObserver<Unit> observer)
        {
            yield return routine;
            observer.OnNext(Unit.Default);
            observer.OnCompleted();
        }

        /// <summary>Waits until every source completes, then emits Unit once and completes (at once for no sources).</summary>
        public static IObservable<Unit> WhenAll(params IObservable<Unit>[] sources)
        {
            return WhenAll((IEnumerable<IObservable<Unit>>)sources);
        }

        public static IObservable<Unit> WhenAll(this IEnumerable<IObservable<Unit>> sources)
        {
            IObservable<Unit>[] all = sources.ToArray();
            return Rx.Concat(Rx.IgnoreElements(Rx.Merge(all)), Rx.Return(Unit.Default));
        }

        /// <summary>Waits until every source completes, then emits the last value of each (default when none), in order.</summary>
        public static IObservable<T[]> WhenAll<T>(params IObservable<T>[] sources)
        {
            return WhenAll((IEnumerable<IObservable<T>>)sources);
        }

        public static IObservable<T[]> WhenAll<T>(this IEnumerable<IObservable<T>> sources)
        {
            IObservable<T>[] all = sources.ToArray();
            if (all.Length == 0) return Rx.Return(new T[0]);
            IObservable<KeyValuePair<int, T>>[] last = all
                .Select((s, i) => Rx.Select(Rx.LastOrDefaultAsync(s), v => new KeyValuePair<int, T>(i, v)))
                .ToArray();
            return Rx.Select(Rx.ToList(Rx.Merge(last)), pairs => pairs.OrderBy(p => p.Key).Select(p => p.Value).ToArray());
        }
    }

    public static class UnityEventExtensions
    {
        public static IObservable<Unit> AsObservable(this UnityEvent unityEvent)
        {
            return Rx.Create<Unit>(observer =>
            {
                UnityAction call = () => observer.OnNext(Unit.Default);
                unityEvent.AddListener(call);
                return System.Reactive.Disposables.Disposable.Create(() => unityEvent.RemoveListener(call));
            });
        }
    }

    public static class UnityUIComponentExtensions
    {
        /// <summary>Emits Unit on every click of the button.</summary>
        public static IObservable<Unit> OnClickAsObservable(this Button button)
        {
            return button.onClick.AsObservable();
        }
    }

    public static class AsyncOperationExtensions
    {
        /// <summary>Emits the operation once it is done, then completes.</summary>
        public static IObservable<AsyncOperation> AsObservable(this AsyncOperation asyncOperation)
        {
            return Rx.Create<AsyncOperation>(observer =>
            {
                bool active = true;
                Action<AsyncOperation> done = op =>
                {
                    if (!active) return;
                    active = false;
                    observer.OnNext(op);
                    observer.OnCompleted();
                };
                asyncOperation.completed += done;
                if (asyncOperation.isDone) done(asyncOperation);
                return System.Reactive.Disposables.Disposable.Create(() => { active = false; asyncOperation.completed -= done; });
            });
        }
    }
}
