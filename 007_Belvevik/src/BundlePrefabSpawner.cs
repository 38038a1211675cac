/*
 * On Start, loads the prefab named by _prefabName through the asset bundle manager and
 * instantiates it as a child with zero offset and unit scale.
 */
using UnityEngine;
using Belvevik.Kotr.Services;

public class BundlePrefabSpawner : MonoBehaviour {

	[SerializeField]
	private string _prefabName;

	private void Start() {
		GameObject loaded = ClientSingleton.Instance.AssetBundleManager.LoadAsset(this._prefabName, typeof(GameObject)) as GameObject;
		
		GameObject result = Instantiate(loaded) as GameObject;
		result.transform.parent = this.transform;
		
		result.transform.localPosition = Vector3.zero;
		result.transform.localScale = Vector3.one;
	}
}
