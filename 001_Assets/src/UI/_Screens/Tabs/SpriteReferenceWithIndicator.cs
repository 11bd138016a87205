/*
 * Inspector-editable pair of a sprite and a relative indicator position, which defaults to
 * Vector2Extensions.half.
 */
using UnityEngine;

namespace Our.UI
{
	[System.Serializable]
	public class SpriteReferenceWithIndicator
	{
		const string TAG = "SpriteReferenceWithIndicator: ";

		[SerializeField]
		public Sprite _Sprite;
		[SerializeField]
		public Vector2 _IndicatorRelativePosition = Vector2Extensions.half;
	}
}
