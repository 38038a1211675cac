namespace Belvevik.Kotr.Model.Platform {
	using System.Collections.Generic;

	/// <summary>
	/// The push topics a device is subscribed to.
	/// </summary>
	public class MessageTopics {
		public MessageTopics() {
			Topics = new List<string>();
		}

		public List<string> Topics { get; protected set; }

		/// <summary>
		/// Reads the "topics" list of topic names; entries that are not strings are skipped.
		/// </summary>
		public static MessageTopics FromJson(JsonNode json) {
			var topics = new MessageTopics();
			foreach (JsonNode topicJson in json.list) {
				if (topicJson.type == JsonNode.Type.STRING) {
					topics.Topics.Add(topicJson.str);
				}
			}
			return topics;
		}
	}
}
