// Stand-in for UnityEngine.EventSystems (Unity's UI event system): UIBehaviour, EventSystem (the current one)
// and BaseRaycaster. Pointer input comes from the host (see HostPointer.cs), sent to a chosen GameObject.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive()
        {
            return isActiveAndEnabled;
        }
    }

    public abstract class BaseRaycaster : UIBehaviour
    {
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

        // The first enabled event system.
        public static EventSystem current
        {
            get
            {
                systems.RemoveAll(s => s == null);
                return systems.Count > 0 ? systems[0] : null;
            }
            set
            {
                systems.Remove(value);
                systems.Insert(0, value);
            }
        }

        protected virtual void OnEnable()
        {
            if (!systems.Contains(this))
            {
                systems.Add(this);
            }
        }

        protected virtual void OnDisable()
        {
            systems.Remove(this);
        }
    }
}
