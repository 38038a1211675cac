/*
 * Carries a list of notifications as a model that reports the NOTIFY action at priority 0. Its
 * Reset does nothing, so the list survives a reset unchanged.
 */
using Belvevik.Server.Api;
using System;
using System.Collections.Generic;

namespace Belvevik.Kotr.Model
{
    public class NotificationContainer : GSModel
    {
        public NotificationContainer()
        {
            Notes = new List<Notification>();
        }
        internal override ModelAction Action
        {
            get { return ModelAction.NOTIFY; }
        }

        internal override int Priority
        {
            get { return 0; }
        }

        public List<Notification> Notes { get; internal set; }

        internal override void Reset()
        {
        }
    }
}
