// Part of the Unity stand-in: blank placeholders for the art, prefabs and views that are not in
// this project. A prefab or view asked for by name is a new GameObject carrying the MonoBehaviour
// whose class has that name (if one exists), with its serialized fields of Unity object types
// filled with blank objects of those types (arrays left empty). A sprite, texture, clip, font or
// material is a blank one. A blank child object has no known shape, so it takes on whatever
// component the code asks it for. Where the project ships the serialized values of a class (a
// view's or prefab's parts, as Resources/Prefabs/<class>.json), they are written over the blanks:
// a JSON object for a component or GameObject field describes that part, a JSON array for an
// array of them gives one blank part per element, a string names a prefab (an asset, not a child),
// "#children": N (or a list of parts with their "m_Script" and "m_Name") gives child objects that no
// field names,
// "#components" names the other components the part's
// object carries, "#row": true puts a part in a row object of its own, "m_Script" names a part's
// class (a subclass of its field's type), "m_Name" its object's name, and parts given the same "#id"
// in one file are one object.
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
            }
            else s_shapeless.Add(go);
            return go;
        }

        /// <summary>Fills the empty serialized fields of a component with blank objects.</summary>
        internal static void Fill(Component c, int depth, HashSet<Type> chain)
        {
            foreach (var f in Cloner.SerializedFields(c.GetType()))
            {
                var v = f.GetValue(c);
                if (v != null && !(v is Object o && Object.IsNull(o))) continue;
                var value = BlankValue(f.FieldType, f.Name, c, depth, chain);
                if (value != null) f.SetValue(c, value);
            }
            var file = Path.Combine(Player.ResourcesPath, "Prefabs", c.GetType().Name + ".json");
            if (File.Exists(file))
                using (var doc = JsonDocument.Parse(File.ReadAllText(file))) Apply(c, doc.RootElement, depth, chain, new Dictionary<string, object>());
        }

        // Writes shipped values over a component's blank fields (or over those of a plain serializable
        // object the component holds; parts named in an element of an array of such objects are built
        // under a row object of their own, as a list's rows are).
        // A part given "#id" is one object wherever the same file names that id (e.g. the group of a tab row).
        static void Apply(Component c, JsonElement json, int depth, HashSet<Type> chain, Dictionary<string, object> ids)
        {
            Apply(c, c, json, depth, chain, ids);
        }

        static void Apply(object target, Component c, JsonElement json, int depth, HashSet<Type> chain, Dictionary<string, object> ids)
        {
            var fields = Cloner.SerializedFields(target.GetType()).ToDictionary(f => f.Name);
            foreach (var p in json.EnumerateObject())
            {
                // "#children": N gives the part N plain child objects that no field names (e.g. a layout's items).
                // An array of them gives each child the component its "m_Script" names, with those values.
                if (p.Name == "#children")
                {
                    int n = p.Value.ValueKind == JsonValueKind.Array ? p.Value.GetArrayLength() : p.Value.GetInt32();
                    for (int i = 0; i < n; i++)
                    {
                        var g = Child(c, "child" + i);
                        s_shapeless.Add(g);
                        JsonElement e, script, name;
                        if (p.Value.ValueKind != JsonValueKind.Array || (e = p.Value[i]).ValueKind != JsonValueKind.Object) continue;
                        if (e.TryGetProperty("m_Name", out name)) g.name = name.GetString();
                        if (!e.TryGetProperty("m_Script", out script)) continue;
                        var ct = BehaviourNamed(script.GetString());
                        var part = ct == null ? null : g.AddComponent(ct);
                        if (part == null) continue;
                        if (ct.Assembly != typeof(Object).Assembly) Fill(part, depth + 1, new HashSet<Type>(chain) { ct });
                        Apply(part, e, depth + 1, chain, ids);
                    }
                    continue;
                }
                if (p.Name == "m_Name" && target is Component self) { self.gameObject.name = p.Value.GetString(); continue; }
                // "#components": the other components the part's object carries beside this one (e.g. an icon's Image).
                if (p.Name == "#components")
                {
                    // (a name, or a part with its "m_Script" and values)
                    foreach (var n in p.Value.EnumerateArray())
                    {
                        var ct = BehaviourNamed(n.ValueKind == JsonValueKind.String ? n.GetString() : n.GetProperty("m_Script").GetString());
                        if (ct == null || c.gameObject.GetComponents<Component>().Any(x => ct.IsInstanceOfType(x))) continue;
                        var added = c.gameObject.AddComponent(ct);
                        if (added != null && ct.Assembly != typeof(Object).Assembly) Fill(added, depth + 1, new HashSet<Type>(chain) { ct });
                        if (added != null && n.ValueKind == JsonValueKind.Object) Apply(added, n, depth + 1, chain, ids);
                    }
                    continue;
                }
                FieldInfo f;
                if (!fields.TryGetValue(p.Name, out f)) continue;
                var t = f.FieldType;
                var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                if (elem != null && (IsPart(elem) || IsHolder(elem)) && p.Value.ValueKind == JsonValueKind.Array)
                {
                    var parts = new List<object>();
                    int i = 0;
                    foreach (var e in p.Value.EnumerateArray())
                    {
                        object part;
                        if (IsPart(elem))
                        {
                            part = BlankValue(elem, f.Name + i, c, 0, chain);
                            if (part is Component pc && e.ValueKind == JsonValueKind.Object) Apply(pc, e, depth + 1, chain, ids);
                        }
                        else
                        {
                            part = Cloner.New(elem);
                            Cloner.InitSerialized(part);
                            var row = Child(c, f.Name + i);
                            s_shapeless.Add(row);
                            if (e.ValueKind == JsonValueKind.Object) Apply(part, row.transform, e, depth + 1, chain, ids);
                        }
                        i++;
                        parts.Add(part);
                    }
                    var list = (IList)(t.IsArray ? Array.CreateInstance(elem, parts.Count) : Activator.CreateInstance(t));
                    for (i = 0; i < parts.Count; i++) { if (t.IsArray) list[i] = parts[i]; else list.Add(parts[i]); }
                    f.SetValue(target, list);
                }
                else if (IsPart(t) && p.Value.ValueKind == JsonValueKind.Object)
                {
                    JsonElement id;
                    object same;
                    bool named = p.Value.TryGetProperty("#id", out id);
                    if (named && ids.TryGetValue(id.GetString(), out same))
                    {
                        // One object shared by a GameObject field and a component field.
                        if (t == typeof(GameObject) && same is Component sc) same = sc.gameObject;
                        else if (t != typeof(GameObject) && same is GameObject sg) same = sg.GetComponent(t);
                        f.SetValue(target, same);
                        continue;
                    }
                    // A part deeper than the blanks reach is built when the shipped values name it.
                    // "#row": true builds it inside a row object of its own (code that shows or hides its parent).
                    JsonElement row;
                    Component under = c;
                    if (p.Value.TryGetProperty("#row", out row) && row.GetBoolean())
                    {
                        var r = Child(c, f.Name + "Row");
                        s_shapeless.Add(r);
                        under = r.transform;
                        var made = f.GetValue(target) as Object;
                        if (!Object.IsNull(made)) (made is GameObject g ? g.transform : ((Component)made).transform).SetParent(r.transform, false);
                    }
                    // "m_Script" names the part's class where it is a subclass of the field's type.
                    JsonElement script;
                    var pt = p.Value.TryGetProperty("m_Script", out script) ? BehaviourNamed(script.GetString()) ?? t : t;
                    if (f.GetValue(target) is Component old && !pt.IsInstanceOfType(old)) { Object.DestroyImmediate(old.gameObject, true); f.SetValue(target, null); }
                    if (Object.IsNull(f.GetValue(target) as Object)) f.SetValue(target, BlankValue(pt, f.Name, under, 0, chain));
                    if (named) ids[id.GetString()] = f.GetValue(target);
                    if (f.GetValue(target) is Component pc) Apply(pc, p.Value, depth + 1, chain, ids);
                }
                else if (IsHolder(t) && p.Value.ValueKind == JsonValueKind.Object)
                {
                    var inner = f.GetValue(target);
                    if (inner == null) { inner = Cloner.New(t); Cloner.InitSerialized(inner); f.SetValue(target, inner); }
                    Apply(inner, c, p.Value, depth + 1, chain, ids);
                }
                else f.SetValue(target, Resources.Convert(p.Value, t));
            }
        }

        // A plain serializable class whose fields may hold parts.
        static bool IsHolder(Type t)
        {
            return (t.IsClass || t.IsValueType && !t.IsPrimitive && !t.IsEnum) && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && !t.IsGenericType
                && Cloner.SerializedFields(t).Any(f => IsPart(f.FieldType) || f.FieldType.IsArray && IsPart(f.FieldType.GetElementType()));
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

        /// <summary>A component asked of a shapeless blank object: added on first request.</summary>
        internal static Component Shape(GameObject go, Type type)
        {
            var ct = Concrete(type);
            if (ct == null || !typeof(Component).IsAssignableFrom(ct) || typeof(Transform).IsAssignableFrom(ct)) return null;
            s_shapeless.Remove(go);
            var c = Scene.AddComponent(go, ct, false);
            if (c != null && ct.Assembly != typeof(Object).Assembly) Fill(c, 1, new HashSet<Type> { ct });
            s_shapeless.Add(go);
            if (!go.m_isAsset) { Scene.SetAssetFlag(go, false); Scene.AwakeTree(go); }
            return c;
        }
    }
}
