using System;
using System.Collections.Generic;
using BestHTTP.WebSocket;
using Belvevik.Gripeclient.Api;
using Belvevik.Gripeclient.Model;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;
using Belvevik.Shared.Utility;
using UnityEngine;

namespace Belvevik.Gripeclient.Service
{
	/// <summary>
	/// Each channel name maps to one channel object. The broadcast channel is added in the
	/// constructor, so GetBroadcastChannel can always find it.
	/// </summary>
	public class WebSocketChatService : IChatService, ChannelBase.ICommandSender
	{
		private const string BROADCAST_CHANNEL = "__broadcast__";
		private const int KEEP_ALIVE_INTERVAL = 30;
		private const int PING_INTERVAL = 30;
		private BestHTTP.WebSocket.WebSocket _webSocket;
		private Dictionary<string, ChannelBase> _channels;
		private string _privateMessageChannel = "__privatemessages__";

		public WebSocketChatService() {
			_channels = new Dictionary<string, ChannelBase>();
			_channels[BROADCAST_CHANNEL] = new BroadcastChannel(this);
		}

		public long ServerTimeDeltaTicks {
			get { return 0; }
		}

		public void Connect(string hostname, int port, string username) {

			PrefetchSocketPolicy(hostname);

			_webSocket = new BestHTTP.WebSocket.WebSocket(new UriBuilder("ws", hostname, port).Uri);
			// BestHTTP takes this value in milliseconds. The ping thread only starts once the
			// socket has opened.
			_webSocket.PingFrequency = 1000;
			_webSocket.OnMessage = OnMessage;
			// The identify command goes out before any channel is established. Channels added
			// while disconnected are only established here.
			_webSocket.OnOpen = (obj) => {
									SendCommand(new IdentifyMessage(username).ToJson());
									EstablishAllChannels();
									_webSocket.StartPingThread = true;
								};

			// A failed Open is logged and not rethrown, so the private channel name below is still
			// set.
			try {
				_webSocket.Open();
			} catch(Exception e) {
				Logger.LogChat(LogLevel.ERROR, string.Format("ChatService: Cannot Connect for reason: <{0}>", e.ToString()));
			}

			// In case the private string was not set in the ReconnectChatService otherwise set here
			_privateMessageChannel = KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Name;
		}

		public void Disconnect() {
			try {
				if (_webSocket != null && _webSocket.IsOpen)
				{
					_webSocket.Close();
				}
			} catch(Exception e) {
				Logger.LogChat(LogLevel.ERROR, string.Format("ChatService: Cannot Disconnect for reason: <{0}>", e.ToString()));
			}
		}

		public bool IsConnected() {
			return _webSocket != null ? _webSocket.IsOpen : false;
		}

		/// <summary>
		/// Any parse or dispatch exception is logged and the frame is dropped, so one bad message
		/// does not escape the socket callback.
		/// </summary>
		private void OnMessage(BestHTTP.WebSocket.WebSocket arg1, string arg2) {
			try {
				JsonNode command = new JsonNode(arg2);
				SendIncomingCommandToChannels(command);
			} catch (Exception e) {
				Logger.LogChat(LogLevel.ERROR, string.Format("ChatService: Cannot parse chat message for reason: <{0}>", e.ToString()));
			}
		}

		public ChannelBase GetBroadcastChannel() {
			return _channels[BROADCAST_CHANNEL];
		}

		public ChannelBase GetChannel(string name) {

			// "__privatemessages__" is an alias for the channel keyed by the kingdom name. If that
			// channel is missing, it is created and established. The lookup is always redirected
			// to it.
			if (name == "__privatemessages__" || name == KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Name) {
				if (!_channels.ContainsKey(KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Name)) {
					// This should not be needed but seems that sometimes the chat server is re-connected before the 
					// chat session fully reconnects to the main webserver to get the kingdom name. So need to re-create the
					// channel for this kingdom after the webserver session reconnects. This will happen right at the reconnect
					// when the data sync is re-establshed
					_privateMessageChannel = KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Name;
					name = _privateMessageChannel;

					_channels[_privateMessageChannel] = new PrivateMessageChannel(this, name);
					_channels[_privateMessageChannel].Establish();
				}
				name = KotrContext.Instance.ServerContext.Api.Models.FetchModel<Kingdom>().Name;
			}

			ConnectToChannel(name);
			return _channels[name];
		}

		public void ConnectToChannel(string name) {
			// A null, empty or already-known name is ignored, so an existing channel is never
			// replaced. While disconnected, the channel waits for EstablishAllChannels on open.
			if (string.IsNullOrEmpty(name) || _channels.ContainsKey(name)) {
				return;
			}

			ChannelBase channel;
			channel = new Channel(this, name);

			_channels[name] = channel;
			if (IsConnected()) {
				channel.Establish();
			}
		}

		public void LeaveChannel(string name) {
			// Leave is sent before removal. Unknown names are ignored.
			if (_channels.ContainsKey(name)) {
				_channels[name].Leave();
				_channels.Remove(name);
			}
		}

		public Action<string, ChatMessage> OnChatMessage { get; set; }

		public bool IsReconnecting { get; protected set; }

		/// <summary>
		/// Two channels are not counted as client channels: broadcast and private messages. For
		/// example, those two plus three joined channels gives 3.
		/// </summary>
		public int NumClientChannelsConnected { get { return _channels.Count - 2; } }

		public string PrivateMessageChannelString { get { return _privateMessageChannel; } }

		public void SendCommand(JsonNode command) {
			// Requires Connect to have created the socket first.
			_webSocket.Send(command.ToString());
		}

		/// <summary>
		/// Every channel sees every command, and a non-null result means that channel accepted it.
		/// OnChatMessage must be assigned first. A null handler throws here, and OnMessage's catch
		/// drops the message.
		/// </summary>
		private void SendIncomingCommandToChannels(JsonNode command) {
			foreach (string channelKey in _channels.Keys) {
				ChatMessage result = _channels[channelKey].AcceptCommand(command);

				if (result != null) {
					OnChatMessage(channelKey, result);
				}
			}
		}

		private void EstablishAllChannels() {
			foreach (ChannelBase channel in _channels.Values)
			{
				channel.Establish();
			}
		}

		private static void PrefetchSocketPolicy(string host) {

		}
	}
}
