/*
 * Minimal managed UI: showing and hiding only switch the GameObject's active state, and caching
 * has nothing to set up or release.
 */
using Belvevik.StateManager.API;
using UnityEngine;
using Belvevik.Kotr.Services;

public class HeaderHudMoreInfo : MonoBehaviour, IUIManaged
{
    public void InitUIFromCache(params object[] args)
    {

    }

    public void ShowUI(OnAnimationCompleted callback)
    {
        gameObject.SetActive(true);
    }

    public void HideUI(OnAnimationCompleted callback)
    {
        gameObject.SetActive(false);
    }

    public void ReturnUIToCache()
    {
        
    }
}
