using UnityEngine;


namespace Our
{
	public static class ColorExtensions
	{
		private const string TAG = "ColorExtensions: ";


		//******************************************
		public static Color[] MakeColorFromAlpha(this Color[] colors, Color color)
        {
			return MakeColorFromAlpha(colors, color, color, true);
		}
		//------------------------------------------
		public static Color[] MakeColorFromAlpha(this Color[] colors, Color colAlphaMin, Color colAlphaMax, bool storeOrigAlpha)
		{
			Color[] retCols = new Color[colors.Length];

			for (int ii = 0; ii < colors.Length; ++ii)
			{
				retCols[ii] = Color.Lerp(colAlphaMin, colAlphaMax, colors[ii].a);
				if (storeOrigAlpha) retCols[ii].a = colors[ii].a;
			}

			return retCols;
		}
	}
}
