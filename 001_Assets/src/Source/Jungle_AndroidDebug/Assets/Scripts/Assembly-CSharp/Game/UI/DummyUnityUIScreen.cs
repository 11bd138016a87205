namespace Our.UI
{
	/// <summary> 
	/// UI screen used in Unity UI prefabs to generate referencable UI. Content FX is 'always on'.
	/// </summary>
	public class DummyUnityUIScreen : BaseUnityUIScreen
	{
		/// <summary>
		/// All behaviour comes from BaseUnityUIScreen; this type adds nothing.
		/// </summary>
		const string TAG = "DummyUnityUIScreen: ";				// Tag for logging in console.		
	}
}
