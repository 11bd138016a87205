using UnityEngine;


namespace Our
{
	public static class RectTransformExtensions
	{
		private const string TAG = "RectTransformExtensions: ";


		//******************************************
		/// <summary>Bounds of the rect in its own local space; corners is a cache of 4.</summary>
		public static Bounds CalculateBounds(this RectTransform rectTransform, Vector3[] corners)
		{
			rectTransform.GetLocalCorners(corners);
			return BoundsOf(corners);
		}
		//------------------------------------------
		/// <summary>Bounds of the rect in the local space of parent (world space without parent); corners is a cache of 4.</summary>
		public static Bounds CalculateBoundsRelativeToParent(this RectTransform rectTransform, Transform parent, Vector3[] corners)
		{
			rectTransform.GetWorldCorners(corners);
			for (int ii = 0; parent != null && ii < corners.Length; ++ii)
				corners[ii] = parent.InverseTransformPoint(corners[ii]);

			return BoundsOf(corners);
		}
		//------------------------------------------
		/// <summary>The rect in the local space of its parent.</summary>
		public static Rect GetRectInParent(this RectTransform rectTransform)
		{
			Bounds bounds = rectTransform.CalculateBoundsRelativeToParent(rectTransform.parent, new Vector3[4]);
			return new Rect(bounds.min.x, bounds.min.y, bounds.size.x, bounds.size.y);
		}
		//------------------------------------------
		public static void SetAnchorsToFillParent(this RectTransform rectTransform)
		{
			rectTransform.anchorMin = Vector2.zero;
			rectTransform.anchorMax = Vector2.one;
			rectTransform.offsetMin = Vector2.zero;
			rectTransform.offsetMax = Vector2.zero;
		}
		//------------------------------------------
		/// <summary>Places and sizes the rect so that it covers the same area as the source, which may have another parent.</summary>
		public static void MirrorTransform(this RectTransform rectTransform, RectTransform source)
		{
			Rect parentRect = new Rect();
			RectTransform parent = rectTransform.parent as RectTransform;
			if (parent != null)
				parentRect = parent.rect;

			Bounds bounds = source.CalculateBoundsRelativeToParent(rectTransform.parent, new Vector3[4]);
			rectTransform.anchorMin = Vector2Extensions.half;
			rectTransform.anchorMax = Vector2Extensions.half;
			rectTransform.pivot = source.pivot;
			rectTransform.sizeDelta = bounds.size;
			rectTransform.anchoredPosition = new Vector2(Mathf.Lerp(bounds.min.x, bounds.max.x, source.pivot.x), Mathf.Lerp(bounds.min.y, bounds.max.y, source.pivot.y)) - parentRect.center;
		}


		//******************************************
		private static Bounds BoundsOf(Vector3[] points)
		{
			Bounds bounds = new Bounds(points[0], Vector3.zero);
			for (int ii = 1; ii < points.Length; ++ii)
				bounds.Encapsulate(points[ii]);

			return bounds;
		}
	}
}
