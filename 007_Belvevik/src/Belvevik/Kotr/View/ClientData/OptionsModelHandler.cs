namespace Belvevik.Kotr.ClientData {
	/// <summary>
	/// Holds the options settings last downloaded from the platform server.
	/// </summary>
	public static class OptionsModelHandler {
		public static JsonNode CurrentData { get; set; }
	}
}
