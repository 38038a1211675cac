using System;
using System.Collections;
using System.Collections.Generic;
using Belvevik.Gripeclient.Model;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.Utility.Locale;

namespace Belvevik.Kotr.View.Chat.Mediators
{
    /// <summary>
    /// Drives the chat screen: joins the region, alliance, global and language channels of the
    /// chat service, queues the incoming messages (they can arrive on the socket's thread) and
    /// hands them to the screen from a coroutine, and sends what the player submits.
    /// </summary>
    public class ChatScreenMediator : BaseMediator
    {
        private const string GLOBAL_CHANNEL = "global";
        private const string BROADCAST_CHANNEL = "__broadcast__";

        private ChatScreen _ui;
        private readonly Queue<KeyValuePair<string, ChatMessage>> _incoming = new Queue<KeyValuePair<string, ChatMessage>>();
        private readonly List<string> _joinedChannels = new List<string>();
        private string _regionChannel;
        private string _allianceChannel;
        private string _languageChannel;
        private bool _maxRetriesReached;
        private bool? _wasConnected;

        public ChatScreenMediator(ChatScreen ui)
        {
            _ui = ui;
        }

        public override void RegisterEvents()
        {
            base.RegisterEvents();
            ChatService.OnChatMessage -= HandleChatMessage;
            ChatService.OnChatMessage += HandleChatMessage;
            KotrContext.OnMaxRetriesDelegate -= HandleMaxRetriesReached;
            KotrContext.OnMaxRetriesDelegate += HandleMaxRetriesReached;
            _ui.RegisterSubmitTextHandler(SendChatMessage);
            _ui.RegisterPrivateMessageHandler(SendPrivateMessage);
            UpdateChannels();
        }

        public override void OnDestroy()
        {
            ChatService.OnChatMessage -= HandleChatMessage;
            KotrContext.OnMaxRetriesDelegate -= HandleMaxRetriesReached;
            base.OnDestroy();
        }

        /// <summary>
        /// Runs every UpdateInterval: retries the connection while it is down and follows region
        /// and alliance changes.
        /// </summary>
        public override void PeriodicUpdate()
        {
            base.PeriodicUpdate();
            bool connected = ChatService.IsConnected();
            if (!connected)
            {
                KotrContext.Instance.ChatConnectFailsafe();
            }
            if (_wasConnected != connected)
                _ui.ServiceIsActive(connected, !connected && _maxRetriesReached);
            _wasConnected = connected;
            UpdateChannels();
        }

        /// <summary>
        /// Leaves the current region channel and uses roomId in its place.
        /// </summary>
        public void ChangeChatChannel(string roomId)
        {
            if (string.IsNullOrEmpty(roomId))
                return;
            LeaveChannel(_regionChannel);
            _regionChannel = roomId;
            JoinChannel(_regionChannel);
        }

        public void ForceReconnect()
        {
            _maxRetriesReached = false;
            _joinedChannels.Clear();
            KotrContext.Instance.ForceReconnect();
        }

        public void MutePlayer(string playerId)
        {
            List<string> muteList = ClientSingleton.Instance.ChatMuteList;
            if (!string.IsNullOrEmpty(playerId) && !muteList.Contains(playerId))
                muteList.Add(playerId);
        }

        public void UnmutePlayer(string playerId)
        {
            ClientSingleton.Instance.ChatMuteList.Remove(playerId);
        }

        /// <summary>
        /// Coroutine of the screen: each frame, hands the messages queued since the last frame to
        /// the screen, sorted by channel.
        /// </summary>
        public IEnumerator ProcessIncomingChatMessages()
        {
            while (true)
            {
                List<KeyValuePair<string, ChatMessage>> pending = new List<KeyValuePair<string, ChatMessage>>();
                lock (_incoming)
                {
                    while (_incoming.Count > 0)
                        pending.Add(_incoming.Dequeue());
                }

                if (pending.Count > 0)
                {
                    List<ChatAction> region = new List<ChatAction>();
                    List<ChatAction> alliance = new List<ChatAction>();
                    List<ChatAction> global = new List<ChatAction>();
                    List<ChatAction> privates = new List<ChatAction>();
                    List<ChatAction> language = new List<ChatAction>();
                    string playerName = SettlementService.GetKingdomName();

                    foreach (KeyValuePair<string, ChatMessage> entry in pending)
                    {
                        ChatMessage message = entry.Value;
                        // The sender's user id travels in the crest id, as the sigil is looked up by it.
                        string senderId = message.CrestId.Value;
                        if (ClientSingleton.Instance.ChatMuteList.Contains(senderId))
                            continue;

                        bool isPrivate = entry.Key == ChatService.PrivateMessageChannelString;
                        // A chat message carries no race.
                        ChatAction action = new ChatAction(message.Username.Value, playerName, senderId,
                            message.ServerTimestamp.GetValueOrDefault(), message.Message.Value, string.Empty, isPrivate);

                        if (isPrivate)
                            privates.Add(action);
                        else if (entry.Key == _allianceChannel)
                            alliance.Add(action);
                        else if (entry.Key == _languageChannel)
                            language.Add(action);
                        else if (entry.Key == GLOBAL_CHANNEL || entry.Key == BROADCAST_CHANNEL)
                            global.Add(action);
                        else
                            region.Add(action);
                    }

                    _ui.UpdateChatMessagesArray(region, alliance, global, privates, language);
                }

                yield return null;
            }
        }

