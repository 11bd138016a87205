/*
 * Sets transform.hasChanged whenever the RectTransform's size changes, so code that polls that
 * flag also notices resizes.
 */
namespace Our
{
	using UnityEngine;
	using UnityEngine.UI;

	public class MarkTransformChangedOnRectChange : MonoBehaviour
	{
		private const string TAG = "InvalidateTransformOnRectChange: ";

		protected void OnRectTransformDimensionsChange()
		{
			transform.hasChanged = true;
		}
	}
}
