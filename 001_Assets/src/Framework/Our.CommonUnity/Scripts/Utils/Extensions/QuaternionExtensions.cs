using UnityEngine;


namespace Our
{
	public static class QuaternionExtensions
	{
		private const string TAG = "QuaternionExtensions: ";


		//******************************************
		/// <summary>The rotation with each euler angle snapped to the nearest multiple of 90 degrees.</summary>
		public static Quaternion RoundToAxises(this Quaternion rotation)
		{
			Vector3 euler = rotation.eulerAngles;
			return Quaternion.Euler(Mathf.Round(euler.x / 90.0f) * 90.0f, Mathf.Round(euler.y / 90.0f) * 90.0f, Mathf.Round(euler.z / 90.0f) * 90.0f);
		}
	}
}
