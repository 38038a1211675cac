/*
 * Records the handlers a mediator subscribes on its context's bus so they can be unsubscribed
 * together later. RegisterEvents is the hook where subclasses add these handlers through
 * AddContextHandler.
 */
using System.Collections.Generic;

namespace Belvevik.RoboPuppy
{
    public class Mediator : IMediator
	{
		protected IContext _context;
		protected List<KeyValuePair<string, RoboEventHandler>> _contextListeners;
		protected List<KeyValuePair<string, RoboEventHandler>> _uiListeners;

		public Mediator(IContext context)
		{
			_context = context;
			_contextListeners = new List<KeyValuePair<string, RoboEventHandler>>();
			_uiListeners = new List<KeyValuePair<string, RoboEventHandler>>();
		}

		public virtual void RegisterEvents() { }

		/// <summary>
		/// Removes each recorded context pair from the bus and each recorded ui pair from the given
		/// ui.
		/// </summary>
		public void UnRegisterEvents(IUi ui)
		{
			foreach (var listener in _contextListeners)
			{
				_context.EventBus.UnmapHandler(listener.Key, listener.Value);
			}

			foreach (var listener in _uiListeners)
			{
				ui.UnmapHandler(listener.Key, listener.Value);
			}
		}

		public void AddContextHandler(string eventType, RoboEventHandler handler)
		{
			// The pair is recorded first so that UnRegisterEvents can undo this mapping.
			_contextListeners.Add(new KeyValuePair<string, RoboEventHandler>(eventType, handler));
			_context.EventBus.MapHandler(eventType, handler);
		}
	}
}
