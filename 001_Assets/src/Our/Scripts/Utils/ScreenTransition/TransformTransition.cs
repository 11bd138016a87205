/*
 * Moves this transform between BeginValue and EndValue as the base class's progress changes, in
 * local or world space as TransitionLocalPosition selects. Changing either endpoint or the space
 * reapplies the current progress at once.
 */
using UnityEngine;

namespace Our
{
	public class TransformTransition : ScreenTransitionBase
	{
		private const string TAG = "TransformTransition: ";

		private Transform _Transform;

		[SerializeField]
		private Vector3 _BeginValue = Vector3.zero;

		[SerializeField]
		private Vector3 _EndValue = Vector3.zero;

		[SerializeField]
		private bool _TransitionLocalPosition = true;

		public Vector3 BeginValue
		{
			get
			{
				return this._BeginValue;
			}

			set
			{
				this._BeginValue = value;
				UpdateAnimation();
			}
		}

		public Vector3 EndValue
		{
			get
			{
				return this._EndValue;
			}

			set
			{
				this._EndValue = value;
				UpdateAnimation();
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
				this._TransitionLocalPosition = value;
				UpdateAnimation();
			}
		}

		public Vector3 CurrentPosition
		{
			get
			{
				return this.TransitionLocalPosition ? this._Transform.localPosition : this._Transform.position;
			}

			private set
			{
				// The cache is also filled here because UpdateAnimation can be reached through a
				// property setter before Awake has cached the transform.
				if (this._Transform == null)
				{
					this._Transform = transform;
				}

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

		protected override void UpdateAnimation(float progress)
		{
			// The endpoints are read as local or world positions according to the current mode, so
			// toggling the mode moves the object.
			CurrentPosition = Vector3.Lerp(this._BeginValue, this._EndValue, progress);
		}

		protected void Awake()
		{
			this._Transform = transform;
		}
	}
}
