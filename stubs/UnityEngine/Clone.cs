// Stand-in for the Unity engine: Object.Instantiate. Deep-clones a GameObject hierarchy and its components:
// every instance field is copied (public and private), references into the cloned hierarchy are remapped to
// the clones, lists/arrays are copied with remapping, [Serializable] classes and structs are copied by value
// (depth-limited as in Unity), UnityEvents start empty. Plain assets (Material, AudioClip) are copied shallowly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Vector3 pos, Quaternion rot, bool placed)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CopyAsset();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root = CloneTree(src, map);
            foreach (var kv in map)
                if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
            Transform t = root.transform, st = src.transform;
            t._localPosition = placed ? pos : st.position; t._localRotation = placed ? rot : st.rotation;
            root.name = src.name + "(Clone)";
            Engine.Refresh(root);
            return original is GameObject ? root : (Object)map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, true) { tag = src.tag, layer = src.layer, activeSelfFlag = src.activeSelfFlag };
            map[src] = go;
            foreach (Component c in src.components)
            {
                if (c.destroyed) continue;
                Type type = c.GetType();
                Component n = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                    ? (Component)Activator.CreateInstance(type, true) : (Component)RuntimeHelpers.GetUninitializedObject(type);
                go.Attach(n);
                map[c] = n;
                if (!(n is Transform)) Engine.Register(n);
            }
            foreach (Transform ch in src.transform.children)
            {
                GameObject cg = CloneTree(ch.gameObject, map);
                cg.transform._parent = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        static void CopyFields(Component from, Component to, Dictionary<object, object> map)
        {
            if (from is Behaviour fb) ((Behaviour)to)._enabled = fb._enabled;
            if (from is Transform ft)
            {
                var tt = (Transform)to;
                tt._localPosition = ft._localPosition; tt._localRotation = ft._localRotation; tt._localScale = ft._localScale;
            }
            // Every non-readonly field declared below the engine base classes is copied, including
            // private and non-serialized ones. Unity copies only serialized fields and leaves the
            // rest as the constructor sets them.
            foreach (FieldInfo f in Fields(from.GetType())) f.SetValue(to, CloneValue(f.GetValue(from), map, 0));
            to.AfterClone();
        }

        // instance fields declared below the engine's base classes (those are handled above)
        static FieldInfo[] Fields(Type type)
        {
            if (fieldCache.TryGetValue(type, out FieldInfo[] fs)) return fs;
            var l = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Transform) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly) l.Add(f);
            return fieldCache[type] = l.ToArray();
        }

        static object CloneValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            Type type = v.GetType();
            if (v is Delegate) return null;
            if (type.IsPrimitive || type.IsEnum || v is string || type.Namespace == "UnityEngine") return v;
            // A fresh, empty event here, whereas Unity's clone keeps the persistent listeners set
            // in the Inspector.
            if (v is UnityEventBase) return Activator.CreateInstance(type);
            if (depth > 8) return v;
            if (v is Array a)
            {
                Array n = Array.CreateInstance(type.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CloneValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(type);
                foreach (object e in (IList)v) n.Add(CloneValue(e, map, depth + 1));
                return n;
            }
            // Dictionaries get a shallow copy of their entries here; Unity does not serialize
            // dictionaries, so its clone keeps whatever the constructor made.
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) return Activator.CreateInstance(type, v);
            if (type.IsValueType || type.IsDefined(typeof(SerializableAttribute), false) && !type.IsGenericType)
            {
                object n = type.IsValueType ? v : RuntimeHelpers.GetUninitializedObject(type);
                for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(n, CloneValue(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}
