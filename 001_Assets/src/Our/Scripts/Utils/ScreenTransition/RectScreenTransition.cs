/*
 * Moves the object's anchored UI position in a straight line from BeginValue to EndValue as the
 * transition progress goes from 0 to 1. Setting either endpoint reapplies the current progress at
 * once.
 */
using UnityEngine;

namespace Our
{
	[ExecuteInEditMode]
	public class RectScreenTransition : ScreenTransitionBase
	{
		private const string TAG = "ScreenRectTransition: ";

		[SerializeField]
		private Vector3 _BeginValue = Vector3.zero;

		[SerializeField]
		private Vector3 _EndValue = Vector3.zero;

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
			// The z of the lerped Vector3 is dropped when it is assigned to the two-dimensional
			// anchored position.
			transform.GetRectTransform().anchoredPosition = Vector3.Lerp(BeginValue, EndValue, progress);
		}
	}
}
