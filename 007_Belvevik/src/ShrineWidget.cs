/*
 * Shows either a summary of shrine buffs or the details of one shrine tile, in a widget that is
 * reused for different indexes. SetData and UpdateData both pick the view from the data's mode. In
 * effect view they pass the buff list to ShowBuffs. In normal view, SetData resets the owner area
 * to unoccupied, fills title, position and sprite from the tile, and asks requestDataDelegate for
 * owner data, which Callbacks applies when it answers. The sprite name map is static, so every
 * instance shares the one built by the first Awake.
 */
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility.Locale;
using System;
using System.Collections.Generic;
using Belvevik.Lumberjack;
using UnityEngine;

public class ShrineWidget : MonoBehaviour, IDigitScrollWidget
{

    public enum Mode
    {
        EffectView,
        NormalView
    }



    // callbacks
    ShrineWindow.ShrineDataCall requestDataDelegate;
    ShrineWindow.ViewShrineOnMapCall viewOnMapCallback;
    Tile _shrineTile;

    //Effects
    [SerializeField]
    private GameObject _emptyViewHolder;
    [SerializeField]
    private GameObject _effectViewHolder;

    //Shrine Information
    [SerializeField]
    private GameObject _shrineViewHolder;
    [SerializeField]
    private UILabel _titleLabel;
    [SerializeField]
    private UILabel _effectLabel;
    [SerializeField]
    private UILabel _positionLabel;
    [SerializeField]
    private UILabel _playerLabel;
    [SerializeField]
    private UILabel _allianceLabel;
    [SerializeField]
    private UISprite _shrineImage;
    [SerializeField]
    private SigilSpriteController _sigilSprite;
    [SerializeField]
    private GameObject _playerLabelObj;
    [SerializeField]
    private GameObject _allianceHolder;
    [SerializeField]
    private GameObject _allianceOwnObj;
    [SerializeField]
    private GameObject _allianceOtherObj;
    [SerializeField]
    private UIEventListener _viewOnMapButton;
    [SerializeField]
    private Vector3 _namePosWithAlliance;
    [SerializeField]
    private Vector3 _namePosNoAlliance;
    [SerializeField]
    private ProvinceMapButton _provinceMapButton;
    [SerializeField]
    private UILabel _numEffectsLabel;
    [SerializeField]
    private UILabel _effectsLabel;

    /// <summary>
    /// Shrine count from the previous ShowBuffs call, used to spot a drop to zero.
    /// </summary>
    private int _lastShrineCount = 0;


    /// <summary>
    /// Maps each shrine type to its sprite name; SetData reads it with the indexer, so any type it
    /// shows must be a key here or the lookup throws.
    /// </summary>
    private static Dictionary<ShrineTypes, string> _shrineSpriteHeld;

    private int _index = -1;

    
    public int Index
    {
        get
        {
            return _index;
        }
        set
        {
            // Only a change of index clears the old shrine's text and hides its image, so a reused
            // widget never shows the previous shrine while new data is pending.
            if (value != _index)
            {
                _positionLabel.text = "?";
                _titleLabel.text = "?";
                _shrineImage.enabled = false;
                _effectLabel.text = string.Empty;
                _numEffectsLabel.text = string.Empty;
            }
            _index = value;
            // An index of -1 hides both views, leaving the widget blank.
            if (value == -1)
            {
                _effectViewHolder.SetActive(false);
                _shrineViewHolder.SetActive(false);
            }
        }
    }

    public GameObject GameObject
    {
        get
        {
            return gameObject;
        }
    }

    void Awake()
    {
        // The first instance fills the shared map; later instances find it non-null and skip the
        // fill.
        if (_shrineSpriteHeld == null)
        {
            _shrineSpriteHeld = new Dictionary<ShrineTypes, string>();
            _shrineSpriteHeld.Add(ShrineTypes.OPPRESSION, "shrine_abolition_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.DAMNED, "shrine_damned_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.FAITH, "shrine_life_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.FIRE, "shrine_fire_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.HASTE, "shrine_wind_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.PROTECTION, "shrine_protection_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.STRENGTH, "shrine_strength_occupied");
            _shrineSpriteHeld.Add(ShrineTypes.TOWER, "realm_tower_center");
            _shrineSpriteHeld.Add(ShrineTypes.NW_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.NE_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.SW_WALL, "realm_tower_small");
            _shrineSpriteHeld.Add(ShrineTypes.SE_WALL, "realm_tower_small");
        }
    }

    /// <summary>
    /// Fills owner and alliance once the data request answers; each part is applied only when its
    /// info is present, so a null kingdom or an empty user id keeps the unoccupied text and hidden
    /// sigil set by SetData.
    /// </summary>
    public void Callbacks(string userId, KingdomInfo kingdomInfo, AllianceInfo allianceInfo)
    {
        if (kingdomInfo != null && !string.IsNullOrEmpty(userId))
        {
            _sigilSprite.gameObject.SetActive(true);
            _sigilSprite.SetupSigilOwner(userId, kingdomInfo.Name, true);
            _playerLabel.text = kingdomInfo.Name;
        }
        if (allianceInfo != null)
        {
            _allianceHolder.SetActive(true);
            // Moves the player name to its with-alliance spot; SetData moves it back to the
            // no-alliance spot for each new shrine.
            _playerLabelObj.transform.localPosition = _namePosWithAlliance;
            // Exactly one of the two alliance markers is shown, depending on whether the alliance
            // contains the local player.
            _allianceOwnObj.SetActive(allianceInfo.ContainsPlayer());
            _allianceOtherObj.SetActive(!allianceInfo.ContainsPlayer());
            _allianceLabel.text = allianceInfo.Name;
        }
    }

