/*
 * Animates the anchored UI position between two endpoints, each made of an optional target
 * transform's position plus a fixed offset. TransitionData stores these settings and works out the
 * endpoints afresh on every call, so targets that move change the path. In Awake the component
 * gives it its transform and its UpdateAnimation, so the endpoint setters can reapply the current
 * progress.
 */
using System;
using UnityEngine;

namespace Our
{
	using Action = System.Action;
	[ExecuteInEditMode]
	public class RectScreenTransitionWithTargetTransforms : ScreenTransitionBase
	{
		private const string TAG = "RectScreenTransitionWithTargetTransforms: ";

		[Serializable]
		public class TransitionData
		{
			[SerializeField]
			private Transform _BeginValueTarget;

			[SerializeField]
			private Transform _EndValueTarget;

			[SerializeField]
			private Vector3 _BeginValue = Vector3.zero;

			[SerializeField]
			private Vector3 _EndValue = Vector3.zero;

			/// <summary>
			/// Set by Initialize and invoked by all four property setters, so Initialize must run
			/// before any of them is used.
			/// </summary>
			private Action _UpdateCallback;

			private Transform _Transform;

			public Transform BeginValueTarget
			{
				get
				{
					return _BeginValueTarget;
				}

				set
				{
					_BeginValueTarget = value;
					_UpdateCallback.Invoke();
				}
			}

			public Vector3 BeginValue
			{
				get
				{
					return _BeginValue;
				}

				set
				{
					_BeginValue = value;
					_UpdateCallback.Invoke();
				}
			}

			public Transform EndValueTarget
			{
				get
				{
					return _EndValueTarget;
				}

				set
				{
					_EndValueTarget = value;
					_UpdateCallback.Invoke();
				}
			}

			public Vector3 EndValue
			{
				get
				{
					return _EndValue;
				}

				set
				{
					_EndValue = value;
					_UpdateCallback.Invoke();
				}
			}

			public void Initialize(Transform transform, Action updateCallback)
			{
				_UpdateCallback = updateCallback;
				_Transform = transform;
			}

			/// <summary>
			/// Returns the target's position in the parent's local space, or in world space when
			/// there is no parent, and zero when no target is set.
			/// </summary>
			public Vector3 CalcBeginValueTargetPosition()
			{
				Vector3 targetPosition = Vector3.zero;

				if (BeginValueTarget != null)
				{
					if (_Transform.parent == null)
					{
						targetPosition = _BeginValueTarget.position;
					}
					else
					{
						targetPosition = _Transform.parent.InverseTransformPoint(_BeginValueTarget.position);
					}
				}

				return targetPosition;
			}

			public Vector3 CalcEndValueTargetPosition()
			{
				Vector3 targetPosition = Vector3.zero;

				if (EndValueTarget != null)
				{
					if (_Transform.parent == null)
					{
						targetPosition = _EndValueTarget.position;
					}
					else
					{
						targetPosition = _Transform.parent.InverseTransformPoint(_EndValueTarget.position);
					}
				}

				return targetPosition;
			}

			/// <summary>
			/// With a target at parent-local (100, 0, 0) and a BeginValue of (0, 50, 0), this gives
			/// (100, 50, 0); with no target it is BeginValue alone.
			/// </summary>
			public Vector3 CalcBeginRelativePosition()
			{
				return CalcBeginValueTargetPosition() + _BeginValue;
			}

			public Vector3 CalcEndRelativePosition()
			{
				return CalcEndValueTargetPosition() + _EndValue;
			}

			/// <summary>
			/// Continuing that example, an end of (0, 0, 0) and a progress of 0.5 give (50, 25, 0).
			/// </summary>
			public Vector3 CalculateRelativePosition(float progress)
			{
				return Vector3.Lerp(CalcBeginRelativePosition(), CalcEndRelativePosition(), progress);
			}
		}

		[SerializeField]
		private TransitionData _TransitionData = new TransitionData();

		public Vector3 CalculateCurrentRelativePosition()
		{
			return _TransitionData.CalculateRelativePosition(Progress);
		}

		protected override void UpdateAnimation(float progress)
		{
			transform.GetRectTransform().anchoredPosition = _TransitionData.CalculateRelativePosition(progress);
		}

		protected void Awake()
		{
			// The method group binds to the parameterless base UpdateAnimation, which reapplies
			// the current Progress.
			_TransitionData.Initialize(transform, UpdateAnimation);
		}
	}
}
