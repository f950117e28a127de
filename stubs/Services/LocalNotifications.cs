// Stands in for Unity's iOS local notifications (namespace UnityEngine.iOS): LocalNotification and
// NotificationServices. The device's list of scheduled notifications is kept in memory; scheduling prints it.
using System;
using System.Collections.Generic;

namespace UnityEngine.iOS
{
	public sealed class LocalNotification
	{
		public DateTime fireDate { get; set; }
		public string alertBody { get; set; }
	}

	public static class NotificationServices
	{
		static readonly List<LocalNotification> scheduled = new List<LocalNotification>();

		public static LocalNotification[] scheduledLocalNotifications
		{
			get { return scheduled.ToArray(); }
		}

		public static void ScheduleLocalNotification(LocalNotification notification)
		{
			scheduled.Add(notification);
			Debug.Log("[notification] scheduled for " + notification.fireDate.ToString("yyyy-MM-dd HH:mm") + ": " + notification.alertBody);
		}

		public static void CancelAllLocalNotifications()
		{
			if (scheduled.Count > 0)
			{
				Debug.Log("[notification] " + scheduled.Count + " cancelled");
			}
			scheduled.Clear();
		}
	}
}
