/// <summary>
/// Static relay of the application's pause and resume: the root object that receives Unity's
/// OnApplicationPause passes it on to every OnApplicationPauseEvent listener (true on pause, false
/// on resume).
/// </summary>
public static class ApplicationFlow
{
	public delegate void ApplicationPauseEvent(bool paused);

	public static event ApplicationPauseEvent OnApplicationPauseEvent;

	public static void TriggerApplicationPause(bool paused)
	{
		ApplicationPauseEvent handler = OnApplicationPauseEvent;
		if (handler != null)
		{
			handler(paused);
		}
	}
}
