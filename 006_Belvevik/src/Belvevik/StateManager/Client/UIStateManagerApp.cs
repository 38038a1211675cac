using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.StateManager.Client;

namespace Belvevik.StateManager.Client
{
	public delegate void AppLogHook(SMLogLevel level, string message);
	public delegate GameObject AppLoadAssetHook(string resourceId);

	/// <summary>
	/// Severity rises down the list, from DEBUG (0) to FATAL (4), so levels can be compared as
	/// integers. VERBOSE and OFF follow FATAL, and WARNING is another name for WARN; the app's log
	/// hook maps these by name.
	/// </summary>
	public enum SMLogLevel
	{
		DEBUG,
		INFO,
		WARN,
		ERROR,
		FATAL,
		VERBOSE,
		OFF,
		WARNING = WARN
	}
}
