/*
 * Debug overlay with two buttons. One schedules a fixed notification 60 seconds ahead with ID 5
 * through NotificationsManager. The other sends the cover-finished entry through
 * LocalNotificationSender, which posts only while the app is in the background.
 */
using UnityEngine;

namespace Our
{
	public class NotificationTester : MonoBehaviour
	{
		private const string TAG = "NotificationTester: ";

		private void OnGUI()
		{
			{
				var rect = new Rect(210, 10, 200, 200);
				bool pressed = GUI.Button(rect, "schedule 1 min notification");

				if(pressed)
				{
					// The arguments run title, text, delay in seconds, then ID.
					NotificationsManager.Get().ScheduleNotification("works", "It works!!", 60, 5);
				}
			}

			{
				var rect = new Rect(210, 300, 200, 200);
				bool pressed = GUI.Button(rect, "send notification");

				if(pressed)
				{
					LocalNotificationSender.Get().SendNotification(NotificationType.AllCoverConstructionsFinished);
				}
			}
		}
	}
}
