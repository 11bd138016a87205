namespace Our.UI
{
	/// <summary> 
	/// Base class for transitions used by the fade screen.
	/// </summary>
	public abstract class FadeScreenTransitionBase : UnityEngine.MonoBehaviour
	{
		const string TAG = "FadeScreenTransitionBase: ";		// Tag for logging in console.

		//----------------------------------------------
		//		Interface
		//----------------------------------------------
		public abstract bool IsAnimating();
		/// <summary>
		/// FadeScreen passes this value to WhileFadingOut/WhileFadingIn every frame while fading.
		/// </summary>
		public abstract float GetFadingProgress();
		public abstract void SetFadedIn();
		public abstract void SetFadedOut();
		public abstract void FadeIn();
		public abstract void FadeOut();
	}
}
