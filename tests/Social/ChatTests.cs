using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using Belvevik.Gripeclient.Model;
using Belvevik.Kotr.Service;
using Belvevik.Tests.Start;
using UnityEngine;
using Xunit;
using static Belvevik.Tests.Social.Play;

namespace Belvevik.Tests.Social
{
    // Chat. The player's chat (ChatScreen, its mediator, KotrContext's connection, the web socket chat service) against another
    // chat client made of 002's own channels: history on join, no input on the alliance tab out of an alliance, realm and private
    // messages both ways, and a dropped connection retried up to KotrContext's limit, then reconnected by the player.
    [Collection("Social")]
    public class ChatTests
    {
        readonly Game _game;
        public ChatTests(SocialGame game) { _game = game.Game; }

        [Fact]
        public void TwoClientsTalkOnTheRealmAndPrivatelyAndADroppedChatIsRetriedToItsLimit()
        {
            Game g = _game;
            Belvevik.Kotr.Model.WorldMap.MapPoint region = Game.Service<WorldMapService>().GetOurRegion();
            string realm = "region_" + region.X + "_" + region.Y, me = g.Player.Name;
            using Peer wanderer = new Peer(g.World.BaseUrl, "Wanderer");
            wanderer.Say(realm, "hello from before");

            // The chat shows to players past the tutorial (this one); its realm tab brings the realm's history.
            ChatScreen chat = g.Until(() => Shown<ChatScreen>());
            Assert.True(g.Tap(Child(chat, "_regionalChatButton"), () => Said(chat, "Wanderer", "hello from before"), 60), "the realm's history is not shown");
            Assert.False(Has(chat, "_chatOffMessage"), "the connected chat says it is off");

            // The alliance tab of a player in no alliance says so and hides the input (a line typed there would go nowhere).
            // It stays hidden past the screen's periodic update (every 2 s of game time).
            Assert.True(g.Tap(Child(chat, "_allianceChatButton"), () => Has(chat, "_noAllianceHolder")), "no alliance is not told");
            float tapped = Time.time;
            g.Run(() => Time.time > tapped + 3);
            Assert.False(chat._input.gameObject.activeInHierarchy, "the input shows on the alliance tab");
            Assert.True(g.Tap(Child(chat, "_regionalChatButton"), () => chat._input.gameObject.activeInHierarchy), "the realm tab hides its input");

            // The player writes on the realm (Return on the still empty input first sends nothing); the other client reads it, from
            // the player's kingdom.
            Type(chat, "");
            Type(chat, "hi realm");
            Assert.True(g.Run(() => wanderer.Heard(realm, me, "hi realm")), "the realm message did not arrive");
            Assert.Equal(new[] { "hi realm" }, wanderer.Messages.Where(m => m.Sender == me).Select(m => m.Text));
            Assert.Equal(g.Player.Id, wanderer.Messages.Last(m => m.Text == "hi realm").CrestId);

            // Private messages both ways: the player's own channel gets the other's; a tap on its line opens the sender's options,
            // whose private message button starts the answer "@name@ ", which goes to the other's.
            wanderer.Whisper(me, "psst");
            Assert.True(g.Run(() => Said(chat, "Wanderer", "psst")), "the private message is not shown");
            g.Tap(chat.ChatEntries.First(e => e.gameObject.activeInHierarchy && Texts(e).Contains("psst")).gameObject, () => Has(chat, "_userWindow"));
            Assert.Contains("Wanderer", Texts(Child(chat, "_userWindow").transform));
            g.Tap(Child(chat, "_userWindowPrivateMessageButton"), () => chat._input.text == "@Wanderer@ ");
            Type(chat, "hush");
            Assert.True(g.Run(() => wanderer.Heard("Wanderer", me, "hush")), "the private answer did not arrive");

            // The chat server drops everyone and refuses them: the screen says it is reconnecting, the attempts run out, and then it
            // offers the reconnect button; once the server is back the player's tap reconnects and the realm talks again.
            Admin(g, "open=false");
            Assert.True(g.Run(() => Has(chat, "_chatServiceOffGroup")), "the drop is not shown");
            Assert.Contains("chatscreen_attempting_reconnect", Texts(chat));
            Assert.True(g.Run(() => Has(chat, "_reconnectButton"), 60), "the retries did not end");
            Assert.Contains("chatscreen_reconnect_failed", Texts(chat));
            Admin(g, "open=true");
            g.Run(() => false, 3);
            Assert.True(Has(chat, "_reconnectButton"), "it went on retrying after its limit");
            g.Tap(Child(chat, "_reconnectButton"), () => !Has(chat, "_chatServiceOffGroup"));
            using Peer again = new Peer(g.World.BaseUrl, "Wanderer");
            again.Say(realm, "welcome back");
            Assert.True(g.Run(() => Said(chat, "Wanderer", "welcome back")), "the reconnected chat does not get the realm");
        }

