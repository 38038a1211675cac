/*
 * Builds the identify command, a JSON object with call set to "identify" and name set to the given
 * name; Call stays settable, so the call value that ToJson writes can change after construction.
 */
namespace Belvevik.Gripeclient.Model
{
    public class IdentifyMessage
    {
         public StringField Name { get; protected set; }
        public StringField Call { get; set; }  

        public IdentifyMessage(string name)
        {
            Call = new StringField("call", "identify");
            Name = new StringField("name", name);
        }

        public JsonNode ToJson()
        {
            JsonNode jsonNode = new JsonNode();
            jsonNode.AddField(Call.Key, Call.Value);
            jsonNode.AddField(Name.Key, Name.Value);
            return jsonNode;
        }
    }
}
