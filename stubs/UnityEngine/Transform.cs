// Stand-in for Unity's Transform: the hierarchy (parent, children, Find by path, GetChild) and
// positions kept as plain values (world position = parent's position + local position).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal readonly List<Transform> children = new List<Transform>();
        Transform m_Parent;

        [SerializeField] Vector3 m_LocalPosition;
        [SerializeField] Vector3 m_LocalScale = Vector3.one;
        [SerializeField] Quaternion m_LocalRotation = Quaternion.identity;

        public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        /// <summary>
        /// Unity multiplies in the parents' scales for lossyScale, but this stub returns the local
        /// scale alone.
        /// </summary>
        public Vector3 lossyScale { get { return m_LocalScale; } }

        /// <summary>
        /// Unity applies each parent's rotation and scale, but here the world position is only the
        /// parent's world position plus the local one. TransformPoint and InverseTransformPoint
        /// below also just add or subtract the position.
        /// </summary>
        public Vector3 position
        {
            get { return m_Parent == null ? m_LocalPosition : m_Parent.position + m_LocalPosition; }
            set { m_LocalPosition = m_Parent == null ? value : value - m_Parent.position; }
        }

        public Quaternion rotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }
        public Vector3 eulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { m_LocalRotation = Quaternion.Euler(value); } }

        public Transform parent
        {
            get { return m_Parent; }
            set { SetParent(value); }
        }

        public Transform root { get { return m_Parent == null ? this : m_Parent.root; } }

        public void SetParent(Transform newParent) { SetParent(newParent, true); }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (newParent == m_Parent) return;
            for (Transform t = newParent; t != null; t = t.m_Parent)
                if (t == this) return;
            bool before = gameObject.activeInHierarchy;
            Vector3 world = position;
            if (m_Parent != null) m_Parent.children.Remove(this);
            m_Parent = newParent;
            if (newParent != null) newParent.children.Add(this);
            // Unity also keeps the world rotation and scale when worldPositionStays is true, but
            // this stub restores the position only.
            if (worldPositionStays) position = world;
            bool after = gameObject.activeInHierarchy;
            if (before != after) Scene.ActivationChanged(gameObject, after);
        }

        public int childCount { get { return children.Count; } }

        public Transform GetChild(int index)
        {
            if (gameObject.placeholder)
                while (children.Count <= index)
                    Placeholders.NewChild(this, "Child" + children.Count);
            return children[index];
        }

        /// <summary>Finds a child by name, or a descendant by a path "a/b/c".</summary>
        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string part in path.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform child in current.children)
                    if (child.name == part && !child.destroyed) { next = child; break; }
                if (next == null)
                {
                    if (!current.gameObject.placeholder) return null;
                    next = Placeholders.NewChild(current, part);
                }
                current = next;
            }
            return current;
        }

        public Transform FindChild(string path) { return Find(path); }

        public int GetSiblingIndex() { return m_Parent == null ? 0 : m_Parent.children.IndexOf(this); }

        public void SetSiblingIndex(int index)
        {
            if (m_Parent == null) return;
            m_Parent.children.Remove(this);
            m_Parent.children.Insert(Mathf.Clamp(index, 0, m_Parent.children.Count), this);
        }

        public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

        public void SetAsFirstSibling() { SetSiblingIndex(0); }

        public bool IsChildOf(Transform other)
        {
            for (Transform t = this; t != null; t = t.m_Parent)
                if (t == other) return true;
            return false;
        }

        public Vector3 TransformPoint(Vector3 p) { return position + p; }

        public Vector3 InverseTransformPoint(Vector3 p) { return p - position; }

        public void Translate(Vector3 delta) { m_LocalPosition += delta; }

        public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }
    }
}
