/*
 * Drives one status tile made of a portrait image, overlays, a progress bar and three text labels.
 * Touch clicks from the serialized listener are raised again through onClick with this button's
 * own GameObject, and selection changes are reported through onSelected. The Enable methods call
 * SetActive only when the child's active state differs from the request, so repeating the same
 * value does nothing. A null or empty sprite name hides the matching image or overlay instead of
 * changing its sprite.
 */
using System;
using UnityEngine;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Shared.UI;
using Belvevik.Shared.Utility;
using Logger = Belvevik.Lumberjack.Logger;

public class StatusButton : MonoBehaviour
{
    public UIEventListener.BoolDelegate onSelected;
    public bool Selectable = true;
    public UIAtlas CommanderAtlas
    {
        get { return _image.atlas; }
        set { _image.atlas = value; }
    }

    [SerializeField]
    private UISprite _image;
    [SerializeField]
    private UISprite _overlay;
    [SerializeField]
    private UISprite _selectedOverlay;
    [SerializeField]
    private UISprite _outOfActionOverlay;
    [SerializeField]
    private SimpleProgressBar _progressBar;
    [SerializeField]
    private UILabel _topText;
    [SerializeField]
    private UILabel _bottomText;
    [SerializeField]
    private UIEventListener _touchEventListener;
    [SerializeField]
    private UIDragPanelContents _dragPanelContents;
    [SerializeField]
    private UnityEngine.BoxCollider _collider;
    [SerializeField]
    private UILabel _middleText;

    public UIEventListener.VoidDelegate onClick;
    private bool _selected;

    // Use this for initialization
    void Awake()
    {
        // Removing the handler first keeps it from ever being attached twice to the listener.
        _touchEventListener.onClick -= HandleTouchClick;
        _touchEventListener.onClick += HandleTouchClick;
    }

    void OnDestroy()
    {
        // Detaches the handler added in Awake so the listener no longer calls into a destroyed
        // button.
        _touchEventListener.onClick -= HandleTouchClick;
    }

    private void HandleTouchClick(GameObject go)
    {
        // The listener's GameObject argument is ignored, so subscribers always receive this
        // button's GameObject.
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    public void EnableCollider(bool enable)
    {
        _collider.enabled = enable;
    }

    public bool Selected
    {
        get
        {
            return _selected;
        }
        // When Selectable is false, any assignment is forced to false. onSelected fires on every
        // assignment, even when the value is unchanged. Only the overlay's enabled flag is set
        // here. EnableSelectedOverlaySprite controls its GameObject, and both must be on for the
        // overlay to show.
        set
        {
            if (Selectable)
            {
                _selected = value;
                _selectedOverlay.enabled = _selected;
            }
            else
            {
                _selected = false;
                _selectedOverlay.enabled = _selected;
            }
            if (onSelected != null)
            {
                onSelected(gameObject, _selected);
            }
        }
    }

    public float Progress
    {
        get { return _progressBar.Progress; }
        set { _progressBar.Progress = value; }
    }

    public void ChangeSelectedOverlaySprite(string texName)
    {
        Belvevik.Shared.Utility.Utilities.ChangeSprite(_selectedOverlay, texName);
    }

    public void ChangeOverlaySprite(string texName)
    {
        if (string.IsNullOrEmpty(texName))
        {
            EnableOverlaySprite(false);
        }
        else
        {
            EnableOverlaySprite(true);
            Belvevik.Shared.Utility.Utilities.ChangeSprite(_overlay, texName);
        }
    }

    public void EnableOverlaySprite(bool enable)
    {
        if (_overlay.gameObject.activeSelf != enable)
        {
            _overlay.gameObject.SetActive(enable);
        }
    }

    public void EnableSelectedOverlaySprite(bool enable)
    {
        if (_selectedOverlay.gameObject.activeSelf != enable)
        {
            _selectedOverlay.gameObject.SetActive(enable);
        }
    }

    public void EnableOutOfActionSprite(bool enable)
    {
        if (_outOfActionOverlay.gameObject.activeSelf != enable)
        {
            _outOfActionOverlay.gameObject.SetActive(enable);
        }
    }

    public void EnableTroopLabel(bool enable)
    {
        if (_bottomText.gameObject.activeSelf != enable)
        {
            _bottomText.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Keeps the RGB of the given color but fixes alpha at 0.5, so opaque red becomes (1, 0, 0,
    /// 0.5).
    /// </summary>
    public void SetProgressColor(Color color)
    {
        var c = new Color(color.r, color.g, color.b, 0.5f);
        _progressBar.SetSpriteColor(c);
    }

    public void SetImageColor(Color c)
    {
        _image.color = c;
    }

    /// <summary>
    /// The tween starts only when the image's current color differs from the target. It runs on
    /// this button's GameObject.
    /// </summary>
    public void TweenImageColor(Color c, float duration)
    {
        if (_image.color != c)
        {
            TweenColor.Begin(gameObject, duration, c);
        }
    }

    /// <summary>
    /// A null or empty name disables the image component rather than clearing its sprite. Any other
    /// name re-enables the image before swapping the sprite.
    /// </summary>
    public void SetImageSprite(string texName)
    {
        if (string.IsNullOrEmpty(texName))
        {
            _image.enabled = false;
        }
        else
        {
            _image.enabled = true;
            Belvevik.Shared.Utility.Utilities.ChangeSprite(_image, texName);
        }
    }

    public void SetTopText(string text)
    {
        _topText.text = text;
    }

    public void SetBottomText(string text)
    {
        _bottomText.text = text;
    }

    public void SetMiddleText(string text)
    {
        _middleText.text = text;
    }

    public void EnableMiddleText(bool enable)
    {
        if (_middleText.gameObject.activeSelf != enable)
        {
            _middleText.gameObject.SetActive(enable);
        }
    }

    /// <summary>
    /// Method is only here to make the changed color bypass the mark as changed in order to prevent rebatching errors
    /// </summary>
    public void SetBottomTextColor(Color color)
    {
        if (_bottomText.color != color)
        {
            _bottomText.color = color;
            _bottomText.MarkAsChanged();
        }
    }

    public UIDragPanelContents GetDragPanelContents()
    {
        return _dragPanelContents;
    }
}
