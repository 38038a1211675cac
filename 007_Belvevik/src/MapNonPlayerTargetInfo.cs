/*
 * Fills an icon, title and description for a commander's non-player target. SetData chooses the
 * case: resource conquerable tiles, other conquerable tiles (shrines and realm walls or towers),
 * or PVE battles. Each handler builds sprite names and localisation keys from the target's type.
 * Any other target leaves the widgets unchanged.
 */
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;
using UnityEngine;
using Belvevik.Shared.Utility;
using System;
using Belvevik.Shared.Utility.Locale;

public class MapNonPlayerTargetInfo : MonoBehaviour
{
    [SerializeField]
    private UISprite _icon;
    [SerializeField]
    private UILabel _title;
    [SerializeField]
    private UILabel _description;

    private static readonly string GATHERING_ICON_PREFIX = "icon-roster_resource-{0}";
    private static readonly string PVE_ICON_PREFIX = "pve_icon_{0}";
    private static readonly string GATHERING_LOC_KEY = "conquerable_tile_{0}";
    private static readonly string SHRINE_LOC_KEY = "shrine_title_{0}";
    private static readonly string SHRINE_ICON = "icon_28px_shrines";
    private static readonly string REALM_TOWER_ICON = "badge_tower";
    private static readonly string RES_TILE_LOC_KEY = "resource_tile_{0}";
    private static readonly string PVE_TITLE_LOC_KEY = "army_marker_pve_title";

    public void SetData(CommanderMapData data)
    {
        // Tile data takes precedence: a conquerable target tile is used even when the battle is
        // PVE.
        if (data.TargetTile != null && data.TargetTile.IsConquerable())
        {
            if (data.TargetTile.ConquerableTileData.Type == ConquerableType.Resource)
            {
                SetForCrt(data);
            }
            else
            {
                SetForShrine(data);
            }
        }
        else if (data.Commander.BattleType == BType.PVE)
        {
            SetForPve(data);
        }
    }

    private void SetForPve(CommanderMapData data)
    {
        // Keys use the lowercased type, for example "STONE" gives the icon "pve_icon_stone". The
        // colour checks compare the original string case-sensitively with the enum names. Any type
        // that does not match exactly falls back to white.
        string resourceType = data.Commander.PveResourceType;
        Utilities.ChangeSprite(_icon, string.Format(PVE_ICON_PREFIX, resourceType.ToLower()));
        _title.text = string.Format(L10NUtils.Localize(PVE_TITLE_LOC_KEY), L10NUtils.LocalizeNumber(data.Commander.PveLevel));
        _description.text = L10NUtils.Localize(string.Format(RES_TILE_LOC_KEY, resourceType.ToLower()));

        if(resourceType.Equals(ResourceTypes.STONE.ToString()))
        {
            _description.color = Utilities.KOTR_STONE_Color;
        }
        else if(resourceType.Equals(ResourceTypes.ORE.ToString()))
        {
            _description.color = Utilities.KOTR_ORE_Color;
        }
        else if (resourceType.Equals(ResourceTypes.FOOD.ToString()))
        {
            _description.color = Utilities.KOTR_FOOD_Color;
        }
        else if (resourceType.Equals(ResourceTypes.TIMBER.ToString()))
        {
            _description.color = Utilities.KOTR_TIMBER_Color;
        }
        else if (resourceType.Equals(ResourceTypes.SILVER.ToString()))
        {
            _description.color = Utilities.KOTR_SILVER_Color;
        }
        else
        {
            _description.color = Color.white;
        }
    }

    private void SetForCrt(CommanderMapData data)
    {
        // The resource enum name is lowercased and shared by the icon, the title key and the
        // description key.
        string conquerableTile = data.TargetTile.ConquerableTileData.GetConquerableTileDescriptor<ResourceTileDescriptor>().Resource.ToString().ToLower();
        Utilities.ChangeSprite(_icon, string.Format(GATHERING_ICON_PREFIX, conquerableTile));
        _title.text = L10NUtils.Localize(string.Format(GATHERING_LOC_KEY, conquerableTile));
        _description.text = L10NUtils.Localize(string.Format(RES_TILE_LOC_KEY, conquerableTile));
        _description.color = Utilities.GetResourceColor(data.TargetTile.ConquerableTileData.GetConquerableTileDescriptor<ResourceTileDescriptor>().Resource);
    }

    private void SetForShrine(CommanderMapData data)
    {
        ShrineTypes shrineType = data.TargetTile.ConquerableTileData.GetConquerableTileDescriptor<ShrineTileDescriptor>().Type;
        // The tower and all four wall types use the realm tower badge. Every other shrine type
        // uses the shrine icon.
        bool isRealmTower = shrineType == ShrineTypes.TOWER
            || shrineType == ShrineTypes.NW_WALL
            || shrineType == ShrineTypes.NE_WALL
            || shrineType == ShrineTypes.SW_WALL
            || shrineType == ShrineTypes.SE_WALL;

        Utilities.ChangeSprite(_icon, isRealmTower ? REALM_TOWER_ICON : SHRINE_ICON);
        // The title key uses the enum's numeric value, not its name.
        _title.text = L10NUtils.Localize(string.Format(SHRINE_LOC_KEY, (int)shrineType));

        // Only the first buff is described. With no buffs the description is cleared to empty.
        string buffText = string.Empty;

        if (data.ShrineBuffs.Count > 0)
        {
            ShrineAttackScreen.SetBuffText(data.ShrineBuffs[0], ref buffText);
        }

        _description.text = buffText;
    }
}
