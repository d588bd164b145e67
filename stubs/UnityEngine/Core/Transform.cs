// Stand-in for the Unity engine: Transform and RectTransform (hierarchy, local/world pose, rect layout).
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public enum Space { World, Self }

    /// <summary>
    /// Unlike Unity's Transform, this stub has no childCount, GetChild, sibling index methods,
    /// localToWorldMatrix, TransformDirection, Translate or LookAt.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new List<Transform>();
        internal Vector3 m_LocalPosition = Vector3.zero;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;

        internal virtual void CopyTo(Transform t)
        {
            t.m_Parent = m_Parent; t.m_LocalRotation = m_LocalRotation; t.m_LocalScale = m_LocalScale;
            t.m_Children.AddRange(m_Children);
            foreach (var c in m_Children) c.m_Parent = t;
            if (m_Parent != null) m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = t;
            m_Children.Clear();
            t.LP = LP;
        }

        /// <summary>The local position; a RectTransform derives it from anchoredPosition and the parent's rect, as Unity's layout does.</summary>
        internal virtual Vector3 LP { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
        public bool hasChanged { get; set; }
        public Vector3 localPosition { get { return LP; } set { LP = value; hasChanged = true; } }
        public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value.normalized; hasChanged = true; } }
        public Vector3 localScale { get { return m_LocalScale; } set { m_LocalScale = value; hasChanged = true; } }
        public Vector3 localEulerAngles { get { return m_LocalRotation.eulerAngles; } set { localRotation = Quaternion.Euler(value); } }
        public Vector3 position
        {
            get { return m_Parent == null ? LP : m_Parent.TransformPoint(LP); }
            set { localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
        }
        public Quaternion rotation
        {
            get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
            set { localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value; }
        }
        public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
        /// <summary>
        /// Unity reads lossy scale off the world matrix, so a rotated child under a non-uniformly
        /// scaled parent comes out skewed. This stub multiplies the scales per axis and ignores
        /// rotation, so in that case the results differ. For example, a parent scale of (2,1,1)
        /// with a child turned 90° about y gives (2,1,1) here.
        /// </summary>
        public Vector3 lossyScale { get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); } }
        public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
        public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
        public Vector3 up { get { return rotation * Vector3.up; } set { rotation = Quaternion.FromToRotation(Vector3.up, value); } }

        public Vector3 TransformPoint(Vector3 p)
        {
            var x = LP + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
            return m_Parent == null ? x : m_Parent.TransformPoint(x);
        }
        public Vector3 InverseTransformPoint(Vector3 p)
        {
            var x = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
            return Vector3.Scale(Inv(m_LocalScale), Quaternion.Inverse(m_LocalRotation) * (x - LP));
        }
        static Vector3 Inv(Vector3 s) { return new Vector3(s.x == 0 ? 0 : 1 / s.x, s.y == 0 ? 0 : 1 / s.y, s.z == 0 ? 0 : 1 / s.z); }

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_LocalRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) { Rotate(new Vector3(x, y, z), relativeTo); }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }

        // --- hierarchy ---
        public Transform parent { get { return m_Parent; } set { SetParent(value, true); } }
        public Transform root { get { var t = this; while (t.m_Parent != null) t = t.m_Parent; return t; } }
        public IEnumerator GetEnumerator() { return m_Children.ToList().GetEnumerator(); }
        public bool IsChildOf(Transform parent) { for (var t = this; t != null; t = t.m_Parent) if (t == parent) return true; return false; }
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == m_Parent) return;
            if (p != null && p.IsChildOf(this)) { Debug.LogError("SetParent: would create a cycle"); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            var rootScene = root.gameObject.m_Scene;
            Runtime.ChangeHierarchy(gameObject, () =>
            {
                if (m_Parent != null) m_Parent.m_Children.Remove(this);
                m_Parent = p;
                if (p != null) p.m_Children.Add(this);
                gameObject.m_Scene = p == null ? rootScene : null;
            });
            if (worldPositionStays)
            {
                position = wp; rotation = wr;
                var ps = p == null ? Vector3.one : p.lossyScale;
                m_LocalScale = new Vector3(ps.x == 0 ? ws.x : ws.x / ps.x, ps.y == 0 ? ws.y : ws.y / ps.y, ps.z == 0 ? ws.z : ws.z / ps.z);
            }
            hasChanged = true;
        }
        public Transform Find(string n)
        {
            var t = this;
            foreach (var part in n.Split('/'))
            {
                if (part == "") continue;
                if (part == "..") { t = t.m_Parent; if (t == null) return null; continue; }
                t = t.m_Children.FirstOrDefault(c => c.name == part);
                if (t == null) return null;
            }
            return t;
        }
    }

    /// <summary>
    /// Unlike Unity, this stub gives no public pivot, offsetMin, offsetMax, anchoredPosition3D or
    /// GetWorldCorners. The pivot stays at its (0.5, 0.5) default.
    /// </summary>
    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal, Vertical }

        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f), m_AnchorMax = new Vector2(0.5f, 0.5f), m_SizeDelta = new Vector2(100, 100), m_Pivot = new Vector2(0.5f, 0.5f), m_AnchoredPosition;

        internal override Vector3 LP
        {
            get { var r = AnchorRef(); return new Vector3(m_AnchoredPosition.x + r.x, m_AnchoredPosition.y + r.y, m_LocalPosition.z); }
            set { var r = AnchorRef(); m_AnchoredPosition = new Vector2(value.x - r.x, value.y - r.y); m_LocalPosition.z = value.z; }
        }

        internal override void CopyTo(Transform t) { base.CopyTo(t); }
        void Changed() { hasChanged = true; }
        void Sized(Rect before) { hasChanged = true; if (rect != before) Runtime.OnRectSizeChanged(this); }
        Rect ParentRect { get { return m_Parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0); } }
        Vector2 AnchorRef()
        {
            var pr = ParentRect;
            var a = m_AnchorMin + Vector2.Scale(m_AnchorMax - m_AnchorMin, m_Pivot);
            return new Vector2(pr.x + pr.width * a.x, pr.y + pr.height * a.y);
        }

        public Vector2 anchorMin { get { return m_AnchorMin; } set { var r = rect; m_AnchorMin = value; Sized(r); } }
        public Vector2 anchorMax { get { return m_AnchorMax; } set { var r = rect; m_AnchorMax = value; Sized(r); } }
        public Vector2 sizeDelta { get { return m_SizeDelta; } set { var r = rect; m_SizeDelta = value; Sized(r); } }
        public Vector2 anchoredPosition { get { return m_AnchoredPosition; } set { m_AnchoredPosition = value; Changed(); } }
        public Rect rect
        {
            get
            {
                var pr = ParentRect;
                float w = pr.width * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, h = pr.height * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            var pr = ParentRect; int i = (int)axis;
            var sd = m_SizeDelta;
            sd[i] = size - (i == 0 ? pr.width : pr.height) * (m_AnchorMax[i] - m_AnchorMin[i]);
            sizeDelta = sd;
        }
    }
}
