/*
 * Request event naming, by ChestId, the chest to buy.
 */
using Belvevik.RoboPuppy;

namespace Belvevik.Kotr.Context.Platform.Events
{
	public class BuyChest : Event
	{
        public int ChestId {get; private set;}

		public BuyChest(int chestId) : base(EventTypes.BUY_CHESTS_REQUEST)
		{
			this.ChestId = chestId;
		}
	}
}
