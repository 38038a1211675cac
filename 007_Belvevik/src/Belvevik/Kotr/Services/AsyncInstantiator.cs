using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Belvevik.Kotr.Services
{
    /// <summary>
    /// Three-stage pipeline: queued names, then running Resources.LoadAsync requests, then
    /// instantiated objects waiting for PopInstantiated. All throttling goes through the shared
    /// InstantiationManager.
    /// </summary>
    public class AsyncInstantiator
    {
        /// <summary>
        /// Contains the prefab name and it's parent
        /// </summary>
        class ResourceParentTuple
        {
            public string Name;
            public Transform Parent;
        }

        /// <summary>
        /// Contains the prefab name, parent and an ongoing resource request
        /// </summary>
        class OngoingInstantiatonData
        {
            public string PrefabName;
            public Transform Parent;
            public ResourceRequest OngoingRequest;

            public OngoingInstantiatonData(string prefabName, Transform parent, ResourceRequest ongoingRequest)
            {
                PrefabName = prefabName;
                Parent = parent;
                OngoingRequest = ongoingRequest;
            }
        }

        class InstantiatedData
        {
            public string PrefabName;
            public GameObject InstantiatedObject;

            public InstantiatedData(string prefabName, GameObject instantiatedObject)
            {
                PrefabName = prefabName;
                InstantiatedObject = instantiatedObject;
            }
        }

        /// <summary>
        /// Manages number of loads and instantiations. Allows for throttling if neccessary.
        /// </summary>
        private InstantiationManager _instantiationManager;

        /// <summary>
        /// List of prefabs to be loaded on the next load cycle
        /// </summary>
        private List<ResourceParentTuple> _resourcesToLoad = new List<ResourceParentTuple>();

        /// <summary>
        /// List of currently loading prefabs.
        /// </summary>
        private List<OngoingInstantiatonData> _inprogressLoads = new List<OngoingInstantiatonData>();

        /// <summary>
        /// List of prefabs that have been loaded. Call PopInstantiated to see if item was instantiated. If instantiated, will receive back instantiated item.
        /// </summary>
        private List<InstantiatedData> _instantiatedObjects = new List<InstantiatedData>();

        /// <summary>
        /// Instantiator constructor. Complies with regular Mono lifecycle.
        /// </summary>
        public AsyncInstantiator()
        {
            _instantiationManager = ClientSingleton.Instance.InstantiationManager;
        }

        ~AsyncInstantiator()
        {
            _instantiationManager = null;
        }

        /// <summary>
        /// This call requests a resource to be loaded and then instantiated.
        /// NOTE: Items do not pop out in the order you requested them in.
        /// </summary>
        public void RequestPrefab(string prefabName, Transform parent = null)
        {
            // internal startIntaitation to trigger the prefab to load, thus limitng resrouce spam
            _resourcesToLoad.Add(new ResourceParentTuple() { Name = prefabName, Parent = parent });
        }

        /// <summary>
        /// Call this repeatedly to check to see if an item has been instantiated. Null if item wasn't instantiated yet.
        /// </summary>
        public GameObject PopInstantiated(string prefabName)
        {
            // Returns the first match in completion order. Duplicate names pop one per call. It
            // returns right after RemoveAt, so the index is never reused.
            for (var itemIndex = 0; itemIndex < _instantiatedObjects.Count; itemIndex++)
            {
                if (_instantiatedObjects[itemIndex].PrefabName == prefabName)
                {
                    GameObject result = _instantiatedObjects[itemIndex].InstantiatedObject;
                    _instantiatedObjects.RemoveAt(itemIndex);
                    return result;
                }
            }

            return null;
        }

        public int InstantiatedItemsCount
        {
            get { return _instantiatedObjects.Count; }
        }


        /// <summary>
        /// This is the 'runner' method to be called from monobehavior
        /// </summary>
        public IEnumerator InstantiateAsync()
        {
            List<ResourceParentTuple> toRemove = new List<ResourceParentTuple>();
            List<OngoingInstantiatonData> toRemoveOngoing = new List<OngoingInstantiatonData>();

            // The coroutine ends once both lists are empty. Prefabs requested after that are not
            // handled until InstantiateAsync is started again.
            while (_resourcesToLoad.Count > 0 || _inprogressLoads.Count > 0)
            {
                // Loads still running count against this frame's load budget before any new load
                // starts, so slow loads limit how many new ones begin.
                for (int i = 0; i < _inprogressLoads.Count; ++i)
                {
                    if (!_inprogressLoads[i].OngoingRequest.isDone)
                    {
                        _instantiationManager.NotifyLoadInProgress();
                    }
                }

                toRemove.Clear();
                // Queued prefabs start in request order. The loop stops at the first refusal, so
                // later entries never jump ahead of earlier ones.
                for (int i = 0; i < _resourcesToLoad.Count; ++i)
                {
                    if (_instantiationManager.CanTriggerLoad)
                    {
                        _instantiationManager.NotifyLoadInProgress();
                        _inprogressLoads.Add(new OngoingInstantiatonData(_resourcesToLoad[i].Name,
                            _resourcesToLoad[i].Parent,
                            Resources.LoadAsync(_resourcesToLoad[i].Name)));
                        toRemove.Add(_resourcesToLoad[i]);
                    }
                    else
                    {
                        break;
                    }
                }
                // Entries are removed after the loop, because removing while indexing forward
                // would skip entries.
                for (int i = 0; i < toRemove.Count; ++i)
                {
                    _resourcesToLoad.Remove(toRemove[i]);
                }


                toRemoveOngoing.Clear();
                for (int i = 0; i < _inprogressLoads.Count; ++i)
                {
                    // The budget is checked per finished load. Finished loads beyond the
                    // instantiation budget wait for a later frame.
                    if (_inprogressLoads[i].OngoingRequest.isDone && _instantiationManager.CanTriggerInstantiation)
                    {
                        _instantiationManager.NotifyInstantiationInProgress();
                        if (_inprogressLoads[i].OngoingRequest.asset != null)
                        {
                            // The explicit cast throws InvalidCastException if the loaded asset is
                            // not a GameObject.
                            GameObject go = (GameObject) Object.Instantiate(_inprogressLoads[i].OngoingRequest.asset);
                            // A null parent leaves the object at the scene root. Setting
                            // transform.parent keeps its world position.
                            go.transform.parent = _inprogressLoads[i].Parent;
                            _instantiatedObjects.Add(new InstantiatedData(_inprogressLoads[i].PrefabName, go));
                            toRemoveOngoing.Add(_inprogressLoads[i]);
                        }
                        else
                        {
                            Debug.LogError("AsyncInstantiator cannot find prefab name: " + _inprogressLoads[i].PrefabName);
                            toRemoveOngoing.Add(_inprogressLoads[i]);
                        }
                    }
                }
                for (int i = 0; i < toRemoveOngoing.Count; ++i)
                {
                    _inprogressLoads.Remove(toRemoveOngoing[i]);
                }

                // One pass per frame.
                yield return null;
            }
            yield break;
        }
    }
}
