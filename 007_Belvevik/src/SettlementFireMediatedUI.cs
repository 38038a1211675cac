/*
 * Shows fire icons over damaged settlement buildings. Start creates the SettlementFireMediator and
 * asks it for an update every second. The mediator answers by calling UpdateFires with the current
 * resources and the list of damaged buildings. UpdateFires refreshes each Smoke matching a fire,
 * creates and places a new one when none matches, then hides each Smoke whose building no longer
 * appears. Repair clicks from a Smoke reach the mediator when silver is at least 10.
 */
using System.Collections.Generic;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Shared.UI;
using Belvevik.Kotr.Services;
using ClientConfig = Belvevik.Kotr.Services.ClientConfig;
using Belvevik.Shared.Utility;
using UnityEngine;
using Belvevik.Kotr.Model;

public class SettlementFireMediatedUI : MediatedUi
{
	public SettlementManager _settlementManager;
	public GameObject _firePrefab;
	public List<Smoke> _fires;

	public Camera _cam;
	public Camera _uicam;

	void Start () 
	{
		_mediator = new SettlementFireMediator(this);
		_mediator.RegisterEvents();
		// Calls UpdateStatus by name at once and then every second.
		this.InvokeRepeating("UpdateStatus", 0, 1);
	}
	
	public bool RepairBuildingClicked(string districtID, string buildingID)
	{
		// Returns false without asking the mediator when silver is below 10; the same 10 is given
		// to each new Smoke's SetData.
		if (SettlementService.GetCurrentResources().Silver >= 10)
		{
			((SettlementFireMediator)_mediator).RepairBuilding(districtID, buildingID);
			return true;
		}
		return false;
	}
	
	private void UpdateStatus ()
	{
		_mediator.PeriodicUpdate();
	}

	public void UpdateFires( Belvevik.Kotr.Model.Resources currentResources, List<SettlementFireMediator.Fire> fires )
	{			
		int fireSoundCount = 0;
		//update or create fires
		foreach (SettlementFireMediator.Fire fire in fires)
		{
			bool fireExists = false;
			foreach (Smoke uiFire in _fires)
			{
				if (fire.buildingID == uiFire.UpgradeID)
				{
					fireExists = true;
					// Only the first matched Smoke in each pass gets its fire sound on; e.g. with
					// three existing fires, the first gets true and the other two false. Smokes
					// created in this pass do not count.
					uiFire.EnableFireSound(fireSoundCount++ == 0 ? true : false);
					uiFire.UpdateCost(currentResources);
				}
			}

			if (!fireExists)
			{
				//create new fire!
				GameObject newFire = (GameObject)(GameObject.Instantiate(_firePrefab));
				Smoke newSmokeReference = newFire.GetComponent<Smoke>();
				_fires.Add(newSmokeReference);
				newSmokeReference.RepairButtonClicked += RepairBuildingClicked;
				newSmokeReference.DistrictID = fire.districtID;
				newSmokeReference.UpgradeID = fire.buildingID;
				newSmokeReference.cam = _cam;
				newSmokeReference.uicam = _uicam;
				newSmokeReference.SetData(currentResources,
				                          10,
				                          0,
				                          0,
				                          false,
				                          true);
				newFire.transform.parent = transform;
				#region position icon
				// Icon positions are taken from the upgrade config of the building's root level
				// id.
				ClientConfig.UpgradeConfig config = UiModel.ClientConfig.Upgrades[DistrictService.GetRootLevelId(fire.buildingID)];
				Utilities.Assert(config != null);
				float posX = _settlementManager.halfSettlementWidth - config.IconPositionX;
				float posY = _settlementManager.halfSettlementHeight - config.IconPositionY;
				newFire.transform.localScale = new Vector3(1, 1, 1);
				// Converts from a top-left, y-down position to the settlement's centre: half width
				// 500 with IconPositionX 200 gives x = -300, and half height 400 with
				// IconPositionY 100 gives y = 300.
				newFire.transform.localPosition = new Vector3(-posX, posY, 0);
				#endregion
			}
		}
		
		//clear fires
		foreach (Smoke uiFire in _fires)
		{
			bool fireExists = false;
			foreach (SettlementFireMediator.Fire fire in fires)
			{
				if (fire.buildingID == uiFire.UpgradeID)
				{
					fireExists = true;
					break;
				}
			}
			
			if (!fireExists)
			{
				// The hidden Smoke stays in _fires, so a later fire on the same building is
				// matched to it instead of creating a new one.
				uiFire.HideNow();
			}
		}
	}
}
