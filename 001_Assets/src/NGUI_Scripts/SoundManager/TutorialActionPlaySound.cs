/*
 * Plays the sound with ID _SoundID through the sound manager in Start and succeeds immediately,
 * without waiting for playback to end.
 */
using UnityEngine;

namespace Our
{
	public class TutorialActionPlaySound : TutorialActionBase 
	{
		const string TAG = "TutorialActionPlaySound: ";

		[SerializeField]
		[Tooltip("ID from tutorial sound bank. Soundbank must be specified on scene controller's audio settings.")]
		protected string _SoundID;

		void Start()
		{
			TCSoundManager.Get().Play(_SoundID);
			
			SetState(ActionState.Succeeded);
		}
	}
}
