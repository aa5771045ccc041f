// Stand-in for Zenject.ZenjectSceneLoader: loads a scene through SceneManager and hands the extra bindings and the parent
// container to that scene's SceneContext.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenject
{
    public enum LoadSceneRelationship
    {
        None,      // the new scene's container falls back to the project container
        Child,     // ... to the container of the scene that loads it
        Sibling    // ... to the parent of that container
    }

    public class ZenjectSceneLoader
    {
        class Pending
        {
            public string Scene;
            public Action<DiContainer> ExtraBindings;
            public DiContainer Parent;
        }

        static readonly List<Pending> pending = new List<Pending>();
        readonly DiContainer container;

        internal ZenjectSceneLoader(DiContainer container) { this.container = container; }

        public void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single, null, LoadSceneRelationship.None); }
        public void LoadScene(string sceneName, LoadSceneMode loadMode) { LoadScene(sceneName, loadMode, null, LoadSceneRelationship.None); }
        public void LoadScene(string sceneName, LoadSceneMode loadMode, Action<DiContainer> extraBindings) { LoadScene(sceneName, loadMode, extraBindings, LoadSceneRelationship.None); }
        public void LoadScene(string sceneName, LoadSceneMode loadMode, Action<DiContainer> extraBindings, LoadSceneRelationship containerMode)
        {
            Prepare(sceneName, extraBindings, containerMode);
            SceneManager.LoadScene(sceneName, loadMode);
        }

        public AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single, null, LoadSceneRelationship.None); }
        public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode loadMode) { return LoadSceneAsync(sceneName, loadMode, null, LoadSceneRelationship.None); }
        public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode loadMode, Action<DiContainer> extraBindings) { return LoadSceneAsync(sceneName, loadMode, extraBindings, LoadSceneRelationship.None); }
        public AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode loadMode, Action<DiContainer> extraBindings, LoadSceneRelationship containerMode)
        {
            Prepare(sceneName, extraBindings, containerMode);
            return SceneManager.LoadSceneAsync(sceneName, loadMode);
        }

        void Prepare(string sceneName, Action<DiContainer> extraBindings, LoadSceneRelationship containerMode)
        {
            DiContainer parent = containerMode == LoadSceneRelationship.Child ? container
                : containerMode == LoadSceneRelationship.Sibling ? container.ParentContainer
                : null;
            pending.Add(new Pending { Scene = sceneName, ExtraBindings = extraBindings, Parent = parent });
        }

        /// <summary>The oldest waiting load of this scene: its extra bindings and parent container (null: the project's).</summary>
        internal static Action<DiContainer> TakePending(string sceneName, out DiContainer parent)
        {
            int i = pending.FindIndex(p => p.Scene == sceneName);
            parent = null;
            if (i < 0) return null;
            Pending p = pending[i];
            pending.RemoveAt(i);
            parent = p.Parent;
            return p.ExtraBindings;
        }

        internal static void ForgetPending() { pending.Clear(); }
    }
}
