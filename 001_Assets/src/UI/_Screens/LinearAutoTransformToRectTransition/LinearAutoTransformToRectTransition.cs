/*
 * Moves each value toward its target by a fixed amount per unscaled second. It uses _DistanceSpeed
 * for offsets and positions and _RelativeSpeed for anchors, pivot, angles and scale, and sets
 * _Animating until the target is reached.
 */
using UnityEngine;

namespace Our
{
	public class LinearAutoTransformToRectTransition : AutoTransformToRectTransitionBase 
	{
		const string TAG = "LinearAutoTransformToRectTransition: ";
		[SerializeField]
		public float _DistanceSpeed = 2;
		
		[SerializeField]
		public float _RelativeSpeed = 0.1f;
		
		/// <summary>
		/// For example, distance 10, speed 2 and 0.016 s give alpha 0.0032, a 0.032 step. Once the
		/// step would overshoot, alpha clamps to 1 and the value lands exactly.
		/// </summary>
		protected override Vector3 Interpolate( Vector3 from, Vector3 to, bool isDistance )
		{
			var deltaPosition = to - from;
			var distance = deltaPosition.magnitude;
			
			float alpha;
			if( Mathf.Approximately( distance, 0 ) )
			{
				alpha = 1;
			}
			else
			{
				var speed = isDistance ? _DistanceSpeed : _RelativeSpeed;
				var deltaDistanceToTarget = speed * DeltaTime;							
				alpha = Mathf.Clamp01( deltaDistanceToTarget / distance );
			}

			if( !Mathf.Approximately( alpha, 1 ) )
			{
				_Animating = true;
			}

			return Vector3.Lerp( @from, to, alpha );
		}
	}
}
