/*
 * Wraps a GET request whose parameter dictionary, read through Params from the base class, is
 * joined onto the URL as key=value pairs.
 */
namespace Belvevik.Server.Network
{
	using global::System.Collections.Generic;
	using global::System.Text;

	using Belvevik.Server.Network;


	/// <summary>
	/// Represents a request that is passed with GET
	/// </summary>
	internal class GetRequest : HttpRequest
	{
		public GetRequest(string url, string path) : base(url, path) { }

		internal Dictionary<string, string> Params { get { return this.parameters; } }
		
		internal string UrlWithParams
		{
			get
			{
				StringBuilder sb = new StringBuilder(this.URL).Append("?");
				foreach (var kvp in this.Params)
				{
					// Each pair ends with &, so {a=1} gives URL?a=1& and an empty dictionary gives
					// URL?.
					sb.Append(kvp.Key).Append("=").Append(kvp.Value).Append("&");
				}
				
				return sb.ToString();
			}
		}
	}
}
