/*
 * Lays out attacked-district items in a grid of five per line, and initialises each one as active
 * at the configured size.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Shared.Mil2;

public class AttackedDistrictsWidget : DistrictWidgetsGrid
{
	private const int MAX_PER_LINE = 5;
	
	protected override void Setup()
	{
		_grid.maxPerLine = MAX_PER_LINE;
		// Each row is 4 pixels taller than an item's pixel size for the current size type.
		_grid.cellHeight = SingleAttackedDistrictGridItem.SizeTypeToPixelSize(_sizeType) + 4;
		
		ForceRefresh();
	}
	
	private SingleDistrictGridItem.Variant GetVariant(ResourceTypes resourceType)
	{
		return SingleDistrictGridItem.Variant.ACTIVE;
	}
	
	protected override void SetupItem(SingleDistrictGridItem item, ResourceTypes resourceType, int order)
	{
		// Items must be SingleAttackedDistrictGridItem, or the cast below throws. The grid
		// refreshes after every item.
		base.SetupItem(item, resourceType, order);
		
		((SingleAttackedDistrictGridItem)item).Init(resourceType, GetVariant(resourceType), _sizeType);
		
		ForceRefresh();
	}
}
