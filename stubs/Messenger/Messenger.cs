// Stand-in for the classic string-keyed event messenger (Messenger.cs of the Unity wiki):
// listeners per event name, called in the order added; a broadcast with no listener does nothing,
// a listener or broadcast whose signature differs from the event's throws, as the classic does.
using System;
using System.Collections.Generic;

public delegate void Callback();
public delegate void Callback<T>(T arg1);

public class MessengerException : Exception
{
    public MessengerException(string message) : base(message) { }
}

public static class Messenger
{
    private static Dictionary<string, Delegate> eventTable = new Dictionary<string, Delegate>();

    public static void AddListener(string eventType, Callback handler)
    {
        OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback)eventTable[eventType] + handler;
    }

    public static void AddListener<T>(string eventType, Callback<T> handler)
    {
        OnListenerAdding(eventType, handler);
        eventTable[eventType] = (Callback<T>)eventTable[eventType] + handler;
    }

    public static void RemoveListener<T>(string eventType, Callback<T> handler)
    {
        // An event with no entry or no listeners is skipped silently here, while the classic
        // messenger throws on such a removal.
        if (OnListenerRemoving(eventType, handler))
        {
            OnListenerRemoved(eventType, (Callback<T>)eventTable[eventType] - handler);
        }
    }

    public static void Broadcast(string eventType)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            Callback callback = d as Callback;
            if (callback == null)
            {
                throw BroadcastError(eventType, d);
            }
            callback();
        }
    }

    public static void Broadcast<T>(string eventType, T arg1)
    {
        Delegate d;
        if (eventTable.TryGetValue(eventType, out d))
        {
            Callback<T> callback = d as Callback<T>;
            if (callback == null)
            {
                throw BroadcastError(eventType, d);
            }
            callback(arg1);
        }
    }

    // Removes every listener (the classic messenger does this when a new scene loads).
    public static void Cleanup()
    {
        eventTable.Clear();
    }

    private static void OnListenerAdding(string eventType, Delegate handler)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d))
        {
            eventTable.Add(eventType, null);
        }
        else if (d != null && d.GetType() != handler.GetType())
        {
            throw new MessengerException(string.Format("Attempting to add listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being added has type {2}", eventType, d.GetType().Name, handler.GetType().Name));
        }
    }

    private static bool OnListenerRemoving(string eventType, Delegate handler)
    {
        Delegate d;
        if (!eventTable.TryGetValue(eventType, out d) || d == null)
        {
            return false;
        }
        if (d.GetType() != handler.GetType())
        {
            throw new MessengerException(string.Format("Attempting to remove listener with inconsistent signature for event type {0}. Current listeners have type {1} and listener being removed has type {2}", eventType, d.GetType().Name, handler.GetType().Name));
        }
        return true;
    }

    private static void OnListenerRemoved(string eventType, Delegate remaining)
    {
        if (remaining == null)
        {
            eventTable.Remove(eventType);
        }
        else
        {
            eventTable[eventType] = remaining;
        }
    }

    private static MessengerException BroadcastError(string eventType, Delegate d)
    {
        return new MessengerException(string.Format("Broadcasting message \"{0}\" but listeners have a different signature than the broadcaster ({1}).", eventType, d.GetType().Name));
    }
}