        static bool Said(ChatScreen chat, string sender, string text)
        {
            return chat.ChatEntries.Any(e => e.gameObject.activeInHierarchy && Texts(e).Contains(sender) && Texts(e).Contains(text));
        }

        // The player selects the chat's input, types the text and presses return.
        static void Type(ChatScreen chat, string text)
        {
            chat._input.gameObject.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
            chat._input.gameObject.SendMessage("OnInput", text + "\n", SendMessageOptions.DontRequireReceiver);
        }

        static void Admin(Game g, string query)
        {
            using HttpClient http = new HttpClient();
            http.PostAsync(g.World.BaseUrl + "/admin/chat?" + query, null).Result.EnsureSuccessStatusCode();
        }

        /// <summary>Another player's chat client: 002's IdentifyMessage and channels over a web socket to the chat server.</summary>
        sealed class Peer : ChannelBase.ICommandSender, IDisposable
        {
            public sealed class Line { public string Channel, Sender, Text, CrestId; }

            readonly ClientWebSocket _socket = new ClientWebSocket();
            readonly Dictionary<string, ChannelBase> _channels = new Dictionary<string, ChannelBase>();
            readonly List<Line> _lines = new List<Line>();
            readonly string _name;

            public Peer(string baseUrl, string name)
            {
                _name = name;
                _socket.ConnectAsync(new Uri(baseUrl.Replace("http://", "ws://") + "/"), CancellationToken.None).Wait();
                SendCommand(new IdentifyMessage(name).ToJson());
                Join(name, new PrivateMessageChannel(this, name));
                new Thread(Receive) { IsBackground = true }.Start();
            }

            public List<Line> Messages { get { lock (_lines) return _lines.ToList(); } }

            public bool Heard(string channel, string sender, string text)
            {
                return Messages.Any(m => m.Channel == channel && m.Sender == sender && m.Text == text);
            }

            public void Say(string channel, string text)
            {
                if (!_channels.ContainsKey(channel)) Join(channel, new Channel(this, channel));
                _channels[channel].SendMessage(new ChatMessage(_name, text, "wanderer-id", DateTime.UtcNow.ToString("o")));
            }

            public void Whisper(string to, string text)
            {
                _channels[_name].SendMessage(new ChatMessage(_name, text, "wanderer-id", DateTime.UtcNow.ToString("o")), to);
            }

            void Join(string name, ChannelBase channel)
            {
                lock (_channels) _channels[name] = channel;
                channel.Establish();
            }

            public void SendCommand(JsonNode command)
            {
                lock (_socket) _socket.SendAsync(Encoding.UTF8.GetBytes(command.ToString()), WebSocketMessageType.Text, true, CancellationToken.None).Wait();
            }

            void Receive()
            {
                byte[] buffer = new byte[65536];
                try
                {
                    while (_socket.State == WebSocketState.Open)
                    {
                        WebSocketReceiveResult r = _socket.ReceiveAsync(buffer, CancellationToken.None).Result;
                        if (r.MessageType == WebSocketMessageType.Close) return;
                        JsonNode command = new JsonNode(Encoding.UTF8.GetString(buffer, 0, r.Count));
                        KeyValuePair<string, ChannelBase>[] channels;
                        lock (_channels) channels = _channels.ToArray();
                        foreach (KeyValuePair<string, ChannelBase> c in channels)
                        {
                            ChatMessage m = c.Value.AcceptCommand(command);
                            if (m != null) lock (_lines) _lines.Add(new Line { Channel = c.Key, Sender = m.Username.Value, Text = m.Message.Value, CrestId = m.CrestId.Value });
                        }
                    }
                }
                catch (AggregateException) { }
            }

            public void Dispose()
            {
                if (_socket.State == WebSocketState.Open) _socket.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).Wait(5000);
                _socket.Dispose();
            }
        }
    }
}
