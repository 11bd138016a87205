using UnityEngine;
using UnityEngine.Audio;

using System.Collections.Generic;
using Quanolix.Utility;

namespace Our
{
	/// <summary>
	/// Handles playing stuff
	/// </summary>
	public class SoundManager : MonoBehaviour 
	{		
		// Constants -----------------------------------------------------------
		protected		const			string	TAG					= "SoundManager: ";

		/// <summary>
		/// Mixer volumes are in decibels: 0 is full level.
		/// </summary>
		protected 		const 			float 	_DefaultFadeTime	= 1.0f;
		protected       const			float 	_MaxVolume			= 0.0f;
		
		/// <summary>
		/// The minimum volume is less than zero due to the logarithmic volume slider.
		/// </summary>
		protected 		const 			float 	_MinVolume			= -80.0f;

		/// <summary>
		/// Lies below _MinVolume so the mute stays quieter than any slider setting.
		/// </summary>
		private			const			float	_MuteMasterVolume	= -100.0f;

		protected				static		SoundManager _Instance	= null;

		// Properties ----------------------------------------------------------
		protected		SoundPool					_SoundPool;
		protected		List<SoundBase>				_RegisteredSounds;

		[Tooltip("Master group on audio_mixer_master")]
		[SerializeField]
		protected		AudioMixer					_MasterMixer;
		private			GameObject					_PersistentAudio;
		private			GameObject					_SceneAudio;

		private			AudioListener				_Listener;
		private			Sound						_Music;
		
		[SerializeField]
		protected			bool					_Mute				= false;

		[Tooltip("This will limit how many instances can be created with the same ID")]
		[SerializeField]
		protected			int						_MaxSpcificSoundLimit = 5;

		// -----
		protected		bool						_MusicEnabled		= true;		// Player setting



		#region PROPERTIES METHODS

		public AudioListener Listener
		{
			get { return _Listener; } 
		}

		/// <summary>
		/// The currently playing music.
		/// </summary>
		public Sound Music 
		{ 
			get { return _Music; } 
			set { _Music = value; } 
		}

		#endregion


		#region PUBLIC METHODS

		/// <summary>
		/// Gets a singleton instance of the SoundManager class.
		/// </summary>
		public static SoundManager Get() 
		{
			return _Instance;
		}

		#endregion


		#region UNITY METHODS

		/// <summary>
		/// Called by Unity when this GameObject is instantiated.
		/// </summary>
		protected virtual void Awake() 
		{
			if (_Instance != null) 
			{
				DestroyImmediate(this);
				return;
			}
		    _Instance = this;

		    DontDestroyOnLoad(gameObject);

			_SoundPool			= new SoundPool(this);
			_RegisteredSounds	= new List<SoundBase>();

			if (Camera.main != null) 
			{
				_Listener = Camera.main.gameObject.GetOrAddComponent<AudioListener>();
			}

			if (_MasterMixer == null) 
			{
				Debug.LogError("SoundManager: Master mixer is missing!");
			}
		}
		
		protected virtual void Start()
		{
			// SetMasterVolume itself substitutes the mute level while _Mute is set.
			if (_Mute)
			{
				SetMasterVolume(_MuteMasterVolume);
			}
		}

		/// <summary>
		/// Called by Unity when this GameObject is enabled.
		/// </summary>
		protected virtual void OnEnable() 
		{
			// Must stay paired with the removal in OnDisable, or OnLevelLoad runs once per extra
			// subscription.
			App.Get().OnBeginLevelLoad += OnLevelLoad;
		}
		
		/// <summary>
		/// Called by Unity when this GameObject is disabled.
		/// </summary>
		protected virtual void OnDisable() 
		{
			App.Get().OnBeginLevelLoad -= OnLevelLoad;
		}

		/// <summary>
		/// Only sounds under the scene audio object are cleared. Sounds attached elsewhere or
		/// directly under the persistent object are left alone.
		/// </summary>
		protected virtual void OnLevelLoad()
		{
			foreach (var sound in this.SceneAudio.GetComponentsInChildren<SoundBase>())
			{
				if (sound is Sound)
				{
					(sound as Sound).FadeOutAndDestroy(_DefaultFadeTime);
				}
				else
				{
					Destroy(sound.gameObject);
				}
			}
		}

		/// <summary>
		/// Updates any previously created prefab-owned sounds.
		/// </summary>
		protected virtual void OnLevelWasLoaded(int level) 
		{
			// Each new scene's main camera gets a listener, since the previous one may be gone.
			if (Camera.main != null) 
			{
				_Listener = Camera.main.gameObject.GetOrAddComponent<AudioListener>();
			}
		}

