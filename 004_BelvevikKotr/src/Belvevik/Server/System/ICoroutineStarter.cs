/*
 * Lets callers start and stop Unity coroutines through an interface, and pass a name to AddTiming.
 */
using System.Collections;
using Belvevik.Server.System;

using UnityEngine;

namespace Belvevik.Server.System
{
	public interface ICoroutineStarter
	{
		Coroutine StartCoroutine(IEnumerator routine);
		
		void StopCoroutine(Coroutine routine);
		
		void AddTiming(string name);
	}
}
