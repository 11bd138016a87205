/*
 * Spring-eases a position toward its target for the rect transition base. Each call moves one
 * frame's step and sets _Animating while the result is still far from the target.
 */
using UnityEngine;

namespace Our
{
	[RequireComponent(typeof(RectTransform))]
	public class SpringAutoTransformToRectTransition : AutoTransformToRectTransitionBase
	{
		private const string TAG = "SpringAutoTransformToRectTransition: ";

		[SerializeField]
		public float _DistanceStrength = 15f;

		[SerializeField]
		public float _RelativeStrength = 15f;

		[SerializeField]
		public float _DeltaDistance = 0.0001f;

		[SerializeField]
		public float _DeltaRelative = 0.0001f;

		protected override Vector3 Interpolate(Vector3 from, Vector3 to, bool isDistance)
		{
			float strength = isDistance == true ? this._DistanceStrength : this._RelativeStrength;
			float delta = isDistance == true ? this._DeltaDistance : this._DeltaRelative;

			// Interpolate to position with spring strength applied
			Vector3 nextPoint = Vector3Extensions.SprintLerpTo(from, to, strength, this.DeltaTime);

			// Check for animation end
			if ((nextPoint - to).sqrMagnitude > delta)
			{
				// This is set while the squared distance from the step's result to the target
				// exceeds the threshold chosen by isDistance, and it is never cleared here.
				this._Animating = true;
			}

			return nextPoint;
		}
	}
}