		#endregion

#region PLAY METHODS


		/// <summary>
		/// Plays a random sound from a specified group of Sound learned from PlaySound.
		/// Sounds stored with PlaySound can be overridden by a new sound of the same id.
		/// </summary>
		public void PlayRandom(Vector3 position, params string[] IDs) 
		{
			PlayRandom(null, position, IDs);
		}


		/// <summary>
		/// Plays a random sound from a specified group of Sound learned from PlaySound.
		/// Sounds stored with PlaySound can be overridden by a new sound of the same id.
		/// </summary>
		public void PlayRandom(GameObject attachTo, params string[] IDs) 
		{
			PlayRandom(attachTo, Vector3.zero, IDs);
		}


		/// <summary>
		/// Plays a random sound from a specified group of Sound learned from PlaySound.
		/// Sounds stored with PlaySound can be overridden by a new sound of the same id.
		/// </summary>
		public void PlayRandom(GameObject attachTo, Vector3 position, params string[] IDs) 
		{
			if (IDs == null || IDs.Length == 0) 
			{
				return;
			}
		    // The upper bound of the int Random.Range is exclusive, so every ID can be picked.
		    int index = Random.Range(0, IDs.Length);
			Play(IDs[index], attachTo, position);
		}
		

		/// <summary>
		/// Sets up a sound with a timestamp. The sound will be attached to an empty gameObject on the parent unless otherwise specified.
		/// Sounds stored with PlaySound can be overridden by a new sound of the same id.
		/// </summary>
		public void Play(string id, Vector3 position) 
		{
			Play(id, null, position);
		}

		/// <summary>
		/// Sets up a sound with a timestamp. The sound will be attached to an empty gameObject on the parent unless otherwise specified.
		/// Sounds stored with PlaySound can be overridden by a new sound of the same id.
		/// </summary>
		public void Play(string id, GameObject attachTo)
		{
			Play(id, attachTo, Vector3.zero);
		}

		/// <summary>
		/// Sets up a sound with a timestamp. The sound will be attached to an empty gameObject on the parent unless otherwise specified.
		/// Sounds stored with PlaySound can be overridden by a new sound of the same id.
		/// </summary>
		public void Play(string id, GameObject attachTo, Vector3 position) 
		{
			// Defaulting to the scene audio object makes the sound cleared on the next level load.
			// The position is local to the parent.
			if (attachTo == null) 
			{
				attachTo = SceneAudio;
			}

			var sound = _SoundPool.GetOrCreateIdleSound(id);
			if (sound != null)
			{
				sound.transform.parent			= attachTo.transform;
				sound.transform.localPosition	= position;
				sound.transform.localRotation	= Quaternion.identity;
				sound.Play();
			}
		}

		/// <summary>
		/// Sets up a sound with a timestamp.
		/// Sounds stored with PlaySound can be overridden by a new sound of the same id.
		/// </summary>
		public void PlayRandom(params string[] IDs) 
		{
			if (IDs == null || IDs.Length == 0) 
			{
				return;
			}
		    int index = Random.Range(0, IDs.Length);
			Play(IDs[index]);
		}

		/// <summary>
		/// Sets up a sound with a timestamp.
		/// Sounds stored with PlaySound can be overridden by a new sound of the same id.
		/// </summary>
		public void Play(string id) 
		{
			var sound = _SoundPool.GetOrCreateIdleSound(id);
			if (sound != null)
			{
				// A spatial blend of 0 plays the sound as 2D, so it is neither moved nor
				// reparented.
				sound.SetSpatialBlend(0.0f);
				sound.Play();
			}
		}


		private Sound CreateSoundInPool(string id)
		{
			return _SoundPool.CreateSound(id);
		}




		/// <summary>
		/// Yep your very own private Sound to take with you where ever you like. You've got to manage this Sound yourself.
		/// Returns a new private (managed by user) Sound object.
		/// @warning Previously created sounds may conflict with the new id being played.
		/// </summary>
		/// <returns>The Sound.</returns>
		/// <param name="id">Sound ID name.</param>
		public Sound CreateSoundPrivate(string id) 
		{
			return CreateSoundPrivate(id, null, Vector3.zero);
		}
		
