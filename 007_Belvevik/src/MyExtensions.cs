/*
 * Extension helpers for case conversion that follows Turkish casing rules, and for turning a map
 * tile into a world, region and tile-in-region coordinate and back. Each map helper fetches the
 * world map service from the current context on every call.
 */
using UnityEngine;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Service;

public static class MyExtensions
{
	public static string ToUpperDigit(this string str)
	{
		if (Localization.isActive && Localization.instance.currentLanguageCode == "TR")
		{
			return str.ToUpper(new System.Globalization.CultureInfo("tr-TR", false));
		}
		else
		{
			return str.ToUpper();
		}
	}

	public static string ToLowerDigit(this string str)
	{
		if (Localization.isActive && Localization.instance.currentLanguageCode == "TR")
		{
			return str.ToLower(new System.Globalization.CultureInfo("tr-TR", false));
		}
		else
		{
			return str.ToLower();
		}
	}

	public static string ToFancyString(this MapPoint p)
	{
		WorldMapService wmaps = Belvevik.Kotr.Context.KotrContext.Instance.ServerContext.Api.Services.GetService<WorldMapService>();
		
		MapPoint reg = Belvevik.Kotr.Utility.MapUtils.TileToRegion(p);
		MapPoint globalFromTile = Belvevik.Kotr.Utility.MapUtils.TileToWorld(p);
		
		// World ids from the service are shown one-based, so id 0 displays as 1.
		int worldNumber = wmaps.GetWorldId(globalFromTile) + 1;
		int regionNumber = wmaps.GetOpenRegions().IndexOf(reg);
		
		// Tile offset inside its region: with a region size of 64, tile x 130 in region x 2 gives
		// 130 - 128 = 2.
		int tileXinRegion = p.X - reg.X * Belvevik.Kotr.Utility.MapUtils.GetRegionSize();
		int tileYinRegion = p.Y - reg.Y * Belvevik.Kotr.Utility.MapUtils.GetRegionSize();

		return string.Format("({0}{1}) {2}{3}:{4},{5}", Belvevik.Shared.Utility.Locale.L10NUtils.Localize("coord_province_short"), worldNumber, Belvevik.Shared.Utility.Locale.L10NUtils.Localize("coord_realm_short"), regionNumber, tileXinRegion, tileYinRegion);
	}
	/// <summary>
	/// Returns the same four values that ToFancyString prints: x is the one-based world number, y
	/// the region index, and z and w the tile offsets within the region.
	/// </summary>
	public static Vector4 To4PointCoordinate(this MapPoint p)
	{
		WorldMapService wmaps = Belvevik.Kotr.Context.KotrContext.Instance.ServerContext.Api.Services.GetService<WorldMapService>();
		
		MapPoint reg = Belvevik.Kotr.Utility.MapUtils.TileToRegion(p);
		MapPoint globalFromTile = Belvevik.Kotr.Utility.MapUtils.TileToWorld(p);
		
		int worldNumber = wmaps.GetWorldId(globalFromTile) + 1;
		int regionNumber = wmaps.GetOpenRegions().IndexOf(reg);
		
		int tileXinRegion = p.X - reg.X * Belvevik.Kotr.Utility.MapUtils.GetRegionSize();
		int tileYinRegion = p.Y - reg.Y * Belvevik.Kotr.Utility.MapUtils.GetRegionSize();
		
		return new Vector4(worldNumber, regionNumber, tileXinRegion, tileYinRegion);
	}
	public static MapPoint CreateMapPointFrom4Coords(Vector4 coord)
	{
		WorldMapService wmaps = Belvevik.Kotr.Context.KotrContext.Instance.ServerContext.Api.Services.GetService<WorldMapService>();
		// Only y, z and w are used, so the world number in x is ignored; each float is truncated
		// to an int.
		return wmaps.CoordsToGlobal((int)(coord.y), (int)coord.z, (int)coord.w);
	}
}
