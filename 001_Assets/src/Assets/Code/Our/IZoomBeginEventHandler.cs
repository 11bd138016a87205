/*
 * Handler for a zoom gesture's start, dispatched through Unity's ExecuteEvents.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our{
	public interface IZoomBeginEventHandler : IEventSystemHandler
	{
		void OnZoomBegin (ZoomEventData zoomEventData);
	}
}
