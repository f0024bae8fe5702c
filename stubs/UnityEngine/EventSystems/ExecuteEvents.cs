// Stand-in for UnityEngine.EventSystems (Unity's UI event system): the handler interfaces and ExecuteEvents,
// which sends an event to the handlers of a GameObject (or of its nearest parent that has one). Only
// components that are not behaviours, or behaviours that are active and enabled, receive events.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    /// <summary>
    /// Only press, click and drag handlers exist here; Unity also defines enter, exit, drop,
    /// scroll, select, submit and other handler interfaces, each with a matching ExecuteEvents
    /// function.
    /// </summary>
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IInitializePotentialDragHandler> initializePotentialDrag { get; } = (h, d) => h.OnInitializePotentialDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

        public static T ValidateEventData<T>(BaseEventData data) where T : class
        {
            T result = data as T;
            if (result == null)
            {
                throw new ArgumentException("Invalid event data: " + typeof(T).Name + " expected");
            }
            return result;
        }

        static List<T> GetHandlers<T>(GameObject go) where T : IEventSystemHandler
        {
            var handlers = new List<T>();
            if (go == null || !go.activeInHierarchy)
            {
                return handlers;
            }
            foreach (Component component in go.GetComponents<Component>())
            {
                Behaviour behaviour = component as Behaviour;
                if (component is T handler && (behaviour == null || behaviour.isActiveAndEnabled))
                {
                    handlers.Add(handler);
                }
            }
            return handlers;
        }

        // Sends the event to each handler of the target; true when it had one. An exception in a handler is logged.
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = GetHandlers<T>(target);
            foreach (T handler in handlers)
            {
                try
                {
                    functor(handler, eventData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        // Sends the event to the target or its nearest parent that handles it; returns that GameObject.
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            GameObject handler = GetEventHandler<T>(root);
            if (handler != null)
            {
                Execute(handler, eventData, callbackFunction);
            }
            return handler;
        }

        public static bool CanHandleEvent<T>(GameObject go) where T : IEventSystemHandler
        {
            return GetHandlers<T>(go).Count > 0;
        }

        public static GameObject GetEventHandler<T>(GameObject root) where T : IEventSystemHandler
        {
            for (Transform t = root == null ? null : root.transform; t != null; t = t.parent)
            {
                if (CanHandleEvent<T>(t.gameObject))
                {
                    return t.gameObject;
                }
            }
            return null;
        }
    }
}
