/*
 * Declares the contracts of a drag-and-drop system: two predicates that return a bool for an
 * element, or for an element and a receiver, and four callbacks that extend a shared listener
 * interface. Every callback is handed the manager, the dragged element and the pointer event data.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace inferno
{
    public interface IDragAndDropElementCanDrag
    {
        bool CanDrag(DragAndDropManager manager, DragAndDropElement element);
    }

    public interface IDragAndDropReceiverCanReceive
    {
        bool CanReceiveElement(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver dropReceiver);
    }

    public interface IDragAndDropBeginDragListener : IDragAndDropSystemListener
    {
        void OnBeginDrag(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver[] receiversOverEnter, PointerEventData eventData);
    }

    public interface IDragAndDropDragListener : IDragAndDropSystemListener
    {
        /// <summary>
        /// Gets the receivers in one call as three separate arrays, split by their enter, over and
        /// exit roles.
        /// </summary>
        void OnDrag(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver[] receiversOverEnter, DragAndDropReceiver[] receiversOver, DragAndDropReceiver[] receiversOverExit, PointerEventData eventData);
    }

    public interface IDragAndDropCancelListener : IDragAndDropSystemListener
    {
        void OnCancelDrag(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver[] receiversOver, PointerEventData eventData);
    }

    public interface IDragAndDropDropListener : IDragAndDropSystemListener
    {
        /// <summary>
        /// Takes one target receiver besides the receiversOver array, while the cancel callback
        /// gets only the array.
        /// </summary>
        void OnDrop(DragAndDropManager manager, DragAndDropElement element, DragAndDropReceiver dropReceiver, DragAndDropReceiver[] receiversOver, PointerEventData eventData);
    }
}