		/// <summary>
		/// Yep your very own private Sound to take with you where ever you like. You've got to manage this Sound yourself.
		/// Returns a new private (managed by user) Sound object.
		/// @warning Previously created sounds may conflict with the new id being played.
		/// </summary>
		/// <returns>The Sound.</returns>
		/// <param name="ID">Sound ID name.</param>
		/// <param name="attachTo">The GameObject<./param>
		public Sound CreateSoundPrivate(string ID, GameObject attachTo) 
		{
			return CreateSoundPrivate(ID, attachTo, Vector3.zero);
		}
		
		/// <summary>
		/// Yep your very own private Sound to take with you where ever you like. You've got to manage this Sound yourself.
		/// Returns a new private (managed by user) Sound object.
		/// @warning Previously created sounds may conflict with the new id being played.
		/// </summary>
		/// <returns>The Sound.</returns>
		/// <param name="id">Sound ID name.</param>
		/// <param name="position">The initial position the sound should be created at.</param>
		public Sound CreateSoundPrivate(string id, Vector3 position) 
		{
			return CreateSoundPrivate(id, null, position);
		}
		
		/// <summary>
		/// Yep your very own private Sound to take with you where ever you like. You've got to manage this Sound yourself.
		/// Returns a new private (managed by user) Sound object.
		/// @warning Previously created sounds may conflict with the new id being played.
		/// </summary>
		/// <returns>The Sound.</returns>
		/// <param name="id">Sound ID name.</param>
		/// <param name="attachTo">The GameObject </param>
		/// <param name="position">The initial position the sound should be created at.</param>
		public Sound CreateSoundPrivate(string id, GameObject attachTo, Vector3 position) 
		{
			GameObject prefab = FindSoundPrefab(id);
			if (prefab == null) 
			{
				Debug.LogWarning("SoundManager: Failed to create sound - ID not found: " + id);
				return null;
			}
			Sound sound = Sound.Create(id, prefab, attachTo, position);
			return sound;
		}



		/// <summary>
		/// The first soundbank holding the ID wins. Returns null when no scene settings exist or no
		/// bank has the ID.
		/// </summary>
		public GameObject FindSoundPrefab(string id)
		{
			if (SceneAudioSettings.Get() == null)
			{
				return null;
			}

			GameObject source = null;
			foreach (var sbank in SceneAudioSettings.Get().Soundbanks)
			{
				if (sbank.TryGetValue(id, out source)) 
				{
					break;
				}
			}
			return source;
		}
		#endregion


		#region PUBLIC METHODS

		/// <summary>
		/// Registers a Sound created by Unity during setup.
		/// </summary>
		public void Register(SoundBase sound) 
		{
			_RegisteredSounds.Add(sound);
		}

		/// <summary>
		/// Unregisters a Sound created by Unity during setup.
		/// </summary>
		public void Unregister(SoundBase sound) 
		{
			// Also removes a Sound from the pool, so a later play creates a fresh one.
			_RegisteredSounds.Remove(sound);
			if (sound is Sound)
			{
				_SoundPool.Remove(sound as Sound);
			}
		}

		public void SetPause(bool pause)
		{
			// Global: pauses every AudioSource, not only the ones managed here.
			AudioListener.pause = pause;
		}

		public virtual void SetMasterVolume(float volume)
		{
			// While _Mute is set, the passed volume is ignored.
			_MasterMixer.SetFloat("MasterVolume", _Mute ? _MuteMasterVolume : volume);

		}

		public virtual float GetMasterVolume()
		{
			float volume = 0.0f;
			_MasterMixer.GetFloat("MasterVolume", out volume);
			
			return volume;
		}
		
		/// <summary>
		/// The music volume is more intuitive than the logarithmic one. The implementation takes care of the scaling.
		/// </summary>
		public virtual void SetMusicVolume(float volume) 
		{
			// Maps a 0..1 slider to decibels: 80*log10(v). For example, 0.5 gives -24.1 dB and 0.1
			// gives -80 dB. Zero is mapped directly because log10(0) is negative infinity.
			if (volume == 1.0f)
			{
				volume = 0.0f;
			}
			else if (volume == 0.0f)
			{
				volume = _MinVolume;
			}
			else
			{
				volume = 80 * Mathf.Log10(volume);
			}
			_MasterMixer.SetFloat("MusicVolume", volume);
		}

		public virtual float GetMusicVolume()
		{
			float volume = 0.0f;
			_MasterMixer.GetFloat("MusicVolume", out volume);
			
			if (volume == _MinVolume) {
				return 0.0f;
			}
			if (volume == 0.0f) {
				return 1.0f;
			}

			// Inverse of the mapping, 10^(dB/80). For example, -24.1 dB gives 0.5. The end points
			// are only matched when stored exactly.
			return Mathf.Pow(10.0f, -volume / _MinVolume);
		}

