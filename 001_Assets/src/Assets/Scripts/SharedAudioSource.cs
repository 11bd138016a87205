using UnityEngine;

namespace Our
{
	/// <summary>
	/// One AudioSource shared by the short sounds of an object: plays the clips of the scene's sound banks by ID, overlapping.
	/// </summary>
	[RequireComponent(typeof(AudioSource))]
	public class SharedAudioSource : MonoBehaviour
	{
		protected const string TAG = "SharedAudioSource: ";

		private AudioSource _AudioSource;

		protected void Awake()
		{
			_AudioSource = GetComponent<AudioSource>();
		}

		public void PlayClip(string id)
		{
			AudioClip clip;
			if (SceneAudioSettings.Get() == null || !SceneAudioSettings.Get().TryGetClip(id, out clip))
			{
				Debug.LogWarning(TAG + "Clip ID not found: " + id, this);
				return;
			}

			_AudioSource.PlayOneShot(clip);
		}

		public void Stop()
		{
			_AudioSource.Stop();
		}
	}
}
