using UnityEngine;

namespace Our
{
	// Moves a thrown object along the arc its configuration gives, frame by frame, until it lands on the target.
	public class ThrowSimulation
	{
		private Transform _Transform;
		private Vector3 _Target;
		private Vector3 _Gravity;

		public Vector3 Velocity { get; private set; }
		public float RemainingTime { get; private set; }

		public ThrowSimulation(ThrowConfiguration configuration, Transform transform, Vector3 target, bool expectDifferentHeights)
		{
			_Transform = transform;
			_Target = target;
			_Gravity = configuration.CalcGravityVector();

			// without a height difference expected the arc ends at the thrower's own height
			Vector3 landing = expectDifferentHeights ? target : new Vector3(target.x, transform.position.y, target.z);
			float time;
			Velocity = configuration.CalculateThrowVelocity(out time, transform.position, landing);
			RemainingTime = time;
		}

		public void Update()
		{
			if (RemainingTime <= 0.0f)
			{
				return;
			}

			float deltaTime = Mathf.Min(Time.deltaTime, RemainingTime);
			_Transform.position += Velocity * deltaTime + _Gravity * (0.5f * deltaTime * deltaTime);
			Velocity += _Gravity * deltaTime;
			RemainingTime -= deltaTime;

			if (RemainingTime <= 0.0f)
			{
				_Transform.position = _Target;
			}
		}
	}
}
