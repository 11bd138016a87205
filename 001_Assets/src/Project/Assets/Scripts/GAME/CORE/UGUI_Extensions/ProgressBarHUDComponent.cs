/*
 * Fills an image by relative progress; the image is looked up by component ID on the first
 * SetRelativeProgress and then cached.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Our.UI
{
	/// <summary>
	/// HUD progress bar: fills its image by relative progress [0-1].
	/// </summary>
	[RequireComponent(typeof(NewRequiredComponentsWithID))]
	public class ProgressBarHUDComponent : MonoBehaviour
	{
		private const String TAG = "ProgressBarHUDComponent: ";

		[SerializeField]
		[RequiredComponentID(typeof(Image))]
		protected String _ProgressImageID = "progress_image";

		private Image _ProgressImage;

		public void SetRelativeProgress(float relativeProgress)
		{
			if (_ProgressImage == null)
			{
				_ProgressImage = NewRequiredComponentsWithID.GetRegisteredComponent<Image>(this, _ProgressImageID);
			}
			// Out-of-range input is clamped, e.g. 1.4 fills fully and -0.2 empties.
			_ProgressImage.fillAmount = Mathf.Clamp01(relativeProgress);
		}
	}
}
