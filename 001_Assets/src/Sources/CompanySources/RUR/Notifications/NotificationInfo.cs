/*
 * Settings and runtime state for one notification. Title and text are templates. FormatTitle and
 * FormatText store filled copies, and GetTitle and GetText return those copies whenever they are
 * non-empty. A second constructor builds an entry from a notification received through
 * UTNotifications.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	[System.Serializable]
	public class NotificationInfo
	{
		public NotificationType type;

		/// <summary>
		/// Hidden fields are set at runtime: the formatted strings, userData, and the scheduled and
		/// seconds values set by ScheduledNotificationsSender.
		/// </summary>
		[HideInInspector]
		public string formattedTitle;
		public string title;

		[HideInInspector]
		public string formattedText;
		public string text;

		public string profileName;
		[HideInInspector]
		public IDictionary<string, string> userData;

		public bool useManualID;
		public int id;

		[HideInInspector]
		public bool scheduled;

		[HideInInspector]
		public int seconds;

		public bool clearAtSendTime;

		public NotificationInfo()
		{}

		/// <summary>
		/// Copies only the title, text, profile, user data and id; type keeps its default value and
		/// nothing is formatted.
		/// </summary>
		public NotificationInfo(UTNotifications.ReceivedNotification notification)
		{
			title = notification.title;
			text = notification.text;
			profileName = notification.notificationProfile;
			userData = notification.userData;
			id = notification.id;
		}

		public string GetTitle()
		{
			return !string.IsNullOrEmpty(formattedTitle) ? formattedTitle : title;
		}

		public string GetText()
		{
			return !string.IsNullOrEmpty(formattedText) ? formattedText : text;
		}

		/// <summary>
		/// The result replaces the raw title in GetTitle until the next Format call; nothing clears
		/// it.
		/// </summary>
		public void FormatTitle(params object[] args)
		{
			formattedTitle = title.Format_(args);
		}

		public void FormatText(params object[] args)
		{
			formattedText = text.Format_(args);
		}
	}
}
