/*
 * An NGUI image button that switches into a busy display when clicked. It turns off the button
 * group and collider and shows an activity animation until OnNetworkActivityComplete is called,
 * or, with useNetworkTimeout, until Update sees the shared timeout pass. The enabled or disabled
 * state is kept in _state. SetState only records a new state while busy, and completion restores
 * the button and then reapplies a disabled state.
 */
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Network Image Button")]
[RequireComponent(typeof(BoxCollider))]
public class UINetworkImageButton : UIImageButton
{
    public GameObject _buttonGroup;
    public UISpriteAnimation _activityAnim;
    public bool useNetworkTimeout = true;
    /// <summary>
    /// Static, so changing it changes the timeout for every instance.
    /// </summary>
    public static float NETWORK_TIMEOUT_SECONDS = 30f;
    public string _disabledSprite;
    public UILabel _label;

    private bool _activityInProgress = false;
    private float _activityStartTime;

    public enum State
    {
        kNormal,
        kDisabled
    }

    private State _state;

    public State GetState()
    {
        return _state;
    }
    public void SetState(State newState)
    {
        // State changes during network activity are only applied once it completes so the
        // activity display is not overwritten; use ForceState to override.
        if (_state == newState || IsNetworkActivityInProgress())
        {
            if (IsNetworkActivityInProgress()) _state = newState;
            return;
        }

        ForceState(newState);
    }
    public void ForceState(State newState)
    {
        _state = newState;
        bool isEnabled = _state == State.kNormal;
        ToggleButtonImage(isEnabled);

        gameObject.GetComponent<BoxCollider>().enabled = isEnabled;
    }

    protected void OnEnable()
    {
        base.OnEnable();
        ToggleButtonImage(_state == State.kNormal);
    }

    private void SetButtonActive(bool active)
    {
        // Toggle button image/state
        gameObject.GetComponent<BoxCollider>().enabled = active;
        _buttonGroup.SetActive(active);
        _activityAnim.gameObject.SetActive(!active);
        if (!active) _activityAnim.Reset();
        ToggleButtonImage(active);
    }
    private void ToggleButtonImage(bool buttonEnabled)
    {
        
        if (!buttonEnabled)
        {
            target.spriteName = _disabledSprite;
        }
        else
        {
            // An enabled button shows the hover sprite if the pointer is already over it, so
            // re-enabling under the cursor shows the hover look.
            target.spriteName = UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite;
        }
        gameObject.collider.enabled = buttonEnabled;

        target.MakePixelPerfect();

        if (_label != null)
        {
            _label.color = buttonEnabled ? Color.white : Color.grey;
        }
        if (gameObject.GetComponent<UIButtonSound>() != null)
        {
            gameObject.GetComponent<UIButtonSound>().enabled = buttonEnabled;
        }
    }

    protected void Update()
    {
        // Time.time is scaled game time, so the 30 second default stretches when timeScale is
        // below 1 and never elapses at 0.
        if (useNetworkTimeout && _activityInProgress && (Time.time - _activityStartTime) > NETWORK_TIMEOUT_SECONDS)
        {
            OnNetworkActivityComplete();
        }
    }

    protected void OnClick()
    {
        // Clicks while busy are ignored. The start time is recorded for the timeout check in
        // Update.
        if (!_activityInProgress)
        {
            _activityInProgress = true;
            _activityStartTime = Time.time;
            ToggleButtonImage(false);

            SetButtonActive(false);
        }
    }

    public bool IsNetworkActivityInProgress()
    {
        return _activityInProgress;
    }

    public void OnNetworkActivityComplete()
    {
        _activityInProgress = false;
        _activityStartTime = 0f;

        SetButtonActive(true);
        // SetButtonActive(true) always shows the enabled look, so a kDisabled state set during the
        // activity is applied here; kNormal needs nothing more.
        if (_state == State.kDisabled) ForceState(_state);
    }
}
