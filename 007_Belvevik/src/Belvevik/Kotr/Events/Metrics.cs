/*
 * Static relay for request measurements. A caller passes a path, a time and a data size to
 * TriggerOnAddRequestEvent, and the handlers subscribed through OnAddRequestEvent receive them.
 * With no subscribers the call does nothing.
 */
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.Events
{
	class Metrics
	{
		public delegate void MetricsAddRequestEvent(string path, ulong time, ulong datasize);
		static private MetricsAddRequestEvent _onAddRequestEvent;
		
		public static event MetricsAddRequestEvent OnAddRequestEvent
		{
			add
			{
				_onAddRequestEvent += value;
			}
			remove
			{
				_onAddRequestEvent -= value;
			}
		}
		
		public static void TriggerOnAddRequestEvent(string path, ulong time, ulong datasize)
		{
			if(_onAddRequestEvent != null)
			{
				_onAddRequestEvent(path, time, datasize);
			}
		}
	}
}
