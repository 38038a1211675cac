/*
 * Connects the commander army panel to the commander, military, battle and settlement services.
 * Queries from the panel pass straight through to the services. Game, commander, military and
 * battle events, plus a commander listener, push fresh data back into the panel. Most events end
 * in RefreshSelectedCommander, which reloads the selected commander and rebuilds its status block
 * through RefreshCommanderStatusData. PeriodicUpdate rebuilds the same status in update mode.
 * OnDestroy removes exactly the handlers that RegisterEvents adds, plus the service listener, so
 * the two lists must be edited together.
 */
#region

using System;
using System.Collections.Generic;
using Belvevik.Kotr.Api;
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Server.Api;

#endregion

namespace Belvevik.Kotr.View.Shared.Mediators
{
	public class CommanderArmyPanelMediator : BaseMediator
	{
		#region Data

		private CommanderArmyPanel _ui;

		#endregion
		#region Constructor

		public CommanderArmyPanelMediator(CommanderArmyPanel ui)
		{
			_ui = ui;
		}

		#endregion

		#region Public Members

		/// <summary>
		/// Each subscription here has a matching removal in OnDestroy. A handler added here but not
		/// removed there stays attached to the event after the panel is gone.
		/// </summary>
		public override void RegisterEvents()
		{
			base.RegisterEvents();

			GameEvents.OnSyncComplete += CommanderStateChangeHandler;
			
			CommanderEvents.OnCommanderRecalled += CommanderStateChangeHandler;
			CommanderEvents.OnArmyHealed += CommanderStateChangeHandler;
			CommanderEvents.OnArmySpeedupHealed += CommanderStateChangeHandler;
			CommanderEvents.OnArmyUpdated += OnSquadUpdate;

			MilitaryEvents.OnTroopsSpawned += OnSpawnComplete;

			BattleEvents.OnBattleComplete += RefreshSelectedCommander;
			CommanderEvents.OnCommanderLevelledUp += RefreshSelectedCommander;
			CommanderEvents.OnCommanderReturned += RefreshSelectedCommander;

			RegisterService();
		}

		public override void OnDestroy()
		{
			base.OnDestroy();

			GameEvents.OnSyncComplete -= CommanderStateChangeHandler;
			
			CommanderEvents.OnCommanderRecalled -= CommanderStateChangeHandler;
			CommanderEvents.OnArmyHealed -= CommanderStateChangeHandler;
			CommanderEvents.OnArmySpeedupHealed -= CommanderStateChangeHandler;
			CommanderEvents.OnArmyUpdated -= OnSquadUpdate;

			MilitaryEvents.OnTroopsSpawned -= OnSpawnComplete;

			BattleEvents.OnBattleComplete -= RefreshSelectedCommander;
			CommanderEvents.OnCommanderLevelledUp -= RefreshSelectedCommander;
			CommanderEvents.OnCommanderReturned -= RefreshSelectedCommander;

			UnregsiterService();
		}

		public void RegisterService()
		{
			CommanderService.RegisterCommanderListener(OnCommanderUpdate);
		}

		/// <summary>
		/// Unmaps every entry in _contextListeners from the context event bus, then drops the
		/// commander listener added by RegisterService. OnDestroy calls it as its last step.
		/// </summary>
		public void UnregsiterService()
		{
			foreach (var listener in _contextListeners)
			{
				_context.EventBus.UnmapHandler(listener.Key, listener.Value);
			}
			CommanderService.UnRegisterCommanderListener(OnCommanderUpdate);
		}
		
		/// <summary>
		/// Pushes each changed commander into its tab, passing the roster slot only for rostered
		/// commanders and null otherwise. The full selected-commander refresh runs only when the
		/// change is for the commander currently shown.
		/// </summary>
		private void OnCommanderUpdate(CommanderData commanderData)
		{
			_ui.UpdateCommanderTab(commanderData, commanderData.IsRostered ? CommanderService.GetCommanderRosterSlot(commanderData.Commander.Id) : null);

			if (commanderData.Id == _ui.CurrentCommanderId)
			{
				RefreshSelectedCommander(null);
			}
		}

		public void HealCommander(int commanderId)
		{
			CommanderService.HealCommander(commanderId);
		}

		public void SpeedupSilverHealCommander(int commanderId, int cost)
		{
			CommanderService.SpeedupHealCommander(commanderId, cost, SPEEDUP_CURRENCY.SILVER);
		}
		
		public void SpeedupHealCommander(int commanderId, int cost)
		{
			CommanderService.SpeedupHealCommander(commanderId, cost, SPEEDUP_CURRENCY.GOLD);
		}

