// The scene files are not written: this table maps each scene name that the code loads to the root objects that scene holds.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Host
{
    public static class Scenes
    {
        static readonly Dictionary<string, Type[][]> Table = new Dictionary<string, Type[][]>
        {
            { Program.FirstScene, new Type[0][] },
        };

        /// <summary>Creates the root objects of the scene, one GameObject per entry holding its components.</summary>
        public static void Build(string sceneName)
        {
            if (!Table.TryGetValue(sceneName, out Type[][] roots))
            {
                Debug.LogError("Host: no scene named " + sceneName);
                return;
            }
            foreach (Type[] components in roots)
            {
                var go = new GameObject(components[0].Name);
                go.SetActive(false);
                foreach (Type t in components) go.AddComponent(t);
                go.SetActive(true);
            }
        }
    }
}
