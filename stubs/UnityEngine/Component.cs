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
        /// <summary>
        /// Any string is compared here, while Unity logs an error when the tag is not defined in
        /// the project.
        /// </summary>
        public bool CompareTag(string t) => gameObjectField.tag == t;

        public T GetComponent<T>() => gameObjectField.GetComponent<T>();
        public T[] GetComponents<T>() => gameObjectField.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObjectField.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObjectField.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObjectField.GetComponentInParent<T>();

        public void BroadcastMessage(string methodName) => gameObjectField.BroadcastMessage(methodName);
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

        public Coroutine StartCoroutine(IEnumerator routine) => Host.StartCoroutine(this, routine, null);
        public void StopCoroutine(IEnumerator routine) => Host.StopCoroutines(this, c => c.routine == routine);
        public void StopCoroutine(string methodName) => Host.StopCoroutines(this, c => c.methodName == methodName);

    }
}
