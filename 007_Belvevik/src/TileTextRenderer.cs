using UnityEngine;

/// <summary>
/// Lays out the world map tile texts (kingdom names and levels) as glyph quads of a dynamic font,
/// for the tile meshes that DynamicTileRender builds. Text is printed on one line from x = 0 at
/// the font size finalSize (pixels); each glyph adds four vertices and four uvs, in the corner
/// order of the tile sprites (max/max, max-x/min-y, min-x/max-y, min/min).
/// </summary>
public static class TileTextRenderer
{
	/// <summary>Font size in pixels for Print and CalculatePrintedSize; set it before calling them.</summary>
	public static int finalSize;

	/// <summary>The font the tile texts are printed with; its material is the map's text material.</summary>
	public static Font dynamicFont;

	public static void Print(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs)
	{
		dynamicFont.RequestCharactersInTexture(text, finalSize);
		float x = 0f;
		CharacterInfo glyph;
		for (int i = 0; i < text.Length; i++)
		{
			if (!dynamicFont.GetCharacterInfo(text[i], out glyph, finalSize))
			{
				continue;
			}
			verts.Add(new Vector3(x + glyph.maxX, glyph.maxY, 0f));
			verts.Add(new Vector3(x + glyph.maxX, glyph.minY, 0f));
			verts.Add(new Vector3(x + glyph.minX, glyph.maxY, 0f));
			verts.Add(new Vector3(x + glyph.minX, glyph.minY, 0f));
			uvs.Add(glyph.uvTopRight);
			uvs.Add(glyph.uvBottomRight);
			uvs.Add(glyph.uvTopLeft);
			uvs.Add(glyph.uvBottomLeft);
			x += glyph.advance;
		}
	}

	/// <summary>Width (sum of the glyph advances) and height (finalSize) of the printed text.</summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		dynamicFont.RequestCharactersInTexture(text, finalSize);
		float width = 0f;
		CharacterInfo glyph;
		for (int i = 0; i < text.Length; i++)
		{
			if (dynamicFont.GetCharacterInfo(text[i], out glyph, finalSize))
			{
				width += glyph.advance;
			}
		}
		return new Vector2(width, finalSize);
	}
}
