/*
 * Fills the required Text with the localised string for the serialized key when the object starts.
 * It does so again each time Localisation reports a newly loaded language, and removes that
 * handler when the object is destroyed.
 */
namespace Our
{
	using UnityEngine;
	using UnityEngine.UI;

	[RequireComponent( typeof( Text ) )]
	public class LocalisedText : MonoBehaviour
	{
		#region Public Local Methods

		protected void Awake()
		{
			_Text = GetComponent<Text>();
		}


		protected void Start()
		{
			UpdateLocalisation();

			Localisation.Get().OnLanguageLoaded += UpdateLocalisation;
		}


		protected void OnDestroy()
		{
			Localisation.Get().OnLanguageLoaded -= UpdateLocalisation;
		}

		#endregion


		#region Private Local Methods

		private void UpdateLocalisation()
		{
			// While no language is loaded (Unknown), the text is left as it is.
			if ( Localisation.Get().CurrentLanguage != SystemLanguage.Unknown )
				_Text.text = Localisation.Get().GetString( _LocalisedValueKey );
		}

		#endregion


		#region Properties

		public string LocalisedValueKey { get { return _LocalisedValueKey; } }

		#endregion


		#region Private Local Variables

		private const string TAG = "LocalisedText: ";

		private Text _Text;

		[LocalisedString]
		[SerializeField] private string _LocalisedValueKey = string.Empty;

		#endregion
	}
}
