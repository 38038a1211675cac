/*
 * Connects the attack screen to game services: it forwards the screen's attack event to
 * BattleService and relays scout requests. It also pushes scout cost, affordability, detection
 * percentage and time since the last scout back to the screen. The constructor subscribes to the
 * UI, sync, battle and scout-report events, and OnDestroy removes those same subscriptions. The
 * scout cost comes back asynchronously, through a kingdom info request whose callback computes it.
 * _reportTime is set once a matching scout report is found, and from then on it drives the
 * elapsed-time display.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Belvevik.Kotr.Context;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.Core;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Model.WorldMap;
using Belvevik.Kotr.Model.Scouting;
public class AttackPlayerScreenMediator : BaseMediator
{
	private AttackPlayerScreen _ui;
	/// <summary>
	/// MinValue means no scout report for this target has been seen yet.
	/// </summary>
	private DateTime _reportTime = DateTime.MinValue;
	public AttackPlayerScreenMediator(AttackPlayerScreen ui)
	{
		_ui = ui;
		// Removing before adding leaves exactly one subscription, even if the handler was already
		// attached.
		_ui.OnAttack -= AttackDistricts;
		_ui.OnAttack += AttackDistricts;
		RegisterEvents();	
	}

    public override void RegisterEvents()
    {
        base.RegisterEvents();
		GameEvents.OnSyncComplete += OnPotentialResourcesChanged;
		BattleEvents.OnBattleCreated += HandleCreateBattleResponse;
        ScoutingService.RegisterScoutReportListener(OnScouted);
    }

	public override void OnDestroy()
	{
		_ui.OnAttack -= AttackDistricts;
		GameEvents.OnSyncComplete -= OnPotentialResourcesChanged;
		BattleEvents.OnBattleCreated -= HandleCreateBattleResponse;
		base.OnDestroy();
        ScoutingService.UnRegisterScoutReportListener(OnScouted);
	}

	public override void PeriodicUpdate ()
	{
		base.PeriodicUpdate ();

		// Until RefreshScoutInfo finds a report for this target, no elapsed time is pushed.
		if (_reportTime != DateTime.MinValue) 
		{
			_ui.UpdateScoutTime (GetMillisecondsSinceLastScout (_reportTime.Ticks));
		}
	}

	public void InsureStreak(int commanderId, CallbackContainer<int> callbacks)
	{
		// Ids below zero mean no commander, so the service is not called and the callbacks never
		// fire.
		if (commanderId > -1)
		{
			CommanderService.InsureCommanderStreak(commanderId, callbacks);
		}
	}

	public void RequestBattleRatingDetaValue(string targetKingdomId)
	{
		string userId = SettlementService.GetUserId();
		InfoAggregratorService.GetBattleRatings (userId, targetKingdomId, _ui.BattleRatingDelta, false);
	}

	private long GetMillisecondsSinceLastScout(long ticks)
	{
		// Ticks are 100 ns each, so dividing by 10,000 gives milliseconds; for example, 25,000,000
		// ticks apart becomes 2,500 ms.
		return (KotrContext.Instance.DateTimeFactory.UtcNow.Ticks - ticks) / TimeSpan.TicksPerMillisecond;
	}

	private void HandleCreateBattleResponse()
	{
		// A sync is scheduled only when a settlement service exists and reports a shield.
		if (SettlementService != null && SettlementService.Shielded())
		{
			KotrContext.Instance.ServerContext.Api.Services.GetService<GameService>().ScheduleSync();
		}
	}

	private void AttackDistricts(string targetKingdomId, List<string> targets, int withCommanderId, TravelPath path)
	{
		CallbackContainer<int> callback = new CallbackContainer<int>(AttackDistrictsSuccessHandler, AttackDistrictsErrorHandler);
		
		BattleService.AttackDistricts(targetKingdomId, targets, withCommanderId, path, callback );
	}

	private void AttackDistrictsSuccessHandler(int value)
	{
		// do noting
	}

	private void AttackDistrictsErrorHandler(Belvevik.Server.Api.GSError error)
	{
		// do nothing
	}

	private void OnPotentialResourcesChanged()
	{
		UpdateScoutCost();
	}

	public void UpdateScoutCost()
	{
		KingdomInfoService.Request(_ui.TargetKingdomId, KingdomInfoReturned, true);
	}
	
	private void KingdomInfoReturned(string userId, KingdomInfo kingdomInfo)
	{
		int scoutCost = ScoutingService.GetScoutCost(kingdomInfo);
		// The chance is scaled to a whole percent and truncated, so 0.357 becomes 35.
		int detectionRating = (int)(ScoutingService.GetScoutDetectionChance() * 100);

		_ui.UpdateCanAffordScout(scoutCost, SettlementService.GetCurrentResources(), detectionRating);
	}

	private void OnScouted(ScoutReportData report)
	{
		_ui.SendScoutComplete();
		RefreshScoutInfo();
	}

	public void ManualRefresh()
	{
		RefreshScoutInfo();
	}

	private void RefreshScoutInfo()
	{
		// This only starts the cost request; the result arrives later in KingdomInfoReturned.
		UpdateScoutCost();
		
		List<ScoutReportData> reports = ScoutingService.GetScoutReports();
		ScoutReportData report = null;

		if (reports != null && reports.Count > 0)
		{
			foreach (ScoutReportData entry in reports)
			{
				// The first report whose TargetId matches is used and the rest are ignored.
				if (entry.TargetId.Equals(_ui.TargetKingdomId))
				{
                    report = entry;
					break;
				}
			}
			
			if (report != null)
			{
                _reportTime = report.ScoutTime;
				_ui.UpdateScoutTime(GetMillisecondsSinceLastScout(_reportTime.Ticks));
			}

			// If reports exist but none matches, null is passed; if there are no reports, this
			// call is skipped.
			_ui.ScoutInfoUpdated(report);
		}
	}

	public void SendScout(string targetKingdomId)
	{
		ScoutingService.SendScout(targetKingdomId);
	}
}
