/*
 * Holds the two capacity checks that decide whether a chest can be opened. CanOpenChest is true
 * only when both hold.
 */
namespace Belvevik.Kotr.Model.Items
{
	public class ChestOpenability
	{
		internal ChestOpenability(bool hasMaterialCapacity, bool hasItemCapacity)
		{
			this.HasItemCapacity = hasItemCapacity;
			this.HasMaterialCapacity = hasMaterialCapacity;
		}

		public bool HasItemCapacity { get; private set; }

		public bool HasMaterialCapacity { get; private set; }

		public bool CanOpenChest
		{
			get
			{
				return HasMaterialCapacity && HasItemCapacity;
			}
		}
	}
}
