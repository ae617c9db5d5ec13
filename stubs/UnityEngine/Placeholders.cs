// Stand-in for the contents of scenes and prefabs, which are not written: each reference field that
// Unity would serialize and that is still null or empty is given placeholder objects, named after
// the field; on a placeholder object GetComponent<T>, Find and GetChild create what is asked for.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        /// <summary>How many placeholders a list or array field gets.</summary>
        internal const int ListSize = 12;

        /// <summary>How many levels of placeholder objects below a scene object are placeholders
        /// themselves (their fields filled, their children made on demand); below that a field gets
        /// a plain object carrying what its type names.</summary>
        internal const int MaxDepth = 4;

        internal static Transform NewChild(Transform parent, string name)
        {
            var go = new GameObject(name);
            go.placeholder = true;
            go.depth = parent.gameObject.depth;
            go.transform.SetParent(parent, false);
            return go.transform;
        }

        /// <summary>Fills the null or empty serialized reference fields of a component; null
        /// strings, arrays and lists become empty, as Unity's deserialization leaves none null,
        /// but a list or array of a class without [Serializable], which Unity does not serialize.</summary>
        internal static void Fill(Component c)
        {
            if (!(c is Transform)) FillFields(c, c.GetType(), typeof(MonoBehaviour), c.gameObject, "", 0);
        }

        /// <summary>Fills the fields of a component, or of a serializable class of the game that
        /// it holds (created where null, as Unity creates them), down to a few levels.</summary>
        static void FillFields(object target, Type type, Type stop, GameObject owner, string prefix, int nesting)
        {
            foreach (FieldInfo f in Scene.SerializedFields(type, stop))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                string name = prefix + f.Name;
                if (t.IsArray || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)))
                {
                    Type element = t.IsArray ? t.GetElementType() : t.GetGenericArguments()[0];
                    if (!Fillable(element))
                    {
                        if (value == null && Serialized(element)) f.SetValue(target, t.IsArray ? Array.CreateInstance(element, 0) : Activator.CreateInstance(t));
                        continue;
                    }
                    var list = (IList)value;
                    if (list == null || list.Count == 0)
                    {
                        list = t.IsArray ? Array.CreateInstance(element, ListSize) : (IList)(value ?? Activator.CreateInstance(t));
                        if (!t.IsArray)
                            for (int i = 0; i < ListSize; i++) list.Add(null);
                        f.SetValue(target, list);
                    }
                    for (int i = 0; i < list.Count; i++)
                        if (IsNull(list[i])) list[i] = Make(element, name + i, owner);
                }
                else if (t == typeof(string) || t == typeof(AnimationCurve))
                {
                    if (value == null) f.SetValue(target, t == typeof(string) ? "" : (object)new AnimationCurve());
                }
                else if (Fillable(t))
                {
                    if (IsNull(value)) f.SetValue(target, Make(t, name, owner));
                }
                else if (nesting < 3 && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false)
                    && t.Assembly != typeof(Object).Assembly && t.Assembly != typeof(object).Assembly && !typeof(Object).IsAssignableFrom(t))
                {
                    if (value == null)
                    {
                        value = Activator.CreateInstance(t, true);
                        f.SetValue(target, value);
                    }
                    FillFields(value, t, typeof(object), owner, name + ".", nesting + 1);
                }
            }
        }

        /// <summary>Whether Unity serializes a list of this type: of a class of the game only where
        /// it is [Serializable].</summary>
        static bool Serialized(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || t.Assembly == typeof(Object).Assembly || t.IsDefined(typeof(SerializableAttribute), false);
        }

        static bool IsNull(object value)
        {
            return value == null || (value is Object o && !o);
        }

        static bool Fillable(Type t)
        {
            if (t == typeof(GameObject) || t == typeof(Transform)) return true;
            if (typeof(Component).IsAssignableFrom(t)) return !t.IsAbstract && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour);
            return Assets.IsAsset(t);
        }

        /// <summary>The root objects of the scene that the player built.</summary>
        internal static readonly List<GameObject> SceneRoots = new List<GameObject>();

        static object Make(Type type, string name, GameObject owner)
        {
            if (Assets.IsAsset(type)) return Assets.Blank(type, name);
            object inScene = InScene(type, name);
            if (inScene != null) return inScene;
            var go = new GameObject(name);
            go.placeholder = owner.depth < MaxDepth;
            go.depth = owner.depth + 1;
            go.transform.SetParent(owner.transform, false);
            if (EngineLoop.HiddenAtStart != null && EngineLoop.HiddenAtStart(type)) go.SetActive(false);
            if (type == typeof(GameObject)) return go;
            if (type == typeof(Transform)) return go.transform;
            return go.GetComponent(type) ?? go.AddComponent(type);
        }

        /// <summary>A field named after a root object of the scene, or of a type that a root
        /// object carries, refers to that object, as it would in the scene.</summary>
        static object InScene(Type type, string name)
        {
            foreach (GameObject root in SceneRoots)
            {
                if (root.destroyed) continue;
                if (type == typeof(GameObject) && root.name == name) return root;
                if (type == typeof(Transform) && root.name == name) return root.transform;
                if (type != typeof(GameObject) && type != typeof(Transform))
                {
                    Component c = root.GetComponent(type);
                    if (c != null) return c;
                }
            }
            return typeof(Component).IsAssignableFrom(type) && type != typeof(Transform) ? Singleton(type) : null;
        }

        /// <summary>A class that keeps a static reference to its own instance is one object in a
        /// scene: a field of that type points at the live one, where there is one.</summary>
        static Component Singleton(Type type)
        {
            bool single = false;
            foreach (FieldInfo f in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                if (f.FieldType == type) { single = true; break; }
            if (!single) return null;
            foreach (GameObject go in Scene.AllObjects())
                foreach (Component c in go.components)
                    if (c.GetType() == type && !c.destroyed) return c;
            return null;
        }
    }
}
