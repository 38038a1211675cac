using Belvevik.StateManager.API;
using UnityEngine;

/// <summary>
/// Class: Blank  U I Managed Implementation
/// 
/// Provides empty mediator behavior hooks for easing and hiding in our UI system.
/// </summary>
public class BlankIUIManagedImpl : MonoBehaviour, IUIManaged 
{
    public void InitUIFromCache(params object[] args) {}
    /// <summary>
    /// The callback is never invoked, so anything waiting for show or hide completion is not
    /// notified.
    /// </summary>
    public void ShowUI(OnAnimationCompleted callback) {}
	public void HideUI(OnAnimationCompleted callback) {}
    public void ReturnUIToCache() {}
}
