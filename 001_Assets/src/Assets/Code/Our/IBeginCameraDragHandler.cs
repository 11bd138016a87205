/*
 * Event-system handler receiving pointer data when a camera drag begins.
 */
using UnityEngine.EventSystems;

namespace Our{
	public interface IBeginCameraDragHandler : IEventSystemHandler
	{
		void OnBeginCameraDrag (PointerEventData eventData);
	}
}
