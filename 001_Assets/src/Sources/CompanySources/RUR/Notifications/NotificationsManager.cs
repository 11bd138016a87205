/*
 * Persistent single-instance wrapper around UTNotifications.Manager, with its own allocator for
 * local notification IDs. Awake sets up the allocator and the library only outside the editor. In
 * the editor both stay null, so any method that uses them would fail there. Notifications received
 * from the library become NotificationInfo objects, their IDs are freed, and the list goes out
 * through OnNotificationsReceived. CancelAllNotifications also resets the allocator.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

namespace Our
{
	public class NotificationsManager : MonoBehaviour
	{
		private const string TAG = "NotificationsManager: ";

		private static NotificationsManager _Instance;

		private UTNotifications.Manager _UTNotificationsManager;

		/// <summary>
		/// Passed to the library at Initialize and used as the allocator's upper bound, so
		/// allocated local IDs can reach this value.
		/// </summary>
		[Tooltip("This is the minimum ID which the library assigns to received push notifications from server.\n" +
			"IDs below this can be used for local notifications.")]
		[SerializeField]
		protected int _MinPushNotificationID;

		/// <summary>
		/// The allocator's lower bound; GetFreeID never returns an ID below it except the min - 1
		/// sentinel.
		/// </summary>
		[SerializeField]
		[Tooltip("IDs below this are reserved for scheduled notifications")]
		protected int _MinLocalNotificationID;

		public event Action<List<NotificationInfo>> OnNotificationsReceived;

		private NotificationIDAllocator _IDAllocator;

		private bool _IsInitialized;
		public bool IsInitialized
		{ get { return _IsInitialized; } }

		public static NotificationsManager Get()
		{
			return _Instance;
		}

		private void Awake()
		{
			if (_Instance != null)
			{
				Debug.Log(TAG + "Object alredy exists in scene. Destroying duplicate: " + gameObject.name);
				DestroyImmediate(this.gameObject);
				return;
			}
			else
			{
				_Instance = this;
				DontDestroyOnLoad(gameObject);
			}

			// Returns before the allocator and library are created, so IsInitialized stays false
			// in the editor.
			if (Application.isEditor)
			{
				Debug.Log(TAG + "Notifications not supported in UnityEditor, skipping initialization.");
				return;
			}

			_IDAllocator = new NotificationIDAllocator(_MinLocalNotificationID, _MinPushNotificationID);

			Initialize();
		}

		void OnDestroy()
		{
			if (_UTNotificationsManager != null)
			{
				_UTNotificationsManager.OnNotificationsReceived -= NotificationsReceived;
			}
		}

		public int GetFreeID()
		{
			return _IDAllocator.GetNextID();
		}

		public bool Initialize()
		{
			_UTNotificationsManager = UTNotifications.Manager.Instance;
			// _IsInitialized mirrors the library's result, and received notifications are
			// subscribed only when it succeeds.
			bool success = _UTNotificationsManager.Initialize(true, _MinPushNotificationID, true);
			_IsInitialized = success;

			if (!success)
			{
				Debug.LogError(TAG + " UTNotifications could not be initialized successfully");
				return false;
			}

			_UTNotificationsManager.OnNotificationsReceived += NotificationsReceived;

			return true;
		}

		public void SendLocalNotification(string title, string text, int id, Dictionary<string, string> userData = null, string profile = null)
		{
			_UTNotificationsManager.PostLocalNotification(title, text, id, userData, profile);
		}

		public void ScheduleNotification(string title, string text, int seconds, int id, Dictionary<string, string> userData = null, string profile = null)
		{
			_UTNotificationsManager.ScheduleNotification(seconds, title, text, id, userData, profile);
		}

		public void ScheduleRepeatingNotification(string title, string text, int seconds, int secondsRepeating, int id, Dictionary<string, string> userData = null, string profile = null)
		{
			_UTNotificationsManager.ScheduleNotificationRepeating(seconds, secondsRepeating, title, text, id, userData, profile);
		}

		public void CancelAllNotifications()
		{
			_UTNotificationsManager.CancelAllNotifications();
			// All notifications are cancelled, so a fresh allocator starts again from the minimum
			// with no IDs taken.
			_IDAllocator = new NotificationIDAllocator(_MinLocalNotificationID, _MinPushNotificationID);
		}

		public void HideAllNotifications()
		{
			_UTNotificationsManager.HideAllNotifications();
		}

		public void CancelNotification(int id)
		{
			_UTNotificationsManager.CancelNotification(id);
		}

		public void HideNotification(int id)
		{
			_UTNotificationsManager.HideNotification(id);
		}

		private void NotificationsReceived(IList<UTNotifications.ReceivedNotification> receivedNotifications)
		{
			List<NotificationInfo> notifications = new List<NotificationInfo>();

			foreach (UTNotifications.ReceivedNotification notification in receivedNotifications)
			{
				NotificationInfo info = new NotificationInfo(notification);
				// Frees each received ID for reuse; IDs outside the local range, such as push IDs,
				// are ignored by the allocator.
				FreeID(info.id);
				notifications.Add(info);
			}

			if (OnNotificationsReceived != null)
			{
				OnNotificationsReceived(notifications);
			}
		}

		private void FreeID(int id)
		{
			_IDAllocator.FreeID(id);
		}
	}

	/// <summary>
	/// Hands out IDs in the inclusive range min to max, starting just after the last one given and
	/// wrapping around. It keeps a set of the IDs in use.
	/// </summary>
	public class NotificationIDAllocator
	{
		private int minID;
		/// <summary>
		/// The initializer of 100 is always overwritten by the constructor.
		/// </summary>
		private int maxID = 100;

		private int lastAllocated;

		private HashSet<int> allocatedIDs;

		public NotificationIDAllocator(int min, int max)
		{
			minID = min;
			maxID = max;

			// Starting at min - 1 makes the first GetNextID return min.
			lastAllocated = min - 1;

			allocatedIDs = new HashSet<int>();
		}

		/// <summary>
		/// Steps forward until it finds a free ID. For example, with min 10 and max 12, the calls
		/// give 10, 11 and 12, then wrap to 10 if it has been freed. If all three are taken, the
		/// search comes back to the old value and returns 9, which is min - 1 and means no free ID.
		/// </summary>
		public int GetNextID()
		{
			int oldAllocated = lastAllocated;

			while (lastAllocated < minID || allocatedIDs.Contains(lastAllocated))
			{
				lastAllocated = _GetNextPotentialID();

				if (lastAllocated == oldAllocated)
				{
					return minID - 1;
				}
			}

			allocatedIDs.Add(lastAllocated);

			return lastAllocated;
		}

		public void FreeID(int id)
		{
			// IDs outside the range are ignored quietly; an ID inside the range that was never
			// allocated is logged as an error.
			if (id < minID || id > maxID)
			{
				return;
			}

			if (allocatedIDs.Contains(id))
			{
				allocatedIDs.Remove(id);
			}
			else
			{
				Debug.LogError("The ID that you want to remove is not allocated");
			}
		}

		private int _GetNextPotentialID()
		{
			// After max it wraps to min, so the search goes round the range.
			return lastAllocated != maxID ? lastAllocated + 1 : minID;
		}
	}
}
