/*
 * Moves and rotates an object from where it was in Start to the destination's current pose over
 * _MoveDuration seconds, then reports success. With no destination set, the step fails at once.
 */
using UnityEngine;
using Our;

namespace Our
{
	public class TutorialActionMoveGameObject : TutorialActionBase
	{
		private const string TAG = "TutorialActionMoveGameObject: ";

		[SerializeField]
		protected GameObject _ObjectToMove;
		[SerializeField]
		protected GameObject _Destination;	
		[SerializeField]
		protected float _MoveDuration;

		private Vector3 _OriginalObjPos;
		private Quaternion _OriginalObjRot;
		private Transform _DestinationObjTransform;
		private float _AnimStartTime;

		private void Start()
		{
			if(_Destination == null)
			{
				SetState(ActionState.Failed);
				return;
			}
			_OriginalObjPos = _ObjectToMove.transform.position;
			_OriginalObjRot = _ObjectToMove.transform.rotation;
			_DestinationObjTransform = _Destination.transform;
			// Real time is used, so the move runs even when the game's time scale is changed.
			_AnimStartTime = Time.realtimeSinceStartup;
		}
		private void Update()
		{
			// Elapsed time over duration, clamped: 0.5 s into a 2 s move gives t = 0.25. Clamping
			// makes t reach exactly 1 for the check below.
			float t = Mathf.Clamp01((Time.realtimeSinceStartup - _AnimStartTime)/ _MoveDuration );
			_ObjectToMove.transform.position = Vector3.Lerp(_OriginalObjPos, _DestinationObjTransform.position, t);
			_ObjectToMove.transform.rotation = Quaternion.Lerp(_OriginalObjRot, _DestinationObjTransform.rotation, t);
			if(t == 1f)
			{
				SetState(ActionState.Succeeded);
			}
		}
	}
}
