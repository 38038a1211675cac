/*
 * Binds a channel to one Name and builds the JSON commands for joining, fetching history, leaving
 * and posting, each carrying that name in a "channel" field; ChannelBase sends these through its
 * command sender.
 */
namespace Belvevik.Gripeclient.Model
{
    public class Channel : ChannelBase
    {
        public string Name { get; protected set; }

        public Channel(ChannelBase.ICommandSender sender, string name)
            : base(sender)
        {
            Name = name;
        }

        protected override JsonNode MakeEstablishCommand()
        {
            JsonNode jsonCommand = new JsonNode();
            jsonCommand.AddField("call", "join_channel");
            jsonCommand.AddField("channel", Name);
            return jsonCommand;
        }

        protected override JsonNode MakeHistoryCommand()
        {
            JsonNode jsonCommand = new JsonNode();
            jsonCommand.AddField("call", "get_channel_history");
            jsonCommand.AddField("channel", Name);
            return jsonCommand;
        }

        protected override JsonNode MakeLeaveCommand()
        {
            JsonNode jsonCommand = new JsonNode();
            jsonCommand.AddField("call", "leave_channel");
            jsonCommand.AddField("channel", Name);
            return jsonCommand;
        }

        protected override JsonNode MessageToCommand(ChatMessage message, string optionalData)
        {
            JsonNode jsonCommand = new JsonNode();
            jsonCommand.AddField("call", "channel_message");
            jsonCommand.AddField("channel", Name);
            // The message is embedded as a serialized JSON string rather than a nested node, and
            // AcceptCommand in ChannelBase parses it back from that string.
            jsonCommand.AddField("message", message.ToJson().ToString());
            return jsonCommand;
        }

        protected override bool ShouldAcceptMessage(JsonNode command)
        {
            // Both the call and the channel name must match, so a channel_message for another
            // channel returns false and AcceptCommand yields null.
            return (command.GetField("call").str.Equals("channel_message") && command.GetField("channel").str.Equals(Name));
        }
    }
}
