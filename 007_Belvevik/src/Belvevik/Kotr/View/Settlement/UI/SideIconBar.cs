/*
 * Every lifecycle method the UI manager calls on this bar has an empty body, so registering,
 * showing, hiding or caching it changes nothing.
 */
using Belvevik.StateManager.API;
using UnityEngine;


namespace Belvevik.Kotr.View.Settlement.UI
{
    
    public class SideIconBar : MonoBehaviour, IUIManaged
    {
        public void InitUIFromCache(params object[] args)
        {
        }

        public void ShowUI(OnAnimationCompleted callback)
        {
        }

        public void HideUI(OnAnimationCompleted callback)
        {
        }

        public void ReturnUIToCache()
        {
        }
    }
}
