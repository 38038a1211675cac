/*
 * Forwards clicks from this object's UIEventListener to the screen manager's fullscreen toggle;
 * removing before adding keeps a single subscription.
 */
using UnityEngine;
using Belvevik.Kotr.Services;

public class ToggleFullscreen : MonoBehaviour
{
    private UIEventListener _listener;

    private void Start()
    {
        _listener = GetComponent<UIEventListener>();
        _listener.onClick -= ToggleFullscreenWithAspectRatio;
        _listener.onClick += ToggleFullscreenWithAspectRatio;
    }

    private void ToggleFullscreenWithAspectRatio(GameObject go)
    {
        ClientSingleton.Instance.ScreenManager.ToggleFullscreenWithAspectRatio();
    }
}
