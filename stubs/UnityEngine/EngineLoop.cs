// Stand-in for Unity's player loop, for the start program and the tests: builds scene objects,
// runs frames of simulated time, and sends the application messages.
using System;
using System.Linq;

namespace UnityEngine
{
    public static class EngineLoop
    {
        /// <summary>How long a frame may wait, in real time, for network work in flight.</summary>
        public static int NetworkWaitMs = 15000;

        public static bool QuitRequested;

        /// <summary>Which classes a scene holds on hidden objects (its screens), so that a
        /// placeholder made for a field of such a class starts inactive.</summary>
        public static Func<Type, bool> HiddenAtStart;

        /// <summary>Called for each component added to a placeholder object, once its fields are
        /// filled: the start program completes there what the scene's prefabs hold.</summary>
        public static Action<Component> PlaceholderComponentAdded;

        /// <summary>Called at the start of each frame, before the network answers are run: the
        /// start program sends there what the stand-in server has due on the simulated clock.</summary>
        public static Action BeforeFrame;

        /// <summary>Creates an inactive scene object carrying the given components;
        /// <see cref="Activate"/> then fills its serialized fields and wakes it as a scene load
        /// does.</summary>
        public static GameObject CreateSceneObject(string name, params Type[] components)
        {
            var go = new GameObject(name, false);
            foreach (Type t in components) go.AddComponent(t);
            go.placeholder = true;
            Placeholders.SceneRoots.Add(go);
            return go;
        }

        /// <summary>Creates a prefab: an object outside the scene (it never wakes or updates)
        /// carrying the given components, whose copies made by Instantiate are live objects.</summary>
        public static GameObject CreatePrefab(string name, params Type[] components)
        {
            var go = new GameObject(name);
            go.asset = true;
            go.placeholder = true;
            foreach (Type t in components) go.AddComponent(t);
            return go;
        }

        /// <summary>Creates an object of the scene under a parent, carrying the given components,
        /// active or hidden; its fields are placeholders like those of the objects around it.</summary>
        public static GameObject CreateSceneChild(GameObject parent, string name, bool active, params Type[] components)
        {
            var go = new GameObject(name, false);
            go.placeholder = true;
            go.depth = parent.depth + 1;
            go.transform.SetParent(parent.transform, false);
            foreach (Type t in components) go.AddComponent(t);
            go.SetActive(active);
            return go;
        }

        /// <summary>Fills the serialized fields of scene objects made by CreateSceneObject (with
        /// the other scene objects where a field names one, else placeholders), then activates
        /// them: Awake and OnEnable run for all of them.</summary>
        public static void Activate(params GameObject[] objects)
        {
            Fill(objects);
            foreach (GameObject go in objects) go.SetActive(true);
        }

        /// <summary>Fills the serialized fields of scene objects made by CreateSceneObject and
        /// leaves them inactive (a part of the scene that the game opens later).</summary>
        public static void Fill(params GameObject[] objects)
        {
            foreach (GameObject go in objects)
                foreach (Component c in go.GetComponents<Component>())
                    Placeholders.Fill(c);
        }

        /// <summary>Runs one frame: network answers, Start, Update, coroutines, destruction.</summary>
        public static void Frame()
        {
            if (BeforeFrame != null) BeforeFrame();
            MainThread.Drain(NetworkWaitMs);
            Scene.Frame();
        }

        /// <summary>Runs frames for the given simulated seconds.</summary>
        public static void Run(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / Time.FrameSeconds));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Finds a live object by a path of names from a root object ("Root/Child/Leaf");
        /// a step "Name#2" below the root is the second of the active children so named, counted
        /// from 1 in the children's order.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split(new[] { '/' }, 2);
            foreach (GameObject go in Scene.AllObjects())
            {
                if (go.destroyed || go.transform.parent != null || go.name != parts[0]) continue;
                if (parts.Length == 1) return go;
                Transform child = go.transform;
                foreach (string step in parts[1].Split('/'))
                {
                    int hash = step.LastIndexOf('#'), nth;
                    if (hash < 0 || !int.TryParse(step.Substring(hash + 1), out nth)) child = child.Find(step);
                    else child = child.children.Where(c => !c.destroyed && c.gameObject.activeSelf && c.name == step.Substring(0, hash)).Skip(nth - 1).FirstOrDefault();
                    if (child == null) break;
                }
                if (child != null) return child.gameObject;
            }
            return null;
        }

        /// <summary>The path of names from the root to this object.</summary>
        public static string PathOf(Transform t)
        {
            return t.parent == null ? t.name : PathOf(t.parent) + "/" + t.name;
        }

        public static GameObject[] AllObjects() { return Scene.AllObjects(); }

        public static void SendApplicationPause(bool paused) { Scene.Broadcast("OnApplicationPause", paused); }

        public static void SendApplicationQuit() { Scene.Broadcast("OnApplicationQuit"); }

        /// <summary>Destroys every object, resets the clock and seeds Random with a fixed seed, for
        /// a new start in the same process that runs as the last one did.</summary>
        public static void Reset()
        {
            Random.InitState(0);
            Scene.Clear();
            MainThread.Clear();
            Placeholders.SceneRoots.Clear();
            Time.Reset();
            QuitRequested = false;
        }
    }
}
