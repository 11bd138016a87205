/*
 * Scales the object by lerping localScale from BeginValue to EndValue as the transition
 * progresses. Both default to one, so the scale stays unchanged until they are set.
 */
using UnityEngine;

namespace Our
{
	[ExecuteInEditMode]
	public class ScaleTransition : ScreenTransitionBase
	{
		private const string TAG = "ScaleTransition: ";

		[SerializeField]
		private Vector3 _BeginValue = Vector3.one;

		[SerializeField]
		private Vector3 _EndValue = Vector3.one;

		public Vector3 BeginValue
		{
			get
			{
				return _BeginValue;
			}

			set
			{
				_BeginValue = value;
				UpdateAnimation();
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
				UpdateAnimation();
			}
		}

		protected override void UpdateAnimation(float progress)
		{
			// For example, a begin of (0.5, 0.5, 1), an end of (1, 1, 1) and a progress of 0.5
			// give (0.75, 0.75, 1).
			transform.localScale = Vector3.Lerp(BeginValue, EndValue, progress);
		}
	}
}
