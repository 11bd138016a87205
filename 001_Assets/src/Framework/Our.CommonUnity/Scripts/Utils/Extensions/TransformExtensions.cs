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
		/// <summary>Puts the transform back at its parent's origin: zero local position, no rotation, unit scale.</summary>
		public static void Reset(this Transform transform)
		{
			transform.localPosition = Vector3.zero;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
		}
		//------------------------------------------
		/// <summary>Takes the other transform's place: its layout when both are rect transforms, its position, rotation and scale otherwise.</summary>
		public static void CopyTransformFrom(this Transform transform, Transform other)
		{
			RectTransform rect = transform as RectTransform;
			RectTransform otherRect = other as RectTransform;
			if (rect != null && otherRect != null)
			{
				rect.anchorMin = otherRect.anchorMin;
				rect.anchorMax = otherRect.anchorMax;
				rect.pivot = otherRect.pivot;
				rect.sizeDelta = otherRect.sizeDelta;
			}
			transform.position = other.position;
			transform.rotation = other.rotation;
			transform.localScale = other.localScale;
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
