/*
 * Connects the defenses screen to the defense, military, commander, battle and settlement
 * services. The constructor registers RefreshDistictAssignments as a defenses-update callback, and
 * each refresh clears WaitingForResponse and pushes defenders and wall data to the screen.
 * AssignCommander and RemoveCommander set WaitingForResponse before calling the service.
 * PeriodicUpdate drops attacks that have arrived, recounts detected incoming attacks and asks for
 * each attacker's details; the replies fill _incomingAttackData and notify the screen.
 */
using System.Collections.Generic;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Server.Api;
using Belvevik.Kotr.Service;

public class DefensesPlayerScreenMediator : BaseMediator
{
	private DefensesPlayerScreen _ui;
	public bool WaitingForResponse;
	public int IncomingAttacksAmount;

	public DefensesPlayerScreenMediator(DefensesPlayerScreen ui)
	{
		_ui = ui;

		RegisterEvents();
		WaitingForResponse = false;
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();

		DefenseService.AddDefensesUpdateCallback(RefreshDistictAssignments);
	}

	public override void OnDestroy()
	{
		if (DefenseService != null)
		{
			DefenseService.RemoveDefensesUpdateCallback(RefreshDistictAssignments);
		}

		base.OnDestroy();
	}

	/// <summary>
	/// Keyed by targeted district id; holds the attacker that arrives soonest at that district.
	/// </summary>
	private Dictionary<string, CommanderMapData> _incomingAttackData = new Dictionary<string, CommanderMapData>();

	public Dictionary<string, CommanderMapData> GetIncomingAttackData()
	{
		return _incomingAttackData;
	}

	public void RefreshDistictAssignments()
	{
		WaitingForResponse = false;
		_ui.UpdateDefendingCommanders(DefenseService.GetDefendingCommanders());
		_ui.UpdateWallLevels(MilitaryService.GetWalls(), DefenseService.GetDistrictsDefenceStats());
	}

	public void AssignCommander(int commanderId, string districtId)
	{
		WaitingForResponse = true;
		DefenseService.AssignCommander(commanderId, districtId);
	}

	/// <summary>
	/// Sends a removal only for a commander found in the current defending map, so any other id
	/// leaves WaitingForResponse unchanged.
	/// </summary>
	public void RemoveCommander(int commanderId)
	{
		bool isDefending = false;
		foreach (var kvp in DefenseService.GetDefendingCommanders())
		{
			if (kvp.Value.Id == commanderId)
			{
				isDefending = true;
				break;
			}
		}

		if (isDefending == true)
		{
			WaitingForResponse = true;
			DefenseService.RemoveCommander(commanderId);
		}
	}

	public override void PeriodicUpdate()
	{
		ProcessIncomingAttackData();
	}

	private void RequestCommanderInfo(string originUserId, int originCommanderId)
	{
		CommanderService.GetCommanderInfo(
			originUserId,
			originCommanderId,
			new CallbackContainer<CommanderMapData>(
				item =>
				{
					bool wasUpdated = false;
					// For each district the attacker targets, a district already stored keeps
					// whichever attack has the smallest positive travel time still to run: stored
					// 120 and new 45 replaces it, new 0 does not. A district not yet stored is
					// added only when the attack targets this user.
					foreach (var targetId in item.Commander.PvPTargets)
					{
						if (_incomingAttackData.ContainsKey(targetId))
						{
							if (_incomingAttackData[targetId].Commander.TravelTimeRemaining > item.Commander.TravelTimeRemaining &&
								item.Commander.TravelTimeRemaining > 0 && item.Commander.TargetId == SettlementService.GetUserId())
							{
								_incomingAttackData[targetId] = item;
								wasUpdated = true;
							}
						}
						else
						{
							if (item.Commander.TargetId == SettlementService.GetUserId())
							{
								_incomingAttackData.Add(targetId, item);
								wasUpdated = true;
							}
						}
					}

					if (wasUpdated == true)
					{
						_ui.NotifyIncomingAttackDataChanged();
					}
				},
				error => 
				{
					_ui.OnError();
				}
			)
		);
	}

	/// <summary>
	/// Expired keys are collected first and removed afterwards, since removing from the dictionary
	/// while enumerating its Keys would throw.
	/// </summary>
	private void ProcessIncomingAttackData()
	{
		List<string> keysToRemove = new List<string>();
		foreach (string key in _incomingAttackData.Keys)
		{
			if (_incomingAttackData[key].Commander.TravelTimeRemaining <= 0)
			{
				keysToRemove.Add(key);
			}
		}

		foreach (var key in keysToRemove)
		{
			_incomingAttackData.Remove(key);
		}

		if (keysToRemove.Count > 0)
		{
			_ui.NotifyIncomingAttackDataChanged();
		}

		// The count comes straight from detected attacks, before any of the requested attacker
		// details have arrived.
		IncomingAttacksAmount = 0;
		foreach (BattleImpl battle in BattleService.GetDetectedIncomingAttacks())
		{
			string userId = battle.GetAttackerUserId();
			int commanderId = battle.GetAttackerCommanderId();
			RequestCommanderInfo(userId, commanderId);
			IncomingAttacksAmount++;
		}
	}
}
