/*
 * Holds two string-keyed tables, one of sound prefabs and one of audio clips, read through
 * TryGetValue overloads picked by the out type. When _LoadOnAwake is set, enabling the asset in
 * play mode loads the audio data of every clip in both tables.
 */
using UnityEngine;

namespace Our
{
	/// <summary>
	/// ScriptableObject containing information about sounds to be played on level.
	/// </summary>
	public class Soundbank : ScriptableObject 
	{
		// Constants -----------------------------------------------------------
		protected		const		string	TAG					= "SoundBank";
		
		/// <summary>
		/// Concrete serializable subclasses let Unity store the generic tables as fields.
		/// </summary>
		[System.Serializable] public class DictionaryOfGameObjects : DictionaryList<string, GameObject> { };
		[System.Serializable] public class DictionaryOfAudioClips  : DictionaryList<string, AudioClip>	{ };

		// Properties ----------------------------------------------------------
		[SerializeField]	private		DictionaryOfGameObjects	_Sounds		= new DictionaryOfGameObjects();
		[SerializeField]	private		DictionaryOfAudioClips	_Clips		= new DictionaryOfAudioClips();

		/// <summary>
		/// Read only in OnEnable, so changing it later has no effect until the asset is enabled
		/// again.
		/// </summary>
		[SerializeField]	private		bool					_LoadOnAwake	= true;

		// Properties ----------------------------------------------------------
		public DictionaryOfGameObjects Sounds 
		{ 
			get { return _Sounds; } 
			set { _Sounds = value; }
		}

		public DictionaryOfAudioClips Clips 
		{ 
			get { return _Clips; } 
			set { _Clips = value; }
		}

		public bool TryGetValue(string key, out GameObject value)
		{
			value = null;
			// A null or empty key returns false with value null before the table is searched.
			if (string.IsNullOrEmpty(key)) { return false; }
			return Sounds.TryGetValue(key, out value); 
		}

		public bool TryGetValue(string key, out AudioClip value)
		{
			value = null;
			if (string.IsNullOrEmpty(key)) { return false; }
			return Clips.TryGetValue(key, out value); 
		}

		private void OnEnable()
		{
			// Outside play mode, such as when the asset is opened in the editor, nothing is
			// loaded.
			if (!Application.isPlaying) { return; }

			if (_LoadOnAwake)
			{
				// Preload audio data
				for (int i = 0; i < _Sounds.Values.Count; ++i)
				{
					// Each sound prefab needs an AudioSource with a clip assigned, or this step
					// throws.
					_Sounds.Values[i].GetComponent<AudioSource>().clip.LoadAudioData();
				}
				for (int i = 0; i < _Clips.Values.Count; ++i)
				{
					_Clips.Values[i].LoadAudioData();
				}
			}
		}

	}// class
}
