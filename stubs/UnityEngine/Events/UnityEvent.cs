// Stand-in for UnityEngine.Events (Unity's serializable events): UnityAction delegates, UnityEventBase,
// UnityEvent and UnityEvent<T0>. Runtime listeners (AddListener) are not serialized, so a clone made by
// Object.Instantiate has none; persistent listeners (wired in the editor, see UnityEventTools) are
// serialized as a target Object and a method name, so a clone's calls point at the clone's objects.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    // One call wired in the editor: a method, by name, of a serialized target object.
    [Serializable]
    internal class PersistentCall
    {
        [SerializeField] internal Object m_Target;
        [SerializeField] internal string m_MethodName;
        [SerializeField] internal bool m_Dynamic;   // true: the event's arguments are passed to the method

        internal void Invoke(object[] args)
        {
            if (m_Target == null || string.IsNullOrEmpty(m_MethodName))
            {
                return;
            }
            int count = m_Dynamic ? args.Length : 0;
            for (Type type = m_Target.GetType(); type != null; type = type.BaseType)
            {
                foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == m_MethodName && method.GetParameters().Length == count)
                    {
                        try
                        {
                            method.Invoke(m_Target, m_Dynamic ? args : null);
                        }
                        catch (TargetInvocationException e)
                        {
                            ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                        }
                        return;
                    }
                }
            }
            Debug.LogWarning("UnityEvent: no method " + m_MethodName + " with " + count + " arguments on " + m_Target.GetType().Name);
        }
    }

    [Serializable]
    public abstract class UnityEventBase
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        [NonSerialized] internal List<Delegate> m_Calls = new List<Delegate>();

        internal List<Delegate> Calls
        {
            get { return m_Calls ?? (m_Calls = new List<Delegate>()); }
        }

        internal List<PersistentCall> PersistentCalls
        {
            get { return m_PersistentCalls ?? (m_PersistentCalls = new List<PersistentCall>()); }
        }

        // Removes the runtime listeners; the persistent ones stay, as in Unity.
        public void RemoveAllListeners()
        {
            Calls.Clear();
        }

        protected void AddCall(Delegate call)
        {
            if (call != null)
            {
                Calls.Add(call);
            }
        }

        // Persistent calls first, then runtime ones, in the order they were added. Listeners added or removed
        // while invoking take effect from the next invoke. A call whose target Object was destroyed is skipped.
        protected void InvokeCalls(object[] args, Action<Delegate> invokeRuntime)
        {
            foreach (PersistentCall call in PersistentCalls.ToArray())
            {
                call.Invoke(args);
            }
            foreach (Delegate call in Calls.ToArray())
            {
                Object target = call.Target as Object;
                if (!ReferenceEquals(target, null) && target == null)
                {
                    continue;
                }
                invokeRuntime(call);
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            InvokeCalls(new object[0], c => ((UnityAction)c)());
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            InvokeCalls(new object[] { arg0 }, c => ((UnityAction<T0>)c)(arg0));
        }
    }
}
