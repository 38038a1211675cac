/*
 * Contracts for the event system: events carry a type and an ID, buses and contexts route them to
 * handlers shaped like RoboEventHandler, and mediators unregister against an IUi.
 */
namespace Belvevik.RoboPuppy
{
    public delegate void RoboEventHandler(Event evt);

    public interface IContext
    {
        IEventBus EventBus { get; }
        void Update();
        void Dispatch(Event evt);
        void MapHandler(string eventType, RoboEventHandler callback);
        void UnmapHandler(string eventType, RoboEventHandler callback);
    }

    public interface IEvent
    {
        string Type { get; }
        string ID { get; }
    }

    public interface IEventBus
    {
        void Dispatch(Event evt);
        void MapHandler(string eventType, RoboEventHandler callback);
        void UnmapHandler(string eventType, RoboEventHandler callback);
        void MapCommand(string eventType, Command command);
    }

    public interface IMediator
    {
        void RegisterEvents();
        void UnRegisterEvents(IUi ui);
    }

    /// <summary>
    /// Only unmapping is required, because that is all Mediator.UnRegisterEvents calls on a ui.
    /// </summary>
    public interface IUi
    {
        void UnmapHandler(string eventType, RoboEventHandler callback);
    }
}
