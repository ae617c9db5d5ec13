// Stand-in for what Unity's player does behind the scripts: the registry of live objects, the
// lifecycle messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy), coroutine stepping,
// deferred destruction, and Instantiate's deep copy of a hierarchy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Scene
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Object> toDestroy = new List<Object>();
        static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static int frame;

        internal static void Register(GameObject go) { objects.Add(go); }

        internal static GameObject[] AllObjects() { return objects.ToArray(); }

        internal static void Clear()
        {
            foreach (GameObject go in objects.ToArray())
                if (go.transform.parent == null) DestroyNow(go);
            objects.Clear();
            toDestroy.Clear();
            endOfFrame.Clear();
        }

        internal static void Attach(GameObject go, Component c)
        {
            c.m_GameObject = go;
            go.components.Add(c);
        }

        // ---- messages ----

        static MethodInfo Message(Type type, string name)
        {
            MethodInfo m;
            if (messages.TryGetValue((type, name), out m)) return m;
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && m == null; t = t.BaseType)
                foreach (MethodInfo candidate in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (candidate.Name == name && !candidate.IsAbstract) { m = candidate; break; }
            messages[(type, name)] = m;
            return m;
        }

        internal static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = Message(mb.GetType(), name);
            if (m == null) return false;
            try
            {
                object[] actual = m.GetParameters().Length == 0 ? new object[0] : args;
                object result = m.Invoke(mb, actual);
                if (result is IEnumerator routine && mb.gameObject.activeInHierarchy) mb.StartCoroutine(routine);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        internal static void SendMessage(GameObject go, string name, object arg)
        {
            // Sends to every MonoBehaviour not destroyed, even when the object is inactive, and
            // says nothing when none has the method; Unity sends no messages to inactive objects
            // and, by default, logs an error when no receiver exists.
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, name, arg);
        }

        internal static void Broadcast(string name, params object[] args)
        {
            foreach (GameObject go in AllObjects())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour mb && !mb.destroyed) Call(mb, name, args);
        }

        // ---- lifecycle ----

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enabledState && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                mb.enabledState = true;
                Call(mb, "OnEnable");
            }
        }

        static void Sleep(MonoBehaviour mb)
        {
            if (mb.enabledState)
            {
                mb.enabledState = false;
                Call(mb, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (!go.activeSelf && active) return;
            foreach (Component c in go.components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                if (active) Wake(mb);
                else
                {
                    Sleep(mb);
                    mb.StopAllCoroutines();
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!(b is MonoBehaviour mb) || b.gameObject == null || !b.gameObject.activeInHierarchy) return;
            if (b.enabled) Wake(mb);
            else Sleep(mb);
        }

        // ---- the frame ----

        internal static void Frame()
        {
            frame++;
            Time.Advance();
            foreach (MonoBehaviour mb in Live())
                if (!mb.started && mb.enabledState)
                {
                    mb.started = true;
                    Call(mb, "Start");
                }
            // Each frame sends only Start and Update; this loop sends no FixedUpdate or
            // LateUpdate, which Unity also sends.
            foreach (MonoBehaviour mb in Live())
                if (mb.started && mb.enabledState && !mb.destroyed) Call(mb, "Update");
            foreach (MonoBehaviour mb in Live())
                foreach (Coroutine co in mb.coroutines.ToArray())
                    if (!co.done && co.steppedFrame < frame && Ready(co)) Step(co);
            foreach (Coroutine co in endOfFrame.ToArray())
            {
                endOfFrame.Remove(co);
                if (!co.done) Step(co);
            }
            FlushDestroy();
        }

        static List<MonoBehaviour> Live()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.activeInHierarchy)
                    foreach (Component c in go.components)
                        if (c is MonoBehaviour mb && !mb.destroyed) list.Add(mb);
            return list;
        }

        static bool Ready(Coroutine co)
        {
            object w = co.waitingFor;
            if (w is WaitForEndOfFrame) return false;
            if (w is WaitForSeconds) return Time.time >= co.resumeAt;
            if (w is Coroutine child) return child.done;
            if (w is CustomYieldInstruction custom) return !custom.keepWaiting;
            return true;
        }

        /// <summary>Runs a coroutine until its next yield.</summary>
        internal static void Step(Coroutine co)
        {
            co.steppedFrame = frame;
            co.waitingFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done) return;
                if (!moved)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested) { co.stack.Push(nested); continue; }
                if (current is Coroutine child && child.done) continue;
                co.waitingFor = current;
                if (current is WaitForSeconds wait) co.resumeAt = Time.time + wait.seconds;
                if (current is WaitForEndOfFrame) endOfFrame.Add(co);
                return;
            }
        }

        internal static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            endOfFrame.Remove(co);
            if (co.owner != null) co.owner.coroutines.Remove(co);
        }

        // ---- destruction ----

        internal static void DestroyLater(Object obj)
        {
            if (!toDestroy.Contains(obj)) toDestroy.Add(obj);
        }

        static void FlushDestroy()
        {
            while (toDestroy.Count > 0)
            {
                Object obj = toDestroy[0];
                toDestroy.RemoveAt(0);
                if (!obj.destroyed) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy) ActivationChanged(go, false);
                DestroyTree(go);
                if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
            }
            else if (obj is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mb)
                {
                    if (c.gameObject.activeInHierarchy) Sleep(mb);
                    mb.StopAllCoroutines();
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyTree(GameObject go)
        {
            foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb)
                {
                    mb.StopAllCoroutines();
                    if (mb.awoken) Call(mb, "OnDestroy");
                }
                c.destroyed = true;
            }
            go.destroyed = true;
            objects.Remove(go);
        }

        // ---- Instantiate ----

        internal static Object Copy(Object original, Transform parent)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            if (source == null)
            {
                // A shallow MemberwiseClone: arrays, lists and other referenced objects stay
                // shared with the original, whereas Unity's Instantiate of such an object gives
                // the copy its own serialized lists and arrays.
                Object asset = original.CloneShallow();
                asset.name = original.name + "(Clone)";
                return asset;
            }
            var map = new Dictionary<Object, Object>();
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (var pair in map)
                if (pair.Key is Component from && !(from is Transform))
                    CopyFields(from, (Component)pair.Value, map);
            if (parent != null) copy.transform.SetParent(parent, false);
            else copy.transform.position = source.transform.position;
            foreach (var pair in map)
                if (pair.Value is Component to && to.gameObject.placeholder && !(to is Transform))
                    Placeholders.Fill(to);
            if (source.activeSelf) copy.SetActive(true);
            return map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, false);
            copy.layer = source.layer;
            copy.tag = source.tag;
            copy.placeholder = source.placeholder;
            copy.depth = source.depth;
            map[source] = copy;
            map[source.transform] = copy.transform;
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localScale = source.transform.localScale;
            copy.transform.localRotation = source.transform.localRotation;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed) continue;
                var twin = (Component)Activator.CreateInstance(c.GetType(), true);
                Attach(copy, twin);
                map[c] = twin;
            }
            foreach (Transform child in source.transform.children)
            {
                if (child.destroyed) continue;
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.SetParent(copy.transform, false);
                childCopy.transform.localPosition = child.localPosition;
                if (child.gameObject.activeSelf) childCopy.SetActive(true);
            }
            return copy;
        }

        /// <summary>The fields that Unity serializes: public or [SerializeField], not static,
        /// not readonly, not [NonSerialized].</summary>
        internal static IEnumerable<FieldInfo> SerializedFields(Type type, Type stop)
        {
            for (Type t = type; t != null && t != stop && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) yield return f;
                }
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            foreach (FieldInfo f in SerializedFields(from.GetType(), typeof(Component)))
            {
                if (typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                object value = f.GetValue(from);
                if (Copyable(f.FieldType)) f.SetValue(to, CopyValue(value, map, 0));
            }
        }

        static bool Copyable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Copyable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Copyable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int level)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || t.IsValueType || value is Delegate) return value;
            if (value is Object o)
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : o;
            }
            if (level > 8) return value;
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, level + 1), i);
                return copy;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(t);
                foreach (object item in list) copy.Add(CopyValue(item, map, level + 1));
                return copy;
            }
            if (!t.IsDefined(typeof(SerializableAttribute), false)) return value;
            object twin = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
            // Copies every instance field of the nested class, private and [NonSerialized] ones
            // included; Unity copies only the fields it serializes and does not carry the others
            // over.
            for (Type bt = t; bt != null && bt != typeof(object); bt = bt.BaseType)
                foreach (FieldInfo f in bt.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(twin, CopyValue(f.GetValue(value), map, level + 1));
            return twin;
        }
    }
}
