using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using Belvevik.Shared.Utility.Locale;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// A resource icon with an amount, as cost panels (ResourcesWidget) and market rows show it: the
	/// amount is red when it cannot be afforded.
	/// </summary>
	public class SingleResource : SingleDistrictGridItem
	{
		[SerializeField]
		private UILabel _amountLabel;

		private bool _canAfford = true;

		public void Init(ResourceTypes resourceType, Variant variant, Size size, int amount, bool canAfford)
		{
			_canAfford = canAfford;
			_amountLabel.text = L10NUtils.LocalizeNumber(amount);
			Init(resourceType, variant, size);
		}

		protected override void UpdateLook()
		{
			base.UpdateLook();
			_amountLabel.color = _canAfford ? Color.white : Utilities.KOTR_Red_Color;
		}
	}
}
