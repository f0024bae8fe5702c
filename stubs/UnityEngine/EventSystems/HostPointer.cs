// Stand-in for Unity's pointer input (the EventSystem's input module): the host sends a click, a press or a
// drag to a GameObject; the events go to its handlers, found up its hierarchy, as Unity's would.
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
            }
        }

        // Pointer down only; the pointer is left pressed.
        public static void PointerDown(GameObject target)
        {
            Press(target);
        }

        // Pointer down on the target, begin drag, `steps` drags moving the pointer to toScreenPosition with a frame
        // (Host.Step) after each, then end drag and pointer up.
        public static void Drag(GameObject target, Vector2 toScreenPosition, int steps = 5)
        {
            PointerEventData data = Press(target);
            if (data == null)
            {
                return;
            }
            Step();
            if (data.pointerDrag != null)
            {
                if (data.pointerPress != data.pointerDrag)
                {
                    ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
                    data.pointerPress = null;
                }
                data.eligibleForClick = false;
                data.dragging = true;
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.beginDragHandler);
            }
            Vector2 from = data.position;
            steps = Mathf.Max(1, steps);
            for (int i = 1; i <= steps; i++)
            {
                Vector2 position = Vector2.Lerp(from, toScreenPosition, i / (float)steps);
                data.delta = position - data.position;
                data.position = position;
                if (data.dragging)
                {
                    ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.dragHandler);
                }
                Step();
            }
            Release(data, target);
        }

        static PointerEventData Press(GameObject target)
        {
            if (target == null || !target.activeInHierarchy || !CanvasGroup.Allows(target.transform, g => g.blocksRaycasts))
            {
                Debug.LogWarning("[Host] no pointer event: " + (target == null ? "no target" : target.name + " is inactive or under a CanvasGroup that does not block raycasts"));
                return null;
            }
            Vector2 position = ScreenCentre(target);
            var data = new PointerEventData(EventSystem.current)
            {
                position = position,
                button = PointerEventData.InputButton.Left,
                eligibleForClick = true,
            };
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            data.pointerPress = pressed != null ? pressed : ExecuteEvents.GetEventHandler<IPointerClickHandler>(target);
            data.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(target);
            if (data.pointerDrag != null)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.initializePotentialDrag);
            }
            return data;
        }

        // Pointer up on the pressed object; a click when nothing was dragged and the press was on the click
        // handler of the target; end drag after a drag.
        static void Release(PointerEventData data, GameObject target)
        {
            ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerUpHandler);
            if (data.eligibleForClick && data.pointerPress != null && data.pointerPress == ExecuteEvents.GetEventHandler<IPointerClickHandler>(target))
            {
                ExecuteEvents.Execute(data.pointerPress, data, ExecuteEvents.pointerClickHandler);
            }
            if (data.dragging)
            {
                ExecuteEvents.Execute(data.pointerDrag, data, ExecuteEvents.endDragHandler);
            }
            data.eligibleForClick = false;
            data.dragging = false;
            data.pointerPress = null;
            data.pointerDrag = null;
        }

        static Vector2 ScreenCentre(GameObject target)
        {
            RectTransform rt = target.transform as RectTransform;
            if (rt == null)
            {
                return target.transform.position;
            }
            Vector3 scale = rt.lossyScale;
            Vector2 centre = rt.rect.center;
            return (Vector2)rt.position + new Vector2(centre.x * scale.x, centre.y * scale.y);
        }
    }
}
