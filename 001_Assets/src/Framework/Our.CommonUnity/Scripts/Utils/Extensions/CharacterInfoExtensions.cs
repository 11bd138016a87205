/*
 * Copies one glyph's pixels out of a font atlas texture into a new Texture2D, using the
 * CharacterInfo's uv rect and flipped flag from the old Unity 4 API. A negative rect size is first
 * turned into a positive rect. The pixels are then rotated and mirrored with the ColorExtensions
 * helpers to undo how the glyph sits in the atlas.
 */
using System;
using UnityEngine;


namespace Our
{
	public static class CharacterInfoExtensions
	{
		private const string TAG = "CharacterInfoExtensions: ";


		//******************************************
		[Obsolete("This method uses obsolete properties from Unity 4. If this method should be used in future, it should be updated.")]
		public static Texture2D ExtractGlyph(this CharacterInfo characterInfo, Texture2D fontTexture)
		{
			Texture2D glyphTex = null;

			// Get pixel data
			Rect rect = fontTexture.CalcRectFromTexCoords(characterInfo.uv);
			int x = (int)rect.x, y = (int)rect.y, width = (int)rect.width, height = (int)rect.height;
			// A zero-sized rect logs an error and returns null, and no texture is created.
			if (width == 0 || height == 0)
            {
				Debug.LogError(TAG + "Cannot split empty character (" + characterInfo.index + ")!");
			}

			else
            {
				int _x = x, _y = y, _width = width, _height = height;
				bool widthNegative = _width < 0;
				bool heightNegative = _height < 0;

				// A negative width means the rect reaches left of x. For example, x=10 and
				// width=-4 read columns 6 to 9, and the later flip restores the order.
				if (widthNegative)
				{
					_width = -_width;
					_x -= _width;
				}
				if (heightNegative)
				{
					_height = -_height;
					_y -= _height;
				}

				// Get texture data and do operations needed
				Color[] cols = fontTexture.GetPixels(_x, _y, _width, _height);

				// A flipped glyph is stored rotated. Rotating swaps the pixel dimensions, so width
				// and height are swapped before the flips use them.
				if (characterInfo.flipped)
				{
					cols = cols.Rotate(false, _width, _height);
					CUtils.Swap(ref _width, ref _height);

					if (widthNegative) cols.FlipY(_width, _height);
					if (!heightNegative) cols.FlipX(_width, _height);
				}
				else
				{
					if (widthNegative) cols.FlipX(_width, _height);
					if (heightNegative) cols.FlipY(_width, _height);
				}

				// Create texture and assign pixel data
				glyphTex = new Texture2D(_width, _height);
				glyphTex.SetPixels(cols);
			}
			return glyphTex;
		}
	}
}
