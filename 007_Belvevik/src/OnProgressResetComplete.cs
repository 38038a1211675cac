/// <summary>
/// Called by a ProgressBar when the tracker has finished sliding back to the bar after a reset.
/// </summary>
public delegate void OnProgressResetComplete();
