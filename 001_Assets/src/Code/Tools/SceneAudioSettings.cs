using UnityEngine;
using System.Collections.Generic;

namespace Our
{
	/// <summary>
	/// The sound banks and the music of a scene: the <see cref="SoundManager"/> finds sound IDs in these banks.
	/// </summary>
	public class SceneAudioSettings : MonoBehaviour
	{
		protected const string TAG = "SceneAudioSettings: ";

		private static SceneAudioSettings _Instance;

		[SerializeField]
		private List<Soundbank> _Soundbanks = new List<Soundbank>();

		[Tooltip("Sound ID of the music looped in this scene")]
		[SerializeField]
		private string _MusicID = string.Empty;

		public List<Soundbank> Soundbanks
		{
			get { return _Soundbanks; }
		}

		public static SceneAudioSettings Get()
		{
			return _Instance;
		}

		protected void Awake()
		{
			_Instance = this;
		}

		protected void Start()
		{
			PlayMusic();
		}

		protected void OnDestroy()
		{
			if (_Instance == this)
			{
				_Instance = null;
			}
		}

		public bool TryGetClip(string id, out AudioClip clip)
		{
			clip = null;
			foreach (Soundbank soundbank in _Soundbanks)
			{
				if (soundbank.TryGetValue(id, out clip))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Starts the scene's music unless it already plays or the player turned music off.
		/// </summary>
		public void PlayMusic()
		{
			SoundManager soundManager = SoundManager.Get();
			if (soundManager == null || !soundManager.GetMusicEnabled() || string.IsNullOrEmpty(_MusicID))
			{
				return;
			}

			Sound music = soundManager.Music;
			if (music != null && music.ID == _MusicID && music.IsPlaying)
			{
				return;
			}
			if (music != null)
			{
				Destroy(music.gameObject);
			}

			music = soundManager.CreateSoundPrivate(_MusicID, soundManager.PersistentAudio);
			soundManager.Music = music;
			if (music != null)
			{
				music.GetComponent<AudioSource>().loop = true;
				music.Play();
			}
		}
	}
}
