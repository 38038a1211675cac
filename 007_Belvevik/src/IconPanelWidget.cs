/*
 * Fits a clipping panel, and a box collider if one is present, to the size of one icon sprite,
 * offset by the icon's pivot. The icon rectangle is measured in Awake and again whenever the
 * sprite or atlas changes. RefreshClipRegion turns that rectangle into the panel's clip range.
 * Setting _repositionNow requests one refresh on the next Update.
 */
using UnityEngine;

[RequireComponent (typeof(UIPanel))]
public class IconPanelWidget : MonoBehaviour
{
    // The icon to build the panel around
    public UISprite _icon;
    public bool _repositionNow = false;
    private UIPanel _panel;
    /// <summary>
    /// Cached icon size; only its width and height feed the clip range, so it is stale if the icon
    /// is resized without SetIcon or SetIconAtlas.
    /// </summary>
    private Rect _iconRect;

    protected virtual void Awake()
    {
        _iconRect = CalcIconRect();
        _panel = gameObject.GetComponent<UIPanel>();
    }

    protected virtual void Start()
    {
        RefreshClipRegion();
    }

    protected virtual void Update()
    {
        if(_repositionNow == true)
        {
           RefreshClipRegion();
            _repositionNow = false;
        }
    }

    private Rect CalcIconRect()
    {
        return new Rect(_icon.transform.localPosition.x,
                        _icon.transform.localPosition.y,
                        _icon.width, 
                        _icon.height);
    }

    /// <summary>
    /// Returns offset x, offset y, width and height; e.g. a 100 by 60 icon with a Bottom pivot
    /// gives (50, -60, 100, 60), and a pivot not listed leaves the offset at zero.
    /// </summary>
    private Vector4 CalcClippingRect()
    {
        float x = 0;
        float y = 0;
        float width = _iconRect.width;
        float height = _iconRect.height;

        switch( _icon.pivot )
        {
            case UIWidget.Pivot.Bottom:
                x = width * 0.5f;
                y = -height;
                break;
            case UIWidget.Pivot.BottomLeft:
                x = 0;
                y = -height;
                break;
            case UIWidget.Pivot.BottomRight:
                x = width;
                y = -height;
                break;
            case UIWidget.Pivot.Center:
                x = 0;
                y = 0;
                break;
            case UIWidget.Pivot.Left:
                x = 0;
                y = -height * 0.5f;
                break;
            case UIWidget.Pivot.Right:
                x = width;
                y = -height * 0.5f;
                break;
            case UIWidget.Pivot.Top:
                x = width * 0.5f;
                y = 0;
                break;
            case UIWidget.Pivot.TopLeft:
                x = 0;
                y = 0;
                break;
            case UIWidget.Pivot.TopRight:
                x = width;
                y = 0;
                break;
        }

        return new Vector4(x, y, width, height);
    }

    public void RefreshClipRegion()
    {
        // A panel without clipping keeps its range, and the collider is left untouched as well.
        if(_panel.clipping == UIDrawCall.Clipping.None)
        {
            return;
        }

        _panel.clipRange = CalcClippingRect();

        BoxCollider boxCollider = gameObject.GetComponent<BoxCollider>();
        if (boxCollider != null)
        {
            // The collider copies the clip center and size but keeps its own depth values.
            boxCollider.center = new Vector3(_panel.clipRange.x, _panel.clipRange.y, boxCollider.center.z);
            boxCollider.size = new Vector3(_panel.clipRange.z, _panel.clipRange.w, boxCollider.size.z);
        }
    }

    public void SetIconAtlas(UIAtlas atlas )
    {
        _icon.atlas = atlas;
        _iconRect = CalcIconRect();
        RefreshClipRegion();
    }

    public void SetIcon(string spriteName)
    {
        // The rectangle is measured again after the sprite change, so the clip uses the new
        // sprite's size.
        _icon.spriteName = spriteName;
        _iconRect = CalcIconRect();
        RefreshClipRegion();
    }


}
