#region

using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Server.Api;
using Belvevik.Shared.Utility;
using UnityEngine;

#endregion

/// <summary>
///     Event Listeners for Disband Troop popups
/// </summary>
public class DisbandTroopPopupMediator : BaseMediator
{
	#region Data

	private DisbandTroopPopup _ui;
	private int _unitId;

	#endregion
	#region Constructor

	/// <summary>
	///     Create a DisbandTroopPopupMediator for a View
	/// </summary>
	/// <param name="ui">DisbandTroopPopup to facilitate events for</param>
	public DisbandTroopPopupMediator(DisbandTroopPopup ui)
	{
		_ui = ui;
		RegisterEvents();
	}

	/// <summary>
	/// Sets the unit this popup disbands and refreshes the available count right away. Call it
	/// before showing the popup.
	/// </summary>
	public void SetTroopId(int unitId)
	{
		_unitId = unitId;
		UpdateUIData();
	}

	#endregion

	#region Public Members

	public UnitSpec GetUnitSpec(int unitId)
	{
		return MilitaryService.GetUnitSpec(unitId);
	}

	/// <summary>
	///     Update the data of the associated widget
	/// </summary>
	private void UpdateUIData()
	{
		// The popup shows how many units of the selected type are available.
		_ui.SetData(MilitaryService.GetNumAvailableUnits(_unitId));
	}

	public void DisbandTroops(int unitId, int count) 
	{
		// Success and failure each report back to the popup, so it can leave its waiting state.
		MilitaryService.DisbandTroops(unitId, count, new CallbackContainer<int>((uid) => {
			_ui.DispandComplete();
		}, (error) => {
			_ui.DispandFailed();
		}));
	}
	#endregion
}
