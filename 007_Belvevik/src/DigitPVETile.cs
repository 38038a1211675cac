/*
 * Draws one world-map tile for a PVE resource site, or an empty swamp tile, into vertex, color and
 * UV buffers that the caller shares across tiles. All tiles share static sprite caches, which the
 * first constructed tile fills. SetAll and SetEmpty change what the tile shows and restart its
 * fade-in. GenerateMeshData is called once per material pass. The sprite pass writes the ground
 * sprite or the resource icon, chosen by zoom, plus the level marker. The font pass writes the
 * level number, and each quad advances the shared index.
 */
using System.Collections.Generic;
using UnityEngine;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.Info;
using Belvevik.Kotr.Model.WorldMap;

public class DigitPVETile : DigitBaseTile
{
	
	/// <summary>
	/// Keyed by sprite name and shared by every PVE tile; it is filled from the SpriteAtlas of
	/// whichever tile runs SetSpriteData first.
	/// </summary>
	protected static Dictionary<string, CachedSpriteData> _cachedSpriteData = null;

	/// <summary>
	/// Maps each of the five resource types to the sprite drawn on the ground when zoomed in.
	/// </summary>
	protected static Dictionary<ResourceTypes, string> _resourceSpriteNames = null;
	/// <summary>
	/// Maps each resource type to the icon drawn instead of the ground sprite when zoomed out.
	/// </summary>
	protected static Dictionary<ResourceTypes, string> _resourceMarkers = null;
	
	
	private const string markerSprite = "map_pve_level";
	private const string emptySprite = "swamp";
	
	private ResourceTypes _resourceType;
	private int _level;
	private bool _isEmpty = false;

	public bool IsEmpty
	{
		get { return _isEmpty; }
		set { _isEmpty = value; }
	}

	/// <summary>
	/// Glyph quads for the level text, kept between frames and rebuilt only while ReRenderText is
	/// set.
	/// </summary>
	private BetterList<Vector3> _fontVerts = new BetterList<Vector3>();
	private BetterList<Vector2> _fontUvs = new BetterList<Vector2>();
	
	
	/// <summary>
	/// Printed size of the level text; zero means it has not been measured since the level or type
	/// last changed.
	/// </summary>
	Vector2 levelSize = Vector2.zero;

	/// <summary>
	/// Used when zoomed in; both are divided by zoomLevel at draw time, so they keep a fixed
	/// on-screen distance.
	/// </summary>
	private static readonly Vector3 zoomedInMarkerPos = new Vector3(50f, -24f, 0f);
	private static readonly Vector3 zoomedInMarkerTextPos = new Vector3(-10f, 11f, 0f);

	/// <summary>
	/// A changed type or level forces text regeneration and a fade-in even when the caller passes
	/// blend false; an unchanged tile fades only on request.
	/// </summary>
	public void SetAll(ResourceTypes type, int level, bool blend = true)
	{
		if (type != _resourceType || level != _level)
		{
			ReRenderText = true;
			levelSize = Vector2.zero;
			blend = true;
		}
		_resourceType = type;
		_level = level;
		_isEmpty = false;
		
		if(blend)
		{
			blendingIn = true;
			alpha = 0f;
		}
	}
	
