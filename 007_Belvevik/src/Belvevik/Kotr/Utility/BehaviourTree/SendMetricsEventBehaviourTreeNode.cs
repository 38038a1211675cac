/*
 * Sends one funnel event with the given funnel name and step through the client's metrics manager
 * on each update, and succeeds at once.
 */
using Belvevik.Kotr.Services;
namespace Belvevik.Kotr.Utility.BehaviourTree
{
	public class SendMetricsEventBehaviourTreeNode : IBehaviourTreeNode
	{
		private string _funnelStep;
		private string _funnelName;
		public SendMetricsEventBehaviourTreeNode (string funnelName, string funnelStep)
		{
			_funnelStep = funnelStep;
			_funnelName = funnelName;
		}

		public BehaviourState Update ()
		{
			ClientSingleton.Instance.MetricsManager.SendFunnelEvent(_funnelName, _funnelStep);
			return BehaviourState.BTN_SUCCESS;
		}

		public void ResetState()
		{
		}
	}
}
