// Part of the Unity stand-in: Instantiate. It copies an object tree with its components'
// serialized fields (public or [SerializeField], as Unity's serializer sees them); references to
// objects inside the copied tree point at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        internal static Object Clone(Object original, Transform parent, bool worldPositionStays, Tuple<Vector3, Quaternion> pose)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcRoot = original as GameObject ?? (original as Component)?.gameObject;
            if (srcRoot == null)
            {
                var copy = (Object)New(original.GetType());
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
                CopyFields(original, copy, map, 0);
                copy.name = original.name + "(Clone)";
                return copy;
            }

            var objects = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var newRoot = CopyTree(srcRoot, null, objects);
            foreach (var pair in objects.ToList())
                if (pair.Key is Component sc) CopyFields(sc, pair.Value, objects, 0);
            newRoot.name = srcRoot.name + "(Clone)";
            Blank.CopyFlag(srcRoot, newRoot);

            var t = newRoot.transform;
            if (parent != null)
            {
                t.m_parent = parent;
                parent.m_children.Add(t);
                if (worldPositionStays) { t.position = srcRoot.transform.position; t.rotation = srcRoot.transform.rotation; }
            }
            if (pose != null) { t.position = pose.Item1; t.rotation = pose.Item2; }
            if (parent == null || !parent.gameObject.m_isAsset)
            {
                Scene.SetAssetFlag(newRoot, false);
                if (parent == null) Scene.AddRoot(newRoot);
                if (newRoot.activeInHierarchy) Scene.ActivationChanged(newRoot, true);
            }
            return original is GameObject ? (Object)newRoot : (Object)objects[original];
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true);
            map[src] = go;
            go.layer = src.layer; go.tag = src.tag;
            if (!src.activeSelf) go.SetActive(false);
            if (src.transform is RectTransform) go.AddComponent<RectTransform>();
            map[src.transform] = go.transform;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var nc = (Component)Activator.CreateInstance(c.GetType(), true);
                nc.m_gameObject = go;
                nc.m_isAsset = true;
                go.m_components.Add(nc);
                map[c] = nc;
            }
            if (parent != null) { go.transform.m_parent = parent; parent.m_children.Add(go.transform); }
            foreach (var ch in src.transform.m_children.ToList())
                if (!ch.m_destroyed) CopyTree(ch.gameObject, go.transform, map);
            Blank.CopyFlag(src, go);
            return go;
        }

        internal static object New(Type type)
        {
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            var ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(type);
        }

        // The fields Unity's serializer would write: instance fields that are public or marked
        // [SerializeField], not readonly, not [NonSerialized], of a serializable type.
        internal static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (var t = type; t != null && t != typeof(object) && t != typeof(Object) && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (IsSerializable(f.FieldType, 0)) yield return f;
                }
        }

        internal static bool IsSerializable(Type t, int depth)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (depth == 0 && t.IsArray) return t.GetArrayRank() == 1 && IsSerializable(t.GetElementType(), 1);
            if (depth == 0 && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0], 1);
            if (t.IsArray || t.IsInterface || t.IsAbstract || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Assembly == typeof(Object).Assembly && t.IsValueType) return true;
            return t.IsSerializable && !t.IsGenericTypeDefinition && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.");
        }

        /// <summary>Unity's serializer never leaves a serialized string, array, list or serializable
        /// class null: a new component or asset starts with them empty.</summary>
        internal static void InitSerialized(object o, int depth = 0)
        {
            if (depth > 7) return;
            foreach (var f in SerializedFields(o.GetType()))
            {
                if (f.GetValue(o) != null) continue;
                var t = f.FieldType;
                if (t == typeof(string)) f.SetValue(o, string.Empty);
                else if (t.IsArray) f.SetValue(o, Array.CreateInstance(t.GetElementType(), 0));
                else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(t));
                else if (!t.IsValueType && !typeof(Object).IsAssignableFrom(t))
                {
                    var inner = New(t);
                    InitSerialized(inner, depth + 1);
                    f.SetValue(o, inner);
                }
            }
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
                f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out var m) ? m : o;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string) return v;
            if (v is Array a)
            {
                var na = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (v is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (var e in list) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType && t.Assembly == typeof(Object).Assembly) return v;
            // Past this depth the nested object is returned as it is, so the clone and the
            // original share one instance; Unity's serializer gives the clone its own instance or
            // none.
            if (depth > 7 || !IsSerializable(t, 1)) return v;
            var copy = New(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }
    }
}
