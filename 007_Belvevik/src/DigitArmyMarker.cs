/*
 * Builds the map quads for an army's path marker: a pin sprite, an optional loot crate or resource
 * bag beside it, and the owner's sigil. These are written into caller-supplied vertex, UV and
 * color buffers, with one GenerateMeshData call per material. The constructor reads the owner's
 * user ID and kingdom info from the path's marker. The first instance also fills a static sprite
 * cache that every army marker shares. On the sigil pass the owner's sigil is requested, and it is
 * drawn only after SetSigilCallBack has filled sigilSpriteData; KingdomInfoRecievedCallback and
 * ReleaseSigilSprite reset that data to null.
 */
using System.Collections.Generic;
using Belvevik.Kotr;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using UnityEngine;
using Logger = Belvevik.Lumberjack.Logger;

public class DigitArmyMarker : DigitBaseTile
{
    /// <summary>
    /// Owner whose sigil is requested, taken from the marker's CurrentUserId; while it is null or
    /// empty the sigil pass draws nothing.
    /// </summary>
    public string UserID;

    private Belvevik.Kotr.Model.KingdomInfo _kingdomInfo;
    /// <summary>
    /// Per-instance sigil quad, null until SetSigilCallBack runs and set back to null whenever the
    /// owner or kingdom info no longer matches.
    /// </summary>
    private DigitBaseTile.CachedSpriteData    sigilSpriteData;

    private UIPath _path;
    private int    numberOfCrates = 8;
    /// <summary>
    /// Starts at 1 and only ever falls, by Time.deltaTime per frame once the path has finished, so
    /// the marker fades out over about one second.
    /// </summary>
    private float  fadeOutAlpha = 1.0f;

    private const string markerSprite   = "map_marker";
    private const string resourceSprite = "resource_bag_small_00";
    /// <summary>
    /// D2 pads the crate index to two digits, so index 3 gives "loot_crate_small_03".
    /// </summary>
    private const string lootCrateSprite = "loot_crate_small_{0:D2}";

    /// <summary>
    /// Static, so it is shared by every DigitArmyMarker and is distinct from DigitCRTTile's
    /// dictionary of the same name; it is built from the atlas of whichever marker is constructed
    /// first.
    /// </summary>
    protected static Dictionary<string, DigitBaseTile.CachedSpriteData> _cachedSpriteData = null;
    /// <summary>
    /// Added to the loot sprite's vertices before the zoom scale, so the gap between pin and crate
    /// grows with the marker.
    /// </summary>
    private static readonly Vector3 lootOffset = new Vector3(25.8f, -16.2f, 0.0f);
    private static readonly Vector3 zoomedInMarkerPos = new Vector3(0, 0, 0);
        
    /// <summary>
    /// The tile position is fixed at (0,0) because GenerateMeshData places the marker from the path
    /// marker's transform rather than from the tile grid.
    /// </summary>
    public DigitArmyMarker(UIPath path, Belvevik.Kotr.Model.WorldMap.MapPoint gridUpperLeft, bool oldArmy, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
        : base(new Belvevik.Kotr.Model.WorldMap.MapPoint(0, 0), gridUpperLeft, fontMat, spriteAtlas, sigilAtlas) {
            _path = path;
            var marker = _path.GetMarker();
            // If the marker or its data is missing, UserID and _kingdomInfo stay null and the
            // sigil pass is skipped.
            if (marker != null && marker.PathMarkerData != null)
            {
                UserID = marker.PathMarkerData.CurrentUserId;
                _kingdomInfo = marker.PathMarkerData.OriginKingdomInfo;
            }

            if (_cachedSpriteData == null)
            {
                _cachedSpriteData = new Dictionary<string, CachedSpriteData>();
                CreateCachedSpriteData(markerSprite, SpriteAtlas);
                CreateCachedSpriteData(resourceSprite, SpriteAtlas);
                // Caches crate sprites 00 through 07 (numberOfCrates entries);
                // GenerateMeshData looks up tier - 1, so a loot tier above 8 finds no key and
                // throws.
                for(int i = 0; i < numberOfCrates; i++)
                {
                    CreateCachedSpriteData(string.Format(lootCrateSprite, i), SpriteAtlas);
                }
            }
        }

    /// <summary>
    /// When no kingdom info was held yet, the name fade restarts from zero unless a fade is already
    /// running. The sigil is dropped when the ID is empty, the info is null, or the ID differs from
    /// UserID, and the new info is stored in every case, including null.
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

        _kingdomInfo = kingdomInfo;
    }

