// Stand-in for the platformer kit's event manager: each triggered event reaches every listener of its type.
using System;
using System.Collections.Generic;
using System.Linq;

namespace MoreMountains.Tools
{
    /// <summary>
    /// Keeps one list of listeners per event struct type, adding each listener once; triggering an
    /// event calls every listener of its type in the order they were added, working over a copy of
    /// the list so listeners can stop listening mid-call.
    /// </summary>
    public interface MMEventListenerBase
    {
    }

    public interface MMEventListener<T> : MMEventListenerBase
    {
        void OnMMEvent(T eventType);
    }

    public static class MMEventManager
    {
        static readonly Dictionary<Type, List<MMEventListenerBase>> listeners = new Dictionary<Type, List<MMEventListenerBase>>();

        public static void AddListener<TEvent>(MMEventListener<TEvent> listener) where TEvent : struct
        {
            if (!listeners.TryGetValue(typeof(TEvent), out List<MMEventListenerBase> list))
            {
                listeners[typeof(TEvent)] = list = new List<MMEventListenerBase>();
            }
            if (!list.Contains(listener))
            {
                list.Add(listener);
            }
        }

        public static void RemoveListener<TEvent>(MMEventListener<TEvent> listener) where TEvent : struct
        {
            if (listeners.TryGetValue(typeof(TEvent), out List<MMEventListenerBase> list))
            {
                list.Remove(listener);
            }
        }

        public static void TriggerEvent<TEvent>(TEvent newEvent) where TEvent : struct
        {
            if (listeners.TryGetValue(typeof(TEvent), out List<MMEventListenerBase> list))
            {
                foreach (MMEventListener<TEvent> listener in list.ToList())
                {
                    listener.OnMMEvent(newEvent);
                }
            }
        }
    }

    public static class EventRegister
    {
        public static void MMEventStartListening<TEvent>(this MMEventListener<TEvent> caller) where TEvent : struct
        {
            MMEventManager.AddListener(caller);
        }

        public static void MMEventStopListening<TEvent>(this MMEventListener<TEvent> caller) where TEvent : struct
        {
            MMEventManager.RemoveListener(caller);
        }
    }

    /// <summary>A named game event ("Save", "Load").</summary>
    public struct MMGameEvent
    {
        public string EventName;

        public MMGameEvent(string newName)
        {
            EventName = newName;
        }
    }
}
