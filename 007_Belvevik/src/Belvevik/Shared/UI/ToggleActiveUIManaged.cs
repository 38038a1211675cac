/*
 * Implements the UI-managed contract by just activating or deactivating this GameObject; the cache
 * hooks do nothing, and show/hide never invoke the callback they receive.
 */
using UnityEngine;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;

namespace Belvevik.Shared.UI
{
    public class ToggleActiveUIManaged : MonoBehaviour, IUIManaged
    {
        public void InitUIFromCache(params object[] args)
        {}

        public void ShowUI(OnAnimationCompleted callback)
        {
            gameObject.SetActive(true);
        }

        public void HideUI(OnAnimationCompleted callback)
        {
            gameObject.SetActive(false);
        }

        public void ReturnUIToCache()
        {}
    }
}
