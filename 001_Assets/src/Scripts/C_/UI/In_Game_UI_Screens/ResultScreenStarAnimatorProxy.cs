using UnityEngine;

namespace Our.UI
{
	/// <summary>
	/// Class that acts as a callback from animator to <see cref="ResultScreen"/> component.
	/// Class should reside in the same GameObject as the <see cref="Animator"/> component.
	/// </summary>
	public class ResultScreenStarAnimatorProxy : MonoBehaviour
	{
		#region Constants

		private const string TAG = "ResultScreenStarAnimatorProxy: ";

		#endregion

		#region Fields

		/// <summary>
		/// Cached <see cref="ResultScreen"/> component.
		/// </summary>
		private ResultScreen _ResultScreen;

		#endregion

		#region Methods

		// Called from Unity.
		protected void Start()
		{
			// Looked up once in Start. The animation event must not fire before Start has run.
			_ResultScreen = GetComponentInParent<ResultScreen>();
		}

		/// <summary>
		/// Callback from animator to let <see cref="ResultScreen"/> know, that star is displayed.
		/// </summary>
		/// <remarks>
		/// This method should be called from the animator <see cref="AnimationEvent"/>.
		/// </remarks>
		public void Animator_StarDisplayed()
		{
			// Only forwards the event. The ResultScreen must be an ancestor of this GameObject.
			_ResultScreen.Animator_StarDisplayed();
		}

		#endregion
	}
}
