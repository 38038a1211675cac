using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Services;
using Belvevik.Kotr.Utility;
using Belvevik.Kotr.View.Mediators;
using Belvevik.Lumberjack;
using Belvevik.RoboPuppy;
using Belvevik.Shared.UI;
using UnityEngine;
using Localization_Events = Belvevik.Kotr.Events.Localization;

public class LocalAndPushNotificationManager : MediatedUi
{
    protected override void Awoken()
    {
        base.Awoken();

        _mediator = new LocalAndPushNotificationManagerMediator(this);

        ClearLocalNotifications();

        UserPrefs.OnPlayerPrefChangedEvent += PreferenceChanged;
    }

    public void OnApplicationPause(bool paused)
    {
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        UserPrefs.OnPlayerPrefChangedEvent -= PreferenceChanged;
    }

    public void OnApplicationQuit()
    {
    }

    private void PreferenceChanged(string preference)
    {
        if (_mediator != null && UserPrefs.KEY_PUSH_NOTIFICATIONS.Equals(preference))
        {
            bool enabled = UserPrefs.GetBool(UserPrefs.KEY_PUSH_NOTIFICATIONS, true);
            if (enabled)
            {
                ((LocalAndPushNotificationManagerMediator) _mediator).RegisterForDefaultPushNotifications();
            }
            else
            {
                ((LocalAndPushNotificationManagerMediator) _mediator).UnregisterForAllPushNotifications();
            }
        }
    }

    private string GetBuilderNoteKey()
    {
        return UserPrefs.GetKey(UserPrefs.KEY_BUILDER_LN, true);
    }

    private string GetRecruiterNoteKey()
    {
        return UserPrefs.GetKey(UserPrefs.KEY_RECRUITER_LN, true);
    }

    private string GetResearcherNoteKey()
    {
        return UserPrefs.GetKey(UserPrefs.KEY_RESEARCHER_LN, true);
    }

    public void CreateLocalNotifications()
    {
        ClearLocalNotifications();

        long createDelay = 0;
#if UNITY_EDITOR
            createDelay = 10;
#endif

        QueueData queueData = ((LocalAndPushNotificationManagerMediator) _mediator).GetQueueData();

        if (queueData.BuilderQueue.Count > 0)
        {
            QueueItem item = queueData.BuilderQueue[queueData.BuilderQueue.Count - 1];
            string notification = string.Format(
                Localization_Events.Localize(UserPrefs.NOTIFICATION_UPGRADE_TIME_COMPLETE_KEY_G), "",
                Localization_Events.Localize(item.StringIdentifier));
            string actionButtonName = Localization_Events.Localize(UserPrefs.NOTIFICATION_ACTION_TEXT_KEY_G);
            string key = GetBuilderNoteKey();

            long diff = item.TimeRemaining + createDelay;
            ScheduleNotification(notification, CountItems(queueData.BuilderQueue, key), actionButtonName, diff);
        }

        if (queueData.RecruiterQueue.Count > 0)
        {
            QueueItem item = queueData.RecruiterQueue[queueData.RecruiterQueue.Count - 1];
            string notification = string.Format(
                Localization_Events.Localize(UserPrefs.NOTIFICATION_UPGRADE_TIME_COMPLETE_KEY_G), "",
                Localization_Events.Localize(item.StringIdentifier));
            string actionButtonName = Localization_Events.Localize(UserPrefs.NOTIFICATION_ACTION_TEXT_KEY_G);
            string key = GetRecruiterNoteKey();

            long diff = item.TimeRemaining + createDelay;
            ScheduleNotification(notification, CountItems(queueData.RecruiterQueue, key), actionButtonName, diff);
        }

        if (queueData.ResearcherQueue.Count > 0)
        {
            QueueItem item = queueData.ResearcherQueue[queueData.ResearcherQueue.Count - 1];
            string notification = string.Format(
                Localization_Events.Localize(UserPrefs.NOTIFICATION_UPGRADE_TIME_COMPLETE_KEY_G), "",
                Localization_Events.Localize(item.StringIdentifier));
            string actionButtonName = Localization_Events.Localize(UserPrefs.NOTIFICATION_ACTION_TEXT_KEY_G);
            string key = GetResearcherNoteKey();

            long diff = item.TimeRemaining + createDelay;
            ScheduleNotification(notification, CountItems(queueData.ResearcherQueue, key), actionButtonName, diff);
        }
    }

    private void ScheduleNotification(string notification, int badge, string actionButtonName, long secondsAway)
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }
    }

    private bool AllowsNotifications(string key)
    {
        if (!PlayerPrefs.HasKey(key))
        {
            PlayerPrefs.SetInt(key, 1);
            PlayerPrefs.Save();
        }
        return PlayerPrefs.GetInt(key) == 1;
    }

    public static void ClearLocalNotifications()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
        }

        CrossComs.SetBadgeCount(0);
    }

    private int CountItems(List<QueueItem> queue, string prefKey)
    {
        int x = 0;
        if (AllowsNotifications(prefKey))
        {
            x = queue.Count;
        }

        return x;
    }

    private int GetNotificationsToCreateCount(QueueData queueData)
    {
        int x = 0;

        x += CountItems(queueData.BuilderQueue, GetBuilderNoteKey());
        x += CountItems(queueData.RecruiterQueue, GetRecruiterNoteKey());
        x += CountItems(queueData.ResearcherQueue, GetResearcherNoteKey());

        return x;
    }
}
