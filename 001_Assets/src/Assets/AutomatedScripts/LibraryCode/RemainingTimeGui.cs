/*
 * Shows the time left on an IRemainingTime timer as text and as two fill images that move in
 * opposite directions. SetData stores the timer and its total, enables the component only when the
 * timer is non-null, and refreshes at once. Update then recomputes the display every frame while
 * the component is enabled. Awake resolves the text and images by ID, and an empty ID leaves that
 * element null so it is skipped.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our
{
	public class RemainingTimeGui : MonoBehaviour 
	{
		private const string TAG = "RemainingTimeGui: ";

		// Instances of visible components:
		private Text _RemainingTimeText;
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Text), true)]
		protected string _RemainingTimeTextComponentID = "remaining_time_text";

		/// <summary>
		/// Fills with the elapsed fraction, 1 minus remaining / total.
		/// </summary>
		private Image _ProgressIndicatorImage;
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Image), true)]
		protected string _ProgressIndicatorImageComponentID = "progress_indicator_image";
		/// <summary>
		/// Fills with the remaining fraction, the opposite of the image above.
		/// </summary>
		private Image _ProgressIndicatorInvertedImage;
		[SerializeField]
		[RequiredComponentIDAttribute(typeof(Image), true)]
		protected string _ProgressIndicatorInvertedImageComponentID = "progress_indicator_inverted_image";

		// Find components by ID:
		private NewRequiredComponentsWithID _NewComponentsWithID;
		protected NewRequiredComponentsWithID NewComponentsWithID
		{
			get
			{
				if (_NewComponentsWithID == null)
				{
					_NewComponentsWithID = gameObject.GetOrAddComponent<NewRequiredComponentsWithID>();
				}

				return _NewComponentsWithID;
			}
		}
		
		// Time formatter instance that converts time in seconds into something that user understands:
		[SerializeField]
		public TimeFormatter _TimeFormatter;

		// Timer to track:
		private IRemainingTime _Timer;

		// Total time, used to calculate the progress:
		private float _TotalTime;

		//-----------------------------------------------------------------------------
		private void UpdateComponentsWithID()
		{
			if (!_RemainingTimeTextComponentID.IsEmptyOrNull())
			{
				_RemainingTimeText = NewComponentsWithID.GetRegisteredComponent<Text>(_RemainingTimeTextComponentID);
			}
			if (!_ProgressIndicatorImageComponentID.IsEmptyOrNull())
			{
				_ProgressIndicatorImage = NewComponentsWithID.GetRegisteredComponent<Image>(_ProgressIndicatorImageComponentID);
			}
			if (!_ProgressIndicatorInvertedImageComponentID.IsEmptyOrNull())
			{
				_ProgressIndicatorInvertedImage = NewComponentsWithID.GetRegisteredComponent<Image>(_ProgressIndicatorInvertedImageComponentID);
			}
		}

		//-----------------------------------------------------------------------------
		public void SetData(IRemainingTime timer, float totalTime)
		{
			_Timer = timer;
			_TotalTime = totalTime;
			// A null timer disables per-frame updates. The direct Update call that follows still
			// draws the no-timer state once.
			enabled = (_Timer != null);

			Update();
		}

		//-----------------------------------------------------------------------------
		protected void Awake()
		{
			UpdateComponentsWithID();
		}

		//-----------------------------------------------------------------------------
		protected void Update()
		{
			string text = string.Empty;
			float progress = 1.0f;
			if (_Timer != null)
			{
				// Remaining time may drop below zero. The text clamps it to 0 and the progress is
				// clamped further down.
				float remainingTimeSeconds = _Timer.GetRemainingTimeSecons();

				if (_TimeFormatter != null)
				{
					text = _TimeFormatter.Format(Mathf.RoundToInt(Mathf.Max(0f, remainingTimeSeconds)));
				}
				// Remaining 30 of a total 120 gives progress 0.25, so the main image fills to 0.75
				// and the inverted one to 0.25. A total of zero or less keeps progress at 1.
				if (_TotalTime > 0)
				{
					progress = remainingTimeSeconds / _TotalTime;
				}
			}
			else
			{
				// With no timer the text shows the whole total, the main image is empty and the
				// inverted image is full.
				if (_TimeFormatter != null)
				{
					text = _TimeFormatter.Format(Mathf.RoundToInt(_TotalTime));
				}
			}

			progress = Mathf.Clamp01(progress);

			if (_RemainingTimeText != null)
			{
				_RemainingTimeText.text = text;
			}

			if (_ProgressIndicatorImage != null)
			{
				_ProgressIndicatorImage.fillAmount = 1f - progress;
			}

			if (_ProgressIndicatorInvertedImage != null)
			{
				_ProgressIndicatorInvertedImage.fillAmount = progress;
			}
		}
	} // class RemainingTimeGui
} // namespace Our
