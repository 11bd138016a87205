/*
 * Moves this transform toward a destination with spring-like easing, in local or world space.
 * Setting the destination, the space or the strength enables the component, which also serves as
 * the running flag. Update then lerps one step each frame, snaps to the destination and disables
 * itself once close enough or stalled. It raises the update callback every frame, and Stop raises
 * it too.
 */
using UnityEngine;

namespace Our
{
	public class SpringTransformTransition : MonoBehaviour
	{
		private const string TAG = "SpringTransformTransition: ";

		public delegate void OnSpringTransformTransitionUpdateDelegate();

		public OnSpringTransformTransitionUpdateDelegate _OnSpringTransformTransitionUpdate;

		[SerializeField]
		private Vector3 _DestinationPosition = Vector3.zero;

		[SerializeField]
		private bool _TransitionLocalPosition = true;

		[SerializeField]
		private float _SpringStrength = 15f;

		[SerializeField]
		public bool _UseUnscaledTime = true;

		/// <summary>
		/// This is compared against the squared distance, not the distance.
		/// </summary>
		[SerializeField]
		public float _FinishedTransitionDelta = Mathf.Epsilon;

		private Transform _Transform;

		public Vector3 DestinationPosition
		{
			get
			{
				return this._DestinationPosition;
			}

			set
			{
				this._DestinationPosition = value;

				// Enabling the component is what restarts Update.
				this.IsTransitionRunning = true;
			}
		}

		public bool TransitionLocalPosition
		{
			get
			{
				return this._TransitionLocalPosition;
			}

			set
			{
				// The stored destination is not converted, so it is read in the new space.
				this._TransitionLocalPosition = value;

				this.IsTransitionRunning = true;
			}
		}

		public float SpringStrength
		{
			get
			{
				return this._SpringStrength;
			}

			set
			{
				this._SpringStrength = value;

				this.IsTransitionRunning = true;
			}
		}

		public bool IsTransitionRunning
		{
			get
			{
				return this.enabled;
			}

			private set
			{
				this.enabled = value;
			}
		}

		public Vector3 CurrentPosition
		{
			get
			{
				return this.TransitionLocalPosition ? this._Transform.localPosition : this._Transform.position;
			}

			set
			{
				if (this.TransitionLocalPosition)
				{
					this._Transform.localPosition = value;
				}
				else
				{
					this._Transform.position = value;
				}
			}
		}

		public float DeltaTime
		{
			get
			{
				return this._UseUnscaledTime == true ? Time.unscaledDeltaTime : Time.deltaTime;
			}
		}

		/// <summary>
		/// Raises the update callback only when this call actually stopped a running transition.
		/// </summary>
		public void Stop()
		{
			if (this.IsTransitionRunning == true)
			{
				this.IsTransitionRunning = false;

				if (this._OnSpringTransformTransitionUpdate != null)
				{
					this._OnSpringTransformTransitionUpdate();
				}
			}
		}

		public Vector3 FromWorldToAnimatedPosition(Vector3 worldPosition)
		{
			Vector3 modifiedDestinationPosition;

			if (this.TransitionLocalPosition == true)
			{
				// Convert from world position to current local position
				modifiedDestinationPosition = this.transform.parent != null ? this.transform.parent.InverseTransformPoint(worldPosition) : worldPosition;
			}
			else
			{
				modifiedDestinationPosition = worldPosition;
			}
			return modifiedDestinationPosition;
		}

		public Vector3 FromLocalToAnimatedPosition(Vector3 localPosition)
		{
			Vector3 modifiedDestinationPosition;
			if (this.TransitionLocalPosition == true)
			{
				modifiedDestinationPosition = localPosition;
			}
			else
			{
				// In world mode the point is read in this object's own space, not in its parent's.
				modifiedDestinationPosition = this.transform.TransformPoint(localPosition);
			}
			return modifiedDestinationPosition;
		}

		public void SetWorldDestination(Vector3 worldDestination)
		{
			this.DestinationPosition = this.FromWorldToAnimatedPosition(worldDestination);
		}

		public void SetLocalDestination(Vector3 localDestination)
		{
			this.DestinationPosition = this.FromLocalToAnimatedPosition(localDestination);
		}

		protected void Awake()
		{
			// CurrentPosition and Update rely on this cache being filled here.
			this._Transform = transform;
		}

		protected void Update()
		{
			float springLerp = MathUtils.SpringLerp(SpringStrength, DeltaTime);
			// For example, with a factor of 0.25, a point 8 units away ends up 6 units away. The
			// sqrDistance of 36 is below the lastSqrDistance of 64, so the transition continues.
			float lastSqrDistance = Vector3.SqrMagnitude(CurrentPosition - DestinationPosition);
			CurrentPosition = Vector3.Lerp(CurrentPosition, DestinationPosition, springLerp);
			float sqrDistance = Vector3.SqrMagnitude(CurrentPosition - DestinationPosition);

			// A lerp that no longer comes closer has stalled a few floats away from the destination.
			if (sqrDistance <= this._FinishedTransitionDelta || (springLerp > 0f && sqrDistance >= lastSqrDistance))
			{
				// Snapping closes the leftover gap before the component disables itself.
				this.CurrentPosition = this.DestinationPosition;

				this.IsTransitionRunning = false;
			}

			// Raised on every frame the transition runs, including the frame on which it finishes.
			if (this._OnSpringTransformTransitionUpdate != null)
			{
				this._OnSpringTransformTransitionUpdate();
			}
		}
	}
}
