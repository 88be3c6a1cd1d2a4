using System;
using System.Collections.Generic;

namespace Common.Event
{
    /// <summary>
    /// Sends events to the listeners of their type (a string or an enum value), in the order the
    /// listeners were added.
    /// </summary>
    public class EventDispatcher
    {
        private Dictionary<object, List<Action<IEvent>>> mListeners = new Dictionary<object, List<Action<IEvent>>>();

        public void AddEventListener(object type, Action<IEvent> listener)
        {
            List<Action<IEvent>> listeners;
            if (!mListeners.TryGetValue(type, out listeners))
            {
                listeners = new List<Action<IEvent>>();
                mListeners.Add(type, listeners);
            }
            listeners.Add(listener);
        }

        public void RemoveEventListener(object type, Action<IEvent> listener)
        {
            List<Action<IEvent>> listeners;
            if (mListeners.TryGetValue(type, out listeners))
            {
                listeners.Remove(listener);
            }
        }

        public void Dispatch(object type, object data)
        {
            List<Action<IEvent>> listeners;
            if (!mListeners.TryGetValue(type, out listeners))
            {
                return;
            }
            Event evt = new Event(data);
            // A copy, so that listeners may be added or removed while the event is sent.
            foreach (Action<IEvent> listener in listeners.ToArray())
            {
                listener(evt);
            }
        }

        private class Event : IEvent
        {
            public Event(object data)
            {
                Data = data;
            }

            public object Data
            {
                get;
                private set;
            }
        }
    }
}
