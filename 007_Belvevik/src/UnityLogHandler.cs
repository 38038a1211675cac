using UnityEngine;

/// <summary>
/// Passes every message of Unity's log on to the UnityLogTriggered listeners (message, stack trace,
/// type). Init hooks Unity's log callback; calling it again adds nothing.
/// </summary>
public static class UnityLogHandler
{
	public delegate void LogTriggered(string name, string stack, LogType type);

	public static event LogTriggered UnityLogTriggered;

	private static bool s_initialised;

	public static void Init()
	{
		if (s_initialised)
		{
			return;
		}
		s_initialised = true;
		Application.logMessageReceived += HandleLog;
	}

	private static void HandleLog(string condition, string stackTrace, LogType type)
	{
		LogTriggered handler = UnityLogTriggered;
		if (handler != null)
		{
			handler(condition, stackTrace, type);
		}
	}
}
