using UnityEngine;
using System.Threading;
using System.Collections;
using Belvevik.Server.System;
using Belvevik.Kotr.Context;
using Belvevik.Lumberjack;

/// <summary>
/// Runs OnDoWork on a thread-pool thread and delivers the result to OnCompleteByCallerContext on
/// the coroutine thread.
/// </summary>
public class DigitThread
{
	public delegate void ThreadDoWork(object arg, ref object data);
	
	private ThreadDoWork _threadDoWork = null;

	private SendOrPostCallback _sendOrPostCallback = null;
	private QueueSyncContext _callerContext;
	public event ThreadDoWork OnDoWork
	{
		add {
			_threadDoWork += value; 
		}
		remove {
			_threadDoWork -= value;
		}
	}
		
	public event SendOrPostCallback OnCompleteByCallerContext
	{
		add {
			_sendOrPostCallback += value;
		}
		remove {
			_sendOrPostCallback -= value;
		}
	}
	
	public object Data;
	
	/// <summary>
	/// Shared by all instances. It is resolved lazily from KotrContext on first use.
	/// </summary>
	private static ICoroutineStarter _monoBehaviour;
	
	public void DoWorkAsync(object arg)
	{
		if (_monoBehaviour == null) 
		{
			_monoBehaviour = KotrContext.Instance.CoroutineStarter;
			if (_monoBehaviour == null) {
                Logger.LogUi(LogLevel.WARN, "----- No CoroutineStarter for DigitThread, returning ");
				return;
			}
		}
		
		// The polling coroutine must start before the work begins, so that its queue and
		// _callerContext exist when the completion is posted.
		_monoBehaviour.StartCoroutine (ProcessThreadCallback());
		// The work runs on a thread-pool task that starts from the current Data; the value the
		// handlers leave in data is the result.
		System.Threading.Tasks.Task.Run(() => { object data = this.Data; _threadDoWork(arg, ref data); return data; }).ContinueWith(task => OnCompleteCallback(task));
	}
	
	public static void SetCoroutineStarter(ICoroutineStarter monoBehavior)
	{
		_monoBehaviour = monoBehavior;
	}
	
	/// <summary>
	/// Sets the current thread's SynchronizationContext while this coroutine runs (the previous one is
	/// restored across frames and at the end), then polls once per frame until one posted
	/// callback arrives and runs it. Only the first post is handled.
	/// </summary>
	private IEnumerator ProcessThreadCallback()
	{
		ConcurrentQueue<QueueSyncContext.CallBackData> queue = new ConcurrentQueue<QueueSyncContext.CallBackData>();
		_callerContext = new QueueSyncContext(queue);
		SynchronizationContext previousContext = SynchronizationContext.Current;
		SynchronizationContext.SetSynchronizationContext(_callerContext);
		bool processedCallback = false;
		
		while (!processedCallback) 
		{
			var data = queue.Peek();
			if (data != null) 
			{
				data.callback(data.obj);
				processedCallback = true;
			} 
			else
			{
				SynchronizationContext.SetSynchronizationContext(previousContext);
				yield return null;
				SynchronizationContext.SetSynchronizationContext(_callerContext);
			}
		}
		SynchronizationContext.SetSynchronizationContext(previousContext);
	}
	
	/// <summary>
	/// Runs on the worker thread. The result posted to callers is the ref value the work wrote
	/// back. An exception is logged and the result still gets posted.
	/// </summary>
	private void OnCompleteCallback(System.IAsyncResult iar)
	{
		object result = new object();
		if (iar.IsCompleted)
		{
			try
			{
				result = ((System.Threading.Tasks.Task<object>)iar).Result;
			}
			catch(System.Exception e)
			{
                Logger.LogUi(LogLevel.ERROR, "----- EXECPTION IN THREAD " + e.Message + "  TRACE: " + e.StackTrace);
			}
			
			// With no completion subscriber nothing is posted, so the polling coroutine never
			// finishes.
			if (_sendOrPostCallback != null)
			{
				_callerContext.Post(_sendOrPostCallback, result);
			}
		}
		else {
			iar.AsyncWaitHandle.Close();
		}
	}
}
