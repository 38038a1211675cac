using System.Collections.Generic;
using Belvevik.Server.System;
using UnityEngine;

namespace Belvevik.Shared.Utility.CrossPlatform
{
	/// <summary>
	/// Added to the client's root object so that code outside MonoBehaviours can run coroutines on
	/// it; StartCoroutine and StopCoroutine are the MonoBehaviour's own.
	/// </summary>
	public class CrossPlatformCoroutineStarter : MonoBehaviour, ICoroutineStarter
	{
		private readonly Dictionary<string, float> _timings = new Dictionary<string, float>();

		/// <summary>
		/// Records the real time since start-up at which the named point was reached.
		/// </summary>
		public void AddTiming(string name)
		{
			_timings[name] = Time.realtimeSinceStartup;
		}
	}
}
