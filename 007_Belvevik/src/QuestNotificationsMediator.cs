/*
 * Keeps a QuestNotifications view in step with the current objective: whenever an objective is
 * added or completed, the view gets 1 if that objective carries a reward id and 0 otherwise.
 */
using UnityEngine;

using Belvevik.Kotr.Services;
using Belvevik.Kotr.Events.Server;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.View.Mediators;

public class QuestNotificationsMediator : Belvevik.Kotr.View.Mediators.BaseMediator
{
    protected QuestNotifications _ui;

    protected bool _currentQuestCompleted;
    public QuestNotificationsMediator(QuestNotifications ui)
    {
        _ui = ui;
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();

        ObjectiveEvents.OnNewObjective += HandleChange;
        ObjectiveEvents.OnObjectiveComplete += SomeQuestCompleted;

        // Syncs once at registration so the view is right before any event fires, and replays
        // QuestComplete when the current objective already has a reward.
        UpdateBubble();


        if (_currentQuestCompleted)
        {
            _ui.QuestComplete();
        }
    }

    void HandleChange(Notification note)
    {
        var quest = SettlementService.GetCurrentObjective();

        UpdateBubble();
    }

    void UpdateBubble()
    {
        var quest = SettlementService.GetCurrentObjective();

        if (quest != null && quest.RewardId != null)
        {
            _currentQuestCompleted = true;
            _ui.SetData(1);
        }
        else
        {
            _currentQuestCompleted = false;
            _ui.SetData(0);
        }
    }


    void SomeQuestCompleted(Notification note)
    {
        UpdateBubble();
    }


}
