using UnityEngine;

namespace Our
{
	/// <summary>
	/// A sound object known to the <see cref="SoundManager"/> for as long as it exists.
	/// </summary>
	public class SoundBase : MonoBehaviour
	{
		protected virtual void Awake()
		{
			if (SoundManager.Get() != null)
			{
				SoundManager.Get().Register(this);
			}
		}

		protected virtual void OnDestroy()
		{
			if (SoundManager.Get() != null)
			{
				SoundManager.Get().Unregister(this);
			}
		}
	}
}
