/*
 * Swaps among normal, hover and disabled sprites by toggling their game objects from Start, from
 * the Disabled setter and on hover messages.
 */
using UnityEngine;

public class HoverImage : MonoBehaviour
{
    public UISprite _normalImage;
    public UISprite _hoverImage;
    public UISprite _disabledImage;
    public bool _disabled = false;
    
    public bool Disabled
    { 
        set
        { 
            _disabled = value;
            _hoverImage.gameObject.SetActive(false);
            _disabledImage.gameObject.SetActive(_disabled);
            _normalImage.gameObject.SetActive(!_disabled);
        }

        get { return _disabled; }
    }
    
    void Start ()
    {
        _hoverImage.gameObject.SetActive(false);
        _disabledImage.gameObject.SetActive(_disabled);
        _normalImage.gameObject.SetActive(!_disabled);
    }
    
    void OnHover (bool isOver)
    {
        // When disabled, only the disabled image shows; otherwise isOver picks hover or normal,
        // e.g. true shows the hover image alone.
        _hoverImage.gameObject.SetActive(!_disabled && isOver);
        _disabledImage.gameObject.SetActive(_disabled);
        _normalImage.gameObject.SetActive(!isOver && !_disabled);
    }
}
