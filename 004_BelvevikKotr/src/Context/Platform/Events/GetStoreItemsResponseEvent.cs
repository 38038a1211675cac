/*
 * Carries the parsed premium store items, or errors.
 */
using Belvevik.Kotr.Context.Events;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Kotr.Context.Platform.Events;
using Belvevik.Kotr.Model;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetStoreItemsResponseEvent : ResponseEvent
	{
		public PremiumItems PremiumItems { get; protected set; }

		public GetStoreItemsResponseEvent(PremiumItems premiumItems) : 
			base(EventTypes.GET_STORE_ITEMS_RESPONSE)
		{
			PremiumItems = premiumItems;
		}

		/// <summary>
		/// PremiumItems remains null when this constructor is used, so readers should check Error
		/// first.
		/// </summary>
		public GetStoreItemsResponseEvent(List<KOTRError> errors) : base(EventTypes.GET_STORE_ITEMS_RESPONSE, errors)
		{
		}
	}
}
