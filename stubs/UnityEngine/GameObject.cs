// Stand-in for UnityEngine (Unity's engine API): GameObject (components, activation, tags, Find, messages).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public sealed partial class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> components = new List<Component>();
        [NonSerialized] internal bool activeSelfField = true;
        [NonSerialized] internal bool dontDestroyOnLoad;

        /// <summary>
        /// Any string is accepted as a tag here, while Unity raises an error for a tag that is not
        /// defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is accepted here, while Unity allows only layers 0 to 31 and logs an error
        /// otherwise.
        /// </summary>
        public int layer { get; set; }

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool withTransform)
        {
            this.name = name;
            if (withTransform) components.Add(new Transform { gameObjectField = this });
            Host.Register(this);
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)components[0];
        public bool activeSelf => activeSelfField;
        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parentField)
                    if (!t.gameObject.activeSelfField) return false;
                return !destroyed;
            }
        }

        public void SetActive(bool value)
        {
            if (activeSelfField == value) return;
            bool before = activeInHierarchy;
            activeSelfField = value;
            if (before != activeInHierarchy)
            {
                if (value) Host.Activate(this);
                else Host.Deactivate(this);
            }
        }

        // ---- components ----
        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (type == typeof(RectTransform) && !(transform is RectTransform)) ReplaceTransform(new RectTransform());
                return transform;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (req.m_Type0 != null && GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, true);
            Cloner.InitDefaults(c);
            c.gameObjectField = this;
            components.Add(c);
            if (activeInHierarchy) Host.AwakeAndEnable(c);
            return c;
        }

        void ReplaceTransform(Transform nt)
        {
            Transform old = transform;
            nt.gameObjectField = this;
            nt.localPosition = old.localPosition;
            nt.localRotation = old.localRotation;
            nt.localScale = old.localScale;
            nt.parentField = old.parentField;
            if (old.parentField != null) old.parentField.children[old.parentField.children.IndexOf(old)] = nt;
            nt.children.AddRange(old.children);
            foreach (Transform c in nt.children) c.parentField = nt;
            components[0] = nt;
            old.destroyed = true;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type type)
        {
            foreach (Component c in components)
                if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            return null;
        }
        public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
        public Component[] GetComponents(Type type) => components.Where(c => type.IsInstanceOfType(c) && !c.destroyed).ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return null;
            Component c = GetComponent(type);
            if (c != null) return c;
            foreach (Transform child in transform.children)
            {
                c = child.gameObject.GetComponentInChildren(type, includeInactive);
                if (c != null) return c;
            }
            return null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
        {
            var list = new List<Component>();
            CollectInChildren(type, includeInactive, list);
            return list.ToArray();
        }
        void CollectInChildren(Type type, bool includeInactive, List<Component> list)
        {
            if (!includeInactive && !activeInHierarchy) return;
            list.AddRange(GetComponents(type));
            foreach (Transform child in transform.children) child.gameObject.CollectInChildren(type, includeInactive, list);
        }
        public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
        public Component GetComponentInParent(Type type)
        {
            for (Transform t = transform; t != null; t = t.parentField)
            {
                Component c = t.gameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        // ---- messages ----
        public void BroadcastMessage(string methodName) => BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool any = false;
            foreach (GameObject go in Host.Subtree(this, false)) any |= go.Deliver(methodName, parameter);
            if (!any && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }
        bool Deliver(string methodName, object value)
        {
            if (!activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in components.ToArray())
                if (c is MonoBehaviour mb && !mb.destroyed && Host.FindMessage(c.GetType(), methodName) != null)
                {
                    any = true;
                    Host.Send(mb, methodName, value);
                }
            return any;
        }

        // ---- finding ----
        public static GameObject Find(string name)
        {
            foreach (GameObject go in Host.AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (go.name == name) return go;
                if (name.Contains('/') && go.transform.parentField == null)
                {
                    Transform t = go.transform.Find(name.TrimStart('/'), true);
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
            }
            return null;
        }
        /// <summary>
        /// A tag that is not defined gives an empty array in this stub, unlike Unity, which throws.
        /// </summary>
        public static GameObject[] FindGameObjectsWithTag(string tag)
            => Host.AllObjects().Where(go => go.tag == tag && go.activeInHierarchy).ToArray();
    }

    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
}
