// The scene files are not written: this table maps each scene name that the code loads to the objects that scene holds,
// by class name, and builds them through a Zenject scene context (installers first, then injection, then Awake).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Zenject;

namespace Host
{
    public static class Scenes
    {
        static readonly Assembly Game = Assembly.Load("Ludo");

        /// <summary>Scene name: its installers, then its root objects, each a name and the components it holds.</summary>
        static readonly Dictionary<string, (string[] installers, (string name, string[] components)[] roots)> Table =
            new Dictionary<string, (string[], (string, string[])[])>
        {
            { Program.FirstScene, (new string[0], new[] {
                ("Bootstrap", new[] { "LPUnidux", "MMWrapperBS", "BootstrapViewModel", "Bootstrap", "TestConnectivityManager" }),
                ("ForceUpdatePopup", new[] { "ForceUpdateViewModel", "ForceUpdatePopupPresenter", "ForceUpdatePopupInteractor" }) }) },
            { "FbLoginScene", Screen("FbLoginScreenViewModel", "FbLoginScreenPresenter", "FbLoginScreenInteractor") },
            { "IntroScene", Screen("IntroScreenViewModel", "IntroScreenPresenter", "IntroScreenInteractor") },
            { "NewChoiceScene", Screen("NewChoiceScreenViewModel", "NewChoiceScreenPresenter", "NewChoiceScreenInteractor") },
            { "NewModeScene", Screen("NewModeScreenViewModel", "NewModeScreenPresenter", "NewModeScreenInteractor") },
            { "RuleScene", Screen("RuleScreenViewModel", "RuleScreenPresenter", "RuleScreenInteractor") },
            { "GameSummaryScene", Screen("SummaryScreenViewModel", "GameSummaryScreenPresenter", "GameSummaryInteractor") },
            { "HeaderScene", Screen("HeaderScreenViewModel", "HeaderPresenter", "HeaderInteractor") },
            { "InGameheaderScene", Screen("InGameHeaderScreenViewModel", "InGamePresenter", "InGameHeaderScreeninteractor") },
            { "DisconnectionScene", Screen("DisconnectionScreenViewModel", "DisconnectionScreenPresenter", "DisconnectionScreenInteractor") },
            { "WrongCodeScene", Screen("WrongCodeScreenViewModel", "WrongCodeScreenPresenter", "WrongCodeScreenInteractor") },
            { "Loadingscene", Screen("LoadingScreenViewModel", "LoadingScreenPresenter", "LoadingScreenInteractor") },
            { "SoftLoaderScene", Screen("SoftLoaderViewModel", "SoftLoaderPresenter", "SoftLoaderInteractor") },
            { "RematchScene", Screen("RematchSceneViewModel", "RematchScenePresenter", "RematchSceneInteractor") },
        };

        static (string[], (string, string[])[]) Screen(params string[] components)
        {
            return (new string[0], new[] { (components.Last(), components) });
        }

        /// <summary>Creates the scene's root objects inactive, then runs its context: installers, injection, activation.</summary>
        public static void Build(string sceneName)
        {
            if (Boards.Build(sceneName)) return;
            if (!Table.TryGetValue(sceneName, out var scene))
            {
                Debug.LogError("Host: no scene named " + sceneName);
                return;
            }
            var roots = new List<GameObject>();
            var components = new List<Component>();
            foreach (var (name, types) in scene.roots)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                foreach (string typeName in types)
                {
                    Type t = Find(typeName);
                    if (t != null) components.Add(go.AddComponent(t));
                }
                roots.Add(go);
            }
            Type[] installers = scene.installers.Select(Find).Where(t => t != null).ToArray();
            SceneContext.Run(sceneName, roots.ToArray(), container =>
            {
                foreach (Component c in components.GroupBy(c => c.GetType()).Select(g => g.First()))
                    container.Bind(c.GetType()).FromInstance(c);
            }, installers);
        }

        /// <summary>A class of the game by name; a class still left out of the build is reported and skipped.</summary>
        public static Type Find(string typeName)
        {
            Type t = Game.GetType(typeName);
            if (t == null) Debug.LogWarning("Host: class " + typeName + " is not in the build");
            return t;
        }
    }
}
