using UnityEngine;


namespace Our
{
	public static class TransformExtensions
	{
		private const string TAG = "TransformExtensions: ";


		//******************************************
		public static RectTransform GetRectTransform(this Transform transform)
		{
			return transform as RectTransform;
		}
		//------------------------------------------
		/// <summary>Finds the transform with the name among the transform and all its descendants, depth first.</summary>
		public static Transform Search(this Transform transform, string name)
		{
			if (transform.name == name)
				return transform;

			for (int ii = 0; ii < transform.childCount; ++ii)
			{
				Transform found = Search(transform.GetChild(ii), name);
				if (found != null)
					return found;
			}

			return null;
		}


		//------------------------------------------
		/// <summary>The positions of the path's children, in their order.</summary>
		public static Vector2[] GetWayPointsFromPath(this Transform path)
		{
			Vector2[] wayPoints = new Vector2[path.childCount];
			for (int ii = 0; ii < wayPoints.Length; ++ii)
				wayPoints[ii] = path.GetChild(ii).position;

			return wayPoints;
		}


		//******************************************
		/// <summary>Sets the hide flags of the game objects below the transform (and of its own if includeSelf); filter, when given, picks which.</summary>
		public static void SetHideFlagsRecursively(this Transform transform, HideFlags hideFlags, bool includeSelf, System.Predicate<Transform> filter)
		{
			ChangeHideFlagsRecursively(transform, flags => hideFlags, includeSelf, filter);
		}
		//------------------------------------------
		public static void AddHideFlagsRecursively(this Transform transform, HideFlags hideFlagsToAdd, bool includeSelf, System.Predicate<Transform> filter)
		{
			ChangeHideFlagsRecursively(transform, flags => flags | hideFlagsToAdd, includeSelf, filter);
		}
		//------------------------------------------
		public static void RemoveHideFlagsRecursively(this Transform transform, HideFlags hideFlagsToRemove, bool includeSelf, System.Predicate<Transform> filter)
		{
			ChangeHideFlagsRecursively(transform, flags => flags & ~hideFlagsToRemove, includeSelf, filter);
		}
		//------------------------------------------
		private static void ChangeHideFlagsRecursively(Transform transform, System.Func<HideFlags, HideFlags> change, bool includeSelf, System.Predicate<Transform> filter)
		{
			if (includeSelf && (filter == null || filter(transform)))
				transform.gameObject.hideFlags = change(transform.gameObject.hideFlags);

			for (int ii = 0; ii < transform.childCount; ++ii)
				ChangeHideFlagsRecursively(transform.GetChild(ii), change, true, filter);
		}
	}
}
