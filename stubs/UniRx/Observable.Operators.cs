// Stand-in for the UniRx operators the game chains. System.Reactive does the work; where UniRx differs and the game
// relies on it, UniRx's meaning is kept: ContinueWith subscribes to the next observable only after the LAST value of
// the first (a first that completes with no value completes the chain), First emits (not blocks), Delay runs on the
// frame clock, AsSingleUnitObservable emits one Unit on completion.
using System;
using System.Reactive.Disposables;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static partial class Observable
    {
        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Rx.Do(source, onNext);
        }

        public static IObservable<T> DoOnCompleted<T>(this IObservable<T> source, Action onCompleted)
        {
            return Rx.Do(source, _ => { }, onCompleted);
        }

        /// <summary>Calls the action each time something subscribes, just before subscribing to the source.</summary>
        public static IObservable<T> DoOnSubscribe<T>(this IObservable<T> source, Action onSubscribe)
        {
            return Rx.Defer(() =>
            {
                onSubscribe();
                return source;
            });
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<TR> Select<T, TR>(this IObservable<T> source, Func<T, TR> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<T> Take<T>(this IObservable<T> source, int count)
        {
            return Rx.Take(source, count);
        }

        public static IObservable<T> TakeWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.TakeWhile(source, predicate);
        }

        /// <summary>Emits the first value and completes; an error if the source completes empty.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source)
        {
            return Rx.FirstAsync(source);
        }

        /// <summary>Shifts values and completion by the due time on the frame clock.</summary>
        public static IObservable<T> Delay<T>(this IObservable<T> source, TimeSpan dueTime)
        {
            return Rx.Delay(source, dueTime, FrameScheduler.Instance);
        }

        public static IObservable<T> StartWith<T>(this IObservable<T> source, params T[] values)
        {
            return Rx.StartWith(source, values);
        }

        public static IObservable<T> AsObservable<T>(this IObservable<T> source)
        {
            return Rx.AsObservable(source);
        }

        /// <summary>Ignores the values; emits one Unit when the source completes, then completes.</summary>
        public static IObservable<Unit> AsSingleUnitObservable<T>(this IObservable<T> source)
        {
            return Rx.Select(Rx.LastOrDefaultAsync(source), _ => Unit.Default);
        }

        public static IObservable<Unit> AsUnitObservable<T>(this IObservable<T> source)
        {
            return Rx.Select(source, _ => Unit.Default);
        }

        /// <summary>After the source completes with a value, continues with the other observable; a source that completes empty completes.</summary>
        public static IObservable<TR> ContinueWith<T, TR>(this IObservable<T> source, IObservable<TR> other)
        {
            return ContinueAfterLast(source, (T _) => other);
        }

        /// <summary>After the source completes, continues with the observable made from its last value (UniRx's ContinueWith).</summary>
        static IObservable<TR> ContinueAfterLast<T, TR>(IObservable<T> source, Func<T, IObservable<TR>> selector)
        {
            return Rx.Create<TR>(observer =>
            {
                var serial = new SerialDisposable();
                bool seenValue = false;
                T lastValue = default(T);
                serial.Disposable = source.Subscribe(
                    value => { seenValue = true; lastValue = value; },
                    observer.OnError,
                    () =>
                    {
                        if (!seenValue)
                        {
                            observer.OnCompleted();
                            return;
                        }
                        IObservable<TR> next;
                        try { next = selector(lastValue); }
                        catch (Exception e) { observer.OnError(e); return; }
                        serial.Disposable = next.Subscribe(observer);
                    });
                return serial;
            });
        }
    }
}
