// Part of the Unity stand-in: blank placeholders for the art, prefabs and views that are not in
// this project. A prefab or view asked for by name is a new GameObject carrying the MonoBehaviour
// whose class has that name (if one exists), with its serialized fields of Unity object types
// filled with blank objects of those types (arrays left empty). A sprite, texture, clip, font or
// material is a blank one. A blank child object has no known shape, so it takes on whatever
// component the code asks it for. Where the project ships the serialized values of a class (a
// view's or prefab's parts, as Resources/Prefabs/<class>.json), they are written over the blanks:
// a JSON object for a component or GameObject field describes that part, a JSON array for an
// array of them gives one blank part per element, a name points the field at the part another field
// holds or a blank child of that name (or, named after the field's type, the object's own component of it), a member named after
// a behaviour makes the object carry it, "+Class" adds a child part carrying that behaviour, "activeSelf": false leaves a part
// inactive; in a part's object, "parent" names the field (or blank child) that holds it and
// "children" names blank children nested under it. A part may also say "m_Name" (its object's
// name), "m_IsPrefab": true (an asset outside the tree, as a prefab a field refers to: Instantiate
// copies it) and "m_Script" (its class, a subclass of the field's type); a serializable class (or
// an array of them) is described as a part is, a struct too. A part the values describe, and a class whose
// values ship, is made whole whatever the depth it is found at. A "children" entry may also be an
// object ({"m_Script": class, values...}): a child carrying that behaviour; "components" lists the
// behaviours a part's object carries besides; an event's "m_PersistentCalls" ({"m_Target":
// "^Class", "m_MethodName"}) call the nearest behaviour of that class at or above the part.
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
        const int MaxDepth = 4;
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
                if (c != null) Fill(c, 0, new List<object> { c });
                ResolveNamed(go);
            }
            else s_shapeless.Add(go);
            return go;
        }

        // Parts the shipped values name as another's that were not built yet when named: once the
        // whole prefab is built, the part a field of that name holds anywhere in it.
        static readonly List<Tuple<object, FieldInfo, string>> s_named = new List<Tuple<object, FieldInfo, string>>();

        static void ResolveNamed(GameObject any)
        {
            var root = any.transform;
            while (root.m_parent != null) root = root.m_parent;
            foreach (var n in s_named.ToList())
            {
                var held = root.gameObject.Descendants(true).SelectMany(g => g.m_components).Where(o => o != n.Item1)
                    .SelectMany(o => Cloner.SerializedFields(o.GetType()).Where(of => of.Name == n.Item3 && n.Item2.FieldType.IsAssignableFrom(of.FieldType)).Select(of => of.GetValue(o) as Object))
                    .FirstOrDefault(v => v != null);
                if (held == null) continue;
                n.Item2.SetValue(n.Item1, held);
                s_named.Remove(n);
            }
        }

        /// <summary>Fills the empty serialized fields of a component with blank objects.</summary>
        internal static void Fill(Component c, int depth, List<object> chain)
        {
            var file = Path.Combine(Player.ResourcesPath, "Prefabs", c.GetType().Name + ".json");
            FillBlanks(c, File.Exists(file) ? Math.Min(depth, 1) : depth, chain);
            if (File.Exists(file))
                using (var doc = JsonDocument.Parse(File.ReadAllText(file))) Apply(c, doc.RootElement, depth, chain);
        }

        static void FillBlanks(Component c, int depth, List<object> chain)
        {
            foreach (var f in Cloner.SerializedFields(c.GetType()))
            {
                var v = f.GetValue(c);
                if (v != null && !(v is Object o && Object.IsNull(o))) continue;
                var value = BlankValue(f.FieldType, f.Name, c, depth, chain);
                if (value != null) f.SetValue(c, value);
            }
        }

        // Writes shipped values over a component's blank fields.
        static void Apply(Component c, JsonElement json, int depth, List<object> chain) { Apply(c, c, json, depth, chain); }

        // Writes shipped values over the blank fields of a component or of a serializable class
        // that one holds (c: the component, whose object holds the blank parts).
        static void Apply(object target, Component c, JsonElement json, int depth, List<object> chain)
        {
            var fields = Cloner.SerializedFields(target.GetType()).ToDictionary(f => f.Name);
            foreach (var p in json.EnumerateObject())
            {
                if (target == c && p.Name.StartsWith("+")) { AddPart(c, p.Name.Substring(1), p.Value, depth, chain); continue; }
                if (target == c && p.Name == "activeSelf") { c.gameObject.SetActive(p.Value.GetBoolean()); continue; }
                if (target == c && p.Name == "m_Name") { c.gameObject.name = p.Value.GetString(); continue; }
                if (target == c && p.Name == "m_IsPrefab") { if (p.Value.GetBoolean()) Detach(c.gameObject); continue; }
                FieldInfo f;
                // "children": names of blank children the prefab nests under this part.
                if (target == c && p.Name == "children" && !fields.ContainsKey(p.Name) && p.Value.ValueKind == JsonValueKind.Array)
                {
                    int k = 0;
                    foreach (var n in p.Value.EnumerateArray())
                        if (n.ValueKind == JsonValueKind.Object) ChildPart(c, n, "child" + k++);
                        else s_shapeless.Add(Child(c, n.GetString()));
                }
                if (target == c && p.Name == "components" && !fields.ContainsKey(p.Name) && p.Value.ValueKind == JsonValueKind.Array)
                    foreach (var n in p.Value.EnumerateArray())
                    {
                        var type = BehaviourNamed(n.GetString());
                        if (type == null || c.gameObject.GetComponents(type).Length > 0) continue;
                        var comp = c.gameObject.AddComponent(type);
                        if (comp != null) Fill(comp, depth, new List<object> { comp });
                    }
                if (!fields.TryGetValue(p.Name, out f))
                {
                    // A member naming a behaviour: the object also carries it (e.g. the engine a view's prefab holds).
                    var bt = target == c && p.Value.ValueKind == JsonValueKind.Object ? BehaviourNamed(p.Name) : null;
                    if (bt != null && c.gameObject.GetComponents(bt).Length == 0 && c.gameObject.AddComponent(bt) is Component added)
                    {
                        Fill(added, depth, new List<object> { added });
                        Apply(added, p.Value, depth, chain);
                    }
                    continue;
                }
                var t = f.FieldType;
                var elem = t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
                // Parts, or plain serializable classes holding parts (one blank element each).
                if (elem != null && (IsPart(elem) || IsPlain(elem)) && p.Value.ValueKind == JsonValueKind.Array)
                {
                    var parts = new List<object>();
                    int i = 0;
                    foreach (var e in p.Value.EnumerateArray())
                    {
                        var part = elem.IsValueType ? Struct(elem, c, chain) : BlankValue(elem, f.Name + i++, c, Math.Min(depth, 1), chain);
                        if (e.ValueKind == JsonValueKind.Object) { part = Describe(part, c, e, depth, chain); Reparent(target, c, fields, part, e); }
                        parts.Add(part);
                    }
                    var list = (IList)(t.IsArray ? Array.CreateInstance(elem, parts.Count) : Activator.CreateInstance(t));
                    for (i = 0; i < parts.Count; i++) { if (t.IsArray) list[i] = parts[i]; else list.Add(parts[i]); }
                    f.SetValue(target, list);
                }
                else if (typeof(Events.UnityEventBase).IsAssignableFrom(t) && p.Value.ValueKind == JsonValueKind.Object)
                {
                    var ev = (Events.UnityEventBase)(f.GetValue(target) ?? Cloner.New(t));
                    JsonElement calls;
                    if (p.Value.TryGetProperty("m_PersistentCalls", out calls))
                        foreach (var call in calls.EnumerateArray())
                            ev.AddPersistentCall(Above(c, call.GetProperty("m_Target").GetString().TrimStart('^')), call.GetProperty("m_MethodName").GetString());
                    f.SetValue(target, ev);
                }
                else if ((IsPart(t) || IsPlain(t)) && p.Value.ValueKind == JsonValueKind.Object)
                {
                    var cur = f.GetValue(target);
                    JsonElement script;
                    var st = p.Value.TryGetProperty("m_Script", out script) ? BehaviourNamed(script.GetString()) : null;
                    // A component part names in m_Script its class, a subclass of the field's type.
                    if (st != null && typeof(Component).IsAssignableFrom(t) && t.IsAssignableFrom(st) && !(cur != null && cur.GetType() == st))
                    {
                        if (cur is Component old) Detach(old.gameObject);
                        cur = null;
                        t = st;
                    }
                    if (cur == null || (cur is Object co && Object.IsNull(co))) cur = t.IsValueType ? Struct(t, c, chain) : BlankValue(t, f.Name, c, Math.Min(depth, 1), chain);
                    f.SetValue(target, cur = Describe(cur, c, p.Value, depth, chain));
                    Reparent(target, c, fields, cur, p.Value);
                }
                else if (IsPart(t) && p.Value.ValueKind == JsonValueKind.String)
                {
                    var held = Held(c, p.Value.GetString(), t)
                        ?? (p.Value.GetString() == t.Name ? c.gameObject.m_components.FirstOrDefault(o => o != target && t.IsInstanceOfType(o)) : null);
                    if (held == null) { s_named.Add(Tuple.Create(target, f, p.Value.GetString())); continue; }
                    // The blank part the field had is dropped from the tree.
                    var was = f.GetValue(target) is Component wc ? wc.gameObject : f.GetValue(target) as GameObject;
                    if (was != null && was.transform.m_parent == c.transform) Detach(was);
                    f.SetValue(target, held);
                }
                else f.SetValue(target, Resources.Convert(p.Value, t));
            }
        }

        // The nearest behaviour of this class at or above a part.
        static Component Above(Component c, string className)
        {
            for (var t = c.transform; t != null; t = t.parent)
            {
                var found = t.gameObject.GetComponent(className);
                if (found != null) return found;
            }
            return null;
        }

        // A child carrying the behaviour its m_Script names, with the values given.
        static void ChildPart(Component owner, JsonElement e, string name)
        {
            JsonElement script;
            var type = e.TryGetProperty("m_Script", out script) ? BehaviourNamed(script.GetString()) : null;
            var g = Child(owner, name);
            if (type == null) { s_shapeless.Add(g); return; }
            var comp = g.AddComponent(type);
            if (comp == null) return;
            Fill(comp, 0, new List<object> { comp });
            Apply(comp, e, 0, new List<object> { comp });
        }

        // Writes the values that describe a part (a component, a GameObject or a serializable
        // class); a described part is made whole. A GameObject part names in m_Script the
        // behaviour its prefab carries (the field still holds the GameObject).
        static object Describe(object part, Component c, JsonElement json, int depth, List<object> chain)
        {
            if (part == null) return null;
            if (!(part is Object)) { Apply(part, c, json, depth + 1, chain); return part; }
            JsonElement script;
            var carried = part is GameObject g && json.TryGetProperty("m_Script", out script) ? Shape(g, BehaviourNamed(script.GetString()) ?? typeof(Transform)) : null;
            var pc = (carried ?? part) as Component ?? (part as GameObject)?.transform;
            if (pc == null) return part;
            if (pc.GetType().Assembly != typeof(Object).Assembly && !chain.Contains(pc))
            {
                chain.Add(pc);
                FillBlanks(pc, 1, chain);
                chain.Remove(pc);
            }
            Apply(pc, json, depth + 1, chain);
            return part;
        }

        static void Detach(GameObject go)
        {
            if (go.transform.m_parent != null) go.transform.m_parent.m_children.Remove(go.transform);
            go.transform.m_parent = null;
        }

        // A serializable class of the project's (not a Unity object, string, value or array).
        static bool IsPlain(Type t) { return (t.IsClass || t.IsValueType && !t.IsPrimitive && !t.IsEnum) && t != typeof(string) && !typeof(Object).IsAssignableFrom(t) && !t.IsArray && Cloner.IsSerializable(t, 1); }

        // A serializable struct of the project's with its parts (BlankValue makes no value types).
        static object Struct(Type t, Component owner, List<object> chain)
        {
            var inner = Cloner.New(t);
            foreach (var f in Cloner.SerializedFields(t))
                if (f.GetValue(inner) == null) f.SetValue(inner, BlankValue(f.FieldType, f.Name, owner, 1, chain));
            return inner;
        }

        // "+Class" (or "+Namespace.Class"): a part of the prefab that no field holds (e.g. an engine
        // the code finds by its type): a child object carrying that behaviour, filled as a field's part is.
        static void AddPart(Component owner, string name, JsonElement json, int depth, List<object> chain)
        {
            var type = name.Contains('.') ? AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).FirstOrDefault(x => x != null) : BehaviourNamed(name);
            if (type == null || chain.OfType<Component>().Any(a => a.GetType() == type)) return;
            var g = Child(owner, type.Name);
            s_shapeless.Add(g);
            var added = Scene.AddComponent(g, type, false);
            chain.Add(added);
            foreach (var part in g.m_components.ToArray())
                if (part.GetType().Assembly != typeof(Object).Assembly) Fill(part, depth + 1, chain);
            chain.Remove(added);
            if (json.ValueKind == JsonValueKind.Object) Apply(g.GetComponent(type), json, depth + 1, chain);
        }

        // A field given as a name: the part that a field of that name holds, on this object or the
        // nearest one above it (two fields of a prefab pointing at one part).
        static Object Held(Component c, string name, Type t)
        {
            for (var tr = c.transform; tr != null; tr = tr.m_parent)
            {
                foreach (var other in tr.gameObject.m_components)
                {
                    var f = Cloner.SerializedFields(other.GetType()).FirstOrDefault(x => x.Name == name);
                    var v = Fit(f == null ? null : f.GetValue(other) as Object, t);
                    if (v != null) return v;
                }
                // Or a child of that name (a part no field holds, e.g. one added with "+Class").
                foreach (var ch in tr.m_children)
                {
                    var v = ch.gameObject.name == name ? Fit(ch.gameObject, t) : null;
                    if (v != null) return v;
                }
            }
            return null;
        }

        // The part as the field's type: a GameObject field takes a component's object, a component
        // field the component of its type on that object.
        static Object Fit(Object v, Type t)
        {
            if (v == null || t.IsInstanceOfType(v)) return v;
            var go = v is Component vc ? vc.gameObject : v as GameObject;
            if (go == null) return null;
            return t == typeof(GameObject) ? (Object)go : go.m_components.FirstOrDefault(x => t.IsInstanceOfType(x));
        }

        // "parent": the field (of the same object) whose part holds this part in the prefab (its
        // nesting), or else the name of a blank child of the owner that holds it.
        static void Reparent(object target, Component owner, Dictionary<string, FieldInfo> fields, object part, JsonElement json)
        {
            JsonElement name;
            FieldInfo f;
            if (!json.TryGetProperty("parent", out name)) return;
            object holder = null;
            if (fields.TryGetValue(name.GetString(), out f)) holder = f.GetValue(target);
            else
            {
                holder = owner.transform.m_children.Select(ch => ch.gameObject).FirstOrDefault(g => g.name == name.GetString());
                if (holder == null) { var g = Child(owner, name.GetString()); s_shapeless.Add(g); holder = g; }
            }
            var to = holder is Component hc ? hc.transform : holder is GameObject hg ? hg.transform : null;
            var t = part is Component pc ? pc.transform : part is GameObject pg ? pg.transform : null;
            if (to == null || t == null || t.m_parent == to) return;
            if (t.m_parent != null) t.m_parent.m_children.Remove(t);
            t.m_parent = to;
            to.m_children.Add(t);
        }

        static bool IsPart(Type t) { return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t); }

        static object BlankValue(Type t, string name, Component owner, int depth, List<object> chain)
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
                // A part of the type of an object above it on the path is that object (as a
                // prefab's part pointing back at its owner).
                if (ct == null) return null;
                var ancestor = chain.OfType<Component>().LastOrDefault(a => ct.IsInstanceOfType(a));
                if (ancestor != null) return ancestor;
                if (depth >= MaxDepth) return null;
                var g = Child(owner, name);
                s_shapeless.Add(g);
                if (ct == typeof(Transform)) return g.transform;
                var comp = g.AddComponent(ct);
                if (comp == null) return null;
                if (ct.Assembly != typeof(Object).Assembly)
                {
                    chain.Add(comp);
                    Fill(comp, depth + 1, chain);
                    chain.Remove(comp);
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
            if (c != null && ct.Assembly != typeof(Object).Assembly) { Fill(c, 1, new List<object> { c }); ResolveNamed(go); }
            s_shapeless.Add(go);
            if (!go.m_isAsset) { Scene.SetAssetFlag(go, false); Scene.AwakeTree(go); }
            return c;
        }
    }
}
