using System;
using Belvevik.Gripeclient.Model;

namespace Belvevik.Gripeclient.Api
{
    /// <summary>
    /// ServerTimeDeltaTicks is server time minus client time, in .NET ticks of 100 nanoseconds. A
    /// value of 20,000,000 means the server clock runs two seconds ahead, and adding the delta to a
    /// local time gives the server's time. OnChatMessage receives each parsed ChatMessage together
    /// with a string.
    /// </summary>
    public interface IChatService
    {
        /// <summary>
        /// Sets the action that should be taken when a chat message is received.
        /// </summary>
        Action<string, ChatMessage> OnChatMessage { get; set; }

        /// <summary>
        /// Gets a value indicating whether this instance is reconnecting.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is reconnecting; otherwise, <c>false</c>.
        /// </value>
        bool IsReconnecting { get; }

        /// <summary>
        /// Gets the private message channel string.
        /// </summary>
        string PrivateMessageChannelString { get; }

        /// <summary>
        /// Gets the number of clients connected in channels.
        /// </summary>
        int NumClientChannelsConnected { get; }

        /// <summary>
        /// Gets the ticks by which the chat server time is ahead of the client time.
        /// </summary>
        long ServerTimeDeltaTicks { get; }

        /// <summary>
        /// Connects to a chat server.
        /// </summary>
        /// <param name="hostname">The hostname.</param>
        /// <param name="port">The port.</param>
        /// <param name="username">The username.</param>
        void Connect(string hostname, int port, string username);

        /// <summary>
        /// Initiates disconnect from the chat server.
        /// </summary>
        void Disconnect();

        /// <summary>
        /// Determines whether client is connected to a chat server.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if client has a connection to a chat server; otherwise, <c>false</c>.
        /// </returns>
        bool IsConnected();

        /// <summary>
        /// Leaves a channel.
        /// </summary>
        /// <param name="name">The name.</param>
        void LeaveChannel(string name);

        /// <summary>
        /// Gets the broadcast channel.
        /// </summary>
        ChannelBase GetBroadcastChannel();

        /// <summary>
        /// Gets a channel.
        /// </summary>
        /// <param name="name">The name.</param>
        ChannelBase GetChannel(string name);

        /// <summary>
        /// Connects to a channel.
        /// </summary>
        /// <param name="name">The name.</param>
        void ConnectToChannel(string name);
    }
}
