/*
 * Event-system handler receiving pointer data when a camera drag ends.
 */
using UnityEngine.EventSystems;

namespace Our{
	public interface IEndCameraDragHandler : IEventSystemHandler
	{
		void OnEndCameraDrag (PointerEventData eventData);
	}
}
