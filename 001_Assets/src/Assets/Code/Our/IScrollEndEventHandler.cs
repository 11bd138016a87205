/*
 * Handler for a scroll gesture's end, dispatched through Unity's event system.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our{
	public interface IScrollEndEventHandler : IEventSystemHandler
	{
		void OnScrollEnd (ScrollEventData scrollEventData);
	}
}
