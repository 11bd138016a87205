/*
 * Handler called on each zoom update between zoom begin and zoom end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our{
	public interface IZoomUpdateEventHandler : IEventSystemHandler
	{
		void OnZoomUpdate (ZoomEventData zoomEventData);
	}
}
