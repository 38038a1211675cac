/*
 * Abstract base for stored items, identified by spec id, item type and level, all freely settable.
 */
namespace Belvevik.Kotr.Model.Items
{
	public abstract class StoredItem 
	{

		private ItemSpec _itemSpec;
		private MaterialSpec _materialSpec;

		protected StoredItem()
		{
			
		}

		public int SpecId
		{
			get;
			set;
		}

		public ItemType ItemType
		{
			get;
			set;
		}

		public int Level
		{
			get;
			set;
		}
		
	}
}
