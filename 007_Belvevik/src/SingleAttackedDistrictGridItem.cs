namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// The icon of one attacked district in an AttackedDistrictsWidget: a plain district grid item,
	/// set up with Init and laid out by SizeTypeToPixelSize.
	/// </summary>
	public class SingleAttackedDistrictGridItem : SingleDistrictGridItem
	{
	}
}
