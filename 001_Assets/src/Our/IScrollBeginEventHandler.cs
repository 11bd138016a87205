/*
 * Handler for a scroll gesture's start, pairing with the update and end handlers.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
	public interface IScrollBeginEventHandler : IEventSystemHandler
	{
		void OnScrollBegin(ScrollEventData scrollEventData);
    }
}
