/*
 * Renders a resource tile on the world map: the resource ground sprite, a level badge chosen by
 * resource type and occupancy, the level number as text, and the occupier's sigil. Per-type sprite
 * names sit in three static dictionaries, and their sprites go into a static cache filled on the
 * first construction. UpdateContents applies occupancy changes and tells the caller whether
 * kingdom info should be requested. KingdomInfoRecievedCallback then stores that info and sets
 * DirtyKingdomInfoDisplayed, which the end of GenerateMeshData clears again. The sigil is
 * requested on each sigil pass while the tile is occupied and zoomed in, and SetSigilCallBack
 * fills the data that pass draws.
 */
using System.Collections.Generic;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

public class DigitCRTTile : DigitBaseTile
{
    /// <summary>
    /// Set from the occupier ID; a null occupier at construction leaves it null.
    /// </summary>
    public string UserID;
    #region Contents

    private ResourceTypes _resourceType;
    private int           _level;
    private bool          _occupied;
    private string        _occupierUserId;
    
    private Belvevik.Kotr.Model.KingdomInfo _kingdomInfo;
    private DigitBaseTile.CachedSpriteData    sigilSpriteData;

    #endregion

    #region Static Resources

    /// <summary>
    /// Shared by every DigitCRTTile; sprites come from the atlas of the first tile constructed.
    /// </summary>
    protected static Dictionary<string, DigitBaseTile.CachedSpriteData> _cachedSpriteData    = null;
    /// <summary>
    /// Maps each of the five resource types to a sprite name; any other ResourceTypes value has no
    /// entry and makes the lookups in GenerateMeshData throw.
    /// </summary>
    protected static Dictionary<ResourceTypes, string>  _resourceSpriteNames   = null;
    protected static Dictionary<ResourceTypes, string>  _resourceMarkerFree    = null;
    protected static Dictionary<ResourceTypes, string>  _resourceMarkerOccupied= null;
        
    #endregion

    /// <summary>
    /// Set true whenever kingdom info arrives and false at the end of every GenerateMeshData call,
    /// whatever the material.
    /// </summary>
    public bool DirtyKingdomInfoDisplayed;
    
    /// <summary>
    /// Badge and text offset used when zoomed in; below zoomLevelNormalized 0.2 it is replaced by
    /// zero.
    /// </summary>
    private static readonly Vector3 zoomedInMarkerPos = new Vector3(50, -24, 0);
    private static readonly Vector3 zoomedInMarkerTextPos = new Vector3(-10, 11, 0);

    /// <summary>
    /// Text glyph geometry kept between frames and rebuilt only when ReRenderText is true.
    /// </summary>
    private BetterList<Vector3> _fontVerts = new BetterList<Vector3>();
    private BetterList<Vector2> _fontUvs = new BetterList<Vector2>();

    /// <summary>
    /// Measured once, the first time the text is built; a value of zero means not yet measured.
    /// </summary>
    private Vector2 levelSize = Vector2.zero;

    /// <summary>
    /// A separate fade for the sigil, so the sigil can fade in after gaps even while the tile's own
    /// alpha is full.
    /// </summary>
    private AlphaLerp _sigilAlphaLerp = new AlphaLerp();

