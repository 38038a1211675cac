/*
 * Market entry button. It sets the text above the button and on its label, and SetState shows it
 * either enabled with a white top label or disabled with a red one.
 */
using UnityEngine;

public class MarketButton : MonoBehaviour {

    public UINetworkImageButton _button = null;

    public UISprite _buttonIcon = null;

    public UISprite _topBg = null;
    public UILabel _topLabel = null;
	public UISprite _topIcon = null;

    public void SetTopText(string text)
    {
        _topLabel.text = text;
    }

    public void SetButtonLabelText(string text)
    {
        _button._label.text = text;
    }

    public void SetState(bool enabled)
    {
        _topLabel.color = enabled ? Color.white : Color.red;
        _button.SetState(enabled ? UINetworkImageButton.State.kNormal : UINetworkImageButton.State.kDisabled);
    }
}
