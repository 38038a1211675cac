/*
 * Describes which recipes to show: a base filter plus an optional slot type and item set, set
 * through chained calls that change and return the same instance, and compared by value.
 */
namespace Belvevik.Kotr.Model.Items
{
	public class RecipeFilter
	{
		public enum TypeFilter {ITEM_SET, SLOT_TYPE, ALL};
		internal TypeFilter BaseFilter { get; set; }
		internal SlotType? SlotType { get; set; }
		internal int? ItemSet {get; set; }

		public RecipeFilter(TypeFilter baseFilter)
		{
			BaseFilter = baseFilter;
			SlotType = null;
			ItemSet = null;
		}

		public RecipeFilter FilterSlot(SlotType slotType)
		{
			SlotType = slotType;
			return this;
		}

		public RecipeFilter FilterItemSet(int itemSetId)
		{
			ItemSet = itemSetId;
			return this;
		}

		public override bool Equals(object obj)
		{
			if (obj == null)
				return false;

			if (ReferenceEquals(this, obj))
			    return true;

		    if (obj.GetType() != typeof(RecipeFilter))
		        return false;

		    RecipeFilter filter = (RecipeFilter) obj;

			return BaseFilter == filter.BaseFilter && SlotType == filter.SlotType && ItemSet == filter.ItemSet;
		}

		public override int GetHashCode()
		{
			// Unset nullable fields hash to 0, so a filter with neither set hashes like its base
			// filter alone.
			return BaseFilter.GetHashCode() ^ SlotType.GetHashCode() ^ ItemSet.GetHashCode();
		}
	}
}
