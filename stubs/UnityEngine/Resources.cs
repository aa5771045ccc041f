// Stand-in for UnityEngine.Resources: there is no art here, so Load gives a blank placeholder (Engine.Blank), one per path and type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<(Type, string), Object> loaded = new Dictionary<(Type, string), Object>();

        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            Type type = systemTypeInstance == typeof(Object) ? typeof(GameObject) : systemTypeInstance;
            if (loaded.TryGetValue((type, path), out Object found) && found != null) return found;
            string name = path.Substring(path.LastIndexOf('/') + 1);
            Object blank = Engine.Blank(type, name);
            if (blank is GameObject go) Object.DontDestroyOnLoad(go);
            else if (blank is Component c) Object.DontDestroyOnLoad(c.gameObject);
            loaded[(type, path)] = blank;
            return blank;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            var op = new AsyncOperation();
            op.Complete();
            return op;
        }
    }
}