		/// <summary>
		/// Chooses the service by current state: HOLDING or GATHERING commanders are recalled
		/// through ConquerableTileService, and TRAVELLING ones through CommanderService. Any other
		/// state, or an id with no commander, does nothing.
		/// </summary>
		public void RecallCommander(int commanderId)
		{
			var commander = CommanderService.GetCommander(commanderId);

			if (commander != null)
			{
				if (commander.Commander.State == CommanderState.HOLDING || commander.Commander.State == CommanderState.GATHERING)
				{
					ConquerableTileService.RecallCommander(commanderId);
				}
				else if (commander.Commander.State == CommanderState.TRAVELLING)
				{
					CommanderService.RecallCommander(commanderId);
				}
			}
		}

		/// <summary>
		/// Refreshes the panel data, then the status block with update left at its default of true,
		/// so no kingdom info request is made from here.
		/// </summary>
		public override void PeriodicUpdate()
		{
			base.PeriodicUpdate();

			_ui.UpdateData();

			RefreshCommanderStatusData(_ui.CurrentCommanderId);
		}

		/// <summary>
		/// The unit and count are ignored; any spawn runs a full periodic refresh.
		/// </summary>
		private void OnSpawnComplete(int unitId, int count)
		{
			PeriodicUpdate();
		}

		/// <summary>
		/// Adapts the parameterless events to RefreshSelectedCommander, which ignores its
		/// Notification argument.
		/// </summary>
		private void CommanderStateChangeHandler()
		{
			RefreshSelectedCommander(null);
		}

		/// <summary>
		/// The panel's own refresh is skipped when no commander is selected (id 0) or when the
		/// panel reports HasArmyChanged; the status block and stats are rebuilt in every case.
		/// Status is rebuilt with update = false, so the widget gets SetData and a kingdom info
		/// request may be made.
		/// </summary>
		private void RefreshSelectedCommander(Notification note)
		{
			var oldCommanderId = _ui.CurrentCommanderId;
			var commanderData = GetCommanderData(_ui.CurrentCommanderId);

			if (oldCommanderId != 0 && !_ui.HasArmyChanged)
			{
				_ui.RefreshSelectedCommander(commanderData);
			}

			RefreshCommanderStatusData(oldCommanderId, false);
			
			_ui.UpdateStats();
		}

		/// <summary>
		/// Unlike RefreshSelectedCommander, this reloads the panel regardless of HasArmyChanged and
		/// then signals that the squad update is done.
		/// </summary>
		private void OnSquadUpdate()
		{
			// re-fetch everything
			_ui.RefreshSelectedCommander(GetCommanderData(_ui.CurrentCommanderId));
			_ui.NotifySquadUpdateComplete();
		}
		
		public int GetArmyPointsPerTroop(int unitId)
		{
			return MilitaryService.GetUnitSpec(unitId).ArmyPoints;
		}
		
		public void SubmitArmy(int commanderId, List<UnitSlot> newSlots)
		{
			CommanderService.UpdateArmySlots(commanderId, newSlots);
		}

		public List<int> GetBaseEquipmentForUnit(int unitId)
		{
			return MilitaryService.GetBaseEquipmentForUnit(unitId);
		}
		
		public CommanderData GetCommanderData(int commanderId)
		{
			return CommanderService.GetCommander(commanderId);
		}
		
		public List<CommanderRosterSlot> GetCommanderRoster()
		{
			return CommanderService.GetCommanderRoster();
		}
		
		public List<UnitInfo> GetReservesList()
		{
			return MilitaryService.GetTroopPool(true);
		}

		public CommanderRosterSlot GetCommanderRosterSlot(int commanderId)
		{
			return CommanderService.GetCommanderRosterSlot(commanderId);
		}

		/// <summary>
		/// slotIndex indexes the roster list directly, so it must lie from 0 to roster count minus
		/// one, or the List indexer throws.
		/// </summary>
		public CommanderRosterSlot GetRosterSlot(int slotIndex)
		{
			return CommanderService.GetCommanderRoster()[slotIndex];
		}
		

		public UnitSpec GetUnitSpec(int troopId)
		{
			return MilitaryService.GetUnitSpec(troopId);
		}
		
		/// <summary>
		/// No null check is made on the commander here, so the id must name an existing commander,
		/// and slotIndex must lie within TroopSlots.
		/// </summary>
		public UnitSlot GetUnitSlot(int commanderId, int slotIndex)
		{
			return CommanderService.GetCommander(commanderId).Commander.Army.TroopSlots[slotIndex];
		}

		/// <summary>
		/// Reads the stored ArmyPointsUsed of the saved army. GetModifiedArmyPoints instead
		/// computes points from a slot list being edited, and GetMaxArmyPoints gives the cap from
		/// the commander's level.
		/// </summary>
		public int GetArmyPoints(int commanderId)
		{
			var commander = CommanderService.GetCommander(commanderId);
			return commander.CommanderStats.ArmyPointsUsed;
		}
		
		public int GetModifiedArmyPoints(List<UnitSlot> mutableSlots)
		{
			return CommanderService.CalcArmyPointsUsed(mutableSlots);
		}

