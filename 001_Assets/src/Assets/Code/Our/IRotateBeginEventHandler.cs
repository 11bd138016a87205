/*
 * Handler for a rotate gesture's start. It extends IEventSystemHandler so Unity's ExecuteEvents
 * can dispatch to it.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our{
	public interface IRotateBeginEventHandler : IEventSystemHandler
	{
		void OnRotateBegin (RotateEventData rotateEventData);
	}
}
