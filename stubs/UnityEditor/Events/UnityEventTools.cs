// Stand-in for UnityEditor.Events.UnityEventTools (Unity's editor API that wires persistent listeners, as the
// inspector does): the host example uses it to wire a prefab's buttons to methods of the prefab's components.
using System;
using UnityEngine.Events;

namespace UnityEditor.Events
{
    public static class UnityEventTools
    {
        public static void AddPersistentListener(UnityEventBase unityEvent, UnityAction call)
        {
            Add(unityEvent, call, false);
        }

        public static void AddPersistentListener<T0>(UnityEvent<T0> unityEvent, UnityAction<T0> call)
        {
            Add(unityEvent, call, true);
        }

        static void Add(UnityEventBase unityEvent, Delegate call, bool dynamic)
        {
            UnityEngine.Object target = call.Target as UnityEngine.Object;
            if (target == null)
            {
                throw new ArgumentException("Could not register callback " + call.Method.Name + ": a persistent listener's target must be a live UnityEngine.Object");
            }
            unityEvent.PersistentCalls.Add(new PersistentCall { m_Target = target, m_MethodName = call.Method.Name, m_Dynamic = dynamic });
        }
    }
}
