/*
 * Event-system handler receiving pointer data while a camera drag moves.
 */
using UnityEngine.EventSystems;

namespace Our{
	public interface ICameraDragHandler : IEventSystemHandler
	{
		void OnCameraDrag (PointerEventData eventData);
	}
}
