using System.Collections.Generic;

namespace Belvevik.Server.Api {
	/// <summary>
	/// The models and the error, if any, parsed from a single response.
	/// </summary>
	public class ParserResult {
		/// <summary>
		/// Entries starts empty here; HandleResponse sets it to null for non-200 replies, so
		/// readers must check for null.
		/// </summary>
		public ParserResult()
		{
			Entries = new Dictionary<string, GSModel> ();
			Error = null;
		}

		internal Dictionary<string, GSModel> Entries { get; set; }

		internal GSError Error { get; set; }
	}
}
