using UnityEngine;

namespace Our
{
	/// <summary>
	/// A localisation key set in the inspector; reads as the text of the key in the current language.
	/// </summary>
	[System.Serializable]
	public class LocalisedString
	{
		[LocalisedString]
		[SerializeField] private string _Key = string.Empty;

		public LocalisedString() : this(string.Empty)
		{
		}

		public LocalisedString(string key)
		{
			_Key = key ?? string.Empty;
		}

		public bool IsEmpty { get { return string.IsNullOrEmpty(_Key); } }

		public string TranslatedString { get { return Localisation.Get().GetString(_Key); } }

		public string TranslatedRawString { get { return Localisation.Get().GetRawString(_Key); } }

		public string Format(params object[] args)
		{
			return Localisation.Get().GetString(_Key, args);
		}

		public static implicit operator string(LocalisedString localisedString)
		{
			return localisedString == (object)null ? null : localisedString.TranslatedString;
		}

		public override string ToString()
		{
			return TranslatedString;
		}
	}
}
