/*
 * Sends messages as private_message commands to the recipient given in optionalData, inheriting
 * Channel's join, history, leave and acceptance logic keyed on Name.
 */
namespace Belvevik.Gripeclient.Model
{
    public class PrivateMessageChannel : Channel
    {
        public PrivateMessageChannel(ChannelBase.ICommandSender sender, string name)
            : base(sender, name)
        {
        }

        protected override JsonNode MessageToCommand(ChatMessage message, string optionalData)
        {
            JsonNode jsonCommand = new JsonNode();
            jsonCommand.AddField("call", "private_message");
            jsonCommand.AddField("dest_name", optionalData);
            // This changes the caller's message, so both the serialized copy and the original
            // carry the recipient.
            message.Target.Value = optionalData;
            jsonCommand.AddField("message", message.ToJson().ToString());
            return jsonCommand;
        }
    }
}
