using UnityEngine;


namespace Our
{
	public static class RectExtensions
	{
		private const string TAG = "RectExtensions: ";


		//******************************************
		public static bool IsEmpty(this Rect rect)
		{
			return rect.width == 0.0f || rect.height == 0.0f;
		}
		//------------------------------------------
		/// <summary>The same area with non-negative width and height.</summary>
		public static Rect MakeSizePozitive(this Rect rect)
		{
			if (rect.width < 0.0f)
			{
				rect.x += rect.width;
				rect.width = -rect.width;
			}
			if (rect.height < 0.0f)
			{
				rect.y += rect.height;
				rect.height = -rect.height;
			}
			return rect;
		}
		//------------------------------------------
		/// <summary>The rect centred in fixRect with refRect's aspect ratio: fitting inside, or covering it when scaleUp.</summary>
		public static Rect FixAspectRatio(this Rect fixRect, Rect refRect, bool scaleUp)
		{
			float aspect = refRect.width / refRect.height;
			float width = fixRect.width, height = fixRect.height;

			if ((width / height > aspect) != scaleUp)
				width = height * aspect;
			else
				height = width / aspect;

			return new Rect(fixRect.center.x - width * 0.5f, fixRect.center.y - height * 0.5f, width, height);
		}
		//------------------------------------------
		/// <summary>Moves the rect (GUI space, y down) so that its anchor point lies at its position (toOrigin) or back.</summary>
		public static Rect ApplyAnchor(this Rect position, TextAnchor anchor, bool toOrigin)
		{
			Vector2 factors = anchor.GetRelativeAnchor(toOrigin);
			position.x += position.width * factors.x;
			position.y += position.height * factors.y;
			return position;
		}
	}
}
