// Stand-in for the Unity engine: the player loop (object registry, messages, coroutines, destroy, clone).
#pragma warning disable SYSLIB0050
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine.StandIn
{
    internal static class Runtime
    {
        internal class SceneData { public string name; public int buildIndex; public Scene handle; }

        static readonly List<Object> s_Objects = new List<Object>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        internal static SceneData DontDestroyScene = NewScene("DontDestroyOnLoad", -1);
        internal static SceneData CurrentScene = NewScene("", -1);

        internal static SceneData NewScene(string name, int index)
        {
            var d = new SceneData { name = name, buildIndex = index };
            d.handle = new Scene(d);
            return d;
        }

        internal static void ResetAll()
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            foreach (var o in s_Objects.ToArray()) o.m_Destroyed = true;
            s_Objects.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear();
            DontDestroyScene = NewScene("DontDestroyOnLoad", -1);
            CurrentScene = NewScene("", -1);
        }

        internal static void Register(Object o) { s_Objects.Add(o); }
        internal static IEnumerable<GameObject> LiveGameObjects() { return s_Objects.OfType<GameObject>().Where(g => !g.m_Destroyed && !IsAsset(g)).ToList(); }
        internal static IEnumerable<GameObject> SceneRoots(SceneData s) { return s_Objects.OfType<GameObject>().Where(g => !g.m_Destroyed && !g.m_IsPrefab && g.transform.parent == null && g.m_Scene == s).ToList(); }
        static bool IsAsset(GameObject g) { for (var t = g.transform; t != null; t = t.m_Parent) if (t.m_GameObject.m_IsPrefab) return true; return false; }

        internal static IEnumerable<Object> FindLive(Type type, bool includeInactive)
        {
            foreach (var o in s_Objects.ToArray())
            {
                if (o.m_Destroyed || !type.IsInstanceOfType(o)) continue;
                var go = o as GameObject ?? (o as Component)?.gameObject;
                if (go != null && (IsAsset(go) || (!includeInactive && !go.activeInHierarchy))) continue;
                yield return o;
            }
        }

        // --- messages ---
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_Methods.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(object) && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argc && !x.IsAbstract && !x.ContainsGenericParameters);
            return s_Methods[key] = m;
        }

        /// <summary>Calls a message by reflection; IEnumerator results run as coroutines. Returns whether a receiver existed.</summary>
        internal static bool InvokeMessage(object target, string name, object arg = null)
        {
            var t = target.GetType();
            MethodInfo m; object[] args = null;
            if (arg != null)
            {
                m = FindMethod(t, name, 1);
                if (m != null && m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) args = new[] { arg };
                else m = FindMethod(t, name, 0);
            }
            else
            {
                m = FindMethod(t, name, 0);
                if (m == null && (m = FindMethod(t, name, 1)) != null)
                {
                    if (m.GetParameters()[0].ParameterType.IsValueType) m = null; else args = new object[] { null };
                }
            }
            if (m == null) return false;
            try
            {
                var r = m.Invoke(target, args);
                if (r is IEnumerator e && target is MonoBehaviour mb) StartCoroutine(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex, target as Object); }
            catch (Exception ex) { Debug.LogException(ex, target as Object); }
            return true;
        }

        // --- activation ---
        static void Subtree(GameObject g, List<GameObject> list) { list.Add(g); foreach (var c in g.transform.m_Children.ToArray()) Subtree(c.m_GameObject, list); }

        internal static void ChangeHierarchy(GameObject root, Action change)
        {
            var list = new List<GameObject>(); Subtree(root, list);
            var before = list.Select(g => g.activeInHierarchy).ToArray();
            change();
            for (int i = 0; i < list.Count; i++)
                if (before[i] && !list[i].activeInHierarchy) Deactivate(list[i]);
            for (int i = 0; i < list.Count; i++)
                if (!before[i] && list[i].activeInHierarchy) Activate(list[i]);
        }

        static void Activate(GameObject g)
        {
            foreach (var c in g.m_Components.ToArray())
                if (c is Behaviour b) ActivateBehaviour(b);
        }
        static void ActivateBehaviour(Behaviour b)
        {
            if (b.m_Destroyed || !b.m_GameObject.activeInHierarchy) return;
            if (!b.m_Awoken) { b.m_Awoken = true; InvokeMessage(b, "Awake"); }
            if (b.m_Enabled && !b.m_EnableCalled && !b.m_Destroyed && b.m_GameObject.activeInHierarchy)
            {
                b.m_EnableCalled = true;
                InvokeMessage(b, "OnEnable");
            }
        }
        static void Deactivate(GameObject g)
        {
            foreach (var c in g.m_Components.ToArray())
                if (c is Behaviour b) DisableBehaviour(b, true);
        }
        static void DisableBehaviour(Behaviour b, bool stopCoroutines)
        {
            if (stopCoroutines && b is MonoBehaviour mb) { StopCoroutines(mb, x => true); }
            if (!b.m_EnableCalled) return;
            b.m_EnableCalled = false;
            InvokeMessage(b, "OnDisable");
        }
        internal static void OnComponentAdded(Component c) { if (c is Behaviour b && c.gameObject.activeInHierarchy) ActivateBehaviour(b); }
        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.m_GameObject == null || !b.m_GameObject.activeInHierarchy) return;
            if (b.m_Enabled) ActivateBehaviour(b); else DisableBehaviour(b, false);
        }
        static int s_RectDepth;
        /// <summary>OnRectTransformDimensionsChange to the behaviours of rt and of its descendants.</summary>
        internal static void OnRectSizeChanged(RectTransform rt)
        {
            if (s_RectDepth > 8 || !rt.gameObject.activeInHierarchy) return;
            s_RectDepth++;
            try
            {
                var list = new List<GameObject>(); Subtree(rt.gameObject, list);
                foreach (var g in list)
                    if (g.transform is RectTransform && g.activeInHierarchy)
                        foreach (var b in g.m_Components.OfType<Behaviour>().ToArray())
                            if (b.m_EnableCalled && !b.m_Destroyed) InvokeMessage(b, "OnRectTransformDimensionsChange");
            }
            finally { s_RectDepth--; }
        }

        // --- coroutines ---
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string method)
        {
            if (routine == null) { Debug.LogError("StartCoroutine: routine is null"); return null; }
            if (owner.m_Destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { m_Owner = owner, m_Root = routine, m_Method = method };
            co.m_Stack.Push(routine);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }
        internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
        {
            foreach (var c in s_Coroutines.Where(c => c.m_Owner == (object)owner && !c.m_Done && which(c)).ToArray()) Finish(c);
        }
        static void Finish(Coroutine co) { co.m_Done = true; co.m_Stack.Clear(); s_Coroutines.Remove(co); }

        static void Advance(Coroutine co)
        {
            while (!co.m_Done)
            {
                var top = co.m_Stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_Owner); Finish(co); return; }
                if (co.m_Done) return;
                if (!moved)
                {
                    co.m_Stack.Pop();
                    if (co.m_Stack.Count == 0) { Finish(co); return; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator e2) { co.m_Stack.Push(e2); continue; }
                co.m_Wait = y;
                co.m_WaitFrame = Time.frameCount;
                if (y is WaitForSeconds ws) co.m_WaitUntil = Time.time + ws.m_Seconds;
                return;
            }
        }

        enum Phase { Fixed, Update, EndOfFrame }
        static void RunCoroutines(Phase phase)
        {
            foreach (var co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                var w = co.m_Wait;
                bool ready;
                if (w is WaitForEndOfFrame) ready = phase == Phase.EndOfFrame;
                else if (w is WaitForFixedUpdate) ready = phase == Phase.Fixed && Time.frameCount > co.m_WaitFrame;
                else if (phase != Phase.Update || Time.frameCount <= co.m_WaitFrame) ready = false;
                else if (w is WaitForSeconds) ready = Time.time >= co.m_WaitUntil;
                else if (w is Coroutine other) ready = other.m_Done;
                else if (w is AsyncOperation op) ready = op.isDone;
                else ready = true;
                if (ready) Advance(co);
            }
        }

        // --- frame ---
        static List<MonoBehaviour> Running()
        {
            return s_Objects.OfType<MonoBehaviour>().Where(b => !b.m_Destroyed && b.m_EnableCalled && b.m_Enabled).ToList();
        }
        static void Call(string message, bool startedOnly)
        {
            foreach (var b in Running())
                if ((!startedOnly || b.m_Started) && !b.m_Destroyed && b.m_EnableCalled && b.m_Enabled) InvokeMessage(b, message);
        }

        static int s_MainThread;
        internal static bool IsMainThread => s_MainThread == 0 || s_MainThread == Environment.CurrentManagedThreadId;

        /// <summary>
        /// A Step sends no physics, rendering or OnGUI messages of its own, unlike a Unity frame,
        /// which runs those between the calls made here.
        /// </summary>
        internal static void Step()
        {
            s_MainThread = Environment.CurrentManagedThreadId;
            Application.DrainLogs();
            Time.Advance();
            Input.BeginFrame();
            Host.RaiseFrame();
            SceneManager.ProcessPending(true);
            foreach (var b in Running())
                if (!b.m_Started && !b.m_Destroyed && b.m_EnableCalled) { b.m_Started = true; InvokeMessage(b, "Start"); }
            RunCoroutines(Phase.Fixed);
            // FixedUpdate runs exactly once per Step. Unity runs it zero or more times per frame,
            // so that it keeps pace with the fixed timestep.
            Call("FixedUpdate", true);
            Call("Update", true);
            RunCoroutines(Phase.Update);
            Call("LateUpdate", true);
            // End-of-frame coroutines resume straight after LateUpdate, because there is no
            // rendering here for them to wait on.
            RunCoroutines(Phase.EndOfFrame);
            // Objects due for destruction go only after the end-of-frame coroutines have run.
            // Unity destroys them after the Update loop and before rendering, so in Unity they are
            // already gone when WaitForEndOfFrame resumes.
            foreach (var kv in s_DestroyQueue.ToArray())
                if (kv.Value <= Time.time) { s_DestroyQueue.Remove(kv); if (!kv.Key.m_Destroyed) DestroyNow(kv.Key); }
            SceneManager.ProcessPending(false);
        }

        internal static void Broadcast(string message, object arg)
        {
            foreach (var b in s_Objects.OfType<MonoBehaviour>().Where(b => !b.m_Destroyed && b.m_EnableCalled).ToList()) InvokeMessage(b, message, arg);
        }

        // --- destroy ---
        internal static void ScheduleDestroy(Object o, float t) { s_DestroyQueue.Add(new KeyValuePair<Object, float>(o, Time.time + t)); }

        internal static void DestroyNow(Object o)
        {
            if (o.m_Destroyed) return;
            if (o is GameObject go)
            {
                var list = new List<GameObject>(); Subtree(go, list);
                foreach (var g in list) if (g.activeInHierarchy) Deactivate(g);
                foreach (var g in list)
                    foreach (var c in g.m_Components.ToArray()) DestroyComponent(c);
                foreach (var g in list) { g.m_Destroyed = true; s_Objects.Remove(g); }
                go.transform.m_Parent?.m_Children.Remove(go.transform);
                return;
            }
            if (o is Transform) { if (!o.m_Destroyed) Debug.LogError("Can't destroy Transform component of '" + o.name + "'."); return; }
            if (o is Component comp)
            {
                if (comp is Behaviour b) DisableBehaviour(b, true);
                DestroyComponent(comp);
                comp.m_GameObject.m_Components.Remove(comp);
                return;
            }
            if (o is ScriptableObject) { InvokeMessage(o, "OnDisable"); InvokeMessage(o, "OnDestroy"); }
            o.m_Destroyed = true;
            s_Objects.Remove(o);
        }
        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb) StopCoroutines(mb, x => true);
            if (c is Behaviour b && b.m_Awoken && !c.m_Destroyed) InvokeMessage(b, "OnDestroy");
            c.m_Destroyed = true;
            s_Objects.Remove(c);
        }

        // --- clone ---
        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? pos, Quaternion? rot)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                if (original is Material mat) return new Material(mat) { name = mat.name + "(Clone)" };
                var ot = original.GetType();
                Object copy;
                if (ot.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null) copy = (Object)Activator.CreateInstance(ot, true);
                else { copy = (Object)System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(ot); copy.AssignNewId(); }
                CopyFields(original, copy, new Dictionary<object, object>(ReferenceEqualityComparer.Instance), true);
                copy.name = original.name + "(Clone)";
                if (copy is ScriptableObject) { Register(copy); }
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneTree(srcGo, map, pairs);
            root.name = srcGo.name + "(Clone)";
            root.m_ActiveSelf = false;
            root.m_Scene = CurrentScene;
            foreach (var p in pairs) { CopyFields(p.Key, p.Value, map, p.Key.GetType().Assembly == typeof(Object).Assembly); InitSerializedFields(p.Value); }
            var rt = root.transform;
            if (parent != null)
            {
                rt.m_Parent = parent; parent.m_Children.Add(rt); root.m_Scene = null;
                if (worldSpace && pos == null) { rt.position = srcGo.transform.position; rt.rotation = srcGo.transform.rotation; }
            }
            if (pos != null) { rt.position = pos.Value; rt.rotation = rot.Value; }
            bool active = srcGo.m_ActiveSelf;
            ChangeHierarchy(root, () => root.m_ActiveSelf = active);
            return map[original] as Object;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var g = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = g;
            foreach (var c in src.m_Components.Where(c => !c.m_Destroyed))
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = g;
                g.m_Components.Add(cc);
                Register(cc);
                map[c] = cc;
                if (c is Transform st)
                {
                    var t = (Transform)cc; g.m_Transform = t;
                    t.m_LocalPosition = st.m_LocalPosition; t.m_LocalRotation = st.m_LocalRotation; t.m_LocalScale = st.m_LocalScale;
                }
                if (c is Behaviour sb) ((Behaviour)cc).m_Enabled = sb.m_Enabled;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
            }
            foreach (var ch in src.transform.m_Children.ToArray())
            {
                var cg = CloneTree(ch.m_GameObject, map, pairs);
                cg.m_Transform.m_Parent = g.m_Transform; cg.m_Scene = null;
                g.m_Transform.m_Children.Add(cg.m_Transform);
            }
            return g;
        }

        static readonly HashSet<Type> s_BaseTypes = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(ScriptableObject) };

        static bool IsSerialized(FieldInfo f, bool engine)
        {
            if (f.IsStatic || f.IsLiteral || (f.Attributes & FieldAttributes.NotSerialized) != 0 || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            if (engine) return true;
            if (f.IsInitOnly) return false;
            return f.IsPublic || f.IsDefined(typeof(SerializeField), true) || f.IsDefined(typeof(SerializeReference), true);
        }

        /// <summary>Copies the fields Unity would serialize (all fields for engine types), re-pointing references found in map.</summary>
        internal static void CopyFields(object src, object dst, Dictionary<object, object> map, bool engine, int depth = 0)
        {
            for (var t = src.GetType(); t != null && t != typeof(object) && !s_BaseTypes.Contains(t); t = t.BaseType)
            {
                bool eng = engine || t.Assembly == typeof(Object).Assembly;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (IsSerialized(f, eng)) { var v = CopyValue(f.GetValue(src), map, eng, depth); if (v != Skip) f.SetValue(dst, v); }
            }
            if (src is Object so && dst is Object dobj && !(dst is Component)) dobj.name = so.name;
        }

        /// <summary>As Unity's serializer does, null serialized UnityEvent fields of user types (also inside [Serializable] members) get a new instance.
        /// Other null fields are left for the Player, which fills them like the scene deserializer.</summary>
        internal static void InitSerializedFields(object obj, int depth = 0)
        {
            if (depth > 7) return;
            for (var t = obj.GetType(); t != null && t != typeof(object) && !s_BaseTypes.Contains(t); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly) continue;
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!IsSerialized(f, false)) continue;
                    var ft = f.FieldType; var v = f.GetValue(obj);
                    if (v == null && typeof(UnityEngine.Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract && !ft.ContainsGenericParameters)
                        f.SetValue(obj, Activator.CreateInstance(ft, true));
                    else if (v != null && v.GetType().IsClass && !(v is Object) && !(v is string) && !(v is UnityEngine.Events.UnityEventBase)
                        && (v.GetType().Attributes & TypeAttributes.Serializable) != 0 && !(v is IEnumerable))
                        InitSerializedFields(v, depth + 1);
                }
            }
        }

        static readonly object Skip = new object();
        static object CopyValue(object v, Dictionary<object, object> map, bool engine, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 10) return v;
            if (t.IsValueType) return v;
            if (v is UnityEngine.Events.UnityEventBase ev)
            {
                // Listeners bound to engine objects stand for Unity's persistent calls: kept, re-pointed into the clone; closures are dropped.
                var ne = (UnityEngine.Events.UnityEventBase)Activator.CreateInstance(t, true);
                foreach (var d in ev.m_Listeners)
                    if (d.Target is Object lo && !d.Method.IsStatic)
                        ne.m_Listeners.Add(map.TryGetValue(lo, out var no) ? Delegate.CreateDelegate(d.GetType(), no, d.Method) : d);
                return ne;
            }
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) { var cx = CopyValue(a.GetValue(i), map, engine, depth + 1); na.SetValue(cx == Skip ? null : cx, i); }
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v) { var cx = CopyValue(x, map, engine, depth + 1); nl.Add(cx == Skip ? null : cx); }
                return nl;
            }
            if ((t.Attributes & TypeAttributes.Serializable) != 0 && !(v is Delegate) && !typeof(IDictionary).IsAssignableFrom(t))
            {
                // A [Serializable] object reached twice is copied once, and both places in the
                // clone share that copy. Unity's serializer, outside [SerializeReference], gives
                // each field its own copy.
                if (map.TryGetValue(v, out var done)) return done;
                var n = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                    ? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
                map[v] = n;
                CopyFields(v, n, map, engine, depth + 1);
                return n;
            }
            if (engine && v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                foreach (DictionaryEntry e in dict) { var cx = CopyValue(e.Value, map, engine, depth + 1); nd[e.Key] = cx == Skip ? null : cx; }
                return nd;
            }
            return engine ? v : Skip;
        }
    }
}
