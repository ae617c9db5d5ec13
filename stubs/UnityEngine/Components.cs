// Stand-in for Unity's built-in components that the code touches: renderers, animation, audio,
// camera, 2D colliders and physics, particles. They hold what is set; nothing is drawn or played,
// but a played animation clip calls its events (the player's table) when it ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public Material material { get; set; } = new Material();
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] Color m_Color = Color.white;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }
        public Color color { get { return m_Color; } set { m_Color = value; } }
    }

    public class AnimationState
    {
        public float length { get; set; } = 1f;
        public float time { get; set; }
        public float speed { get; set; } = 1f;
    }

    public class Animation : Behaviour
    {
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();

        public string playing { get; private set; }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                // Any name gets a new state of length 1 here, unlike Unity, which returns null for
                // a clip the component does not have.
                if (!states.TryGetValue(name, out s)) states[name] = s = new AnimationState();
                return s;
            }
        }

        /// <summary>The methods that a clip calls on a script of its object when it ends (its
        /// events), by the script's class: the player's table of the events that scripts rely on.</summary>
        public static Dictionary<string, string[]> ClipEvents = new Dictionary<string, string[]>();

        public bool Play() { return Play("default"); }

        /// <summary>
        /// Always returns true here, even for a clip that is missing; Unity returns false when the
        /// clip cannot be played.
        /// </summary>
        public bool Play(string animation)
        {
            playing = animation;
            foreach (MonoBehaviour script in GetComponents<MonoBehaviour>())
                if (ClipEvents.TryGetValue(script.GetType().Name, out string[] events)) script.StartCoroutine(Ended(this[animation].length, script, events));
            return true;
        }

        static System.Collections.IEnumerator Ended(float length, MonoBehaviour script, string[] events)
        {
            yield return new WaitForSeconds(length);
            foreach (string method in events) Scene.Call(script, method);
        }
    }

    public class Animator : Behaviour
    {
        public string playing { get; private set; }

        public void Play(string stateName) { playing = stateName; }

        /// <summary>
        /// Does nothing, unlike Unity's Animator.Update, which advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool isPlaying { get; private set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }

        public void Play() { isPlaying = clip != null; }
        public void Stop() { isPlaying = false; }
        public void PlayOneShot(AudioClip clip) { }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Both return the point unchanged, while Unity projects it through the camera.
        /// </summary>
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
    }

    public class Collider2D : Behaviour { }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; set; }
        public Vector2 point { get; set; }
        public Transform transform { get { return collider == null ? null : collider.transform; } }

        public static implicit operator bool(RaycastHit2D hit) { return hit.collider != null; }
    }

    public static class Physics2D
    {
        /// <summary>
        /// Never hits anything, unlike Unity, which casts against the 2D colliders in the scene.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
    }

    public class ParticleSystem : Component
    {
        public float emissionRate { get; set; }
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    [Serializable]
    public class AnimationCurve
    {
        /// <summary>No keys are authored here: a straight line from 0 to 1.</summary>
        public float Evaluate(float time) { return Mathf.Clamp01(time); }
    }

    public class PropertyAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute { public RequireComponent(Type requiredComponent) { } }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
}
