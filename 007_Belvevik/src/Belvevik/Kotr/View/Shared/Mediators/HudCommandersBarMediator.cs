/*
 * Keeps the HUD commander bar in step with the commander roster. The constructor subscribes to
 * events, fills each of the first six roster rows and sets the rostered count; after that,
 * commander server updates, roster activation changes and a periodic heartbeat push fresh
 * commander data into the bar. Recall and defense removal requests are routed to the matching
 * service. OnDestroy removes the commander listener and the roster-change handlers.
 */
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using UnityEngine;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Services;

namespace Belvevik.Kotr.View.Shared.Mediators
{
    public class HudCommandersBarMediator : BaseMediator
    {
        private HudCommandersBar _ui;
        /// <summary>
        /// Reset to false each time a grid finishes loading.
        /// </summary>
        private bool _justRequestedGrid = false;

        public HudCommandersBarMediator(HudCommandersBar ui)
        {
            this._ui = ui;
            // The constructor calls RegisterEvents itself, so the commander listener is attached
            // before the rows are first filled.
            this.RegisterEvents();
            SetRowData();
			_ui.SetNumCommandersRostered(GetNumRosteredCommanders());
        }

		public override void OnDestroy()
		{
            // Removes the listener attached in RegisterEvents before the base cleanup runs.
            CommanderService.UnRegisterCommanderListener(OnCommanderServerUpdate);
            base.OnDestroy();

			CommanderEvents.OnCommanderActivated -= HandleRosterChange;
			CommanderEvents.OnCommanderDeactivated -= HandleRosterChange;
		}

		public override void RegisterEvents()
		{
            base.RegisterEvents();
			CommanderEvents.OnCommanderActivated += HandleRosterChange;
			CommanderEvents.OnCommanderDeactivated += HandleRosterChange;
            MapEvents.OnGridLoaded += GridHasUpdated;

            CommanderService.RegisterCommanderListener(OnCommanderServerUpdate);
		}

        private void GridHasUpdated()
        {
            _justRequestedGrid = false;
        }

        public bool HaveCommandersAwayFromKingdom()
        {
            // Only the first six roster slots are checked, matching the rows the bar fills; empty
            // slots (id 0 or less) are skipped. The first commander in any state other than
            // defending, idle or healing, such as travelling or gathering, makes this return true.
            List<CommanderRosterSlot> commanders = CommanderService.GetCommanderRoster();
            for (int i = 0; i < 6 && i < commanders.Count; i++)
            {
                if(commanders[i].CommanderId > 0)
                {
                    CommanderData commander = CommanderService.GetCommander(commanders[i].CommanderId);
                    if(commander.Commander.State != CommanderState.DEFENDING && commander.Commander.State != CommanderState.IDLE && commander.Commander.State != CommanderState.HEALING)
                    {
                        return true;
                    }
                }
            }
            return false;
        }

		private void HandleRosterChange(int commanderId)
		{
			_ui.SetNumCommandersRostered(GetNumRosteredCommanders());
		}

        public void PerformCommanderAction(CommanderActionButton.CommanderActions action, int rosterIndex, int commanderId)
        {
            // Recall goes to a different service by state: gathering or holding commanders are
            // recalled through the conquerable tile service, travelling ones through the commander
            // service. Any other state, an unknown id or the gold action sends nothing.
            if (action == CommanderActionButton.CommanderActions.Recall)
            {                                                                    
                CommanderData commanderToRecall = CommanderService.GetCommander(commanderId);
                if(commanderToRecall != null)
                {
                    if(commanderToRecall.Commander.State == CommanderState.GATHERING || commanderToRecall.Commander.State == CommanderState.HOLDING)
                    {
                        ConquerableTileService.RecallCommander(commanderId);
                    }
                    else if (commanderToRecall.Commander.State == CommanderState.TRAVELLING)
                    {
                        CommanderService.RecallCommander(commanderId);
                    }
                }
            }

            else if (action == CommanderActionButton.CommanderActions.GoldAction)
            {
                // not supporting at this time & GOLD button will not show.
            }
        }

        /// <summary>
        /// Provides a heartbeat for the Hud Commander bar to do periodic updates
        /// </summary>
        public override void PeriodicUpdate()
        {
            // For each filled slot among the first six, a commander that is healing or is
            // attacking, travelling, gathering, returning or holding is passed to
            // OnCommanderServerUpdate as if a server update had arrived, so its row is redrawn;
            // idle or defending commanders are left as they are.
            List<CommanderRosterSlot> commanders = CommanderService.GetCommanderRoster();
            for (int i = 0; i < 6 && i < commanders.Count; i++)
            {
                if (commanders[i].CommanderId > 0)
                {
                    CommanderData data = CommanderService.GetCommander(commanders[i].CommanderId);

                    bool requestRefresh = false;
                    if(data.Commander.IsHealing)
                    {
                        requestRefresh = true;
                    }
                    switch (data.Commander.State)
                    {
                        case CommanderState.ATTACKING:
                        case CommanderState.TRAVELLING:
                        case CommanderState.GATHERING:
                        case CommanderState.RETURNING:
                        case CommanderState.HOLDING:
                            requestRefresh = true;
                            break;
                        default:
                            break;
                    }
                    if(requestRefresh)
                    {
                        OnCommanderServerUpdate(data);
                    }
                    GetGridForCommanderIfNeeded(data);
                }
            }
        }

        private void GetGridForCommanderIfNeeded(CommanderData data)
        {
        }

        public CommanderData GetCommander(int id)
        {
            return CommanderService.GetCommander(id);
        }

        private void SetRowData()
        {
            List<CommanderRosterSlot> commanders = CommanderService.GetCommanderRoster();
            
            // At most six rows are filled; an empty slot still gets a call with null commander
            // data so its row is drawn empty.
            for (int i = 0; i < 6 && i < commanders.Count; i++)
            {
                CommanderRosterSlot slot = commanders[i];
                if (slot.CommanderId > 0)
                {
                    _ui.UpdateCommanderFromModel(CommanderService.GetCommander(slot.CommanderId), slot);
                }
                else
                {
                    _ui.UpdateCommanderFromModel(null, slot);
                }
            }
        }

        void OnCommanderServerUpdate(CommanderData commander)
        {
            // The row comes from the commander's own roster slot, so an update for any commander
            // lands on its matching row.
            _ui.UpdateCommanderFromModel(commander, commander.RosterSlot);
        }

		/// <summary>
		/// Counts every slot with a positive commander id; unlike the row loops this is not capped
		/// at six. Slot ids 12, 0 and 7 give 2.
		/// </summary>
		public int GetNumRosteredCommanders()
		{
			int numCommanders = 0;
			List<CommanderRosterSlot> roster = CommanderService.GetCommanderRoster();
			foreach (CommanderRosterSlot slot in roster)
			{
				if (slot.CommanderId > 0)
				{
					numCommanders += 1;
				}
			}
			return numCommanders;
		}

		/// <summary>
		/// Remove a commander from defense if it is currently on defense
		/// </summary>
		/// <param name="commanderId"></param>
		public void RemoveFromDefense(int commanderId)
		{
			// Only a commander found among the defending values is removed, so an id that is not
			// defending sends no request.
			Dictionary<string, CommanderData> defenders = DefenseService.GetDefendingCommanders();
			bool isDefending = false;
			foreach(CommanderData data in defenders.Values)
			{
				if(data.Id == commanderId)
				{
					isDefending = true;
					break;
				}
			}

			if(isDefending)
			{
				DefenseService.RemoveCommander(commanderId);
			}
		}
    }
}
