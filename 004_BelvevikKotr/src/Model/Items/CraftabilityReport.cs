/*
 * Gathers the three checks that decide whether an item can be crafted. CanCraftitem is true only
 * when all three hold.
 */
namespace Belvevik.Kotr.Model.Items
{
	public class CraftabilityReport
	{
		/// <summary>
		/// Arguments arrive in the order resources, materials, space, which differs from the order
		/// of the properties.
		/// </summary>
		internal CraftabilityReport(bool hasSufficientResources, bool hasRequiredMaterials, bool hasSufficientInventorySpace)
		{
			HasRequiredMaterials = hasRequiredMaterials;
			HasSufficientInventorySpace = hasSufficientInventorySpace;
			HasSufficientResources = hasSufficientResources;
		}

		public bool HasSufficientResources { get; private set; }

		public bool HasRequiredMaterials { get; private set; }

		public bool HasSufficientInventorySpace { get; private set; }

		public bool CanCraftitem
		{
			get
			{
				return HasRequiredMaterials && HasSufficientInventorySpace && HasSufficientResources;
			}
		}
	}
}
