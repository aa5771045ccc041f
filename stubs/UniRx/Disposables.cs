// Stand-in for UniRx's CompositeDisposable, Disposable.Empty and the AddTo extensions. The collection is
// System.Reactive's; AddTo(GameObject/Component) disposes once the GameObject is destroyed (checked every frame).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public sealed class CompositeDisposable : ICollection<IDisposable>, IDisposable
    {
        readonly System.Reactive.Disposables.CompositeDisposable inner = new System.Reactive.Disposables.CompositeDisposable();

        public int Count { get { return inner.Count; } }
        public bool IsReadOnly { get { return false; } }
        public bool IsDisposed { get { return inner.IsDisposed; } }

        /// <summary>Adds the item; once this is disposed, an added item is disposed at once.</summary>
        public void Add(IDisposable item) { inner.Add(item); }
        public bool Remove(IDisposable item) { return inner.Remove(item); }
        /// <summary>Disposes and removes every item; this stays usable.</summary>
        public void Clear() { inner.Clear(); }
        public bool Contains(IDisposable item) { return inner.Contains(item); }
        public void CopyTo(IDisposable[] array, int arrayIndex) { inner.CopyTo(array, arrayIndex); }
        public void Dispose() { inner.Dispose(); }
        public IEnumerator<IDisposable> GetEnumerator() { return inner.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class Disposable
    {
        public static readonly IDisposable Empty = System.Reactive.Disposables.Disposable.Empty;
    }

    public static class DisposableExtensions
    {
        public static T AddTo<T>(this T disposable, ICollection<IDisposable> container) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException("disposable");
            if (container == null) throw new ArgumentNullException("container");
            container.Add(disposable);
            return disposable;
        }

        /// <summary>Disposes the disposable when the GameObject is destroyed (at once if it is already gone).</summary>
        public static T AddTo<T>(this T disposable, GameObject gameObject) where T : IDisposable
        {
            if (disposable == null) throw new ArgumentNullException("disposable");
            if (gameObject == null)
            {
                disposable.Dispose();
                return disposable;
            }
            FrameScheduler.Instance.Watch(gameObject, disposable);
            return disposable;
        }

        /// <summary>Disposes the disposable when the component's GameObject is destroyed.</summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            return AddTo(disposable, gameObjectComponent.gameObject);
        }
    }
}
