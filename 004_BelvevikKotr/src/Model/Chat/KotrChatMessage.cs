/*
 * A chat message that also carries the sender's KingdomInfo. That info is read from and written to
 * the "ki" JSON field, alongside the base ChatMessage fields.
 */
using Belvevik.Gripeclient.Model;
using Belvevik.Kotr.Model.Parse;

namespace Belvevik.Kotr.Model.Chat {
	public class KotrChatMessage : ChatMessage{
		public KotrChatMessage () {
		}

		public KotrChatMessage(string username, string message, string crestId, string time, KingdomInfo kingdomInfo ) : base( username, message, crestId, time ) {
			KingdomInfo = kingdomInfo;
		}

		public KingdomInfo KingdomInfo { get; set; }

		public override string ToString () {
			return string.Format ("[KotrChatMessage: KingdomInfo={0}]", KingdomInfo);
		}

		public override ChatMessage FromJson( JsonNode jsonNode, long timestamp ) {
			base.FromJson( jsonNode, timestamp );

			// The "ki" field is optional. Without it, KingdomInfo keeps its previous value.
			if ( jsonNode.HasField( "ki" ) ) {
				KingdomInfo = new KingdomInfoParser().Parse( jsonNode[ "ki" ] );
			}

			return this;
		}

		public override JsonNode ToJson() {
			JsonNode node = base.ToJson();
			// Needs KingdomInfo to be set, because its ToJson is called every time.
			node.AddField( "ki", KingdomInfo.ToJson() );

			return node;
		}
	}
}
