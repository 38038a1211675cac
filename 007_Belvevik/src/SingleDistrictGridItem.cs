using Belvevik.Kotr.Model;
using Belvevik.Shared.Utility;
using UnityEngine;

namespace Belvevik.Kotr.View.Shared.Mil2
{
	/// <summary>
	/// One resource icon of a district grid (DistrictWidgetsGrid): the resource's icon at one of the
	/// item sizes, dimmed for the INACTIVE variant or while the item is disabled.
	/// </summary>
	public class SingleDistrictGridItem : MonoBehaviour
	{
		public enum Variant
		{
			ACTIVE,
			INACTIVE
		}

		public enum Size
		{
			SMALL,
			MEDIUM,
			LARGE
		}

		[SerializeField]
		protected UISprite _icon;

		protected ResourceTypes _resourceType;
		protected Variant _variant;
		protected Size _size;
		protected bool _enabled = true;

		/// <summary>
		/// Icon edge in pixels: SMALL 18 (the icons' own size), MEDIUM 24, LARGE 32.
		/// </summary>
		public static int SizeTypeToPixelSize(Size size)
		{
			switch (size)
			{
				case Size.SMALL: return 18;
				case Size.MEDIUM: return 24;
				default: return 32;
			}
		}

		public void Init(ResourceTypes resourceType, Variant variant, Size size)
		{
			_resourceType = resourceType;
			_variant = variant;
			_size = size;

			Utilities.ChangeSprite(_icon, "icon_18px_" + resourceType.ToString().ToLowerInvariant());
			int pixels = SizeTypeToPixelSize(size);
			_icon.width = pixels;
			_icon.height = pixels;
			UpdateLook();
		}

		public virtual void SetState(bool enabled)
		{
			_enabled = enabled;
			UpdateLook();
		}

		protected virtual void UpdateLook()
		{
			_icon.color = (_enabled && _variant == Variant.ACTIVE) ? Color.white : Utilities.KOTR_WhiteHalfOpacity_Color;
		}
	}
}
