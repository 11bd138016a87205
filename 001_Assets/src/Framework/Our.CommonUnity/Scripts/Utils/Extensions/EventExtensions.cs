/*
 * Turns an IMGUI event's mouse y, which counts down from the top, into screen y, which counts up
 * from the bottom. For example, y=100 on a 1080-pixel screen gives 980.
 */
using UnityEngine;


namespace Our
{
	public static class EventExtensions
	{
		private const string TAG = "EventExtensions: ";


		//******************************************
		public static Vector2 ScreenMousePos(this Event e)
        {
			Vector2 mousePos = e.mousePosition;
			mousePos.y = Screen.height - mousePos.y;
			return mousePos;
		}
	}
}
