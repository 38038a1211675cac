/*
 * Shows a text label on the map with an animation, and hides it through the UI state manager after
 * a timeout. InitUIFromCache sets the text and the timeout from its arguments, and HideUI cancels
 * the pending hide.
 */
using UnityEngine;

using Belvevik.Kotr.Controller;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.StateManager.API;
using Belvevik.Shared.UI;
using Logger = Belvevik.Lumberjack.Logger;

public class MapLabel : MonoBehaviour, IUIManaged
{
    [SerializeField]
    private UILabel _label;
    [SerializeField]
    private UISpriteAnimation _anim;
    [SerializeField]
    private float _timeout = 5.0f; // default to 5 seconds

    public float Timeout
    {
        get { return _timeout; }
        set
        {
            _timeout = value;
            // The animation shows for any non-zero timeout, negative ones included, but only a
            // positive timeout schedules the automatic hide. A timeout of zero keeps the label up
            // with no animation.
            _anim.gameObject.SetActive((!Mathf.Approximately(_timeout, 0.0f)));
            if (_timeout > 0.0f)
            {
                Invoke("HideOnTimeout", _timeout);
            }
        }
    }

    public string LabelText
    {
        set { _label.text = value; }
    }

    private void HideOnTimeout()
    {
        ClientSingleton.Instance.UIStateManager.HideUI(gameObject);
    }

    public void InitUIFromCache(params object[] args)
    {
        LabelText = (string)args[0];
        Timeout = (float)args[1];
    }

    public void ShowUI(OnAnimationCompleted callback)
    { }

    public void HideUI(OnAnimationCompleted callback)
    {
        CancelInvoke("HideOnTimeout");
    }

    public void ReturnUIToCache()
    {}
}
