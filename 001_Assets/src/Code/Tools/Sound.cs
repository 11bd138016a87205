/*
 * Wraps the AudioSource of an instantiated sound prefab. Create clones the prefab, parents it and
 * tags it with its ID, while Play, Stop and the fades control playback around a base volume
 * captured in Awake. Update watches for playback ending so finished sounds can destroy themselves.
 */
using UnityEngine;
using System.Collections;

namespace Our
{
	/// <summary>
	/// An instance of a sound prefab (a GameObject with an AudioSource) created by the <see cref="SoundManager"/> for a sound ID.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class Sound : SoundBase
	{
		protected const string TAG = "Sound: ";

		private AudioSource _AudioSource;
		private float _Volume = 1.0f;
		private bool _WasPlaying;

		public string ID { get; private set; }

		/// <summary>
		/// Destroys the sound object once it has played to the end.
		/// </summary>
		public bool DestroyWhenFinished { get; set; }

		public bool PlayOnAwake
		{
			get { return _AudioSource.playOnAwake; }
			set { _AudioSource.playOnAwake = value; }
		}

		public bool IsPlaying
		{
			get { return _AudioSource.isPlaying; }
		}

		public static Sound Create(string id, GameObject prefab)
		{
			return Create(id, prefab, null, Vector3.zero);
		}

		public static Sound Create(string id, GameObject prefab, GameObject attachTo, Vector3 position)
		{
			// A prefab without an AudioSource gives null instead of a sound.
			if (prefab.GetComponent<AudioSource>() == null)
			{
				return null;
			}

			GameObject instance = Instantiate(prefab);
			instance.name = id;
			if (attachTo == null && SoundManager.Get() != null)
			{
				attachTo = SoundManager.Get().SceneAudio;
			}
			if (attachTo != null)
			{
				instance.transform.parent = attachTo.transform;
			}
			// The position is local, relative to the parent chosen above.
			instance.transform.localPosition = position;

			Sound sound = instance.GetComponent<Sound>() ?? instance.AddComponent<Sound>();
			sound.ID = id;
			return sound;
		}

		protected override void Awake()
		{
			base.Awake();

			_AudioSource = GetComponent<AudioSource>();
			// The volume set on the prefab becomes the base that Play and a finished fade restore.
			_Volume = _AudioSource.volume;
		}

		protected void Update()
		{
			bool playing = _AudioSource.isPlaying;
			// Destroys only on the frame that playback goes from playing to stopped.
			if (_WasPlaying && !playing && DestroyWhenFinished)
			{
				Destroy(gameObject);
			}
			_WasPlaying = playing;
		}

		public void Play()
		{
			// Cancels a running fade so it cannot keep lowering the volume after Play.
			StopAllCoroutines();
			_AudioSource.volume = _Volume;
			_AudioSource.Play();
			_WasPlaying = true;
		}

		public void Stop()
		{
			StopAllCoroutines();
			_AudioSource.Stop();
			_WasPlaying = false;
		}

		public void SetSpatialBlend(float spatialBlend)
		{
			_AudioSource.spatialBlend = spatialBlend;
		}

		public void FadeOut(float duration)
		{
			StopAllCoroutines();
			StartCoroutine(FadeOutRoutine(duration, false));
		}

		public void FadeOutAndDestroy(float duration)
		{
			StopAllCoroutines();
			StartCoroutine(FadeOutRoutine(duration, true));
		}

		private IEnumerator FadeOutRoutine(float duration, bool destroy)
		{
			float startVolume = _AudioSource.volume;
			// Unscaled time lets the fade run while the game is paused; e.g. a start volume of 0.8
			// over 2 seconds is 0.4 after 1 second.
			for (float time = 0.0f; time < duration; time += Time.unscaledDeltaTime)
			{
				_AudioSource.volume = startVolume * (1.0f - time / duration);
				yield return null;
			}

			_AudioSource.Stop();
			// Resets to the base volume after stopping so the next Play is not silent.
			_AudioSource.volume = _Volume;
			_WasPlaying = false;

			if (destroy)
			{
				Destroy(gameObject);
			}
		}
	}
}
