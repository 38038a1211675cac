using System.Collections.Generic;
using Belvevik.Kotr.Buffs;
using Belvevik.Kotr.Model.WorldMap;

/// <summary>
/// One row of the shrine window's list (a ShrineWidget): in EffectView the summary of the buffs of
/// all held shrines, in NormalView one shrine with the window's callbacks to look up its owner and
/// to show it on the map.
/// </summary>
public class ShrineWidgetData
{
	public ShrineWidget.Mode mode;

	public List<BuffInfo> buffs = new List<BuffInfo>();
	public int shrineCount;

	public Tile shrine;
	public ShrineWindow.ShrineDataCall requestDataDelegate;
	public ShrineWindow.ViewShrineOnMapCall viewOnMapCallback;
}
