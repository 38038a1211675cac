/*
 * A fading button whose alpha drives its label, its background and whether it can be clicked:
 * SetAlpha applies the value to both widgets, and LateUpdate enables the required BoxCollider only
 * while alpha is above zero.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class ProducerCollectButton : MonoBehaviour {
    public float _alpha;
    public bool Showing { get; set; }
    public UILabel _label;
    public UISprite _btnBackground;
    public ButtonType _buttonType;
    
    [System.Serializable]
    public enum ButtonType
    {
        FooterButton,
        SettlementButton
    }

    private BoxCollider _collider;

    private void Start() {
        _collider = GetComponent<BoxCollider>();
        Showing = false;
    }
    
    public void SetAlpha(float alpha)
    {
        _alpha = alpha;
        _label.alpha = alpha;
        _btnBackground.alpha = alpha;
    }

    private void LateUpdate()
    {
        _collider.enabled = _alpha > 0;
    }

    public bool IsVisible()
    {
        return _alpha > 0f;
    }
}