		public virtual void SetMusicEnabled(bool value)
		{
			_MusicEnabled = value;
			// Enabling asks the scene settings to start music; disabling only stops the current
			// track.
			if (_MusicEnabled	&& SceneAudioSettings.Get() != null) 
			{ 
				SceneAudioSettings.Get().PlayMusic(); 
			}
			if (!_MusicEnabled	&& _Music != null) 					  
			{ 
				_Music.Stop(); 
			}
		}
		
		public virtual bool GetMusicEnabled()
		{
			return _MusicEnabled;
		}

		public GameObject PersistentAudio
		{
			get 
			{ 
				if (_PersistentAudio == null) 
				{
					// An existing object with this name is reused, so repeated lookups never
					// duplicate it.
					_PersistentAudio = GameObject.Find("audio_persistent");
					if (_PersistentAudio == null) 
					{
						_PersistentAudio = new GameObject("audio_persistent");
					}
					DontDestroyOnLoad(_PersistentAudio);
			        
				}
				return _PersistentAudio;
			}
		}

		public GameObject SceneAudio
		{
			get 
			{ 
				if (_SceneAudio == null) 
				{
					// Parented to the persistent object, so it survives loads and only its
					// children are cleared by OnLevelLoad.
					_SceneAudio = PersistentAudio.FindGameObject("audio_scene");
					if (_SceneAudio == null) 
					{
						_SceneAudio = new GameObject("audio_scene");
						_SceneAudio.transform.parent = PersistentAudio.transform;
					}
				}
				return _SceneAudio;
			}
		}

		#endregion




		/// <summary>
		/// Keeps reusable sounds per ID; a sound counts as idle while it is not playing.
		/// </summary>
		protected class SoundPool
		{
			private SoundManager _SoundManager;

			private Dictionary<string, List<Sound>> _Pool = new Dictionary<string, List<Sound>>();

			public SoundPool(SoundManager owner)
			{
				_SoundManager = owner;
			}


			public bool TryGetIdleSound(string id, out Sound sound)
			{
				sound = null;
				if (!_Pool.ContainsKey(id)) 
				{
					return false;
				}

				var sounds = _Pool[id];
				if (sounds == null || sounds.Count == 0)
				{
					return false;
				}

				sound = sounds.Find((Sound a) =>
				{
					return !a.IsPlaying;
				});

				if (sound != null)
				{
					return true;
				}
				return false;
			}


			public Sound CreateSound(string id)
			{
				// The check uses more-than: with a limit of 5, a list of 5 still gets a sixth
				// sound, and only then are further ones refused.
				if (_Pool.ContainsKey(id) && _Pool[id] != null && _Pool[id].Count > _SoundManager._MaxSpcificSoundLimit)
				{
					return null;
				}

				var prefab = _SoundManager.FindSoundPrefab(id);
				if (prefab == null) 
				{
					Debug.LogWarning("SoundManager: Failed to create sound - ID not found: " + id);
					return null;
				}
				var sound = Sound.Create(id, prefab);
				if (sound == null)
				{
					Debug.LogWarning("SoundManager: Failed to create sound - invalid prefab: " + prefab.name);
					return null;
				}


				// Register
				List<Sound> sounds = null;
				if (!_Pool.TryGetValue(id, out sounds))
				{
					sounds = new List<Sound>();
					_Pool.Add(id, sounds);
				}
				sounds.Add(sound);

				// Set to idle state
				sound.DestroyWhenFinished = false;
				sound.PlayOnAwake = false;
				sound.Stop();

				return sound;
			}


			public Sound GetOrCreateIdleSound(string id)
			{
				Sound sound = null;
				if (!TryGetIdleSound(id, out sound))
				{
					// Failed to find idle sound, create a new one
					sound = CreateSound(id);
				}
				return sound;
			}

			public void Remove(Sound sound)
			{
				if (string.IsNullOrEmpty(sound.ID)) 
				{
					return;
				}

				if (!_Pool.ContainsKey(sound.ID) || _Pool[sound.ID] == null)
				{
					return;
				}

				_Pool[sound.ID].Remove(sound);
				// Empty lists are dropped so ContainsKey means the ID has sounds.
				if (_Pool[sound.ID].Count == 0)
				{
					_Pool.Remove(sound.ID);
				}
			}

		}// class SoundPool

	}
}
