using UnityEngine;

namespace Our.UI
{
    /// <summary>
    //  Overrides the sound event to be played when a button is clicked.
    /// </summary>
    public class DefaultUISoundOverride : MonoBehaviour
    {
        private const string TAG = "DefaultUISoundOverride: ";

        [SerializeField] protected string _DefaultUISoundOverrideID;

		/// <summary>
		/// Returns the inspector value as set, without any check.
		/// </summary>
		public string GetSoundID()
        {
            return _DefaultUISoundOverrideID;
        }
    }   
}
