/*
 * Handler for a rotate gesture's end, taking the same RotateEventData as begin and update.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our{
	public interface IRotateEndEventHandler : IEventSystemHandler
	{
		void OnRotateEnd (RotateEventData rotateEventData);
	}
}
