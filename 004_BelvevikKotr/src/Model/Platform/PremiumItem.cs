/*
 * Holds one purchasable offer read from JSON and sets the order in which offers sort. FromJson
 * reads the required fields and the optional bonus label, validity date and type, and leaves the
 * three localized strings null. The copy constructor builds a new item with the same data and with
 * localized price, title and description attached. CompareTo sorts by TypeNum descending, then by
 * validity date, then by price, then by StoreId. It parses ValidUntil through the shared
 * KotrContext date factory on every comparison.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System;
	using Newtonsoft.Json.Linq;
	using Belvevik.Kotr.Context;
	
	public class PremiumItem: IComparable {
		/// <summary>
		/// Copies every field from premiumItem except the three localized strings, which come from
		/// the arguments; premiumItem itself is not modified.
		/// </summary>
		public PremiumItem(PremiumItem premiumItem, string LocalPrice, string LocalTitle, string LocalDescription) {
			Currency = premiumItem.Currency;
			PriceId = premiumItem.PriceId;
			Name = premiumItem.Name;
			Price = premiumItem.Price;
			Status = premiumItem.Status;
			StoreId = premiumItem.StoreId;
			VirtualGoodQuantity = premiumItem.VirtualGoodQuantity;
			VirtualName = premiumItem.VirtualName;
			ExternalId = premiumItem.ExternalId;
			BonusValue = premiumItem.BonusValue;
			ValidUntil = premiumItem.ValidUntil;
			TypeNum = premiumItem.TypeNum;
			LocalizedPrice = LocalPrice;
			LocalizedTitle = LocalTitle;
			LocalizedDescription = LocalDescription;
		}
		
		public PremiumItem(string currency, int priceId, string name, double price, int status, string storeId, int virtualGoodQuantity, string virtualName, string externalId, string localPrice, string localTitle, string localDescription, string bonusValue, string validUntil, int typeNum) {
			 Currency = currency; 
			 PriceId = priceId;
			 Name = name;
			 Price = price;
			 Status = status;
			 StoreId = storeId;
			 VirtualGoodQuantity = virtualGoodQuantity;
			 VirtualName = virtualName;
			 ExternalId = externalId;
			 LocalizedPrice = localPrice;
			 LocalizedTitle = localTitle;
			 LocalizedDescription = localDescription;
			 BonusValue = bonusValue;
			 ValidUntil = validUntil;
			 TypeNum = typeNum;
		}
		
		public String Currency { get; protected set; }	
		public int PriceId { get; protected set; }	
		public String Name { get; protected set; }	
		public double Price { get; protected set; }	
		public int Status { get; protected set; }	
		public String StoreId { get; protected set; }	
		public int VirtualGoodQuantity { get; protected set; }	
		public String VirtualName { get; protected set; }	
		public String ExternalId { get; protected set; }	
		
		public String LocalizedPrice { get; protected set; }	
		public String LocalizedTitle { get; protected set; }	
		public String LocalizedDescription { get; protected set; }	
		public String BonusValue { get; protected set; }	
		public String ValidUntil { get; protected set; }	
		public int TypeNum { get; protected set; }	
		
		public int CompareTo(object obj) {
         	// A null argument sorts before this item.
         	if (obj == null) return 1;

			PremiumItem otherItem = obj as PremiumItem;
			if (otherItem != null) {
				// The operands are swapped so a higher TypeNum sorts first: this with TypeNum 2
				// against other with 1 gives 1.CompareTo(2) = -1, so this comes first.
				int compareResult = otherItem.TypeNum.CompareTo(this.TypeNum);
				
				if (0 == compareResult) {
					// A null or empty ValidUntil becomes DateTime.MinValue, which marks the item
					// as having no date.
					DateTime thisValidUntil = string.IsNullOrEmpty(this.ValidUntil) ? DateTime.MinValue : KotrContext.Instance.DateTimeFactory.Parse(this.ValidUntil);
					DateTime otherValidUntil = string.IsNullOrEmpty(otherItem.ValidUntil) ? DateTime.MinValue : KotrContext.Instance.DateTimeFactory.Parse(otherItem.ValidUntil);
					
					int compareValidUntilResult = 0;
					// Dates are compared only when both items have one; if either lacks a date the
					// result stays 0 and the tie falls through to price.
					if (thisValidUntil != DateTime.MinValue && otherValidUntil != DateTime.MinValue) {
						compareValidUntilResult = thisValidUntil.CompareTo(otherValidUntil);
					}
					
					if (0 == compareValidUntilResult) {
						// A lower price sorts first; equal prices fall through to StoreId.
						int compareValidResult = this.Price.CompareTo(otherItem.Price);
						if (0 == compareValidResult) {
							return this.StoreId.CompareTo(otherItem.StoreId);
						} else {
							return compareValidResult;
						}
					} else {
						return compareValidUntilResult;
					}
				} else {
					return compareResult;
				}
			}
			// Non-null objects of any other type are rejected with an ArgumentException.
			throw new ArgumentException("Object is not a PremiumItem");
		}
		
		public static PremiumItem FromJson(JsonNode json) {
			string bonusValue = null;
			string validUntil = null;
			
			// offer_details and both of its fields are optional; any that are absent leave
			// bonusValue or validUntil null.
			if(json.HasField("offer_details")) {
				if(json["offer_details"].HasField("bonus_label")) {
                    bonusValue = json["offer_details"]["bonus_label"].str;
			    }
			    
			    if(json["offer_details"].HasField("valid_until")) {
                    validUntil = json["offer_details"]["valid_until"].str;
			    }
			}
			
			// Items without a type field get TypeNum 1.
			int typeNum = 1;
			if(json.HasField("type")) {
				typeNum = json["type"].i;
			}

            // The three localized strings are passed as null; the copy constructor is the way to
            // attach them.
            return new PremiumItem(
					json["currency"].str,
					json["item_price_id"].i,
					json["name"].str,
					json["price"].d,
					json["status"].i,
					json["store_id"].str,
					json["virtual_good_quantity"].i,
					json["virtual_name"].str,
					json["external_id"].str,
					null,
					null,
					null,
					bonusValue,
					validUntil,
					typeNum					
					);			
		}		
	}
}
