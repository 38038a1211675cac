/*
 * Connects LocalAndPushNotificationManager to the settlement and messaging services. Push
 * subscription changes go through MessagesService with logging callbacks. A sync, an upgrade start
 * or an upgrade collection each make the UI rebuild its local notifications. The UI reads the
 * builder, recruiter and researcher queues back through GetQueueData.
 */
using Belvevik.Kotr.Events;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using UnityEngine;

public class LocalAndPushNotificationManagerMediator : BaseMediator
{
    private LocalAndPushNotificationManager _ui;

    public LocalAndPushNotificationManagerMediator(LocalAndPushNotificationManager ui)
    {
        _ui = ui;

        // Registration happens in the constructor, so the mediator is active as soon as the UI
        // creates it.
        RegisterEvents();
    }

    public void SyncHandler()
    {
        ReadyAndroidLocalNotifications(null);
    }

    public override void OnDestroy()
    {
        base.OnDestroy();
    }

    public void UnregisterForAllPushNotifications()
    {
        if (MessagesService != null)
        {
            // Only the outcome is logged. Nothing is retried or reported to the UI on failure.
            MessagesService.UnSubscribeAllTopics(new CallbackContainer<string>(
                (success) => { Logger.LogUi(LogLevel.VERBOSE, "Unregistered for push notifications"); },
                (error) => { Logger.LogUi(LogLevel.ERROR, "Failed to Unregister for push notifications"); }
            ));
        }
        else
        {
            Logger.LogUi(LogLevel.ERROR, "RegisterForDefaultPushNotifications Failed due to null MessagesService");
        }
    }

    public void RegisterForDefaultPushNotifications()
    {
        if (MessagesService != null)
        {
            MessagesService.SubscribeToDefaultTopicOnly(new CallbackContainer<string>(
                (success) => { Logger.LogUi(LogLevel.VERBOSE, "Subscribeed for default push notifications"); },
                (error) =>
                {
                    Logger.LogUi(LogLevel.ERROR, "Failed to Subscribe for default for push notifications");
                }
            ));
        }
        else
        {
            Logger.LogUi(LogLevel.ERROR, "RegisterForDefaultPushNotifications Failed due to null MessagesService");
        }
    }

    #region Local Notifications

    /// <summary>
    /// The event argument is ignored, and SyncHandler passes null.
    /// </summary>
    public void ReadyAndroidLocalNotifications(Belvevik.RoboPuppy.Event evt)
    {
        _ui.CreateLocalNotifications();
    }

    /// <summary>
    /// The ids are not used. Any upgrade change rebuilds all local notifications, which the UI
    /// clears before recreating them.
    /// </summary>
    public void UpgradeStarted(string districtId, int upgradeId)
    {
        _ui.CreateLocalNotifications();
    }

    public void UpgradeCollected(string districtId, int upgradeId)
    {
        _ui.CreateLocalNotifications();
    }

    public override void RegisterEvents()
    {
        base.RegisterEvents();
    }

    public bool HasModel()
    {
        // Always returns true, without checking the settlement data.
        return true;
    }

    public QueueData GetQueueData()
    {
        return SettlementService.GetQueueData();
    }

    public string GetAccountId()
    {
        return SettlementService.GetUserId();
    }

    #endregion
}
