/*
 * Static events for incoming live-ops messages: one carries a single Message and one carries a
 * LiveOpsMessages batch. Each backing delegate starts as an empty anonymous method, so the
 * internal triggers can invoke it without a null check. Handlers are removed before being added,
 * so subscribing the same one twice has no extra effect.
 */
using Belvevik.Kotr.Model.Platform;

namespace Belvevik.Kotr.Events.Platform
{
	public class LiveOpsEvents
	{
		public delegate void SingleLiveOpsMessageEvent (Message message);
		private static SingleLiveOpsMessageEvent SingleMessageReceivedDelegate = delegate(Message a) { };
		public static event SingleLiveOpsMessageEvent OnSingleMessageReceived
		{
			add { SingleMessageReceivedDelegate -= value; SingleMessageReceivedDelegate += value;}
			remove { SingleMessageReceivedDelegate -= value;}
		}

		public delegate void LiveOpsMessagesEvent (LiveOpsMessages messages);
		private static LiveOpsMessagesEvent MessagesReceivedDelegate = delegate(LiveOpsMessages a) { };
		public static event LiveOpsMessagesEvent OnMessagesReceived
		{
			add { MessagesReceivedDelegate -= value; MessagesReceivedDelegate += value;}
			remove { MessagesReceivedDelegate -= value;}
		}



		/// <summary>
		/// No null check is needed because the empty default handler always remains in the chain.
		/// </summary>
		internal static void TriggerSingleMessageReceived (Message message)
		{
			SingleMessageReceivedDelegate(message);
		}
		
		internal static void TriggerMessagesReceived (LiveOpsMessages messages)
		{
			MessagesReceivedDelegate(messages);
		}
	}
}
