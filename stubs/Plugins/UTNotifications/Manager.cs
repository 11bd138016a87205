// Stand-in for the UTNotifications plugin's Manager and ReceivedNotification: keeps the notifications shown in the tray and those scheduled, cancels and hides them, and hands received pushes to the game.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UTNotifications
{
    public class ReceivedNotification
    {
        public readonly string title;
        public readonly string text;
        public readonly int id;
        public readonly IDictionary<string, string> userData;
        public readonly string notificationProfile;

        public ReceivedNotification(string title, string text, int id, IDictionary<string, string> userData, string notificationProfile)
        {
            this.title = title;
            this.text = text;
            this.id = id;
            this.userData = userData;
            this.notificationProfile = notificationProfile;
        }
    }

    public class ScheduledNotification
    {
        public ReceivedNotification Notification;
        public DateTime TriggerTimeUtc;
        public int RepeatSeconds;
    }

    public class Manager
    {
        private static Manager _Instance;

        public static Manager Instance { get { return _Instance ?? (_Instance = new Manager()); } }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void RegisterReset()
        {
            EngineLoop.Resetting += () => _Instance = null;
        }

        public event Action<IList<ReceivedNotification>> OnNotificationsReceived;

        private bool _Initialized;
        private bool _WillHandleReceivedNotifications;
        private int _StartId;

        /// <summary>Notifications now in the device's tray.</summary>
        public readonly List<ReceivedNotification> Shown = new List<ReceivedNotification>();
        /// <summary>Notifications waiting for their time.</summary>
        public readonly List<ScheduledNotification> Scheduled = new List<ScheduledNotification>();

        public bool Initialize(bool willHandleReceivedNotifications, int startId = 0, bool incrementalId = false)
        {
            // incrementalId is ignored here: pushes always take ids counting up from startId,
            // while the plugin numbers them that way only when incrementalId is true.
            _WillHandleReceivedNotifications = willHandleReceivedNotifications;
            _StartId = startId;
            _Initialized = true;
            return true;
        }

        public void PostLocalNotification(string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
        {
            if (!CheckInitialized())
            {
                return;
            }
            Shown.RemoveAll(x => x.id == id);
            Shown.Add(new ReceivedNotification(title, text, id, userData, notificationProfile));
        }

        public void ScheduleNotification(int triggerInSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
        {
            ScheduleNotificationRepeating(triggerInSeconds, 0, title, text, id, userData, notificationProfile);
        }

        public void ScheduleNotificationRepeating(int firstTriggerInSeconds, int intervalSeconds, string title, string text, int id, IDictionary<string, string> userData = null, string notificationProfile = null)
        {
            if (!CheckInitialized())
            {
                return;
            }
            Scheduled.RemoveAll(x => x.Notification.id == id);
            // The entry is only stored: nothing in this stub moves it into Shown when
            // TriggerTimeUtc passes, whereas with the plugin the device shows it then, and again
            // every intervalSeconds when that is above zero.
            Scheduled.Add(new ScheduledNotification
            {
                Notification = new ReceivedNotification(title, text, id, userData, notificationProfile),
                TriggerTimeUtc = DateTime.UtcNow.AddSeconds(firstTriggerInSeconds),
                RepeatSeconds = intervalSeconds
            });
        }

        public void CancelNotification(int id)
        {
            Scheduled.RemoveAll(x => x.Notification.id == id);
            HideNotification(id);
        }

        public void HideNotification(int id)
        {
            Shown.RemoveAll(x => x.id == id);
        }

        public void CancelAllNotifications()
        {
            Scheduled.Clear();
            HideAllNotifications();
        }

        public void HideAllNotifications()
        {
            Shown.Clear();
        }

        /// <summary>A push notification arrives from the server: it gets an id from startId up and goes to the game if it handles them.</summary>
        public void ReceivePush(string title, string text, IDictionary<string, string> userData = null, string notificationProfile = null)
        {
            ReceivedNotification notification = new ReceivedNotification(title, text, _StartId++, userData, notificationProfile);
            Shown.Add(notification);
            if (_WillHandleReceivedNotifications && OnNotificationsReceived != null)
            {
                OnNotificationsReceived(new List<ReceivedNotification> { notification });
            }
        }

        private bool CheckInitialized()
        {
            if (!_Initialized)
            {
                Debug.LogError("UTNotifications: Manager is not initialized");
            }
            return _Initialized;
        }
    }
}
