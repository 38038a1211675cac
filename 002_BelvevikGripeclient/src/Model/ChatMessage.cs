/*
 * Represents one chat message as key/value string fields. ToJson writes them under the keys name,
 * msg, crestId, target and time, and FromJson reads them back from a parsed node together with a
 * server timestamp.
 */
namespace Belvevik.Gripeclient.Model
{
    public class ChatMessage
    {
        public ChatMessage()
            : this("", "", "", "")
        {
        }

        public ChatMessage(string username, string message, string crestId, string time)
        {
            Username = new StringField("name", username);
            // Target starts null in both constructors. Only a private message sets it, and
            // FromJson resets it to null when the incoming JSON has no target value.
            Target = new StringField("target", null);
            Message = new StringField("msg", message);
            CrestId = new StringField("crestId", crestId);
            Time = new StringField("time", time);
        }

        public StringField Username { get; set; }
        public StringField Target { get; set; }
        public StringField Message { get; set; }
        public StringField CrestId { get; set; }
        public StringField Time { get; set; }
        public long? ServerTimestamp { get; set; }
        public JsonNode Json { get; set; }

        public virtual JsonNode ToJson()
        {
            JsonNode jsonNode = new JsonNode();
            jsonNode.AddField(Username.Key, Username.Value);
            jsonNode.AddField(Message.Key, Message.Value);
            jsonNode.AddField(CrestId.Key, CrestId.Value);
            jsonNode.AddField(Target.Key, Target.Value);
            jsonNode.AddField(Time.Key, Time.Value);

            return jsonNode;
        }

        public virtual ChatMessage FromJson(JsonNode jsonNode, long timestamp)
        {
            // FromJson overwrites this instance in place and returns it, so it can be chained
            // after construction. It keeps the raw node in Json.
            Json = jsonNode;
            Username.Value = jsonNode[Username.Key].str;
            Message.Value = jsonNode[Message.Key].str;
            CrestId.Value = jsonNode[CrestId.Key].str;
            Time.Value = jsonNode[Time.Key].str;

            if (jsonNode.HasFieldValue(Target.Key))
            {
                Target.Value = jsonNode.GetNullableField(Target.Key).str;
            }
            else
            {
                Target.Value = null;
            }

            ServerTimestamp = timestamp;

            return this;
        }
    }
}