		public int GetMaxArmyPoints(int commanderId)
		{
			var commander = CommanderService.GetCommander(commanderId);
			return commander.Level.ArmyPoints;
		}

		public StrongVsStats GetStrongVsStats(List<UnitSlot> slots)
		{
			return MilitaryService.GetStrongVsStats(slots);
		}
		
		public StrongVsStats GetStrongVsStatsAndDeltas(List<UnitSlot> slots, StrongVsStats oldStats)
		{
			return MilitaryService.GetStrongVsStatsAndDeltas(slots, oldStats);
		}

		/// <summary>
		/// Builds a CommanderStatusData for one commander and hands it to the status widget; ids of
		/// 0 or below are ignored. With update true the widget gets UpdateData, with false it gets
		/// SetData, and only the false path may request target kingdom info.
		/// </summary>
		public void RefreshCommanderStatusData(int commanderId, bool update = true)
		{
			if (commanderId <= 0)
				return;
			
			var statusData = new CommanderStatusData();
			statusData.dontClearForUnknown = false;

			statusData.commanderData = GetCommanderData(commanderId);
			statusData.kingdomResources = base.SettlementService.GetCurrentResources();

			// determine effective state to check for battle status

			var state = statusData.commanderData.Commander.State;
			// Works out the effective state. Injury overrides the stored state unless the
			// commander is RETURNING or GATHERING, and healing then overrides everything, injury
			// included. A HOLDING commander that is both injured and healing ends as HEALING,
			// while an injured RETURNING one stays RETURNING.
			if (state != CommanderState.RETURNING && state != CommanderState.GATHERING && statusData.commanderData.Commander.IsInjured)
				state = CommanderState.INJURED;
			if (statusData.commanderData.Commander.IsHealing)
				state = CommanderState.HEALING;

			statusData.totalHealTime = 0;

			// determine target info
			statusData.pveTarget = null;
			
			// determine target info for raid and occupation
			var isRaid = false;
			// Only ATTACKING and TRAVELLING read PendingBattle, so an injured or healing commander
			// never enters this branch. The defender id becomes userId for every battle type. RAID
			// sets dontClearForUnknown, PVE also loads the PvE target, and RESOURCE_TILE sets
			// dontClearForUnknown only when a conquerable tile id is present.
			if (state == CommanderState.ATTACKING || state == CommanderState.TRAVELLING)
			{
				isRaid = statusData.commanderData.PendingBattle.BattleType.Equals("RAID");
				statusData.dontClearForUnknown = isRaid;
				statusData.userId = statusData.commanderData.PendingBattle.DefenderUserId;
				if (statusData.commanderData.PendingBattle.BattleType.Equals("PVE"))
				{
					statusData.pveTarget = PveService.GetTargetById(statusData.commanderData.PendingBattle.DefenderUserId);
				}
				else if (statusData.commanderData.PendingBattle.BattleType.Equals("RESOURCE_TILE") && !String.IsNullOrEmpty(statusData.commanderData.Commander.DeploymentData.ConquerableTileId))
				{
					statusData.dontClearForUnknown = true;
				}
			}
			else if (state == CommanderState.RETURNING)
			{
				// A returning commander takes its target from the battle report when one exists.
				// Without a report, userId falls back to DeploymentData.TargetName and isRaid
				// stays false.
				statusData.report = BattleService.GetBattleReport(statusData.commanderData.Commander.DeploymentData.BattleReportId);
				isRaid = statusData.report != null && statusData.report.BattleType.Equals("RAID");
				if (statusData.report != null)
					statusData.userId = statusData.report.DefenderId;
				else // legacy target fields
					statusData.userId = statusData.commanderData.Commander.DeploymentData.TargetName;

				// A conquered tile sets dontClearForUnknown, as RESOURCE_TILE does in the branch
				// above.
				if (statusData.commanderData.ConqueredTile != null)
				{
					statusData.dontClearForUnknown = true;
				}
			}
			// Kingdom info is requested only on the non-update path, only while the status widget
			// has no target info, and only for raids. The reply is written straight into the
			// widget when it arrives.
			if (!update && _ui.GetCommanderStatus().HasTargetInfoYet() == false)
			{
				if (isRaid)
				{
					// request target info
					KingdomInfoService.Request(statusData.userId, (userId, info) =>
					{
						_ui.GetCommanderStatus().UpdateWithTargetKingdomInfo(info);
					}, false);
				}
			}

			// Heal time is looked up only for the effective INJURED state, so a commander that is
			// also healing keeps totalHealTime at 0.
			if (state == CommanderState.INJURED)
			{
				statusData.totalHealTime = CommanderService.GetHealingCost(commanderId).Time;
			}

			if (update)
			{
				_ui.GetCommanderStatus().UpdateData(statusData);
			}
			else
			{
				_ui.GetCommanderStatus().SetData(statusData);
			}
		}
		#endregion
	}
}
