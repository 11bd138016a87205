/*
 * ScriptableObject asset that holds the NotificationInfo entries set up in the inspector, and
 * sends them. GetNotification returns the first entry with a matching type. Send can first cancel
 * a pending notification with the same id. It then posts at once, but only while the app is in the
 * background, or schedules the entry after its seconds value. In both cases it takes a fresh ID
 * from NotificationsManager unless useManualID is set.
 */
using UnityEngine;
using UnityEngine.Serialization;
using Quanolix.Utility;

namespace Our
{
	public class NotificationCollection : ScriptableObject
	{
		private const string TAG = "NotificationCollection ";

		[Tooltip("All notifications should be setup here")]
		[SerializeField]
		[FormerlySerializedAs("notifications")]
		protected NotificationInfo[] _Notifications;

		public NotificationInfo[] Notifications
		{ get { return _Notifications; } }

		public NotificationInfo GetNotification(NotificationType notifyType)
		{
			// Array.Find returns the first match, or null if no entry has that type.
			return System.Array.Find(_Notifications, c => c.type == notifyType);
		}

		public void Send(NotificationInfo notification)
		{
			// Cancels using the id the entry held before SetNotificationID replaces it below.
			if (notification.clearAtSendTime)
			{
				NotificationsManager.Get().CancelNotification(notification.id);
			}

			if (!notification.scheduled)
			{
				// Unscheduled notifications are dropped while the app is in the foreground.
				if (App.IsInBackground)
				{
					SetNotificationID(notification);
					Debug.Log(TAG + "sending local notification " + notification.GetTitle());
					NotificationsManager.Get().SendLocalNotification(notification.GetTitle(), notification.GetText(), notification.id, profile: notification.profileName);
				}
			}
			else
			{
				SetNotificationID(notification);
				Debug.Log(TAG + "sending scheduled notification " + notification.GetTitle() + " text: " + notification.GetText());
				NotificationsManager.Get().ScheduleNotification(notification.GetTitle(), notification.GetText(), notification.seconds, notification.id, profile: notification.profileName); 
			}

			Debug.Log(TAG + notification.profileName);
		}

		private static void SetNotificationID(NotificationInfo notification)
		{
			// Writes the new ID onto the shared asset entry, so the entry keeps it after this
			// call.
			if (!notification.useManualID)
				notification.id = NotificationsManager.Get().GetFreeID();
		}
	}
}
