namespace Belvevik.Kotr.Model.Platform {
	using System;
	using System.Collections.Generic;
	using Belvevik.Kotr.Context;

	/// <summary>
	/// The live-ops news messages of one fetch, in server order, and when they were fetched. They
	/// are due for a refresh REFRESH_INTERVAL milliseconds after the fetch.
	/// </summary>
	public class LiveOpsMessages {
		public static readonly long REFRESH_INTERVAL = 5 * 60 * 1000;

		public LiveOpsMessages() {
			Messages = new List<Message>();
			LastUpdate = KotrContext.Instance.DateTimeFactory.UtcNow;
		}

		public List<Message> Messages { get; protected set; }

		public DateTime LastUpdate { get; protected set; }

		/// <summary>
		/// Milliseconds since the messages were fetched.
		/// </summary>
		public long TimeSinceLastUpdate {
			get { return (long)(KotrContext.Instance.DateTimeFactory.UtcNow - LastUpdate).TotalMilliseconds; }
		}

		public bool TimeForRefresh {
			get { return TimeSinceLastUpdate >= REFRESH_INTERVAL; }
		}

		/// <summary>
		/// Reads the "messages" list; null entries are skipped.
		/// </summary>
		public static LiveOpsMessages FromJson(JsonNode json) {
			var messages = new LiveOpsMessages();
			foreach (JsonNode messageJson in json.list) {
				if (messageJson.type != JsonNode.Type.NULL) {
					messages.Messages.Add(Message.FromJson(messageJson));
				}
			}
			return messages;
		}
	}
}
