/*
 * Models one loot slot, its item and its rental state. A RentalExpiryServer of DateTime.MinValue
 * is treated as no rental.
 */
using Belvevik.Kotr.Context;
using Belvevik.Server.Core.Utils;
using System;

namespace Belvevik.Kotr.Model.Items
{
	public class LootSlot
	{
		public LootSlot()
		{
		}

		public DateTime RentalExpiryServer { get; internal set; }
		public ItemInfo LootItem { get; internal set; }
		public bool Locked { get; internal set; }
		public bool IsLockedByDefault { get; internal set; }
		public int RentalCost { get; internal set; }
		public int ActiveRentalCost { get; internal set; }
		internal int RentalDuration{ set; get; }

		public DateTime RentalExpiryLocal
		{
			get
			{
				return DateTimeUtils.ServerToLocalTime(RentalExpiryServer);
			}
		}
		/// <summary>
		/// Milliseconds left until the converted expiry, floored at 0, and 0 when no expiry is set.
		/// Example: an expiry 2 minutes ahead returns 120000.
		/// </summary>
		public long RentalTimeRemaining
		{
			get
			{
				if (RentalExpiryServer != DateTime.MinValue)
				{
					TimeSpan remaining = (RentalExpiryLocal - KotrContext.Instance.DateTimeFactory.UtcNow);
					return (long)Math.Max(0, remaining.TotalMilliseconds);
				}
				return 0;
			}
		}

		/// <summary>
		/// Only slots that are locked by default can count as rented, and only while the converted
		/// expiry is still ahead of the factory's current UTC time.
		/// </summary>
		public bool IsRented()
		{
			return (this.IsLockedByDefault && RentalExpiryServer != DateTime.MinValue && RentalExpiryLocal > KotrContext.Instance.DateTimeFactory.UtcNow);
		}
	}
}
