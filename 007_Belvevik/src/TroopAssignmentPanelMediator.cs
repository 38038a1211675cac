/*
 * Keeps the troop assignment panel's counts current. The constructor, and each disband, recruiter
 * task start or commander change, reruns CalculateNewTroopNumbers, which sends the troop pool
 * together with per-unit totals assigned to commanders. Every handler registered in RegisterEvents
 * is removed in OnDestroy.
 */
using System.Collections.Generic;

using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;
using System;


public class TroopAssignmentPanelMediator : BaseMediator
{
    private TroopAssignmentPanel _ui;

    public TroopAssignmentPanelMediator (TroopAssignmentPanel ui)
	{
        _ui = ui;
        RegisterEvents();
        CalculateNewTroopNumbers();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
        MilitaryEvents.OnUnitDisbanded += DisbandResponseReceived;

        TaskEvents.OnTaskStarted += HandleSpawnMilitary;
        CommanderService.RegisterCommanderListener(CommanderChangedListener);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
        TaskEvents.OnTaskStarted -= HandleSpawnMilitary;
        CommanderService.UnRegisterCommanderListener(CommanderChangedListener);
        MilitaryEvents.OnUnitDisbanded -= DisbandResponseReceived;
    }

    private void DisbandResponseReceived()
    {
        CalculateNewTroopNumbers();
    }

    private void HandleSpawnMilitary(QueueData.QueueType type)
    {
        if (type == QueueData.QueueType.RECRUITER)
        {
            CalculateNewTroopNumbers();
        }
    }

    private void CommanderChangedListener (CommanderData commander) {
        CalculateNewTroopNumbers();
    }

    private void CalculateNewTroopNumbers ()
    {
        List<UnitInfo> units = MilitaryService.GetTroopPool(false);
        // This value goes to the panel unchanged.
        int currentMilitaryPoints = 1000;
        Dictionary<int, int> assignedUnitCount = new Dictionary<int, int>();

        List<CommanderData> commanders = CommanderService.GetAllCommanders(CommanderSpec.Platform.ALL);

        foreach (CommanderData commander in commanders)
        {
            // Locked commanders are left out and slots with UnitId 0 are skipped. Counts for the
            // same unit are summed across commanders, so two commanders with 5 of unit 3 each give
            // unit 3 a total of 10.
            if (!commander.IsLocked) {
                foreach (UnitSlot unit in commander.Commander.Army.TroopSlots)
                {
                    if (unit.UnitId != 0)
                    {
                        if (assignedUnitCount.ContainsKey(unit.UnitId))
                        {
                            assignedUnitCount[unit.UnitId] += unit.Count;
                        }
                        else
                        {
                            assignedUnitCount.Add(unit.UnitId, unit.Count);
                        }
                    }
                }
            }
        }

        _ui.UpdateTroopNumbers(units, assignedUnitCount, currentMilitaryPoints);
    }
}
