/*
 * Lazily instantiates the serialized prefab once as a child of this object, copies this object's
 * layer onto the new root, and returns a requested component from that cached instance. A
 * coroutine can set a layer on an object and its descendants one frame later.
 */
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using System.Collections;
using UnityEngine;

/// <summary>
/// Use in ngui
/// </summary>
[ExecuteInEditMode]
public class PrefabInstantiator : MonoBehaviour 
{
    [SerializeField]
    private GameObject _prefabToInstantiate;

    [SerializeField]
    private bool _refreshNow;

    private GameObject _object;

    public GameObject Object
    {
        get
        {
            return _object;
        }
    }

    public T InstantiatePrefab<T>() where T : Component
    {
        if (_object == null && _prefabToInstantiate != null)
        {
            _object = Utilities.InstantiatePrefab(_prefabToInstantiate, this.gameObject, true);

            _object.layer = gameObject.layer;
        }

        return _object.GetComponent<T>();
    }

    private IEnumerator SetLayerRecursively(GameObject go, int layerNumber)
    {
        yield return null;

        // Children are changed only when the root's layer differs, so a root already on that layer
        // leaves its descendants untouched.
        if (go.layer != layerNumber)
        {
            go.layer = layerNumber;

            foreach (var trans in go.GetComponentsInChildren<Transform>(true))
            {
                trans.gameObject.layer = layerNumber;
            }
        }
    }
}
