// Stand-in for Zenject's ProjectContext and SceneContext (and IInitializable): the host creates them; each runs its installers,
// injects its objects, then resolves the NonLazy bindings and calls IInitializable.Initialize once each.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Zenject
{
    public interface IInitializable
    {
        void Initialize();
    }

    /// <summary>The container for the whole run; scene containers fall back to it.</summary>
    public sealed class ProjectContext
    {
        static ProjectContext instance;

        public DiContainer Container { get; }
        /// <summary>"ProjectContext" (DontDestroyOnLoad): holds the MonoInstallers given by type.</summary>
        public GameObject gameObject { get; }

        /// <summary>The project context, made on first use (and again after Engine.Reset destroyed its object).</summary>
        public static ProjectContext Instance
        {
            get
            {
                if (instance == null || instance.gameObject == null) instance = new ProjectContext();
                return instance;
            }
        }
        public static bool HasInstance { get { return instance != null && instance.gameObject != null; } }

        ProjectContext()
        {
            gameObject = new GameObject("ProjectContext");
            UnityEngine.Object.DontDestroyOnLoad(gameObject);
            Container = new DiContainer { KeepAcrossScenes = true };
            Container.BindInstance(new ZenjectSceneLoader(Container));
        }

        /// <summary>Creates the installers (MonoInstaller types as components on this context's object), runs their InstallBindings,
        /// then resolves the NonLazy bindings and initializes the IInitializables.</summary>
        public void Install(params Type[] installerTypes)
        {
            gameObject.SetActive(false);
            Contexts.Install(Container, Contexts.Create(gameObject, installerTypes));
            gameObject.SetActive(true);
            Container.ResolveRoots();
        }

        /// <summary>Forgets the project context and the pending scene bindings (tests).</summary>
        public static void Reset()
        {
            instance = null;
            ZenjectSceneLoader.ForgetPending();
        }
    }

    /// <summary>One loaded scene's container; its parent is the project container (or the one ZenjectSceneLoader named).</summary>
    public sealed class SceneContext
    {
        public string SceneName { get; }
        public DiContainer Container { get; }
        /// <summary>"SceneContext", a root object of the scene: holds the MonoInstallers given by type.</summary>
        public GameObject gameObject { get; }

        SceneContext(string sceneName, DiContainer parent)
        {
            SceneName = sceneName;
            Container = new DiContainer(parent);
            Container.BindInstance(new ZenjectSceneLoader(Container));
            gameObject = new GameObject("SceneContext");
            gameObject.SetActive(false);
        }

        /// <summary>Runs a scene's context. The roots are the scene's root objects, built inactive so that no Awake has run yet.
        /// In order: the ZenjectSceneLoader's extra bindings for this scene, then bindings (may be null), then the installers
        /// (those given by type, then the MonoInstallers on the roots); then every component on the roots is injected;
        /// then the roots are activated (Awake, OnEnable); then NonLazy bindings are resolved and IInitializable.Initialize called.</summary>
        public static SceneContext Run(string sceneName, GameObject[] roots, Action<DiContainer> bindings, params Type[] installerTypes)
        {
            roots = roots ?? new GameObject[0];
            Action<DiContainer> extra = ZenjectSceneLoader.TakePending(sceneName, out DiContainer parent);
            var context = new SceneContext(sceneName, parent ?? ProjectContext.Instance.Container);
            DiContainer container = context.Container;
            extra?.Invoke(container);
            bindings?.Invoke(container);

            var installers = Contexts.Create(context.gameObject, installerTypes ?? new Type[0]);
            installers.AddRange(roots.SelectMany(r => r.GetComponentsInChildren<MonoInstaller>(true)));
            Contexts.Install(container, installers);

            foreach (GameObject root in roots)
                foreach (Component c in root.GetComponentsInChildren<Component>(true))
                    if (!(c is Transform) && !(c is MonoInstaller)) container.Inject(c);

            context.gameObject.SetActive(true);
            foreach (GameObject root in roots) root.SetActive(true);
            container.ResolveRoots();
            return context;
        }
    }

    static class Contexts
    {
        internal static List<IInstaller> Create(GameObject holder, IEnumerable<Type> installerTypes)
        {
            var made = new List<IInstaller>();
            foreach (Type t in installerTypes)
            {
                object installer;
                if (typeof(Component).IsAssignableFrom(t)) installer = holder.AddComponent(t);
                else if (typeof(ScriptableObject).IsAssignableFrom(t)) installer = ScriptableObject.CreateInstance(t);
                else installer = Activator.CreateInstance(t, true);
                if (!(installer is IInstaller i)) throw new ZenjectException("'" + t + "' is not an installer");
                made.Add(i);
            }
            return made;
        }

        internal static void Install(DiContainer container, IEnumerable<IInstaller> installers)
        {
            foreach (IInstaller i in installers)
            {
                container.Inject(i);
                i.InstallBindings();
            }
        }
    }
}
