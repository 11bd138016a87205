using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Our
{
	/// <summary>
	/// Holds the strings of the current language, read from a Resources text file per language
	/// (Localisation/&lt;SystemLanguage&gt;, a JSON object of key: text). Keys missing in the current language
	/// fall back to English, then to the key itself.
	/// </summary>
	public class Localisation
	{
		private const string TAG = "Localisation: ";

		private const string _ResourcesFolder = "Localisation/";
		private const string _SavedLanguageID = "Language";
		private const SystemLanguage _DefaultLanguage = SystemLanguage.English;

		/// <summary>
		/// Languages the game ships, in the order LoadNextLanguage goes through them.
		/// </summary>
		private static readonly SystemLanguage[] _Languages = { SystemLanguage.English, SystemLanguage.German };

		private static Localisation _Instance;

		private Dictionary<string, string> _Strings = new Dictionary<string, string>();
		private Dictionary<string, string> _DefaultStrings = new Dictionary<string, string>();

		public event System.Action OnLanguageLoaded;

		public SystemLanguage CurrentLanguage { get; private set; }

		private Localisation()
		{
			CurrentLanguage = SystemLanguage.Unknown;
			_DefaultStrings = ReadLanguage(_DefaultLanguage) ?? _DefaultStrings;
		}

		public static Localisation Get()
		{
			if (_Instance == null)
			{
				_Instance = new Localisation();

				SystemLanguage language = Application.systemLanguage;
				string saved = PlayerPrefs.GetString(_SavedLanguageID, string.Empty);
				if (!string.IsNullOrEmpty(saved))
				{
					language = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), saved);
				}
				_Instance.LoadLanguage(System.Array.IndexOf(_Languages, language) >= 0 ? language : _DefaultLanguage);
			}

			return _Instance;
		}

		public void LoadLanguage(SystemLanguage language)
		{
			Dictionary<string, string> strings = ReadLanguage(language);
			if (strings == null)
			{
				Debug.LogError(TAG + "Language " + language + " is not available!");
				return;
			}

			_Strings = strings;
			CurrentLanguage = language;
			PlayerPrefs.SetString(_SavedLanguageID, language.ToString());

			if (OnLanguageLoaded != null)
			{
				OnLanguageLoaded();
			}
		}

		public void LoadNextLanguage()
		{
			int index = System.Array.IndexOf(_Languages, CurrentLanguage);
			LoadLanguage(_Languages[(index + 1) % _Languages.Length]);
		}

		/// <summary>
		/// The text of the key as written in the language file, with its {0} placeholders.
		/// </summary>
		public string GetRawString(string key)
		{
			string value;
			if (string.IsNullOrEmpty(key))
			{
				return string.Empty;
			}
			if (_Strings.TryGetValue(key, out value) || _DefaultStrings.TryGetValue(key, out value))
			{
				return value;
			}

			Debug.LogWarning(TAG + "Missing key \"" + key + "\" in " + CurrentLanguage);
			return key;
		}

		/// <summary>
		/// The text of the key with its placeholders filled in from args.
		/// </summary>
		public string GetString(string key, params object[] args)
		{
			string raw = GetRawString(key);
			return args == null || args.Length == 0 ? raw : string.Format(raw, args);
		}

		private static Dictionary<string, string> ReadLanguage(SystemLanguage language)
		{
			TextAsset asset = Resources.Load<TextAsset>(_ResourcesFolder + language);
			if (asset == null)
			{
				return null;
			}

			Dictionary<string, string> strings = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
			Resources.UnloadAsset(asset);
			return strings;
		}
	}
}
