/*
 * Wraps a bad-word filter built from left-to-right and right-to-left provider lists behind the
 * IProfanityCheck interface. The filter is created when the component is enabled, and its
 * readiness is checked again every frame. Disabling clears both the filter and the ready flag.
 * Until the filter reports ready, every string is accepted.
 */
using UnityEngine;
using System.Collections.Generic;
using Crosstales.BadWord;

namespace Our
{
	public class CrosstalesProfanityCheck : MonoBehaviour, IProfanityCheck
    {
        #region Variables

        private const string TAG = "CrosstalesProfanityCheck: ";

        [Tooltip("List of all left-to-right providers")]
        [Header("Bad Word Provider")]
        public List<BadWordProvider> _BadWordProviderLTR;

        [Tooltip("List of all right-to-left providers")]
        public List<BadWordProvider> _BadWordProviderRTL;

        /// <summary>
        /// Instance of the BadWordFilter.
        /// </summary>
        private BadWordFilter _ProfanityFilter;
        private bool _Initalized;

		#endregion

        #region MonoBehaviour methods
        
        private void OnEnable () 
		{
			_ProfanityFilter = new BadWordFilter(_BadWordProviderLTR, _BadWordProviderRTL, "*", true, "*", "*");
		}

		private void Update () 
		{
            // The flag is recomputed every frame rather than latched, so it drops back to false
            // whenever the filter is missing or stops reporting Ready.
            _Initalized = false;
            if (_ProfanityFilter != null && _ProfanityFilter.Ready())
            {
                _Initalized = true;
            }
		}

		private void OnDisable () 
		{
            _Initalized = false;
            _ProfanityFilter = null;
		}

		#endregion

        #region IProfanityCheck methods

        public bool IsInitialized()
        {
            return _Initalized;
        }

		/// <summary>
		/// Any entry returned by GetAll rejects the text. While uninitialized, text is accepted, so
		/// callers cannot tell "clean" from "not checked yet" without IsInitialized.
		/// </summary>
		public bool IsStringValid(string text)
		{
			if (!IsInitialized())
			{
                return true;
            }

			List<string> list = new List<string>();
			list = _ProfanityFilter.GetAll(text);
            if (list.Count > 0)
            {
                // there are blocked words in the text
                return false;
            }

			return true;
		}

		#endregion
	}
}
