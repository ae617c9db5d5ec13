// Stand-in for Unity's GameObject: components, activation, and the placeholder behaviour of objects
// that a scene would hold (GetComponent adds what is asked for).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        [SerializeField] bool m_IsActive = true;
        internal bool placeholder;
        internal int depth;
        internal bool asset;
        Transform m_Transform;

        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = new Transform();
            Scene.Attach(this, m_Transform);
            Scene.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        internal GameObject(string name, bool active) : this(name)
        {
            m_IsActive = active;
        }

        public Transform transform { get { return m_Transform; } }

        public GameObject gameObject { get { return this; } }

        public bool activeSelf { get { return m_IsActive; } }

        public bool activeInHierarchy
        {
            get
            {
                if (destroyed || !m_IsActive || asset) return false;
                Transform p = m_Transform.parent;
                return p == null || p.gameObject.activeInHierarchy;
            }
        }

        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public void SetActive(bool value)
        {
            if (m_IsActive == value || destroyed) return;
            bool before = activeInHierarchy;
            m_IsActive = value;
            bool after = activeInHierarchy;
            if (before != after) Scene.ActivationChanged(this, after);
        }

        public T GetComponent<T>()
        {
            foreach (Component c in components)
                if (c is T t && !c.destroyed) return t;
            // On a placeholder object, a missing non-abstract component is created, added and
            // returned here; Unity's GetComponent never adds anything and gives null when the
            // component is absent.
            if (placeholder && typeof(Component).IsAssignableFrom(typeof(T)) && !typeof(T).IsAbstract)
                return (T)(object)AddComponent(typeof(T));
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in components)
                if (c is T t && !c.destroyed) list.Add(t);
            return list.ToArray();
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            foreach (Component c in go.components)
                if (c is T t && !c.destroyed) list.Add(t);
            foreach (Transform child in go.transform.children.ToArray())
                Collect(child.gameObject, includeInactive, list);
        }

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return m_Transform;
            var c = (Component)Activator.CreateInstance(type, true);
            c.name = name;
            Scene.Attach(this, c);
            if (placeholder)
            {
                Placeholders.Fill(c);
                if (EngineLoop.PlaceholderComponentAdded != null) EngineLoop.PlaceholderComponentAdded(c);
            }
            Scene.ComponentAdded(c);
            return c;
        }

        public void SendMessage(string methodName) { Scene.SendMessage(this, methodName, null); }
    }
}
