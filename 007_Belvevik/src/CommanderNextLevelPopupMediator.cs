/*
 * Mediator whose single action buys XP for a commander by its id.
 */
using Belvevik.Kotr.View.Mediators;

public class CommanderNextLevelPopupMediator : BaseMediator {
	public void PurchaseNextLevel(int commanderId) {
		CommanderService.BuyCommanderXp(commanderId);
	}
}
