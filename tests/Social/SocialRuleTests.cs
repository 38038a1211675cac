using System.Collections.Generic;
using System.Linq;
using Belvevik.Gripeclient.Model;
using Belvevik.Kotr.Model.Platform;
using Belvevik.Shared.Utility;
using Xunit;

namespace Belvevik.Tests.Social
{
    // The rules the social jobs rest on, where the client computes them: an alliance's members ranked by the members view's comparer,
    // and which of 002's channels takes an incoming chat command.
    public class SocialRuleTests
    {
        // Largest battle rating first; equal ratings by the larger server position, then the larger id.
        [Fact]
        public void AllianceMembersRankByRatingThenPositionThenIdLargestFirst()
        {
            var rows = new List<RankingRow>
            {
                new RankingRow(7, 0, 0, 990, "north"), new RankingRow(2, 0, 0, 1020, "east"),
                new RankingRow(3, 0, 0, 990, "south"), new RankingRow(3, 0, 0, 990, "west"),
            };
            rows.Sort(new BattleRatingRankingRowComparer());
            Assert.Equal(new[] { "east", "north", "west", "south" }, rows.Select(r => r.Id));
        }

        // A channel message belongs to the channel of its name only (a private channel is the one named after its owner); a
        // broadcast to the broadcast channel; the server's timestamp is kept truncated.
        [Fact]
        public void AChatCommandIsTakenOnlyByTheChannelItNames()
        {
            var sent = new List<JsonNode>();
            var sender = new Sender(sent);
            var realm = new Channel(sender, "region_0_0");
            var other = new Channel(sender, "region_1_0");
            var mine = new PrivateMessageChannel(sender, "Ashford");
            var broadcast = new BroadcastChannel(sender);

            realm.SendMessage(new ChatMessage("Wanderer", "hello", "w", "t"));
            sent[0].AddField("timestamp", 1234.9);
            Assert.Equal(new[] { "hello", null, null, null }, new ChannelBase[] { realm, other, mine, broadcast }.Select(c => c.AcceptCommand(sent[0])?.Message.Value));
            Assert.Equal(1234L, realm.AcceptCommand(sent[0]).ServerTimestamp);

            // A private message names its receiver; the server hands it on as a message of the receiver's channel.
            mine.SendMessage(new ChatMessage("Ashford", "psst", "a", "t"), "Wanderer");
            Assert.Equal("Wanderer", sent[1].GetField("dest_name").str);
            var relayed = new JsonNode();
            relayed.AddField("call", "channel_message");
            relayed.AddField("channel", "Ashford");
            relayed.AddField("message", new ChatMessage("Wanderer", "psst back", "w", "t").ToJson().ToString());
            relayed.AddField("timestamp", 5);
            Assert.Equal(new[] { null, null, "psst back", null }, new ChannelBase[] { realm, other, mine, broadcast }.Select(c => c.AcceptCommand(relayed)?.Message.Value));
        }

        // The alliance rejoin cooldown reads the server's unix timestamp back to a date: a date made a timestamp reads back as itself.
        [Fact]
        public void ADateMadeAUnixTimestampReadsBackAsItself()
        {
            var left = new System.DateTime(2020, 1, 2, 3, 4, 5, System.DateTimeKind.Utc);
            Assert.Equal(left, Utilities.UnixTimestampToDateTime(Utilities.DateTimeToUnixTimestamp(left)));
        }

        sealed class Sender : ChannelBase.ICommandSender
        {
            readonly List<JsonNode> _sent;
            public Sender(List<JsonNode> sent) { _sent = sent; }
            public void SendCommand(JsonNode command) { _sent.Add(command); }
        }
    }
}
