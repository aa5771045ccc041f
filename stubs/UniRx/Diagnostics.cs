// Stand-in for UniRx.Diagnostics (imported by the game): the Debug operator, which logs what passes through.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx.Diagnostics
{
    public static class ObservableDebugExtensions
    {
        public static IObservable<T> Debug<T>(this IObservable<T> source, string label = null)
        {
            string l = label == null ? "" : "[" + label + "]";
            return Rx.Do(source,
                x => UnityEngine.Debug.Log(l + "OnNext(" + x + ")"),
                e => UnityEngine.Debug.Log(l + "OnError(" + e + ")"),
                () => UnityEngine.Debug.Log(l + "OnCompleted()"));
        }
    }
}
