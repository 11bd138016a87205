/*
 * Damped spring on a scale offset: AddImpulse kicks its speed, and Update integrates it each
 * frame. The base scale captured in Awake is multiplied by 1 plus the offset.
 */
using UnityEngine;

namespace Our
{
	// Makes the object's scale wobble like a damped spring each time it is hit.
	public class WobbleScaleAnimation : MonoBehaviour
	{
		[SerializeField]
		protected float _ImpulseStrength = 0.15f;

		[SerializeField]
		protected float _Stiffness = 200.0f;

		[SerializeField]
		protected float _Damping = 10.0f;

		private Vector3 _BaseScale;
		private float _Offset;
		private float _Speed;

		private void Awake()
		{
			_BaseScale = transform.localScale;
		}

		public void AddImpulse()
		{
			// With the defaults the kick is 0.15 * 200 * 0.1 = 3 units of speed.
			_Speed += _ImpulseStrength * _Stiffness * 0.1f;
		}

		private void Update()
		{
			float acceleration = -_Stiffness * _Offset - _Damping * _Speed;
			_Speed += acceleration * Time.deltaTime;
			_Offset += _Speed * Time.deltaTime;

			if (Mathf.Abs(_Offset) < 0.0001f && Mathf.Abs(_Speed) < 0.001f)
			{
				_Offset = 0.0f;
				_Speed = 0.0f;
			}
			transform.localScale = _BaseScale * (1.0f + _Offset);
		}
	}
}
