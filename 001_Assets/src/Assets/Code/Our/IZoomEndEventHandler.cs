/*
 * Handler for a zoom gesture's end, receiving the final ZoomEventData.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our{
	public interface IZoomEndEventHandler : IEventSystemHandler
	{
		void OnZoomEnd (ZoomEventData zoomEventData);
	}
}
