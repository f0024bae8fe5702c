using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

namespace inferno
{
    /// <summary>
    /// Follows the drags of elements over the registered receivers, asks the can-drag and can-receive checks
    /// and tells the registered listeners of begin, drag, cancel and drop
    /// </summary>
    public class DragAndDropManager
    {
        /// <summary>
        /// One shared instance, not a component, so it lives outside any scene.
        /// </summary>
        public static readonly DragAndDropManager Instance = new DragAndDropManager();

        readonly List<DragAndDropReceiver> receivers = new List<DragAndDropReceiver>();
        readonly List<IDragAndDropSystemListener> listeners = new List<IDragAndDropSystemListener>();
        /// <summary>
        /// Receivers under the pointer at the last event. It is replaced rather than edited,
        /// because arrays from it go to listeners.
        /// </summary>
        List<DragAndDropReceiver> receiversOver = new List<DragAndDropReceiver>();

        public void Register(DragAndDropReceiver receiver)
        {
            if (!receivers.Contains(receiver))
                receivers.Add(receiver);
        }

        public void Unregister(DragAndDropReceiver receiver)
        {
            receivers.Remove(receiver);
        }

        public void Register(IDragAndDropSystemListener listener)
        {
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public void Unregister(IDragAndDropSystemListener listener)
        {
            listeners.Remove(listener);
        }

        // Called by the element; false when a can-drag check refuses
        public bool BeginDrag(DragAndDropElement element, PointerEventData eventData)
        {
            // Every can-drag component on the element must accept. With none, the drag is allowed.
            foreach (IDragAndDropElementCanDrag check in element.GetComponents<IDragAndDropElementCanDrag>())
            {
                if (!check.CanDrag(this, element))
                    return false;
            }

            // Baseline for the entered and exited sets worked out in Drag.
            receiversOver = ReceiversUnder(eventData.position);
            foreach (IDragAndDropBeginDragListener listener in Listeners<IDragAndDropBeginDragListener>())
            {
                listener.OnBeginDrag(this, element, receiversOver.ToArray(), eventData);
            }
            return true;
        }

        public void Drag(DragAndDropElement element, PointerEventData eventData)
        {
            List<DragAndDropReceiver> over = ReceiversUnder(eventData.position);
            // Example: before {A, B} and now {B, C} give entered {C} and exited {A}.
            DragAndDropReceiver[] entered = over.FindAll(r => !receiversOver.Contains(r)).ToArray();
            DragAndDropReceiver[] exited = receiversOver.FindAll(r => !over.Contains(r)).ToArray();
            receiversOver = over;

            foreach (IDragAndDropDragListener listener in Listeners<IDragAndDropDragListener>())
            {
                listener.OnDrag(this, element, entered, over.ToArray(), exited, eventData);
            }
        }

        // Called by the element at the end of its drag; false when it was cancelled
        public bool Drop(DragAndDropElement element, PointerEventData eventData)
        {
            receiversOver = ReceiversUnder(eventData.position);
            DragAndDropReceiver[] over = receiversOver.ToArray();
            // Cleared so the next drag starts with no receivers over.
            receiversOver = new List<DragAndDropReceiver>();

            // The first receiver in registration order that accepts gets the drop, and the others
            // are not asked. With no receiver under the pointer, or none accepting, the drag is
            // cancelled.
            foreach (DragAndDropReceiver receiver in over)
            {
                if (CanReceive(element, receiver))
                {
                    foreach (IDragAndDropDropListener listener in Listeners<IDragAndDropDropListener>())
                    {
                        listener.OnDrop(this, element, receiver, over, eventData);
                    }
                    return true;
                }
            }

            foreach (IDragAndDropCancelListener listener in Listeners<IDragAndDropCancelListener>())
            {
                listener.OnCancelDrag(this, element, over, eventData);
            }
            return false;
        }

        bool CanReceive(DragAndDropElement element, DragAndDropReceiver receiver)
        {
            foreach (IDragAndDropReceiverCanReceive check in receiver.GetComponents<IDragAndDropReceiverCanReceive>())
            {
                if (!check.CanReceiveElement(this, element, receiver))
                    return false;
            }
            return true;
        }

        List<DragAndDropReceiver> ReceiversUnder(Vector2 position)
        {
            // Unity's null check drops destroyed receivers that never unregistered.
            return receivers.FindAll(r => r != null && r.isActiveAndEnabled && r.IsUnder(position));
        }

        // A copy, as listeners may register or unregister while told
        List<T> Listeners<T>()
        {
            List<T> result = new List<T>();
            foreach (IDragAndDropSystemListener listener in listeners)
            {
                // Skips listeners that are destroyed Unity objects, which compare equal to null
                // while still in the list.
                if (listener is T && !(listener is Object && (Object)listener == null))
                    result.Add((T)listener);
            }
            return result;
        }
    }
}
