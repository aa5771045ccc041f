// Stand-in for UnityEngine.GameObject: components, activation and the life-cycle calls (Awake, OnEnable, OnDisable, OnDestroy).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal static readonly List<GameObject> All = new List<GameObject>();
        internal readonly List<Component> Components = new List<Component>();
        bool active = true;

        public Transform transform { get; private set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public SceneManagement.Scene scene { get; internal set; }
        public GameObject gameObject { get { return this; } }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            scene = SceneManagement.SceneManager.SceneBeingBuilt;
            All.Add(this);
            transform = (Transform)AddComponent(typeof(RectTransform));
            foreach (Type t in components) AddComponent(t);
        }

        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return !destroyed && active && (transform == null || transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        public bool isStatic { get; set; }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            bool now = activeInHierarchy;
            if (!was && now) AwakeHierarchy();
            else if (was && !now) DisableHierarchy();
        }

        internal void AwakeHierarchy()
        {
            if (!activeInHierarchy) return;
            foreach (Component c in Components.ToArray()) c.Activate();
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.AwakeHierarchy();
        }

        void DisableHierarchy()
        {
            foreach (Component c in Components.ToArray()) c.Deactivate();
            foreach (Transform child in transform.Children.ToArray())
                if (child.gameObject.activeSelf) child.gameObject.DisableHierarchy();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.Attach(this);
            Components.Add(c);
            Engine.FillSceneFields(c);
            if (activeInHierarchy) c.Activate();
            return c;
        }

        internal void AddComponentAwakeLater(Component c) { c.Attach(this); Components.Add(c); }

        internal void RemoveComponent(Component c)
        {
            if (!Components.Remove(c)) return;
            if (activeInHierarchy) c.Deactivate();
            c.Destroyed();
        }

        internal void DestroyNow()
        {
            if (destroyed) return;
            foreach (Transform child in transform.Children.ToArray()) child.gameObject.DestroyNow();
            bool wasActive = activeInHierarchy;
            foreach (Component c in Components.ToArray())
            {
                if (wasActive) c.Deactivate();
                c.Destroyed();
            }
            transform.SetParent(null, false);
            destroyed = true;
            All.Remove(this);
        }

        internal GameObject CloneHierarchy(Dictionary<Object, Object> map)
        {
            var clone = new GameObject(name);
            clone.active = active;
            clone.tag = tag;
            clone.layer = layer;
            map[this] = clone;
            map[transform] = clone.transform;
            clone.transform.CopyFrom(transform);
            foreach (Component c in Components)
            {
                if (c is Transform) continue;
                var copy = (Component)c.ShallowCopy();
                copy.ResetLifeCycle();
                clone.AddComponentAwakeLater(copy);
                map[c] = copy;
            }
            foreach (Transform child in transform.Children)
                child.gameObject.CloneHierarchy(map).transform.SetParent(clone.transform, false);
            return clone;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return Components.FirstOrDefault(type.IsInstanceOfType); }
        public Component GetComponent(string type) { return Components.FirstOrDefault(c => c.GetType().Name == type); }
        public bool TryGetComponent<T>(out T component) { component = GetComponent<T>(); return component != null; }
        public T[] GetComponents<T>() { return Components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return transform.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return transform.GetComponentsInChildren<T>(includeInactive); }
        public T GetComponentInParent<T>() { return transform.GetComponentInParent<T>(); }
        public bool CompareTag(string t) { return tag == t; }

        public void SendMessage(string methodName) { SendMessage(methodName, null); }
        public void SendMessage(string methodName, object value)
        {
            foreach (Component c in Components.ToArray()) Engine.CallMessage(c, methodName, value);
        }

        public static GameObject Find(string name)
        {
            foreach (GameObject go in All.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (name.Contains("/"))
                {
                    string path = name.TrimStart('/');
                    if (go.transform.parent == null && path.StartsWith(go.name + "/"))
                    {
                        Transform t = go.transform.Find(path.Substring(go.name.Length + 1));
                        if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                    }
                }
                else if (go.name == name) return go;
            }
            return null;
        }
        public static GameObject FindWithTag(string tag) { return All.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag); }
        public static GameObject FindGameObjectWithTag(string tag) { return FindWithTag(tag); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return All.Where(g => g.activeInHierarchy && g.tag == tag).ToArray(); }
    }
}
