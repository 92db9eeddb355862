// Stand-in of UnityEngine.Transform and RectTransform: the hierarchy (parent, children, Find, SetParent, siblings) and plain position/rotation/scale state.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = new Vector3(0, 0, 0);
        internal Quaternion m_LocalRotation = new Quaternion(0, 0, 0, 1);
        internal Vector3 m_LocalScale = new Vector3(1, 1, 1);

        internal Transform() { }

        // ---- hierarchy ----
        public Transform parent { get => m_Parent; set => SetParent(value, true); }
        public Transform root { get { Transform t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_Children.Count) throw new UnityException("Transform child out of bounds");
            return m_Children[index];
        }
        public bool IsChildOf(Transform p) { for (Transform t = this; t != null; t = t.m_Parent) if (t == (object)p) return true; return false; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == (object)m_Parent) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("Cannot set the parent: it would create a loop."); return; }
            Vector3 pos = position, scale = lossyScale;
            Quaternion rot = rotation;
            bool was = m_GameObject.activeInHierarchy;
            m_Parent?.m_Children.Remove(this);
            m_Parent = p;
            p?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = pos;
                rotation = rot;
                Vector3 ps = p == null ? new Vector3(1, 1, 1) : p.lossyScale;
                m_LocalScale = new Vector3(Div(scale.x, ps.x), Div(scale.y, ps.y), Div(scale.z, ps.z));
            }
            bool now = m_GameObject.activeInHierarchy;
            if (!was && now) Lifecycle.Activate(m_GameObject);
            else if (was && !now) Lifecycle.Deactivate(m_GameObject);
        }
        public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.SetParent(null); }

        public Transform Find(string n)
        {
            if (n == null) throw new ArgumentNullException(nameof(n));
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (Transform c in t.m_Children)
                    if (!c.m_Destroyed && c.m_GameObject.name == part) { next = c; break; }
                if (next == null) return null;
                t = next;
            }
            return t;
        }
        public Transform FindChild(string n) => Find(n);

        public int GetSiblingIndex() => m_Parent == null ? Engine.LiveRootIndex(this) : m_Parent.m_Children.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            // A root Transform keeps its place here, so the call does nothing; Unity reorders root
            // objects within their scene.
            if (m_Parent == null) return;
            List<Transform> list = m_Parent.m_Children;
            list.Remove(this);
            list.Insert(Math.Max(0, Math.Min(index, list.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        // enumerates the children by index, as Unity does
        public IEnumerator GetEnumerator()
        {
            for (int i = 0; i < m_Children.Count; i++) yield return m_Children[i];
        }

        // replaces this Transform by a RectTransform (AddComponent<RectTransform>) keeping place, state and children
        internal void ReplaceWith(Transform t)
        {
            t.m_GameObject = m_GameObject;
            t.m_Parent = m_Parent;
            t.m_LocalPosition = m_LocalPosition;
            t.m_LocalRotation = m_LocalRotation;
            t.m_LocalScale = m_LocalScale;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
            foreach (Transform c in m_Children) { c.m_Parent = t; t.m_Children.Add(c); }
            m_Children.Clear();
            m_GameObject.m_Components[m_GameObject.m_Components.IndexOf(this)] = t;
            m_GameObject.m_Transform = t;
            m_Destroyed = true;
        }

        // ---- local state ----
        public Vector3 localPosition { get => m_LocalPosition; set => m_LocalPosition = value; }
        public Quaternion localRotation { get => m_LocalRotation; set => m_LocalRotation = value; }
        public Vector3 localScale { get => m_LocalScale; set => m_LocalScale = value; }
        public Vector3 localEulerAngles { get => m_LocalRotation.eulerAngles; set => m_LocalRotation = Quaternion.Euler(value); }

        // ---- world state: composed from the parents (rotation, then scale, then offset) ----
        public Vector3 position
        {
            get
            {
                if (m_Parent == null) return m_LocalPosition;
                Vector3 s = m_Parent.lossyScale;
                Vector3 scaled = new Vector3(m_LocalPosition.x * s.x, m_LocalPosition.y * s.y, m_LocalPosition.z * s.z);
                Vector3 r = Rotate(m_Parent.rotation, scaled), pp = m_Parent.position;
                return new Vector3(pp.x + r.x, pp.y + r.y, pp.z + r.z);
            }
            set
            {
                if (m_Parent == null) { m_LocalPosition = value; return; }
                Vector3 pp = m_Parent.position, s = m_Parent.lossyScale;
                Vector3 d = Rotate(Inverse(m_Parent.rotation), new Vector3(value.x - pp.x, value.y - pp.y, value.z - pp.z));
                m_LocalPosition = new Vector3(Div(d.x, s.x), Div(d.y, s.y), Div(d.z, s.z));
            }
        }
        public Quaternion rotation
        {
            get => m_Parent == null ? m_LocalRotation : Mul(m_Parent.rotation, m_LocalRotation);
            set => m_LocalRotation = m_Parent == null ? value : Mul(Inverse(m_Parent.rotation), value);
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        public Vector3 lossyScale
        {
            get
            {
                if (m_Parent == null) return m_LocalScale;
                Vector3 p = m_Parent.lossyScale;
                return new Vector3(p.x * m_LocalScale.x, p.y * m_LocalScale.y, p.z * m_LocalScale.z);
            }
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);
        public void Rotate(Vector3 eulers) => Rotate(eulers, Space.Self);
        public void Rotate(Vector3 eulers, Space relativeTo)
        {
            Quaternion q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) m_LocalRotation = Mul(m_LocalRotation, q);
            else rotation = Mul(q, rotation);
        }

        static float Div(float a, float b) => b == 0 ? 0 : a / b;
        static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);
        static Quaternion Mul(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
            a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        static Vector3 Rotate(Quaternion q, Vector3 v)
        {
            Quaternion r = Mul(Mul(q, new Quaternion(v.x, v.y, v.z, 0)), Inverse(q));
            return new Vector3(r.x, r.y, r.z);
        }
    }

    // anchoredPosition is kept as the local position (anchors are treated as meeting at the parent's pivot); rect comes from sizeDelta and the anchors.
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_Pivot = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
        public Vector3 anchoredPosition3D { get => m_LocalPosition; set => m_LocalPosition = value; }

        Vector2 ParentSize => m_Parent is RectTransform p ? p.rect.size : new Vector2(0, 0);
        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * ps.x;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * ps.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }
        public Vector2 offsetMin
        {
            get => new Vector2(anchoredPosition.x - m_SizeDelta.x * m_Pivot.x, anchoredPosition.y - m_SizeDelta.y * m_Pivot.y);
            set
            {
                Vector2 max = offsetMax;
                m_SizeDelta = new Vector2(max.x - value.x, max.y - value.y);
                anchoredPosition = new Vector2(value.x + m_SizeDelta.x * m_Pivot.x, value.y + m_SizeDelta.y * m_Pivot.y);
            }
        }
        public Vector2 offsetMax
        {
            get => new Vector2(anchoredPosition.x + m_SizeDelta.x * (1 - m_Pivot.x), anchoredPosition.y + m_SizeDelta.y * (1 - m_Pivot.y));
            set
            {
                Vector2 min = offsetMin;
                m_SizeDelta = new Vector2(value.x - min.x, value.y - min.y);
                anchoredPosition = new Vector2(min.x + m_SizeDelta.x * m_Pivot.x, min.y + m_SizeDelta.y * m_Pivot.y);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            Vector2 ps = ParentSize;
            if (axis == Axis.Horizontal) m_SizeDelta = new Vector2(size - (m_AnchorMax.x - m_AnchorMin.x) * ps.x, m_SizeDelta.y);
            else m_SizeDelta = new Vector2(m_SizeDelta.x, size - (m_AnchorMax.y - m_AnchorMin.y) * ps.y);
        }
    }

    public class UnityException : Exception
    {
        public UnityException() { }
        public UnityException(string message) : base(message) { }
    }
}
