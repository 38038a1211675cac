/*
 * Requests each named prefab from an AsyncInstantiator, waits for the whole batch, then parents
 * the results under this object and stacks them vertically.
 */
using System.Collections;
using System.Collections.Generic;
using Belvevik.Kotr.Services;
using UnityEngine;

public class TestAsyncUI : MonoBehaviour
{
	public List<string> thingsToSpawn;

	private IEnumerator Start()
	{
		ClientSingleton singleton = ClientSingleton.Instance;
		UnityLogHandler.Init();
		InstantiationManager test = ClientSingleton.Instance.InstantiationManager;
		AsyncInstantiator spawner = new AsyncInstantiator();
		foreach (string thingy in thingsToSpawn)
		{
			spawner.RequestPrefab(thingy, base.transform);
		}
		yield return StartCoroutine(spawner.InstantiateAsync());
		int index = 0;
		foreach (string thingy2 in thingsToSpawn)
		{
			GameObject gameObject = spawner.PopInstantiated(thingy2);
			if ((bool)gameObject)
			{
				gameObject.transform.parent = base.transform;
				Transform transform = gameObject.transform;
				float x = 0f;
				int num = -61;
				// The index increments after use, so y is -61 times the old index: the first
				// instance sits at 0, the second at -61 and the third at -122. Names that return
				// nothing do not advance it.
				int num2 = index;
				index = num2 + 1;
				transform.localPosition = new Vector3(x, num * num2, 0f);
				gameObject.transform.localScale = Vector3.one;
			}
		}
	}
}
