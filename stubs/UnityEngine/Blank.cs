// Part of the Unity stand-in: blank placeholders for the art, prefabs and views that are not in
// this project. A prefab or view asked for by name is a new GameObject carrying the MonoBehaviour
// whose class has that name (if one exists), with its serialized fields of Unity object types
// filled with blank objects of those types (arrays left empty). A sprite, texture, clip, font or
// material is a blank one. A blank child object has no known shape, so it takes on whatever
// component the code asks it for. Where the project ships the serialized values of a class (a
// view's or prefab's parts, as Resources/Prefabs/<class>.json), they are written over the blanks:
// a JSON object for a component or GameObject field describes that part, a JSON array for an
// array of them gives one blank part per element, a string names a part held elsewhere in the
// prefab (or the object's own component of that type); a class name adds that behaviour to the
// object and "children" adds blank child objects.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Blank
    {
        const int MaxDepth = 3;
        static readonly HashSet<GameObject> s_shapeless = new HashSet<GameObject>();
        static Dictionary<string, Type> s_behaviours;

        internal static bool IsShapeless(GameObject go) { return s_shapeless.Contains(go); }
        internal static void CopyFlag(GameObject src, GameObject dst) { if (s_shapeless.Contains(src)) s_shapeless.Add(dst); }

        // The MonoBehaviour class with this simple name, if the loaded assemblies hold one.
        internal static Type BehaviourNamed(string name)
        {
            if (s_behaviours == null)
            {
                var map = new Dictionary<string, Type>();
                foreach (var asm in AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a == typeof(Object).Assembly ? 1 : 0))
                {
                    Type[] types;
                    try { types = asm.GetTypes(); } catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                    foreach (var t in types.OrderBy(t => t.FullName, StringComparer.Ordinal))
                        if (typeof(MonoBehaviour).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition && !map.ContainsKey(t.Name))
                            map[t.Name] = t;
                }
                s_behaviours = map;
            }
            Type found;
            return s_behaviours.TryGetValue(name, out found) ? found : null;
        }

        internal static string NameOf(string path)
        {
            var n = path.Replace('\\', '/');
            n = n.Substring(n.LastIndexOf('/') + 1);
            int dot = n.LastIndexOf('.');
            return dot > 0 ? n.Substring(0, dot) : n;
        }

        /// <summary>A blank asset of the type asked for, named after the path.</summary>
        internal static Object Make(Type type, string path)
        {
            var name = NameOf(path);
            if (type == null || type == typeof(Object)) type = typeof(GameObject);
            if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                var go = Prefab(name, type);
                return type == typeof(GameObject) ? (Object)go : go.GetComponent(type);
            }
            if (type.IsAbstract)
            {
                if (type == typeof(Texture)) type = typeof(Texture2D);
                else if (type == typeof(ScriptableObject)) return null;
                else return null;
            }
            Object asset;
            if (typeof(ScriptableObject).IsAssignableFrom(type)) asset = ScriptableObject.CreateInstance(type);
            else if (type == typeof(Sprite)) asset = Sprite.Create(new Texture2D(4, 4), new Rect(0, 0, 4, 4), new Vector2(0.5f, 0.5f));
            else if (type == typeof(TextAsset)) asset = new TextAsset(string.Empty);
            else asset = (Object)Cloner.New(type);
            asset.name = name;
            asset.m_isAsset = true;
            return asset;
        }

        // A prefab: a root carrying the behaviour named like it (or the component asked for).
        static GameObject Prefab(string name, Type wanted)
        {
            var go = new GameObject(name, true);
            var type = wanted != typeof(GameObject) && !wanted.IsAbstract ? wanted : BehaviourNamed(name);
            if (type != null && type != typeof(Transform))
            {
                var c = go.AddComponent(type);
                if (c != null) Fill(c, 0, new HashSet<Type> { type });
                ResolveNamed(go);
            }
            else s_shapeless.Add(go);
            return go;
        }

        // Parts named by the shipped values that no behaviour of their own object holds: once the
        // whole prefab is built, the part a field of that name holds anywhere in it (the root first).
        static readonly List<KeyValuePair<Component, FieldInfo>> s_named = new List<KeyValuePair<Component, FieldInfo>>();
        static readonly Dictionary<Component, Dictionary<string, string>> s_names = new Dictionary<Component, Dictionary<string, string>>();

        static void ResolveNamed(GameObject any)
        {
            var root = any.transform;
            while (root.m_parent != null) root = root.m_parent;
            foreach (var pair in s_named.ToList())
            {
                var c = pair.Key;
                var f = pair.Value;
                if (c == null || f.GetValue(c) != null) continue;
                var name = s_names[c][f.Name];
                var held = root.gameObject.Descendants(true).SelectMany(g => g.m_components).Where(o => o != c)
                    .SelectMany(o => Cloner.SerializedFields(o.GetType()).Where(of => of.Name == name && f.FieldType.IsAssignableFrom(of.FieldType)).Select(of => of.GetValue(o)))
                    .FirstOrDefault(v => v != null);
                if (held != null) f.SetValue(c, held);
            }
            s_named.RemoveAll(p => p.Key == null || p.Value.GetValue(p.Key) != null);
            foreach (var c in s_names.Keys.Where(k => !s_named.Any(p => p.Key == k)).ToList()) s_names.Remove(c);
        }

        /// <summary>Fills the empty serialized fields of a component with blank objects.</summary>
        internal static void Fill(Component c, int depth, HashSet<Type> chain)
        {
            var file = Path.Combine(Player.ResourcesPath, "Prefabs", c.GetType().Name + ".json");
            using (var doc = File.Exists(file) ? JsonDocument.Parse(File.ReadAllText(file)) : null)
            {
                foreach (var f in Cloner.SerializedFields(c.GetType()))
                {
                    var v = f.GetValue(c);
                    if (v != null && !(v is Object o && Object.IsNull(o))) continue;
                    // A part the shipped values name as another's gets no blank of its own.
                    JsonElement named;
                    if (doc != null && doc.RootElement.TryGetProperty(f.Name, out named) && named.ValueKind == JsonValueKind.String && IsPart(f.FieldType)) continue;
                    var value = BlankValue(f.FieldType, f.Name, c, depth, chain);
                    if (value != null) f.SetValue(c, value);
                }
                if (doc != null) Apply(c, doc.RootElement, depth, chain);
            }
        }

        // Writes shipped values over a component's blank fields.
        static void Apply(Component c, JsonElement json, int depth, HashSet<Type> chain)
        {
            var fields = Cloner.SerializedFields(c.GetType()).ToDictionary(f => f.Name);
            foreach (var p in json.EnumerateObject())
            {
                FieldInfo f;
                if (!fields.TryGetValue(p.Name, out f)) { Carry(c.gameObject, p.Name, p.Value, depth, chain); continue; }
                var t = f.FieldType;
                var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                if (elem != null && IsPart(elem) && p.Value.ValueKind == JsonValueKind.Array)
                {
                    var parts = new List<object>();
                    int i = 0;
                    foreach (var e in p.Value.EnumerateArray())
                    {
                        var part = BlankValue(elem, f.Name + i++, c, depth, chain);
                        if (part is Component pc && e.ValueKind == JsonValueKind.Object) Apply(pc, e, depth + 1, chain);
                        parts.Add(part);
                    }
                    var list = (IList)(t.IsArray ? Array.CreateInstance(elem, parts.Count) : Activator.CreateInstance(t));
                    for (i = 0; i < parts.Count; i++) { if (t.IsArray) list[i] = parts[i]; else list.Add(parts[i]); }
                    f.SetValue(c, list);
                }
                else if (IsPart(t) && p.Value.ValueKind == JsonValueKind.String)
                {
                    // The name of a field another behaviour of this object fills: both hold the same part;
                    // the name of the field's type: the object's own component of that type.
                    var held = c.gameObject.m_components.Where(o => o != c).SelectMany(o => Cloner.SerializedFields(o.GetType())
                        .Where(of => of.Name == p.Value.GetString() && t.IsAssignableFrom(of.FieldType)).Select(of => of.GetValue(o))).FirstOrDefault()
                        ?? (p.Value.GetString() == t.Name ? c.gameObject.m_components.FirstOrDefault(o => t.IsInstanceOfType(o)) : null);
                    if (held != null) f.SetValue(c, held);
                    else
                    {
                        if (!s_names.ContainsKey(c)) s_names[c] = new Dictionary<string, string>();
                        s_names[c][f.Name] = p.Value.GetString();
                        s_named.Add(new KeyValuePair<Component, FieldInfo>(c, f));
                    }
                }
                else if (IsPart(t) && p.Value.ValueKind == JsonValueKind.Object)
                {
                    // A part the values describe exists even below the depth blanks stop at.
                    if (f.GetValue(c) == null) f.SetValue(c, BlankValue(t, f.Name, c, Math.Min(depth, MaxDepth - 1), chain));
                    if (f.GetValue(c) is Component pc) Apply(pc, p.Value, depth + 1, chain);
                    // As in Unity's asset files, m_IsActive false is a part that starts inactive.
                    JsonElement active;
                    if (f.GetValue(c) is GameObject g && p.Value.TryGetProperty("m_IsActive", out active) && active.ValueKind == JsonValueKind.False) g.m_activeSelf = false;
                }
                else f.SetValue(c, Value(p.Value, t, f.Name, c, depth, chain));
            }
        }

        // A shipped value; plain serializable classes may hold parts, made as blank parts of the owner.
        static object Value(JsonElement v, Type t, string name, Component owner, int depth, HashSet<Type> chain)
        {
            var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
            if (elem != null && v.ValueKind == JsonValueKind.Array && HoldsParts(elem))
            {
                var items = v.EnumerateArray().Select((e, i) => Value(e, elem, name + i, owner, depth, chain)).ToList();
                var list = (IList)(t.IsArray ? Array.CreateInstance(elem, items.Count) : Activator.CreateInstance(t));
                for (int i = 0; i < items.Count; i++) { if (t.IsArray) list[i] = items[i]; else list.Add(items[i]); }
                return list;
            }
            if (v.ValueKind != JsonValueKind.Object || !HoldsParts(t)) return Resources.Convert(v, t);
            var o = Cloner.New(t);
            var fields = Cloner.SerializedFields(t).ToDictionary(f => f.Name);
            foreach (var q in v.EnumerateObject())
            {
                FieldInfo f;
                if (!fields.TryGetValue(q.Name, out f)) continue;
                if (!IsPart(f.FieldType)) { f.SetValue(o, Value(q.Value, f.FieldType, name, owner, depth, chain)); continue; }
                var part = BlankValue(f.FieldType, name + "_" + q.Name, owner, Math.Min(depth, MaxDepth - 1), chain);
                if (part is Component pc && q.Value.ValueKind == JsonValueKind.Object) Apply(pc, q.Value, depth + 1, chain);
                f.SetValue(o, part);
            }
            return o;
        }

        static bool HoldsParts(Type t)
        {
            return !t.IsPrimitive && !t.IsEnum && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && Cloner.SerializedFields(t).Any(f => IsPart(f.FieldType));
        }

        // A member that names no field: a class name makes the object also carry that behaviour (e.g. the
        // engine a view's prefab holds), "children" lists blank child objects described the same way.
        static void Carry(GameObject go, string name, JsonElement value, int depth, HashSet<Type> chain)
        {
            if (name == "children" && value.ValueKind == JsonValueKind.Array)
            {
                int i = 0;
                foreach (var e in value.EnumerateArray())
                {
                    var g = Child(go.transform, go.name + "_" + i++);
                    if (e.ValueKind == JsonValueKind.Object) foreach (var q in e.EnumerateObject()) Carry(g, q.Name, q.Value, depth, chain);
                }
                return;
            }
            var more = value.ValueKind == JsonValueKind.Object ? BehaviourNamed(name) : null;
            if (more != null && go.GetComponents(more).Length == 0 && go.AddComponent(more) is Component added)
            {
                Apply(added, value, depth, chain);
                Fill(added, depth, new HashSet<Type> { more });
            }
        }

        static bool IsPart(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        static object BlankValue(Type t, string name, Component owner, int depth, HashSet<Type> chain)
        {
            if (t == typeof(string)) return string.Empty;
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (!typeof(Object).IsAssignableFrom(t))
            {
                if (t.IsValueType || depth >= MaxDepth || chain.Contains(t)) return null;
                var inner = Cloner.New(t);
                chain.Add(t);
                foreach (var f in Cloner.SerializedFields(t))
                    if (f.GetValue(inner) == null) f.SetValue(inner, BlankValue(f.FieldType, f.Name, owner, depth + 1, chain));
                chain.Remove(t);
                return inner;
            }
            if (t == typeof(GameObject))
            {
                var g = Child(owner, name);
                s_shapeless.Add(g);
                return g;
            }
            if (typeof(Component).IsAssignableFrom(t))
            {
                var ct = Concrete(t);
                if (ct == null || depth >= MaxDepth || chain.Contains(ct)) return null;
                var g = Child(owner, name);
                s_shapeless.Add(g);
                if (ct == typeof(Transform)) return g.transform;
                var comp = g.AddComponent(ct);
                if (comp == null) return null;
                if (ct.Assembly != typeof(Object).Assembly)
                {
                    chain.Add(ct);
                    Fill(comp, depth + 1, chain);
                    chain.Remove(ct);
                }
                return comp;
            }
            return t.IsAbstract && t != typeof(Texture) ? null : Make(t, name);
        }

        static Type Concrete(Type t)
        {
            if (!t.IsAbstract && !t.IsInterface) return t;
            if (t == typeof(UI.Graphic) || t == typeof(UI.MaskableGraphic)) return typeof(UI.Image);
            if (t == typeof(UI.Selectable)) return typeof(UI.Button);
            return null;
        }

        static GameObject Child(Component owner, string name)
        {
            // Built as an asset so nothing wakes before its fields are filled; Shape wakes it.
            var g = new GameObject(name, true);
            if (owner.transform is RectTransform) g.AddComponent<RectTransform>();
            g.transform.m_parent = owner.transform;
            owner.transform.m_children.Add(g.transform);
            return g;
        }

        /// <summary>A component asked "in children" of a blank that already carries one of the project's
        /// behaviours: a new blank child takes it on (a prefab keeps such parts on objects of their own).</summary>
        internal static Component ShapeInChildren(GameObject go, Type type)
        {
            if (!go.m_components.Any(c => c is MonoBehaviour && c.GetType().Assembly != typeof(Object).Assembly)) return Shape(go, type);
            var ct = Concrete(type);
            if (ct == null || !typeof(Component).IsAssignableFrom(ct) || typeof(Transform).IsAssignableFrom(ct)) return null;
            var child = Child(go.transform, ct.Name);
            s_shapeless.Add(child);
            if (!go.m_isAsset) Scene.SetAssetFlag(child, false);
            return Shape(child, ct);
        }

        /// <summary>A component asked of a shapeless blank object: added on first request.</summary>
        internal static Component Shape(GameObject go, Type type)
        {
            var ct = Concrete(type);
            if (ct == null || !typeof(Component).IsAssignableFrom(ct) || typeof(Transform).IsAssignableFrom(ct)) return null;
            s_shapeless.Remove(go);
            var c = Scene.AddComponent(go, ct, false);
            if (c != null && ct.Assembly != typeof(Object).Assembly) { Fill(c, 1, new HashSet<Type> { ct }); ResolveNamed(go); }
            s_shapeless.Add(go);
            if (!go.m_isAsset) { Scene.SetAssetFlag(go, false); Scene.AwakeTree(go); }
            return c;
        }
    }
}
