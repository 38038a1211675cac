/*
 * Keeps a local queue of server notifications ordered by priority. Each NotificationContainer
 * update appends notes not already held and re-sorts the list. Callers read the head with
 * PeekNotification, and PopNotification removes that head, asks the server to acknowledge it and
 * fires any event mapped to its Id. MoveNotificationToBack rotates the head to the end.
 */
using System;
using System.Collections.Generic;
using Belvevik.Kotr.Model;
using Belvevik.Server.Api;
using Belvevik.Server.Core.Utils;
using Belvevik.Server.Network;
using Belvevik.Kotr.Events.Server;

namespace Belvevik.Kotr.Service
{
    public class NotificationService : GSService
    {
        private List<Notification> _notifications;
        /// <summary>
        /// Priority per notification Id; an Id without an entry counts as priority 0.
        /// </summary>
        private Dictionary<string, int> _notificationPriorities;

        public NotificationService(Belvevik.Server.Core.ServerContext context) : base(context)
        {
            _notifications = new List<Notification>();
            _notificationPriorities = new Dictionary<string, int>();

            Models.RegisterModelListener<NotificationContainer>(HandleNewNotifications);
        }

        public Notification PeekNotification()
        {
            if (_notifications.Count == 0)
            {
                return null;
            }

            var note = _notifications[0];
            return note;
        }

        /// <summary>
        /// Removes the note locally before sending the asynchronous acknowledgement, then runs the
        /// mapped event handler synchronously with the note; the note is returned even if
        /// acknowledgement later fails.
        /// </summary>
        public Notification PopNotification()
        {
            Notification note = PeekNotification();
            if (note == null)
            {
                return null;
            }
            _notifications.RemoveAt(0);

            AcknowledgeNotification(note.Uuid);

            if (NotificationEvents.notificationEventMap.ContainsKey(note.Id))
            {
                NotificationEvents.notificationEventMap[note.Id](note);
            }

            return note;
        }

        /// <summary>
        /// Does nothing for an empty or one-item queue; otherwise the former head becomes last,
        /// though the next update's sort can reorder it again.
        /// </summary>
        public void MoveNotificationToBack()
        {
            if (_notifications.Count <= 1)
            {
                return;
            }

            Notification note = _notifications[0];
            _notifications.RemoveAt(0);
            _notifications.Add(note);
        }

        private void HandleNewNotifications(GSModel model)
        {
            NotificationContainer notificationContainer = model as NotificationContainer;
            foreach (var note in notificationContainer.Notes)
            {
                // Duplicate detection relies on Notification's Equals, as List.Contains does.
                if (!_notifications.Contains(note))
                {
                    _notifications.Add(note);
                }
            }

            // sorts backwards based on the notification id's priority value. so a notif of priority 4 goes in front of
            // a notif of priority 3.
            _notifications.Sort(delegate(Notification n1, Notification n2)
            { 
                int n1priority = 0;
                int n2priority = 0;
                if (_notificationPriorities.ContainsKey(n1.Id))
                {
                    n1priority = _notificationPriorities[n1.Id];
                }
                if (_notificationPriorities.ContainsKey(n2.Id))
                {
                    n2priority = _notificationPriorities[n2.Id];
                }

                // Negating the comparison sorts by descending priority; List.Sort is not stable,
                // so notes of equal priority may change order.
                return -n1priority.CompareTo(n2priority);
            });
        }

        /// <summary>
        /// Sends a body with a "notifications" array holding the single uuid. A failure is only
        /// logged, and because the note has already left the local queue it is not retried here.
        /// </summary>
        private void AcknowledgeNotification(string uuid)
        {
            PostRequest request = Dispatcher.GetDefaultGameServerRequest(GameServerEndpoints.NOTIFICATION_ACKNOWLEDGE);

            JsonNode json = new JsonNode(JsonNode.Type.OBJECT);
            JsonNode jsonArray = new JsonNode(JsonNode.Type.ARRAY);
            JsonNode uuidJson = new JsonNode(JsonNode.Type.STRING);
            uuidJson.str = uuid;
            jsonArray.Add(uuidJson);
            json.AddField("notifications", jsonArray);

            request.Body = json.print();
            Dispatcher.DispatchRequest(request, delegate(bool requestSuccessful)
            {
                if (!requestSuccessful)
                {
                    LogUtils.LogWarning("Notification Service: Request to acknowledge notification {0} failed.", uuid);
                }
            });
        }
    }
}
