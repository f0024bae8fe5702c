// Stand-in for UnityEngine.EventSystems (Unity's UI event system): UIBehaviour, EventSystem (the current one,
// and the raycast of a screen point against the UI) and BaseRaycaster.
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
        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> systems = new List<EventSystem>();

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

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected)
        {
            currentSelectedGameObject = selected;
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

        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            Raycast(eventData, raycastResults);
        }

        // Every active raycaster's hits at eventData.position, the topmost first (higher canvas sorting order,
        // then later in the hierarchy, which draws on top).
        internal static void Raycast(PointerEventData eventData, List<RaycastResult> results)
        {
            results.Clear();
            foreach (BaseRaycaster raycaster in FindObjectsOfType<BaseRaycaster>())
            {
                if (raycaster.IsActive())
                {
                    raycaster.Raycast(eventData, results);
                }
            }
            results.Sort((a, b) => a.sortingOrder != b.sortingOrder ? b.sortingOrder.CompareTo(a.sortingOrder) : b.depth.CompareTo(a.depth));
            for (int i = 0; i < results.Count; i++)
            {
                RaycastResult result = results[i];
                result.index = i;
                results[i] = result;
            }
        }
    }
}
