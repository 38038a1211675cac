/*
 * Pairs a resource ID and its controller data with a push counter so notifications can be ordered.
 * The comparer puts the greater element first: higher Priority comes first, and within one
 * Priority the higher QueuePushOrder comes first.
 */
using System.Collections.Generic;
using Belvevik.StateManager.Client;

namespace Belvevik.StateManager.Manager
{
	public class NotificationData
	{
		public NotificationData(string resourceId, ControllerData data, int queuePushOrder)
		{
			ResourceId = resourceId;
			Data = data;
			QueuePushOrder = queuePushOrder;
		}

		public ControllerData Data { get; set; }
		public string ResourceId { get; protected set; }
		public int QueuePushOrder { get; protected set; }

		public static bool operator <(NotificationData lhs, NotificationData rhs)
		{
			if (lhs.Data.Priority == rhs.Data.Priority)
				return lhs.QueuePushOrder < rhs.QueuePushOrder;

			return lhs.Data.Priority < rhs.Data.Priority;
		}

		public static bool operator >(NotificationData lhs, NotificationData rhs)
		{
			if (lhs.Data.Priority == rhs.Data.Priority)
				return lhs.QueuePushOrder > rhs.QueuePushOrder;

			return lhs.Data.Priority > rhs.Data.Priority;
		}
	}

	public class NotificationDataPriorityComparer : IComparer<NotificationData>
	{
		/// <summary>
		/// Example: with priorities 5 and 3 this returns -1, so the 5 sorts first. With equal
		/// priorities and push orders 2 and 7 it returns 1, so the 7 sorts first.
		/// </summary>
		public int Compare(NotificationData lhs, NotificationData rhs)
		{
			// Inverted so that the greater element sorts first
			if (lhs > rhs)
				return -1;
			if (lhs < rhs)
				return 1;
			return 0;
		}
	}
}
