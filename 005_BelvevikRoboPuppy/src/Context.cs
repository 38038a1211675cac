/*
 * Owns one event bus created in its constructor and forwards dispatch and handler mapping to it;
 * commands can be mapped only through the EventBus property.
 */
namespace Belvevik.RoboPuppy
{
    public class Context : IContext
    {
        protected IEventBus _eventBus;

        public Context()
        {
            _eventBus = new EventBus();
        }

        public IEventBus EventBus { get { return _eventBus; } }

        /// <summary>
        /// Does nothing here; subclasses override it for per-update work.
        /// </summary>
        public virtual void Update()
        {
        }

        public void Dispatch(Event evt)
        {
            EventBus.Dispatch(evt);
        }

        public void MapHandler(string eventType, RoboEventHandler callback)
        {
            EventBus.MapHandler(eventType, callback);
        }

        public void UnmapHandler(string eventType, RoboEventHandler callback)
        {
            EventBus.UnmapHandler(eventType, callback);
        }
    }
}
