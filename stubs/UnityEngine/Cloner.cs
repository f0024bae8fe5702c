// Stand-in for UnityEngine (Unity's engine API): the deep copy behind Object.Instantiate (serialized fields, references remapped).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class Cloner
    {
        static readonly Assembly engine = typeof(Object).Assembly;
        const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        // Fresh GameObjects and fresh component instances (constructors and field initialisers run), same tree.
        public static GameObject CloneHierarchy(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name, false);
            go.tag = src.tag;
            go.layer = src.layer;
            go.activeSelfField = src.activeSelf;
            map[src] = go;
            foreach (Component c in src.components)
            {
                var cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.gameObjectField = go;
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CloneHierarchy(child.gameObject, map);
                cg.transform.parentField = go.transform;
                go.transform.children.Add(cg.transform);
            }
            return go;
        }

        // Unity's rule for scripts: public or [SerializeField] instance fields, not [NonSerialized], not readonly,
        // of a serializable type. The engine's own stand-in classes keep all their instance fields.
        public static void CopyFields(object src, object dst, Dictionary<object, object> map)
        {
            for (Type t = src.GetType(); t != null && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == engine;
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false)) continue;
                    if (!engineType && (!(f.IsPublic || f.IsDefined(typeof(SerializeField), false)) || !Serializable(f.FieldType))) continue;
                    if (engineType && typeof(Delegate).IsAssignableFrom(f.FieldType) && t.IsSubclassOf(typeof(Object))) continue;
                    f.SetValue(dst, Copy(f.GetValue(src), map, engineType));
                }
            }
        }

        // Like Unity's serializer for the objects a scene holds: a script's serialized strings, arrays, lists and
        // [Serializable] classes left null start empty (Unity never hands a script a null one).
        public static void InitDefaults(object obj, int depth = 0)
        {
            // This loop stops after seven levels of nesting, while Unity's serializer goes on to
            // ten levels before it stops.
            for (Type t = obj.GetType(); depth < 7 && t != null && t.Assembly != engine; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    Type ft = f.FieldType;
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false))
                        || ft.IsValueType || typeof(Object).IsAssignableFrom(ft) || !Serializable(ft) || f.GetValue(obj) != null) continue;
                    object value = ft == typeof(string) ? "" : ft.IsArray ? Array.CreateInstance(ft.GetElementType(), 0) : New(ft);
                    f.SetValue(obj, value);
                    if (!ft.IsArray && !ft.IsGenericType && ft != typeof(string)) InitDefaults(value, depth + 1);
                }
            }
        }

        static object New(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null
            ? RuntimeHelpers.GetUninitializedObject(t)
            : Activator.CreateInstance(t, true);

        static bool Serializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t == typeof(decimal)) return true;
            if (typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsAbstract || t == typeof(object)) return false;
            if (t.IsArray) return t.GetArrayRank() == 1 && Serializable(t.GetElementType());
            // Element types are checked recursively here, so nested containers such as
            // List<List<int>> or int[][] count as serializable, while Unity's serializer skips
            // them.
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            if (t.IsGenericType) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || (t.IsValueType && t.Assembly == engine);
        }

        static object Copy(object value, Dictionary<object, object> map, bool engineType)
        {
            if (value == null) return null;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is Object o) return map.TryGetValue(o, out object mapped) ? mapped : o;
            if (value is Delegate d) return RemapDelegate(d, map);
            if (t.IsValueType && t.Assembly == engine) return value;
            // In this stub, a plain serialized object that several fields share stays shared in
            // the copy. Unity's serializer stores such objects inline, so the clone gets a
            // separate copy for each field that held the same object.
            if (!t.IsValueType && map.TryGetValue(value, out object seen)) return seen;
            if (value is Array a)
            {
                Array na = Array.CreateInstance(t.GetElementType(), a.Length);
                map[value] = na;
                for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), map, engineType), i);
                return na;
            }
            if (value is IList list && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                map[value] = nl;
                foreach (object e in list)
                {
                    object c = Copy(e, map, engineType);
                    if (!(e is Delegate) || c != null) nl.Add(c);
                }
                return nl;
            }
            if (value is IDictionary dict)
            {
                var nd = (IDictionary)Activator.CreateInstance(t);
                map[value] = nd;
                foreach (DictionaryEntry e in dict) nd[Copy(e.Key, map, engineType)] = Copy(e.Value, map, engineType);
                return nd;
            }
            object copy = t.IsValueType ? RuntimeHelpers.GetUninitializedObject(t) : New(t);
            if (!t.IsValueType) map[value] = copy;
            CopyFields(value, copy, map);
            return copy;
        }

        // Like Unity's persistent listeners: a call on an Object inside the copied hierarchy calls the copy;
        // calls on other Objects and static methods are kept; closures (runtime listeners) are not copied.
        static Delegate RemapDelegate(Delegate d, Dictionary<object, object> map)
        {
            Delegate result = null;
            foreach (Delegate part in d.GetInvocationList())
            {
                Delegate kept = part.Target == null ? part
                    : part.Target is Object o ? (map.TryGetValue(o, out object c) ? Delegate.CreateDelegate(d.GetType(), c, part.Method) : part)
                    : null;
                result = Delegate.Combine(result, kept);
            }
            return result;
        }
    }
}
