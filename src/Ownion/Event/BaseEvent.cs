/*
 * Provides integer event ids and the event objects that carry them. EventIdProvider hands out
 * increasing ids from shared static counters and keeps name-to-id and id-to-name tables; MVCEvent
 * and its generic form pair such an id with an optional payload for the dispatcher.
 */
using Ownion.EventDispatcher;
using System.Collections.Generic;
using UnityEngine;


namespace Ownion.Event
{
    public class EventIdProvider
    {
        static int _id = 0;
        static Dictionary<string, int> _nameToId = new Dictionary<string, int>();
        static Dictionary<int, string> _idToName = new Dictionary<int, string>();
        public static int GetNextId(string eventName)
        {
             // Ids start at 1; registering the same name again gives it a new id, while the old id
             // still maps back to the name.
             _nameToId[eventName] = _id+1;
             _idToName[_id+1] = eventName;
            return _id = _id + 1;
        }

        public static string GetEventNameFrom(int eventId)
        {
            if (_idToName.ContainsKey(eventId))
                return _idToName[eventId];
            else
                return string.Empty;
        }
        public static int GetEventIdFrom(string eventName)
        {
            // An unregistered name throws KeyNotFoundException, unlike GetEventNameFrom, which
            // returns an empty string.
            return _nameToId[eventName];
        }
    }
    public class MVCEvent : IEvent
    {
        readonly int _eventId = 0;

        public MVCEvent(int eventId)
        {
            _eventId = eventId;
        }

        public int id
        {
            get
            {
                return _eventId;
            }
        }
    }

    public class MVCEvent<T> : IEvent
    {
        readonly T _content = default(T);
        readonly int _eventId = 0;

        public MVCEvent(int eventId, T content)
        {
            _eventId = eventId;
            _content = content;
        }

        public int id
        {
            get
            {
                return _eventId;
            }
        }

        public T content
        {
            get
            {
                return _content;
            }
        }
    }

}
