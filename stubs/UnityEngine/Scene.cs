// Part of the Unity stand-in: the live scene (root objects and every component in it), the
// component life cycle (Awake, OnEnable, Start, OnDisable, OnDestroy) and script messages by
// reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the scene roots and a list of every live component in the order added, and runs the
    /// life-cycle messages through Messages as soon as the triggering call happens. AddComponent,
    /// activation changes and destruction call Awake, OnEnable, OnDisable and OnDestroy. RunStarts
    /// and RunMessage walk the component list each frame for Start and later messages. Destroying a
    /// game object first marks its whole tree as dying, so OnDestroy reaches every part before any
    /// component is removed.
    /// </summary>
    internal static class Scene
    {
        static readonly List<GameObject> s_roots = new List<GameObject>();
        // Every component of the scene, in the order added; Start and Update walk it.
        internal static readonly List<Component> s_components = new List<Component>();

        internal static void Clear()
        {
            s_roots.Clear();
            s_components.Clear();
        }

        internal static void AddRoot(GameObject g) { if (!g.m_isAsset && !s_roots.Contains(g)) s_roots.Add(g); }
        internal static void RemoveRoot(GameObject g) { s_roots.Remove(g); }
        internal static int RootIndex(GameObject g) { return s_roots.IndexOf(g); }
        internal static IEnumerable<GameObject> Roots() { return s_roots.ToList(); }

        internal static IEnumerable<GameObject> AllGameObjects()
        {
            foreach (var r in s_roots.ToList())
                foreach (var g in r.Descendants(true)) yield return g;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return AllGameObjects().Where(g => g.activeInHierarchy).Cast<Object>().ToList();
            return s_components.Where(c => !c.m_destroyed && type.IsInstanceOfType(c) && c.m_gameObject.activeInHierarchy).Cast<Object>().ToList();
        }

        internal static void SetAssetFlag(GameObject g, bool asset)
        {
            foreach (var d in g.Descendants(true))
            {
                d.m_isAsset = asset;
                foreach (var c in d.m_components)
                {
                    c.m_isAsset = asset;
                    if (asset) s_components.Remove(c); else if (!s_components.Contains(c)) s_components.Add(c);
                }
            }
            if (asset) s_roots.Remove(g);
        }

        // ---- Adding components -------------------------------------------------------------
        internal static Component AddComponent(GameObject go, Type type, bool awaken = true)
        {
            if (type == null) throw new ArgumentNullException("componentType");
            if (type.IsAbstract || !typeof(Component).IsAssignableFrom(type)) { Debug.LogError("Cannot add component of type " + type); return null; }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var r in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (r != null && go.GetComponent(r) == null && !r.IsAbstract) AddComponent(go, r, awaken);

            if (type == typeof(RectTransform) || type == typeof(Transform))
                return type == typeof(RectTransform) ? MakeRectTransform(go) : go.m_transform;

            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitSerialized(c);
            c.m_gameObject = go;
            c.m_isAsset = go.m_isAsset;
            go.m_components.Add(c);
            if (go.m_isAsset) return c;
            s_components.Add(c);
            if (awaken && go.activeInHierarchy) Awake(c);
            return c;
        }

        static RectTransform MakeRectTransform(GameObject go)
        {
            if (go.m_transform is RectTransform rt) return rt;
            var old = go.m_transform;
            rt = new RectTransform { m_gameObject = go, m_isAsset = go.m_isAsset };
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            rt.m_parent = old.m_parent;
            if (old.m_parent != null) old.m_parent.m_children[old.m_parent.m_children.IndexOf(old)] = rt;
            rt.m_children.AddRange(old.m_children);
            foreach (var ch in rt.m_children) ch.m_parent = rt;
            go.m_components[go.m_components.IndexOf(old)] = rt;
            go.m_transform = rt;
            return rt;
        }

        // ---- Life cycle --------------------------------------------------------------------
        static void Awake(Component c)
        {
            if (c.m_awoken || c.m_destroyed) return;
            c.m_awoken = true;
            Messages.Call(c, "Awake");
            if (c is Behaviour b && b.enabled && !c.m_destroyed && c.m_gameObject.activeInHierarchy) Enable(b);
        }

        // Wakes every component below root that has not woken yet (after a silent build).
        internal static void AwakeTree(GameObject root)
        {
            if (root.m_isAsset) return;
            foreach (var g in root.Descendants(false).ToList())
                foreach (var c in g.m_components.ToList())
                    if (!c.m_awoken && !c.m_destroyed && g.activeInHierarchy) Awake(c);
        }

        internal static void Enable(Behaviour b)
        {
            Messages.Call(b, "OnEnable");
        }

        internal static void ActivationChanged(GameObject root, bool active)
        {
            if (root.m_isAsset) return;
            var objects = root.Descendants(false).ToList();
            if (!active) objects = AllBelow(root).ToList();
            foreach (var g in objects)
            {
                foreach (var c in g.m_components.ToList())
                {
                    if (c.m_destroyed) continue;
                    if (active)
                    {
                        if (!c.m_awoken) Awake(c);
                        else if (c is Behaviour b && b.enabled) Enable(b);
                    }
                    else
                    {
                        if (c is MonoBehaviour m) foreach (var co in m.m_coroutines.ToArray()) co.Stop();
                        if (c.m_awoken && c is Behaviour b && b.enabled) Messages.Call(c, "OnDisable");
                    }
                }
            }
        }

        // The whole branch below root whose own chain up to root is active, ignoring root's own state.
        static IEnumerable<GameObject> AllBelow(GameObject root)
        {
            yield return root;
            foreach (var ch in root.m_transform.m_children.ToList())
                if (ch.m_gameObject.m_activeSelf)
                    foreach (var g in AllBelow(ch.m_gameObject)) yield return g;
        }

        internal static void RunStarts()
        {
            for (int i = 0; i < s_components.Count; i++)
            {
                var c = s_components[i];
                if (c.m_started || !c.m_awoken || c.m_destroyed) continue;
                if (c is Behaviour b && !b.isActiveAndEnabled) continue;
                if (!c.m_gameObject.activeInHierarchy) continue;
                c.m_started = true;
                if (c is MonoBehaviour) Messages.Call(c, "Start");
            }
        }

        internal static void RunMessage(string message)
        {
            var list = s_components.Where(c => c is MonoBehaviour && Messages.Has(c.GetType(), message)).ToList();
            foreach (var c in list)
            {
                if (c.m_destroyed || !c.m_started) continue;
                if (!((Behaviour)c).isActiveAndEnabled) continue;
                Messages.Call(c, message);
            }
        }

        // ---- Destroy -----------------------------------------------------------------------
        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go) DestroyGameObject(go);
            else if (obj is Transform t) DestroyGameObject(t.m_gameObject);
            else if (obj is Component c) DestroyComponent(c, true);
            else obj.m_destroyed = true;
        }

        // The objects of a tree being destroyed: as in Unity, the whole tree hears OnDestroy
        // before any part of it is gone.
        static readonly HashSet<GameObject> s_dying = new HashSet<GameObject>();

        static void DestroyGameObject(GameObject go)
        {
            if (go.m_destroyed || s_dying.Contains(go)) return;
            bool active = go.activeInHierarchy;
            var all = go.Descendants(true).ToList();
            s_dying.UnionWith(all);
            if (active && !go.m_isAsset)
                foreach (var g in go.Descendants(false).ToList())
                    foreach (var c in g.m_components.ToList())
                    {
                        if (c is MonoBehaviour m) foreach (var co in m.m_coroutines.ToArray()) co.Stop();
                        if (c.m_awoken && c is Behaviour b && b.enabled && !c.m_destroyed) Messages.Call(c, "OnDisable");
                    }
            foreach (var g in all)
                foreach (var c in g.m_components.ToList()) DestroyComponent(c, false);
            foreach (var g in all)
            {
                foreach (var c in g.m_components) { c.m_destroyed = true; s_components.Remove(c); }
                g.m_destroyed = true;
                s_dying.Remove(g);
            }
            if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
            s_roots.Remove(go);
            FrameLoop.ForgetInvokes(all);
        }

        static void DestroyComponent(Component c, bool single)
        {
            if (c.m_destroyed || (single && s_dying.Contains(c.m_gameObject))) return;
            if (single && c is Transform) { DestroyGameObject(c.m_gameObject); return; }
            if (c is MonoBehaviour m) foreach (var co in m.m_coroutines.ToArray()) co.Stop();
            if (single && c.m_awoken && c is Behaviour b && b.enabled && c.m_gameObject.activeInHierarchy) Messages.Call(c, "OnDisable");
            if (c.m_awoken && !c.m_isAsset) Messages.Call(c, "OnDestroy");
            if (!single) return;
            c.m_destroyed = true;
            s_components.Remove(c);
            c.m_gameObject.m_components.Remove(c);
        }
    }

    // Script messages: found by name through the class and its bases, public or not, and called
    // with the one argument given when the method takes one. A method returning IEnumerator runs
    // as a coroutine. An exception in a message is logged and the caller goes on, as in Unity.
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> s_cache = new Dictionary<(Type, string), MethodInfo[]>();
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static MethodInfo[] Lookup(Type type, string name)
        {
            lock (s_cache)
            {
                if (s_cache.TryGetValue((type, name), out var found)) return found;
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
                    foreach (var m in t.GetMethods(Flags))
                        if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length <= 1 && !list.Any(x => x.GetBaseDefinition() == m.GetBaseDefinition() || SameSignature(x, m)))
                            list.Add(m);
                found = list.ToArray();
                s_cache[(type, name)] = found;
                return found;
            }
        }
        static bool SameSignature(MethodInfo a, MethodInfo b)
        {
            return a.GetParameters().Select(p => p.ParameterType).SequenceEqual(b.GetParameters().Select(p => p.ParameterType));
        }

        internal static bool Has(Type type, string name) { return Lookup(type, name).Length > 0; }

        internal static MethodInfo Find(Type type, string name, object value)
        {
            var ms = Lookup(type, name);
            var none = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
            if (value == null)
                return none ?? ms.FirstOrDefault(m => !m.GetParameters()[0].ParameterType.IsValueType);
            return ms.FirstOrDefault(m => m.GetParameters().Length == 1 && m.GetParameters()[0].ParameterType.IsInstanceOfType(value)) ?? none;
        }

        internal static bool Call(Component c, string name, object value = null)
        {
            var m = Find(c.GetType(), name, value);
            if (m == null) return false;
            Invoke(c, m, value);
            return true;
        }

        internal static void CallPlain(object target, string name)
        {
            var m = Lookup(target.GetType(), name).FirstOrDefault(x => x.GetParameters().Length == 0);
            if (m == null) return;
            try { m.Invoke(target, null); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static bool Send(GameObject go, string name, object value, bool requireActive)
        {
            bool any = false;
            foreach (var c in go.m_components.ToList())
            {
                // This stub never reads requireActive and never checks activeInHierarchy, so the
                // message also reaches the scripts of an inactive game object. In Unity, messages
                // are not sent to inactive objects.
                if (c.m_destroyed || !(c is MonoBehaviour)) continue;
                var m = Find(c.GetType(), name, value);
                if (m == null) continue;
                any = true;
                Invoke(c, m, value);
            }
            return any;
        }

        static void Invoke(Component c, MethodInfo m, object value)
        {
            try
            {
                var result = m.Invoke(c, m.GetParameters().Length == 1 ? new[] { value } : null);
                if (result is IEnumerator e && c is MonoBehaviour mb && !c.m_destroyed) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex, c);
            }
        }
    }
}
