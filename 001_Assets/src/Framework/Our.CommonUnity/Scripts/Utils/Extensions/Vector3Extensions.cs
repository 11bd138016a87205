using UnityEngine;


namespace Our
{
	public static class Vector3Extensions
	{
		private const string TAG = "Vector3Extensions: ";


		//******************************************
		/// <summary>Component-wise product.</summary>
		public static Vector3 SimpleMultiplication(this Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(lhs.x * rhs.x, lhs.y * rhs.y, lhs.z * rhs.z);
		}
		//------------------------------------------
		/// <summary>Component-wise quotient.</summary>
		public static Vector3 SimpleDivide(this Vector3 lhs, Vector3 rhs)
		{
			return new Vector3(lhs.x / rhs.x, lhs.y / rhs.y, lhs.z / rhs.z);
		}
		//------------------------------------------
		public static Vector3 SetVectorLength(this Vector3 vector, float size)
		{
			return vector.normalized * size;
		}
		//------------------------------------------
		/// <summary>True when the directions differ by no more than the tolerance (sine of the angle between them).</summary>
		public static bool IsParallel(this Vector3 lhs, Vector3 rhs, float tolerance)
		{
			return Vector3.Cross(lhs.normalized, rhs.normalized).magnitude <= tolerance;
		}
		//------------------------------------------
		public static bool Approximately(this Vector3 lhs, Vector3 rhs)
		{
			return Mathf.Approximately(lhs.x, rhs.x) && Mathf.Approximately(lhs.y, rhs.y) && Mathf.Approximately(lhs.z, rhs.z);
		}
		//------------------------------------------
		/// <summary>One step of a spring pulling from towards to: the stronger the spring, the more of the way it covers in deltaTime.</summary>
		public static Vector3 SprintLerpTo(Vector3 from, Vector3 to, float strength, float deltaTime)
		{
			return Vector3.Lerp(from, to, 1.0f - (float)System.Math.Exp(-strength * deltaTime));
		}
	}
}
