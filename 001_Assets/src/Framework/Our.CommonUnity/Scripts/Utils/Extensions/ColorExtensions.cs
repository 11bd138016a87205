/*
 * Pixel-array helpers for Color[] laid out row by row with width entries per row: alpha-driven
 * tinting, 90-degree rotation, and in-place horizontal and vertical mirroring. The glyph
 * extraction combines Rotate, FlipX and FlipY.
 */
using UnityEngine;


namespace Our
{
	public static class ColorExtensions
	{
		private const string TAG = "ColorExtensions: ";


		//******************************************
		public static Color[] MakeColorFromAlpha(this Color[] colors, Color color)
        {
			// Both ends are the same color, so every pixel takes that color's RGB and keeps its
			// own alpha.
			return MakeColorFromAlpha(colors, color, color, true);
		}
		//------------------------------------------
		public static Color[] MakeColorFromAlpha(this Color[] colors, Color colAlphaMin, Color colAlphaMax, bool storeOrigAlpha)
		{
			Color[] retCols = new Color[colors.Length];

			for (int ii = 0; ii < colors.Length; ++ii)
			{
				// Source alpha 0 gives colAlphaMin and alpha 1 gives colAlphaMax. With
				// storeOrigAlpha, the lerped alpha is replaced by the source alpha.
				retCols[ii] = Color.Lerp(colAlphaMin, colAlphaMax, colors[ii].a);
				if (storeOrigAlpha) retCols[ii].a = colors[ii].a;
			}

			return retCols;
		}


		//******************************************
		/// <summary>Pixels (rows from the bottom, as GetPixels gives them) turned by 90 degrees; the result is height wide.</summary>
		public static Color[] Rotate(this Color[] colors, bool right, int width, int height)
		{
			Color[] retCols = new Color[colors.Length];

			for (int y = 0; y < height; ++y)
			{
				for (int x = 0; x < width; ++x)
				{
					// Output rows are height wide. For example, with width 3, height 2 and
					// right=false, source (x=0, y=0) goes to newX=1, newY=0, which is index 1.
					int newX = right ? y : height - 1 - y;
					int newY = right ? width - 1 - x : x;
					retCols[newY * height + newX] = colors[y * width + x];
				}
			}

			return retCols;
		}
		//------------------------------------------
		/// <summary>Mirrors the pixels left to right in place.</summary>
		public static void FlipX(this Color[] colors, int width, int height)
		{
			for (int y = 0; y < height; ++y)
				System.Array.Reverse(colors, y * width, width);
		}
		//------------------------------------------
		/// <summary>Mirrors the pixels top to bottom in place.</summary>
		public static void FlipY(this Color[] colors, int width, int height)
		{
			// Only the top half of the rows is swapped with the bottom half, so the middle row of
			// an odd height stays in place.
			for (int y = 0; y < height / 2; ++y)
			{
				for (int x = 0; x < width; ++x)
					CUtils.Swap(ref colors[y * width + x], ref colors[(height - 1 - y) * width + x]);
			}
		}
	}
}
