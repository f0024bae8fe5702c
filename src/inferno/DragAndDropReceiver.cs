/*
 * A drop zone: registered with DragAndDropManager only while enabled, and able to tell whether a
 * screen point lies within its rectangle.
 */
using UnityEngine;

namespace inferno
{
    /// <summary>
    /// A screen zone elements can be dropped on
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class DragAndDropReceiver : MonoBehaviour
    {
        public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

        public bool IsUnder(Vector2 screenPosition)
        {
            // No camera is passed, so the test fits a Screen Space - Overlay canvas.
            return RectTransformUtility.RectangleContainsScreenPoint(rectTransform, screenPosition);
        }

        void OnEnable()
        {
            DragAndDropManager.Instance.Register(this);
        }

        void OnDisable()
        {
            DragAndDropManager.Instance.Unregister(this);
        }
    }
}
