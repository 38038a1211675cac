/*
 * Mediator that only reports the remaining shield time from the settlement service.
 */
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Service;
using Belvevik.Lumberjack;

using UnityEngine;

public class ReturningPlayerMediator : BaseMediator {
    public long GetTimeRemaining() {
        return SettlementService.GetShieldTimeRemaining();
    }
}
