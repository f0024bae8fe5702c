// Stand-in for UnityEngine (Unity's engine API): Object (name, null semantics, Instantiate, Destroy, Find).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public partial class Object
    {
        static int nextId;
        [NonSerialized] internal bool destroyed;
        [NonSerialized] readonly int instanceId = ++nextId;
        string objectName = "";

        public virtual string name { get => objectName; set => objectName = value; }
        public override string ToString() => name + " (" + GetType().FullName + ")";

        // A destroyed Object compares equal to null and is false, as in Unity.
        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static implicit operator bool(Object o) => !IsNull(o);
        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            return an || bn ? an && bn : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other)
        {
            if (other == null) return IsNull(this);
            return other is Object o && this == o;
        }
        public override int GetHashCode() => instanceId;

        // ---- Instantiate ----
        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
            => (T)Clone(original, parent, worldPositionStays);

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original is GameObject g ? g : original is Component c ? c.gameObject : null;
            if (source == null)
            {
                // A ScriptableObject or another asset: a fresh copy of its serialized fields.
                Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
                var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance) { [original] = copy };
                Cloner.CopyFields(original, copy, map);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var objectMap = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = Cloner.CloneHierarchy(source, objectMap);
            clone.name = source.name + "(Clone)";
            foreach (var pair in objectMap.ToList())
                if (pair.Key is Component)
                    Cloner.CopyFields(pair.Key, pair.Value, objectMap);
            Transform t = clone.transform, st = source.transform;
            t.localPosition = st.position;
            t.localRotation = st.rotation;
            t.localScale = st.lossyScale;
            if (parent != null) t.SetParentNoNotify(parent, worldPositionStays);
            if (parent != null && !worldPositionStays)
            {
                t.localPosition = st.localPosition;
                t.localRotation = st.localRotation;
                t.localScale = st.localScale;
            }
            if (parent != null) parent.ChildrenChanged();
            if (clone.activeInHierarchy) Host.Activate(clone);
            return (Object)objectMap[original];
        }

        // ---- Destroy ----
        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            Host.ScheduleDestroy(obj, Time.time + t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        /// <summary>
        /// The allowDestroyingAssets argument is ignored here, so any Object is destroyed; Unity
        /// refuses to destroy an asset unless this argument is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            Host.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.gameObject : target as GameObject;
            if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
        }

        // ---- Find ----
        public static Object[] FindObjectsOfType(Type type)
        {
            var found = Host.FindObjects(type, false);
            Array result = Array.CreateInstance(type, found.Count);
            for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
            return (Object[])result;
        }
        public static T[] FindObjectsOfType<T>() where T : Object => Host.FindObjects(typeof(T), false).Cast<T>().ToArray();
    }

}
