namespace UnityToolbag
{
	/// <summary>
	/// State of the future task, after it is submitted
	/// These will reflect the state of a given task, that is future up - and ready for executiong
	///	A future is said to be in processing if the task is currently in a process of being executed.
	/// After completion, the future is said to be in the state - success / failure.
	/// </summary>
	public enum FutureState {
		/// <summary>
		/// The current task is yet to be completed
		/// </summary>
		Pending,
		/// <summary>
		/// The current task is still running
		/// </summary>
		Processing,
		/// <summary>
		/// The current task is completed successfully
		/// </summary>
		Success,
		/// <summary>
		/// The current task is completed. But has been an error during fulfillment.
		/// </summary>
		Error
	}
}
