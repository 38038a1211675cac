/*
 * Gathers damaged upgrades from a fixed set of five districts and hands them to
 * SettlementFireMediatedUI as Fire entries. The UI drives PeriodicUpdate. Repairs go through
 * DistrictService, and a district-repaired event triggers an immediate refresh.
 */
using UnityEngine;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Kotr.Events.Server;
using Belvevik.Shared.Utility;
using System.Collections.Generic;
using Belvevik.Kotr.Model;

public class SettlementFireMediator : BaseMediator
{
	/// <summary>
	/// Static, so it is shared by every instance and filled once by the first constructor.
	/// </summary>
	private static List<string> districtIDs = new List<string>();

	protected SettlementFireMediatedUI _ui;

	public class Fire
	{
		public string districtID;
		public string buildingID;
	}

	protected List<Fire> _fires;

	public SettlementFireMediator(SettlementFireMediatedUI ui) : base()
	{
		_ui = ui;
		if (districtIDs.Count == 0)
		{
			districtIDs.Add(Utilities.DISTRICT_FOOD_PRODUCTION);
			districtIDs.Add(Utilities.DISTRICT_ORE_PRODUCTION);
			districtIDs.Add(Utilities.DISTRICT_STONE_PRODUCTION);
			districtIDs.Add(Utilities.DISTRICT_TIMBER_PRODUCTION);
			districtIDs.Add(Utilities.DISTRICT_KEEP);
		}
	}

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		DistrictEvents.OnDistrictRepaired += HandleRepairResponse;
	}

	public override void OnDestroy()
	{
		DistrictEvents.OnDistrictRepaired -= HandleRepairResponse;
	}
	
	protected virtual void HandleRepairResponse(string districtId)
	{
		PeriodicUpdate();
	}
	
	public void RepairBuilding(string districtID, string buildingID)
	{
		DistrictService.RepairDistrict(districtID, buildingID);
	}

	public override void PeriodicUpdate()
	{
		// Does nothing until both services are available.
		if (DistrictService == null || SettlementService == null)
		{
			return;
		}

		// Builds a fresh list each pass, ordered by district and then by that district's upgrades.
		List<Fire> newFires = new List<Fire>();
		foreach (string districtID in districtIDs)
		{
			List<string> upgrades = DistrictService.GetDamagedUpgrades(districtID);
			foreach(string u in upgrades)
			{
				Fire f = new Fire();
				f.buildingID = u;
				f.districtID = districtID;
				newFires.Add(f);
			}
		}

		_ui.UpdateFires(SettlementService.GetCurrentResources(), newFires);

	}
}
