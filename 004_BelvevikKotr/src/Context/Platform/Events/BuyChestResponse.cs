/*
 * Response to a chest purchase: it carries the ChestOrder when built from an order, or the errors
 * when built from a list of KOTRError.
 */
using System.Collections.Generic;
using Belvevik.Kotr.Model.Items;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Context.Events;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class BuyChestResponse : ResponseEvent
	{
		public ChestOrder OrderDetails { get; private set; }

		/// <summary>
		/// The cast on null picks the ResponseEvent constructor that takes an error list, passing
		/// none.
		/// </summary>
		public BuyChestResponse(ChestOrder orderDetails) : base(EventTypes.BUY_CHESTS_RESPONSE, (List<KOTRError>)null)
		{
			this.OrderDetails = orderDetails;
		}

		public BuyChestResponse(List<KOTRError> errors) : base(Context.Platform.Events.EventTypes.BUY_CHESTS_RESPONSE, errors)
		{
		}
	}
}