        private void HandleChatMessage(string channel, ChatMessage message)
        {
            lock (_incoming)
            {
                _incoming.Enqueue(new KeyValuePair<string, ChatMessage>(channel, message));
            }
        }

        private void HandleMaxRetriesReached()
        {
            _maxRetriesReached = true;
            _wasConnected = null;
        }

        /// <summary>
        /// Text shown in the channel that is open on the screen.
        /// </summary>
        private void SendChatMessage(string text)
        {
            string channel = ChatScreen.LanguageChat ? _languageChannel
                : ChatScreen.AllianceChat ? _allianceChannel
                : ChatScreen.GlobalChat ? GLOBAL_CHANNEL : _regionChannel;
            if (string.IsNullOrEmpty(channel) || !ChatService.IsConnected())
                return;

            JoinChannel(channel);
            ChatService.GetChannel(channel).SendMessage(CreateMessage(text));
        }

        /// <summary>
        /// Private text is written "@name@ text".
        /// </summary>
        private void SendPrivateMessage(string text)
        {
            int end = text.IndexOf('@', 1);
            if (end < 0 || !ChatService.IsConnected())
                return;

            string recipient = text.Substring(1, end - 1).Trim();
            string body = text.Substring(end + 1).Trim();
            if (string.IsNullOrEmpty(recipient) || string.IsNullOrEmpty(body))
                return;

            ChatService.GetChannel(ChatService.PrivateMessageChannelString).SendMessage(CreateMessage(body), recipient);
        }

        private ChatMessage CreateMessage(string text)
        {
            return new ChatMessage(SettlementService.GetKingdomName(), text, SettlementService.GetUserId(),
                DateTime.UtcNow.ToString("o"));
        }

        /// <summary>
        /// Joins the channels of the current region, alliance and language, and leaves the ones the
        /// player has left. Also keeps the screen's alliance and region in step.
        /// </summary>
        private void UpdateChannels()
        {
            if (WorldMapService.HasKingdomLocation())
            {
                string region = string.Format("region_{0}_{1}", WorldMapService.GetOurRegion().X, WorldMapService.GetOurRegion().Y);
                if (_regionChannel == null)
                    _regionChannel = region;
                _ui.RegionId = WorldMapService.GetOurRegionId();
            }

            string allianceId = SettlementService.GetAlliance();
            string allianceChannel = string.IsNullOrEmpty(allianceId) ? null : "alliance_" + allianceId;
            if (allianceChannel != _allianceChannel)
            {
                LeaveChannel(_allianceChannel);
                _allianceChannel = allianceChannel;
                _ui.AllianceName = allianceId;
                if (_allianceChannel == null)
                    _ui.AllianceChatDisabled();
                else
                    _ui.AllianceChatActivated();
            }

            _languageChannel = "lang_" + L10NUtils.GetCurrentLanguage().ToLower();

            if (ChatService.IsConnected())
            {
                JoinChannel(_regionChannel);
                JoinChannel(_allianceChannel);
                JoinChannel(GLOBAL_CHANNEL);
                JoinChannel(_languageChannel);
                // Private messages to this player arrive on the channel named after the kingdom.
                JoinChannel(ChatService.PrivateMessageChannelString);
            }
            else
            {
                // A new connection joins its channels again.
                _joinedChannels.Clear();
            }
        }

        private void JoinChannel(string name)
        {
            if (string.IsNullOrEmpty(name) || _joinedChannels.Contains(name) || !ChatService.IsConnected())
                return;

            // GetChannel joins a new channel; for the private name it makes the private message channel.
            ChatService.GetChannel(name).RequestHistory();
            _joinedChannels.Add(name);
        }

        private void LeaveChannel(string name)
        {
            if (string.IsNullOrEmpty(name))
                return;

            ChatService.LeaveChannel(name);
            _joinedChannels.Remove(name);
        }
    }
}
