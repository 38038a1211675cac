/*
 * Toggles a panel with a tween group. Any down button plays the tween forward, or plays it back if
 * the panel is already down, and the up button plays it back. The up button is shown and enabled
 * only when a tween finishes in the down state; an up click disables it at once.
 */
using UnityEngine;
using Belvevik.Kotr.Services;

public class ResourcesHolder : MonoBehaviour
{
    [SerializeField]
    private UIEventListener[] _downButtons;

    [SerializeField]
    private UIEventListener _upButton;

    [SerializeField]
    private TweenGroup _tweenGroup;
    
    private bool _isDown;
    private void Awake()
    {
        _upButton.onClick += HandleUpClick;
        
        foreach (var button in _downButtons)
        {
            button.onClick += HandleDownClick;
        }
        
        _upButton.gameObject.SetActive(false);
        _tweenGroup.onFinished += HandleTweenFinished;
    }

    private void HandleUpClick(GameObject go)
    {
        _tweenGroup.Play(false);
        _upButton.enabled = false;
        _isDown = false;
    }

    private void HandleDownClick(GameObject go)
    {
        if (_isDown == false)
        {
            _tweenGroup.Play(true);
            _isDown = true;
        }
        else
        {
            HandleUpClick(null);
        }
    }

    private void HandleTweenFinished(MonoBehaviour tweenGroup)
    {
        _upButton.gameObject.SetActive(_isDown);
        _upButton.enabled = _isDown;
    }
}
