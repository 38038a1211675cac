/*
 * Shows a name in upper case, optionally with a unit-type icon that is sized to its atlas sprite.
 */
using UnityEngine;
using Belvevik.Shared.Utility;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;

public class NameInfoWidget : MonoBehaviour {
	[SerializeField] private UILabel _name;
	[SerializeField] private UISprite _icon;
	[SerializeField] private UIEventListener _infoButton;

    /// <summary>
    /// Filled with the lower-cased enum name; Dragonborn gives "icon_16px_dragonborn".
    /// </summary>
    public static string UNIT_TYPE_ICON_PREFIX = "icon_16px_{0}";

    public UIEventListener InfoButtonListener {
		get {
			return _infoButton;
		}
	}

    public void Init(string name, UnitSpec.UnitType type) {
        _name.text = name.ToUpperDigit();

        _icon.gameObject.SetActive(true);
        // Structure and Great_Hall use the Dragonborn icon.
        type = type == UnitSpec.UnitType.Structure || type == UnitSpec.UnitType.Great_Hall ? UnitSpec.UnitType.Dragonborn : type;
        Utilities.ChangeSprite(_icon, string.Format(UNIT_TYPE_ICON_PREFIX, type.ToString().ToLower()));
        // The icon takes the sprite's outer size, rounded up. If the sprite is missing, the
        // Dragonborn sprite name is assigned directly. If that is missing too, the size is left
        // unchanged.
        if(_icon.atlas.GetSprite(_icon.spriteName) != null) {
            _icon.width = Mathf.CeilToInt(_icon.atlas.GetSprite(_icon.spriteName).outer.width);
            _icon.height = Mathf.CeilToInt(_icon.atlas.GetSprite(_icon.spriteName).outer.height);
        } else {
            _icon.spriteName = string.Format(UNIT_TYPE_ICON_PREFIX, UnitSpec.UnitType.Dragonborn.ToString().ToLower());
            if(_icon.atlas.GetSprite(_icon.spriteName) != null) {
                _icon.width = Mathf.CeilToInt(_icon.atlas.GetSprite(_icon.spriteName).outer.width);
                _icon.height = Mathf.CeilToInt(_icon.atlas.GetSprite(_icon.spriteName).outer.height);
            }
        }
    }

    /// <summary>
    /// The name-only variant hides the icon.
    /// </summary>
    public void Init(string name) {
        _name.text = name.ToUpperDigit();
        _icon.gameObject.SetActive(false);
    }
}
