// Stand-in for UnityEngine (Unity's engine API): Component, Behaviour, MonoBehaviour (enabled, coroutines).
using System;
using System.Collections;

namespace UnityEngine
{
    public partial class Component : Object
    {
        [NonSerialized] internal GameObject gameObjectField;
        [NonSerialized] internal bool awoken, started, enableCalled;

        public GameObject gameObject => gameObjectField;
        public Transform transform => gameObjectField.transform;
        public override string name { get => gameObjectField.name; set => gameObjectField.name = value; }
        public string tag { get => gameObjectField.tag; set => gameObjectField.tag = value; }
        public bool CompareTag(string t) => gameObjectField.tag == t;

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();
        public Component GetComponent(Type type) => gameObjectField.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObjectField.TryGetComponent(out component);
        public T[] GetComponents<T>() => gameObjectField.GetComponents<T>();
        public Component[] GetComponents(Type type) => gameObjectField.GetComponents(type);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObjectField.GetComponentInChildren<T>(includeInactive);
        public Component GetComponentInChildren(Type type, bool includeInactive = false) => gameObjectField.GetComponentInChildren(type, includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObjectField.GetComponentsInChildren<T>(includeInactive);
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) => gameObjectField.GetComponentsInChildren(type, includeInactive);
        public T GetComponentInParent<T>() => gameObjectField.GetComponentInParent<T>();
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => gameObjectField.GetComponentsInParent<T>(includeInactive);

        public void SendMessage(string methodName) => gameObjectField.SendMessage(methodName);
        public void SendMessage(string methodName, object value) => gameObjectField.SendMessage(methodName, value);
        public void SendMessage(string methodName, object value, SendMessageOptions options) => gameObjectField.SendMessage(methodName, value, options);
        public void BroadcastMessage(string methodName) => gameObjectField.BroadcastMessage(methodName);
        public void BroadcastMessage(string methodName, object parameter) => gameObjectField.BroadcastMessage(methodName, parameter);
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) => gameObjectField.BroadcastMessage(methodName, parameter, options);
    }

    public partial class Behaviour : Component
    {
        bool enabledField = true;

        public bool enabled
        {
            get => enabledField;
            set
            {
                if (enabledField == value) return;
                enabledField = value;
                if (value && awoken && gameObjectField.activeInHierarchy) Host.Enable(this);
                else if (!value && enableCalled) Host.Disable(this);
            }
        }
        public bool isActiveAndEnabled => enabledField && enableCalled && gameObjectField.activeInHierarchy;
    }

    public partial class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; } = true;

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Host.FindMessage(GetType(), methodName);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var routine = (IEnumerator)m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { value });
            return Host.StartCoroutine(this, routine, methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, c => c.routine == routine);
        public void StopCoroutine(Coroutine routine) => Host.StopCoroutines(this, c => c == routine);
        public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.methodName == methodName);
        public void StopAllCoroutines() => Host.StopCoroutines(this, c => true);

        public static void print(object message) => Debug.Log(message);
    }
}
