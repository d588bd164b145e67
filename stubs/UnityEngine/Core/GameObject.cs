// Stand-in for the Unity engine: GameObject (components, activation, tags, Find).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.StandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefab;
        internal Runtime.SceneData m_Scene;
        string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, Type.EmptyTypes) { }
        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Scene = Runtime.CurrentScene;
            bool rect = components != null && components.Contains(typeof(RectTransform));
            m_Transform = rect ? new RectTransform() : new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Runtime.Register(this);
            Runtime.Register(m_Transform);
            if (components != null)
                foreach (var t in components)
                    if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
        }
        internal GameObject(string name, bool noTransform) { this.name = name; m_Scene = Runtime.CurrentScene; Runtime.Register(this); }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted as a tag in this stub, and null or empty becomes Untagged; Unity
        /// throws when the tag is not defined in the Tag Manager.
        /// </summary>
        public string tag { get { return m_Tag; } set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; } }
        public bool CompareTag(string tag) { return m_Tag == tag; }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsPrefab) return false;
                for (var t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf || t.m_GameObject.m_IsPrefab) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            Runtime.ChangeHierarchy(this, () => m_ActiveSelf = value);
        }

        // --- components ---
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (type == typeof(Transform)) return null;
            if (type == typeof(RectTransform))
            {
                if (m_Transform is RectTransform) return null;
                var rt = new RectTransform();
                m_Transform.CopyTo(rt);
                m_Components[m_Components.IndexOf(m_Transform)] = rt;
                rt.m_GameObject = this;
                m_Transform.m_Destroyed = true;
                m_Transform = rt;
                Runtime.Register(rt);
                return rt;
            }
            // DisallowMultipleComponent is never checked here, so a second copy of such a
            // component is added; Unity refuses it and returns null.
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("AddComponent: cannot add " + type); return null; }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && GetComponent(req) == null && !req.IsAbstract) AddComponent(req);
            var c = (Component)Activator.CreateInstance(type, true);
            c.m_GameObject = this;
            Runtime.InitSerializedFields(c);
            m_Components.Add(c);
            Runtime.Register(c);
            Runtime.OnComponentAdded(c);
            return c;
        }

        IEnumerable<Component> Live() { return m_Components.Where(c => !c.m_Destroyed); }
        public T GetComponent<T>() { foreach (var c in Live()) if (c is T t) return t; return default(T); }
        public Component GetComponent(Type type) { return Live().FirstOrDefault(c => type.IsInstanceOfType(c)); }
        public T[] GetComponents<T>() { return Live().OfType<T>().ToArray(); }

        IEnumerable<GameObject> Descendants(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy && !m_IsPrefab) yield break;
            if (!includeInactive && !m_ActiveSelf) yield break;
            yield return this;
            foreach (var ch in m_Transform.m_Children.ToArray())
                foreach (var g in ch.m_GameObject.Descendants(includeInactive)) yield return g;
        }
        IEnumerable<GameObject> Ancestors(bool includeInactive)
        {
            for (var t = m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy || t.m_GameObject.m_IsPrefab) yield return t.m_GameObject;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.Live()).OfType<T>().FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Descendants(includeInactive).SelectMany(g => g.Live()).OfType<T>().ToArray(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return Ancestors(includeInactive).SelectMany(g => g.Live()).OfType<T>().ToArray(); }

        // --- find ---
        public static GameObject Find(string name)
        {
            if (name.Contains('/'))
            {
                var parts = name.TrimStart('/').Split(new[] { '/' }, 2);
                foreach (var r in Runtime.LiveGameObjects().Where(g => g.transform.parent == null && g.name == parts[0] && g.activeInHierarchy))
                {
                    var t = r.transform.Find(parts[1]);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return Runtime.LiveGameObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }
    }
}
