// Stand-in for Unity's pointer input (the EventSystem's input module): the host sends a click, a press or a
// drag to a GameObject, and the events go to its handlers, found up its hierarchy, as Unity's would.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Host
    {
        // Pointer down, up and click on the target (at the centre of its screen box).
        public static void Click(GameObject target)
        {
            PointerEventData data = Press(target);
            if (data != null)
            {
                Release(data, target);
                Hover(data, null);
            }
        }

        // Pointer down only; the pointer is left pressed.
        public static void PointerDown(GameObject target)
        {
            Press(target);
        }

        // Pointer down on the target, begin drag, `steps` drags moving the pointer to toScreenPosition with a
        // frame (Host.Step) after each, then pointer up, drop on the topmost UI graphic under the pointer and end drag.
        public static void Drag(GameObject target, Vector2 toScreenPosition, int steps = 5)
        {
            PointerEventData data = Press(target);
            if (data == null)
            {
                return;
            }
            Step();
            steps = Mathf.Max(1, steps);
            Vector2 from = data.position;
            if (data.pointerDrag != null)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.pointerPress = null;
                    data.rawPointerPress = null;
                }
                data.eligibleForClick = false;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
                data.dragging = true;
            }
            GameObject over = target;
            for (int i = 1; i <= steps; i++)
            {
                Vector2 position = Vector2.Lerp(from, toScreenPosition, i / (float)steps);
                data.delta = position - data.position;
                data.position = position;
                over = PointerOver(data);
                if (data.dragging && data.pointerDrag != null)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
                Step();
            }
            data.delta = Vector2.zero;
            Release(data, over);
            Hover(data, null);
        }

        static PointerEventData Press(GameObject target)
        {
            if (target == null || !target.activeInHierarchy)
            {
                Debug.LogWarning("[Host] pointer: " + (target == null ? "no target" : target.name + " is inactive"));
                return null;
            }
            if (!CanvasGroup.Allows(target.transform, g => g.blocksRaycasts))
            {
                Debug.LogWarning("[Host] pointer: " + target.name + " is in a CanvasGroup that does not block raycasts");
                return null;
            }
            Vector2 position = ScreenCentre(target);
            var data = new PointerEventData(EventSystem.current)
            {
                position = position,
                pressPosition = position,
                button = PointerEventData.InputButton.Left,
                eligibleForClick = true,
                clickCount = 1,
                clickTime = Time.unscaledTime,
            };
            data.pointerCurrentRaycast = data.pointerPressRaycast = new RaycastResult { gameObject = target, screenPosition = position };
            Hover(data, target);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.rawPointerPress = target;
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
            return data;
        }

        static void Release(PointerEventData data, GameObject over)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            GameObject clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(over);
            if (data.eligibleForClick && data.pointerPress != null && data.pointerPress == clickHandler)
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
            else if (data.dragging && data.pointerDrag != null)
            {
                ExecuteEvents.ExecuteHierarchy(over, data, ExecuteEvents.dropHandler);
            }
            if (data.dragging && data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            data.eligibleForClick = false;
            data.pointerPress = null;
            data.rawPointerPress = null;
            data.dragging = false;
            data.pointerDrag = null;
        }

        // The topmost UI graphic under the pointer becomes the hovered object.
        static GameObject PointerOver(PointerEventData data)
        {
            var hits = new List<RaycastResult>();
            EventSystem.Raycast(data, hits);
            data.pointerCurrentRaycast = hits.Count > 0 ? hits[0] : new RaycastResult();
            GameObject over = data.pointerCurrentRaycast.gameObject;
            Hover(data, over);
            return over;
        }

        // Pointer exit to the objects left (from the old hovered object up to the common parent), then pointer
        // enter to the objects entered, as Unity does when the object under the pointer changes.
        static void Hover(PointerEventData data, GameObject over)
        {
            if (data.pointerEnter == over)
            {
                return;
            }
            Transform common = CommonParent(data.pointerEnter, over);
            for (Transform t = data.pointerEnter != null ? data.pointerEnter.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerExitHandler);
                data.hovered.Remove(t.gameObject);
            }
            data.pointerEnter = over;
            for (Transform t = over != null ? over.transform : null; t != null && t != common; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, data, ExecuteEvents.pointerEnterHandler);
                data.hovered.Add(t.gameObject);
            }
        }

        static Transform CommonParent(GameObject a, GameObject b)
        {
            if (a == null || b == null)
            {
                return null;
            }
            for (Transform t = a.transform; t != null; t = t.parent)
            {
                if (b.transform == t || b.transform.IsChildOf(t))
                {
                    return t;
                }
            }
            return null;
        }

        static Vector2 ScreenCentre(GameObject target)
        {
            RectTransform rt = target.transform as RectTransform;
            if (rt == null)
            {
                return target.transform.position;
            }
            Vector3 scale = rt.lossyScale;
            Rect rect = rt.rect;
            return (Vector2)rt.position + new Vector2(rect.center.x * scale.x, rect.center.y * scale.y);
        }
    }
}
