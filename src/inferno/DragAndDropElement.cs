using UnityEngine;
using UnityEngine.EventSystems;

namespace inferno
{
    /// <summary>
    /// Something dragged with the pointer; goes back to its place when the drag is cancelled
    /// </summary>
    public class DragAndDropElement : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        bool isDragging;
        Vector3 startPosition;

        public void OnBeginDrag(PointerEventData eventData)
        {
            // After a refusal isDragging stays false, so OnDrag and OnEndDrag of this gesture do
            // nothing.
            if (!DragAndDropManager.Instance.BeginDrag(this, eventData))
                return;

            isDragging = true;
            // Saved before the element jumps to the pointer, so ReturnToPlace restores the
            // pre-drag spot.
            startPosition = transform.position;
            transform.position = eventData.position;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!isDragging)
                return;

            transform.position = eventData.position;
            DragAndDropManager.Instance.Drag(this, eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (!isDragging)
                return;

            isDragging = false;
            transform.position = eventData.position;
            // A cancelled drop sends the element back to where the drag began.
            if (!DragAndDropManager.Instance.Drop(this, eventData))
            {
                ReturnToPlace();
            }
        }

        // Back to where the last drag began
        public void ReturnToPlace()
        {
            transform.position = startPosition;
        }
    }
}
