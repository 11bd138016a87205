/*
 * Small helpers for Vector2: a centre constant, the average of points, a tolerant per-component
 * comparison and a rect containment test.
 */
using UnityEngine;


namespace Our
{
	public static class Vector2Extensions
	{
		private const string TAG = "Vector2Extensions: ";

		/// <summary>
		/// Centre of a unit rect; MirrorTransform uses it as both anchors.
		/// </summary>
		public static readonly Vector2 half = new Vector2(0.5f, 0.5f);


		//******************************************
		public static Vector2 Average(this Vector2[] points)
		{
			Vector2 sum = Vector2.zero;
			for (int ii = 0; ii < points.Length; ++ii)
				sum += points[ii];

			// An empty array gives Vector2.zero instead of dividing by a zero count.
			return points.Length > 0 ? sum / points.Length : sum;
		}
		//------------------------------------------
		public static bool Approximately(this Vector2 lhs, Vector2 rhs)
		{
			return Mathf.Approximately(lhs.x, rhs.x) && Mathf.Approximately(lhs.y, rhs.y);
		}
		//------------------------------------------
		public static bool IsIn(this Vector2 position, Rect area)
		{
			return area.Contains(position);
		}
	}
}
