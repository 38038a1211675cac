/*
 * Event of type ACKNOWLEDGE_NOTIFICATION whose list starts with the single notification UUID
 * passed in; the list leaves room for more, and the protected setter lets subclasses replace it.
 */
using System.CodeDom.Compiler;
using System.Runtime.CompilerServices;
using Belvevik.RoboPuppy;
using System.Collections.Generic;

namespace Belvevik.Kotr.Context.Events
{
    public class AcknowledgeNotificationEvent : Belvevik.RoboPuppy.Event
    {
        public AcknowledgeNotificationEvent(string notificationUuid) : base("ACKNOWLEDGE_NOTIFICATION")
        {
            NotificationUuidList=new List<string>(1);
            NotificationUuidList.Add(notificationUuid);
        }
        public List<string> NotificationUuidList {get; protected set;}
    }
}
