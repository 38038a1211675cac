using System.Collections.Generic;
using Belvevik.Kotr.Model.WorldMap;

/// <summary>
/// Orders the shrine rows (ShrineWidgetData in NormalView) of the shrine window by shrine type, and
/// shrines of one type by map position (X, then Y).
/// </summary>
public class ShrineWidgetDataComparer : IComparer<object>
{
	public int Compare(object x, object y)
	{
		Tile a = ((ShrineWidgetData)x).shrine;
		Tile b = ((ShrineWidgetData)y).shrine;

		int byType = a.ConquerableTileData.GetConquerableTileDescriptor<ShrineTileDescriptor>().Type
			.CompareTo(b.ConquerableTileData.GetConquerableTileDescriptor<ShrineTileDescriptor>().Type);
		if (byType != 0)
		{
			return byType;
		}

		int byX = a.X.CompareTo(b.X);
		return byX != 0 ? byX : a.Y.CompareTo(b.Y);
	}
}
