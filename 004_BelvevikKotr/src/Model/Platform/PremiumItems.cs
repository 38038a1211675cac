/*
 * Wraps the offers from a JSON object's items array, converting each element with
 * PremiumItem.FromJson and keeping array order without sorting.
 */
namespace Belvevik.Kotr.Model.Platform {
	using System.Collections.Generic;
	using Newtonsoft.Json.Linq;
		
	public class PremiumItems {
		public PremiumItems(List<PremiumItem> items) {
			this.Items =  items;
		}
		
		public List<PremiumItem> Items { get; protected set; }	
		
		public static PremiumItems FromJson(JsonNode json) {
			var items = new List<PremiumItem>();
			
			var jsonItems = json.GetField("items").list;
            foreach(JsonNode jsonItem in jsonItems) {
                items.Add(PremiumItem.FromJson(jsonItem));      //hier den PremiumItem machen
			}
			
			return new PremiumItems(items);
		}
	}
}
