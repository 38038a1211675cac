namespace Belvevik.Kotr.ClientData {
	/// <summary>
	/// Parses JSON text downloaded from the platform server into a JsonNode.
	/// </summary>
	public static class JsonObject {
		public static JsonNode Parse(string text) {
			return new JsonNode(text);
		}
	}
}
