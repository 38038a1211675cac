/*
 * Keeps a local first-in-first-out list of UI notifications, filled from the server notification
 * service or pushed locally. ProcessServerNotifications walks the service queue once and appends
 * each note whose Uuid is not yet held. Pop removes the front entry and, for server entries, also
 * removes the matching note in the service. Both walks rotate the service with
 * MoveNotificationToBack and PeekNotification until the first note seen is back at the front.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Context;
using Belvevik.Kotr.Model;
using Belvevik.Kotr.Service;
using Belvevik.Kotr.Services;
using Belvevik.Lumberjack;
using UnityEngine;


public class NotificationQueue
{
    private List<UINotification> _notifications;
    private NotificationService _notificationService;
    /// <summary>
    /// Resolved from the server context on first access and then cached.
    /// </summary>
    private NotificationService NotificationService
    {
        get
        {
            if (_notificationService == null)
            {
                _notificationService = KotrContext.Instance.ServerContext.Api.Services.GetService<NotificationService>();
            }
            return _notificationService;
        }
    }

    public NotificationQueue()
    {
        _notifications = new List<UINotification>();
    }

    public int Count { get { return _notifications.Count; } }

    public void ProcessServerNotifications()
    {
        Notification startNote = NotificationService.PeekNotification();
        Notification currentNote = null;

        // The queue is rotated before each peek, so the starting note is checked last. If the
        // rotate moves the front to the back, a service queue A,B,C pushes B, C, A in that order
        // and ends back at A,B,C.
        do
        {
            NotificationService.MoveNotificationToBack();
            currentNote = NotificationService.PeekNotification();

            if (currentNote == null)
            {
                break;
            }

            // The Uuid check keeps repeated calls from adding the same note twice.
            if (!HasNotification(currentNote.Uuid))
            {
                Belvevik.Lumberjack.Logger.LogUi(LogLevel.VERBOSE, string.Format("ProcessServerNotifications(): Adding id:{0}, uuid:{1}", currentNote.Id, currentNote.Uuid));
                Push(currentNote);
            }
        } while (!currentNote.Uuid.Equals(startNote.Uuid));
    }

    public Notification Peek()
    {
        UINotification un = PeekInternal();
        return un == null ? null : un.notification;
    }

    private UINotification PeekInternal()
    {
        if (Count == 0)
        {
            return null;
        }

        return _notifications[0];
    }

    /// <summary>
    /// Exceptions from the service pop are logged and swallowed, so Pop still drops the local
    /// entry.
    /// </summary>
    private void SafePopFromNotificationService()
    {
        try
        {
            NotificationService.PopNotification();
        }
        catch (Exception e)
        {
            Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, string.Format("SafePopFromNotificationService(): Error occurred {0}", e.ToString()));
        }
    }

    private void PopFromNotificationService(Notification note)
    {
        // A note already at the front is popped at once. Otherwise the service is rotated until
        // the note reaches the front. If the walk comes back round to the start without a match,
        // it only logs an error.
        Notification startNote = NotificationService.PeekNotification();
        if (startNote == null) { return; }

        if (startNote.Uuid.Equals(note.Uuid))
        {
            SafePopFromNotificationService();
            return;
        }

        Notification currentNote = null;
        do
        {
            NotificationService.MoveNotificationToBack();
            currentNote = NotificationService.PeekNotification();

            if (currentNote.Uuid.Equals(note.Uuid))
            {
                SafePopFromNotificationService();
                Belvevik.Lumberjack.Logger.LogUi(LogLevel.VERBOSE, string.Format("PopFromNotificationService(): Popping id:{0}, uuid:{1}", currentNote.Id, currentNote.Uuid));
                return;
            }
        } while (!currentNote.Uuid.Equals(startNote.Uuid));

        Belvevik.Lumberjack.Logger.LogUi(LogLevel.ERROR, string.Format("PopFromNotificationService(): <b>ERROR</b> Could not find id:{0}, uuid:{1}", note.Id, note.Uuid));
    }

    /// <summary>
    /// Client-side entries are removed only from the local list.
    /// </summary>
    public void Pop()
    {
        if (Count == 0) { return; }

        UINotification un = PeekInternal();

        if (!un.clientSide)
        {
            PopFromNotificationService(un.notification);
        }

        _notifications.RemoveAt(0);
    }

    public void Push(Notification notification, bool clientSide = false)
    {
        _notifications.Add(new UINotification(notification, clientSide));
    }

    /// <summary>
    /// Rotates the local list only and leaves the service order as it is. Does nothing with fewer
    /// than two entries.
    /// </summary>
    public void MoveFrontToBack()
    {
        if (Count <= 1)
        {
            return;
        }

        UINotification un = PeekInternal();
        _notifications.RemoveAt(0);
        _notifications.Add(un);
    }

    public bool HasNotification(string uuid)
    {
        foreach (UINotification note in _notifications)
        {
            if (note.notification.Uuid.Equals(uuid))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// clientSide marks entries pushed locally, which Pop never removes from the service.
    /// </summary>
    class UINotification
    {
        public Notification notification;
        public bool clientSide;

        public UINotification(Notification notification, bool clientSide = false)
        {
            this.notification = notification;
            this.clientSide = clientSide;
        }
    }
}
