/*
 * Coroutine helpers. One is a typed wrapper that ends at the first yielded value of type T and
 * records it, an exception or a cancellation. The other feeds an eased value to an action each
 * frame over a set time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class MonoBehaviourExt
{
	/// <summary>
	/// Returns at once. Until the wrapped routine ends, Value holds default(T).
	/// </summary>
	public static Coroutine<T> StartCoroutine<T>(this MonoBehaviour obj, IEnumerator coroutine)
	{
		Coroutine<T> cor = new Coroutine<T>();
		cor.coroutine = obj.StartCoroutine(cor.InternalRoutine(coroutine));
		return cor;
	}

	public static IEnumerator OverTime(this MonoBehaviour obj, float time, System.Func<float, float> f, System.Action<float> action)
	{
		float startTime = Time.time;

		while ((Time.time - startTime) < time)
		{
			// For example, with time 2 and 0.5 seconds elapsed, f receives 0.25. The last call
			// always passes f(1), so the end state is reached even if no frame hit it.
			float u = f((Time.time - startTime) / time);
			action(u);
			yield return null;
		}

		action(f(1f));
	}
}

public class Coroutine<T>
{
	public Coroutine coroutine;

	bool isCancelled = false;
	T returnVal;
	Exception e;

	public T Value
	{
		get {
			if (e != null)
				throw e;
			return returnVal;
		}
	}

	public void Cancel()
	{
		this.isCancelled = true;
	}

	/// <summary>
	/// Steps the inner enumerator by hand so that exceptions from MoveNext can be caught and
	/// rethrown later by Value. Other yields pass through to Unity.
	/// </summary>
	public IEnumerator InternalRoutine(IEnumerator coroutine)
	{
		while (true)
		{
			// A cancel takes effect only when the routine next resumes, after the current yield
			// resolves.
			if (isCancelled)
			{
				this.e = new CoroutineCancelledException();
				yield break;
			}

			try
			{
				if (!coroutine.MoveNext())
                {
					yield break;
                }
			}
			catch (Exception e)
			{
				this.e = e;
				yield break;
			}

			object yielded = coroutine.Current;
			if (yielded != null && yielded is T)
			{
				returnVal = (T)yielded;
				yield break;
			}
			else
			{
				yield return coroutine.Current;
			}
		}
	}
}

public class CoroutineCancelledException : Exception
{
    public CoroutineCancelledException() : base("Coroutine was cancelled") { }
}