    void OnViewMapClick(GameObject go)
    {
        if (_shrineTile != null)
        {
            // Passes the widget's index along with the tile's point.
            viewOnMapCallback(_index, _shrineTile.Point);
        }
    }

    public void Init()
    {
    }

    /// <summary>
    /// Appends one buff line to label. Shield buffs show a localized value text; all others show a
    /// signed percent, e.g. Value 0.25 gives ": +25%" and -0.05 gives ": -5%". The bracketed hex
    /// and [-] pairs are NGUI label colour markup.
    /// </summary>
    private void SetBuffText(BuffInfo buffInfo, ref string label)
    {
        string text = "buff_shrine_name_" + buffInfo.GetBuffLocalizationId2();
        label += text.Localize();

        if (buffInfo.ValueType == BuffValueTypes.GIVE_SHIELD)
        {
            label += " [87d700]" + (text + "_value").Localize() + "[-]\n\n";
            return;
        }

        label += ": [87d700]" + (buffInfo.Value > 0 ? "+" : string.Empty) + Math.Round(buffInfo.Value * 100f, 2) + "%[-]\n\n";
    }

    private void ShowBuffs(List<BuffInfo> buffs, int shrineCount)
    {
        // A drop from a positive count to zero only records the zero and returns, so the labels
        // keep showing the previous buff list.
        if (shrineCount == 0 && _lastShrineCount > 0)
        {
            _lastShrineCount = shrineCount;
            return;
        }

        _lastShrineCount = shrineCount;

        _numEffectsLabel.text = shrineCount.ToString();

        string text = string.Empty;
        foreach (var buff in buffs)
        {
            SetBuffText(buff, ref text);
        }
        _effectsLabel.text = text;
    }
    
    /// <summary>
    /// Normal view with a null shrine only switches the visible holder and leaves the old shrine
    /// fields as they were.
    /// </summary>
    public void SetData(object data)
    {
        var rightsidewidgetdata = (ShrineWidgetData)data;

        var effectView = rightsidewidgetdata.mode == Mode.EffectView;
        _effectViewHolder.SetActive(effectView);
        _shrineViewHolder.SetActive(!effectView);
        if (effectView)
        {
            ShowBuffs(rightsidewidgetdata.buffs, rightsidewidgetdata.shrineCount);
            return;
           
        }

        if (rightsidewidgetdata.shrine != null)
        {
            _shrineTile = rightsidewidgetdata.shrine;
            requestDataDelegate = rightsidewidgetdata.requestDataDelegate;
            viewOnMapCallback = rightsidewidgetdata.viewOnMapCallback;

            // Removing before adding keeps the handler attached once when SetData runs again on
            // the same widget.
            _viewOnMapButton.onClick -= OnViewMapClick;
            _viewOnMapButton.onClick += OnViewMapClick;

            // Reset to the unoccupied look first; Callbacks overwrites it only if the owner
            // request returns data.
            _playerLabelObj.transform.localPosition = _namePosNoAlliance;
            _sigilSprite.gameObject.SetActive(false);
            _allianceHolder.SetActive(false);

            _playerLabel.text = "not_occupied".Localize();
            ShrineTileDescriptor shrineDesc = _shrineTile.ConquerableTileData.GetConquerableTileDescriptor<ShrineTileDescriptor>();
            _provinceMapButton.SetCoordinates(_shrineTile.Point);
            _positionLabel.text = _shrineTile.Point.ToFancyString();

            _titleLabel.text = string.Format("shrine_title_{0}", (int)shrineDesc.Type).Localize();
            _shrineImage.enabled = true;
            _shrineImage.spriteName = _shrineSpriteHeld[shrineDesc.Type];

            // Sizes the image to the atlas sprite's inner rect, so each shrine type keeps its own
            // pixel size.
            _shrineImage.width = (int)_shrineImage.atlas.GetSprite(_shrineSpriteHeld[shrineDesc.Type]).inner.width;
            _shrineImage.height = (int)_shrineImage.atlas.GetSprite(_shrineSpriteHeld[shrineDesc.Type]).inner.height;

            // The tower sprite is placed 78 units lower and scaled to 0.5; every other type sits
            // at y 0 with scale 0.6.
            _shrineImage.transform.parent.localPosition = shrineDesc.Type == ShrineTypes.TOWER ? new Vector3(100, -78, 0) : new Vector3(100, 0, 0);
            _shrineImage.transform.parent.localScale = shrineDesc.Type == ShrineTypes.TOWER ? Vector3.one * 0.5f : Vector3.one * 0.6f;

            _effectLabel.text = string.Empty;

            // May answer later; Callbacks then fills in owner and alliance if the row still shows
            // the same shrine.
            Tile requestedTile = _shrineTile;
            requestDataDelegate(_shrineTile, (userId, kingdomInfo, allianceInfo) =>
            {
                if (_shrineTile == requestedTile)
                {
                    Callbacks(userId, kingdomInfo, allianceInfo);
                }
            });
        }
        return;
    }

    /// <summary>
    /// Unlike SetData, this only refreshes the effect view; in normal view it just switches holders
    /// and leaves the shrine fields as they are.
    /// </summary>
    public void UpdateData(object data)
    {
        var rightsidewidgetdata = (ShrineWidgetData)data;

        var effectView = rightsidewidgetdata.mode == Mode.EffectView;
        _effectViewHolder.SetActive(effectView);
        _shrineViewHolder.SetActive(!effectView);
        if (effectView)
        {
            ShowBuffs(rightsidewidgetdata.buffs, rightsidewidgetdata.shrineCount);
            return;

        }
    }
}
