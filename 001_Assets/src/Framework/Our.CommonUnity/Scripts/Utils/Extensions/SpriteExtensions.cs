using UnityEngine;


namespace Our
{
	public static class SpriteExtensions
	{
		private const string TAG = "SpriteExtensions: ";


		//******************************************
		/// <summary>The sprite's area of its texture in texture coordinates (0..1).</summary>
		public static Rect CalcTexCoords(this Sprite sprite)
		{
			return sprite.texture.CalcTexCoords(sprite.textureRect);
		}
		//------------------------------------------
		public static float CalcPixelsToUnits(this Sprite sprite)
		{
			return sprite.rect.width / sprite.bounds.size.x;
		}
		//------------------------------------------
		/// <summary>The pivot relative to the sprite's size (0..1).</summary>
		public static Vector2 CalcRelativePivot(this Sprite sprite)
		{
			return new Vector2(sprite.pivot.x / sprite.rect.width, sprite.pivot.y / sprite.rect.height);
		}
	}
}
