/*
 * Converts between pixel rects and 0..1 texture coordinates, and builds new textures coloured from
 * the alpha of a source texture.
 */
using UnityEngine;


namespace Our
{
	public static class TextureExtensions
	{
		private const string TAG = "TextureExtensions: ";


		//******************************************
		/// <summary>A rect in pixels to texture coordinates (0..1).</summary>
		public static Rect CalcTexCoords(this Texture texture, Rect textureRect)
		{
			// Divides by the texture's pixel size; for example, a rect of (64, 32, 128, 64) on a
			// 256×128 texture gives (0.25, 0.25, 0.5, 0.5). CalcRectFromTexCoords below is the
			// inverse.
			return new Rect(textureRect.x / texture.width, textureRect.y / texture.height, textureRect.width / texture.width, textureRect.height / texture.height);
		}
		//------------------------------------------
		/// <summary>Texture coordinates (0..1) to a rect in pixels.</summary>
		public static Rect CalcRectFromTexCoords(this Texture2D texture, Rect texCoords)
		{
			return new Rect(texCoords.x * texture.width, texCoords.y * texture.height, texCoords.width * texture.width, texCoords.height * texture.height);
		}
		//------------------------------------------
		public static bool IsReadable(this Texture2D texture)
		{
			return texture.isReadable;
		}
		//------------------------------------------
		public static Texture2D MakeColorFromAlpha(this Texture2D texture, Color color)
		{
			return MakeColorFromAlpha(texture, color, color, true);
		}
		//------------------------------------------
		/// <summary>A new texture coloured by the alpha of this one (see Color[].MakeColorFromAlpha).</summary>
		public static Texture2D MakeColorFromAlpha(this Texture2D texture, Color colAlphaMin, Color colAlphaMax, bool storeOrigAlpha)
		{
			// The copy has the source's size and is a new object owned by the caller. The source
			// must be readable, since GetPixels needs CPU-side pixels.
			Texture2D retTexture = new Texture2D(texture.width, texture.height);
			// The per-pixel colouring is done by the Color[] extension; Apply then uploads the
			// changed pixels to the GPU.
			retTexture.SetPixels(texture.GetPixels().MakeColorFromAlpha(colAlphaMin, colAlphaMax, storeOrigAlpha));
			retTexture.Apply();
			return retTexture;
		}
	}
}
