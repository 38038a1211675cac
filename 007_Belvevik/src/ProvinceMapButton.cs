/*
 * Shows a province map button in one of two forms. When a map tile belongs to the player's own
 * world, it shows the working button. Otherwise it shows a disabled button labelled with the
 * 1-based id of the world owning the tile, which pops up an explanation when clicked.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;
using Belvevik.Kotr.Utility;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using Belvevik.Kotr.View.Mediators;

public class ProvinceMapButton : Belvevik.Shared.UI.MediatedUi
{

    [SerializeField]
    private GameObject _normalButton;
    [SerializeField]
    private GameObject _disabledButton;
    [SerializeField]
    private UIEventListener _disabledEL;

    [SerializeField]
    private UILabel _disabledBtnLabel;

    [SerializeField]
    private bool _showShortText;

    /// <summary>
    /// The handler is removed before being added, so repeated calls leave exactly one subscription.
    /// </summary>
    protected override void Awoken()
    {
        if (_disabledEL != null)
        {
            _disabledEL.onClick -= DisabledClick;
            _disabledEL.onClick += DisabledClick;
        }
			
    }

    public void SetCoordinates(MapPoint p)
    {
        if (WorldMapService != null)
        {
            // Ownership is checked with tile coordinates, while the world id is looked up from the
            // tile converted to world coordinates; nothing changes if WorldMapService is null.
            MapPoint pixelPoint = MapUtils.TileToWorld(p);
            var isLocalTile = WorldMapService.IsTileInOurWorld(p);

            _normalButton.SetActive(isLocalTile);
            _disabledButton.SetActive(!isLocalTile);

            if (_disabledBtnLabel != null)
            {
                if (!_showShortText)
                {
                    _disabledBtnLabel.text = L10NUtils.Localize("coord_province_long") + " " + (WorldMapService.GetWorldId(pixelPoint) + 1);
                }
                else
                {
                    _disabledBtnLabel.text = L10NUtils.Localize("coord_province_short") + " " + (WorldMapService.GetWorldId(pixelPoint) + 1);
                }
            }
        }
    }

    private void DisabledClick(GameObject go)
    {
        Utilities.ShowAlert(Alert.AlertType.confirmOnly, L10NUtils.Localize("popup_cannot_view_province_title"), L10NUtils.Localize("popup_cannot_view_province"));
    }
}
