/*
 * Routes each dispatched event by its type string to at most one command, then to one multicast
 * delegate of handlers for that type. MapHandler adds callbacks to a type's delegate and
 * UnmapHandler removes them. A type whose delegate has become null is dropped the next time that
 * type is dispatched.
 */
using Belvevik.Lumberjack;
using System.Collections.Generic;

namespace Belvevik.RoboPuppy
{
    public class EventBus : IEventBus
    {
        protected Dictionary<string, RoboEventHandler> _handlerMapping;
        protected Dictionary<string, Command> _eventCommandMapping;

        public EventBus()
        {
            _handlerMapping = new Dictionary<string, RoboEventHandler>();
            _eventCommandMapping = new Dictionary<string, Command>();
        }

        public void Dispatch(Event evt)
        {
            try
            {
                // The command runs before the handlers; if it throws, the catch below logs it and
                // the handlers for this event are skipped.
                if (_eventCommandMapping.ContainsKey(evt.Type))
                {
                    _eventCommandMapping[evt.Type].Execute(evt);
                }

                if (_handlerMapping.ContainsKey(evt.Type))
                {
                    RoboEventHandler handler = _handlerMapping[evt.Type];
                    // Unmapping the last callback leaves a null entry in the map, which is cleared
                    // here.
                    if (handler == null)
                    {
                        _handlerMapping.Remove(evt.Type);
                    }
                    else
                    {
                        handler(evt);
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Errors from the command or the handlers are logged here rather than rethrown, so
                // callers of Dispatch do not receive them.
                Logger.LogCommand(LogLevel.ERROR, string.Format("In Robopuppy unhandled exception calling dispatch : {0}", ex));
            }
        }

        public void MapHandler(string eventType, RoboEventHandler callback)
        {
            if (!_handlerMapping.ContainsKey(eventType))
            {
                _handlerMapping.Add(eventType, null);
            }

            _handlerMapping[eventType] += callback;
        }

        public void UnmapHandler(string eventType, RoboEventHandler callback)
        {
            if (!_handlerMapping.ContainsKey(eventType))
            {
                return;
            }

            _handlerMapping[eventType] -= callback;
        }

        public void MapCommand(string eventType, Command command)
        {
            _eventCommandMapping[eventType] = command;
        }
    }
}
