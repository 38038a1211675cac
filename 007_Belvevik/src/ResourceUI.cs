/*
 * Shows a resource amount in a label. Setting Current stores the value and rewrites the label with
 * the localized number, placed inside the localized capacity format when _capacityField is set.
 * Start records the icon's starting scale for GetIconStartScale.
 */
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

public class ResourceUI : MonoBehaviour
{
    public UILabel _valueLabel;
    public UIEventListener _icon;
    public bool startedPulse;

    [SerializeField]
    private bool _capacityField = false;
    private long _current;

    public bool Updating { get; set; }
    public long Current
    {
        get
        {
            return (_current);
        }
        set
        {
            
            _current = value;
            if (_valueLabel)
            {
                if (_capacityField)
                {                   
                    // The localized "resources_capacity" text is used as a format string whose {0}
                    // receives the number.
                    _valueLabel.text = string.Format(L10NUtils.Localize("resources_capacity"), L10NUtils.LocalizeNumber(_current));
                }
                else
                {
                    _valueLabel.text = string.Format("{0}", L10NUtils.LocalizeNumber(_current));
                }
            }
        }
    }

    private Vector3 _iconStartSize;

    public Vector3 GetIconStartScale()
    {
        // Zero vector until Start runs, or always when no icon is assigned.
        return _iconStartSize;
    }

    private Color _startColor;

    public Color GetTextStartColor()
    {
        // Returns white regardless of the label colour recorded in Start.
        return Color.white;
    }

    void Start()
    {
        if (_icon != null)
            _iconStartSize = _icon.gameObject.transform.localScale;

        if (_valueLabel)
            _startColor = _valueLabel.color;
    }
}
