/*
 * Opens and closes a popout holder in step with a radio button on the same object. Checking the
 * button activates the holder and plays the appear tweens forward. Unchecking plays them backward
 * and deactivates the holder when they finish. A click on the settlement background, or any UI
 * panel being shown, also closes it and unchecks the button.
 */
using UnityEngine;
using Belvevik.Kotr.Events;

[RequireComponent (typeof(RadioButton))]
public class ExpandingMenuFromRadioButton :MonoBehaviour 
{
    [SerializeField]
    private GameObject _holder;
    [SerializeField]
    private TweenGroup _appearGroup;
    [SerializeField]
    private UIEventListener _eventListener;

    private RadioButton _button;

	void Awake () 
    {
        _button = gameObject.GetComponent<RadioButton>();
        // Removing before adding keeps one subscription even if this runs more than once.
        _button.onStateChange -= HandleClick;
        _button.onStateChange += HandleClick;
	}

    void Start()
    {
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate -= OnPanelShown;
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate += OnPanelShown;

        Belvevik.Kotr.Events.SettlementControl.OnSettlementBGClicked += HidePopoutMenu;
    }

    void OnDestroy()
    {
        Belvevik.Kotr.Events.SettlementControl.OnSettlementBGClicked -= HidePopoutMenu;
        Belvevik.StateManager.Client.Events.UIStateManagerEvents.OnUIShownDelegate -= OnPanelShown;
    }

    private void HandleClick( bool status, RadioButton rb )
    {
        if (status == true)
        {
            // Drops any pending close callback, so a reverse tween that finishes late cannot
            // deactivate the holder that was just opened.
            _appearGroup.onFinished -= HandleCloseFinished;
            _holder.SetActive(true);
        }
        else
        {
            _appearGroup.onFinished -= HandleCloseFinished;
            // The callback removes itself, so it deactivates the holder once per close.
            _appearGroup.onFinished += HandleCloseFinished;
        }

        _appearGroup.Play(status);
    }

    private void HandleCloseFinished(MonoBehaviour tg)
    {
        _holder.SetActive(false);
        _appearGroup.onFinished -= HandleCloseFinished;
    }

	public void HidePopoutMenu()
    {
        HandleClick(false, _button);
        _button.isChecked = false;
    }

    private void OnPanelShown(string resourceId)
    {
        HidePopoutMenu(); 
    }
}
