using UnityEngine;


namespace Our
{
	public static class TextAnchorExtensions
	{
		private const string TAG = "TextAnchorExtensions: ";


		//******************************************
		/// <summary>Where the anchor lies in a rect as parts of its size (GUI space, y down); negated toward the origin.</summary>
		public static Vector2 GetRelativeAnchor(this TextAnchor anchor, bool toOrigin)
		{
			int index = (int)anchor;
			Vector2 factors = new Vector2((index % 3) * 0.5f, (index / 3) * 0.5f);
			return toOrigin ? -factors : factors;
		}
	}
}
