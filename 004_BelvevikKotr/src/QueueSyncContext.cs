/*
 * Synchronization context whose Post only queues the callback and its state into a shared queue.
 * Whoever owns that queue must drain it and run each entry.
 */
using System.Threading;
using Belvevik.Lumberjack;

public class QueueSyncContext : SynchronizationContext
{
	private readonly ConcurrentQueue<CallBackData> queue;

	public class CallBackData
	{
		public object obj;
		public SendOrPostCallback callback;
		
		public CallBackData(object result, SendOrPostCallback sendOrPostCallback)
		{
			obj = result;
			callback = sendOrPostCallback;
		}
	}
	

	public QueueSyncContext(ConcurrentQueue<CallBackData> queue)
	{
		this.queue = queue;
	}
	

	public override void Post (SendOrPostCallback d, object state)
	{
		queue.Enqueue(new CallBackData(state, d));
	}
}
