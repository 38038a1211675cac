/*
 * Wraps chat messages in a "broadcast" command and accepts only incoming commands whose call is
 * "broadcast". It keeps the base's null establish, history and leave commands, so those calls send
 * nothing.
 */
namespace Belvevik.Gripeclient.Model
{
    public class BroadcastChannel : ChannelBase
    {
        public BroadcastChannel(ChannelBase.ICommandSender sender) : base(sender) { }

        protected override JsonNode MessageToCommand(ChatMessage message, string optionalData)
        {
            JsonNode jsonCommand = new JsonNode();
            jsonCommand.AddField("call", "broadcast");
            jsonCommand.AddField("message", message.ToJson().ToString());
            return jsonCommand;
        }

        protected override bool ShouldAcceptMessage(JsonNode command)
        {
            return command.GetField("call").str.Equals("broadcast");
        }
    }
}
