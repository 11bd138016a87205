using System;
using UnityEngine;

namespace Our
{
	// How something is thrown on a ballistic arc: at a set launch angle, under its own or the physics gravity.
	[Serializable]
	public class ThrowConfiguration
	{
		public enum Mode
		{
			SetAngle
		}

		[SerializeField]
		public Mode _Mode = Mode.SetAngle;

		[SerializeField]
		[Tooltip("Launch angle above the horizon in degrees")]
		public float _Angle = 45.0f;

		[SerializeField]
		public bool _UsePhysicsGravity = true;

		[SerializeField]
		public float _Gravity = 9.81f;

		[SerializeField]
		public bool _PreferLowerAngle = true;

		public Vector3 CalcGravityVector()
		{
			return _UsePhysicsGravity ? Physics.gravity : Vector3.down * _Gravity;
		}

		// The launch velocity that takes a body from 'from' to 'to' at the set angle, and the time it flies.
		public Vector3 CalculateThrowVelocity(out float time, Vector3 from, Vector3 to)
		{
			float gravity = CalcGravityVector().magnitude;
			Vector3 horizontal = new Vector3(to.x - from.x, 0.0f, to.z - from.z);
			float distance = horizontal.magnitude;
			float height = to.y - from.y;

			if (distance < 0.001f || gravity <= 0.0f)
			{
				// straight up or down: drop (or lob) onto the point
				time = Mathf.Sqrt(2.0f * Mathf.Abs(height) / Mathf.Max(gravity, 0.001f));
				return Vector3.up * (time > 0.0f ? (height + 0.5f * gravity * time * time) / time : 0.0f);
			}

			float angle = _Angle * Mathf.Deg2Rad;
			float minAngle = Mathf.Atan2(height, distance);
			if (distance * Mathf.Tan(angle) - height < 0.01f)
			{
				// the set angle cannot reach the target: aim halfway between the line of sight and straight up
				angle = minAngle + 0.5f * (Mathf.PI * 0.5f - minAngle);
			}

			float cos = Mathf.Cos(angle);
			float speed = Mathf.Sqrt(gravity * distance * distance / (2.0f * cos * cos * (distance * Mathf.Tan(angle) - height)));
			time = distance / (speed * cos);

			return horizontal.normalized * (speed * cos) + Vector3.up * (speed * Mathf.Sin(angle));
		}
	}
}
