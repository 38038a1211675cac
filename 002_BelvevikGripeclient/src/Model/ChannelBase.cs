/*
 * Holds the shared flow for a chat channel: subclasses decide how an outgoing ChatMessage becomes
 * a JSON command and which incoming commands belong to them, while this base sends every built
 * command through one ICommandSender. Establish, RequestHistory and Leave send only when the
 * subclass returns a non-null command, so channels without those commands stay silent.
 */
namespace Belvevik.Gripeclient.Model
{
    public abstract class ChannelBase
    {
        private ChannelBase.ICommandSender sender;
        private const int MAX_MESSAGES = 200;

        protected abstract bool ShouldAcceptMessage(JsonNode command);

        protected abstract JsonNode MessageToCommand(ChatMessage message, string optionalData = null);

        public ChannelBase(ChannelBase.ICommandSender sender)
        {
            this.sender = sender;
        }

        public void SendMessage(ChatMessage message, string optionalData = null)
        {
            sender.SendCommand(MessageToCommand(message, optionalData));
        }

        public ChatMessage AcceptCommand(JsonNode command)
        {
            if (ShouldAcceptMessage(command))
            {
                // The command's numeric timestamp is truncated to a long and stored as the
                // message's ServerTimestamp.
                long timestamp = (long)command.GetField("timestamp").n;
                // The "message" field holds JSON as a string, so it is parsed into a new JsonNode
                // before FromJson fills a fresh ChatMessage; rejected commands return null
                // instead.
                return new ChatMessage().FromJson(new JsonNode(command.GetField("message").str), timestamp);
            }

            return null;
        }

        public void Establish()
        {
            JsonNode command = MakeEstablishCommand();
            if (command != null)
            {
                sender.SendCommand(command);
            }
        }

        public void RequestHistory()
        {
            JsonNode command = MakeHistoryCommand();
            if (command != null)
            {
                sender.SendCommand(command);
            }
        }

        public void Leave()
        {
            JsonNode command = MakeLeaveCommand();
            if (command != null)
            {
                sender.SendCommand(command);
            }
        }

        protected virtual JsonNode MakeEstablishCommand()
        {
            return null;
        }

        protected virtual JsonNode MakeHistoryCommand()
        {
            return null;
        }

        protected virtual JsonNode MakeLeaveCommand()
        {
            return null;
        }

        public interface ICommandSender
        {
            void SendCommand(JsonNode command);
        }
    }
}
