/*
 * Shows the label and hides the icon while the radio button is checked or hovered, and the reverse
 * otherwise.
 */
using UnityEngine;

[RequireComponent(typeof(RadioButton))]
public class ToggleTextAndIconOnRadioButton : MonoBehaviour
{
    [SerializeField]
    private RadioButton _radioButton;
    [SerializeField]
    private UIEventListener _eventListener;
    [SerializeField]
    private GameObject _icon;
    [SerializeField]
    private GameObject _label;

    private bool _prevState = false;

    private void Start()
    {
        _radioButton.onStateChange += HandleStateChange;
        _eventListener.onHover += HandleHover;

        SetState(_radioButton.isChecked || _radioButton.startsChecked);
    }

    private void HandleStateChange(bool state, RadioButton rb)
    {
        SetState(state);
    }

    private void HandleHover(GameObject go, bool state)
    {
        // When hover ends, the label stays if the button is still checked.
        SetState(state || _radioButton.isChecked);
    }

    private void SetState(bool state)
    {
        // _prevState starts false, so an unchecked button sets nothing at Start, and the scene's
        // initial icon and label activity must already match.
        if (state != _prevState)
        {
            _icon.SetActive(!state);
            _label.SetActive(state);
            _prevState = state;
        }
    }
}
