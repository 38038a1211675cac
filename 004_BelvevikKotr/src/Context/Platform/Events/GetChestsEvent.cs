/*
 * Request event for chest data in a given language, optionally limited to a list of chest ids.
 */
using System.Collections.Generic;
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class GetChestsEvent : Event
	{
		public string LanguageCode{ get; protected set;}
		public List<int> ChestIds{ get; private set; }

		public GetChestsEvent(string languageCode) : base(EventTypes.GET_CHESTS_REQUEST)
		{
			this.LanguageCode = languageCode;
			this.ChestIds = null;
		}

		/// <summary>
		/// Chains to the language-only constructor, which sets ChestIds to null, and then stores
		/// the given list; the one-argument form leaves it null.
		/// </summary>
		public GetChestsEvent(string languageCode, List<int> chestIds) : this(languageCode)
		{
			this.ChestIds = chestIds;
		}
	}
}