	/// <summary>
	/// Suppresses text generation, since empty tiles draw only the swamp sprite.
	/// </summary>
	public void SetEmpty()
	{
		_isEmpty = true;
		ReRenderText = false;
		
		blendingIn = true;
		alpha = 0f;
	}

	
	/// <summary>
	/// Builds a tile that starts empty until SetAll gives it a resource.
	/// </summary>
	public DigitPVETile(MapPoint tilePos, MapPoint gridUpperLeft, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
		: base(tilePos, gridUpperLeft, fontMat, spriteAtlas, sigilAtlas)
	{		
		SetSpriteData();
		_isEmpty = true;
	}
	
	/// <summary>
	/// Dictionary.Add throws on a repeated name, so each sprite name may be cached only once.
	/// </summary>
	private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
	{
		CachedSpriteData spriteData = new CachedSpriteData();
		spriteData.FillData(atlas.GetSprite(spriteName), atlas, false);
		_cachedSpriteData.Add(spriteName, spriteData);
	}
	

	public DigitPVETile(ResourceTypes type, int level, MapPoint tilePos, MapPoint gridUpperLeft, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas)
		: base(tilePos, gridUpperLeft, fontMat, spriteAtlas, sigilAtlas)
	{
		_resourceType = type;
		_level = level;
		_isEmpty = false;
		
		SetSpriteData();
	}

	/// <summary>
	/// Each table is built only while it is still null, so later tiles reuse the first tile's data.
	/// </summary>
	private void SetSpriteData()
	{
		if (_cachedSpriteData == null)
		{
			_cachedSpriteData = new Dictionary<string, CachedSpriteData>();

			CreateCachedSpriteData(markerSprite, SpriteAtlas);
			CreateCachedSpriteData(emptySprite, SpriteAtlas);   		   
		}
		
		if (_resourceSpriteNames == null)
		{
			_resourceSpriteNames = new Dictionary<ResourceTypes, string>();
			
			_resourceSpriteNames.Add(ResourceTypes.FOOD, "map_pve_mid_food");
			_resourceSpriteNames.Add(ResourceTypes.ORE, "map_pve_mid_ore");
			_resourceSpriteNames.Add(ResourceTypes.SILVER, "map_pve_mid_silver");
			_resourceSpriteNames.Add(ResourceTypes.STONE, "map_pve_mid_stone");
			_resourceSpriteNames.Add(ResourceTypes.TIMBER, "map_pve_mid_timber");
			
			foreach (var spriteData in _resourceSpriteNames.Values)
			{
				CreateCachedSpriteData(spriteData, SpriteAtlas);
			}
		}
		
		if (_resourceMarkers == null)
		{
			_resourceMarkers = new Dictionary<ResourceTypes, string>();
			
			_resourceMarkers.Add(ResourceTypes.FOOD, "map_pve_food");
			_resourceMarkers.Add(ResourceTypes.ORE, "map_pve_ore");
			_resourceMarkers.Add(ResourceTypes.SILVER, "map_pve_silver");
			_resourceMarkers.Add(ResourceTypes.STONE, "map_pve_stone");
			_resourceMarkers.Add(ResourceTypes.TIMBER, "map_pve_timber");
			
			foreach (var spriteData in _resourceMarkers.Values)
			{
				CreateCachedSpriteData(spriteData, SpriteAtlas);
			}
						
		}

	}
	
	/// <summary>
	/// Writes one quad: the swamp sprite for empty tiles, otherwise the resource's ground sprite;
	/// the type must be one of the five table keys.
	/// </summary>
	private void RenderWorld(ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
	{
		CachedSpriteData cached;
		
		if (_isEmpty)
		{
			cached = _cachedSpriteData[emptySprite];
		}
		else
		{
			cached = _cachedSpriteData[_resourceSpriteNames[_resourceType]];
		}
		
		// The quad is dropped entirely rather than partly written when fewer than five slots
		// remain before maxIndex.
		if (index + 4 < maxIndex)
		{
			for (int i = 0; i < 4; ++i)
			{
				UvBuffer[index] = cached.uvs[i];
				vertBuffer[index] = (GridRelativeWorldPos + cached.vertices[i]) / 1000;
				
				colorBuffer[index] = spriteColor;
				
				++index;
			}
		}
		
	}

	/// <summary>
	/// Each call handles only the pass whose material matches, so a full tile needs one call per
	/// material.
	/// </summary>
	public override void GenerateMeshData(Material material, ref Vector3[] vertBuffer, ref Color[] colorBuffer, ref Vector2[] UvBuffer, ref int index, int maxIndex)
	{
		Vector3 markerPos = zoomedInMarkerPos;
			
		// When zoomed far out, the level marker sits at the tile origin instead of beside the
		// sprite.
		if (DigitBaseTile.zoomLevelNormalized < 0.2f)
		{
			markerPos = Vector3.zero;
		}
		
		UpdateBlending();
		
		if (_isEmpty)
		{
			if (material == this.SpriteMaterial)
			{
				RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
			}

			return;
		}
		
		if (material == this.FontMaterial)
		{
			// Text is laid out once at size 14 and then reused; levelSize is measured only after a
			// reset to zero.
			if(ReRenderText)
			{
				_fontVerts.Clear();
				_fontUvs.Clear();
				TileTextRenderer.finalSize = 14;
				TileTextRenderer.Print(string.Empty+_level, _fontVerts, _fontUvs);
				
				if(levelSize==Vector2.zero)
				{
					levelSize = TileTextRenderer.CalculatePrintedSize(string.Empty+_level);
				}
			}
			
			// With a two-digit level whose printed width is 12, this shifts the text right by (20
			// − 12) × 0.5 = 4, divided by zoomLevel, to centre it; z −21 keeps it at a different
			// depth from the −20 markers.
			if (index + _fontVerts.size < maxIndex)
			{
				for (int i = 0; i < _fontVerts.size; ++i)
				{
					vertBuffer[index] = (GridRelativeWorldPos  + (markerPos + _fontVerts[i] / zoomLevel)
						+ zoomedInMarkerTextPos /zoomLevel 
						+ new Vector3((20f-levelSize.x)*0.5f,0f,0f) / zoomLevel
						+ new Vector3( 0,0,-21) ) / 1000;
					UvBuffer[index] = _fontUvs[i];
					colorBuffer[index] = spriteColor;
	
					++index;
				}
			}
			// Cleared even if the text did not fit, so the cached glyphs are reused next frame.
			ReRenderText = false;
		}
		else
		if (material == this.SpriteMaterial)
		{
			// At exactly 0.7 neither the ground sprite nor the icon is drawn, only the level
			// marker.
			if (DigitBaseTile.zoomLevelNormalized > 0.7f)
			{
				RenderWorld(ref vertBuffer, ref colorBuffer, ref UvBuffer, ref index, maxIndex);
			}
			
			if (DigitBaseTile.zoomLevelNormalized < 0.7f)
			{
				if (index + 4 < maxIndex)
				{
					
					// Unlike the level marker, this icon is not scaled by zoomLevel.
					CachedSpriteData cachedType = _cachedSpriteData[_resourceMarkers[_resourceType]];
					
					
					for (int i = 0; i < 4; ++i)
					{
						vertBuffer[index] = (GridRelativeWorldPos + cachedType.vertices[i]
							+ new Vector3(0,0,-20)) / 1000f;
						UvBuffer[index] = cachedType.uvs[i];
	
						colorBuffer[index] = spriteColor;
	
						++index;
					}
				}  
			}

			// The level marker is drawn at every zoom and scaled by 1/zoomLevel.
			if (index + 4 < maxIndex)
			{
				CachedSpriteData cachedMarker = _cachedSpriteData[markerSprite];
										
				for (int i = 0; i < 4; ++i)
				{
					vertBuffer[index] = (GridRelativeWorldPos + (markerPos + cachedMarker.vertices[i] / zoomLevel)
						+ new Vector3(0,0,-20)) / 1000;
					UvBuffer[index] = cachedMarker.uvs[i];

					colorBuffer[index] = spriteColor;

					++index;
				}
			}  
		} else if (material == this.SigilMaterial)
		{
		}
	}
}
