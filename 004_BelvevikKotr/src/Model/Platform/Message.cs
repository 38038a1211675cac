namespace Belvevik.Kotr.Model.Platform {
	using System;
	using Belvevik.Kotr.Context;

	/// <summary>
	/// One live-ops news message from the platform server. Content holds the title on its first
	/// line and the text after it.
	/// </summary>
	public class Message {
		public string Id { get; protected set; }
		public string Category { get; protected set; }
		public string Title { get; protected set; }
		public string Content { get; protected set; }
		public string SenderName { get; protected set; }
		/// <summary>
		/// Colour of the title and time stamp, as an NGUI colour code such as "FFFFFF".
		/// </summary>
		public string Color { get; protected set; }
		/// <summary>
		/// Name of the icon shown beside the message; empty for none.
		/// </summary>
		public string Icon { get; protected set; }
		public DateTime Timestamp { get; protected set; }

		/// <summary>
		/// Reads "id", "category", "title", "content", "sender_name", "color", "icon" and
		/// "timestamp"; a missing or null text field reads as an empty string.
		/// </summary>
		public static Message FromJson(JsonNode json) {
			var message = new Message();
			message.Id = GetString(json, "id");
			message.Category = GetString(json, "category");
			message.Title = GetString(json, "title");
			message.Content = GetString(json, "content");
			message.SenderName = GetString(json, "sender_name");
			message.Color = GetString(json, "color");
			message.Icon = GetString(json, "icon");
			message.Timestamp = KotrContext.Instance.DateTimeFactory.Parse(json["timestamp"].str);
			return message;
		}

		private static string GetString(JsonNode json, string field) {
			return json.HasFieldValue(field) ? json[field].str : string.Empty;
		}
	}
}
