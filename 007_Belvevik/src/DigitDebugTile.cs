/*
 * Draws one debug marker on a map tile: the "loot" sprite, tinted by the tile's colour, spun about
 * the view axis over time and doubled in size, written as four vertices into shared mesh buffers.
 * Its sprite geometry is built by the first instance and kept in a static dictionary that later
 * instances reuse.
 */
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Shared.Utility;
using UnityEngine;
using System.Collections.Generic;

public class DigitDebugTile:DigitBaseTile
{
	private Color _color;
	private const string portalGlow = "loot";
	/// <summary>
	/// Static and declared on this class, so it is filled once by the first constructor and shared
	/// by every debug tile.
	/// </summary>
	protected static Dictionary<string, CachedSpriteData> _cachedSpriteData = null;
	
	public DigitDebugTile(MapPoint tilePos, MapPoint gridUpperLeft, Color c, Material fontMat, UIAtlas spriteAtlas, UIAtlas sigilAtlas) :
		base(tilePos, gridUpperLeft, fontMat, spriteAtlas, sigilAtlas)
	{
		_color = c;

		// prepare sprite data
		if (_cachedSpriteData == null)
		{
			_cachedSpriteData = new Dictionary<string, CachedSpriteData>();
			CreateCachedSpriteData(portalGlow, SpriteAtlas);
		}
	}
	
	private void CreateCachedSpriteData(string spriteName, UIAtlas atlas)
	{
		CachedSpriteData spriteData = new CachedSpriteData();
		spriteData.FillData(atlas.GetSprite(spriteName), atlas, false);
		_cachedSpriteData.Add(spriteName, spriteData);
	}

	public override void GenerateMeshData(Material material, 
	                                      ref Vector3[] vertBuffer, 
		                                  ref Color[] colorBuffer,
	                                      ref Vector2[] UvBuffer,
	                                      ref int index, int maxIndex)
	{
		UpdateBlending();

		// A non-white tint lifts the quad to z -0.1, which becomes -12.8 after the 128 scale and
		// -0.0128 after the later division by 1000.
		Vector3 midPointOfTile = new Vector3(GridRelativeWorldPos.x, GridRelativeWorldPos.y, _color != Color.white? -0.1f : 0.0f) * 128f;
		CachedSpriteData cachedSpriteData2 = _cachedSpriteData[portalGlow];
		// The quad is written only when more than four slots remain; otherwise nothing is written
		// and index is unchanged.
		if (index + 4 < maxIndex)
		{
			Vector3 position = new Vector3(-27f, -9f, 0f);
			// The angle grows by 50 degrees per second, so at Time.time 3.6 the sprite is turned
			// 180 degrees, then shifted by (-27,-9).
			Matrix4x4 matrixTR = Matrix4x4.TRS(position, Quaternion.AngleAxis(Time.time * 50.0f, Vector3.forward), Vector3.one * 2.0f);
			for (int index2 = 0; index2 < 4; ++index2)
			{
				UvBuffer[index] = cachedSpriteData2.uvs[index2];
				vertBuffer[index] = (midPointOfTile + matrixTR.MultiplyPoint(cachedSpriteData2.vertices[index2])) / 1000f;
				colorBuffer[index] = spriteColor * _color;
				++index;
			}
		}
	}
}
