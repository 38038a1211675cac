using System;

namespace UnityToolbag
{
	/// <summary>
	/// Callback invoked with the future it was registered on.
	/// </summary>
	public delegate void FutureCallback<T>(IFuture<T> future);

	/// <summary>
	/// Future task objet that will contain all relevent future task information
	/// </summary>
	public interface IFuture<T>
	{
		/// <summary>
		/// State of the future task, that has been submitted and executed.
		/// </summary>
		FutureState state { get; }

		/// <summary>
		/// The current value of the future that is created and submitted.
		/// Will be the value once the future of the task is ready.
		/// </summary>
		T value { get; }

		/// <summary>
		/// Error, if the task was not completed successfully.
		/// </summary>
		Exception error { get; }

		/// <summary>
		/// Returns a callback section where all the terminal information of the action 
		/// that was performed on a successful action. 
		/// </summary>
		IFuture<T> OnSuccess(FutureCallback<T> callback);

		/// <summary>
		/// Error section that reports error when a task is not complete
		/// The details of the error can be tracked using _Exception_ object
		/// </summary>
		IFuture<T> OnError(FutureCallback<T> callback);

		/// <summary>
		/// On completion will be callled once the task is completed - by part of exception or - 
		/// or by part of success
		/// </summary>
		/// <param name="callback">Callback.</param>
		IFuture<T> OnComplete(FutureCallback<T> callback);
	}
}
