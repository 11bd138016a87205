/*
 * Handler called on each rotate gesture update between begin and end.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Our
{
	public interface IRotateUpdateEventHandler : IEventSystemHandler
	{
		void OnRotateUpdate (RotateEventData rotateEventData);
	}
}
