/*
 * Keeps one tutorial background visible at a time. A static list tracks live instances, and each
 * newcomer hides its Image when one already exists. When an instance is destroyed, the first
 * remaining entry's Image is shown again.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Our
{
	[RequireComponent(typeof(Image))]
	public class TutorialSingleBackgroundLimiter : MonoBehaviour
	{
		const string TAG = "TutorialSingleBackgroundLimiter: ";

		/// <summary>
		/// Static, so the list spans every scene and holds instances until their OnDestroy runs.
		/// </summary>
		private static List<TutorialSingleBackgroundLimiter> _Backgrounds = new List<TutorialSingleBackgroundLimiter>();

		private void Awake()
		{
			if (_Backgrounds.Count > 0)
			{
				var image = GetComponent<Image>();

				image.enabled = false;
			}

			_Backgrounds.AddWithoutDuplicate(this);
		}

		private void OnDestroy()
		{
			_Backgrounds.Remove(this);

			if (_Backgrounds.Count > 0)
			{
				var image = _Backgrounds[0].GetComponent<Image>();

				image.enabled = true;
			}
		}
	}
}
