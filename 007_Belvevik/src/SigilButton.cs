/*
 * Shows a kingdom sigil as a clickable button with hover, press and click feedback. Awake wires
 * the listener events and clears the sigil, leaving the collider off. Init, or Start for the
 * player's own sigil, sets up the sprite and calls UpdateHeight, which sizes the collider and clip
 * panel around it. A click moves the map to the kingdom's position unless DefaultClickBehaviour is
 * turned off.
 */
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;

public class SigilButton : MonoBehaviour
{
    [SerializeField]
    private SigilSpriteController _sigil;
    [SerializeField]
    private UIPanel _panel;
    [SerializeField]
    private UIEventListener _buttonListener;
    [SerializeField]
    private BoxCollider _collider;
    [SerializeField]
    private UISprite _hoverBgSprite;
    [SerializeField]
    private Color _normal;
    [SerializeField]
    private Color _hover;
    [SerializeField]
    private Color _pressed;
    [SerializeField]
    private UIDragPanelContents _dragContents;
    [SerializeField]
    private Vector3 _hoverScale = new Vector3(1.05f, 1.05f, 1.0f);
    [SerializeField]
    private Vector3 _normalScale = Vector3.one;

    private KingdomInfo _info;
    /// <summary>
    /// Vertical shift applied while pressed; negative moves the sigil down.
    /// </summary>
    static readonly float HOVER_OFFSET = -2f;

    public bool DefaultClickBehaviour { get; set; }

    public int SigilHeight
    {
        set
        {
            // Changing the height also refits the collider and clip range to the new sprite size.
            _sigil.Height = value;
            UpdateHeight();
        }
    }

    public UIEventListener EventListener { get { return _buttonListener; } }

    public UIPanel SigilPanel { get { return _panel; } }

    public UIDragPanelContents DragContents { get { return _dragContents; } }

    public bool Clickable { get; protected set; }

    void Awake()
    {
        _buttonListener.onHover -= OnSigilHover;
        _buttonListener.onHover += OnSigilHover;
        _buttonListener.onPress -= OnSigilPress;
        _buttonListener.onPress += OnSigilPress;
        _buttonListener.onClick -= OnSigilClick;
        _buttonListener.onClick += OnSigilClick;

        // Clickable starts true, and Init copies it into the collider; only derived classes can
        // change it.
        Clickable = true;
        DefaultClickBehaviour = true;
        Clear();
    }

    void Start()
    {
        if (_sigil.IsOurSigil)
        {
            _sigil.SetupForPlayerKingdom();
            UpdateHeight();
            _collider.enabled = true;
        }
    }

    /// <summary>
    /// Anchors the sprite so its top-left corner sits at the local origin, then makes the collider
    /// twice the sprite's size around the sprite's centre. For example, a 40x40 sprite is placed at
    /// (20,-20), and the collider and panel clip range both become 80x80 centred there.
    /// </summary>
    void UpdateHeight()
    {
        _sigil.Sprite.transform.localPosition = new Vector3(_sigil.Sprite.width * 0.5f, -_sigil.Sprite.height * 0.5f);
        _collider.size = new Vector3(_sigil.Sprite.width * 2f, _sigil.Sprite.height * 2f, 1f);
        _collider.center = new Vector3(_sigil.Sprite.width * 0.5f, -_sigil.Sprite.height * 0.5f, -1f);

        if (_hoverBgSprite != null)
        {
            _hoverBgSprite.transform.localPosition = _collider.center;
        }
        _panel.clipRange = new Vector4(_collider.center.x, _collider.center.y, _collider.size.x, _collider.size.y);
    }

    void OnSigilHover(GameObject go, bool state)
    {
        // The background is shown on enter and hidden on leave; either way its alpha restarts from
        // 0 and tweens to 1 over 0.05 s.
        if (_hoverBgSprite != null)
        {
            _hoverBgSprite.gameObject.SetActive(state);
            _hoverBgSprite.alpha = 0f;
            TweenAlpha.Begin(_hoverBgSprite.gameObject, 0.05f, 1f);           
        }

        if (state)
        {
            TweenColor.Begin(_sigil.Sprite.gameObject, 0.05f, _hover);
            TweenScale.Begin(_sigil.Sprite.gameObject, 0.05f, _hoverScale);
        }
        else
        {
            TweenColor.Begin(_sigil.Sprite.gameObject, 0.05f, _normal);
            TweenScale.Begin(_sigil.Sprite.gameObject, 0.05f, _normalScale);
        }
    }

    void OnSigilPress(GameObject go, bool state)
    {
        if (state)
        {
            TweenColor.Begin(_sigil.Sprite.gameObject, 0.05f, _pressed);
            // The press shift and the release shift cancel out; each is computed from the sigil's
            // own position.
            _sigil.transform.localPosition = new Vector3(_sigil.transform.localPosition.x, _sigil.transform.localPosition.y + HOVER_OFFSET, _sigil.transform.localPosition.z);
        }
        else
        {
            TweenColor.Begin(_sigil.Sprite.gameObject, 0.05f, _hover);
            _sigil.transform.localPosition = new Vector3(_sigil.transform.localPosition.x, _sigil.transform.localPosition.y - HOVER_OFFSET, _sigil.transform.localPosition.z);
        }        
    }

    void OnSigilClick(GameObject go)
    {
        // Clicks do nothing until Init supplies kingdom info or after Clear removes it.
        if (DefaultClickBehaviour == true && _info != null)
        {
           ClientSingleton.ShowMapPoint(_info.Position);
        }
    }

    public void Init( string userId, KingdomInfo info )
    {
        _info = info;
        // The sigil is set up with an empty name; only the user id identifies the owner here.
        _sigil.SetupSigilOwner( userId, string.Empty, true );
        UpdateHeight();
        _collider.enabled = Clickable;
    }

    public void Clear()
    {
        _sigil.ReleaseSprite();
        _info = null;
        // The collider stays off until Init or Start turns it back on, so a cleared button ignores
        // input.
        _collider.enabled = false;
    }
}
