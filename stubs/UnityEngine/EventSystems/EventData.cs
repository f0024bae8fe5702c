// Stand-in for UnityEngine.EventSystems (Unity's UI event system): the data handed to event handlers.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
            this.eventSystem = eventSystem;
        }

        public EventSystem eventSystem { get; private set; }
        public bool used { get; private set; }

        public void Use()
        {
            used = true;
        }

        public void Reset()
        {
            used = false;
        }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
        }

        public int pointerId { get; set; }
        public InputButton button { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public bool dragging { get; set; }
        public bool useDragThreshold { get; set; } = true;
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();

        public bool IsPointerMoving()
        {
            return delta.sqrMagnitude > 0f;
        }
    }

    public struct RaycastResult
    {
        public GameObject gameObject;
        public BaseRaycaster module;
        public float distance;
        public int index;
        public int depth;
        public int sortingOrder;
        public Vector2 screenPosition;

        public bool isValid
        {
            get { return module != null && gameObject != null; }
        }

        public void Clear()
        {
            this = new RaycastResult();
        }
    }
}
