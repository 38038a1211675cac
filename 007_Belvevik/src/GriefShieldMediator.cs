/*
 * Mediator that passes battle report lookups by id, and the remaining shield time, through to game
 * services.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;

using UnityEngine;

public class GriefShieldMediator : BaseMediator {
	public BattleReport GetReport(string battleId) {
		return BattleService.GetBattleReport(battleId);
	}

    public long GetTimeRemaining() {
        return SettlementService.GetShieldTimeRemaining();
    }
}
