/*
 * Holds a resource type and a silver range that can only be read from outside; the trade-screen
 * mediator fills FromSilver with 0 and ToSilver with the trade's silver value.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.View.Hud.Mediators
{
	public class MarketResource
	{
		public MarketResource(ResourceTypes resourceType, int fromSilver, int toSilver)
		{
			this.ResourceType = resourceType;
			this.ToSilver = toSilver;
			this.FromSilver = fromSilver;
		}

		public ResourceTypes ResourceType { get; private set; }

		public int FromSilver { get; private set; }

		public int ToSilver { get; private set; }
	}
}