    /// <summary>
    /// Clears the sigil only once kingdom info is known and, unlike the base version, leaves
    /// hasMadeSigilRequest untouched.
    /// </summary>
    public override void ReleaseSigilSprite() {
        if(_kingdomInfo != null && sigilSpriteData != null) {
            sigilSpriteData = null;
        }
    }

    private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
    {
        CachedSpriteData cache = new CachedSpriteData();
        // If the atlas has no sprite of that name, FillData returns early and the cached quad
        // keeps all-zero vertices.
        cache.FillData(atlas.GetSprite(spriteName), atlas);
        _cachedSpriteData.Add(spriteName, cache);
    }

	#region DigitBaseTile

    /// <summary>
    /// Draws nothing while the path has no marker or the marker lies outside the current grid.
    /// </summary>
    public override void GenerateMeshData(Material material, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex) {
        if (_path.GetMarker() == null)
        {
            return;
        }

        if (!_path.GetMarker().IsInCurrentGrid)
        {
            return;
        }

        Vector3 position = _path.GetMarker().transform.localPosition;

        // Lifts the marker as the view zooms out: zoomLevelNormalized 0.4 or more gives no lift,
        // 0.2 gives 0.5 × 128 = 64 units, and 0 gives the full 128.
        position += LinearMap(zoomLevelNormalized, 0.4f, 0f, 0f, 1f) * new Vector3(0, 128, 0);

        Vector3 renderPosition = zoomedInMarkerPos;

        UpdateBlending();

        var isInCurrentGrid = WorldMapManager.IsWorldPointInCurrentGrid(_path.EndWorldTilePosition);
        spriteColor = SetColorAlpha(isInCurrentGrid ? Color.white : Utilities.KOTR_Red_Color, alpha);

        // A finished path (progress 1) or a trip shorter than 1100 ms switches the alpha to
        // fadeOutAlpha, which replaces the blend alpha rather than multiplying it.
        if (_path.GetMarker().PathMarkerData.Progress >= 1f || _path.GetMarker().PathMarkerData.TravelTimeMilliseconds < 1100)
        {
            fadeOutAlpha = Mathf.Clamp01(fadeOutAlpha - Time.deltaTime);

            spriteColor = SetColorAlpha(spriteColor, fadeOutAlpha);
        }

        // The font pass writes no vertices, but the blending and fade above have still advanced
        // this frame.
        if (material == FontMaterial)
        {
            return;
        }

        // This branch does not check maxIndex, so the buffer must have room for up to 8 more
        // vertices: 4 for the pin and 4 for any loot.
        if (material == SpriteMaterial)
        {
            CachedSpriteData data = _cachedSpriteData[markerSprite];

            for (int i = 0; i < 4; i++)
            {
                // The scale runs from 1 at zoom 0.7 or more up to 4 at zoom 0, so zoom 0.35 gives
                // 2.5. The fixed offset is added in pixels, and the sum is divided by 1000 into
                // buffer units.
                vertBuffer[index] = (position + (renderPosition + data.vertices[i]*LinearMap(zoomLevelNormalized, 0.7f, 0f, 1f, 4f))+new Vector3(20, 47f, -20.0f))/1000f;
                UvBuffer[index] = data.uvs[i];
                colorBuffer[index] = spriteColor;
                index++;
            }

            // A positive loot tier selects crate index tier − 1, so tier 1 uses
            // "loot_crate_small_00"; the resource bag is drawn only when there is no crate.
            int lootTier = _path.GetMarker().PathMarkerData.ItemLootTier;
            if (lootTier > 0)
            {
                data = _cachedSpriteData[string.Format(lootCrateSprite, lootTier-1)];
                
                for (int i = 0; i < 4; i++)
                {
                    vertBuffer[index] = (position + (renderPosition + ((data.vertices[i]+lootOffset)*LinearMap(zoomLevelNormalized, 0.7f, 0f, 1f, 4f)))+new Vector3(20, 47f, -20.0f))/1000f;
                    UvBuffer[index] = data.uvs[i];
                    colorBuffer[index] = spriteColor;
                    index++;
                }
            }
            else if (_path.GetMarker().PathMarkerData.HasResourceLoot)
            {
                data = _cachedSpriteData[resourceSprite];

                for (int i = 0; i < 4; i++)
                {
                    vertBuffer[index] = (position + (renderPosition + ((data.vertices[i]+lootOffset)*LinearMap(zoomLevelNormalized, 0.7f, 0f, 1f, 4f)))+new Vector3(20, 47f, -20.0f))/1000f;
                    UvBuffer[index] = data.uvs[i];
                    colorBuffer[index] = spriteColor;
                    index++;
                }
            }
        }
        else if (material == SigilMaterial && !string.IsNullOrEmpty(UserID))
        {
            // The sigil is requested on every sigil pass, whether or not sigilSpriteData is
            // already filled.
            ClientSingleton.Instance.SigilManager.RequestSigil(UserID, SetSigilCallBack);

            // Needs at least five free slots (index + 4 < maxIndex) before writing its four
            // vertices.
            if (sigilSpriteData != null && index + 4 < maxIndex)
            {
                CachedSpriteData data = sigilSpriteData;
                Vector3 renderPos = Vector3.zero;
                renderPos += new Vector3(-35f, 64f, -22.0f);
                // Shifts the sigil as the view zooms out, from no shift at zoom 0.7 or more to an
                // extra (−135, 24) at zoom 0.
                renderPos += LinearMap(zoomLevelNormalized, 0.7f, 0f, 0f, 1f) * new Vector3(-135f, 24f, 0);

                // Keeps the alpha already chosen, including any fade-out, but drops the red tint
                // so the sigil shows in its own colors.
                spriteColor = SetColorAlpha(Color.white, spriteColor.a);
                
                //note: because the sigil's texture coordinates are different
                //      from the other tiles in the shader, we need to scale
                //      the vertices to keep the right aspect ratio.
                for (int i = 0; i < 4; i++)
                {
                    Vector3 scaledVert = data.vertices[i];
                    scaledVert.Scale(new Vector3(0.8333f, 1f, 1f));     //compensates for the lack of UspaceScale in this shader.
                    scaledVert *= 1.953125f;                            //compensates for shorter uvspace

                    // The sigil scale grows from 0.5 at zoom 0.7 or more to 3 at zoom 0.
                    vertBuffer[index] = (position + scaledVert * LinearMap(zoomLevelNormalized, 0.7f, 0f, 0.5f, 3f) + renderPos) / 1000f;
                    UvBuffer[index] = data.uvs[i];
                    colorBuffer[index] = spriteColor;
                    index++;
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Reuses the existing sigil object, so FillData skips the rebuild when the same sprite with an
    /// unchanged inner rect arrives again.
    /// </summary>
    private void SetSigilCallBack(string userId, UIAtlas.Sprite sigilSprite)
    {
        if (sigilSpriteData == null)
        {
            sigilSpriteData = new DigitBaseTile.CachedSpriteData();
        }
        sigilSpriteData.FillData(sigilSprite, SigilAtlas, false);
    }
}
