/*
 * When the app goes into the background, it schedules notifications for building timers still
 * running: upgrades, healing, cover creation, scrapyard missions and full scrapyard resources. It
 * does this only when no ad is showing. When the app returns to the foreground, every notification
 * is cancelled. Each delay is cut to whole seconds and skipped if it is below
 * _MinimumScheduleTimeSeconds. The single persistent instance subscribes to App events in Awake
 * and removes them in OnDestroy.
 */
using UnityEngine;
using System;
using Quanolix.Utility;

namespace Our
{
	public class ScheduledNotificationsSender : MonoBehaviour
	{
		private const string TAG = "ScheduledNotificationsSender: ";

		private static ScheduledNotificationsSender _Instance;

		[SerializeField]
		protected NotificationCollection _Notifications;

		[SerializeField]
		[Tooltip("Minimum time of which the scheduled notification will be accepted to avoid immediate notifications being spawned upon application closing.")]
		protected int _MinimumScheduleTimeSeconds = 2;
		
		public static ScheduledNotificationsSender Get()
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

			// Only the kept instance subscribes; a duplicate returns before this point.
			App.Get().OnAppEnterBackground += OnAppEnterBackground;
			App.Get().OnAppEnterForeground += OnAppEnterForeground;
		}

		void OnDestroy()
		{
			App.Get().OnAppEnterBackground -= OnAppEnterBackground;
			App.Get().OnAppEnterForeground -= OnAppEnterForeground;
		}

		private void OnAppEnterBackground()
		{
			Debug.Log(TAG + "Sending notifications **************************************************");

			// No notifications are scheduled while AdsManager reports an ad is showing.
			if (!AdsManager.Get().IsShowing)
				ScheduleNotifications();
		}

		private void OnAppEnterForeground(float duration)
		{
			Debug.Log(TAG + "Clearing notifications **************************************************");
			// Also resets the ID allocator, so IDs used by the last background schedule become
			// free again.
			NotificationsManager.Get().CancelAllNotifications();
		}
		
		private void ScheduleNotifications()
		{
			// Only handlers that are BuildingDataHandlerBase are considered; other data handlers
			// are skipped.
			foreach (GameDataHandlerBase data in GameData.Get().AllDataHandlers.Values)
			{
				var building = data as BuildingDataHandlerBase;

				if (building != null)
				{
					ScheduleBuildingNotifications(building);
				}
			}

		}

		private void ScheduleBuildingNotifications(BuildingDataHandlerBase building)
		{
			// Buildings not yet built schedule nothing, not even for their other timers.
			if (!building.IsBuildingBuilt)
				return; 

			if (building.IsUpgrading)
			{
				var notification = _Notifications.GetNotification(NotificationType.BuildingUpgradeOrConstructionCompleted);
				// The text gets the name and the level reached after the upgrade, for example 4
				// while at level 3.
				notification.FormatText(building.BuildingName, building.BuildingLevel + 1);
				SendScheduledNotification(notification, (int)building.RemainingSecondsToUpgrade);
			}

			var hospital = building as HospitalBuildingDataHandler;
			if (hospital && hospital.IsHealingSoldiers())
			{
				var notification = _Notifications.GetNotification(NotificationType.AllSoldiersHealed);
				SendScheduledNotification(notification, (int)hospital.CalcRemainingSecondsToHealAllSoldiers());
			}

			var cover = building as CoverInstituteBuildingDataHandler;
			if (cover != null && cover.IsCreatingCovers())
			{
				var notification = _Notifications.GetNotification(NotificationType.AllCoverConstructionsFinished);
				SendScheduledNotification(notification, (int)cover.CalculateCurrentlyCreatedCoversTimeRemaining());
			}

			var scratch = building as ScrapyardBuildingDataHandler;
			if (scratch != null)
			{
				float maxTime = 0;

				// One entry is shared across missions, and each ongoing mission schedules its own
				// notification at that mission's remaining time. Empty slots, which return a null
				// timer, are skipped.
				var notification = _Notifications.GetNotification(NotificationType.ScrapYardMissionCompleted);
				for (int i = 0; i < scratch.GetOngoingScoutMissionSlotCount(); ++i)
				{
					var timer = scratch.GetOngoingScoutMissionTimer(i);

					if (timer == null)
						continue;

					float val = timer.GetRemainingTimeSecons();

					SendScheduledNotification(notification, (int)val);

					if (val > maxTime) maxTime = val;
				}

				// The full-resource notice uses the longest mission time, for example 90 for
				// missions of 30 and 90 seconds. With no missions, maxTime stays 0 and the notice
				// falls below the minimum and is skipped.
				if (scratch.IsGeneratingResourcesCompleted())
				{
					var notificationFull = _Notifications.GetNotification(NotificationType.ScrapYardResourceIsFull);
					SendScheduledNotification(notificationFull, (int)maxTime);
				}
			}
		}

		private void SendScheduledNotification(NotificationInfo notification, int timeSeconds)
		{			
			// For example, with the default minimum of 2, a remaining time of 1.9 seconds becomes
			// 1 and is not scheduled.
			if (timeSeconds < _MinimumScheduleTimeSeconds)
			{
				Debug.Log(TAG + "Not scheduling notification: " + notification.formattedTitle + " due to immediate finish time.");
				return;
			}

			// These flags stay on the shared asset entry, so a later Send of the same entry is
			// also scheduled, using this delay.
			notification.scheduled = true;
			notification.seconds = timeSeconds;
			_Notifications.Send(notification);
		}
	}
}
