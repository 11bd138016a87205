/*
 * Implements the fade transition by moving a CanvasGroup alpha toward 0 (clear) or 1 (covered) at
 * a constant speed in unscaled time, so the fade still runs when the time scale is zero. The Set
 * calls jump and stop, the Fade calls set a signed speed and a target, and Update clamps the alpha
 * to 0..1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Our.UI
{
	/// <summary> 
	/// Fade screen transition animating the canvas group alpha.
	/// </summary>
	[RequireComponent(typeof(CanvasGroup))]
	public class FadeScreenColorTransition : FadeScreenTransitionBase
	{
		const string TAG = "FadeScreenColorTransition: ";		// Tag for logging in console.

		//----------------------------------------------
		//		Customization
		//----------------------------------------------

		[Tooltip("Image used for fading (system requires some graphic).")]
		[SerializeField]
		Image						_FadeImage;
		[Tooltip("How long fading animation takes. [seconds]")]
		[SerializeField]
		float						_FadingTime						= 1.0f;

		//----------------------------------------------
		//		Internals
		//----------------------------------------------
		float						_Alpha;
		float						_TargetAlpha;
		float						_Speed				    = 0.0f;
		CanvasGroup					_CanvasGroup				= null;

		//----------------------------------------------
		//		Interface
		//----------------------------------------------
		public override bool IsAnimating()													{return !Mathf.Approximately(_Alpha,_TargetAlpha);}
		public override float GetFadingProgress()												{return _Alpha;}
		public override void SetFadedIn()														{_Alpha = 0.0f; _TargetAlpha = 0.0f; _Speed = 0.0f;}
		public override void SetFadedOut()														{_Alpha = 1.0f; _TargetAlpha = 1.0f; _Speed = 0.0f;}
		/// <summary>
		/// With _FadingTime at 1 the speed is -1 per second, so the alpha goes from 1 to 0 in one
		/// second. The clamp stops it exactly at the target, at which point IsAnimating turns
		/// false.
		/// </summary>
		public override void FadeIn()															{_Speed = -(1.0f/_FadingTime); _TargetAlpha = 0.0f;}
		public override void FadeOut()															{_Speed = (1.0f/_FadingTime); _TargetAlpha = 1.0f;}

		//----------------------------------------------
		//		Initialization and de-initialization
		//----------------------------------------------

		// Sets default state
		protected void Awake()
		{
			_CanvasGroup = gameObject.GetOrAddComponent<CanvasGroup>();

			// Initialize data
			_FadeImage.enabled = enabled;
		}

		// Updates alpha
		protected void Update()
		{
			_Alpha = Mathf.Clamp01(_Alpha+(_Speed*Time.unscaledDeltaTime));
			_CanvasGroup.alpha = _Alpha;
		}
	}
}