    public DigitCRTTile(ResourceTypes type, int level, string occupierUserId, bool occupied, MapPoint tilePos, MapPoint gridUpperLeft, UnityEngine.Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
        : base(tilePos, gridUpperLeft, fontMat, spriteAtlas, sigilAtlas)
    {
        _resourceType   = type;
	    _level          = level;
        _occupied       = occupied;
        _occupierUserId = occupierUserId;

        if (occupierUserId != null)
        {
            UserID      = occupierUserId;
        }

        // Each name dictionary is filled, and its sprites cached, only while it is still null, so
        // the cache is populated once by the first instance.
        if (_cachedSpriteData == null)
        {
            _cachedSpriteData       = new Dictionary<string, DigitBaseTile.CachedSpriteData>();
        }

        if (_resourceSpriteNames == null)
        {
            _resourceSpriteNames = new Dictionary<ResourceTypes, string>();
            _resourceSpriteNames.Add(ResourceTypes.FOOD, "resource_tile_food");
            _resourceSpriteNames.Add(ResourceTypes.ORE, "resource_tile_ore");
            _resourceSpriteNames.Add(ResourceTypes.SILVER, "resource_tile_silver");
            _resourceSpriteNames.Add(ResourceTypes.STONE, "resource_tile_stone");
            _resourceSpriteNames.Add(ResourceTypes.TIMBER, "resource_tile_timber");                

            foreach (var atlasName in _resourceSpriteNames.Values)
            {
                CreateCachedSpriteData(atlasName, SpriteAtlas);
            }
        }

        if (_resourceMarkerFree == null)
        {
            _resourceMarkerFree = new Dictionary<ResourceTypes, string>();
            _resourceMarkerFree.Add(ResourceTypes.FOOD, "map_ct_level_food_unoccupied");
            _resourceMarkerFree.Add(ResourceTypes.ORE, "map_ct_level_ore_unoccupied");
            _resourceMarkerFree.Add(ResourceTypes.SILVER, "map_ct_level_silver_unoccupied");
            _resourceMarkerFree.Add(ResourceTypes.STONE, "map_ct_level_stone_unoccupied");
            _resourceMarkerFree.Add(ResourceTypes.TIMBER, "map_ct_level_timber_unoccupied");

            foreach (var atlasName in _resourceMarkerFree.Values)
            {
                CreateCachedSpriteData(atlasName, SpriteAtlas);
            }
        }

        if (_resourceMarkerOccupied == null)
        {
            _resourceMarkerOccupied = new Dictionary<ResourceTypes, string>();
            _resourceMarkerOccupied.Add(ResourceTypes.FOOD, "map_ct_level_food_occupied");
            _resourceMarkerOccupied.Add(ResourceTypes.ORE, "map_ct_level_ore_occupied");
            _resourceMarkerOccupied.Add(ResourceTypes.SILVER, "map_ct_level_silver_occupied");
            _resourceMarkerOccupied.Add(ResourceTypes.STONE, "map_ct_level_stone_occupied");
            _resourceMarkerOccupied.Add(ResourceTypes.TIMBER, "map_ct_level_timber_occupied");

            foreach (var atlasName in _resourceMarkerOccupied.Values)
            {
                CreateCachedSpriteData(atlasName, SpriteAtlas);
            }
        }
    }

    /// <summary>
    /// Restarts the fade when no kingdom info was held yet, drops the sigil when the ID is empty,
    /// the info is null or the ID differs from UserID, and always stores the info and marks it
    /// dirty.
    /// </summary>
    public void KingdomInfoRecievedCallback(string userId, Belvevik.Kotr.Model.KingdomInfo kingdomInfo)
    {
        if (_kingdomInfo == null)
        {
            // swap out these lines if you don't want to blend in the name
            alpha      = blendingIn ? alpha : 0f;
            blendingIn = true;
        }

        if (string.IsNullOrEmpty(userId) || kingdomInfo == null || (!string.IsNullOrEmpty(UserID) && userId != UserID))
        {
            sigilSpriteData = null;
            Logger.LogUi(LogLevel.DEBUG, "KingdomInfoRecievedCallback userID changed");
        }

        _kingdomInfo           = kingdomInfo;
        DirtyKingdomInfoDisplayed = true;
    }

    public override void ReleaseSigilSprite()
    {
        if (_kingdomInfo != null && sigilSpriteData != null)
        {
            sigilSpriteData = null;
        }
    }

    /// <summary>
    /// Returns true when the caller should fetch kingdom info: on a change to a non-null occupier,
    /// or whenever an occupier is set but no info is held yet. Losing occupancy clears the sigil.
    /// </summary>
    public bool UpdateContents(string occupierUserId, bool occupied)
    {
        bool requestKingdomInfo = false;
        if(occupied!=_occupied)
        {
            _occupied = occupied;
            if (!_occupied)
            {
                sigilSpriteData = null;
            }
        }

        // This runs whenever the occupier changes, including a tile that had none and is later
        // given one.
        if (_occupierUserId != occupierUserId)
        {
            _occupierUserId = occupierUserId;

            if (_occupierUserId != null)
            {
                UserID = _occupierUserId;
                requestKingdomInfo = true;
                Logger.LogUi(LogLevel.DEBUG, "UpdateContents requestKingdomInfo");
            }

            sigilSpriteData = null;
            UserID = null;
        }

        // While kingdom info is still missing, every call returns true, so the caller keeps
        // requesting until KingdomInfoRecievedCallback stores it.
        if (_occupierUserId != null && _kingdomInfo == null)
        {
            requestKingdomInfo = true;
            sigilSpriteData = null;
            UserID = _occupierUserId;
        }

        return requestKingdomInfo;
    }

    private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
    {
        CachedSpriteData cache = new CachedSpriteData();
        cache.FillData(atlas.GetSprite(spriteName), atlas);
        _cachedSpriteData.Add(spriteName, cache);
    }

    #region Rendering Functions

    /// <summary>
    /// The ground sprite sits at the tile's grid position and is not scaled by zoom; it is skipped
    /// when fewer than five slots remain.
    /// </summary>
    private void RenderWorld(ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
    {
        CachedSpriteData sprite = _cachedSpriteData[_resourceSpriteNames[_resourceType]];
        if (index + 4 < maxIndex)
        {
            for (int i = 0; i < 4; i++)
            {
                UvBuffer[index] = sprite.uvs[i];
                vertBuffer[index] = (GridRelativeWorldPos + sprite.vertices[i])/1000.0f;
                colorBuffer[index] = spriteColor;
                index++;
            }
        }
    }

    #endregion

    #region DigitBaseTile Overrides

    public override void GenerateMeshData(Material material, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
    {
        // Recomputed from TilePosition and GridUpperLeft on every call.
        GridRelativeWorldPos = new Vector3(TilePosition.X - GridUpperLeft.X, -(TilePosition.Y - GridUpperLeft.Y), 0) * TilePixelWidth;
        
        Vector3 renderPosition = zoomedInMarkerPos;

        if (zoomLevelNormalized < 0.2f)
        {
            renderPosition = Vector3.zero;
        }

        // Resets spriteColor from the blend alpha, and all three passes use that color.
        UpdateBlending();

        if (material == FontMaterial)
        {
            // The level text is built at size 14 and measured once for centering.
            if (ReRenderText)
            {
                _fontVerts.Clear();
                _fontUvs.Clear();
                TileTextRenderer.finalSize = 14;
                TileTextRenderer.Print(string.Empty + _level, _fontVerts, _fontUvs);
                if (levelSize == Vector2.zero)
                {
                    levelSize = TileTextRenderer.CalculatePrintedSize(string.Empty + _level);
                }
            }

            // The text is written whole or not at all, depending on whether every glyph vertex
            // fits.
            if (index + _fontVerts.size < maxIndex)
            {
                for (int i = 0; i < _fontVerts.size; i++)
                {
                    // Offsets are divided by zoomLevel so they shrink as zoomLevel grows. The x
                    // term centers the text in a 20-unit slot, so a width of 12 shifts it by 4,
                    // and z −21 separates the text from the badge at −20 and the sigil at −22.
                    vertBuffer[index]    = (GridRelativeWorldPos + (renderPosition + _fontVerts[i]/zoomLevel) + zoomedInMarkerTextPos/zoomLevel + new Vector3((20f - levelSize.x)*0.5f, 0f, 0f)/zoomLevel +  new Vector3(0f, 0f, -21f)) / 1000f;
                    UvBuffer[index]     = _fontUvs[i];
                    colorBuffer[index]  = spriteColor;
                    index++;
                }
            }

            // Cleared even when the text did not fit, so the cached glyphs are reused on later
            // frames.
            ReRenderText = false;
        }
        else if (material == SpriteMaterial)
        {
            RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);

            if (index + 4 < maxIndex)
            {
                // The badge sprite depends on whether the tile is currently occupied.
                var beautySprite = _cachedSpriteData[_occupied ? _resourceMarkerOccupied[_resourceType] : _resourceMarkerFree[_resourceType]];

                for (int i = 0; i < 4; i++)
                {
                    vertBuffer[index] = (GridRelativeWorldPos + (renderPosition + beautySprite.vertices[i]/zoomLevel) + new Vector3(0f, 0f, -20f))/1000.0f;
                    UvBuffer[index] = beautySprite.uvs[i];
                    colorBuffer[index] = spriteColor;
                    index++;
                }
            }
        }
        else if (material == SigilMaterial && _occupied && _occupierUserId != null && zoomLevelNormalized > 0.5f)
        {
            // Reached only when the tile is occupied, has an occupier ID and zoomLevelNormalized
            // is above 0.5; the sigil is requested on every such pass.
            ClientSingleton.Instance.SigilManager.RequestSigil(_occupierUserId, SetSigilCallBack);

            if (sigilSpriteData != null && index + 4 < maxIndex)
            {
                // The sigil alpha is the tile's blend alpha times the sigil's own fade.
                Color c = _sigilAlphaLerp.CalculateColor(white, alpha);

                CachedSpriteData data = sigilSpriteData;
                for (int i = 0; i < 4; i++)
                {
                    Vector3 scaledVert = data.vertices[i];
                    scaledVert.Scale(new Vector3(0.8333f, 1f, 1f));     //compensates for the lack of UspaceScale in this shader.
                    scaledVert *= 1.953125f;                            //compensates for shorter uvspace
                    // The sigil is scaled to 0.4 and divided by zoomLevel, then placed at (−25,
                    // −24) from the tile origin.
                    vertBuffer[index] = (GridRelativeWorldPos + (scaledVert * 0.4f) / zoomLevel + new Vector3(-25f, -24f, -22.0f)) / 1000f;
                    UvBuffer[index] = data.uvs[i];
                    colorBuffer[index] = c;
                    index++;
                }
            }
        }

        DirtyKingdomInfoDisplayed = false;
    }

    /// <summary>
    /// Reuses the existing object, so an identical sprite arriving again does not rebuild the quad.
    /// </summary>
    private void SetSigilCallBack(string userId, UIAtlas.Sprite sigilSprite)
    {
        if (sigilSpriteData == null)
        {
            sigilSpriteData = new CachedSpriteData();
        }
        sigilSpriteData.FillData(sigilSprite, SigilAtlas);
    }
    
    #endregion
}
