// Plain stand-in for the Unity engine: what its serializer does for scripts (default field values, Instantiate's copy).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's script serialization with reflection. Fields picks and caches the fields
    /// kept for each type, and FillDefaults gives null ones the serializer's defaults. Clone copies
    /// a single Object, or a whole GameObject tree: CloneTree first creates every clone and records
    /// it in map, so that CopyFields can point references inside the copy at the clones.
    /// Serialization callbacks run on the originals before the copy and on the clones after it.
    /// </summary>
    internal static class Serialization
    {
        const BindingFlags Declared = BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
        static readonly Assembly engine = typeof(Object).Assembly;
        static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

        static bool IsEngineField(FieldInfo f) { return f.DeclaringType.Assembly == engine; }

        static bool CanSerialize(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t.IsPointer) return false;
            // Arrays and Lists whose element type is itself an array or List pass this check here.
            // Unity skips such nested containers instead.
            if (t.IsArray) return t.GetArrayRank() == 1 && CanSerialize(t.GetElementType());
            if (t.IsGenericType) return t.GetGenericTypeDefinition() == typeof(List<>) && CanSerialize(t.GetGenericArguments()[0]);
            return t.IsSerializable || (t.Assembly == engine && !typeof(YieldInstruction).IsAssignableFrom(t));
        }

        // The fields Unity's serializer keeps: every field of the engine's own types but the runtime bookkeeping,
        // and the public or [SerializeField] fields of scripts whose type it can serialize.
        static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] fields;
            if (fieldCache.TryGetValue(type, out fields)) return fields;
            var list = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(Declared))
                {
                    if (f.IsNotSerialized || f.IsLiteral) continue;
                    if (IsEngineField(f) || (!f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && CanSerialize(f.FieldType)))
                        list.Add(f);
                }
            return fieldCache[type] = list.ToArray();
        }

        // Serialized fields left null get what Unity's serializer gives them: "", empty lists and arrays, new [Serializable] objects.
        internal static void FillDefaults(object obj, int depth)
        {
            if (depth > 6) return;
            foreach (var f in Fields(obj.GetType()))
            {
                if (IsEngineField(f)) continue;
                var t = f.FieldType;
                var value = f.GetValue(obj);
                if (value == null)
                {
                    if (t == typeof(string)) value = "";
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (typeof(Object).IsAssignableFrom(t)) continue;
                    else if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                        value = Activator.CreateInstance(t, true);
                    else continue;
                    f.SetValue(obj, value);
                }
                if (!t.IsValueType && t != typeof(string) && !t.IsArray && !(value is IList) && !(value is Object)) FillDefaults(value, depth + 1);
            }
        }

        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
            object mapped;
            if (v is Object) return map.TryGetValue(v, out mapped) ? mapped : v;
            if (map.TryGetValue(v, out mapped)) return mapped;
            var type = v.GetType();
            if (v is Delegate)
            {
                var parts = ((Delegate)v).GetInvocationList().Select(d =>
                    d.Target != null && map.TryGetValue(d.Target, out mapped) ? Delegate.CreateDelegate(type, mapped, d.Method) : d);
                return Delegate.Combine(parts.ToArray());
            }
            if (type.IsArray)
            {
                var src = (Array)v;
                var arr = Array.CreateInstance(type.GetElementType(), src.Length);
                map[v] = arr;
                for (int i = 0; i < src.Length; i++) arr.SetValue(CopyValue(src.GetValue(i), map), i);
                return arr;
            }
            if (v is IList && type.IsGenericType)
            {
                var list = (IList)Activator.CreateInstance(type);
                map[v] = list;
                foreach (var item in (IList)v) list.Add(CopyValue(item, map));
                return list;
            }
            if (v is IDictionary && type.IsGenericType)
            {
                var dict = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in (IDictionary)v) dict[e.Key] = CopyValue(e.Value, map);
                return dict;
            }
            if (type.IsValueType && type.Assembly == engine) return v;
            if (!type.IsSerializable && type.Assembly != engine) return v;
            var copy = type.IsValueType ? v : System.Runtime.Serialization.FormatterServices.GetUninitializedObject(type);
            if (!type.IsValueType) map[v] = copy;
            CopyFields(v, copy, map);
            return copy;
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            foreach (var f in Fields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), map));
        }

        static void Callbacks(IEnumerable<object> objs, bool before)
        {
            foreach (var r in objs.OfType<ISerializationCallbackReceiver>())
            {
                try { if (before) r.OnBeforeSerialize(); else r.OnAfterDeserialize(); }
                catch (Exception e) { Loop.Report(e); }
            }
        }

        internal static Object Clone(Object original, Transform parent, bool place, Vector3 position, Quaternion rotation)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            var go = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
            var map = new Dictionary<object, object>();
            if (go == null)
            {
                Callbacks(new object[] { original }, true);
                var copy = (Object)Activator.CreateInstance(original.GetType(), true);
                map[original] = copy;
                CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                Callbacks(new object[] { copy }, false);
                if (copy is ScriptableObject) Loop.Send(copy, "OnEnable");
                return copy;
            }

            var pairs = new List<KeyValuePair<Component, Component>>();
            var root = CloneTree(go.transform, map, pairs);
            Callbacks(pairs.Select(p => (object)p.Key), true);
            foreach (var p in pairs) CopyFields(p.Key, p.Value, map);
            foreach (var p in pairs) if (p.Key is Transform) ((Transform)p.Value).go.layer = p.Key.go.layer;
            root.go.name = go.name + "(Clone)";
            root.localPos = go.transform.localPos;
            root.localRot = go.transform.localRot;
            if (parent != null) root.SetParent(parent, false);
            if (place) { root.position = position; root.rotation = rotation; }
            Callbacks(pairs.Select(p => (object)p.Value), false);
            foreach (var p in pairs) p.Value.OnCreatedInternal();
            if (root.go.activeInHierarchy) Loop.Activate(root.go);
            return (Object)map[original];
        }

        static Transform CloneTree(Transform t, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            var go = t.go;
            var clone = new GameObject(go.name, false);
            clone.tag = go.tag;
            clone.active = go.activeSelf;
            map[go] = clone;
            foreach (var c in go.components)
            {
                if (c.destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.Attach(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            var ct = clone.transform;
            foreach (var child in t.children)
            {
                var cc = CloneTree(child, map, pairs);
                cc.parentT = ct;
                ct.children.Add(cc);
            }
            return ct;
        }
    }
}
