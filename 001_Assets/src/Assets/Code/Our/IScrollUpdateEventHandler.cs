/*
 * Handler called on each scroll update between scroll begin and scroll end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our{
	public interface IScrollUpdateEventHandler : IEventSystemHandler
	{
		void OnScrollUpdate (ScrollEventData scrollEventData);
	}
}
