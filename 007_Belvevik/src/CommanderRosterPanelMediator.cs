/*
 * Drives a commander roster panel. UpdateContents reads all commanders for the current platform
 * and the roster, sorts the commanders for display, counts roster slots, and hands all of it with
 * current resources to the panel. Roster actions call the commander service with callbacks. On
 * success they rebuild the panel through HandleRosterChange; on failure they log the error. Both
 * paths end with NotifyNetworkActivityComplete, and a sync-complete event rebuilds the panel the
 * same way.
 */
#region

using System;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.Server.Api;
using Belvevik.Shared.Utility;

#endregion

/// <summary>
///     Event Listeners for Commander Roster panels
/// </summary>
public class CommanderRosterPanelMediator : BaseMediator
{
	#region Data

	private CommanderRosterPanel _ui;

	#endregion
	#region Constructor

	/// <summary>
	///     Create an CommanderRosterPanelMediator for a View
	/// </summary>
	/// <param name="ui">View to facilitate events for</param>
	public CommanderRosterPanelMediator(CommanderRosterPanel ui)
	{
		_ui = ui;
		RegisterEvents();
	}

	#endregion

	#region Public Members

	public override void RegisterEvents()
	{
		base.RegisterEvents();
		GameEvents.OnSyncComplete += RefreshResponse;
	}

	public override void OnDestroy()
	{
		base.OnDestroy();
		GameEvents.OnSyncComplete -= RefreshResponse;
	}

	private void RefreshResponse()
	{
		UpdateContents();
		_ui.NotifyNetworkActivityComplete();
	}
	
	private void HandleRosterChange(int commanderId)
	{
		// update visuals
		UpdateContents();

		_ui.NotifyNetworkActivityComplete();
	}

	public void UpdateContents()
	{
		var allCommanders = CommanderService.GetAllCommanders(Utilities.GetCurrentPlatformMask());
		var roster = CommanderService.GetCommanderRoster();

		// Rostered commanders come first, in roster-slot order, then unlocked ones by ascending
		// Id. Locked ones follow, ordered by cost when both costs are non-zero and differ,
		// otherwise by Id. For example, locked commanders costing 500 and 200 put the 200 one
		// first, while one with cost 0 is ordered by Id.
		allCommanders.Sort((a, b) =>
		{
			if (a.IsRostered && !b.IsRostered)
				return -1;
			
			// both commanders are on roster, sort by index
			if (a.IsRostered && b.IsRostered)
				return roster.FindIndex(obj => obj.CommanderId == a.Id) - roster.FindIndex(obj => obj.CommanderId == b.Id);

			if (!a.IsRostered && b.IsRostered)
				return 1;

			// neither are on the roster, sort based on lock and type
			if (!a.IsLocked && b.IsLocked)
				return -1;
			if (!a.IsLocked && !b.IsLocked)
				return a.Id - b.Id;
			if (a.IsLocked && !b.IsLocked)
				return 1;
			
			// by cost then ID
			if (a.Spec.Cost != b.Spec.Cost && a.Spec.Cost != 0 && b.Spec.Cost != 0)
			{
				return a.Spec.Cost.CompareTo(b.Spec.Cost);
			}
			else
			{
				return a.Id - b.Id;
			}
		});

		// Starts at the slot count and subtracts each occupied slot up to the first empty one. For
		// [occupied, occupied, empty, occupied] this gives 4 − 2 = 2.
		int emptyRosterSlots = roster.Count;
		for (int i = 0; i < roster.Count; i++)
		{
			if (roster[i].IsEmpty)
			{
				break;
			}
			else
			{
				emptyRosterSlots--;
			}
		}
		
		// Counts slots that are both occupied and unlocked, across the whole roster.
		int emptyUnlockedTroopPods = 0;
		foreach(var slot in roster)
		{
			if (slot.IsEmpty == false && slot.IsLocked == false)
				emptyUnlockedTroopPods++;
		}

		_ui.UpdateCommanderPanels(allCommanders, emptyRosterSlots, emptyUnlockedTroopPods, SettlementService.GetCurrentResources());
	}

	public void AddCommanderToRoster(int commanderId)
	{
		// Deactivate and unlock below use the same callback shape. The id passed to the success
		// callback goes to HandleRosterChange, which ignores it and rebuilds the whole panel.
		CommanderService.ActivateCommander(commanderId, 0, new CallbackContainer<int>((id) => {
			HandleRosterChange(id);
		}, (error) =>
		{
			Logger.LogUi(LogLevel.ERROR, String.Format("Failed to activate Commander (Code: {0}, Type: {1})", error.Code, error.Type));
			_ui.NotifyNetworkActivityComplete();
		}));
	}

	public void RemoveCommanderFromRoster(int commanderId) {
		CommanderService.DeactivateCommander(commanderId, new CallbackContainer<int>((id) => {
			HandleRosterChange(id);
		}, (error) =>
		{
			Logger.LogUi(LogLevel.ERROR, String.Format("Failed to deactivate Commander (Code: {0}, Type: {1})", error.Code, error.Type));
			_ui.NotifyNetworkActivityComplete();
		}));
	}

	public void EnlistCommander(int commanderId) {
		CommanderService.UnlockCommander(commanderId, new CallbackContainer<int>((id) => {
			HandleRosterChange(id);
		}, (error) =>
		{
			Logger.LogUi(LogLevel.ERROR, String.Format("Failed to unlock Commander (Code: {0}, Type: {1})", error.Code, error.Type));
			_ui.NotifyNetworkActivityComplete();
		}));
	}
	#endregion
}
